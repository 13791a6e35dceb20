/// <summary>
/// Two-valued outcome, OK or Cancel, read through IResultProvider.Result.
/// </summary>
internal enum ConfirmResult
{
    OK,
    Cancel
}
