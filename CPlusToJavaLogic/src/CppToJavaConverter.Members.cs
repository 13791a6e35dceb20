using System.Collections.Generic;
using System.Linq;

public static partial class CppToJavaConverter
{
	/// <summary>The property accessor pairs found by the first cleanup pass, converted at the end of it.</summary>
	private static List<PropertyAccessorConverter> PropertyAccessors = new List<PropertyAccessorConverter>();

	/// <summary>Java keywords that are not C++ keywords: as names in C++ code they are escaped with '@'.</summary>
	private static readonly List<string> JavaOnlyKeywords = Keywords.JavaKeywords.Where(keyword => !Keywords.CppKeywords.Contains(keyword)).ToList();

	/// <summary>The names seen directly before '[' (array variables and indexed objects).</summary>
	internal static HashSet<string> KnownNames => knownNames;

	/// <summary>Set by the second cleanup pass when the code says "using namespace std;".</summary>
	internal static bool UsingStdNamespace;

	/// <summary>The indentation in front of the multi-line comment being converted ("" when it does not start its line).</summary>
	private static string commentIndentation = "";

	/// <summary>
	/// Converts the name of one type: the primitive types (ConvertPrimitiveTypes), for a type
	/// without template arguments (TypeConversion.ConvertType converts those one by one), then
	/// the std string types (ConvertStdStringTypes).
	/// </summary>
	internal static void ConvertTypeName(ref string type)
	{
		if (type.IndexOf('<') == -1)
			ConvertPrimitiveTypes(ref type);
		ConvertStdStringTypes(ref type);
		type = type.Trim();
	}
}
