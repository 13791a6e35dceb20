using System.Collections.Generic;

/// <summary>Line and expression scanning used by the module, concept and include-guard rewrites.</summary>
internal static class CSharpHelperFunctions
{
	/// <summary>
	/// The expression starting at start (leading whitespace skipped): it runs to the end of the
	/// text or up to a ';', '{', ',' or unmatched closing bracket at bracket depth zero. Angle
	/// brackets count as brackets, as in a requires clause "A&lt;T&gt; &amp;&amp; B&lt;T&gt;".
	/// </summary>
	internal static string ExpressionAt(string text, int start, ExpressionEndMode mode)
	{
		while (start < text.Length && char.IsWhiteSpace(text[start]))
			start++;
		int depth = 0;
		int end = start;
		for (; end < text.Length; end++)
		{
			char c = text[end];
			if (c == '"' || c == '\'')
			{
				end = StatementScan.SkipLiteral(text, end);
				continue;
			}
			if (c == '(' || c == '[' || c == '<')
				depth++;
			else if (c == ')' || c == ']' || c == '>')
			{
				// "->" is no bracket.
				if (c == '>' && end > 0 && text[end - 1] == '-')
					continue;
				if (depth == 0)
					break;
				depth--;
			}
			else if (depth == 0 && (c == ';' || c == '{' || c == ','))
				break;
		}
		end = System.Math.Min(end, text.Length);
		return text.Substring(start, end - start).TrimEnd();
	}

	/// <summary>
	/// The index of the first line at or after start that holds code ("ignore" and blank lines,
	/// and with skipCommentLines comment-only lines, are passed over), or -1.
	/// </summary>
	internal static int NextActiveLine(List<string> lines, int start, bool skipCommentLines = true) => CodeParsing.NextCodeLineIndex(lines, System.Math.Max(start, 0), skipCommentLines);

	/// <summary>The text without its trailing comment, trimmed at the end.</summary>
	internal static string RemoveComments(string text)
	{
		CommentWriter.StripComment(ref text, out _);
		return text.TrimEnd();
	}

	/// <summary>The index of the "#endif" closing the "#if", "#ifdef" or "#ifndef" at ifIndex, or -1.</summary>
	internal static int MatchingEndIf(List<string> lines, int ifIndex)
	{
		int depth = 0;
		for (int index = ifIndex; index < lines.Count; index++)
		{
			string line = lines[index].Trim();
			if (!line.StartsWith('#'))
				continue;
			string directive = line.Substring(1).TrimStart();
			if (directive.StartsWith("if"))
				depth++;
			else if (directive.StartsWith("endif") && --depth == 0)
				return index;
		}
		return -1;
	}

	/// <summary>True when a line at or after start holds code other than comments and "#endif".</summary>
	internal static bool LinesHaveCodeAfter(List<string> lines, int start)
	{
		for (int index = System.Math.Max(start, 0); index < lines.Count; index++)
		{
			string line = lines[index];
			if (line == "ignore")
				continue;
			string code = RemoveComments(line.Trim());
			if (code.Length == 0 || code.StartsWith('#') && code.Substring(1).TrimStart().StartsWith("endif"))
				continue;
			return true;
		}
		return false;
	}
}
