global using DeclarationTests = CPlusToJavaLogic.ConvertedClassCode;
using System.Text;

namespace CPlusToJavaLogic;

/// <summary>
/// Java code added to, or checked in, converted type declarations.
/// </summary>
internal static class ConvertedClassCode
{
    /// <summary>
    /// Finishes a Java enum whose constants were given values ("RED(1)"): adds the value field,
    /// the constructor, getValue() and forValue(), which map between constants and their C++
    /// values. An enum without values needs nothing. The members are indented one level deeper
    /// than enumBody's first line.
    /// </summary>
    public static void AppendEnumValueMembers(StringBuilder output, string enumBody, string enumName, string underlyingType, bool hasExplicitValues)
    {
        if (!hasExplicitValues || enumName.Length == 0)
            return;

        string valueType = TypeHelper.TypeName(TypeHelper.TypeFromName(underlyingType)) == "long" ? "long" : "int";
        string keyType = valueType == "long" ? "Long" : "Integer";
        string mapType = "java.util.HashMap<" + keyType + ", " + enumName + ">";
        string indent = ConversionHelperMethods.LeadingWhitespaceOf(enumBody ?? "") + FirstPassHelpers.IndentUnit;
        string inner = indent + FirstPassHelpers.IndentUnit;
        string inner2 = inner + FirstPassHelpers.IndentUnit;
        string inner3 = inner2 + FirstPassHelpers.IndentUnit;

        output.Append("\r\n");
        output.Append("\r\n" + indent + "private " + valueType + " intValue;");
        output.Append("\r\n" + indent + "private static " + mapType + " mappings;");
        output.Append("\r\n" + indent + "private static " + mapType + " getMappings()");
        output.Append("\r\n" + indent + "{");
        output.Append("\r\n" + inner + "if (mappings == null)");
        output.Append("\r\n" + inner + "{");
        output.Append("\r\n" + inner2 + "synchronized (" + enumName + ".class)");
        output.Append("\r\n" + inner2 + "{");
        output.Append("\r\n" + inner3 + "if (mappings == null)");
        output.Append("\r\n" + inner3 + "{");
        output.Append("\r\n" + inner3 + FirstPassHelpers.IndentUnit + "mappings = new " + mapType + "();");
        output.Append("\r\n" + inner3 + "}");
        output.Append("\r\n" + inner2 + "}");
        output.Append("\r\n" + inner + "}");
        output.Append("\r\n" + inner + "return mappings;");
        output.Append("\r\n" + indent + "}");
        output.Append("\r\n");
        output.Append("\r\n" + indent + "private " + enumName + "(" + valueType + " value)");
        output.Append("\r\n" + indent + "{");
        output.Append("\r\n" + inner + "intValue = value;");
        output.Append("\r\n" + inner + "getMappings().put(value, this);");
        output.Append("\r\n" + indent + "}");
        output.Append("\r\n");
        output.Append("\r\n" + indent + "public " + valueType + " getValue()");
        output.Append("\r\n" + indent + "{");
        output.Append("\r\n" + inner + "return intValue;");
        output.Append("\r\n" + indent + "}");
        output.Append("\r\n");
        output.Append("\r\n" + indent + "public static " + enumName + " forValue(" + valueType + " value)");
        output.Append("\r\n" + indent + "{");
        output.Append("\r\n" + inner + "return getMappings().get(value);");
        output.Append("\r\n" + indent + "}");
    }

    /// <summary>
    /// True when the type header already starts with an access modifier.
    /// </summary>
    public static bool StartsWithAccessModifier(string line)
    {
        return ConversionHelperMethods.StartsWithAtIndex(line, 0, "public ", true, true)
            || ConversionHelperMethods.StartsWithAtIndex(line, 0, "protected ", true, true)
            || ConversionHelperMethods.StartsWithAtIndex(line, 0, "private ", true, true);
    }

    /// <summary>
    /// A C++ "///" documentation comment line becomes a plain Java line comment.
    /// </summary>
    public static void ConvertDocumentationComment(ref string line)
    {
        if (ConversionHelperMethods.StartsWithAtIndex(line, 0, "///", true, true))
            line = ConversionHelperMethods.LeadingWhitespaceOf(line) + "//" + line.TrimStart().Substring(3);
    }

    /// <summary>
    /// The C++ null pointer literals left in a line become Java's null.
    /// </summary>
    public static void ConvertNullPointers(ref string line)
    {
        line = ConversionHelperMethods.ReplaceInCode(line, "nullptr", "null", true, true);
        line = ConversionHelperMethods.ReplaceInCode(line, "NULL", "null", true, true);
    }

    /// <summary>
    /// Java has no std namespace: a "std::" qualifier left in a line is dropped.
    /// </summary>
    public static void RemoveStdQualifier(ref string line)
    {
        line = ConversionHelperMethods.ReplaceInCode(line, "std::", "", false, true);
    }

    /// <summary>
    /// A scope operator left in a line before a call or a further qualifier ("Base::init()",
    /// "Outer::Inner::f") becomes Java's member access. Any other "Type::name" is a Java method
    /// reference (the final pass has just written them) and stays.
    /// </summary>
    public static void ConvertScopeOperators(ref string line)
    {
        int scope = -1;
        while ((scope = ConversionHelperMethods.IndexOfOutsideLiterals(line, "::", scope + 1)) > -1)
        {
            string name = Identifiers.GetIdentifierAtStart(line, scope + 2);
            string rest = line.Substring(scope + 2 + name.Length).TrimStart();
            if (name.Length > 0 && (rest.StartsWith('(') || rest.StartsWith('.') || rest.StartsWith("::")))
                line = StringSplicer.SpliceRange(line, scope, 2, ".");
        }
    }

    /// <summary>
    /// C++'s bool type is Java's boolean.
    /// </summary>
    public static void ConvertBoolType(ref string line)
    {
        line = ConversionHelperMethods.ReplaceInCode(line, "bool", "boolean", true, true);
    }

    /// <summary>
    /// A "const" left on a local or field declaration becomes Java's final.
    /// </summary>
    public static void ConvertConstToFinal(ref string line)
    {
        line = ConversionHelperMethods.ReplaceInCode(line, "const", "final", true, true);
    }

    /// <summary>
    /// Java has no inline specifier: it is dropped.
    /// </summary>
    public static void RemoveInlineSpecifier(ref string line)
    {
        line = ConversionHelperMethods.ReplaceInCode(line, "inline ", "", true, true);
    }
}
