using System.Collections.Generic;

/// <summary>
/// State shared by the template-argument conversions of one statement or method: the numbering
/// of temporary variables, user-written scope overrides, and the parameters that were turned into
/// RefObject holders.
/// </summary>
internal sealed class ConversionArguments
{
	/// <summary>How many temporaries were made per source name (see ContainerConversion.GetTempVarName).</summary>
	public Dictionary<string, int> TempVarNameCounts { get; } = new Dictionary<string, int>();

	/// <summary>
	/// Per scope name, the argument positions where the user wrote an explicit scope, so no global
	/// scope qualification is added there. Null when there are none.
	/// </summary>
	public IReadOnlyDictionary<string, List<int>> GlobalScopeOverrides { get; set; }

	/// <summary>Names of by-reference parameters now held in RefObject holders.</summary>
	public HashSet<string> SubstitutedRefNames { get; } = new HashSet<string>();
}
