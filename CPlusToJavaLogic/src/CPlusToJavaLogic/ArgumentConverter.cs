using System.Collections.Generic;
using System.Text;

namespace CPlusToJavaLogic
{
	/// <summary>Converts the arguments of a constructor call to match the constructor's parameters.</summary>
	internal static class ArgumentConverter
	{
		/// <summary>
		/// Converts each argument for its parameter: a null pointer constant becomes "null", an
		/// address taken for a parameter that is neither a pointer nor a reference is passed as the
		/// value ("&amp;x" gives "x"), and a string literal passed to a char parameter becomes a char
		/// literal when it holds one character. No text outside the arguments is changed, so
		/// TextShifted is false.
		/// </summary>
		public static string ConvertArguments(ref string ProgramText, string Arguments, IReadOnlyList<TypeParameterInfo> Parameters, string Prefix, string TypeArguments, ConversionState State, List<string> RequiredImports, ref int InsertionIndex, StringBuilder Comments, out bool TextShifted, string Separator)
		{
			TextShifted = false;
			IReadOnlyList<string> arguments = TypeArgumentUtilities.SplitTypeArguments("<" + Arguments + ">");
			List<string> converted = new List<string>();
			for (int i = 0; i < arguments.Count; i++)
			{
				string argument = arguments[i];
				TypeParameterInfo parameter = Parameters != null && i < Parameters.Count ? Parameters[i] : null;
				if (argument == "nullptr" || argument == "NULL")
				{
					argument = "null";
				}
				else if (parameter != null && argument.StartsWith('&') && !argument.StartsWith("&&") && !parameter.IsPointer && !parameter.IsReference)
				{
					argument = argument.Substring(1).Trim();
				}
				else if (parameter != null && parameter.Category == UserDefinedTypeKind.Char && IsOneCharacterString(argument))
				{
					argument = "'" + argument.Substring(1, argument.Length - 2) + "'";
				}
				converted.Add(argument);
			}
			return string.Join(string.IsNullOrEmpty(Separator) ? ", " : Separator, converted);
		}

		private static bool IsOneCharacterString(string argument)
		{
			if (argument.Length < 3 || argument[0] != '"' || argument[argument.Length - 1] != '"')
			{
				return false;
			}
			string content = argument.Substring(1, argument.Length - 2);
			return content.Length == 1 && content != "'" || content.Length == 2 && content[0] == '\\';
		}
	}
}
