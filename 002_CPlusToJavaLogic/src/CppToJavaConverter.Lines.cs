using System.Collections.Generic;

public static partial class _g367
{
	/// <summary>
	/// The built-in line transforms of PreprocessLines: a line ending in '\' is joined with the
	/// next one (the joined-away line is left empty so line numbers keep their places), and the
	/// names declared by class, struct, union, enum, typedef and alias lines are noted as known
	/// names with their type entries.
	/// </summary>
	private static void ApplyLineTransforms(List<string> lines)
	{
		typeEntries ??= new List<TypeEntry>();
		for (int i = 0; i < lines.Count; i++)
		{
			string line = lines[i];
			if (pendingText.Length > 0)
			{
				line = pendingText + line.TrimStart();
				pendingText = "";
			}
			string trimmedEnd = line.TrimEnd();
			if (trimmedEnd.EndsWith('\\') && !trimmedEnd.TrimStart().StartsWith("//"))
			{
				pendingText = trimmedEnd.Substring(0, trimmedEnd.Length - 1).TrimEnd() + " ";
				lines[i] = "";
				continue;
			}
			lines[i] = line;
			NoteDeclaredName(line);
		}
	}

	/// <summary>
	/// Ends PreprocessLines: a continuation still pending at the end of the text becomes the last
	/// line, and trailing whitespace is removed from every line.
	/// </summary>
	private static void FinalizeLines(List<string> lines)
	{
		if (pendingText.Length > 0)
		{
			lines.Add(pendingText.TrimEnd());
			pendingText = "";
		}
		for (int i = 0; i < lines.Count; i++)
			lines[i] = lines[i].TrimEnd();
	}

	private static void NoteDeclaredName(string line)
	{
		string text = line.Trim();
		if (text.Length == 0 || text[0] == '#' || text.StartsWith("//"))
			return;
		string name = "";
		string aliased = "";
		TypeKind kind = TypeKind.ClassicUserDefinedType;
		if (text.StartsWith("typedef ") && text.EndsWith(";") && text.IndexOf('(') == -1)
		{
			string body = text.Substring("typedef ".Length, text.Length - "typedef ".Length - 1).Trim();
			int start = body.Length;
			while (start > 0 && (char.IsLetterOrDigit(body[start - 1]) || body[start - 1] == '_'))
				start--;
			name = body.Substring(start);
			aliased = body.Substring(0, start).Trim();
		}
		else if (text.StartsWith("using ") && text.IndexOf('=') > -1 && !text.StartsWith("using namespace "))
		{
			name = text.Substring("using ".Length, text.IndexOf('=') - "using ".Length).Trim();
			aliased = text.Substring(text.IndexOf('=') + 1).Trim().TrimEnd(';').Trim();
		}
		else
		{
			foreach (string key in new[] { "class ", "struct ", "union ", "enum class ", "enum struct ", "enum " })
			{
				if (!text.StartsWith(key))
					continue;
				string rest = text.Substring(key.Length).TrimStart();
				int end = 0;
				while (end < rest.Length && (char.IsLetterOrDigit(rest[end]) || rest[end] == '_'))
					end++;
				name = rest.Substring(0, end);
				if (key.StartsWith("enum"))
					kind = TypeKind.EnumType;
				break;
			}
		}
		// C++-only keywords ("final", "alignas", ...) after a class-key are no names.
		if (name.Length == 0 || filteredKeywords.Contains(name) || !IdentifierHelper.IsLegalIdentifier(name))
			return;
		if (knownNames.Add(name))
			typeEntries.Add(new TypeEntry(name, aliased, kind, ""));
	}
}
