/// <summary>
/// Where a call is resolved: on an instance (a member call) or as a global (free) function.
/// </summary>
public enum Behavior
{
    Instance,
    Global
}
