/// <summary>
/// Names two forms of code, OriginalCode and ConvertedCode; members number from zero as declared.
/// </summary>
internal enum CodeVersion
{
    OriginalCode,
    ConvertedCode
}
