/// <summary>
/// Holds one C++ function name to look for, with a fixed argument count, plus a replacement name
/// and a call style. DetectModifyInvocation finds each code occurrence of the name, lets
/// LocateCalleeAndArguments resolve the call, and rewrites it through
/// InvocationStyle.ModifySelfInvocation. When built with exact matching and a non-empty replacement
/// name, the constructor looks up a user-defined replacement and appends another entry to
/// CPlusHelperMethods' shared list.
/// </summary>
internal sealed class CPlusReplacementFunctionInfo
{
    private readonly string _replacementFunctionName;
    private readonly string _callStyleName;
    private readonly MethodCallInfo _methodCallInfo;
    private readonly InvocationStyle _invocationStyle;

    public CPlusReplacementFunctionInfo(string cPlusFunctionName, string replacementFunctionName, bool useExactCaseSensitiveMatch,
        int argsCountIfExactCaseSensitiveMatch, string callStyleEnumNameOverride)
    {
        _replacementFunctionName = replacementFunctionName;
        _callStyleName = callStyleEnumNameOverride;
        // The same argument count is passed in both count positions.
        _methodCallInfo = new MethodCallInfo(cPlusFunctionName, true, false, false, argsCountIfExactCaseSensitiveMatch,
            argsCountIfExactCaseSensitiveMatch, false, useExactCaseSensitiveMatch, false);
        _invocationStyle = new InvocationStyle(_callStyleName, false, false, TypeCategory.ClassicUserDefinedType, false, "", "");

        if (useExactCaseSensitiveMatch && _replacementFunctionName.Length > 0)
        {
            UserDefinedMethodReplacement userDefinedMethodReplacement =
                CSharpUserDefinedMethodsReplacement.GetUserDefinedReplacement(_replacementFunctionName,
                _methodCallInfo._argsCountToMatch, _methodCallInfo._methodName);

            if (userDefinedMethodReplacement != null)
            {
                int argsCountToMatch;
                // The count comes from the replacement's match text: empty gives 0, and "a, b"
                // gives 2.
                if (userDefinedMethodReplacement._argumentsNeededToMatchText.Length == 0)
                    argsCountToMatch = 0;
                else
                    argsCountToMatch = StringEx.ParseArguments(userDefinedMethodReplacement._argumentsNeededToMatchText, ',', false).Count;

                // The new entry looks for the replacement member name plus a fixed suffix. It
                // keeps this entry's replacement name when a specific class is needed, and
                // otherwise uses the replacement's class with exact matching, which repeats this
                // lookup for that entry.
                if (userDefinedMethodReplacement._replacementMethodNeedsSpecificClass)
                {
                    CPlusHelperMethods._cPlusReplacementFunctions.Add(new CPlusReplacementFunctionInfo(
                        userDefinedMethodReplacement._replacementMember + "DorbevoNameManglePostfix",
                        _replacementFunctionName, false, argsCountToMatch, _callStyleName));
                }
                else
                {
                    CPlusHelperMethods._cPlusReplacementFunctions.Add(new CPlusReplacementFunctionInfo(
                        userDefinedMethodReplacement._replacementMember + "DorbevoNameManglePostfix",
                        userDefinedMethodReplacement._replacementClassName, true, argsCountToMatch, _callStyleName));
                }
            }
        }
    }

    public void DetectModifyInvocation(ref string outerBlockText, string currentTypeName, bool inStaticMethod)
    {
        int findFunctionNameIndex = -1;
        // Searching resumes one past each found position, on text that an earlier match may have
        // rewritten.
        while ((findFunctionNameIndex = StringEx.IndexOfCode(outerBlockText, _methodCallInfo._methodName, findFunctionNameIndex + 1, true))
            > -1)
        {
            if (AppCore.HasConversionErrors)
                return;

            string resultText;
            int resultPosition;
            int resultLength;
            string calleeVarName;
            if (ParsedCSharpMethodDecl.LocateCalleeAndArguments(outerBlockText, _methodCallInfo._methodName, findFunctionNameIndex,
                    Behavior.Global, _replacementFunctionName, 0, null, out resultText, out resultPosition,
                    out resultLength, out calleeVarName, false, currentTypeName, _methodCallInfo,
                    inStaticMethod,
                    CSharpMethodKind.UserCode, null, false, false, false, false))
            {
                int currentStatementIndex = -1;
                InvocationStyle.ModifySelfInvocation(_invocationStyle, ref outerBlockText, true, null, ref currentStatementIndex, ref resultPosition, ref resultLength, false);
            }
        }
    }
}
