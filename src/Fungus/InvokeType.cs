namespace Fungus
{
    /// <summary>
    /// Specifies the type of parameter to use when calling a method with the InvokeMethod command.
    /// Static parameters are entered directly in the command, Literal parameters are passed via a Fungus variable.
    /// </summary>
    public enum InvokeType
    {
        /// <summary>
        /// Static is 0, the default for a new field. Values follow declaration order.
        /// </summary>
        Static,
        DynamicBoolean,
        DynamicInteger,
        DynamicFloat,
        DynamicString
    }
}
