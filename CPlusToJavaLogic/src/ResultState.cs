/// <summary>
/// The outcome recorded by a renaming check; None when nothing was renamed.
/// </summary>
internal enum ResultState
{
    None
}
