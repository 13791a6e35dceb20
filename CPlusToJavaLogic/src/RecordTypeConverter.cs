using System.Collections.Generic;

/// <summary>
/// Finds the parameters of the method a call names, and writes record type declarations in
/// Java form.
/// </summary>
internal static partial class RecordTypeConverter
{
	/// <summary>
	/// A record declaration carrying a struct or class word ("record struct P(int x)",
	/// "readonly record struct P(...)", "record class P(...)") becomes the Java form
	/// "record P(int x)"; Java records are always final value carriers. Other lines are unchanged.
	/// </summary>
	public static void ConvertRecordDeclaration(ref string line)
	{
		int recordIndex = IndexOfWord(line, "record", 0);
		while (recordIndex > -1)
		{
			int afterRecord = recordIndex + "record".Length;
			int kindStart = afterRecord;
			while (kindStart < line.Length && line[kindStart] == ' ')
				kindStart++;
			foreach (string kind in new[] { "struct", "class" })
			{
				if (IndexOfWord(line, kind, kindStart) == kindStart)
				{
					int kindEnd = kindStart + kind.Length;
					while (kindEnd < line.Length && line[kindEnd] == ' ')
						kindEnd++;
					line = line.Substring(0, afterRecord) + " " + line.Substring(kindEnd);
					break;
				}
			}

			// "readonly" has no meaning on a Java record.
			string before = line.Substring(0, recordIndex);
			if (before.TrimEnd().EndsWith("readonly") && IndexOfWord(before, "readonly", before.TrimEnd().Length - "readonly".Length) > -1)
			{
				int readonlyIndex = before.TrimEnd().Length - "readonly".Length;
				line = line.Substring(0, readonlyIndex) + line.Substring(recordIndex);
				recordIndex = readonlyIndex;
			}
			recordIndex = IndexOfWord(line, "record", recordIndex + "record".Length);
		}
	}

	private static int IndexOfWord(string text, string word, int startIndex)
	{
		int index = startIndex;
		while ((index = text.IndexOf(word, index, System.StringComparison.Ordinal)) > -1)
		{
			bool startOk = index == 0 || !StatementScan.IsIdentifierChar(text[index - 1]);
			int end = index + word.Length;
			bool endOk = end == text.Length || !StatementScan.IsIdentifierChar(text[end]);
			if (startOk && endOk)
				return index;
			index = end;
		}
		return -1;
	}

	/// <summary>
	/// The parameters of method methodName called with arguments (the argument list text, or a
	/// template argument list such as "&lt;int&gt;", or "" to match by name only). The method is
	/// looked for in the types of participants (for example the base classes of the current
	/// type), then among the global functions. Returns null when no method is found.
	/// </summary>
	public static IReadOnlyList<MethodParameter> FindCalledMethodParameters(string methodName, string arguments, IReadOnlyList<BaseTypeReference> participants)
	{
		string callArguments = arguments ?? "";
		bool matchArguments = callArguments.Length > 0 && !callArguments.TrimStart().StartsWith("<");
		if (matchArguments && !callArguments.TrimStart().StartsWith("("))
			callArguments = "(" + callArguments + ")";
		if (!matchArguments)
			callArguments = "";

		MethodDeclaration method = null;
		if (participants != null)
		{
			foreach (BaseTypeReference participant in participants)
			{
				if (participant == null || participant.FullName.Length == 0)
					continue;
				method = ClassMembers.Instance.FindCalledMethod(participant.FullName + "." + methodName + callArguments, matchArguments);
				if (method != null)
					break;
			}
		}
		if (method == null)
			method = ClassMembers.Instance.FindCalledMethod(methodName + callArguments, matchArguments);
		if (method == null)
			return null;

		List<MethodParameter> parameters = new List<MethodParameter>();
		foreach (string parameter in TypeArgumentUtilities.SplitTypeArguments("<" + method._parameters + ">"))
		{
			string text = parameter.Trim();
			if (text.Length > 0 && text != "void")
				parameters.Add(MethodParameter.Parse(text));
		}
		return parameters;
	}
}
