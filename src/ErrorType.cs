namespace Kalkulator1
{
    /// <summary>
    /// Kind of a validation rule: Null (handled as HardError), HardError ("twardy"),
    /// Soft ("miekki") and HardWarning ("twarde_ostrzezenie").
    /// </summary>
    public enum ErrorType
    {
        Null,
        HardError,
        Soft,
        HardWarning
    }
}
