using System.Text;

/// <summary>
/// Rewrites uses of by-reference parameters that the conversion placed in RefObject holders:
/// each use "x" becomes "x.argValue".
/// </summary>
internal static class RefSubstitution
{
	/// <summary>
	/// Appends the RefObject value field to every whole-word use of a substituted name that does
	/// not already carry it. With initializerOnly, only the text after the first top-level '=' is
	/// rewritten, so the declared name of a definition stays as it is.
	/// </summary>
	public static string ConvertSubstitutableRefs(string text, bool initializerOnly, ConversionArguments arguments)
	{
		if (arguments == null || arguments.SubstitutedRefNames.Count == 0 || string.IsNullOrEmpty(text))
			return text;

		int startIndex = 0;
		if (initializerOnly)
		{
			int equalsIndex = FindAssignment(text);
			if (equalsIndex == -1)
				return text;
			startIndex = equalsIndex + 1;
		}

		string fieldSuffix = "." + HelperClasses.RefArgValueFieldName;
		var result = new StringBuilder(text.Substring(0, startIndex));
		int i = startIndex;
		while (i < text.Length)
		{
			char c = text[i];
			if (c == '"' || c == '\'')
			{
				int end = StatementScan.SkipLiteral(text, i);
				result.Append(text, i, end - i + 1);
				i = end + 1;
				continue;
			}
			if (char.IsLetter(c) || c == '_')
			{
				int end = i;
				while (end < text.Length && (char.IsLetterOrDigit(text[end]) || text[end] == '_'))
					end++;
				string word = text.Substring(i, end - i);
				result.Append(word);
				bool isMemberName = i > 0 && (text[i - 1] == '.' || i > 1 && text[i - 1] == '>' && text[i - 2] == '-' || i > 1 && text[i - 1] == ':' && text[i - 2] == ':');
				if (!isMemberName && arguments.SubstitutedRefNames.Contains(word) && string.CompareOrdinal(text, end, fieldSuffix, 0, fieldSuffix.Length) != 0)
					result.Append(fieldSuffix);
				i = end;
				continue;
			}
			result.Append(c);
			i++;
		}
		return result.ToString();
	}

	internal static int FindAssignment(string text)
	{
		int depth = 0;
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (c == '(' || c == '[' || c == '{' || c == '<')
				depth++;
			else if (c == ')' || c == ']' || c == '}' || c == '>')
				depth--;
			else if (c == '=' && depth <= 0)
			{
				bool isComparison = i + 1 < text.Length && text[i + 1] == '=' || i > 0 && "=!<>".IndexOf(text[i - 1]) > -1;
				if (!isComparison)
					return i;
			}
		}
		return -1;
	}
}
