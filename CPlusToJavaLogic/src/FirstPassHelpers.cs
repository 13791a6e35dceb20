using System.Collections.Generic;

/// <summary>
/// Small helpers of the first cleanup pass: the indentation unit, the raw line clean-up, the
/// comparison of macro parameter lists and the output of a pass that has to stop.
/// </summary>
internal static class FirstPassHelpers
{
	/// <summary>One level of indentation (a tab becomes this).</summary>
	public const string IndentUnit = "    ";

	/// <summary>
	/// The text the first pass returns for a file whose statement is interrupted by a preprocessor
	/// directive: the conversion of that file stops there, and the output says so.
	/// </summary>
	public static string StoppedConversionText(string line, string filePath)
	{
		string where = filePath.Length > 0 ? " in " + filePath : "";
		return "// " + AppCore.CurrentProductName + ": the conversion stopped" + where + ": a preprocessor directive interrupts the statement:\r\n// " + line.Trim() + "\r\n";
	}

	/// <summary>
	/// Cleans a raw source line: a byte order mark is removed, and form feeds, vertical tabs and
	/// non-breaking spaces become plain spaces.
	/// </summary>
	public static void CleanSourceLine(ref string line)
	{
		if (line.Length == 0)
		{
			return;
		}
		if (line[0] == '\uFEFF')
		{
			line = line.Substring(1);
		}
		if (line.IndexOfAny(OddSpaces) > -1)
		{
			foreach (char c in OddSpaces)
			{
				line = line.Replace(c, ' ');
			}
		}
	}

	private static readonly char[] OddSpaces = { '\f', '\v', '\u00A0' };

	/// <summary>True when two macro parameter lists are the same (null is a macro without a parameter list).</summary>
	public static bool MacroParametersMatch(IReadOnlyList<string> parameters, IReadOnlyList<string> otherParameters)
	{
		if (parameters == null || otherParameters == null)
		{
			return parameters == null && otherParameters == null;
		}
		if (parameters.Count != otherParameters.Count)
		{
			return false;
		}
		for (int i = 0; i < parameters.Count; i++)
		{
			if (parameters[i].Trim() != otherParameters[i].Trim())
			{
				return false;
			}
		}
		return true;
	}
}
