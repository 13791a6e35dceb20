global using OperatorOverload = Symbol;

/// <summary>
/// The names VariableTypeInfo reads on an operator overload (OperatorOverload is Symbol).
/// </summary>
internal sealed partial class Symbol
{
  public OperatorKind Kind => Operator;
  public string MethodName => Name;
}
