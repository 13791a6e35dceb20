using System.Collections.Generic;

/// <summary>
/// Applies a type's member table (MemberConversions.GetMembers) to one variable occurrence.
/// </summary>
internal static class MemberConverter
{
	/// <summary>
	/// When the member call after end is in members, rewrites it and returns true with the
	/// matching descriptor.
	/// </summary>
	public static bool TryConvertMember(ref string line, IReadOnlyList<MemberDescriptor> members, string variableName, ref int start, ref int end, out MemberDescriptor convertedMember)
	{
		convertedMember = null;
		if (members == null || !StatementScan.TryGetMember(line, end, out string memberName, out int memberStart, out int memberEnd, out int openParen, out _, out List<string> arguments) || openParen == -1)
			return false;

		foreach (MemberDescriptor member in members)
		{
			if (!member.Matches(memberName, arguments.Count))
				continue;

			string replacement;
			if (member.JavaName.Length == 0)
				replacement = "";
			else
			{
				var convertedArguments = new List<string>();
				foreach (string argument in arguments)
					convertedArguments.Add(member.ArgumentPrefix.Length == 0 ? argument : member.ArgumentPrefix + "(" + argument + ")");
				replacement = "." + member.JavaName + "(" + string.Join(", ", convertedArguments) + ")";
			}
			line = StatementScan.Replace(line, memberStart, memberEnd - memberStart, replacement);
			convertedMember = member;
			return true;
		}
		return false;
	}
}
