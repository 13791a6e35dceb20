using System.Collections.Generic;

/// <summary>
/// Reads type argument lists written with their angle brackets, e.g. "&lt;std::string, int&gt;"
/// (the splitting itself is TypeArgumentUtilities's).
/// </summary>
internal static class TypeArgumentHelper
{
    /// <summary>The last argument (a map's value type, a vector's element type), or "".</summary>
    public static string GetLastTypeArgument(string typeArguments)
    {
        IReadOnlyList<string> arguments = TypeArgumentUtilities.SplitTypeArguments(typeArguments);
        return arguments.Count == 0 ? "" : arguments[arguments.Count - 1].Trim();
    }

    /// <summary>The only argument of a one-argument list, or "" when there is not exactly one.</summary>
    public static string GetSingleTypeArgument(string typeArguments)
    {
        IReadOnlyList<string> arguments = TypeArgumentUtilities.SplitTypeArguments(typeArguments);
        return arguments.Count == 1 ? arguments[0].Trim() : "";
    }
}
