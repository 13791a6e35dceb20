/// <summary>The user's custom string replacements ("Custom String Replacements" options), applied to source lines before conversion.</summary>
internal static class CustomReplacements
{
	/// <summary>
	/// Replaces every occurrence of each configured find text with its replacement, in the
	/// configured order; returns true when the line changed.
	/// </summary>
	internal static bool Apply(ref string line)
	{
		string original = line;
		foreach (var replacement in ConversionSettings.CustomReplacements)
		{
			if (replacement.Key.Length > 0 && line.Contains(replacement.Key))
				line = line.Replace(replacement.Key, replacement.Value);
		}
		return line != original;
	}
}
