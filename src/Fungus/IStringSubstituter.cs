using System.Text;

namespace Fungus
{
    /// <summary>
    /// A interface for objects that perform string variable substitutions.
    /// </summary>
    public interface IStringSubstituter
    {
        StringBuilder _StringBuilder { get; }

        /// <summary>
        /// The string overload returns a new string. The StringBuilder overload works on the given
        /// builder and reports through its bool.
        /// </summary>
        string SubstituteStrings(string input);

        bool SubstituteStrings(StringBuilder input);
    }
}
