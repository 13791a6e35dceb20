/// <summary>
/// The passes of SourceInfoPass.AcquireSourceInfo. Each value selects what a run registers:
/// Translational registers types, delegates, enums, base links, static members and operators;
/// Members registers methods, fields, enum constants and globals (it alone reads registerGlobals);
/// BaseClassMembers copies inherited members into derived types (so it runs after Members).
/// Namespaces registers nothing of its own: it only does the work every pass does (using
/// directives, namespaces, scopes).
/// </summary>
public enum SourceInfoPassKind
{
    Translational,
    Members,
    BaseClassMembers,
    Namespaces
}
