/// <summary>
/// The Java class whose static methods give unsigned arithmetic on a signed primitive
/// (Integer for unsigned int, Long for unsigned long long): divideUnsigned, remainderUnsigned,
/// compareUnsigned, toUnsignedString.
/// </summary>
internal sealed class IntegralWrapper
{
	public IntegralWrapper(string className, BasicType basicType)
	{
		ClassName = className;
		BasicType = basicType;
	}

	public string ClassName { get; }
	public BasicType BasicType { get; }
}
