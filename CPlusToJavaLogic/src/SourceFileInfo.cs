global using ConvertedFile = SourceFileInfo;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// A converted source file (text, encoding, target path), plus what is known about the file
/// being converted now.
/// </summary>
public sealed class SourceFileInfo
{
    public SourceFileInfo(string text, Encoding fileEncoding, string targetPath)
    {
        Text = text;
        FileEncoding = fileEncoding;
        TargetPath = targetPath;
    }

    public string Text { get; }
    public Encoding FileEncoding { get; }
    public string TargetPath { get; }
    /// <summary>The source files whose code this file holds (none for a helper or stub class).</summary>
    public List<string> SourcePaths { get; } = new List<string>();

    /// <summary>True when the current code has a "using namespace std" directive.</summary>
    public static bool HasUsingNamespaceStd => NamespaceUsings.HasUsing("std");
}
