/// <summary>
/// The state of the conversion in progress: the folders and file set by the windows, and the pass
/// flags read by the conversion logic through Instance.
/// </summary>
public sealed class ConversionState
{
    public static ConversionState Instance { get; } = new ConversionState();

    public static bool IsConverting { get; set; }

    /// <summary>
    /// The source file being converted, or null between conversions.
    /// </summary>
    public static string CurrentFile { get; set; }

    public static string SourceFolder { get; set; } = "";

    public static string TargetFolder { get; set; } = "";

    /// <summary>
    /// True while the analysis passes are still building the type tables, so type lookups must
    /// not be trusted yet.
    /// </summary>
    public bool IsPreliminaryPass { get; set; }

    private ConversionState()
    {
    }
}
