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
    /// <summary>
    /// Evaluated on every read; the result is never cached.
    /// </summary>
    public static HostPlatform Platform
    {
        get
        {
            if (OperatingSystem.IsWindows())
            {
                return HostPlatform.Windows;
            }
            // Any system that is neither Windows nor macOS is reported as Linux.
            return OperatingSystem.IsMacOS() ? HostPlatform.MacOS : HostPlatform.Linux;
        }
    }

    /// <summary>
    /// The one cancel flag, read by the passes and the folder conversion.
    /// </summary>
    public static volatile bool IsCancelled;
}
