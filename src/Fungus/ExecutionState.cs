namespace Fungus
{
    /// <summary>
    /// Describes the current execution state of a Block or Command.
    /// </summary>
    public enum ExecutionState 
    {
        /// <summary> Not executing anything. </summary>
        Idle,
        /// <summary> Executing a block or command. </summary>
        Executing, 
    }
}
