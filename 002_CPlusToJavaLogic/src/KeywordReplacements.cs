global using _g869 = KeywordReplacements;

/// <summary>
/// The keyword table of the cleanup passes, by id (the ids follow the words' alphabetical order).
/// Each entry is the word of Keywords.
/// </summary>
internal static class KeywordReplacements
{
	public const string StaticKeyword = Keywords.StaticKeyword;
	public const string _g871 = Keywords.Auto;
	public const string _g874 = Keywords.Case;
	public const string _g875 = Keywords.Catch;
	public const string _g876 = Keywords.Class;
	public const string _g877 = Keywords.Const;
	public const string _g880 = Keywords.Do;
	public const string _g881 = Keywords.Else;
	public const string _g883 = Keywords.Enum;
	public const string _g885 = Keywords.Extern;
	public const string _g887 = Keywords.Final;
	public const string _g889 = Keywords.For;
	public const string _g893 = Keywords.If;
	public const string _g897 = Keywords.New;
	public const string _g900 = Keywords.Operator;
	public const string _g902 = Keywords.Override;
	public const string _g904 = Keywords.Private;
	public const string _g905 = Keywords.Protected;
	public const string _g906 = Keywords.Public;
	public const string _g909 = Keywords.Return;
	public const string _g910 = Keywords.Sealed;
	public const string _g912 = Keywords.Struct;
	public const string _g914 = Keywords.Switch;
	public const string _g915 = Keywords.This;
	public const string _g916 = Keywords.Throw;
	public const string _g919 = Keywords.Try;
	public const string _g923 = Keywords.Virtual;
	public const string _g924 = Keywords.Void;
	public const string _g925 = Keywords.While;
}
