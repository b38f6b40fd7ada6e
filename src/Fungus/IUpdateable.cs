/*
 * Internal contract for objects upgraded from one version number to another.
 */
namespace Fungus
{
    internal interface IUpdateable
    {
        void UpdateToVersion(int oldVersion, int newVersion);
    }

}
