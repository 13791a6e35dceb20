using System;

/// <summary>
/// The options as the folder conversion reads them, taken from the option groups the dialogs save.
/// </summary>
internal static partial class Options
{
    internal static class Source
    {
        /// <summary>The C++ file extensions of the Miscellaneous Options dialog, e.g. ".h", ".cpp".</summary>
        public static string[] FileExtensions => CppInput.File_Extensions.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
    }

    internal static class Packages
    {
        /// <summary>Output files go in folders that follow their package names.</summary>
        public static bool UsePackageFolders => PackageAndFileOptions.BaseOutputFolderStructureOnPackageStructure;

        /// <summary>After package folders are used, the folders left empty are cleaned up.</summary>
        public const bool PostProcessFolders = true;
    }
}
