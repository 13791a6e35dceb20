/// <summary>
/// A replacement the user declared for a C++ function: calls of _cPlusFunctionName matching
/// _argumentsNeededToMatchText's argument count become calls of _replacementMember, on
/// _replacementClassName unless the member needs a specific object.
/// </summary>
internal sealed class UserDefinedMethodReplacement
{
    public readonly string _cPlusFunctionName;
    public readonly string _replacementFunctionName;
    public readonly string _argumentsNeededToMatchText;
    public readonly string _replacementClassName;
    public readonly string _replacementMember;
    public readonly bool _replacementMethodNeedsSpecificClass;

    public UserDefinedMethodReplacement(string cPlusFunctionName, string replacementFunctionName, string argumentsNeededToMatchText,
        string replacementClassName, string replacementMember, bool replacementMethodNeedsSpecificClass)
    {
        _cPlusFunctionName = cPlusFunctionName ?? "";
        _replacementFunctionName = replacementFunctionName ?? "";
        _argumentsNeededToMatchText = argumentsNeededToMatchText ?? "";
        _replacementClassName = replacementClassName ?? "";
        _replacementMember = replacementMember ?? "";
        _replacementMethodNeedsSpecificClass = replacementMethodNeedsSpecificClass;
    }

    /// <summary>The number of arguments the replacement matches (0 for an empty list).</summary>
    public int ArgumentCount => _argumentsNeededToMatchText.Trim().Length == 0 ? 0 : StringEx.ParseArguments(_argumentsNeededToMatchText, ',', false).Count;
}
