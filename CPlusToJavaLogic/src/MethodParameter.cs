/// <summary>
/// One parameter of a declared method: its type text, name and default value ("" when none).
/// </summary>
internal sealed class MethodParameter
{
	public MethodParameter(string typeName, string name, string defaultValue)
	{
		TypeName = typeName ?? "";
		Name = name ?? "";
		DefaultValue = defaultValue ?? "";
	}

	public string TypeName { get; }
	public string Name { get; }
	public string DefaultValue { get; }

	public bool IsPointer => TypeName.TrimEnd().EndsWith("*");
	public bool IsReference => TypeName.TrimEnd().EndsWith("&");
	public bool HasDefaultValue => DefaultValue.Length > 0;

	/// <summary>
	/// Parses one parameter declaration: "const std::string& name = \"x\"" gives type
	/// "const std::string&amp;", name "name" and default "\"x\"".
	/// </summary>
	public static MethodParameter Parse(string declaration)
	{
		string text = (declaration ?? "").Trim();
		string defaultValue = "";
		int equals = MethodHeaderReader.IndexOfTopLevel(text, '=', 0);
		if (equals > -1)
		{
			defaultValue = text.Substring(equals + 1).Trim();
			text = text.Substring(0, equals).TrimEnd();
		}

		// An array parameter "int a[]" keeps its brackets with the type.
		string arraySuffix = "";
		int bracket = text.IndexOf('[');
		if (bracket > -1)
		{
			arraySuffix = text.Substring(bracket).Replace(" ", "");
			text = text.Substring(0, bracket).TrimEnd();
		}

		int nameStart = text.Length;
		while (nameStart > 0 && (char.IsLetterOrDigit(text[nameStart - 1]) || text[nameStart - 1] == '_'))
			nameStart--;
		string name = text.Substring(nameStart);
		string type = text.Substring(0, nameStart).TrimEnd();
		// A lone word is a type without a parameter name ("int").
		if (type.Length == 0 || type.EndsWith("::") || type == "const" || type == "unsigned" || type == "signed" || type == "struct")
		{
			type = text;
			name = "";
		}
		return new MethodParameter(type + arraySuffix, name, defaultValue);
	}

	public override string ToString() => (TypeName + " " + Name).Trim() + (DefaultValue.Length > 0 ? " = " + DefaultValue : "");
}
