namespace Fungus
{
    /// <summary>
    /// Describes the direction an in-game character will face when displayed.
    /// </summary>
	public enum FacingDirection 
	{
        /// <summary> No facing direction is specified. </summary>
        None = 0,
        /// <summary> The character will face to the left. </summary>
        Left = 1,
        /// <summary> The character will face to the right. </summary>
        Right = 2
	}
}
