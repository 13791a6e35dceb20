global using LineInformation = TimingStatistics;

using System;
using System.Collections.Generic;

/// <summary>
/// Optional tracing of the passes: each line as a pass takes it, and how long each pass took per
/// file. Off unless TracingEnabled is set.
/// </summary>
internal static class TimingStatistics
{
    /// <summary>
    /// Turns tracing on; the passes read it once when they start.
    /// </summary>
    public static bool TracingEnabled;

    /// <summary>
    /// Milliseconds spent in each pass tag ("CP1", "CP2", "ASIP", "FP") in this run.
    /// </summary>
    public static readonly Dictionary<string, long> PassTotals = new Dictionary<string, long>();

    public static bool Enabled => TracingEnabled;

    /// <summary>
    /// Writes the elapsed time of one pass over one file and adds it to the pass's total.
    /// </summary>
    public static void DisplayTiming(string fileName, int elapsedMilliseconds, string passTag)
    {
        PassTotals.TryGetValue(passTag, out long total);
        PassTotals[passTag] = total + elapsedMilliseconds;
        System.Diagnostics.Debug.WriteLine(passTag + " " + fileName + ": " + elapsedMilliseconds + " ms (total " + PassTotals[passTag] + " ms)");
    }

    /// <summary>
    /// Writes the line a pass is about to convert; force writes it even when tracing is off.
    /// </summary>
    public static void Display(string line, string passName, string fileName, bool force)
    {
        if (TracingEnabled || force)
        {
            System.Diagnostics.Debug.WriteLine(passName + " [" + fileName + "]: " + line);
        }
    }
}
