global using HelperClass = HelperFlagWhich;
global using HelperClassKind = HelperFlagWhich;

/// <summary>
/// The helper classes a conversion can require (HelperFlags keeps one entry for each).
/// </summary>
public enum HelperFlagWhich
{
    RefObjectInterface,
    ArrayHelper,
    VectorHelper,
    RandomNumbersHelper,
    RefObject,
    StringFunctionsHelper,
    ConsoleInput,
    PairTuple
}
