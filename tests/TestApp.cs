using System;
using System.IO;
using System.Runtime.CompilerServices;
using Avalonia;
using Avalonia.Headless;

[assembly: AvaloniaTestApplication(typeof(TestApp))]
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the program's own Avalonia application headless, with the user settings kept in a folder
/// of the test run's own.
/// </summary>
public static class TestApp
{
    [ModuleInitializer]
    internal static void UseOwnSettingsFolder()
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "dorbevo-tests-" + Environment.ProcessId));
    }

    public static AppBuilder BuildAvaloniaApp()
    {
        return AppBuilder.Configure<Dorbevo.App>().UseHeadless(new AvaloniaHeadlessPlatformOptions());
    }

    /// <summary>
    /// Starts from the defaults, as on a first run.
    /// </summary>
    internal static void ClearSettings()
    {
        if (File.Exists(UserSettings.FilePath))
        {
            File.Delete(UserSettings.FilePath);
        }
        UserSettings.Reload();
    }

    /// <summary>
    /// Converts a snippet from the default options and a clean state, as the main window's Convert
    /// button does.
    /// </summary>
    internal static string ConvertSnippet(string code)
    {
        ClearSettings();
        ConversionCache.Reset();
        FileConversionState.Reset();
        ConversionInput.IsSnippet = true;
        SnippetConverter converter = new SnippetConverter(code, true, "", false);
        converter.Convert();
        return converter.Result;
    }
}
