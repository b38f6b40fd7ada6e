using UnityEngine;

namespace Fungus
{
    /// <summary>
    /// Interface for dialogs which require player interaction to move forwards.
    /// </summary>
    public interface IDialogInputListener
    {      
        /// <summary>
        /// Called when the player signals to the dialog to move to the next line of text.
        /// </summary>
        void OnNextLineEvent();
    }

}
