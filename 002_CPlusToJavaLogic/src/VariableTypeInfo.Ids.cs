global using _g2527 = VariableTypeInfo;
global using _g2672 = CPlusToJavaLogic.MethodDeclaration;
global using _g2703 = CPlusToJavaLogic.FieldDeclaration;

/// <summary>
/// The numbered names VariableConversionHelper uses for VariableTypeInfo (class id 2527).
/// </summary>
internal sealed partial class VariableTypeInfo
{
	public TypeReference _g2577 => Reference;
	public VariableTypeInfo _g2578 => ArrayElementType;
	public string _g2581 => TypeArguments;
	public bool _g2583 => IsIndexableCollection;
	public bool _g2585 => IsUserDefinedValueType;
}
