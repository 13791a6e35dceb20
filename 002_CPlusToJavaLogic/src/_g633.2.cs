global using OriginalImplDataRecoverer = OrphanedMethods;
global using StubClasses = OrphanedMethods;

using System.Collections.Generic;

public static partial class OrphanedMethods
{
    // The final pass uses the ids, the project converter the readable names.
    internal static void _g643() => Clear();
    internal static bool _g644 => HasOrphanedMethods;
    internal static bool _g648(ref string line, List<string> lines, ref int lineIndex, out bool notFound) => TryInsertImplementation(ref line, lines, ref lineIndex, out notFound);
    internal static bool _g649(ref string methodHeader, ref string comment, List<string> lines, int lineIndex) => RecordOrphanedMethod(ref methodHeader, ref comment, lines, lineIndex);
    internal static void _g650(List<string> lines, ref int lineIndex) => InsertOrphanedClasses(lines, ref lineIndex);
    public static void AppendMembers(ref string code, string className, string indent) => AppendMethods(ref code, className, indent);
}
