internal static class Indentation
{
    /// <summary>One level of indentation (the converter's indent unit, _g2254._g2269).</summary>
    public static string Unit => _g2254._g2269;
}
