using System.Collections.Generic;

/// <summary>Rewrites of whole C++ declarations that span several lines.</summary>
internal static class CPlusPlusProcessor
{
	/// <summary>
	/// Turns "typedef struct [Tag] { ... } Name, *PName;" into a plain type definition followed
	/// by typedefs: the "typedef" goes, an unnamed type takes the first declarator as its name,
	/// the closing line becomes "};", and every other declarator becomes "typedef Type decl;"
	/// right after it (declarators on the line after a lone "}" count too). declarationString is the class-key ("class", "struct", "union", "enum").
	/// </summary>
	internal static void FormatClassStructOrEnum(ref string line, List<string> lines, int index, string declarationString)
	{
		string indent = StringUtility.GetPrecedingWhiteSpace(line);
		string text = line.Trim();
		if (!text.StartsWith("typedef "))
			return;
		text = text.Substring("typedef ".Length).TrimStart();
		if (!BlockHelper.IsFollowedByOpeningBrace(line, lines, index, out int openBraceIndex))
			return;
		int closeBraceIndex = BlockHelper.FindClosingBrace(lines, openBraceIndex);
		if (closeBraceIndex == -1)
			return;

		// The type's own name: the identifier after the class-key, if any.
		int keyPos = StringUtility.IndexOfWord(text, declarationString, 0, true);
		string afterKey = keyPos > -1 ? text.Substring(keyPos + declarationString.Length).TrimStart() : "";
		if (afterKey.StartsWith("class ") || afterKey.StartsWith("struct "))
			afterKey = afterKey.Substring(afterKey.IndexOf(' ') + 1).TrimStart();
		int nameEnd = 0;
		while (nameEnd < afterKey.Length && (char.IsLetterOrDigit(afterKey[nameEnd]) || afterKey[nameEnd] == '_'))
			nameEnd++;
		string typeName = afterKey.Substring(0, nameEnd);

		string closing = lines[closeBraceIndex];
		string closingIndent = StringUtility.GetPrecedingWhiteSpace(closing);
		string closingText = closing.Trim();
		int bracePos = closingText.IndexOf('}');
		string declarators = closingText.Substring(bracePos + 1).Trim().TrimEnd(';').Trim();
		// The first cleanup pass leaves the declarators on the line after a lone "}".
		if (declarators.Length == 0 && closingText == "}" && closeBraceIndex + 1 < lines.Count && lines[closeBraceIndex + 1].TrimEnd().EndsWith(';'))
		{
			string next = lines[closeBraceIndex + 1].Trim().TrimEnd(';').Trim();
			if (IdentifierHelper.IsIdentifier(StringUtility.GetParts(next, ',', false)[0].Trim().TrimStart('*').Trim()))
			{
				declarators = next;
				lines[closeBraceIndex + 1] = "ignore";
			}
		}
		List<string> names = declarators.Length > 0 ? StringUtility.GetParts(declarators, ',', false) : new List<string>();

		if (typeName.Length == 0)
		{
			// An unnamed type is named after its first plain declarator.
			foreach (string name in names)
			{
				string candidate = name.Trim();
				if (IdentifierHelper.IsIdentifier(candidate))
				{
					typeName = candidate;
					break;
				}
			}
			if (typeName.Length == 0)
				return;
			int insertAt = keyPos + declarationString.Length;
			text = text.Substring(0, insertAt) + " " + typeName + (text.Length > insertAt ? " " + text.Substring(insertAt).TrimStart() : "");
		}
		line = indent + text.TrimEnd();

		lines[closeBraceIndex] = closingIndent + closingText.Substring(0, bracePos + 1) + ";";
		int inserted = 0;
		foreach (string name in names)
		{
			string declarator = name.Trim();
			if (declarator.Length == 0 || declarator == typeName)
				continue;
			inserted++;
			lines.Insert(closeBraceIndex + inserted, closingIndent + "typedef " + typeName + " " + declarator + ";");
		}
	}
}
