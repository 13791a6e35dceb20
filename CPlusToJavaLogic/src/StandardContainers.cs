using CPlusToJavaLogic;
using System.Collections.Generic;

/// <summary>The standard library containers and the Java collection types they become.</summary>
public static class StandardContainers
{
	private static readonly string[] StdContainers = { "vector", "list", "forward_list", "deque", "map", "multimap", "unordered_map", "unordered_multimap", "set", "multiset", "unordered_set", "unordered_multiset", "stack", "queue", "priority_queue" };

	/// <summary>The Java collection type names the standard containers become.</summary>
	public static IEnumerable<string> JavaCollectionTypeNames
	{
		get
		{
			var names = new List<string>();
			foreach (string container in StdContainers)
			{
				string target = CollectionTypes.ToTargetName("std::" + container);
				if (target.Length > 0 && !names.Contains(target))
					names.Add(target);
			}
			return names;
		}
	}

	/// <summary>True when the type ("ArrayList&lt;int&gt;", "java.util.HashMap") is one of those collection types.</summary>
	public static bool IsJavaCollectionType(string typeName)
	{
		string name = typeName.Trim();
		TemplateArgs.RemoveIndexingTemplate(ref name);
		int dot = name.LastIndexOf('.');
		if (dot > -1)
			name = name.Substring(dot + 1);
		foreach (string target in JavaCollectionTypeNames)
			if (target == name)
				return true;
		return false;
	}

	/// <summary>
	/// Replaces "std::vector&lt;" and the other standard containers by their qualified Java
	/// collection type; with usingStd the unqualified "vector&lt;" forms too.
	/// </summary>
	public static void ReplaceStandardContainers(ref string line, bool usingStd)
	{
		if (line.IndexOf('<') == -1)
			return;
		foreach (string container in StdContainers)
		{
			if (line.IndexOf(container, System.StringComparison.Ordinal) == -1)
				continue;
			string target = CollectionTypes.ToTargetName("std::" + container);
			if (target.Length == 0)
				continue;
			target = "java.util." + target;
			line = ConversionHelperMethods.ReplaceInCode(line, "std::" + container + "<", target + "<", true, true);
			if (usingStd)
				line = ConversionHelperMethods.ReplaceInCode(line, container + "<", target + "<", true, true);
		}
	}
}
