namespace Fungus
{
    /// <summary>
    /// Describes how to display a character or picture.
    /// </summary>
    public enum DisplayType 
    {
        /// <summary> Don't change the displayed property. </summary>
        None = 0,
        /// <summary> Show the character or picture.</summary>
        Show = 1,
        /// <summary> Hide the character or picture.</summary>
        Hide = 2,
        /// <summary> Show the new visual property and hide the old one.</summary>
        Replace = 3,
        /// <summary> Layer the visual property in question onto the front.</summary>
        MoveToFront = 4,
    }
}
