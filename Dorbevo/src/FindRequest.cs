/*
 * Bundles one find or replace request in get-only properties: the scope, the find and replacement
 * text, and the file list, folder, filter and selected text that the scope may draw on. The
 * constructor sets them all.
 */
using System.Collections.Generic;

internal sealed class FindRequest
{
    public FindScope Scope { get; }

    public string FindText { get; }

    public string ReplaceText { get; }

    public List<string> FilePaths { get; }

    public string FolderPath { get; }

    public string FileFilter { get; }

    public string SelectedText { get; }

    public FindRequest(FindScope scope, string findText, string replaceText, List<string> filePaths, string folderPath, string fileFilter, string selectedText)
    {
        Scope = scope;
        FindText = findText;
        ReplaceText = replaceText;
        FilePaths = filePaths;
        FolderPath = folderPath;
        FileFilter = fileFilter;
        SelectedText = selectedText;
    }
}
