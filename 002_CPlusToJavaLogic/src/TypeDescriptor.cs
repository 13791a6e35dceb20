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
	/// Replaces the type in text by this type. With keepConst, a leading "const " of the old text
	/// is kept; pointer and reference marks are dropped in Java, array suffixes are kept.
	/// </summary>
	public void ApplyTo(ref string text, bool keepConst)
	{
		if (Name.Length == 0)
			return;
		string old = (text ?? "").Trim();
		string prefix = keepConst && old.StartsWith("const ") ? "const " : "";
		string modifiers = Modifiers.Replace("*", "").Replace("&", "").Trim();
		text = prefix + Name + TemplateArguments + modifiers;
	}

	public override string ToString() => FullText;
}
