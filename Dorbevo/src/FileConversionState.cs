/// <summary>
/// Clears what the passes keep about one file, before the next file or snippet is converted.
/// What a whole conversion collects across its files (globals, helper classes, stub classes) is
/// kept.
/// </summary>
internal static class FileConversionState
{
    public static void Reset()
    {
        AppCore.HasConversionErrors = false;
        CPlusHelperMethods.ResetInfo();
        SourceInfoPass.ResetOperatorMemberFound();
        CppToJavaConverter.ClearKnownNames();
        CppToJavaConverter.ResetUsingNamespaceStdSeen();
        TypeConversion.ClearClassRenamings();
        CodeFormatting.ResetTempVariableNames();
        Convert_Program_Status.ClearConversionResults();
    }
}
