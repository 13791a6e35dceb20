global using MethodImplementation = LineState;
global using AppSettings = LineState;

/// <summary>
/// The line a pass is working on, kept so that a pass that fails on a line can write the line as
/// it was, and the run-wide switches that the final pass checks.
/// </summary>
internal static class LineState
{
	/// <summary>The line as it was before the pass started on it; written out when converting it fails.</summary>
	public static string OriginalLine = "";

	/// <summary>The line the pass is working on ("" between files).</summary>
	public static string WorkingLine = "";

	/// <summary>
	/// Debug mode: the final pass counts the lines it converts and stops at AppCore's limit. It is
	/// off in this program.
	/// </summary>
	public const bool DebugMode = false;

	/// <summary>
	/// A pasted snippet is being converted (not files): the final pass then collects the method
	/// bodies whose declarations were not found and adds them as classes at the end of the output
	/// (file conversions leave them to the stub classes), and adds no file header or final line
	/// break.
	/// </summary>
	public static bool IsConvertingSnippet => ConversionInput.IsSnippet;
}
