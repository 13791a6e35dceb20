/// <summary>State shared between the line rewrites of one file.</summary>
internal static class CodeFileParser
{
	/// <summary>The latest template header rewritten together with text taken from the lines after it.</summary>
	internal static string lastRewrittenTemplateHeader = "";
}
