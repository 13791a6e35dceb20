global using OriginalImplDataRecoverer = OrphanedMethods;
global using StubClasses = OrphanedMethods;

using System.Collections.Generic;

public static partial class OrphanedMethods
{
    // The project converter's name for AppendMethods.
    public static void AppendMembers(ref string code, string className, string indent) => AppendMethods(ref code, className, indent);
}
