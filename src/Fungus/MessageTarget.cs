namespace Fungus
{
    /// <summary>
    /// A signal can have one of multiple listeners in the active flowchart, or multiple listeners in all flowcharts.
    /// </summary>
    public enum MessageTarget
    {
        /// <summary>
        /// SameFlowchart is 0, the default for an unset field.
        /// </summary>
        SameFlowchart,
        AllFlowcharts
    }
}
