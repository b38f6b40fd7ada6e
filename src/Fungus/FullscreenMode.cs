namespace Fungus
{
    /// <summary>
    /// Allows players to select how the game will handle being shown in fullscreen or windowed mode.
    /// </summary>
	public enum FullscreenMode 
    {
        /// <summary> Lets the player decide what mode to show the game in. </summary>
        Toggle = 0,
        /// <summary> Forces the game to display in fullscreen mode. </summary>
        Fullscreen = 1,
        /// <summary> Forces the game to display in windowed mode. </summary>
        Windowed = 2
	}
}
