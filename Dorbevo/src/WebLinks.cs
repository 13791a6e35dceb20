/// <summary>
/// The web addresses the program opens.
/// </summary>
internal static class WebLinks
{
    /// <summary>
    /// This program's product page: the "product_page_url" setting, else a placeholder address.
    /// </summary>
    public static string ProductPage => UserSettings.GetString("product_page_url", "https://example.org/dorbevo");
}
