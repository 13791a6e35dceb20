/// <summary>
/// A converted type: its name, template arguments and modifiers (pointer, reference or array
/// suffix, e.g. "*" or "[]"), which ApplyTo writes into type text.
/// </summary>
internal sealed class TypeDescriptor
{
	public string Name { get; }
	public string TemplateArguments { get; }
	public string Modifiers { get; }
	public bool IsValueType { get; }

	public TypeDescriptor(string name, string templateArguments, string modifiers, bool isValueType)
	{
		Name = name ?? "";
		TemplateArguments = templateArguments ?? "";
		Modifiers = modifiers ?? "";
		IsValueType = isValueType;
	}

	public string FullText => Name + TemplateArguments + Modifiers;

	/// <summary>
	/// Replaces the type in text by this type; text that names no type (a value, such as a call
	/// argument) is left as it is. With keepConst, a leading "const " of the old text is kept;
	/// pointer and reference marks are dropped in Java, array suffixes are kept.
	/// </summary>
	public void ApplyTo(ref string text, bool keepConst)
	{
		string old = (text ?? "").Trim();
		CodeParsing.SplitType(old.Replace("const ", "").TrimEnd('*', '&', ' '), out string oldName, out _, out _);
		if (Name.Length == 0 || oldName != Name && ConversionContext.Current.GetClassType(oldName) == UserDefinedTypeKind.None)
			return;
		string prefix = keepConst && old.StartsWith("const ") ? "const " : "";
		string modifiers = Modifiers.Replace("*", "").Replace("&", "").Trim();
		text = prefix + Name + TemplateArguments + modifiers;
	}

	public override string ToString() => FullText;
}
