using System.Collections.Generic;

namespace CPlusToJavaLogic;

/// <summary>
/// The kind of declaration a TypeLineStruct records.
/// </summary>
internal enum DeclarationType
{
    EnumBlock
}

/// <summary>
/// One open type declaration: its kind and name.
/// </summary>
internal readonly struct TypeLineStruct
{
    public DeclarationType Kind { get; }
    public string Name { get; }

    public TypeLineStruct(DeclarationType kind, string name)
    {
        Kind = kind;
        Name = name;
    }
}

/// <summary>
/// Type-level values compared with the nesting depth of the current type (ScopeTracker.Instance.OpenTypeCount):
/// an enum at depth Default is a top-level type.
/// </summary>
internal static class EnumConversionStyle
{
    public const int Default = 0;
}

/// <summary>
/// The per-file state the type visitors share: the open type declarations, the modifiers given to
/// nested types, and the qualifier of the current scope.
/// </summary>
internal sealed class ConversionHelpersClasses
{
    /// <summary>
    /// The open type declarations, innermost on top.
    /// </summary>
    public readonly Stack<TypeLineStruct> OpenTypeDeclarations = new Stack<TypeLineStruct>();

    /// <summary>
    /// The modifiers inserted into a nested type's header (e.g. "static").
    /// </summary>
    public string NestedTypeModifiers = "";

    /// <summary>
    /// The qualifier of the current scope, used to qualify references to enum constants.
    /// </summary>
    public string ScopeQualifier = "";
}
