global using ClassType = UserDefinedTypeKind;
global using TypeCategory = UserDefinedTypeKind;
global using TypeKind = UserDefinedTypeKind;

/// <summary>
/// The kind of a type named in the code: a built-in type, a class/struct, an enum, a function
/// pointer (delegate), a template type parameter, or one of the types the conversion treats
/// specially (string, char, object). None means unknown.
/// </summary>
public enum UserDefinedTypeKind
{
    None,
    FundamentalType,
    ClassicUserDefinedType,
    EnumType,
    FunctionPointerType,
    TemplateTypeParameter,
    String,
    Char,
    Object
}
