/// <summary>
/// How far the conversion of a variable-like statement has got.
/// </summary>
internal enum VariableConversionStates_Enum
{
    HeaderState,
    WaitingForClosingBrace
}
