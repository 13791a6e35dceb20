/// <summary>What a C++ source line is, as classified by CPlusCodeAnalysis.GetLineType.</summary>
public enum LineType
{
    NoCodeConversion,
    MethodLogic,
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
