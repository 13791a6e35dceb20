using System.Collections.Generic;

/// <summary>
/// Locates a call for CPlusReplacementFunctionInfo: the same search as
/// MethodCallParser.TryParseCall.
/// </summary>
internal static class ParsedCSharpMethodDecl
{
	/// <summary>
	/// Finds the call of methodName at index (see MethodCallParser.TryParseCall). The namespace
	/// argument is the namespace name, or 0 (or null) when the callee is not in a namespace.
	/// </summary>
	public static bool LocateCalleeAndArguments(string text, string methodName, int index, StaticSupport staticSupport, string declaringClass, object @namespace,
		IReadOnlyList<string> typeArguments, out string callText, out int callStart, out int callLength, out string calleeName, bool isGlobal, string currentClass,
		MethodCallInfo options, bool inStaticMethod, CSharpMethodKind origin, List<string> requiredImports, bool allowMissingArguments, bool allowPropertyAccess,
		bool allowDelegateCall, bool allowUnmatchedCount)
	{
		return MethodCallParser.TryParseCall(text, methodName, index, staticSupport, declaringClass, @namespace as string ?? "", typeArguments,
			out callText, out callStart, out callLength, out calleeName, isGlobal, currentClass, options, inStaticMethod, origin, requiredImports,
			allowMissingArguments, allowPropertyAccess, allowDelegateCall, allowUnmatchedCount);
	}
}
