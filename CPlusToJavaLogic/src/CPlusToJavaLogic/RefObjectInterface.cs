using System.Collections.Generic;

/// <summary>
/// The Java interface texts generated for by-reference functional arguments. Each text is emitted
/// as its own helper file named after the word following " interface ".
/// </summary>
internal static class RefObjectInterface
{
    public static readonly List<string> interfaceTexts = new List<string>();

    /// <summary>
    /// Adds an interface text once and turns the RefObjectInterface helper flag on.
    /// </summary>
    public static void Add(string interfaceText)
    {
        if (!interfaceTexts.Contains(interfaceText))
            interfaceTexts.Add(interfaceText);
        HelperFlags.turnOn(HelperFlagWhich.RefObjectInterface);
    }

    public static void Clear() => interfaceTexts.Clear();
}
