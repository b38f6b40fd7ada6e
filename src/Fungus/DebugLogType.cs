namespace Fungus
{
    /// <summary>
    /// Type of debug log messages.
    /// </summary>
    public enum DebugLogType
    {
        /// <summary>
        /// Info is 0 and the default. Keep this order, since stored fields hold the number.
        /// </summary>
        Info,
        Warning,
        Error
    }
}
