/// <summary>
/// Rewrites pointer syntax and overloaded-operator uses on one variable occurrence.
/// </summary>
internal static class OperatorConversions
{
	/// <summary>
	/// Pointer member access becomes plain member access: "p->x" and "(*p).x" become "p.x". A
	/// dereferenced pointer that is assigned to as a whole ("*p = v;") loses its '*' and
	/// pointerConverted is set, since the assignment now copies into the object.
	/// </summary>
	public static void ConvertPointerAccess(ref string line, ref int start, ref int end, out bool pointerConverted)
	{
		pointerConverted = false;

		int after = StatementScan.NextNonSpace(line, end);
		if (after > -1 && line[after] == '-' && after + 1 < line.Length && line[after + 1] == '>')
		{
			line = StatementScan.Replace(line, end, after + 2 - end, ".");
			return;
		}

		int star = StatementScan.PreviousNonSpace(line, start - 1);
		if (star < 0 || line[star] != '*' || !TypeNames.IsDereferenceAt(line, star))
			return;

		// "(*p).x" or "(*p)->x"
		int open = StatementScan.PreviousNonSpace(line, star - 1);
		if (open > -1 && line[open] == '(' && after > -1 && line[after] == ')')
		{
			int afterClose = StatementScan.NextNonSpace(line, after + 1);
			if (afterClose > -1 && (line[afterClose] == '.' || line[afterClose] == '[' || line[afterClose] == '-' && afterClose + 1 < line.Length && line[afterClose + 1] == '>'))
			{
				string name = line.Substring(start, end - start);
				line = line.Substring(0, open) + name + line.Substring(after + 1);
				start = open;
				end = start + name.Length;
				return;
			}
		}

		// "*p = value;" as a whole statement.
		if (line.Substring(0, star).Trim().Length == 0 && after > -1 && StatementScan.IsPlainAssignment(line, after))
		{
			line = line.Remove(star, start - star);
			int removed = start - star;
			start -= removed;
			end -= removed;
			pointerConverted = true;
		}
	}

	/// <summary>
	/// An overloaded assignment-type operator used on the variable becomes a call of the
	/// operator's method: "v += x" becomes "v.addAssign(x)", "v = x;" becomes "v.copyFrom(x);",
	/// "v++" and "++v" as statements become "v.increment()". Returns true when rewritten.
	/// </summary>
	public static bool TryConvertOperator(OperatorOverload operatorOverload, ref string line, string typeName, string variableName, ref int start, ref int end)
	{
		if (operatorOverload == null)
			return false;
		string method = operatorOverload.MethodName;
		int after = StatementScan.NextNonSpace(line, end);

		switch (operatorOverload.Kind)
		{
			case OperatorKind.OpPlusEquals:
				return ConvertCompound(ref line, end, after, "+=", method);
			case OperatorKind.OpMinusEquals:
				return ConvertCompound(ref line, end, after, "-=", method);
			case OperatorKind.OpMultiplyEquals:
				return ConvertCompound(ref line, end, after, "*=", method);
			case OperatorKind.OpDivideEquals:
				return ConvertCompound(ref line, end, after, "/=", method);
			case OperatorKind.OpModulusEquals:
				return ConvertCompound(ref line, end, after, "%=", method);
			case OperatorKind.OpAssignment:
				if (after == -1 || !StatementScan.IsPlainAssignment(line, after) || line.Substring(0, start).Trim().Length > 0)
					return false;
				int valueStart = StatementScan.NextNonSpace(line, after + 1);
				if (valueStart == -1)
					return false;
				int valueEnd = StatementScan.ExpressionEnd(line, valueStart);
				string value = line.Substring(valueStart, valueEnd - valueStart).Trim();
				// A new object or null is a reference assignment in Java.
				if (value.Length == 0 || value == "null" || value == "nullptr" || value.StartsWith("new "))
					return false;
				line = StatementScan.Replace(line, end, valueEnd - end, "." + method + "(" + value + ")");
				return true;
			case OperatorKind.OpIncrement:
			case OperatorKind.OpPreIncrement:
			case OperatorKind.OpPostIncrement:
				return ConvertIncrement(ref line, ref start, ref end, after, "++", method, operatorOverload.Kind);
			case OperatorKind.OpDecrement:
			case OperatorKind.OpPreDecrement:
			case OperatorKind.OpPostDecrement:
				return ConvertIncrement(ref line, ref start, ref end, after, "--", method, operatorOverload.Kind);
			default:
				return false;
		}
	}

	private static bool ConvertCompound(ref string line, int end, int after, string op, string method)
	{
		if (after == -1 || string.CompareOrdinal(line, after, op, 0, op.Length) != 0)
			return false;
		int valueStart = StatementScan.NextNonSpace(line, after + op.Length);
		if (valueStart == -1)
			return false;
		int valueEnd = StatementScan.ExpressionEnd(line, valueStart);
		string value = line.Substring(valueStart, valueEnd - valueStart).Trim();
		if (value.Length == 0)
			return false;
		line = StatementScan.Replace(line, end, valueEnd - end, "." + method + "(" + value + ")");
		return true;
	}

	private static bool ConvertIncrement(ref string line, ref int start, ref int end, int after, string op, string method, OperatorKind kind)
	{
		bool isPostfix = after > -1 && string.CompareOrdinal(line, after, op, 0, 2) == 0;
		int before = StatementScan.PreviousNonSpace(line, start - 1);
		bool isPrefix = before > 0 && line[before] == op[0] && line[before - 1] == op[0];
		if (isPostfix && (kind == OperatorKind.OpPreIncrement || kind == OperatorKind.OpPreDecrement))
			return false;
		if (isPrefix && (kind == OperatorKind.OpPostIncrement || kind == OperatorKind.OpPostDecrement))
			return false;

		if (!isPostfix && !isPrefix)
			return false;
		// A postfix use inside an expression is called in a statement after it, on the same line.
		string name = line.Substring(start, end - start);
		var statements = new System.Collections.Generic.List<string>();
		int statementIndex = -1;
		bool converted = new OperatorOverload(op == "++" ? OperatorKind.OpIncrement : OperatorKind.OpDecrement, method).ConvertUnaryUsage(ref line, op, isPrefix, method, name, statements, ref statementIndex, start, end);
		line += string.Concat(statements);
		if (converted && isPrefix)
		{
			start = before - 1;
			end = start + name.Length;
		}
		return converted;
	}
}
