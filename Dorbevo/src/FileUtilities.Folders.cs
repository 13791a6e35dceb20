using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

/// <summary>
/// The folder work of a folder conversion: the target folder check, the source files, the target
/// folder tree and the files copied beside the converted ones.
/// </summary>
internal static partial class FileUtilities
{
    /// <summary>
    /// The target folder must be given and must not be the source folder or inside it, since the
    /// converted files would then be found as source files.
    /// </summary>
    public static bool ValidateTargetFolder(string targetFolder, string sourceFolder, out string errorMessage)
    {
        errorMessage = "";
        if (targetFolder.Length == 0)
            errorMessage = "Select a target folder for the converted files.";
        else if ((Path.GetFullPath(targetFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar).StartsWith(Path.GetFullPath(sourceFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            errorMessage = "The target folder cannot be the source folder or a folder inside it.";
        return errorMessage.Length == 0;
    }

    /// <summary>Adds the files matching the pattern in the folder and all its subfolders.</summary>
    public static void FindFiles(string folder, string pattern, List<string> files)
    {
        files.AddRange(Directory.GetFiles(folder, pattern, SearchOption.AllDirectories));
    }

    /// <summary>
    /// Creates the target folder for sourceDir and, in turn, for each of its subfolders, placed
    /// under rootTarget as they are under rootSource.
    /// </summary>
    public static void CreateDirectories(string sourceDir, string targetDir, string rootSource, string rootTarget, List<string> dirNames)
    {
        Directory.CreateDirectory(targetDir);
        dirNames.Add(targetDir);
        foreach (string subfolder in Directory.GetDirectories(sourceDir))
            CreateDirectories(subfolder, rootTarget + subfolder.Substring(rootSource.Length), rootSource, rootTarget, dirNames);
    }

    /// <summary>Removes the subfolders left empty, such as those of the source tree when the files went to package folders.</summary>
    public static void PostProcessFolders(string folder)
    {
        foreach (string subfolder in Directory.GetDirectories(folder))
        {
            PostProcessFolders(subfolder);
            if (!Directory.EnumerateFileSystemEntries(subfolder).Any())
                Directory.Delete(subfolder);
        }
    }

    /// <summary>Copies every file of the source folder that is not a converted source file to the same place under the target folder.</summary>
    public static void CopySupportFiles(string sourceFolder, string targetFolder, List<string> sourceFiles)
    {
        foreach (string file in Directory.GetFiles(sourceFolder, "*", SearchOption.AllDirectories))
        {
            if (sourceFiles.Contains(file))
                continue;
            string targetPath = targetFolder + file.Substring(sourceFolder.Length);
            Directory.CreateDirectory(Path.GetDirectoryName(targetPath));
            File.Copy(file, targetPath, true);
        }
    }
}
