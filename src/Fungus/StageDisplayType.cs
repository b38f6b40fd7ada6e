namespace Fungus
{
    /// <summary>
    /// Describes how to display a character or portrait.
    /// </summary>
    public enum StageDisplayType 
    {
        /// <summary> Don't change the displayed property. </summary>
        None = 0,
        /// <summary> Show the character or portrait.</summary>
        Show = 1,
        /// <summary> Hide the character or portrait.</summary>
        Hide = 2,
        /// <summary> Show the new visual property and hide the old one.</summary>
        Swap = 3,
        /// <summary> Layer the visual property in question onto the front.</summary>
        MoveToFront = 4,
        /// <summary> Set the on-stage portraits to undimmed.</summary>
        UndimAllPortraits = 5,
        /// <summary> Set the on-stage portraits to dimmed.</summary>
        DimNonSpeakingPortraits = 6,
    }
}
