/// <summary>The folders last used, kept in the user settings.</summary>
internal static class RecentFolders
{
    public static string LastSourceFolder
    {
        get => UserSettings.GetString("last_source_folder", "");
        set => UserSettings.SetString("last_source_folder", value);
    }
}
