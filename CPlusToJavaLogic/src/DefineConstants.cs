using System.Collections.Generic;
using System.Text;

/// <summary>
/// Collects the constants that the first cleanup pass makes of "#define NAME value" lines. They
/// are written into one "DefineConstants" class, and uses of the names are qualified with it.
/// </summary>
public static class DefineConstants
{
	public const string ClassName = "DefineConstants";

	// Symbol -> declaration ("public static final int MAX = 10;"), in definition order.
	private static readonly Dictionary<string, string> constants = new Dictionary<string, string>();
	private static readonly List<string> order = new List<string>();
	// Names defined by the file being converted: a later definition in the same file wins.
	private static readonly HashSet<string> definedInFile = new HashSet<string>();

	/// <summary>Starts a new file.</summary>
	public static void BeginFile()
	{
		definedInFile.Clear();
	}

	/// <summary>Records a constant; a name seen again keeps its first definition unless it is redefined in the same file.</summary>
	public static void AddConstant(string symbol, string declaration)
	{
		if (!constants.ContainsKey(symbol))
		{
			order.Add(symbol);
			constants[symbol] = declaration;
		}
		else if (definedInFile.Contains(symbol))
		{
			constants[symbol] = declaration;
		}
		definedInFile.Add(symbol);
	}

	/// <summary>True when "#define symbol value" became a constant of the class.</summary>
	public static bool IsConstant(string symbol) => constants.ContainsKey(symbol);

	/// <summary>
	/// Qualifies each whole-word use of a collected constant with the class name, outside string
	/// and character literals and comments. Preprocessor directive lines are left alone.
	/// </summary>
	public static void QualifyConstantUses(ref string line)
	{
		if (constants.Count == 0 || line.TrimStart().StartsWith('#'))
			return;
		var result = new StringBuilder(line.Length);
		int i = 0;
		while (i < line.Length)
		{
			char c = line[i];
			if (c == '/' && i + 1 < line.Length && (line[i + 1] == '/' || line[i + 1] == '*'))
			{
				// Comments are copied unchanged: a line comment to the end, a block comment to its close.
				int end = line[i + 1] == '/' ? line.Length : line.IndexOf("*/", i + 2, System.StringComparison.Ordinal);
				end = end == -1 ? line.Length : System.Math.Min(end + (line[i + 1] == '*' ? 2 : 0), line.Length);
				result.Append(line, i, end - i);
				i = end;
			}
			else if (c == '"' || c == '\'')
			{
				int end = StatementScan.SkipLiteral(line, i) + 1;
				result.Append(line, i, end - i);
				i = end;
			}
			else if (char.IsLetter(c) || c == '_')
			{
				int end = i;
				while (end < line.Length && (char.IsLetterOrDigit(line[end]) || line[end] == '_'))
					end++;
				string word = line.Substring(i, end - i);
				bool qualified = i > 0 && (line[i - 1] == '.' || (i > 1 && line[i - 1] == ':' && line[i - 2] == ':') || (i > 1 && line[i - 1] == '>' && line[i - 2] == '-'));
				if (!qualified && constants.ContainsKey(word))
					result.Append(ClassName).Append('.');
				result.Append(word);
				i = end;
			}
			else
			{
				result.Append(c);
				i++;
			}
		}
		line = result.ToString();
	}

	/// <summary>
	/// The class holding every collected constant, or "" when there is none. Reading it hands the
	/// constants over and empties the collection for the next conversion.
	/// </summary>
	public static string ConvertedCode
	{
		get
		{
			if (order.Count == 0)
				return "";
			var code = new StringBuilder();
			// It is appended to the converted code, so it starts on a line of its own after a blank line.
			code.Append("\r\n\r\npublic final class ").Append(ClassName).Append("\r\n{\r\n");
			foreach (string symbol in order)
				code.Append('\t').Append(constants[symbol]).Append("\r\n");
			code.Append("}\r\n");
			constants.Clear();
			order.Clear();
			definedInFile.Clear();
			return code.ToString();
		}
	}
}
