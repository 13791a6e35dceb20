internal static class Spacing
{
    /// <summary>Indent put after a comment marker before echoed code: one indent unit.</summary>
    public static string Indent => Indentation.Unit;
}
