/// <summary>
/// Layout pieces for statements the converters insert.
/// </summary>
internal static class CodeFormatting
{
    private static int tempVariableCount;

    /// <summary>One level of indentation.</summary>
    public static string Indent => Indentation.Unit;

    /// <summary>
    /// A fresh name for a temporary local: "tempVar", then "tempVar2", "tempVar3", ... so that
    /// several temporaries in one block do not collide.
    /// </summary>
    public static string TempVariableName
    {
        get
        {
            tempVariableCount++;
            return tempVariableCount == 1 ? "tempVar" : "tempVar" + tempVariableCount;
        }
    }

    /// <summary>Starts the temporary names again (at the start of each file).</summary>
    public static void ResetTempVariableNames() => tempVariableCount = 0;
}
