/// <summary>
/// The program's licence state. Nothing in the program accepts the licence, so folder
/// conversions are refused; only a test sets LicenseAccepted.
/// </summary>
internal static class License
{
    public static bool LicenseAccepted { get; set; }

    public static bool IsFreeEdition => ProductVersion.Is_Free_StackOverflow;

    /// <summary>Set while the free edition's notice is still to be shown.</summary>
    public static bool NagPending { get; set; }
}
