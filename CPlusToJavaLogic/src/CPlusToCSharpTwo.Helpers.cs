using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// The per-line steps of the second cleanup pass (CleanupPassTwo). Each normalises one kind of C++
/// construct so the analysis and conversion passes see one spelling of it.
/// </summary>
public static partial class CppToJavaConverter
{
	private static readonly string[] IgnoredQualifiers = { "register", "__restrict", "__restrict__", "restrict", "__cdecl", "__stdcall", "__fastcall", "__thiscall", "__vectorcall", "__clrcall", "_cdecl", "_stdcall" };

	private static readonly string[] IgnoredSpecifiers = { "inline", "__inline__", "forceinline", "explicit", "mutable", "constinit" };

	// Standard macros with a fixed value (C/C++ facts).
	private static readonly string[,] StandardMacroValues =
	{
		{ "EXIT_SUCCESS", "0" }, { "EXIT_FAILURE", "1" }, { "CHAR_BIT", "8" },
		{ "SCHAR_MIN", "(-128)" }, { "SCHAR_MAX", "127" }, { "UCHAR_MAX", "255" },
		{ "SHRT_MIN", "(-32768)" }, { "SHRT_MAX", "32767" }, { "USHRT_MAX", "65535" },
		{ "INT_MIN", "(-2147483647 - 1)" }, { "INT_MAX", "2147483647" },
		{ "LLONG_MIN", "(-9223372036854775807LL - 1)" }, { "LLONG_MAX", "9223372036854775807LL" }
	};

	// Names Java reserves in declarations although they are ordinary identifiers in C++.
	private static readonly string[] JavaContextualKeywords = { "var", "record", "yield", "sealed", "permits" };

	/// <summary>Drops qualifiers with no Java meaning (register, restrict, calling conventions).</summary>
	private static void NormalizeQualifiers(ref string line)
	{
		foreach (string qualifier in IgnoredQualifiers)
			RemoveWord(ref line, qualifier);
	}

	/// <summary>Removes every whole-word occurrence of word (outside literals) with one space next to it.</summary>
	private static void RemoveWord(ref string line, string word)
	{
		int pos;
		while ((pos = StringUtility.IndexOfWord(line, word, 0, true)) > -1)
		{
			int end = pos + word.Length;
			if (end < line.Length && line[end] == ' ')
				end++;
			else if (pos > 0 && line[pos - 1] == ' ')
				pos--;
			line = line.Remove(pos, end - pos);
		}
	}

	/// <summary>"a [10]" becomes "a[10]" and "[ ]" becomes "[]", so array declarators are one token.</summary>
	private static void NormalizeDeclarators(ref string line)
	{
		if (line.IndexOf('[') == -1)
			return;
		var result = new StringBuilder(line.Length);
		for (int i = 0; i < line.Length; i++)
		{
			char c = line[i];
			if (c == ' ' && i > 0 && (char.IsLetterOrDigit(line[i - 1]) || line[i - 1] == '_' || line[i - 1] == ']'))
			{
				int next = i;
				while (next < line.Length && line[next] == ' ')
					next++;
				if (next < line.Length && line[next] == '[' && (next + 1 >= line.Length || line[next + 1] != '['))
				{
					i = next - 1;
					continue;
				}
			}
			result.Append(c);
		}
		line = result.ToString().Replace("[ ]", "[]");
	}

	/// <summary>
	/// A local "constexpr" variable becomes "const", the form the later passes turn into a final
	/// local; "constexpr const" gives one "const".
	/// </summary>
	private static void ConvertConstexprLocalToConst(ref string line)
	{
		string trimmed = line.TrimStart();
		if (!trimmed.StartsWith("constexpr ") && !trimmed.StartsWith("static constexpr "))
			return;
		int paren = trimmed.IndexOf('(');
		int equals = trimmed.IndexOf('=');
		// A constexpr function keeps its specifier here.
		if (paren > -1 && (equals == -1 || paren < equals))
			return;
		string indent = line.Substring(0, line.Length - trimmed.Length);
		trimmed = StringUtility.Replace(trimmed, "constexpr const", "const", true, true);
		trimmed = StringUtility.Replace(trimmed, "constexpr", "const", true, true);
		line = indent + trimmed;
	}

	private static bool EndsWithWord(StringBuilder text, string word)
	{
		if (text.Length < word.Length)
			return false;
		if (text.ToString(text.Length - word.Length, word.Length) != word)
			return false;
		return text.Length == word.Length || !(char.IsLetterOrDigit(text[text.Length - word.Length - 1]) || text[text.Length - word.Length - 1] == '_');
	}

	/// <summary>An explicit constructor call written "X::X(...)" becomes "X(...)".</summary>
	private static void FormatExplicitConstructorCalls(ref string line)
	{
		int pos = -1;
		while ((pos = line.IndexOf("::", pos + 1, StringComparison.Ordinal)) > 0)
		{
			int start = pos;
			while (start > 0 && (char.IsLetterOrDigit(line[start - 1]) || line[start - 1] == '_'))
				start--;
			string name = line.Substring(start, pos - start);
			if (name.Length == 0 || start > 0 && (line[start - 1] == ':' || line[start - 1] == '~'))
				continue;
			int after = pos + 2;
			if (string.CompareOrdinal(line, after, name, 0, name.Length) == 0 && after + name.Length < line.Length)
			{
				int next = after + name.Length;
				while (next < line.Length && line[next] == ' ')
					next++;
				// A definition "X::X(...)" (at the start of a line, or after specifiers such as
				// "inline") is a constructor definition, not a call: a call follows an operator,
				// an opening bracket or return/throw/new.
				var before = new StringBuilder(line.Substring(0, start).TrimEnd());
				bool isDefinition = before.Length == 0 || (char.IsLetterOrDigit(before[before.Length - 1]) || before[before.Length - 1] == '>' || before[before.Length - 1] == '_')
					&& !EndsWithWord(before, "return") && !EndsWithWord(before, "throw") && !EndsWithWord(before, "new");
				if (next < line.Length && line[next] == '(' && !isDefinition)
					line = line.Remove(start, name.Length + 2);
			}
		}
	}

	/// <summary>
	/// Puts single spaces around the shift operators "&lt;&lt;" and "&gt;&gt;" (and their
	/// assignments) outside literals; a "&gt;&gt;" that closes template arguments is left alone.
	/// </summary>
	private static void FormatBitShiftOperators(ref string line)
	{
		if (line.IndexOf("<<", StringComparison.Ordinal) == -1 && line.IndexOf(">>", StringComparison.Ordinal) == -1)
			return;
		var result = new StringBuilder(line.Length + 8);
		int openAngles = 0;
		for (int i = 0; i < line.Length; i++)
		{
			char c = line[i];
			if (c == '"' || c == '\'')
			{
				i = Brackets.AppendLiteral(result, line, i);
				continue;
			}
			bool shift = (c == '<' || c == '>') && i + 1 < line.Length && line[i + 1] == c;
			// A statement end or an assignment closes any comparison taken for a template.
			if (c == ';' || c == '=' && i > 0 && "<>!=".IndexOf(line[i - 1]) == -1 && (i + 1 >= line.Length || line[i + 1] != '='))
				openAngles = 0;
			if (c == '<' && !shift && i > 0 && (char.IsLetterOrDigit(line[i - 1]) || line[i - 1] == '_'))
				openAngles++;
			else if (c == '>' && !shift && openAngles > 0)
				openAngles--;
			if (!shift || (c == '>' && openAngles > 0) || EndsWithWord(result, "operator") || result.ToString().TrimEnd().EndsWith("operator", StringComparison.Ordinal))
			{
				if (shift && c == '>' && openAngles > 0)
				{
					openAngles = Math.Max(0, openAngles - 2);
					result.Append(">>");
					i++;
					continue;
				}
				result.Append(c);
				continue;
			}
			string op = i + 2 < line.Length && line[i + 2] == '=' ? new string(c, 2) + "=" : new string(c, 2);
			while (result.Length > 0 && result[result.Length - 1] == ' ')
				result.Length--;
			if (result.Length > 0 && result[result.Length - 1] != '(')
				result.Append(' ');
			result.Append(op).Append(' ');
			i += op.Length - 1;
			while (i + 1 < line.Length && line[i + 1] == ' ')
				i++;
		}
		line = result.ToString();
	}

	/// <summary>"for (;;)" in any spacing becomes "while (true)".</summary>
	private static void CleanupForLoopConditions(ref string line)
	{
		if (StringUtility.IndexOfWord(line, "for", 0, true) == -1)
			return;
		string compact = TextHelper.RemoveWhiteSpace(line);
		int pos = compact.IndexOf("for(;;)", StringComparison.Ordinal);
		if (pos > -1 && (pos == 0 || !(char.IsLetterOrDigit(compact[pos - 1]) || compact[pos - 1] == '_')))
		{
			int forPos = StringUtility.IndexOfWord(line, "for", 0, true);
			int close = line.IndexOf(')', forPos);
			line = line.Substring(0, forPos) + "while (true)" + line.Substring(close + 1);
		}
	}

	/// <summary>
	/// Removes the spaces inside template argument lists: "vector &lt; int &gt;" becomes
	/// "vector&lt;int&gt;" and "&gt; &gt;" becomes "&gt;&gt;". A '&lt;' whose span holds logical
	/// or arithmetic operators is a comparison and is left alone.
	/// </summary>
	private static void FormatTemplateBrackets(ref string line)
	{
		int open = -1;
		while ((open = line.IndexOf('<', open + 1)) > -1)
		{
			int nameEnd = open;
			while (nameEnd > 0 && line[nameEnd - 1] == ' ')
				nameEnd--;
			if (nameEnd == 0 || !(char.IsLetterOrDigit(line[nameEnd - 1]) || line[nameEnd - 1] == '_'))
				continue;
			if (open + 1 < line.Length && (line[open + 1] == '<' || line[open + 1] == '='))
			{
				open++;
				continue;
			}
			int depth = 0, close = -1, parens = 0;
			for (int i = open; i < line.Length && close == -1; i++)
			{
				char c = line[i];
				if (c == '(')
					parens++;
				else if (c == ')' && --parens < 0)
					break;
				if (c == '<')
					depth++;
				else if (c == '>')
				{
					if (--depth == 0)
						close = i;
				}
				else if (c == ';' || c == '{' || c == '"' || c == '\'' || c == '?' || c == '|' || c == '&' && i + 1 < line.Length && line[i + 1] == '&' || c == '=' && i + 1 < line.Length && line[i + 1] == '=')
					break;
			}
			if (close == -1)
				continue;
			string inner = line.Substring(open + 1, close - open - 1);
			string compact = inner.Trim();
			while (compact.Contains("> >"))
				compact = compact.Replace("> >", ">>");
			compact = compact.Replace("< ", "<").Replace(" >", ">").Replace(" <", "<");
			line = line.Substring(0, nameEnd) + "<" + compact + ">" + line.Substring(close + 1);
			open = nameEnd;
		}
	}

	/// <summary>
	/// An rvalue reference parameter "T&amp;&amp; name" becomes "T&amp; name": Java passes both alike.
	/// Only a "&amp;&amp;" between a type and a parameter name inside parentheses is changed.
	/// </summary>
	private static void FormatReferenceParameters(ref string line)
	{
		int pos = -1;
		while ((pos = line.IndexOf("&&", pos + 1, StringComparison.Ordinal)) > -1)
		{
			int before = pos - 1;
			while (before > -1 && line[before] == ' ')
				before--;
			int after = pos + 2;
			while (after < line.Length && line[after] == ' ')
				after++;
			if (before < 0 || after >= line.Length)
				continue;
			bool typeBefore = char.IsLetterOrDigit(line[before]) || line[before] == '_' || line[before] == '>';
			int nameEnd = after;
			while (nameEnd < line.Length && (char.IsLetterOrDigit(line[nameEnd]) || line[nameEnd] == '_'))
				nameEnd++;
			if (!typeBefore || nameEnd == after || char.IsDigit(line[after]))
				continue;
			int next = nameEnd;
			while (next < line.Length && line[next] == ' ')
				next++;
			bool endsParameter = next == line.Length || line[next] == ',' || line[next] == ')' || line[next] == '=';
			if (endsParameter && IsInParameterList(line, pos))
				line = line.Remove(pos, 1);
		}
	}

	private static readonly HashSet<string> NonDeclarationWords = new HashSet<string> { "return", "case", "throw", "else", "new", "delete", "sizeof", "co_return", "co_yield", "if", "while", "for", "switch", "catch", "decltype", "alignof" };

	/// <summary>
	/// True when pos lies inside the parameter list of a function declaration: the '(' that
	/// encloses it follows "Type name", not a keyword, an operator or a call.
	/// </summary>
	private static bool IsInParameterList(string line, int pos)
	{
		int depth = 0, open = -1;
		for (int i = pos - 1; i > -1 && open == -1; i--)
		{
			if (line[i] == ')')
				depth++;
			else if (line[i] == '(')
			{
				if (depth == 0)
					open = i;
				else
					depth--;
			}
		}
		if (open < 1)
			return false;
		string prefix = line.Substring(0, open).TrimEnd();
		int nameStart = prefix.Length;
		while (nameStart > 0 && (char.IsLetterOrDigit(prefix[nameStart - 1]) || prefix[nameStart - 1] == '_' || prefix[nameStart - 1] == ':' || prefix[nameStart - 1] == '~'))
			nameStart--;
		string name = prefix.Substring(nameStart);
		string beforeName = prefix.Substring(0, nameStart).TrimEnd();
		if (name.Length == 0 || beforeName.Length == 0 || NonDeclarationWords.Contains(name))
			return false;
		char last = beforeName[beforeName.Length - 1];
		if (!(char.IsLetterOrDigit(last) || last == '_' || last == '>' || last == '*' || last == '&'))
			return false;
		int wordStart = beforeName.Length;
		while (wordStart > 0 && (char.IsLetterOrDigit(beforeName[wordStart - 1]) || beforeName[wordStart - 1] == '_'))
			wordStart--;
		return !NonDeclarationWords.Contains(beforeName.Substring(wordStart)) && beforeName.IndexOf('=') == -1;
	}

	/// <summary>"NULL" and "__null" become "nullptr", the one null spelling the later passes convert.</summary>
	private static void ConvertNullKeywords(ref string line)
	{
		if (line.IndexOf("NULL", StringComparison.Ordinal) > -1)
			line = StringUtility.Replace(line, "NULL", "nullptr", true, true);
		if (line.IndexOf("__null", StringComparison.Ordinal) > -1)
			line = StringUtility.Replace(line, "__null", "nullptr", true, true);
	}

	/// <summary>
	/// The Win32 pointer, Windows and string typedef names become C spellings (ConvertWin32PointerTypedefs, ConvertWindowsTypedefs, ConvertStringPointerTypedefs),
	/// which the analysis reads and the declaration converters map to Java types.
	/// </summary>
	private static void CleanupTypeNames(ref string line)
	{
		ConvertWin32PointerTypedefs(ref line);
		ConvertWindowsTypedefs(ref line);
		ConvertStringPointerTypedefs(ref line);
	}

	/// <summary>
	/// Drops specifiers that have no Java counterpart ("inline", "explicit", "mutable", ...) and an
	/// empty exception specification "throw()" or a bare "noexcept".
	/// </summary>
	private static void CleanupKeywords(ref string line)
	{
		foreach (string keyword in IgnoredSpecifiers)
		{
			// An inline namespace is flagged and handled later in the pass.
			if (keyword != "inline" || StringUtility.IndexOfWord(line, "inline namespace", 0, true) == -1)
				RemoveWord(ref line, keyword);
		}
		if (line.IndexOf("throw", StringComparison.Ordinal) > -1)
			line = StringUtility.ReplaceSymbols(line, ") throw()", ")", true, true);
		int noexceptPos = StringUtility.IndexOfWord(line, "noexcept", 0, true);
		if (noexceptPos > -1 && (noexceptPos + "noexcept".Length >= line.Length || StringUtility.NextNonSpaceCharacter(line, noexceptPos + "noexcept".Length) != '('))
			RemoveWord(ref line, "noexcept");
	}

	/// <summary>String and character literal prefixes and the _T/TEXT wrappers go (RemoveStringLiteralPrefixes, RemoveCharLiteralPrefixes).</summary>
	private static void CleanupLiterals(ref string line)
	{
		RemoveStringLiteralPrefixes(ref line);
		RemoveCharLiteralPrefixes(ref line);
	}

	/// <summary>Standard macros with fixed values become those values.</summary>
	private static void ConvertMacros(ref string line)
	{
		for (int index = 0; index < StandardMacroValues.GetLength(0); index++)
		{
			string name = StandardMacroValues[index, 0];
			if (line.IndexOf(name, StringComparison.Ordinal) > -1)
				line = StringUtility.Replace(line, name, StandardMacroValues[index, 1], true, true);
		}
	}

	/// <summary>
	/// A declared name that Java reserves ("var", "record", "yield", ...) gets the '@' escape the
	/// later passes rename like any other keyword name.
	/// </summary>
	private static void CheckNameDeclarations(ref string line)
	{
		foreach (string name in JavaContextualKeywords)
		{
			int pos = -1;
			while ((pos = StringUtility.IndexOfWord(line, name, pos + 1, true)) > -1)
			{
				if (pos > 0 && line[pos - 1] == '@')
					continue;
				char previous = StringUtility.PreviousNonSpaceCharacter(line, pos - 1);
				char next = pos + name.Length < line.Length ? StringUtility.NextNonSpaceCharacter(line, pos + name.Length) : '\0';
				bool declared = (char.IsLetterOrDigit(previous) || previous == '_' || previous == '>' || previous == '*' || previous == '&') && (next == ';' || next == '=' || next == ',' || next == '(' || next == ')' || next == '[' || next == '\0');
				bool used = previous == '(' || previous == ',' || previous == '=' || previous == '\0' || previous == '.' || previous == '!' || previous == '+' || previous == '-';
				if (declared || used)
					line = line.Insert(pos, "@");
			}
		}
	}

	/// <summary>
	/// An explicit template instantiation ("template class X&lt;int&gt;;", "extern template struct
	/// Y&lt;T&gt;;") has no Java counterpart and is dropped (ConvertDeclspecModifiers comments out those with __declspec);
	/// otherwise CppToJavaConverter's SplitParenthesizedCommaAssignment splits "x=(a, b);" into the lines after.
	/// </summary>
	private static bool IsSkippableDeclaration(string line, List<string> lines, int index)
	{
		string trimmed = line.Trim();
		trimmed = trimmed.StartsWith("extern ", StringComparison.Ordinal) ? trimmed.Substring("extern ".Length) : trimmed;
		return (trimmed.StartsWith("template class ", StringComparison.Ordinal) || trimmed.StartsWith("template struct ", StringComparison.Ordinal)) && trimmed.EndsWith(';')
			|| SplitParenthesizedCommaAssignment(line, lines, index);
	}

	private static readonly Regex ElaboratedTypeDeclaration = new Regex(@"^(\s*(?:(?:static|const|extern)\s+)*)(?:struct|class|union|enum)\s+(?!class\b|struct\b)(?=[\w:]+(?:\s+[A-Za-z_]|\s*[*&]))");

	/// <summary>
	/// ConvertInlineAssemblyLine for "asm" lines; in other declarations an elaborated type, "struct
	/// Point p;" or "enum Color c = RED;", loses its class-key: Java names the type alone. A class
	/// header (neither ';' nor '(', or a body or base list on the line) keeps it.
	/// </summary>
	private static void ConvertDeclarationLine(ref string line, List<string> lines, int index)
	{
		string trimmed = line.TrimEnd();
		if (!ConvertInlineAssemblyLine(ref line, lines, index) && (trimmed.EndsWith(';') || trimmed.IndexOf('(') > -1) && trimmed.IndexOf('{') == -1 && trimmed.Replace("::", "").IndexOf(':') == -1)
			line = ElaboratedTypeDeclaration.Replace(line, "$1");
	}
}

/// <summary>Helpers of the second cleanup pass that are not tied to its line loop.</summary>
internal static class ConversionUtility
{
	/// <summary>
	/// Leading tabs become four spaces each, and other tabs outside literals one space.
	/// </summary>
	internal static void ReplaceTabsWithSpaces(ref string line)
	{
		if (line.IndexOf('\t') == -1)
			return;
		var result = new StringBuilder(line.Length + 8);
		bool leading = true;
		for (int i = 0; i < line.Length; i++)
		{
			char c = line[i];
			if (c != '\t' && c != ' ')
				leading = false;
			if (c == '"' || c == '\'')
			{
				i = Brackets.AppendLiteral(result, line, i);
				continue;
			}
			if (c == '\t')
				result.Append(leading ? "    " : " ");
			else
				result.Append(c);
		}
		line = result.ToString();
	}

	/// <summary>The value of the next enumerator after one with the given value (see NumericLiteralHelper.NextEnumeratorValue).</summary>
	internal static string IncrementValue(string value) => NumericLiteralHelper.NextEnumeratorValue(value);
}

/// <summary>
/// Notes the macros that code lines still use after expansion: names with several conflicting
/// definitions stay unexpanded and end up as identifiers.
/// </summary>
internal static class DefineTracker
{
	private static readonly HashSet<string> unexpandedMacros = new HashSet<string>();

	internal static IReadOnlyCollection<string> UnexpandedMacros => unexpandedMacros;

	internal static void Reset() => unexpandedMacros.Clear();

	internal static void Check(string line)
	{
		var macros = CPlusToCSharpLogic.GlobalMacros.Current;
		if (macros == null)
			return;
		int i = 0;
		while (i < line.Length)
		{
			char c = line[i];
			if (c == '"' || c == '\'')
			{
				i = StatementScan.SkipLiteral(line, i) + 1;
				continue;
			}
			if (char.IsLetter(c) || c == '_')
			{
				int end = i;
				while (end < line.Length && (char.IsLetterOrDigit(line[end]) || line[end] == '_'))
					end++;
				string word = line.Substring(i, end - i);
				if (macros.IsLocalMacro(word))
					unexpandedMacros.Add(word);
				i = end;
				continue;
			}
			i++;
		}
	}
}
