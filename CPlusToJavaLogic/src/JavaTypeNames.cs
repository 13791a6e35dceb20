using System;

/// <summary>Target (Java) spellings of built-in and base types, and reading of type invocations.</summary>
public static class JavaTypeNames
{
	/// <summary>
	/// The Java name of a built-in type. Java has no unsigned types: unsigned ones take the
	/// signed type of the same size, or the next larger one when the "unsigned to next larger
	/// type" option is set.
	/// </summary>
	public static string JavaTypeName(BasicType type)
	{
		bool larger = Options.JavaOutputSettings.UnsignedAsLargerSignedType;
		switch (type)
		{
			case BasicType.Boolean: return "boolean";
			case BasicType.Char: return "char";
			case BasicType.SByte: return "byte";
			case BasicType.Byte: return larger ? "short" : "byte";
			case BasicType.Short: return "short";
			case BasicType.UnsignedShort: return larger ? "int" : "short";
			case BasicType.Int: return "int";
			case BasicType.UnsignedInt: return larger ? "long" : "int";
			case BasicType.Long: return "long";
			case BasicType.UnsignedLong: return "long";
			case BasicType.Float: return "float";
			case BasicType.Double: return "double";
			case BasicType.String: return "String";
			default: return "";
		}
	}

	/// <summary>
	/// True when the word at pos is part of a qualified name rather than a type on its own: it
	/// follows "::", '.' or "-&gt;", or is itself followed by "::". With memberOnly only the member
	/// accesses '.' and "-&gt;" count.
	/// </summary>
	public static bool IsPartOfQualifiedName(string text, int pos, string word, bool memberOnly)
	{
		int before = pos - 1;
		while (before > -1 && text[before] == ' ')
			before--;
		if (before > -1)
		{
			if (text[before] == '.' || before > 0 && text[before] == '>' && text[before - 1] == '-')
				return true;
			if (!memberOnly && before > 0 && text[before] == ':' && text[before - 1] == ':')
				return true;
		}
		if (memberOnly)
			return false;
		int after = pos + word.Length;
		while (after < text.Length && text[after] == ' ')
			after++;
		return after + 1 < text.Length && text[after] == ':' && text[after + 1] == ':';
	}

	/// <summary>
	/// The Java name for a base class: the standard exception classes become RuntimeException,
	/// other names are written with '.' for "::". The template parameter count does not change
	/// the name.
	/// </summary>
	public static string JavaBaseClassName(string baseName, int templateParameterCount)
	{
		string name = baseName.Trim();
		string bare = name.StartsWith("std::", StringComparison.Ordinal) ? name.Substring("std::".Length) : name;
		switch (bare)
		{
			case "exception":
			case "runtime_error":
			case "logic_error":
			case "domain_error":
			case "invalid_argument":
			case "length_error":
			case "out_of_range":
			case "range_error":
			case "overflow_error":
			case "underflow_error":
				return "RuntimeException";
			case "bad_alloc":
				return "OutOfMemoryError";
		}
		return name.Replace("::", ".");
	}

	/// <summary>
	/// Reads an invocation such as "new ns::Type&lt;int&gt;(a, b)": invocation gets the
	/// (qualified) name, typeArguments the angle-bracket part (or ""), and remainder the text
	/// after them. A leading "new" is skipped unless keepNew; with stopAtMember a '.' or "-&gt;"
	/// ends the name.
	/// </summary>
	public static void ReadInvocation(string text, out string invocation, out string typeArguments, out string remainder, bool keepNew, bool stopAtMember)
	{
		int start = 0;
		while (start < text.Length && char.IsWhiteSpace(text[start]))
			start++;
		if (!keepNew && string.CompareOrdinal(text, start, "new ", 0, 4) == 0)
		{
			start += 4;
			while (start < text.Length && char.IsWhiteSpace(text[start]))
				start++;
		}
		int end = start;
		while (end < text.Length)
		{
			char c = text[end];
			if (char.IsLetterOrDigit(c) || c == '_')
				end++;
			else if (c == ':' && end + 1 < text.Length && text[end + 1] == ':')
				end += 2;
			else if (!stopAtMember && c == '.')
				end++;
			else
				break;
		}
		invocation = text.Substring(start, end - start);
		typeArguments = "";
		if (end < text.Length && text[end] == '<')
		{
			int depth = 0;
			for (int i = end; i < text.Length; i++)
			{
				if (text[i] == '<')
					depth++;
				else if (text[i] == '>' && --depth == 0)
				{
					typeArguments = text.Substring(end, i - end + 1);
					end = i + 1;
					break;
				}
			}
		}
		remainder = text.Substring(end);
	}
}
