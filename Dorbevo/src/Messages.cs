/// <summary>The messages the folder conversion shows.</summary>
internal static class Messages
{
    /// <summary>
    /// Goes with License.LicenseAccepted being false, the state License describes for folder
    /// conversions in this program.
    /// </summary>
    public const string LicenseNotAccepted = "The license agreement has not been accepted, so folders cannot be converted.";
    public const string ConversionCancelled = "The conversion was cancelled.";
    public const string PostConversionNotice = "Some code could not be converted: review the converted files and the converter's comments in them.";
}
