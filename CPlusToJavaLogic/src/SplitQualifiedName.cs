global using static QualifiedNameParts;

/// <summary>
/// Holds SplitQualifiedName, which ClassMembers calls unqualified (made visible everywhere by the
/// global using static above).
/// </summary>
internal static class QualifiedNameParts
{
    /// <summary>
    /// Splits a dotted member name: the last part is the member, the part before it the class and
    /// everything before that the namespace, so "pkg.sub.Outer.member" gives "pkg.sub", "Outer"
    /// and "member". "Type.member" has no namespace; "member" has only a member.
    /// </summary>
    public static void SplitQualifiedName(string qualifiedName, out string namespaceName, out string className, out string memberName)
    {
        namespaceName = "";
        className = "";
        int lastDot = qualifiedName.LastIndexOf('.');
        memberName = qualifiedName.Substring(lastDot + 1);
        if (lastDot < 0)
            return;

        string owner = qualifiedName.Substring(0, lastDot);
        int classDot = owner.LastIndexOf('.');
        className = owner.Substring(classDot + 1);
        if (classDot > -1)
            namespaceName = owner.Substring(0, classDot);
    }
}
