/// <summary>
/// Where a FindRequest searches.
/// </summary>
internal enum FindScope
{
    CurrentFile
}
