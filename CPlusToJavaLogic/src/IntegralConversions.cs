/// <summary>
/// Rewrites uses of integral, enum and character variables where Java's semantics differ from
/// C++: unsigned division and comparison, enums compared with numbers, strings compared with
/// character literals.
/// </summary>
internal static class IntegralConversions
{
	private static readonly IntegralWrapper UnsignedIntWrapper = new IntegralWrapper("Integer", BasicType.UnsignedInt);
	private static readonly IntegralWrapper UnsignedLongWrapper = new IntegralWrapper("Long", BasicType.UnsignedLong);

	/// <summary>
	/// The wrapper for unsigned int and unsigned long long, whose Java counterparts are signed
	/// (when the unsigned types are kept at their size); false for other types.
	/// </summary>
	public static bool TryGetWrapper(BasicType type, out IntegralWrapper wrapper)
	{
		switch (type)
		{
			case BasicType.UnsignedInt:
				wrapper = UnsignedIntWrapper;
				return true;
			case BasicType.UnsignedLong:
				wrapper = UnsignedLongWrapper;
				return true;
			default:
				wrapper = null;
				return false;
		}
	}

	/// <summary>The boxed Java type for a type argument: "int" gives "Integer", "bool" gives "Boolean"; other types are returned unchanged.</summary>
	public static string GetBoxedTypeName(string typeName)
	{
		switch (TypeHelper.TypeFromName(typeName))
		{
			case BasicType.Boolean: return "Boolean";
			case BasicType.Char: return "Character";
			case BasicType.SByte:
			case BasicType.Byte: return "Byte";
			case BasicType.Short:
			case BasicType.UnsignedShort: return "Short";
			case BasicType.Int:
			case BasicType.UnsignedInt: return "Integer";
			case BasicType.Long:
			case BasicType.UnsignedLong: return "Long";
			case BasicType.Float: return "Float";
			case BasicType.Double: return "Double";
			case BasicType.String: return "String";
			default: return (typeName ?? "").Trim();
		}
	}

	/// <summary>
	/// An enum variable compared with a number ("e == 2", "e &lt; 3") or ordered against another
	/// value ("e &lt; Color.Red") is compared by value: ".getValue()" is added to the variable,
	/// and to an enum constant on the other side.
	/// </summary>
	public static void ConvertEnumComparison(ref string line, string variableName, string typeName, int start, int end)
	{
		int op = StatementScan.NextNonSpace(line, end);
		if (op == -1 || StatementScan.IsAt(line, end, ".getValue()"))
			return;
		string comparison = ComparisonAt(line, op);
		if (comparison.Length == 0)
			return;

		int operandStart = StatementScan.NextNonSpace(line, op + comparison.Length);
		if (operandStart == -1)
			return;
		int operandEnd = StatementScan.OperandEnd(line, operandStart);
		string operand = line.Substring(operandStart, operandEnd - operandStart).Trim();
		if (operand.Length == 0 || operand == "null")
			return;

		bool isNumber = TypeHelper.IsNumericType(TypeHelper.ExpressionType(operand));
		bool isOrdering = comparison != "==" && comparison != "!=";
		if (!isNumber && !isOrdering)
			return;

		if (!isNumber && ConversionContext.Current.IsEnumConstant(operand))
			line = line.Insert(operandEnd, ".getValue()");
		line = line.Insert(end, ".getValue()");
	}

	/// <summary>
	/// Unsigned arithmetic through the wrapper class, when the variable is the left operand:
	/// "u / v" becomes "Integer.divideUnsigned(u, v)", "u % v" becomes
	/// "Integer.remainderUnsigned(u, v)" and "u &lt; v" becomes "Integer.compareUnsigned(u, v) &lt; 0".
	/// </summary>
	public static void ConvertWrapper(ref string line, IntegralWrapper wrapper, string variableName, ref int start, ref int end)
	{
		if (wrapper == null)
			return;
		int op = StatementScan.NextNonSpace(line, end);
		if (op == -1)
			return;

		string method;
		string comparison = "";
		char c = line[op];
		bool isCompound = op + 1 < line.Length && line[op + 1] == '=';
		if (c == '/' && !isCompound && !(op + 1 < line.Length && (line[op + 1] == '/' || line[op + 1] == '*')))
			method = "divideUnsigned";
		else if (c == '%' && !isCompound)
			method = "remainderUnsigned";
		else if ((c == '<' || c == '>') && !(op + 1 < line.Length && line[op + 1] == c))
		{
			method = "compareUnsigned";
			comparison = isCompound ? c + "=" : c.ToString();
		}
		else
			return;

		// Only a plain left operand: not a member, index or part of a larger expression.
		int before = StatementScan.PreviousNonSpace(line, start - 1);
		if (before > -1 && (line[before] == '.' || line[before] == '*' || line[before] == '/' || line[before] == '%'))
			return;

		int operandStart = StatementScan.NextNonSpace(line, op + (comparison.Length > 0 ? comparison.Length : 1));
		if (operandStart == -1)
			return;
		int operandEnd = StatementScan.OperandEnd(line, operandStart);
		string operand = line.Substring(operandStart, operandEnd - operandStart).Trim();
		if (operand.Length == 0)
			return;

		string call = wrapper.ClassName + "." + method + "(" + variableName + ", " + operand + ")" + (comparison.Length > 0 ? " " + comparison + " 0" : "");
		line = StatementScan.Replace(line, start, operandEnd - start, call);
		int shift = (wrapper.ClassName + "." + method + "(").Length;
		start += shift;
		end += shift;
	}

	/// <summary>
	/// With the "smallest signed type with bitmasking" option a read of an unsigned char, short or
	/// int variable in an expression gives its unsigned value: "s + 1" becomes "(s &amp; 0xFFFF) + 1"
	/// ("b &amp; 0xFF", "u &amp; 0xFFFFFFFFL"). A value copied as it is ("t = s;", "f(s)", "return
	/// s;") keeps its bits; a variable assigned, incremented or decremented there is left, and so is
	/// unsigned long long, which has no larger type. start and end cover the masked read.
	/// </summary>
	public static bool MaskUnsignedRead(ref string line, string typeName, ref int start, ref int end)
	{
		BasicType type = TypeHelper.TypeFromName(typeName);
		string mask = type == BasicType.Byte ? "0xFF" : type == BasicType.UnsignedShort ? "0xFFFF" : type == BasicType.UnsignedInt ? "0xFFFFFFFFL" : "";
		if (mask.Length == 0 || !Options.JavaOutput.Convert_Unsigned_Integer_To_Smallest_Signed_Type_With_Bitmasking)
			return false;
		int next = StatementScan.NextNonSpace(line, end);
		int previous = StatementScan.PreviousNonSpace(line, start - 1);
		int op = next;
		while (op > -1 && op < line.Length && "+-*/%&|^<>".IndexOf(line[op]) > -1)
			op++;
		string assignment = op > -1 && op < line.Length && line[op] == '=' && !StatementScan.IsAt(line, op, "==") ? line.Substring(next, op - next) : null;
		if (assignment != null && (assignment.Length == 0 || assignment.Length == 1 && "<>".IndexOf(assignment) == -1 || assignment == "<<" || assignment == ">>")
			|| next > -1 && (StatementScan.IsAt(line, next, "++") || StatementScan.IsAt(line, next, "--"))
			|| previous > 0 && (StatementScan.IsAt(line, previous - 1, "++") || StatementScan.IsAt(line, previous - 1, "--"))
			|| line[start] == '(' || (previous == -1 || "(,{".IndexOf(line[previous]) > -1 || StatementScan.IsPlainAssignment(line, previous) || line.Substring(0, previous + 1).EndsWith(Keywords.Return)) && (next == -1 || ";),}".IndexOf(line[next]) > -1))
			return false;
		string masked = "(" + line.Substring(start, end - start) + " & " + mask + ")";
		line = StatementScan.Replace(line, start, end - start, masked);
		end = start + masked.Length;
		return true;
	}

	/// <summary>
	/// A string compared with a character literal ("s == 'a'") is compared with the one-character
	/// string instead ("s == \"a\""), which the string equality rewrite then turns into equals.
	/// </summary>
	public static void ConvertCharComparison(ref string line, int end)
	{
		int op = StatementScan.NextNonSpace(line, end);
		if (op == -1)
			return;
		string comparison = ComparisonAt(line, op);
		if (comparison != "==" && comparison != "!=")
			return;
		int literalStart = StatementScan.NextNonSpace(line, op + comparison.Length);
		if (literalStart == -1 || line[literalStart] != '\'')
			return;
		int literalEnd = line.IndexOf('\'', literalStart + 1);
		if (literalEnd > -1 && line[literalEnd - 1] == '\\' && literalEnd - literalStart == 2)
			literalEnd = line.IndexOf('\'', literalEnd + 1);
		if (literalEnd == -1)
			return;

		string character = line.Substring(literalStart + 1, literalEnd - literalStart - 1);
		if (character == "\\'")
			character = "'";
		else if (character == "\"")
			character = "\\\"";
		line = StatementScan.Replace(line, literalStart, literalEnd + 1 - literalStart, "\"" + character + "\"");
	}

	private static string ComparisonAt(string line, int index)
	{
		foreach (string comparison in new[] { "==", "!=", "<=", ">=" })
		{
			if (string.CompareOrdinal(line, index, comparison, 0, 2) == 0)
				return comparison;
		}
		char c = line[index];
		if ((c == '<' || c == '>') && !(index + 1 < line.Length && (line[index + 1] == c || line[index + 1] == '=')))
			return c.ToString();
		return "";
	}
}
