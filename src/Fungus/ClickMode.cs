namespace Fungus
{
    /// <summary>
    /// Values are explicit, so reordering members keeps fields Unity has already stored as numbers.
    /// </summary>
    public enum ClickMode 
    {
        /// <summary> Dialog can only be advanced by executing a Story command such as Say. </summary>
        Disabled = 0,
        /// <summary> Click anywhere on screen can advance the dialog.</summary>
        ClickAnywhere = 1, 
        /// <summary> Can click on the dialog box to advance it.</summary>
        ClickOnDialog = 2,
        /// <summary> Can only click on the Continue button to advance the dialog.</summary>
        ClickOnButton = 3
    }

}
