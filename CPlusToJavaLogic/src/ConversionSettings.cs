using System.Collections.Generic;

/// <summary>
/// Fixed settings of the second cleanup pass and the type passes (no dialog sets them).
/// </summary>
internal static class ConversionSettings
{
	/// <summary>Tabs in code lines become spaces.</summary>
	public const bool PreserveTabs = false;

	/// <summary>Known C++ macros are converted, not kept as they are.</summary>
	public const bool KeepMacros = false;

	/// <summary>References to a renamed holder class stay qualified even where "static" appears.</summary>
	public const bool StaticNamespace = false;

	/// <summary>The user's own find/replace pairs, applied to each line first: none.</summary>
	public static readonly IReadOnlyList<KeyValuePair<string, string>> CustomReplacements = new List<KeyValuePair<string, string>>();

	/// <summary>The scope of the code being read.</summary>
	public static ScopeTracker Instance => ScopeTracker.Instance;
}
