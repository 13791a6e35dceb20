using System.Collections.Generic;
using System.Linq;

public static partial class _g367
{
	/// <summary>The property accessor pairs found by the first cleanup pass, converted at the end of it.</summary>
	private static List<_g397> _g402 = new List<_g397>();

	/// <summary>Java keywords that are not C++ keywords: as names in C++ code they are escaped with '@'.</summary>
	private static readonly List<string> _g403 = Keywords.JavaKeywords.Where(keyword => !Keywords.CppKeywords.Contains(keyword)).ToList();

	/// <summary>The names seen directly before '[' (array variables and indexed objects).</summary>
	internal static HashSet<string> _g404 => knownNames;

	/// <summary>Set by the second cleanup pass when the code says "using namespace std;".</summary>
	internal static bool UsingStdNamespace;

	/// <summary>The indentation in front of the multi-line comment being converted ("" when it does not start its line).</summary>
	private static string fileOpenKeep = "";

	private static void _g412(string currentLine, List<string> lines, int index) => SkipPreprocessorInterruptedStatement(currentLine, lines, index);

	private static void _g446(ref string line, List<string> lines, int index, ref string nextLine, ref int nextLineIndex, ref string comment) => FinishConceptFix(ref line, lines, index, ref nextLine, ref nextLineIndex, ref comment);

	private static void _g450(ref string line, bool moveToStart) => ConvertBracketAttributes(ref line, moveToStart);

	private static void _g457(ref string line, List<string> lines, int index) => RawStrings(ref line, lines, index);

	private static void FormatPointer(ref string line, char symbol) => _g429(ref line, symbol);

	private static void ReplaceCasts(ref string line, ref string trailingComment) => _g421(ref line, ref trailingComment);

	private static void MergeWithPreviousOutput(ref string line, System.Text.StringBuilder builtLines) => _g422(ref line, builtLines);

	/// <summary>
	/// The first commit's type-name rules applied to one type: the primitive types (_g440), for a
	/// type without template arguments (TypeConversion.ConvertType converts those one by one), then
	/// the std string types (_g443).
	/// </summary>
	internal static void ConvertTypeName(ref string type)
	{
		if (type.IndexOf('<') == -1)
			_g440(ref type);
		_g443(ref type);
		type = type.Trim();
	}
}
