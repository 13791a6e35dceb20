using System.Text;

/// <summary>
/// Rewrites type text between notations.
/// </summary>
internal static class TypeNameConversion
{
	/// <summary>
	/// Writes generic type arguments in square brackets: "map&lt;int, vector&lt;T&gt;&gt;" becomes
	/// "map[int, vector[T]]". Angle brackets that are operators ("a &lt; b", "&lt;&lt;") are left.
	/// </summary>
	public static void ConvertToBracketForm(ref string typeText)
	{
		if (string.IsNullOrEmpty(typeText) || typeText.IndexOf('<') == -1)
			return;

		var result = new StringBuilder(typeText);
		int depth = 0;
		for (int i = 0; i < result.Length; i++)
		{
			char c = result[i];
			if (c == '<')
			{
				bool isOperator = i + 1 < result.Length && (result[i + 1] == '<' || result[i + 1] == '=') || i > 0 && result[i - 1] == ' ';
				if (!isOperator)
				{
					result[i] = '[';
					depth++;
				}
			}
			else if (c == '>' && depth > 0)
			{
				result[i] = ']';
				depth--;
			}
		}
		typeText = result.ToString();
	}
}
