/*
 * Starts the Avalonia desktop application with the App class, choosing the platform backend at run
 * time.
 */
using System;
using Avalonia;

internal static class Program
{
    [STAThread]
    public static void Main(string[] args)
    {
        BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);
    }

    public static AppBuilder BuildAvaloniaApp()
    {
        return AppBuilder.Configure<Dorbevo.App>().UsePlatformDetect();
    }
}
