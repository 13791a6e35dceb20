internal enum DialogResult
{
    OK,
    Cancel
}

/// <summary>
/// A dialog that reports how it was closed through DialogResult.
/// </summary>
internal interface IDialogResultWindow
{
    DialogResult DialogResult { get; }
}

internal enum eAction
{
    OK,
    Cancel
}

/// <summary>
/// A dialog that reports how it was closed through Action.
/// </summary>
internal interface IActionDialog
{
    eAction Action { get; }
}
