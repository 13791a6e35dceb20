using System;
using System.Globalization;

/// <summary>Tests and values of C++ numeric literals.</summary>
public static class NumericLiteralHelper
{
	/// <summary>True for an integer literal: decimal, hex (0x), binary (0b) or octal, with an optional u/l suffix and digit separators.</summary>
	public static bool IsIntegerLiteral(string text)
	{
		string digits = StripSuffix(text.Trim(), out _);
		if (digits.Length == 0)
			return false;
		digits = digits.Replace("'", "").Replace("_", "");
		if (digits.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
			return digits.Length > 2 && IsAll(digits.Substring(2), "0123456789abcdefABCDEF");
		if (digits.StartsWith("0b", StringComparison.OrdinalIgnoreCase))
			return digits.Length > 2 && IsAll(digits.Substring(2), "01");
		return IsAll(digits, "0123456789");
	}

	/// <summary>True for a floating-point literal without suffix, such as "3.14", "(2.5)" or "-0.5".</summary>
	public static bool IsFloatingPointLiteral(string text)
	{
		string value = text.Trim();
		while (value.Length > 1 && value[0] == '(' && value[value.Length - 1] == ')')
			value = value.Substring(1, value.Length - 2).Trim();
		return value.IndexOf('.') > -1 && double.TryParse(value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out _);
	}

	/// <summary>The value of an integer literal (see IsIntegerLiteral); 0 when it is none or out of range.</summary>
	public static int ParseIntegerLiteral(string text)
	{
		string digits = StripSuffix(text.Trim(), out _).Replace("'", "").Replace("_", "");
		try
		{
			if (digits.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
				return (int)Convert.ToInt64(digits.Substring(2), 16);
			if (digits.StartsWith("0b", StringComparison.OrdinalIgnoreCase))
				return (int)Convert.ToInt64(digits.Substring(2), 2);
			if (digits.Length > 1 && digits[0] == '0')
				return (int)Convert.ToInt64(digits, 8);
			return int.TryParse(digits, NumberStyles.None, CultureInfo.InvariantCulture, out int value) ? value : 0;
		}
		catch (Exception)
		{
			return 0;
		}
	}

	/// <summary>
	/// True for a literal whose type its spelling fixes: "true"/"false", a hex or binary integer,
	/// an integer with a u/l suffix, or a floating-point literal with an exponent or f/l suffix.
	/// Plain decimal numbers are not included.
	/// </summary>
	public static bool HasExplicitLiteralType(string text)
	{
		string value = text.Trim();
		if (value == "true" || value == "false")
			return true;
		if (value.Length == 0 || !(char.IsDigit(value[0]) || value[0] == '.' && value.Length > 1 && char.IsDigit(value[1])))
			return false;
		string digits = StripSuffix(value, out string suffix);
		if (IsIntegerLiteral(value))
			return suffix.Length > 0 || digits.StartsWith("0x", StringComparison.OrdinalIgnoreCase) || digits.StartsWith("0b", StringComparison.OrdinalIgnoreCase);
		return IsFloatingPoint(digits) && (suffix.Length > 0 || digits.IndexOfAny(new[] { 'e', 'E' }) > -1);
	}

	/// <summary>
	/// The type of a literal accepted by HasExplicitLiteralType: Boolean, Float ("f" suffix), Double, Long ("l"/"ll"),
	/// UnsignedLong ("ull"/"ul" with ll), UnsignedInt ("u"), Int, or Long when the value needs 64
	/// bits. digits gets the literal without its suffix.
	/// </summary>
	public static BasicType GetLiteralType(string text, out string digits)
	{
		string value = text.Trim();
		if (value == "true" || value == "false")
		{
			digits = value;
			return BasicType.Boolean;
		}
		digits = StripSuffix(value, out string suffix);
		string lower = suffix.ToLowerInvariant();
		if (!IsIntegerLiteral(value))
		{
			if (lower == "f")
				return BasicType.Float;
			return BasicType.Double;
		}
		bool unsigned = lower.Contains('u');
		int longs = lower.Length - lower.Replace("l", "").Length;
		if (unsigned && longs > 0)
			return longs > 1 ? BasicType.UnsignedLong : BasicType.UnsignedInt;
		if (unsigned)
			return BasicType.UnsignedInt;
		if (longs > 0)
			return BasicType.Long;
		string plain = digits.Replace("'", "");
		bool fits = plain.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
			? plain.Length - 2 <= 8
			: plain.StartsWith("0b", StringComparison.OrdinalIgnoreCase) ? plain.Length - 2 <= 32 : long.TryParse(plain, out long number) && number <= int.MaxValue;
		return fits ? BasicType.Int : BasicType.Long;
	}

	/// <summary>
	/// Rewrites the numeric literals of a line (outside string and character literals) in Java
	/// form: digit separators become '_', unsigned suffixes go, and "ll" becomes "L".
	/// </summary>
	public static void ConvertNumericLiterals(ref string line)
	{
		int firstDigit = -1;
		for (int k = 0; k < line.Length && firstDigit == -1; k++)
			if (char.IsDigit(line[k]))
				firstDigit = k;
		if (firstDigit == -1)
			return;
		var result = new System.Text.StringBuilder(line.Length);
		int i = 0;
		while (i < line.Length)
		{
			char c = line[i];
			if (c == '"' || c == '\'' && !(i > 0 && char.IsLetterOrDigit(line[i - 1]) && i + 1 < line.Length && char.IsLetterOrDigit(line[i + 1])))
			{
				int end = StatementScan.SkipLiteral(line, i) + 1;
				result.Append(line, i, end - i);
				i = end;
				continue;
			}
			bool wordStart = i == 0 || !(char.IsLetterOrDigit(line[i - 1]) || line[i - 1] == '_' || line[i - 1] == '.');
			if (wordStart && char.IsDigit(c))
			{
				int end = i;
				while (end < line.Length && (char.IsLetterOrDigit(line[end]) || line[end] == '.' || line[end] == '\'' && end + 1 < line.Length && char.IsLetterOrDigit(line[end + 1])
					|| (line[end] == '+' || line[end] == '-') && end > i && (line[end - 1] == 'e' || line[end - 1] == 'E') && !line.Substring(i, end - i).StartsWith("0x", StringComparison.OrdinalIgnoreCase)))
					end++;
				string number = line.Substring(i, end - i).Replace('\'', '_');
				string digits = StripSuffix(number, out string suffix);
				if (IsIntegerLiteral(number))
				{
					int longs = suffix.Length - suffix.Replace("l", "").Replace("L", "").Length;
					number = digits + (longs > 0 ? "L" : "");
				}
				result.Append(number);
				i = end;
				continue;
			}
			result.Append(c);
			i++;
		}
		line = result.ToString();
	}

	/// <summary>
	/// The value of the enumerator after one with the given value: "-1" gives "0", "0x0F" gives
	/// "16", and any other expression "expr + 1" ("(a | b) + 1" when it has operators).
	/// </summary>
	public static string NextEnumeratorValue(string value)
	{
		string trimmed = value.Trim();
		if (IsIntegerLiteral(trimmed))
			return ((long)ParseIntegerLiteral(trimmed) + 1).ToString(CultureInfo.InvariantCulture);
		if (long.TryParse(trimmed, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out long number))
			return (number + 1).ToString(CultureInfo.InvariantCulture);
		bool simple = trimmed.Length > 0;
		foreach (char c in trimmed)
			if (!(char.IsLetterOrDigit(c) || c == '_' || c == '.' || c == ':'))
				simple = false;
		return (simple ? trimmed : "(" + trimmed + ")") + " + 1";
	}

	private static string StripSuffix(string text, out string suffix)
	{
		bool hex = text.StartsWith("0x", StringComparison.OrdinalIgnoreCase);
		int end = text.Length;
		string letters = hex ? "uUlL" : "uUlLfF";
		while (end > 0 && letters.IndexOf(text[end - 1]) > -1)
			end--;
		suffix = text.Substring(end);
		return text.Substring(0, end);
	}

	private static bool IsFloatingPoint(string text) =>
		text.Length > 0 && double.TryParse(text.Replace("'", ""), NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out _);

	private static bool IsAll(string text, string allowed)
	{
		foreach (char c in text)
			if (allowed.IndexOf(c) == -1)
				return false;
		return text.Length > 0;
	}
}
