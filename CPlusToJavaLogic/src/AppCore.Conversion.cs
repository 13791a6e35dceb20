using System.Text;

/// <summary>
/// The program-wide state that the conversion passes read.
/// </summary>
internal static partial class AppCore
{
	public const string CurrentProductName = "Dorbevo";

	internal static readonly ProductKind _currentProductEnum = ProductKind.CPlusPlusToJava;

	/// <summary>
	/// The Java package of the generated helper classes (RefObject, Arrays, ...); the helper
	/// files go in the folder of the same name.
	/// </summary>
	public const string HelperClassPackageName = "helpers";

	/// <summary>Type parameters are replaced by their converted (Java) type arguments.</summary>
	public const bool UseConvertedTypeArguments = true;

	/// <summary>Set when the program is closing: long loops stop.</summary>
	public static volatile bool Disposing;

	/// <summary>
	/// Set when a pass hit an error that stops the conversion of the file; the passes then stop
	/// their loops. Reset before each file.
	/// </summary>
	public static bool HasConversionErrors { get; set; }

	/// <summary>After a folder conversion that had errors, the user is told to review the output.</summary>
	public static bool ShowPostConversionNotice => HasConversionErrors;

	/// <summary>In debug mode the final pass converts at most this many lines.</summary>
	public const int DebugLineLimit = 1000;

	/// <summary>True when, in debug mode, the final pass has reached its line limit.</summary>
	public static bool DebugLineLimitReached(int convertedLineCount)
	{
		return LineState.DebugMode && convertedLineCount > DebugLineLimit;
	}

	/// <summary>Ends the output of a final pass that stopped at the debug line limit.</summary>
	public static void AppendDebugLimitNotice(StringBuilder converted)
	{
		converted.Append("\r\n// Debug mode: the conversion stopped after " + DebugLineLimit + " lines.\r\n");
	}

	/// <summary>The first line of the output in debug mode.</summary>
	public static string DebugModeHeader => "// Converted in debug mode (at most " + DebugLineLimit + " lines).\r\n";

	/// <summary>
	/// Records that the first pass stopped at a statement that a preprocessor directive interrupts.
	/// </summary>
	public static void RecordPreprocessorInterruption(string line, string filePath)
	{
		HasConversionErrors = true;
	}
}
