using System.Collections.Generic;
using System.Threading.Tasks;

/// <summary>What a folder conversion settles before the files are read.</summary>
internal static class PreConversion
{
    /// <summary>
    /// Takes the files the user leaves out (asked in the file selection dialog unless silent) off
    /// the list, then finds the headers paired with a source file; false when the user cancels.
    /// </summary>
    public static async Task<bool> ConfirmAsync(string sourceFolder, List<string> files, bool silent)
    {
        OmittedHeaders.Clear();
        if (!await ProjectFiles.ConfirmOmittedFiles(sourceFolder, files, silent))
            return false;
        SourceReader.PairedHeaders = ProjectFiles.GetPairedHeaderNames(files);
        return SourceReader.PairedHeaders != null;
    }

    /// <summary>The files written in C++/CLI, which is not converted.</summary>
    public static List<string> GetOtherLanguageFiles(List<string> files)
    {
        List<string> otherLanguageFiles = new List<string>();
        foreach (string file in files)
        {
            FileUtilities.ReadFile(file, out string text);
            if (CppToJavaConverter.ContainsCppCliSyntax(text, out _))
                otherLanguageFiles.Add(file);
        }
        return otherLanguageFiles;
    }
}

/// <summary>The file names of the headers the user left out of the conversion.</summary>
internal static class OmittedHeaders
{
    private static readonly List<string> names = new List<string>();

    public static void Add(string fileName) => names.Add(fileName);

    public static void Clear() => names.Clear();
}
