/*
 * Records class renamings and rewrites text to use them. AddClassRenaming fills a static map from
 * each old class name to distinct (new class name, namespace) pairs, which lasts until
 * ClearClassRenamings empties it. UseRenamedClasses checks every old name in the text and skips
 * names that resolve to custom classes. For the rest it asks GetResults which pair applies, then
 * rewrites references as NewClassName.OldName and turns "::" qualifiers into dots.
 */
using System.Collections.Generic;

internal static partial class TypeConversion
{
	private sealed class ClassSearchResults
	{
		public string NewClassName {get;}
		public string Namespace {get;}
		public ClassSearchResults(string newClassName, string namespaceName)
		{
			NewClassName = newClassName;
			Namespace = namespaceName;
		}

		public bool Has(string newClassName, string namespaceName)
		{
			return NewClassName == newClassName && Namespace == namespaceName;
		}
	}

	/// <summary>
	/// Keys are old class names; each list gets an entry as soon as it is created, so GetResults
	/// can index any key taken from this map.
	/// </summary>
	private static readonly Dictionary<string, List<ClassSearchResults>> _classRenamings = new Dictionary<string, List<ClassSearchResults>>();

	public static void ClearClassRenamings()
	{
		_classRenamings.Clear();
	}

	public static void AddClassRenaming(string newClassName, string className, string namespaceName)
	{
		// A pair already registered for this old name is ignored, so repeated calls add no
		// duplicate.
		if (_classRenamings.ContainsKey(className))
		{
			foreach (ClassSearchResults searchResults in _classRenamings[className])
			{
				if (searchResults.Has(newClassName, namespaceName))
				{
					return;
				}
			}
		}
		else
		{
			_classRenamings.Add(className, new List<ClassSearchResults>());
		}
		_classRenamings[className].Add(new ClassSearchResults(newClassName, namespaceName));
	}

	public static void UseRenamedClasses(ref string text, string namespaceName, string className)
	{
		foreach (string oldClassName in _classRenamings.Keys)
		{
			// Only the first whole-word match decides the prefix; if the prefix plus the name, or
			// the bare name, is a custom class, the name is left unchanged.
			int index = text.IndexOfWord(oldClassName, 0, true);
			if (index != -1)
			{
				string prefix;
				if (text.IsPreceded(index, out int precedingIndex))
				{
					prefix = text.Left(precedingIndex - 1);
					if (ClassCollector.Instance.IsCustomClass(prefix + "." + oldClassName))
					{
						continue;
					}
				}
				else
				{
					prefix = "";
					if (ClassCollector.Instance.IsCustomClass(oldClassName))
					{
						continue;
					}
				}

				ClassSearchResults? searchResults = GetResults(oldClassName, ConversionContext.Instance.CurrentNamespace, namespaceName, prefix, out bool classBelongsToPrefixNamespace);
				// A pair whose new class is the class being converted is skipped, so that class's
				// own text is not qualified with itself.
				if (searchResults != null && searchResults.NewClassName != className)
				{
					text = text.ReplaceWord(oldClassName, searchResults.NewClassName + "." + oldClassName, true, true);
					// For Foo renamed into Bar, "Foo x" becomes "Bar.Foo x", but "Bar.Foo(" is
					// turned back into "Foo(".
					text = text.ReplaceWord(searchResults.NewClassName + "." + oldClassName + "(", oldClassName + "(", true, true);
					if (ConversionSettings.StaticNamespace && text.ContainsWord(0, Keywords.StaticKeyword, true, true))
					{
						text = text.ReplaceWord(searchResults.NewClassName + "." + oldClassName, oldClassName, false, true);
					}
					if (searchResults.Namespace.Length > 0)
					{
						// If the match came through the prefix's imports, "prefix::Foo" is
						// rewritten; otherwise the registered namespace is expected before "::".
						if (classBelongsToPrefixNamespace)
						{
							text = text.ReplaceWord(prefix + "::" + oldClassName, searchResults.Namespace + "." + searchResults.NewClassName + "." + oldClassName, true, true);
						}
						else
						{
							text = text.ReplaceWord(searchResults.Namespace + "::" + oldClassName, searchResults.Namespace + "." + searchResults.NewClassName + "." + oldClassName, true, true);
						}
						text = text.ReplaceWord(searchResults.Namespace + "." + searchResults.NewClassName + "." + oldClassName + "(", searchResults.Namespace + "." + oldClassName + "(", true, true);
					}
					text = text.ReplaceText(searchResults.NewClassName + "::" + oldClassName, searchResults.NewClassName + "." + oldClassName, true, true);
				}
			}
		}
	}

	private static ClassSearchResults? GetResults(string oldClassName, string currentNamespace, string namespaceName, string prefix, out bool classBelongsToPrefixNamespace)
	{
		classBelongsToPrefixNamespace = false;

		string fullName;
		// Example: namespaceName "a" and current namespace "b" give "a.b"; an empty namespaceName
		// gives just "b".
		if (namespaceName.Length > 0)
		{
			fullName = namespaceName + "." + currentNamespace;
		}
		else
		{
			fullName = currentNamespace;
		}
		// An exact namespace match wins. With a qualifier present, an entry also matches if its
		// namespace equals the qualifier or one of that qualifier's used namespaces, static
		// classes or aliases.
		foreach (ClassSearchResults searchResults in _classRenamings[oldClassName])
		{
			if (searchResults.Namespace == fullName)
			{
				return searchResults;
			}
			else if (prefix.Length > 0 && searchResults.Namespace.Length > 0)
			{
				if (searchResults.Namespace == prefix)
				{
					return searchResults;
				}
				NamespaceUsage? importedNamespaces;
				if (ClassCollector.Instance.TryGetNamespaceUsage(prefix, out importedNamespaces) && importedNamespaces.Namespaces != null)
				{
					foreach (UsingDetails namespaceDetails in importedNamespaces.Namespaces)
					{
						if (searchResults.Namespace == namespaceDetails.Namespace || searchResults.Namespace == namespaceDetails.StaticClass || searchResults.Namespace == namespaceDetails.Alias)
						{
							classBelongsToPrefixNamespace = true;
							return searchResults;
						}
					}
				}
			}
		}

		// As a fallback, the first entry with no namespace or with namespaceName is used; null
		// means no renaming applies.
		foreach (ClassSearchResults searchResults in _classRenamings[oldClassName])
		{
			if (searchResults.Namespace.Length == 0 || searchResults.Namespace == namespaceName)
			{
				return searchResults;
			}
		}

		return null;
	}
}
