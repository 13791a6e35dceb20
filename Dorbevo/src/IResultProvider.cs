/// <summary>
/// Exposes a get-only ConfirmResult, so callers can read the outcome but not set it through this
/// interface.
/// </summary>
internal interface IResultProvider
{
    ConfirmResult Result
    {
        get;
    }
}
