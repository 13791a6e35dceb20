using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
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
}
