using System;
using System.IO;

internal static class FileTypes
{
    /// <summary>C++ headers: ".h", ".hh", ".hpp", ".hxx" and any other extension that starts with ".h".</summary>
    public static bool IsHeaderFile(string path) => Path.GetExtension(path).StartsWith(".h", StringComparison.OrdinalIgnoreCase);

    /// <summary>Splits "dir/foo.h" into "foo" and ".h".</summary>
    public static void SplitFileName(string fileName, out string baseName, out string extension)
    {
        baseName = Path.GetFileNameWithoutExtension(fileName);
        extension = Path.GetExtension(fileName);
    }
}
