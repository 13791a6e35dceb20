/// <summary>
/// Reads and saves the font family and size for four code views: snippet source, snippet target,
/// original code and converted code. Each view uses its own pair of UserSettings keys. Each Get
/// method falls back to a platform default family and a 14-point size when its key holds nothing.
/// Each Save method writes both keys, so a later Get returns the saved pair.
/// </summary>
internal static class FontSettings
{
    /// <summary>
    /// Set by the static constructor before any member is used: Noto Mono when the host platform is
    /// Linux, and Consolas for every other HostPlatform value.
    /// </summary>
    private static string defaultFontFamily;
    /// <summary>
    /// Fallback size for all four views when no size has been saved.
    /// </summary>
    private const float DefaultFontSize = 14f;
    private const string SnippetSourceFontFamilyKey = "snippet_source_font_family_name";
    private const string SnippetSourceFontSizeKey = "snippet_source_font_size_avalonia";
    private const string SnippetTargetFontFamilyKey = "snippet_target_font_family_name";
    private const string SnippetTargetFontSizeKey = "snippet_target_font_size_avalonia";
    private const string OriginalCodeFontFamilyKey = "original_code_font_family_name";
    private const string OriginalCodeFontSizeKey = "original_code_font_size_avalonia";
    private const string ConvertedCodeFontFamilyKey = "converted_code_font_family_name";
    private const string ConvertedCodeFontSizeKey = "converted_code_font_size_avalonia";

    static FontSettings()
    {
        if (AppCore.Platform == HostPlatform.Linux)
        {
            defaultFontFamily = "Noto Mono";
        }
        else
        {
            defaultFontFamily = "Consolas";
        }
    }

    /// <summary>
    /// Both values come back through out parameters. A stored value wins over its default key by
    /// key, so a saved family with no saved size yields that family at size 14.
    /// </summary>
    public static void GetSnippetSourceFont(out string fontFamily, out float fontSize)
    {
        fontFamily = UserSettings.GetString(SnippetSourceFontFamilyKey, defaultFontFamily);
        fontSize = UserSettings.GetFloat(SnippetSourceFontSizeKey, DefaultFontSize);
    }

    public static void GetSnippetTargetFont(out string fontFamily, out float fontSize)
    {
        fontFamily = UserSettings.GetString(SnippetTargetFontFamilyKey, defaultFontFamily);
        fontSize = UserSettings.GetFloat(SnippetTargetFontSizeKey, DefaultFontSize);
    }

    public static void GetOriginalCodeFont(out string fontFamily, out float fontSize)
    {
        fontFamily = UserSettings.GetString(OriginalCodeFontFamilyKey, defaultFontFamily);
        fontSize = UserSettings.GetFloat(OriginalCodeFontSizeKey, DefaultFontSize);
    }

    public static void GetConvertedCodeFont(out string fontFamily, out float fontSize)
    {
        fontFamily = UserSettings.GetString(ConvertedCodeFontFamilyKey, defaultFontFamily);
        fontSize = UserSettings.GetFloat(ConvertedCodeFontSizeKey, DefaultFontSize);
    }

    /// <summary>
    /// Overwrites both keys for the snippet source view; the other three Save methods do the same
    /// for their own keys.
    /// </summary>
    public static void SaveSnippetSourceFont(string fontFamily, float fontSize)
    {
        UserSettings.SetString(SnippetSourceFontFamilyKey, fontFamily);
        UserSettings.SetFloat(SnippetSourceFontSizeKey, fontSize);
    }

    public static void SaveSnippetTargetFont(string fontFamily, float fontSize)
    {
        UserSettings.SetString(SnippetTargetFontFamilyKey, fontFamily);
        UserSettings.SetFloat(SnippetTargetFontSizeKey, fontSize);
    }

    public static void SaveOriginalCodeFont(string fontFamily, float fontSize)
    {
        UserSettings.SetString(OriginalCodeFontFamilyKey, fontFamily);
        UserSettings.SetFloat(OriginalCodeFontSizeKey, fontSize);
    }

    public static void SaveConvertedCodeFont(string fontFamily, float fontSize)
    {
        UserSettings.SetString(ConvertedCodeFontFamilyKey, fontFamily);
        UserSettings.SetFloat(ConvertedCodeFontSizeKey, fontSize);
    }
}
