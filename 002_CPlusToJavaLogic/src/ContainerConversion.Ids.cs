/// <summary>
/// The numbered names other files use for ContainerConversion (class id 2516).
/// </summary>
internal static partial class ContainerConversion
{


}
