/// <summary>
/// The numbered names VariableConversionHelper uses for VariableTypeInfo (class id 2527).
/// </summary>
internal sealed partial class VariableTypeInfo
{
}
