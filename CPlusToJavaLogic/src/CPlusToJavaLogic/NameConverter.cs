using System.Collections.Generic;

namespace CPlusToJavaLogic
{
	/// <summary>How converted member names are cased.</summary>
	internal enum NamingStyle
	{
		/// <summary>Names are kept as written.</summary>
		None,
		/// <summary>lowerCamelCase (the Java convention for methods and fields).</summary>
		CamelCase,
		/// <summary>UpperCamelCase.</summary>
		PascalCase
	}

	/// <summary>Why a converted member name could not simply be used.</summary>
	internal enum NameConflict
	{
		None,
		/// <summary>A member has the same name as a nested type of its class.</summary>
		MemberNamedSameAsNestedType,
		/// <summary>The changed name of a method equals the name of another method.</summary>
		MethodSameNameAsChangedMethodName
	}

	/// <summary>Gives the converted name of a function, method or field.</summary>
	internal static class NameConverter
	{
		/// <summary>The casing applied to method names (None keeps them).</summary>
		public static NamingStyle MethodNamingStyle { get; set; } = NamingStyle.None;

		/// <summary>The casing applied to field names (None keeps them).</summary>
		public static NamingStyle FieldNamingStyle { get; set; } = NamingStyle.None;

		public static string GetGlobalFunctionName(string Name, bool PreserveName)
		{
			return PreserveName ? Name : ApplyStyle(Name, MethodNamingStyle);
		}

		/// <summary>Operators are converted elsewhere and keep their name here.</summary>
		public static string GetMethodName(string Name, bool PreserveName, bool IsOperator)
		{
			return PreserveName || IsOperator ? Name : ApplyStyle(Name, MethodNamingStyle);
		}

		/// <summary>Enum constants keep their name.</summary>
		public static void GetEnumMethodName(string Name, out string ConvertedName)
		{
			ConvertedName = Name;
		}

		/// <summary>Constants keep their name (they are usually upper case already).</summary>
		public static string GetFieldName(string Name, bool IsConstant)
		{
			return IsConstant ? Name : ApplyStyle(Name, FieldNamingStyle);
		}

		public static string ApplyStyle(string Name, NamingStyle Style)
		{
			if (string.IsNullOrEmpty(Name) || Style == NamingStyle.None || !char.IsLetter(Name[0]))
			{
				return Name;
			}
			if (Style == NamingStyle.CamelCase)
			{
				return char.ToLowerInvariant(Name[0]) + Name.Substring(1);
			}
			return char.ToUpperInvariant(Name[0]) + Name.Substring(1);
		}
	}

	/// <summary>Checks a converted member name against the names already registered.</summary>
	internal static class NameConflicts
	{
		public static void CheckGlobalFunction(string Name, string ConvertedName, out NameConflict Conflict, out bool KeepOriginalName)
		{
			Conflict = NameConflict.None;
			KeepOriginalName = false;
			if (ConvertedName.Length == 0 || ConvertedName == Name)
			{
				return;
			}
			foreach (MethodDeclaration function in ClassMembers.Instance.GlobalFunctions)
			{
				if (function._name != Name && (function._name == ConvertedName || function._finalName == ConvertedName))
				{
					Conflict = NameConflict.MethodSameNameAsChangedMethodName;
					KeepOriginalName = true;
					return;
				}
			}
		}

		public static void CheckMethod(string Name, string ConvertedName, bool IsOperator, string ClassName, out NameConflict Conflict, out bool KeepOriginalName)
		{
			Conflict = NameConflict.None;
			KeepOriginalName = false;
			if (IsOperator)
			{
				return;
			}
			if (IsNestedTypeName(ConvertedName.Length > 0 ? ConvertedName : Name))
			{
				Conflict = NameConflict.MemberNamedSameAsNestedType;
				return;
			}
			if (ConvertedName.Length == 0 || ConvertedName == Name)
			{
				return;
			}
			foreach (MethodDeclaration method in ClassMembers.Instance.GetMethods(ConversionContext.Instance.QualifiedClassName))
			{
				if (method._name != Name && (method._name == ConvertedName || method._finalName == ConvertedName))
				{
					Conflict = NameConflict.MethodSameNameAsChangedMethodName;
					KeepOriginalName = true;
					return;
				}
			}
		}

		public static void CheckField(string Name, string ConvertedName, bool IsConstant, bool NameIsReused, bool IsEnumConstant, IReadOnlyList<TypeParameterInfo> TypeParameters, string ClassName, out NameConflict Conflict, out bool KeepOriginalName)
		{
			Conflict = NameConflict.None;
			KeepOriginalName = false;
			if (!IsEnumConstant && IsNestedTypeName(ConvertedName.Length > 0 ? ConvertedName : Name))
			{
				Conflict = NameConflict.MemberNamedSameAsNestedType;
				return;
			}
			// A converted name that another field of the class already uses would clash with
			// that field, so the original name is kept.
			if (ConvertedName.Length > 0 && ConvertedName != Name)
			{
				foreach (FieldDeclaration field in ClassMembers.Instance.GetFields(ConversionContext.Instance.QualifiedClassName))
				{
					if (field._qualifiersAndSpecifiers._name == ConvertedName)
					{
						KeepOriginalName = true;
						return;
					}
				}
			}
			if (NameIsReused)
			{
				KeepOriginalName = true;
			}
		}

		/// <summary>True when the name is also the name of one of the given type parameters.</summary>
		public static bool IsNameReused(string Name, IReadOnlyList<TypeParameterInfo> TypeParameters, bool CheckReuse)
		{
			if (!CheckReuse || TypeParameters == null)
			{
				return false;
			}
			foreach (TypeParameterInfo parameter in TypeParameters)
			{
				if (parameter != null && parameter.Name == Name)
				{
					return true;
				}
			}
			return false;
		}

		private static bool IsNestedTypeName(string Name)
		{
			string qualifiedClassName = ConversionContext.Instance.QualifiedClassName;
			return qualifiedClassName.Length > 0 && ClassMembers.Instance.UserTypeExists(qualifiedClassName + "." + Name, -1);
		}
	}

	/// <summary>Compares a type name as written with a registered qualified class name.</summary>
	internal static class TypeMatching
	{
		/// <summary>
		/// True when TypeText (possibly qualified with "." or "::", possibly with type arguments)
		/// names the class: "ns::A", "A" and "A&lt;int&gt;" all name "ns.A".
		/// </summary>
		public static bool IsSameType(string TypeText, string QualifiedClassName)
		{
			string text = (TypeText ?? "").Replace("::", ".").Trim();
			TemplateArgs.RemoveIndexingTemplate(ref text);
			if (text.Length == 0)
			{
				return false;
			}
			string qualified = (QualifiedClassName ?? "").Replace("::", ".");
			if (text == qualified || qualified.EndsWith("." + text))
			{
				return true;
			}
			UserTypeInfo resolved = ClassMembers.Instance.GetUserType(text, -1);
			return resolved != null && resolved.QualifiedName == qualified;
		}
	}
}
