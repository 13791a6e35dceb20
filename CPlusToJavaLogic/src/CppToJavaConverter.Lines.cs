using System.Collections.Generic;

public static partial class CppToJavaConverter
{
	/// <summary>
	/// The built-in line transforms of PreprocessLines, run over each code line with its trailing
	/// comment set aside. The type names, literals and operator tokens were cleaned up in the
	/// second pass (CleanupTypeNames, CleanupLiterals, ReplaceAlternativeOperatorTokens).
	/// </summary>
	private static void ApplyLineTransforms(List<string> lines)
	{
		for (int i = 0; i < lines.Count; i++)
		{
			string line = lines[i];
			if (line == "ignore" || ConversionHelperMethods.StartsWithAtIndex(line, 0, CommentWriter.LineComment, true, true))
				continue;
			CommentWriter.StripComment(ref line, out string comment);
			ConvertStdLibraryTypes(ref line);
			ReplacePrivateModifier(ref line);
			ExpandStdMethodMacros(ref line);
			ConvertMfcExceptionMacros(ref line);
			AddMissingNewParentheses(ref line);
			ConvertStdStringTypes(ref line);
			lines[i] = comment.Length > 0 ? line + " " + CommentWriter.OutputLineComment + comment : line;
		}
	}

	/// <summary>Ends PreprocessLines: trailing whitespace is removed from every line.</summary>
	private static void FinalizeLines(List<string> lines)
	{
		for (int i = 0; i < lines.Count; i++)
			lines[i] = lines[i].TrimEnd();
	}
}
