/*
 * Helpers for a project conversion's file list: mapping source paths to target paths, finding
 * headers paired to a source file of the same base name, and dropping omitted files.
 * ConfirmOmittedFiles reads the omitted list saved for a project folder and can let the user edit
 * it in a dialog. It then removes those files from the list and records the omitted headers' file
 * names in OmittedHeaders.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Avalonia.Controls;

internal static class ProjectFiles
{
    /// <summary>
    /// Swaps sourceFolder for targetFolder, then replaces the text after the last dot with the
    /// target extension. If that path is already in usedTargetPaths, the extension is appended
    /// instead. With extension E, src/x.cpp becomes out/x plus E, or out/x.cpp plus E when that is
    /// taken. A path with no dot gets only the folder swap.
    /// </summary>
    public static string GetTargetPath(string sourcePath, string sourceFolder, string targetFolder, List<string> usedTargetPaths)
    {
        string targetPath = StringHelper.Replace(sourcePath, sourceFolder, targetFolder, false, true);
        int lastDot = targetPath.LastIndexOf('.');
        if (lastDot > -1)
        {
            string withTargetExtension = targetPath.Substring(0, lastDot) + Product.TargetExtension;
            if (usedTargetPaths.Contains(withTargetExtension))
            {
                targetPath += Product.TargetExtension;
            }
            else
            {
                targetPath = withTargetExtension;
            }
        }
        return targetPath;
    }

    public static List<string> GetPairedHeaderNames(List<string> files)
    {
        List<string> pairedHeaders = new List<string>();
        // With neither pairing option set, the result is an empty list.
        if (Options.Current.PairHeadersByAnyInclude || Options.Current.PairHeadersByQuotedIncludeOnly)
        {
            for (int i = 0; i < files.Count; i++)
            {
                string filePath = files[i];
                // Only non-header files are read. Each #include is visited in turn, searching from
                // just after the previous match.
                if (!FileTypes.IsHeaderFile(filePath))
                {
                    string fileText;
                    FileUtilities.ReadFile(filePath, out fileText);
                    int includePosition = -1;
                    while ((includePosition = StringHelper.IndexOfWord(fileText, "#include", includePosition + 1, true)) > -1)
                    {
                        if (AppCore.IsCancelled)
                        {
                            // Cancelling returns null rather than a partial list.
                            return null;
                        }
                        int afterInclude = includePosition + "#include".Length;
                        string includedFile;
                        char firstChar = StringHelper.NextNonWhiteSpaceChar(fileText, afterInclude);
                        // Angle-bracket includes are skipped when only quoted includes may pair.
                        // Any include starting with neither < nor a quote is skipped, as is one
                        // with no closing delimiter.
                        if (firstChar == '<')
                        {
                            if (Options.Current.PairHeadersByQuotedIncludeOnly)
                            {
                                continue;
                            }
                            int open = fileText.IndexOf('<', afterInclude);
                            int close = fileText.IndexOf('>', open + 1);
                            if (close == -1)
                            {
                                continue;
                            }
                            includedFile = fileText.Substring(open + 1, close - open - 1).Trim();
                        }
                        else
                        {
                            if (firstChar != '"')
                            {
                                continue;
                            }
                            int open = fileText.IndexOf('"', afterInclude);
                            int close = fileText.IndexOf('"', open + 1);
                            if (close == -1)
                            {
                                continue;
                            }
                            includedFile = fileText.Substring(open + 1, close - open - 1).Trim();
                        }
                        if (includedFile.IndexOf('.') > -1)
                        {
                            string headerBaseName, headerExtension;
                            FileTypes.SplitFileName(includedFile, out headerBaseName, out headerExtension);
                            string sourceFileName = new FileInfo(filePath).Name;
                            int dot = sourceFileName.LastIndexOf('.');
                            if (dot > -1)
                            {
                                string sourceBaseName = sourceFileName.Substring(0, dot);
                                // For foo.cpp containing #include "Foo.h", the base names foo and
                                // Foo match ignoring case, so FOO is added. Includes without a dot
                                // never pair, and a header included twice is added twice.
                                if (TextUtility.EqualsIgnoreCase(sourceBaseName, headerBaseName))
                                {
                                    pairedHeaders.Add(headerBaseName.ToUpper());
                                }
                            }
                        }
                    }
                }
            }
        }
        return pairedHeaders;
    }

    /// <summary>
    /// Each entry of itemsToRemove removes at most one match, the first, so any later duplicates in
    /// items stay.
    /// </summary>
    public static void RemoveItems(List<string> items, IReadOnlyList<string> itemsToRemove)
    {
        foreach (string item in itemsToRemove)
        {
            if (items.Contains(item))
            {
                items.Remove(item);
            }
        }
    }

    public static async Task<bool> ConfirmOmittedFiles(string projectFolder, List<string> files, bool skipDialog)
    {
        List<string> filesToOmit = UserSettings.GetOmittedFiles(projectFolder);
        if (skipDialog)
        {
            RemoveItems(files, filesToOmit);
        }
        else
        {
            Dorbevo.winCPlusSourceFileSelection fileSelection = new Dorbevo.winCPlusSourceFileSelection(projectFolder, filesToOmit);
            await fileSelection.ShowDialog(UiHost.MainWindow);
            // If the user does not continue, false is returned with files, the saved list and
            // OmittedHeaders untouched. Otherwise the list as it stands after the dialog is
            // removed from files and saved.
            if (fileSelection.ContinueConversion)
            {
                RemoveItems(files, filesToOmit);
                UserSettings.SetOmittedFiles(projectFolder, filesToOmit);
            }
            else
            {
                return false;
            }
        }
        foreach (string omittedFile in filesToOmit)
        {
            if (FileTypes.IsHeaderFile(omittedFile))
            {
                // Only the file name after the last separator goes into OmittedHeaders. A header
                // path with no separator is not added.
                int separator = TextUtility.LastSeparatorIndex(omittedFile, -1);
                if (separator > -1)
                {
                    OmittedHeaders.Add(omittedFile.Substring(separator + 1).Trim());
                }
            }
        }
        return true;
    }
}
