using System.Collections.Generic;

/// <summary>The id names of TypedefConverter's members (class _g2091).</summary>
internal static class _g2091
{
    internal static bool _g2092(string line) => TypedefConverter.IsFunctionTypedef(line);
    internal static string _g2093(string line) => TypedefConverter.GetTypedefAlias(line);
    internal static bool _g2095(ref string line) => TypedefConverter.ConvertStdFunctionTypedef(ref line);
}

/// <summary>The id names of ClassDeclarationConverter's members (class _g2096).</summary>
internal static class _g2096
{
    internal static void _g2099(ref string line, string className, string terminator, out bool terminatorRemoved) => ClassDeclarationConverter.RemoveTrailingDeclaration(ref line, className, terminator, out terminatorRemoved);
    internal static void _g2100(ref string line, bool defaultIsPublic, List<BaseTypeReference> parents, out InheritanceKind inheritance) => ClassDeclarationConverter.ConvertBaseTypes(ref line, defaultIsPublic, parents, out inheritance);
}
