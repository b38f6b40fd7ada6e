namespace Fungus
{
    /// <summary>
    /// Describes how to handle calling a new block when the currently executing block is still executing.
    /// </summary>
    public enum CallMode 
    {
        /// <summary>Stop all currently running blocks before calling the new one.</summary>
        Stop = 0,
        /// <summary>Continue calling all executing blocks.</summary>
        Continue = 1,
        /// <summary>Wait until all currently executing blocks have finished before calling the new one. </summary>
        WaitUntilFinished = 2,
        /// <summary>Stop the currently executing blocks, then call the new block after the Fungus.CallBlock command has finished. </summary>
        StopThenCall = 3,
    }

}
