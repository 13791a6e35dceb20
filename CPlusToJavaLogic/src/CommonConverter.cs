using System.Collections.Generic;
using System.Text;

/// <summary>Argument, comment and attribute helpers shared by the line converters.</summary>
internal static class CommonConverter
{
	public const string LineCommentStart = "//";

	/// <summary>The parts of text split at separators outside brackets and literals.</summary>
	internal static List<string> GetArguments(string text, char separator, bool trimParts) => ConversionHelperMethods.SplitAtTopLevel(text, separator, trimParts);

	/// <summary>The index of the "//" starting a line comment (outside literals), or -1.</summary>
	internal static int IndexOfLineComment(string text)
	{
		for (int i = 0; i < text.Length - 1; i++)
		{
			char c = text[i];
			if (c == '"' || c == '\'')
			{
				i = StatementScan.SkipLiteral(text, i);
				continue;
			}
			if (c == '/' && text[i + 1] == '*')
			{
				int close = text.IndexOf("*/", i + 2, System.StringComparison.Ordinal);
				if (close == -1)
					return -1;
				i = close + 1;
				continue;
			}
			if (c == '/' && text[i + 1] == '/')
				return i;
		}
		return -1;
	}

	/// <summary>
	/// Removes every C++ attribute "[[...]]" from text (outside literals); attributes gets them,
	/// space-separated, in order.
	/// </summary>
	internal static void RemoveAttributes(ref string text, out string attributes)
	{
		var found = new StringBuilder();
		int pos = 0;
		while ((pos = text.IndexOf("[[", pos, System.StringComparison.Ordinal)) > -1)
		{
			int depth = 0, end = -1;
			for (int i = pos; i < text.Length - 1; i++)
			{
				if (text[i] == '[')
					depth++;
				else if (text[i] == ']' && --depth == 0)
				{
					end = i;
					break;
				}
			}
			if (end == -1)
				break;
			if (found.Length > 0)
				found.Append(' ');
			found.Append(text, pos, end - pos + 1);
			text = text.Remove(pos, end - pos + 1);
			if (pos < text.Length && pos > 0 && text[pos] == ' ' && text[pos - 1] == ' ')
				text = text.Remove(pos, 1);
		}
		text = text.Trim();
		attributes = found.ToString();
	}
}
