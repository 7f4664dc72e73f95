namespace Kalkulator1
{
    /// <summary>
    /// Comparison of a validation rule: ==, !=, less, less=, more, more=. Null means no comparison.
    /// </summary>
    public enum Operation
    {
        Null,
        Equal,
        Different,
        Less,
        LessOrEqual,
        More,
        MoreOrEqual
    }
}
