using System.Text.RegularExpressions;

/// <summary>The notes, warnings and tasks that the converter leaves in the files it writes.</summary>
internal static class ConverterComments
{
    private static int notes, warnings, tasks;

    public static void Reset()
    {
        notes = warnings = tasks = 0;
    }

    /// <summary>Counts the converter's comments in a file's text as it is written.</summary>
    public static void Count(string text)
    {
        notes += Count(text, Convert_Program_Status.Conversion_Result_Categories_Enum.Note);
        warnings += Count(text, Convert_Program_Status.Conversion_Result_Categories_Enum.Warning);
        tasks += Count(text, Convert_Program_Status.Conversion_Result_Categories_Enum.Task);
    }

    /// <summary>Adds the comments counted since Reset.</summary>
    public static void GetCounts(ref int noteCount, ref int warningCount, ref int taskCount)
    {
        noteCount += notes;
        warningCount += warnings;
        taskCount += tasks;
    }

    private static int Count(string text, Convert_Program_Status.Conversion_Result_Categories_Enum category) => Regex.Matches(text, Regex.Escape(Convert_Program_Status.GetCommentPrefix(category))).Count;
}
