global using _g507 = CPlusToJavaLogic.CPlusCodeAnalysis;
global using _g506 = LineType;

namespace CPlusToJavaLogic;

using System.Collections.Generic;

/// <summary>
/// The id names of the line classifier's members (class _g507; its members follow in order, so
/// each id below is the readable member at that position).
/// </summary>
internal static partial class CPlusCodeAnalysis
{
    internal static LineType _g511(string line, bool isBlockHeader, string className, IReadOnlyList<string> lines, int index, bool isClassLevel, string precedingAttribute) => GetLineType(line, isBlockHeader, className, lines, index, isClassLevel, precedingAttribute);
    internal static bool _g513(string line) => IsEnumHeader(line);
    internal static bool _g514(string line) => IsPureVirtualDeclaration(line);
    internal static string _g516(string line, out int nameEnd) => GetFunctionPointerName(line, out nameEnd);
    internal static bool _g517(string line) => IsFunctionPointerDeclaration(line);
    internal static string _g518(string methodName, string className) => GetUniqueOperatorMethodName(methodName, className);
    internal static bool _g519(string line) => IsTemplateHeader(line);
    internal static bool _g521(string line, int nestingDepth) => IsOutOfClassMemberDefinition(line, nestingDepth);
    internal static bool _g522(string line) => IsControlStatement(line);
    internal static string _g526(string line) => GetNamespaceName(line);
    internal static string _g527(string line) => GetEnumName(line);
    internal static string _g531(string propertyName) => GetGetterName(propertyName);
    internal static string _g532(string propertyName) => GetSetterName(propertyName);
    internal static bool _g537(string line) => IsClassHeader(line);
    internal static bool _g538(string line) => IsStructHeader(line);
    internal static string _g539(string line, string keyword) => GetTypeName(line, keyword);
    internal static bool _g540(string line) => IsForwardDeclaration(line);
    internal static bool _g542(string line, string className, bool isDefinition, out bool isConstructor) => IsMethodHeader(line, className, isDefinition, out isConstructor);
    internal static void _g544(string line, out int totalCount, out int requiredCount) => GetParameterCounts(line, out totalCount, out requiredCount);
    internal static string _g548 => CharTypeName;
    internal static void _g552(string line, LineType lineType, out bool isClass, out bool isStruct, out string keyword, out string typeName) => GetTypeHeaderInfo(line, lineType, out isClass, out isStruct, out keyword, out typeName);
    internal static string _g558(string line, string keyword) => GetNameAfter(line, keyword);
    internal static string _g560(string line) => GetMethodName(line);
    internal static bool _g566(string line) => HasConditionalType(line);
    internal static bool _g568(string line, out string result) => TryExtractNestedParameterList(line, out result);
    internal static bool _g571(string line, out string access) => IsAccessLabel(line, out access);
    internal static string _g576(string typeName, string context, out bool wasAliased) => GetCPlusTypeName(typeName, context, out wasAliased);
    internal static bool _g582(string name) => IsStdNamespaceAssumed(name);
    internal static bool _g585(string line, int index) => IsPrecededByTypeKeyword(line, index);
    internal static bool _g586(string line) => IsModuleStatement(line);
    internal static string _g590 => CopyFromMethodName;
    internal static void _g591(string line, out string typeParameterList, out List<string> typeParameters, out string requiresClause) => ConvertTemplateSpecifier(line, out typeParameterList, out typeParameters, out requiresClause);
}
