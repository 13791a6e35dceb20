global using CSharpMethodKind = MemberOrigin;

/// <summary>
/// Where a called member comes from: the code being converted, or a library.
/// </summary>
public enum MemberOrigin
{
    UserCode,
    Library
}
