global using TargetCore = TargetLanguage;
global using ProgramInfo = TargetLanguage;
global using ProgramConstants = TargetLanguage;
global using Conversion_Language = TargetLanguage;

/// <summary>
/// The language the passes write. This program converts to Java; the C#, VB and Python branches
/// of the passes stay off.
/// </summary>
internal static class TargetLanguage
{
	public const bool IsJava = true;
	public const bool IsCSharp = false;
	public const bool IsPython = false;
	public const bool IsVB = false;

	public const string TargetLanguageName = "Java";

	public const bool IsCS = IsCSharp;
	public const bool ToJava = IsJava;
	public const bool ToCSharp = IsCSharp;
	public const bool ToVB = IsVB;
}
