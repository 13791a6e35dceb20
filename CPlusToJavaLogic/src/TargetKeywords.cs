using System.Collections.Generic;
using System.Text;

/// <summary>
/// Words of the target language (Java) that the passes write, and the checks for words Java
/// reserves.
/// </summary>
internal static class TargetKeywords
{
	public const string New = Keywords.New;
	public const string Return = Keywords.Return;
	public const string This = Keywords.This;
	public const string Super = Keywords.Super;
	public const string Null = Keywords.Null;

	/// <summary>The Java keywords, which can never be used as names.</summary>
	internal static readonly HashSet<string> ReservedKeywords = new HashSet<string>
	{
		"abstract", "assert", "boolean", "break", "byte", "case", "catch", "char", "class", "const",
		"continue", "default", "do", "double", "else", "enum", "extends", "final", "finally",
		"float", "for", "goto", "if", "implements", "import", "instanceof", "int", "interface",
		"long", "native", "new", "package", "private", "protected", "public", "return", "short",
		"static", "strictfp", "super", "switch", "synchronized", "this", "throw", "throws",
		"transient", "try", "void", "volatile", "while"
	};

	/// <summary>The Java literals spelled like names, which can't be used as names either.</summary>
	internal static readonly HashSet<string> ReservedLiterals = new HashSet<string>
	{
		"true", "false", "null"
	};

	/// <summary>True for true, false and null.</summary>
	public static bool IsReservedLiteral(string word) => ReservedLiterals.Contains(word);

	/// <summary>True for a Java keyword.</summary>
	public static bool IsJavaKeyword(string word) => ReservedKeywords.Contains(word);

	/// <summary>True when Java doesn't allow the word as a name.</summary>
	public static bool IsReserved(string word) => IsJavaKeyword(word) || IsReservedLiteral(word);

	/// <summary>
	/// The name a C++ name gets when it is a word Java reserves: the keyword renaming tag of the
	/// Miscellaneous Options dialog is added as prefix or suffix ("package" -> "package_Keyword").
	/// </summary>
	public static string RenameReservedWord(string word)
	{
		string tag = Options.KeywordRenaming.Keyword_Conflict_Renaming_Tag;
		return Options.KeywordRenaming.Keyword_Conflict_Renaming_Is_Suffix ? word + tag : tag + word;
	}

	/// <summary>
	/// Final pass: a name that the first pass marked "@word" because it is a Java reserved word
	/// gets its Java name ("@package" -> "package_Keyword"). Annotations such as "@Override" and
	/// text in string and character literals and comments are left alone.
	/// </summary>
	public static void RenameMarkedReservedWords(ref string line)
	{
		string trimmed = line.TrimStart();
		// javadoc tags such as "@return" in the lines of a block comment stay as they are
		if (line.IndexOf('@') == -1 || trimmed.StartsWith('*') || trimmed.StartsWith("/*"))
		{
			return;
		}
		StringBuilder result = new StringBuilder(line.Length + 16);
		int i = 0;
		while (i < line.Length)
		{
			char c = line[i];
			if (c == '"' || c == '\'')
			{
				int end = StatementScan.SkipLiteral(line, i) + 1;
				result.Append(line, i, end - i);
				i = end;
			}
			else if (c == '/' && i + 1 < line.Length && line[i + 1] == '/')
			{
				result.Append(line, i, line.Length - i);
				break;
			}
			else if (c == '/' && i + 1 < line.Length && line[i + 1] == '*')
			{
				int close = line.IndexOf("*/", i + 2);
				int end = close == -1 ? line.Length : close + 2;
				result.Append(line, i, end - i);
				i = end;
			}
			else if (c == '@' && (i == 0 || !IsNameChar(line[i - 1])))
			{
				int end = i + 1;
				while (end < line.Length && IsNameChar(line[end]))
				{
					end++;
				}
				string word = line.Substring(i + 1, end - i - 1);
				if (IsReserved(word))
				{
					result.Append(RenameReservedWord(word));
				}
				else
				{
					result.Append(line, i, end - i);
				}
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

	private static bool IsNameChar(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '$';
}
