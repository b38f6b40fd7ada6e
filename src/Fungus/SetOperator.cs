namespace Fungus
{
    /// <summary>
    /// Operators available when setting boolean, integer and string variables.
    /// </summary>
    public enum SetOperator 
    {
        /// <summary> No boolean operation is performed on the original value. </summary>
        Assign,
        /// <summary> The original value is inverted with a boolean NOT operation. </summary>
        Negate,
        /// <summary> Performs a mathematical addition on the original value. </summary>
        Add,
        /// <summary> Performs a mathematical subtraction on the original value. </summary>
        Subtract,
        /// <summary> Performs a mathematical multiplication on the original value. </summary>
        Multiply,
        /// <summary> Performs a mathematical division on the original value. </summary>
        Divide,
    }
}
