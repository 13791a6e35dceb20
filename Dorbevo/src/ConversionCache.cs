/// <summary>
/// What the conversion passes collect over a whole folder conversion (the Globals classes, the
/// helper classes needed, the method bodies of undeclared classes, the registered types and
/// globals) and its cancel request.
/// </summary>
internal static class ConversionCache
{
    public static void Reset()
    {
        GlobalMembers.ClearGlobalsCode();
        HelperFlags.turnAllFlagsOff();
        StubClasses.Clear();
        Helper_Class_Utilities.ClearArrayMetaData();
        ClassMembers.Instance.Clear();
        GlobalMembers.Reset();
        SeenNamespaces.Clear();
        RegisteredTypeCounts.Clear();
        CodeLineCounter.Clear();
        EnumValueQualifier.Clear();
        ConversionInput.IsSnippet = false;
        AppCore.IsCancelled = false;
    }
}
