using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// Places converted Java code in folders that follow its package, one file per type named after
/// the type, as the Package and File Options say.
/// </summary>
internal static class JavaPackages
{
    private static readonly Regex PackageLine = new Regex(@"^[ \t]*package\s+([\w.]+)\s*;", RegexOptions.Multiline);
    private static readonly Regex HeaderLine = new Regex(@"^[ \t]*(?:package|import)\s[^;]*;[^\n]*\n?", RegexOptions.Multiline);
    private static readonly Regex TypeDeclaration = new Regex(@"^[ \t]*(?:@\w+\s+)*(?:(?:public|protected|private|abstract|final|static|sealed|strictfp)\s+)*(?:class|interface|enum|record)\s+(\w+)", RegexOptions.Multiline);

    /// <summary>The folder of the generated helper classes, under the target folder.</summary>
    public static string HelperPackageFolder => PackageFolder(AppCore.HelperClassPackageName);

    private static string PackageFolder(string packageName) => packageName.Replace('.', Path.DirectorySeparatorChar);

    /// <summary>
    /// Writes each type of the code to its own file, adding its path to writtenPaths, in the folder
    /// of its package under the target folder when output folders follow packages (code without a
    /// package line, or with that option off, stays in dir, its own folder). Returns false, writing
    /// nothing, when types are not to have files of their own or the code holds no type.
    /// </summary>
    public static bool WriteToPackageFolder(string text, string dir, string targetFolder, List<string> dirNames, Encoding encoding, List<string> writtenPaths)
    {
        if (!Options.PackageAndFileOptions.FilePerType)
            return false;
        string folder = dir;
        Match package = PackageLine.Match(text);
        if (package.Success)
        {
            string packageName = package.Groups[1].Value;
            if (Options.PackageAndFileOptions.LowerCasePackageNames)
            {
                packageName = packageName.ToLowerInvariant();
                text = text.Remove(package.Groups[1].Index, package.Groups[1].Length).Insert(package.Groups[1].Index, packageName);
            }
            if (Options.Packages.UsePackageFolders)
                folder = Path.Combine(targetFolder, PackageFolder(packageName));
        }
        int headerEnd = 0;
        foreach (Match line in HeaderLine.Matches(text))
            headerEnd = line.Index + line.Length;
        string header = text.Substring(0, headerEnd);
        List<KeyValuePair<string, string>> types = SplitTypes(text.Substring(headerEnd));
        if (types.Count == 0)
            return false;
        if (!dirNames.Contains(folder))
        {
            Directory.CreateDirectory(folder);
            dirNames.Add(folder);
        }
        foreach (KeyValuePair<string, string> type in types)
        {
            writtenPaths.Add(Path.Combine(folder, type.Key + Product.TargetExtension));
            FileUtilities.WriteFile(writtenPaths[^1], header + type.Value, encoding);
        }
        return true;
    }

    /// <summary>The top-level types of the code by name, each with the blank lines and comments before it.</summary>
    private static List<KeyValuePair<string, string>> SplitTypes(string code)
    {
        List<KeyValuePair<string, string>> types = new List<KeyValuePair<string, string>>();
        int start = 0;
        Match type;
        while ((type = TypeDeclaration.Match(code, start)).Success)
        {
            int close = Brackets.FindClosing(code, code.IndexOf('{', type.Index));
            if (close == -1)
                break;
            int end = code.IndexOf('\n', close);
            end = end == -1 ? code.Length : end + 1;
            types.Add(new KeyValuePair<string, string>(type.Groups[1].Value, code.Substring(start, end - start)));
            start = end;
        }
        // What follows the last type stays with it.
        if (types.Count > 0 && !string.IsNullOrWhiteSpace(code.Substring(start)))
            types[^1] = new KeyValuePair<string, string>(types[^1].Key, types[^1].Value + code.Substring(start));
        return types;
    }
}
