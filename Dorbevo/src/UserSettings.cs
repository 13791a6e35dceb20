using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

/// <summary>
/// The user's settings, kept as name/value pairs in a JSON file in the user's configuration
/// folder, so that they last across runs. The file is read on first use and written on each
/// change.
/// </summary>
internal static class UserSettings
{
    private static Dictionary<string, string> values;

    public static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify), "Dorbevo", "settings.json");

    private static Dictionary<string, string> Values
    {
        get
        {
            if (values == null)
            {
                values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                {
                    try
                    {
                        values = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? values;
                    }
                    catch (JsonException)
                    {
                        // An unreadable file is treated as empty and replaced on the next change.
                    }
                }
            }
            return values;
        }
    }

    /// <summary>
    /// Forgets the values read so far, so the next read comes from the file again.
    /// </summary>
    public static void Reload()
    {
        values = null;
    }

    public static string GetString(string key, string defaultValue)
    {
        return Values.TryGetValue(key, out string value) ? value : defaultValue;
    }

    public static void SetString(string key, string value)
    {
        Values[key] = value;
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
        File.WriteAllText(FilePath, JsonSerializer.Serialize(Values, new JsonSerializerOptions { WriteIndented = true }));
    }

    public static float GetFloat(string key, float defaultValue)
    {
        return float.TryParse(GetString(key, ""), NumberStyles.Float, CultureInfo.InvariantCulture, out float value) ? value : defaultValue;
    }

    public static void SetFloat(string key, float value)
    {
        SetString(key, value.ToString(CultureInfo.InvariantCulture));
    }

    public static bool GetBool(string key, bool defaultValue)
    {
        return bool.TryParse(GetString(key, ""), out bool value) ? value : defaultValue;
    }

    public static void SetBool(string key, bool value)
    {
        SetString(key, value.ToString());
    }

    /// <summary>True when converted files are written as UTF-8 with a byte order mark.</summary>
    public static bool WriteByteOrderMark => GetBool("write_utf8_bom", false);

    /// <summary>The files of the folder that the user left out of its last conversion.</summary>
    public static List<string> GetOmittedFiles(string folder)
    {
        return JsonSerializer.Deserialize<List<string>>(GetString("omitted_files:" + folder, "[]"));
    }

    public static void SetOmittedFiles(string folder, List<string> files)
    {
        SetString("omitted_files:" + folder, JsonSerializer.Serialize(files));
    }

    /// <summary>The folder conversions done, the latest first.</summary>
    public static List<ConversionHistoryEntry> ConversionHistory => JsonSerializer.Deserialize<List<ConversionHistoryEntry>>(GetString("conversion_history", "[]"));

    /// <summary>Records a conversion, with its converted files' paths made relative to its folders.</summary>
    public static void AddConversionHistory(string sourceFolder, string targetFolder, int noteCount, int warningCount, int taskCount, List<ConvertedFilePair> convertedFiles)
    {
        List<ConversionHistoryEntry> history = ConversionHistory;
        history.Insert(0, new ConversionHistoryEntry(sourceFolder, targetFolder, noteCount, warningCount, taskCount, convertedFiles.Select(file => new ConvertedFilePair(Path.GetRelativePath(sourceFolder, file.SourcePath), Path.GetRelativePath(targetFolder, file.TargetPath))).ToList()));
        SetString("conversion_history", JsonSerializer.Serialize(history));
    }
}

/// <summary>One folder conversion, with the converter's comments left in its files.</summary>
internal sealed record ConversionHistoryEntry(string SourceFolder, string TargetFolder, int NoteCount, int WarningCount, int TaskCount, List<ConvertedFilePair> ConvertedFiles)
{
    public override string ToString() => SourceFolder + " -> " + TargetFolder + " (" + NoteCount + " notes, " + WarningCount + " warnings, " + TaskCount + " tasks)";
}

/// <summary>A source file and a file written with its code (relative to the folders, in a history entry).</summary>
internal sealed record ConvertedFilePair(string SourcePath, string TargetPath)
{
    public override string ToString() => SourcePath + " -> " + TargetPath;
}
