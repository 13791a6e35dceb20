/// <summary>
/// Why an expression is being extracted from a statement; None takes the whole expression up to
/// the end of the statement.
/// </summary>
public enum ExtractionPurpose
{
    None,
    Argument,
    Condition,
    Initializer
}
