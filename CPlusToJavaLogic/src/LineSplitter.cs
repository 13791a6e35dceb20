using System.Collections.Generic;

/// <summary>Splitting of a source line that holds more than one statement or block part.</summary>
public static class LineSplitter
{
	/// <summary>
	/// Keeps line up to splitPosition (inclusive) and inserts the rest as the next line: indented
	/// one level deeper after an opening brace, otherwise like the line. The line's trailing
	/// comment goes with the rest. The inserted line has already been through the per-line
	/// cleanup, so linesAlreadyCleaned is raised to let the loop skip that part for it.
	/// </summary>
	public static void SplitLineAt(ref string line, int splitPosition, List<string> lines, int lineIndex, ref int linesAlreadyCleaned, ref string comment, Stack<string> indentStack)
	{
		if (splitPosition < 0 || splitPosition >= line.Length - 1)
			return;
		string first = line.Substring(0, splitPosition + 1).TrimEnd();
		string rest = line.Substring(splitPosition + 1).Trim();
		if (rest.Length == 0)
		{
			line = first;
			return;
		}
		string indent = ConversionHelperMethods.LeadingWhitespaceOf(line);
		if (first.TrimEnd().EndsWith('{'))
			indent = (indentStack.Count > 0 ? indentStack.Peek() : indent) + FirstPassHelpers.IndentUnit;
		if (comment.Length > 0)
		{
			rest += " " + CommentWriter.OutputLineComment + comment;
			comment = "";
		}
		line = first;
		lines.Insert(lineIndex + 1, indent + rest);
		linesAlreadyCleaned++;
	}
}
