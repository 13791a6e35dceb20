using System;

/// <summary>The products whose helper classes carry a copyright line.</summary>
internal enum ProductKind
{
	CPlusPlusToJava
}

internal static class CopyrightInfo
{
	private const int FirstYear = 2026;

	/// <summary>The years of the copyright line of the generated helper classes, e.g. "2026" or "2026-2027".</summary>
	public static string CopyrightYearRange(ProductKind product)
	{
		int currentYear = DateTime.Now.Year;
		return currentYear > FirstYear ? FirstYear + "-" + currentYear : FirstYear.ToString();
	}
}
