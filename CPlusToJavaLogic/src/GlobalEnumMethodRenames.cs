using System;
using System.Collections.Generic;

/// <summary>
/// The C++ namespaces that become Java packages with lower-case names (the "lower case package
/// names" option): the analysis registers each one, and names that use them are rewritten.
/// </summary>
public static class GlobalEnumMethodRenames
{
	private static readonly HashSet<string> packages = new HashSet<string>(StringComparer.Ordinal);

	/// <summary>Registers a namespace in dotted form, e.g. "Graphics.Shapes".</summary>
	public static void RegisterNamespace(string dottedNamespace)
	{
		if (!string.IsNullOrEmpty(dottedNamespace))
			packages.Add(dottedNamespace);
	}

	/// <summary>
	/// The rename state reported to the enum conversion (ResultState.None: nothing the enum
	/// visitor has to redo for its members).
	/// </summary>
	internal static ResultState EnumRenameState { get; private set; } = ResultState.None;

	/// <summary>
	/// Final pass: every qualified use of a registered namespace in the line ("Graphics.Shape",
	/// "Graphics::Shape") gets the lower-case package name, outside string literals.
	/// </summary>
	public static void ApplyLowerCasePackageNames(ref string line)
	{
		if (packages.Count == 0)
			return;
		var result = new System.Text.StringBuilder(line.Length);
		int i = 0;
		while (i < line.Length)
		{
			char c = line[i];
			if (c == '"' || c == '\'')
			{
				int end = StatementScan.SkipLiteral(line, i) + 1;
				result.Append(line, i, end - i);
				i = end;
				continue;
			}
			bool wordStart = (char.IsLetter(c) || c == '_') && (i == 0 || !(char.IsLetterOrDigit(line[i - 1]) || line[i - 1] == '_' || line[i - 1] == '.'));
			if (!wordStart)
			{
				result.Append(c);
				i++;
				continue;
			}
			int nameEnd = i;
			while (nameEnd < line.Length && (char.IsLetterOrDigit(line[nameEnd]) || line[nameEnd] == '_' || line[nameEnd] == '.' || line[nameEnd] == ':'))
				nameEnd++;
			string name = line.Substring(i, nameEnd - i);
			// Only a qualified use counts: the namespace part must be followed by a member name.
			bool qualified = name.IndexOf('.') > -1 || name.IndexOf("::", StringComparison.Ordinal) > -1;
			if (qualified && TryLowerCasePackagePart(name, true, out string converted))
				result.Append(converted);
			else
				result.Append(name);
			i = nameEnd;
		}
		line = result.ToString();
	}

	/// <summary>A name equal to a registered namespace gets the lower-case package name (see TryLowerCasePackagePart).</summary>
	public static bool TryLowerCaseNamespace(string name, out string converted) => TryLowerCasePackagePart(name, false, out converted);

	/// <summary>A type qualified by a registered namespace gets the lower-case package name (see TryLowerCasePackagePart).</summary>
	public static bool TryLowerCaseQualifiedType(string type, out string converted) => TryLowerCasePackagePart(type, true, out converted);

	/// <summary>
	/// When name is a registered namespace (or, with matchPrefix, starts with one followed by '.'
	/// or "::"), converted gets the name with that namespace part in lower case, and the result
	/// is true if that differs from name.
	/// </summary>
	public static bool TryLowerCasePackagePart(string name, bool matchPrefix, out string converted)
	{
		converted = name;
		string dotted = name.Replace("::", ".");
		string best = "";
		foreach (string package in packages)
		{
			bool matches = dotted == package || matchPrefix && dotted.StartsWith(package + ".", StringComparison.Ordinal);
			if (matches && package.Length > best.Length)
				best = package;
		}
		if (best.Length == 0)
			return false;
		converted = best.ToLowerInvariant() + dotted.Substring(best.Length);
		return converted != name;
	}
}
