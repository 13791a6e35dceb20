using System.Collections.Generic;

/// <summary>
/// Rewrites declarations, initializers and copies of array, pointer and string variables.
/// </summary>
internal static class ArrayConversions
{
	/// <summary>
	/// Java array initializers take no size: "a[3] = {1, 2, 3}" becomes "a[] = {1, 2, 3}", and the
	/// brace form "a[3] {1, 2, 3}" / "a[] {1, 2, 3}" gets its '='.
	/// </summary>
	public static void ConvertInitializer(ref string line, string variableName, ref int start, ref int end)
	{
		int open = StatementScan.NextNonSpace(line, end);
		if (open == -1 || line[open] != '[')
			return;

		// Every dimension: "a[2][3] = {{...}}" becomes "a[][] = {{...}}".
		int position = open;
		var dimensions = new List<(int Open, int Close)>();
		while (position > -1 && position < line.Length && line[position] == '[')
		{
			int close = Brackets.FindClosing(line, position);
			if (close == -1)
				return;
			dimensions.Add((position, close));
			position = StatementScan.NextNonSpace(line, close + 1);
		}
		if (position == -1)
			return;

		bool hasEquals = StatementScan.IsPlainAssignment(line, position);
		int braceIndex = hasEquals ? StatementScan.NextNonSpace(line, position + 1) : position;
		if (braceIndex == -1 || line[braceIndex] != '{' && !(line[braceIndex] == '"' && hasEquals))
			return;

		string rest = line.Substring(braceIndex);
		string suffix = "";
		foreach (var dimension in dimensions)
			suffix += "[]";
		line = line.Substring(0, open) + suffix + " = " + rest;
	}

	/// <summary>
	/// A declaration or assignment "p = &amp;x" (address of a variable) becomes "p = x". Assigning
	/// a pointer copies nothing ("p = q", "p = q->next"); only "*p = v" does.
	/// </summary>
	public static void ConvertAddressOf(ref string line, int end)
	{
		int equals = StatementScan.NextNonSpace(line, end);
		if (equals == -1 || !StatementScan.IsPlainAssignment(line, equals))
			return;
		int valueStart = StatementScan.NextNonSpace(line, equals + 1);
		if (valueStart == -1)
			return;
		int valueEnd = StatementScan.ExpressionEnd(line, valueStart);
		string value = line.Substring(valueStart, valueEnd - valueStart).Trim();

		if (value.StartsWith("&") && !value.StartsWith("&&"))
		{
			string target = value.Substring(1).Trim();
			// "&a[0]" is the array itself.
			if (target.EndsWith("[0]"))
				target = target.Substring(0, target.Length - 3).TrimEnd();
			if (IsLValue(target))
			{
				line = StatementScan.Replace(line, valueStart, valueEnd - valueStart, target);
			}
		}
	}

	/// <summary>
	/// Copies that have their own Java form: "std::move(x)" of the variable is just the variable
	/// (Java passes references), and "std::copy(src, src + n, a)" into an array becomes
	/// "System.arraycopy(src, 0, a, 0, n)".
	/// </summary>
	public static void ConvertCopy(ref string line, string variableName, ref int start, ref int end)
	{
		int open = StatementScan.PreviousNonSpace(line, start - 1);
		if (open > -1 && line[open] == '(')
		{
			string before = line.Substring(0, open).TrimEnd();
			int close = StatementScan.NextNonSpace(line, end);
			if (close > -1 && line[close] == ')' && (before.EndsWith("std::move") || before.EndsWith(" move") || before == "move"))
			{
				int moveStart = before.Length - (before.EndsWith("std::move") ? "std::move".Length : "move".Length);
				line = line.Substring(0, moveStart) + variableName + line.Substring(close + 1);
				start = moveStart;
				end = start + variableName.Length;
				return;
			}
		}

		string trimmed = line.TrimStart();
		foreach (string copy in new[] { "std::copy(", "copy(" })
		{
			if (!trimmed.StartsWith(copy))
				continue;
			int callStart = line.Length - trimmed.Length;
			int openParen = callStart + copy.Length - 1;
			int closeParen = Brackets.FindClosing(line, openParen);
			if (closeParen == -1)
				return;
			List<string> arguments = StatementScan.SplitArguments(line.Substring(openParen + 1, closeParen - openParen - 1));
			if (arguments.Count != 3 || arguments[2] != variableName)
				return;
			string source = arguments[0];
			string last = arguments[1].Replace(" ", "");
			if (!last.StartsWith(source.Replace(" ", "") + "+"))
				return;
			string count = arguments[1].Substring(arguments[1].IndexOf('+') + 1).Trim();
			string replacement = "System.arraycopy(" + source + ", 0, " + variableName + ", 0, " + count + ")";
			line = StatementScan.Replace(line, callStart, closeParen + 1 - callStart, replacement);
			start = line.IndexOf(", " + variableName + ",", callStart) + 2;
			end = start + variableName.Length;
			return;
		}
	}

	/// <summary>A variable, member access or element: "x", "a.b", "p->q", "v[i]".</summary>
	private static bool IsLValue(string text)
	{
		if (text.Length == 0 || !(char.IsLetter(text[0]) || text[0] == '_'))
			return false;
		if (text == "nullptr" || text == "NULL" || text == "null" || text == "true" || text == "false" || text.StartsWith("new "))
			return false;
		int end = StatementScan.OperandEnd(text, 0);
		if (end != text.Length)
			return false;
		// A call makes a new value.
		return !text.EndsWith(")");
	}
}
