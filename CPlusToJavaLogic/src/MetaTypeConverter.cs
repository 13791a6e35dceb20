/// <summary>
/// Rewrites the type queries made on one variable, using its declared type: "typeid(v)" becomes
/// "v.getClass()" (with ".name()" becoming ".getName()"), "decltype(v)" becomes the variable's
/// Java type, and "sizeof(v)" of a built-in value becomes the Java size constant ("Integer.BYTES").
/// </summary>
internal sealed class MetaTypeConverter
{
	/// <summary>
	/// The declared type of the variable is split into base name, template arguments and array
	/// suffix; decltype rebuilds the Java type by joining all three.
	/// </summary>
	private readonly string typeName;
	private readonly string typeArguments;
	private readonly string arraySuffix;
	private readonly bool isPointer;

	/// <summary>
	/// Nulls become "" so the concatenation and Length checks in Convert need no null tests.
	/// </summary>
	public MetaTypeConverter(string typeName, string typeArguments, string arraySuffix, bool isPointer)
	{
		this.typeName = typeName ?? "";
		this.typeArguments = typeArguments ?? "";
		this.arraySuffix = arraySuffix ?? "";
		this.isPointer = isPointer;
	}

	/// <summary>
	/// start and end bound the variable name in line, and the rewrite happens only when the name
	/// stands alone inside the parentheses. For example, "x = typeid(v).name();" becomes "x =
	/// v.getClass().getName();", and start and end then bound the "v" at index 4.
	/// </summary>
	public void Convert(ref string line, ref int start, ref int end)
	{
		int open = StatementScan.PreviousNonSpace(line, start - 1);
		if (open < 0 || line[open] != '(')
			return;
		int close = StatementScan.NextNonSpace(line, end);
		if (close == -1 || line[close] != ')')
			return;

		int keywordEnd = StatementScan.PreviousNonSpace(line, open - 1) + 1;
		int keywordStart = StatementScan.IdentifierStart(line, keywordEnd);
		string keyword = line.Substring(keywordStart, keywordEnd - keywordStart);
		// A keyword reached through '.' or ':' is a member or qualified name, so it is cleared and
		// the default case leaves the line as it is.
		if (keywordStart > 0 && (line[keywordStart - 1] == '.' || line[keywordStart - 1] == ':'))
			keyword = "";
		string variableName = line.Substring(start, end - start);

		string replacement;
		switch (keyword)
		{
			case "typeid":
				replacement = variableName + ".getClass()";
				// The ".name()" call lies after close, so replacing it first keeps keywordStart
				// and close valid for the outer replacement.
				if (StatementScan.TryGetMember(line, close + 1, out string member, out int memberStart, out int memberEnd, out int openParen, out _, out var arguments)
					&& member == "name" && openParen > -1 && arguments.Count == 0)
				{
					line = StatementScan.Replace(line, memberStart, memberEnd - memberStart, ".getName()");
				}
				break;
			case "decltype":
				replacement = typeName + typeArguments + arraySuffix;
				break;
			case "sizeof":
				// A pointer or array has no fixed Java size, so its sizeof is left unchanged.
				string size = isPointer || arraySuffix.Length > 0 ? "" : SizeConstant(TypeHelper.TypeFromName(typeName));
				if (size.Length == 0)
					return;
				replacement = size;
				break;
			default:
				return;
		}

		line = StatementScan.Replace(line, keywordStart, close + 1 - keywordStart, replacement);
		// The search only accepts a match inside the replacement text, so it cannot pick up a
		// later use of the same name.
		int found = line.IndexOf(variableName, keywordStart);
		if (found > -1 && found < keywordStart + replacement.Length)
		{
			start = found;
			end = start + variableName.Length;
		}
		else
		{
			// The variable name is gone (decltype, sizeof): the range now covers the replacement.
			start = keywordStart;
			end = keywordStart + replacement.Length;
		}
	}

	/// <summary>
	/// Unsigned types share the size of their signed type. An unlisted type returns "", and Convert
	/// then leaves the sizeof as it is.
	/// </summary>
	private static string SizeConstant(BasicType type)
	{
		switch (type)
		{
			case BasicType.Char: return "Character.BYTES";
			case BasicType.Boolean:
			case BasicType.SByte:
			case BasicType.Byte: return "Byte.BYTES";
			case BasicType.Short:
			case BasicType.UnsignedShort: return "Short.BYTES";
			case BasicType.Int:
			case BasicType.UnsignedInt: return "Integer.BYTES";
			case BasicType.Long:
			case BasicType.UnsignedLong: return "Long.BYTES";
			case BasicType.Float: return "Float.BYTES";
			case BasicType.Double: return "Double.BYTES";
			default: return "";
		}
	}
}
