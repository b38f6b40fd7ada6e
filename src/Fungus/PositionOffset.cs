namespace Fungus
{
    /// <summary>
    /// Describes an offset applied to the default position for a character or portrait on the stage.
    /// </summary>
	public enum PositionOffset 
    {
        /// <summary> No offset is applied. </summary>
        None = 0,
        /// <summary> The character will appear to the left of the default position on the stage. </summary>
        OffsetLeft = 1,
        /// <summary> The character will appear to the right of the default position on the stage. </summary>
        OffsetRight = 2
	}
}
