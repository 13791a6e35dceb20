using System.Collections.Generic;

internal static partial class TypeConversion
{
    private static readonly Dictionary<string, string> boxedTypes = new Dictionary<string, string>
    {
        { "boolean", "Boolean" }, { "char", "Character" }, { "byte", "Byte" }, { "short", "Short" },
        { "int", "Integer" }, { "long", "Long" }, { "float", "Float" }, { "double", "Double" }
    };

    /// <summary>
    /// Converts a C++ type, or a template argument list such as "&lt;unsigned int, std::string&gt;",
    /// to Java: built-in types take their Java spelling ("int", "String") from
    /// CppToJavaConverter.ConvertTypeName, or from TypeHelper for names it leaves alone, type arguments their
    /// boxed form ("&lt;Integer, String&gt;"), containers their qualified Java collection
    /// ("java.util.ArrayList": the converters qualify java.util types and add no imports), and
    /// "::" becomes "."; const and references go, a pointer is a plain reference (a char pointer
    /// a String when char pointers are strings), a pointer to pointers an array ("Vec[][]").
    /// </summary>
    public static void ConvertType(ref string typeText)
    {
        string text = typeText.Trim();
        if (text.Length > 1 && text[0] == '<' && text[text.Length - 1] == '>')
        {
            List<string> arguments = ConversionHelperMethods.SplitAtTopLevel(text.Substring(1, text.Length - 2), ',', true);
            for (int i = 0; i < arguments.Count; i++)
            {
                string argument = arguments[i];
                ConvertType(ref argument);
                arguments[i] = boxedTypes.TryGetValue(argument, out string boxed) ? boxed : argument;
            }
            typeText = TemplateArgs.JoinTypeArgs(arguments);
            return;
        }

        string cppText = text;
        CppToJavaConverter.ConvertTypeName(ref text);
        bool isPointer = text.EndsWith('*');
        string stars = text.Substring(text.TrimEnd('*').Length);
        bool renamed = text != cppText;
        text = (text.StartsWith("const ") ? text.Substring("const ".Length) : text).TrimEnd('*', '&', ' ');
        if (isPointer && CPlusToJavaLogic.CPlusCodeAnalysis.IsCharPointerString(text))
        {
            typeText = "String";
            return;
        }
        string brackets = CPlusToJavaLogic.CPlusCodeAnalysis.ConvertMultiplePointers(stars, text, 0);
        if (brackets.StartsWith('['))
        {
            if (!renamed)
                ConvertType(ref text);
            typeText = text + brackets;
            return;
        }
        string javaName = renamed ? "" : TypeHelper.TypeName(TypeHelper.TypeFromName(text));
        if (javaName.Length > 0)
        {
            typeText = javaName;
            return;
        }

        int openAngle = text.IndexOf('<');
        if (openAngle > 0 && text[text.Length - 1] == '>')
        {
            string arguments = text.Substring(openAngle);
            ConvertType(ref arguments);
            string collection = CollectionTypes.ToTargetName(text.Substring(0, openAngle).Trim());
            typeText = (collection.Length > 0 ? "java.util." + collection : text.Substring(0, openAngle).Replace("::", ".")) + arguments;
            if (CPlusToJavaLogic.CPlusCodeAnalysis.IsStdOptional(text.Substring(0, openAngle).Trim()))
                typeText = IsOptionalWrapper(arguments.Trim('<', '>')) ? arguments.Trim('<', '>') : "java.util.Optional" + arguments;
            return;
        }
        typeText = text.Replace("::", ".");
    }

    /// <summary>
    /// std::optional of a primitive type becomes its wrapper type ("Integer", holding the value or
    /// null) when the Miscellaneous Options say so; any other std::optional is a java.util.Optional.
    /// </summary>
    public static bool IsOptionalWrapper(string boxedTypeName) => Options.StdOptional.Convert_Primitive_Args_To_Wrapper_Types && boxedTypes.ContainsValue(boxedTypeName);

    /// <summary>
    /// The Java method that parses text into the basic type, e.g. "Integer.parseInt"; "" when
    /// there is none.
    /// </summary>
    public static string ParseMethodName(BasicType type) => Type_Conversion_Helpers.GetParseMethodForNumber(type);
}
