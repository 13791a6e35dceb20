/// <summary>Reads type names out of C++ source text.</summary>
internal static class TypeParser
{
	/// <summary>
	/// The qualified name starting at index: identifiers joined by "::", without template
	/// arguments or declarator signs. "System::String^ s" read at 0 gives "System::String".
	/// </summary>
	internal static string ReadTypeName(string line, int index)
	{
		int end = index;
		while (end < line.Length)
		{
			if (char.IsLetterOrDigit(line[end]) || line[end] == '_')
				end++;
			else if (end + 2 < line.Length && line[end] == ':' && line[end + 1] == ':' && (char.IsLetter(line[end + 2]) || line[end + 2] == '_'))
				end += 2;
			else
				break;
		}
		return line.Substring(index, end - index);
	}
}
