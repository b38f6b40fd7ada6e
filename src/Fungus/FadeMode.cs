/*
 * Names two fade modes, one by alpha and one by color.
 */
namespace Fungus
{
    public enum FadeMode
    {
        Alpha,
        Color
    }
}
