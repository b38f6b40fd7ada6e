namespace Fungus
{
    /// <summary>
    /// Compare operators available when comparing variable values.
    /// </summary>
    public enum CompareOperator
    {
        /// <summary>
        /// Values follow declaration order, so add new members only at the end.
        /// </summary>
        Equals,
        NotEquals,
        LessThan,
        GreaterThan,
        LessThanOrEquals,
        GreaterThanOrEquals
    }

}
