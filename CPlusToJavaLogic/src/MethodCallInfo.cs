global using CallOptions = MethodCallInfo;

/// <summary>
/// What a call must look like to match a method: its name and how many arguments it takes.
/// </summary>
internal sealed class MethodCallInfo
{
    public readonly string _methodName;
    /// <summary>The method returns a value, so the call may be used as an expression.</summary>
    public readonly bool _returnsValue;
    public readonly bool _isStatic;
    public readonly bool _isVirtual;
    /// <summary>The smallest number of arguments a matching call has.</summary>
    public readonly int _argsCountToMatch;
    /// <summary>The largest number of arguments a matching call has.</summary>
    public readonly int _maxArgsCount;
    public readonly bool _isVariadic;
    /// <summary>The call must name the method exactly (case-sensitive, same owner).</summary>
    public readonly bool _strictMatch;
    public readonly bool _isTemplate;

    public MethodCallInfo(string methodName, bool returnsValue, bool isStatic, bool isVirtual, int argsCountToMatch, int maxArgsCount, bool isVariadic, bool strictMatch, bool isTemplate)
    {
        _methodName = methodName ?? "";
        _returnsValue = returnsValue;
        _isStatic = isStatic;
        _isVirtual = isVirtual;
        _argsCountToMatch = argsCountToMatch;
        _maxArgsCount = maxArgsCount;
        _isVariadic = isVariadic;
        _strictMatch = strictMatch;
        _isTemplate = isTemplate;
    }

    /// <summary>
    /// True when a call with argumentCount arguments matches. A negative minimum accepts any
    /// count; a variadic method accepts any count from the minimum on.
    /// </summary>
    public bool AcceptsArgumentCount(int argumentCount)
    {
        if (_argsCountToMatch < 0)
            return true;
        if (argumentCount < _argsCountToMatch)
            return false;
        return _isVariadic || argumentCount <= System.Math.Max(_maxArgsCount, _argsCountToMatch);
    }
}
