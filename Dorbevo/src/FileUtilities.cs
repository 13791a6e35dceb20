using System.IO;
using System.Text;

internal static partial class FileUtilities
{
    /// <summary>
    /// Reads a whole file; the encoding is the one its byte order mark names, else UTF-8 without
    /// a mark, so that writing the text back with it keeps the file's form.
    /// </summary>
    public static void ReadFile(string path, out string text, out Encoding encoding)
    {
        using StreamReader reader = new StreamReader(path, new UTF8Encoding(false), true);
        text = reader.ReadToEnd();
        encoding = reader.CurrentEncoding;
    }

    public static void ReadFile(string path, out string text)
    {
        ReadFile(path, out text, out _);
    }

    public static void WriteFile(string path, string text, Encoding encoding)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text, encoding);
        ConverterComments.Count(text);
    }
}
