/// <summary>
/// The C++ operators that a class can overload and that are rewritten as Java method calls.
/// </summary>
public enum OperatorKind
{
    OpAddition,
    OpEquality,
    OpInequality,
    OpAssignment,
    OpPlusEquals,
    OpMinusEquals,
    OpMultiplyEquals,
    OpDivideEquals,
    OpModulusEquals,
    OpIncrement,
    OpPreIncrement,
    OpPostIncrement,
    OpDecrement,
    OpPreDecrement,
    OpPostDecrement,
    OpDereference,
    OpIndirection,
    OpExplicitCast
}

/// <summary>
/// The order in which operators of equal precedence group.
/// </summary>
public enum OperatorAssociativity
{
    LeftToRight,
    RightToLeft
}
