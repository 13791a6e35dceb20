/// <summary>
/// What the conversion passes collect over a whole folder conversion (the Globals classes, the
/// helper classes needed, the method bodies of undeclared classes) and its cancel request.
/// </summary>
internal static class ConversionCache
{
    public static void Reset()
    {
        GlobalMembers.ClearGlobalsCode();
        HelperFlags.turnAllFlagsOff();
        StubClasses.Clear();
        AppCore.IsCancelled = false;
    }
}
