using UnityEngine;

namespace Fungus
{
    /// <summary>
    /// Interface for dialogs which can be used with Say Dialog to display writer (typing) text.
    /// </summary>
    public interface IWriterTextDestination
    {
        /// <summary>
        /// Sets the textbox to contain the specified string.
        /// </summary>
        string Text { get; set; }
        
        /// <summary>
        /// Presets the text dialog to be in "Rich Text" mode, for any writers which don't parse {b} and other markup.
        /// Without this ForceRichText call, those writers would show the tags in their diaplay ("{b}Hello!{/b}").
        /// </summary>
        void ForceRichText();
        
        /// <summary>
        /// Set the color of the main visible text.
        /// </summary>
        void SetTextColor(Color textColor);

        /// <summary>
        /// Set the current alpha of the main text object.
        /// </summary>
        void SetTextAlpha(float textAlpha);
        
        /// <summary>
        /// Do we need Say to set up a writer text area?
        /// In some cases, the raw text uGUI component can be part of a much larger dialog object, so don't require it.
        /// In other cases, the custom Dialog object will do the writing itself, in its own way.
        /// </summary>
        bool HasTextObject();

        /// <summary>
        /// Can a Say Dialog DescriptionText use RichText (detect {b} tags).
        /// </summary>
        bool SupportsRichText();
    }

}
