/// <summary>
/// What this program is: a converter from C++ source to Java.
/// </summary>
internal static class Product
{
    public const string TargetExtension = ".java";
    public const bool OmitsPackageOptions = false;
    public const bool OmitsSystemHeaders = false;
    public const bool IsJavaSource = false;
    public const bool IsCPlusPlusSource = true;
    public const bool IsVbToCSharp = false;
    public const bool IsCSharpToVb = false;
}

internal static class ProductInfo
{
    public const string SourceLanguage = "C++";
    public const bool IsInstantCSharp = false;
    public const bool IsInstantVB = false;
    public const bool IsCSharpToJava = false;
    public const bool IsCSharpToCPlus = false;
    public const bool IsCSharpToPython = false;
}

internal static class ProductVersion
{
    /// <summary>
    /// This is not the free StackOverflow edition.
    /// </summary>
    public const bool Is_Free_StackOverflow = false;
}
