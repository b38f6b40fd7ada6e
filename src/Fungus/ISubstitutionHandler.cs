using System.Text;

namespace Fungus
{
    /// <summary>
    /// Base class for all classes which can handle variable substitution in strings.
    /// </summary>
    public interface ISubstitutionHandler
    {        
        /// <summary>
        /// Preprocess text input to substitude variables with their values.      
        /// </summary>
        bool SubstituteStrings(StringBuilder input);
    }

}
