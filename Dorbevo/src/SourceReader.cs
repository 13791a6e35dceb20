using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;

/// <summary>
/// Reads the source files of a folder conversion in two passes: the headers first, then the other
/// files, so the types a header declares are known before the code that implements them. A
/// header paired with the source file of the same name (see ProjectFiles.GetPairedHeaderNames) is
/// joined to the front of that file, so the two give one Java file.
/// </summary>
internal static class SourceReader
{
    /// <summary>The upper-cased base names of the paired headers, set before the files are read.</summary>
    public static List<string> PairedHeaders = new List<string>();

    private static readonly Dictionary<string, string> pairedHeaderCode = new Dictionary<string, string>();
    private static readonly Dictionary<string, string> pairedHeaderFiles = new Dictionary<string, string>();

    /// <summary>The paired header joined to each source file, by the source file's path.</summary>
    public static readonly Dictionary<string, string> JoinedHeaders = new Dictionary<string, string>();

    public static void Reset()
    {
        PairedHeaders = new List<string>();
        pairedHeaderCode.Clear();
        pairedHeaderFiles.Clear();
        JoinedHeaders.Clear();
    }

    /// <summary>
    /// Reads the headers (implementationFiles false) or the other files (true), leaving out the
    /// files in otherLanguageFiles; returns false when cancelled or when a file cannot be read.
    /// </summary>
    public static async Task<bool> ReadSourceFilesAsync(string sourceFolder, List<string> files, bool implementationFiles, Dictionary<string, Encoding> encodings, Dictionary<string, string> sourceCodes, List<string> otherLanguageFiles)
    {
        foreach (string file in files)
        {
            if (FileTypes.IsHeaderFile(file) == implementationFiles || otherLanguageFiles.Contains(file))
                continue;
            if (AppCore.IsCancelled)
                return false;
            string text;
            Encoding encoding;
            try
            {
                FileUtilities.ReadFile(file, out text, out encoding);
            }
            catch (IOException)
            {
                await MainUI.ShowMessageAsync("The file " + file.Substring(sourceFolder.Length).TrimStart(Path.DirectorySeparatorChar) + " could not be read.");
                return false;
            }
            string baseName = Path.GetFileNameWithoutExtension(file).ToUpper();
            if (!implementationFiles && PairedHeaders.Contains(baseName))
            {
                pairedHeaderCode[baseName] = text;
                pairedHeaderFiles[baseName] = file;
                continue;
            }
            if (implementationFiles && pairedHeaderCode.TryGetValue(baseName, out string headerCode))
            {
                text = headerCode + "\r\n" + text;
                JoinedHeaders[file] = pairedHeaderFiles[baseName];
            }
            encodings[file] = encoding;
            sourceCodes[file] = text;
        }
        return true;
    }
}
