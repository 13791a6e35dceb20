global using _g2516 = ContainerConversion;

/// <summary>
/// The numbered names other files use for ContainerConversion (class id 2516).
/// </summary>
internal static partial class ContainerConversion
{
	public static void _g2524(ref string code, string aggregateTypeSpecString, bool nonStaticMemberVarDefResult, bool staticMemberVarDefResult)
		=> InsertAggregateTypeSpec(ref code, aggregateTypeSpecString, nonStaticMemberVarDefResult, staticMemberVarDefResult);

	public static void _g2525(ref string code) => ConvertPreprocessorDirective(ref code);

	public static void _g2526(ref string currCode, out string squareBracketsConversion) => ConvertParenGroupsToSquareBrackets(ref currCode, out squareBracketsConversion);
}
