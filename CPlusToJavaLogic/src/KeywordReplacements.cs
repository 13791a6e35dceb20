/// <summary>
/// The keyword table of the cleanup passes. Each entry is the word of Keywords.
/// </summary>
internal static class KeywordReplacements
{
	/// <summary>
	/// These are const, so every Keywords member used here must stay a compile-time constant; a
	/// static readonly value there would not compile. Each name here must equal its Keywords word,
	/// because the cleanup passes read the words through this table.
	/// </summary>
	public const string StaticKeyword = Keywords.StaticKeyword;
	public const string AutoKeyword = Keywords.Auto;
	public const string CaseKeyword = Keywords.Case;
	public const string CatchKeyword = Keywords.Catch;
	public const string ClassKeyword = Keywords.Class;
	public const string ConstKeyword = Keywords.Const;
	public const string DoKeyword = Keywords.Do;
	public const string ElseKeyword = Keywords.Else;
	public const string EnumKeyword = Keywords.Enum;
	public const string ExternKeyword = Keywords.Extern;
	public const string FinalKeyword = Keywords.Final;
	public const string ForKeyword = Keywords.For;
	public const string IfKeyword = Keywords.If;
	public const string NewKeyword = Keywords.New;
	public const string OperatorKeyword = Keywords.Operator;
	public const string OverrideKeyword = Keywords.Override;
	public const string PrivateKeyword = Keywords.Private;
	public const string ProtectedKeyword = Keywords.Protected;
	public const string PublicKeyword = Keywords.Public;
	public const string ReturnKeyword = Keywords.Return;
	public const string SealedKeyword = Keywords.Sealed;
	public const string StructKeyword = Keywords.Struct;
	public const string SwitchKeyword = Keywords.Switch;
	public const string ThisKeyword = Keywords.This;
	public const string ThrowKeyword = Keywords.Throw;
	public const string TryKeyword = Keywords.Try;
	public const string VirtualKeyword = Keywords.Virtual;
	public const string VoidKeyword = Keywords.Void;
	public const string WhileKeyword = Keywords.While;
}
