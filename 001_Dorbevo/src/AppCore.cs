using System;

internal enum HostPlatform
{
    Windows,
    Linux,
    MacOS
}

/// <summary>
/// Program-wide state shared by the windows and the conversion passes.
/// </summary>
internal static partial class AppCore
{
    public static HostPlatform Platform
    {
        get
        {
            if (OperatingSystem.IsWindows())
            {
                return HostPlatform.Windows;
            }
            return OperatingSystem.IsMacOS() ? HostPlatform.MacOS : HostPlatform.Linux;
        }
    }

    /// <summary>
    /// The one cancel flag; the passes read it under the other names below.
    /// </summary>
    public static volatile bool IsCancelled;

    public static bool ConversionCancelled => IsCancelled;
    public static bool CancelConversion => IsCancelled;
    public static bool AbortConversion => IsCancelled;
    public static bool Canceled => IsCancelled;
    public static bool CancelRequested => IsCancelled;
}
