global using Types_Enum = BasicType;
global using SafeBaseType = BasicType;

/// <summary>
/// The built-in value types (and string) a C++ type or expression can map to; None for any other
/// type. Also known as Types_Enum and SafeBaseType.
/// </summary>
public enum BasicType
{
    None,
    Boolean,
    Char,
    SByte,
    Byte,
    Short,
    UnsignedShort,
    Int,
    UnsignedInt,
    Long,
    UnsignedLong,
    Float,
    Double,
    String
}
