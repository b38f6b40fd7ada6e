using UnityEngine;

namespace Fungus
{
    /// <summary>
    /// Interface to be implemented by any Component that supports localization.
    /// </summary>
    public interface ILocalizable
    {
        string GetStandardText();

        /// <summary>
        /// Counterpart of GetStandardText, which returns the text set here.
        /// </summary>
        void SetStandardText(string standardText);

        string GetDescription();

        string GetStringId();
    }

}
