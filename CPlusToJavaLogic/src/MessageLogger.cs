// The passes report conversion messages under several names; all go to the same pending notes.
global using ConversionNotes = MessageLogger;
global using ConversionErrors = MessageLogger;
global using ErrorMessages = MessageLogger;
global using ErrorLogger = MessageLogger;
global using Diagnostics = MessageLogger;

using System.Collections.Generic;
using System.Text;
using MessageId = Convert_Program_Status.Conversion_Result_Codes_Enum;

/// <summary>
/// Collects the conversion messages raised while one line is converted and writes them, as
/// comment lines, just before that line in the output. Message texts come from
/// Convert_Program_Status.
/// </summary>
internal static class MessageLogger
{
    private static readonly List<string> pendingNotes = new List<string>();

    /// <summary>
    /// Starts a new line: messages still pending from the previous line are dropped.
    /// </summary>
    public static void BeginLine()
    {
        pendingNotes.Clear();
    }

    /// <summary>
    /// Logs a message for the current line; the same message is written only once per line.
    /// </summary>
    public static void Log(MessageId messageId)
    {
        Log(messageId, "");
    }

    /// <summary>
    /// Logs a message followed by the text it is about, e.g. the name of a macro.
    /// </summary>
    public static void Log(MessageId messageId, string detail)
    {
        string note = Convert_Program_Status.GetNoteLine(messageId, detail);
        if (!pendingNotes.Contains(note))
        {
            pendingNotes.Add(note);
        }
    }

    /// <summary>
    /// Writes the pending messages into the output, each on its own line, and clears them. Lines
    /// are separated by "\r\n", with none before the first line of the output.
    /// </summary>
    public static void WritePendingNotes(StringBuilder output)
    {
        foreach (string note in pendingNotes)
        {
            output.Append(output.Length == 0 ? note : "\r\n" + note);
        }
        pendingNotes.Clear();
    }

    /// <summary>
    /// Logs a message and writes it, with any other pending messages, into the output at once.
    /// </summary>
    public static void LogAndWrite(StringBuilder output, MessageId messageId)
    {
        Log(messageId);
        WritePendingNotes(output);
    }

    /// <summary>
    /// Adds the comment line of a message to text (on a new line when text is not empty), leaving
    /// the pending messages alone.
    /// </summary>
    public static void AppendNoteLine(ref string text, MessageId messageId)
    {
        string note = Convert_Program_Status.GetNoteLine(messageId, "");
        text = text.Length == 0 ? note : text + "\r\n" + note;
    }

    /// <summary>
    /// Reports a line whose conversion threw: the note goes into the output, followed by the line
    /// as it was when the final pass took it.
    /// </summary>
    public static void ReportFailedLine(StringBuilder output)
    {
        LogAndWrite(output, MessageId.LineCouldNotBeConverted);
        output.Append("\r\n" + MethodImplementation.WorkingLine);
    }

    /// <summary>
    /// Writes the pending messages as lines inserted before lines[index]; skipLines is the number
    /// of lines inserted, so the current line is now at index + skipLines.
    /// </summary>
    public static void TellConverter(List<string> lines, int index, out int skipLines)
    {
        skipLines = pendingNotes.Count;
        lines.InsertRange(index, pendingNotes);
        pendingNotes.Clear();
    }

    public static void Add(MessageId messageId) => Log(messageId);
    public static void Add(MessageId messageId, string detail) => Log(messageId, detail);
    public static void Record(MessageId messageId) => Log(messageId);
}
