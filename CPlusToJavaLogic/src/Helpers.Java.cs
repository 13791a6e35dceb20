/*
 * Maps numeric types to Java parse calls and adds a result code when C++ unsigned type names
 * appear in code. It also collects array element types and renders a helper class named Arrays,
 * with one generated method per collected type. The three static sets are shared state: the Add
 * methods fill them during conversion, the Build...MethodName methods give the names that call
 * sites use, and HelperClassInClassCode reads all three sets to write the class text. The sets
 * keep growing until ClearArrayMetaData empties them.
 */
using System.Collections.Generic;

internal static class Type_Conversion_Helpers
{
    /// <summary>
    /// Returns the name of the Java static parse method for a numeric or boolean type. Java has no
    /// unsigned types, so each unsigned type shares the parse method of the signed type of the same
    /// size, and SByte shares Byte. For example, UnsignedInt yields Integer.parseInt.
    /// </summary>
    public static string GetParseMethodForNumber(Types_Enum typeEnum)
    {
        switch (typeEnum)
        {
            case Types_Enum.Boolean:
                return "Boolean.parseBoolean";
            case Types_Enum.Byte:
                return "Byte.parseByte";
            case Types_Enum.Double:
                return "Double.parseDouble";
            case Types_Enum.Float:
                return "Float.parseFloat";
            case Types_Enum.Int:
                return "Integer.parseInt";
            case Types_Enum.Long:
                return "Long.parseLong";
            case Types_Enum.SByte:
                return "Byte.parseByte";
            case Types_Enum.Short:
                return "Short.parseShort";
            case Types_Enum.UnsignedInt:
                return "Integer.parseInt";
            case Types_Enum.UnsignedLong:
                return "Long.parseLong";
            case Types_Enum.UnsignedShort:
                return "Short.parseShort";
            // Any type not listed gets an empty string, so callers need to check Length before
            // building a call from the result.
            default:
                return "";
        }
    }
    
    /// <summary>
    /// Adds BitwiseNotOrShiftRightOperationsYieldDifferentResults when the code mentions an
    /// unsigned type in any of three spellings: C++ 'unsigned' combinations, System:: qualified
    /// types, or bare UInt16/32/64. It does not look for the operators themselves, so any mention
    /// of such a type is enough. The first two groups return on a hit and the third is last, so one
    /// call adds the result at most once.
    /// </summary>
    public static void CheckCPlusUnsignedTypesForBitwiseNotOrShiftRight(string cPlusCode)
    {
        // A plain substring test is a cheap filter before the eight whole-word searches. For
        // example, with 'unsigned int x;' the filter succeeds and the 'unsigned int' search then
        // matches.
        if (String_Utilities.IndexOfOrdinal(cPlusCode, "unsigned") > -1)
        {
            // Both word orders are searched because C++ accepts either, such as 'int unsigned' as
            // well as 'unsigned int'. A lone 'unsigned' with no second keyword matches none of
            // these and falls through to the later checks.
            if (General_Utilities.FindWholeWord(cPlusCode, "unsigned char", 0, true) > -1 ||
                General_Utilities.FindWholeWord(cPlusCode, "char unsigned", 0, true) > -1 ||
                General_Utilities.FindWholeWord(cPlusCode, "unsigned int", 0, true) > -1 ||
                General_Utilities.FindWholeWord(cPlusCode, "int unsigned", 0, true) > -1 ||
                General_Utilities.FindWholeWord(cPlusCode, "unsigned short", 0, true) > -1 ||
                General_Utilities.FindWholeWord(cPlusCode, "short unsigned", 0, true) > -1 ||
                General_Utilities.FindWholeWord(cPlusCode, "unsigned long", 0, true) > -1 ||
                General_Utilities.FindWholeWord(cPlusCode, "long unsigned", 0, true) > -1)
            {
                Convert_Program_Status.AddConversionResult(Convert_Program_Status.Conversion_Result_Codes_Enum
                    .BitwiseNotOrShiftRightOperationsYieldDifferentResults);
                return;
            }
        }

        if (String_Utilities.IndexOfOrdinal(cPlusCode, "System") > -1)
        {
            // System::Byte is checked only in this qualified form, since the last group has no
            // bare Byte.
            if (General_Utilities.FindWholeWord(cPlusCode, "System::Byte", 0, true) > -1 ||
                General_Utilities.FindWholeWord(cPlusCode, "System::UInt32", 0, true) > -1 ||
                General_Utilities.FindWholeWord(cPlusCode, "System::UInt16", 0, true) > -1 ||
                General_Utilities.FindWholeWord(cPlusCode, "System::UInt64", 0, true) > -1)
            {
                Convert_Program_Status.AddConversionResult(Convert_Program_Status.Conversion_Result_Codes_Enum
                    .BitwiseNotOrShiftRightOperationsYieldDifferentResults);
                return;
            }
        }

        // Unlike the groups above, this group has no substring prefilter and runs on every call
        // that gets this far.
        if (General_Utilities.FindWholeWord(cPlusCode, "UInt32", 0, true) > -1 ||
            General_Utilities.FindWholeWord(cPlusCode, "UInt16", 0, true) > -1 ||
            General_Utilities.FindWholeWord(cPlusCode, "UInt64", 0, true) > -1)
        {
            Convert_Program_Status.AddConversionResult(Convert_Program_Status.Conversion_Result_Codes_Enum
                .BitwiseNotOrShiftRightOperationsYieldDifferentResults);
        }
    }
}

internal static partial class Helper_Class_Utilities
{
    /// <summary>
    /// Element types that need a generated method which fills a new array with fresh instances.
    /// </summary>
    private static readonly HashSet<string> initializeWithDefaultArrayTypes = new HashSet<string>();
        
    private static readonly HashSet<string> padArrayTypes = new HashSet<string>();
    
    /// <summary>
    /// Element types that need a method which grows an array and fills the new value-type slots
    /// with instances; padArrayTypes leaves the new slots at their defaults instead.
    /// </summary>
    private static readonly HashSet<string> padWithDefaultArrayTypes = new HashSet<string>();
        
    /// <summary>
    /// Empties all three sets. Afterwards HelperClassInClassCode returns an empty string until a
    /// type is added again.
    /// </summary>
    public static void ClearArrayMetaData()
    {
        initializeWithDefaultArrayTypes.Clear();
        padArrayTypes.Clear();
        padWithDefaultArrayTypes.Clear();
    }

    public static string HelperClassName => "Arrays";

    /// <summary>
    /// Name used to refer to the helper class. With a helper package such as 'util' it is
    /// 'util.Arrays'; with an empty package it is just 'Arrays'.
    /// </summary>
    public static string HelperClassNameReference
    {
        get
        {
            if (AppCore.HelperClassPackageName.Length > 0)
                return AppCore.HelperClassPackageName + '.' + HelperClassName;
            return HelperClassName;
        }
    }

    public static string EmptyNestedArrayMethodName => "deleteArray";
        
    /// <summary>
    /// A type added more than once is kept once, so each type produces one generated method; the
    /// two Add methods below behave the same way.
    /// </summary>
    public static void AddInitializeWithDefaultType(string type)
    {
        if (!initializeWithDefaultArrayTypes.Contains(type))
            initializeWithDefaultArrayTypes.Add(type);
    }
        
    public static void AddPadArrayType(string type)
    {
        if (!padArrayTypes.Contains(type))
            padArrayTypes.Add(type);
    }
        
    public static void AddPadWithDefaultArrayType(string type)
    {
        if (!padWithDefaultArrayTypes.Contains(type))
            padWithDefaultArrayTypes.Add(type);
    }
        
    /// <summary>
    /// Builds the method name from the type's parts: the first part after 'initializeWithDefault',
    /// each further part after 'Of', then 'Instances'. If the parts come back with simple names Foo
    /// and Bar, the result is initializeWithDefaultFooOfBarInstances. HelperClassInClassCode builds
    /// names from the namespace-qualified, COM-adjusted type, so a call site must pass that same
    /// form to get a matching name.
    /// </summary>
    public static string BuildArrayInitializationMethodName(string type)
    {
        CPlusConversionValueTypesHelper.BreakIntoSubTypes(type, out var subType, out var remaining, out _);

        var typeName = General_Utilities.GetPascalCaseFromCamelCase(CPlusConversionValueTypesHelper.GetSimpleTypeName(subType));
        var methodName = "initializeWithDefault" + typeName;

        while (remaining.Length > 0)
        {
            // Leading whitespace is trimmed so each remaining part is split from its start. The
            // loop stops only when BreakIntoSubTypes returns an empty remainder.
            CPlusConversionValueTypesHelper.BreakIntoSubTypes(Code_Utilities.TrimStartCode(remaining), out var nestedType, out remaining, out _);
            var nestedTypeName = General_Utilities.GetPascalCaseFromCamelCase(CPlusConversionValueTypesHelper.GetSimpleTypeName(nestedType));
            methodName += "Of" + nestedTypeName;
        }

        return methodName + "Instances";
    }
        
    /// <summary>
    /// Same scheme with prefix 'pad' and suffix 'ArrayWithNull'; for example, parts Foo and Bar
    /// give padFooOfBarArrayWithNull.
    /// </summary>
    public static string BuildArrayPadWithNullMethodName(string type)
    {
        CPlusConversionValueTypesHelper.BreakIntoSubTypes(type, out var subType, out var remaining, out _);

        var typeName = General_Utilities.GetPascalCaseFromCamelCase(CPlusConversionValueTypesHelper.GetSimpleTypeName(subType));
        var methodName = "pad" + typeName;

        while (remaining.Length > 0)
        {
            CPlusConversionValueTypesHelper.BreakIntoSubTypes(Code_Utilities.TrimStartCode(remaining), out var nestedType, out remaining, out _);
            var nestedTypeName = General_Utilities.GetPascalCaseFromCamelCase(CPlusConversionValueTypesHelper.GetSimpleTypeName(nestedType));
            methodName += "Of" + nestedTypeName;
        }

        return methodName + "ArrayWithNull";
    }
        
    /// <summary>
    /// Same scheme with prefix 'padWithDefault' and suffix 'Instances', giving for example
    /// padWithDefaultFooOfBarInstances. The prefix keeps these names apart from the initialize
    /// names, which share the suffix.
    /// </summary>
    public static string BuildPadWithDefaultMethodName(string type)
    {
        CPlusConversionValueTypesHelper.BreakIntoSubTypes(type, out var subType, out var remaining, out _);

        var typeName = General_Utilities.GetPascalCaseFromCamelCase(CPlusConversionValueTypesHelper.GetSimpleTypeName(subType));
        var methodName = "padWithDefault" + typeName;

        while (remaining.Length > 0)
        {
            CPlusConversionValueTypesHelper.BreakIntoSubTypes(Code_Utilities.TrimStartCode(remaining), out var nestedType, out remaining, out _);
            var nestedTypeName = General_Utilities.GetPascalCaseFromCamelCase(CPlusConversionValueTypesHelper.GetSimpleTypeName(nestedType));
            methodName += "Of" + nestedTypeName;
        }

        return methodName + "Instances";
    }

    /// <summary>
    /// Renders the whole Java source of the helper class as one CRLF-separated string: an optional
    /// package line, a header comment, the methods for each set in a fixed order, then deleteArray.
    /// When all sets are empty it returns an empty string, so no class is produced.
    /// </summary>
    public static string HelperClassInClassCode
    {
        get
        {
            if (initializeWithDefaultArrayTypes.Count == 0 && padArrayTypes.Count == 0 &&
                padWithDefaultArrayTypes.Count == 0) return "";
            
            // An empty HelperClassPackageName is the default package, which has no package line.
            string classCode = "";
            if (AppCore.HelperClassPackageName.Length > 0)
                classCode = "package " + AppCore.HelperClassPackageName + ";\r\n\r\n";

            classCode += "// ----------------------------------------------------------------------------------------";
            classCode += "\r\n// Copyright © " + CopyrightInfo.CopyrightYearRange(AppCore._currentProductEnum) + " Northwind Code Labs Inc.";
            classCode += "\r\n// This class can be used by anyone provided that the copyright notice remains intact.";
            classCode += "\r\n//";
            classCode += "\r\n// This class provides the ability to initialize and delete array elements.";
            classCode += "\r\n// ----------------------------------------------------------------------------------------";
            
            classCode += "\r\npublic final class " + HelperClassName;
            classCode += "\r\n{";
            
            // firstOne adds a blank line between sections only when an earlier section was
            // written. Within a section, wroteOne does the same between methods.
            bool firstOne = true;
            
            if (initializeWithDefaultArrayTypes.Count > 0)
            {
                if (!firstOne)
                    classCode += "\r\n";
                
                firstOne = false;

                var wroteOne = false;
                
                foreach (var type in initializeWithDefaultArrayTypes)
                {
                    if (wroteOne)
                        classCode += "\r\n";
                    else
                        wroteOne = true;

                    string convertedType;
                    
                    // With a namespace option set, a type without a dot is qualified; for example,
                    // namespace 'app' and type 'Widget' give 'app.Widget'. A type that already
                    // contains a dot is used as is.
                    if (Options.CSharpSpecificOptions.NameSpaceName.Length > 0 && type.IndexOf('.') == -1)
                        convertedType = Options.CSharpSpecificOptions.NameSpaceName + '.' + type;
                    else
                        convertedType = type;
                    
                    // The name gets a last chance to be replaced through the ref parameter, and
                    // what remains is used in both the method body and the method name.
                    LangLogic_Java.ChangeConvertedTypeForKnownComVariables(ref convertedType);
                        
                    classCode += "\r\n\tpublic static " + convertedType + "[] " + BuildArrayInitializationMethodName(convertedType) + @"(int length)";
                    classCode += "\r\n\t{";
                    classCode += "\r\n\t\t" + convertedType + "[] array = new " + convertedType + "[length];";
                    classCode += "\r\n\t\tfor (int i = 0; i < length; i++)";
                    classCode += "\r\n\t\t{";

                    // Strings are filled with empty literals and every other type with 'new T()',
                    // so the generated Java compiles only for types with an accessible no-argument
                    // constructor.
                    if (convertedType == "String")
                        classCode += "\r\n\t\t\tarray[i] = \"\";";
                    else
                        classCode += "\r\n\t\t\tarray[i] = new " + convertedType + "();";

                    classCode += "\r\n\t\t}";
                    
                    classCode += "\r\n\t\treturn array;";
                    classCode += "\r\n\t}";
                }
            }
            
            if (padArrayTypes.Count > 0)
            {
                if (!firstOne)
                    classCode += "\r\n";
                
                firstOne = false;

                var wroteOne = false;
                
                foreach (var type in padArrayTypes)
                {
                    if (wroteOne)
                        classCode += "\r\n";
                    else
                        wroteOne = true;
                    
                    string convertedType;
                    
                    if (Options.CSharpSpecificOptions.NameSpaceName.Length > 0 && type.IndexOf('.') == -1)
                        convertedType = Options.CSharpSpecificOptions.NameSpaceName + '.' + type;
                    else
                        convertedType = type;
                    
                    LangLogic_Java.ChangeConvertedTypeForKnownComVariables(ref convertedType);
                        
                    classCode += "\r\n\tpublic static " + convertedType + "[] " + BuildArrayPadWithNullMethodName(convertedType) +
                                 "(int length, " + convertedType + "[] existingItems)";

                    classCode += "\r\n\t{";
                    // The array grows only when the requested length exceeds the current one. For
                    // length 5 and 3 existing items, a new array gets the 3 items copied in and 2
                    // slots left at Java's default value. For length 2, the existing array itself
                    // is returned, neither shortened nor copied.
                    classCode += "\r\n\t\tif (length > existingItems.length)";
                    classCode += "\r\n\t\t{";
                    classCode += "\r\n\t\t\t" + convertedType + "[] array = new " + convertedType + "[length];";

                    classCode += "\r\n";

                    classCode += "\r\n\t\t\tfor (int i = 0; i < existingItems.length; i++)";
                    classCode += "\r\n\t\t\t{";
                    classCode += "\r\n\t\t\t\tarray[i] = existingItems[i];";
                    classCode += "\r\n\t\t\t}";

                    classCode += "\r\n";

                    classCode += "\r\n\t\t\treturn array;";
                    
                    classCode += "\r\n\t\t}";
                    
                    classCode += "\r\n\t\telse";
                    classCode += "\r\n\t\t\treturn existingItems;";
                    
                    classCode += "\r\n\t}";
                }
            }
            
            if (padWithDefaultArrayTypes.Count > 0)
            {
                if (!firstOne)
                    classCode += "\r\n";
                
                firstOne = false;

                var wroteOne = false;
                
                foreach (var type in padWithDefaultArrayTypes)
                {
                    if (wroteOne)
                        classCode += "\r\n";
                    else
                        wroteOne = true;

                    string convertedType;
                    
                    if (Options.CSharpSpecificOptions.NameSpaceName.Length > 0 && type.IndexOf('.') == -1)
                        convertedType = Options.CSharpSpecificOptions.NameSpaceName + '.' + type;
                    else
                        convertedType = type;
                    
                    LangLogic_Java.ChangeConvertedTypeForKnownComVariables(ref convertedType);
                        
                    classCode += "\r\n\tpublic static " + convertedType + "[] " + BuildPadWithDefaultMethodName(convertedType) +
                                 "(int length, " + convertedType + "[] existingItems)";

                    classCode += "\r\n\t{";
                    classCode += "\r\n\t\tif (length > existingItems.length)";
                    classCode += "\r\n\t\t{";
                    classCode += "\r\n\t\t\t" + convertedType + "[] array = new " + convertedType + "[length];";

                    classCode += "\r\n";

                    classCode += "\r\n\t\t\tfor (int i = 0; i < existingItems.length; i++)";
                    classCode += "\r\n\t\t\t{";
                    classCode += "\r\n\t\t\t\tarray[i] = existingItems[i];";
                    classCode += "\r\n\t\t\t}";

                    // The fill loop is skipped when IsReferenceType says the raw, unqualified type
                    // is a reference type, and those slots stay null as in the pad methods. The
                    // test uses type, not convertedType.
                    if (!Convert_CPlus_To_CSharp.IsReferenceType(type))
                    {
                        classCode += "\r\n";

                        classCode += "\r\n\t\t\tfor (int i = existingItems.length; i < length; i++)";
                        classCode += "\r\n\t\t\t{";
                        if (convertedType == "String")
                            classCode += "\r\n\t\t\t\tarray[i] = \"\";";
                        else
                            classCode += "\r\n\t\t\t\tarray[i] = new " + convertedType + "();";
                        classCode += "\r\n\t\t\t}";
                    }
                        
                    classCode += "\r\n";

                    classCode += "\r\n\t\t\treturn array;";
                    
                    classCode += "\r\n\t\t}";
                    
                    classCode += "\r\n\t\telse";
                    classCode += "\r\n\t\t\treturn existingItems;";
                    
                    classCode += "\r\n\t}";
                }
            }

            classCode += "\r\n";

            // deleteArray is emitted whenever the class is, whether or not any call uses it. An
            // IOException from one element's close propagates and leaves the later elements
            // unclosed.
            classCode += "\r\n\tpublic static <T extends java.io.Closeable> void " + EmptyNestedArrayMethodName + "(T[] array) throws java.io.IOException";
            classCode += "\r\n\t{";
            classCode += "\r\n\t\tfor (T element : array)";
            classCode += "\r\n\t\t{";
            classCode += "\r\n\t\t\tif (element != null)";
            classCode += "\r\n\t\t\t\telement.close();";
            classCode += "\r\n\t\t}";
            classCode += "\r\n\t}";

            classCode += "\r\n}";

            return classCode;
        }
    }
}
