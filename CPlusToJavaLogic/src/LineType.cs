/// <summary>What a C++ source line is, as classified by CPlusCodeAnalysis.GetLineType.</summary>
public enum LineType
{
    /// <summary>A statement of a method body (GetLineType's answer for any other line).</summary>
    MethodLogic,
    /// <summary>The analysis pass's name for MethodLogic.</summary>
    NoCodeConversion = MethodLogic,
    FieldDeclaration,
    ClassHeader,
    StructureHeader,
    UnionHeader,
    EnumHeader,
    NamespaceStatement,
    NamespaceAlias,
    StandardMethodHeader,
    StandardMethodHeaderDeclaration,
    ConstructorMethodHeader,
    ConstructorMethodHeaderDeclaration,
    DeclspecProperty,
    APIDeclaration,
    AccessRedeclaration,
    FunctionPointer
}
