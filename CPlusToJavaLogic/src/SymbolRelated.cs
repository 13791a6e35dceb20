/*
 * Helpers for the text of generic and template type names and for identifiers in source lines.
 * TemplateArgs pulls the argument list out of "<...>" sections, picks arguments by position,
 * infers method type arguments from call arguments, and substitutes type parameters using the
 * indexes held in a TypeArgumentInfo. Indexes that refer to a target type are resolved through
 * TypeArgumentLookup. TypeArgumentInfo carries four optional positions, each -1 when absent.
 * Identifiers classifies characters and reads plain or qualified identifiers forward or backward
 * from a position, treating ".", "::" and "->" as member separators.
 */
#pragma warning disable 0219 // warning CS0219: The variable is assigned but its value is never used
#pragma warning disable 0162 // warning CS0162: Unreachable code detected

using System.Collections.Generic;
using System.Linq;
using System;


using System.Diagnostics;

        internal static partial class TemplateArgs
        {
        /// <summary>
        /// Returns "" for null or empty input; otherwise joins the arguments with ", " inside angle
        /// brackets, so ["K", "V"] gives "&lt;K, V&gt;".
        /// </summary>
        public static string JoinTypeArgs(List<string> TypeArgs)
        {
          if (TypeArgs == null || TypeArgs.Count == 0)
            return "";

          string result = "<";

          for (int i = 0; i < TypeArgs.Count; i++)
          {
            if (i > 0)
              result += ", ";
            result += TypeArgs[i];
          }
          result += ">";

          return result;
        }

        /// <summary>
        /// Works only when the character before EndIndex is ')'. The text between the first '(' at
        /// or after StartIndex and that ')' is taken as the argument list; an empty list or a
        /// missing '(' yields "".
        /// </summary>
        public static string InferMethodTypeArgs(string Source, int StartIndex, int EndIndex, IReadOnlyList<TemplateParameter> Parameters)
        {
          if (Source[EndIndex - 1] == ')')
          {
            int openParen = Source.IndexOf('(', StartIndex);
            if (openParen > -1)
            {
              string between = Brackets.GetTextBetween(Source, openParen, EndIndex - 1);
              if (between.Length > 0)
              {
                return InferMethodTypeArgs(between, Parameters);
              }
            }
          }
          return "";
        }

        /// <summary>
        /// Each parameter at position i that has a type index is matched against argument i.
        /// TypeIndex records the argument's full type name, while TypeArgIndex records the type
        /// inside the argument's own template arguments. The result lists indexes 0 through the
        /// highest seen. For example, parameter 0 with TypeIndex 0 and argument "Foo", plus
        /// parameter 1 with TypeArgIndex 1 whose argument parses with template arguments
        /// "&lt;Bar&gt;", gives "&lt;Foo, Bar&gt;".
        /// </summary>
        public static string InferMethodTypeArgs(string Arguments, IReadOnlyList<TemplateParameter> Parameters)
        {
          bool methodTemplated = false;
          // Parameters without any type index cannot contribute, so no inference is attempted.
          foreach (TemplateParameter parameter in Parameters)
          {
            if (parameter.ArgumentInfo.HasTypeIndex)
            {
              methodTemplated = true;
              break;
            }
          }
          if (!methodTemplated)
            return "";

          Dictionary<int, string> typeIndexes = new Dictionary<int, string>();

          List<string> passedArgs;
          // A single argument skips the top-level split.
          if (Arguments.IndexOf(',') == -1)
          {
            passedArgs = new List<string>(1) {Arguments};
          }
          else
          {
            passedArgs = Arguments.SplitTopLevel(',', false);
          }

          int highestIndex = -1;
          for (int i = 0; i < Parameters.Count; i++)
          {
            if (Parameters[i].ArgumentInfo.TypeIndex > -1 || Parameters[i].ArgumentInfo.TypeArgIndex > -1)
            {
              string name, templateArgs, arrayness;

              // Missing arguments, and arguments that do not parse as a type, are skipped, which
              // leaves their index unfilled.
              if (i < passedArgs.Count && Common.TryParseTypeParts(passedArgs[i].Trim(), out name, out templateArgs, out arrayness, false, false))
              {
                string type;
                if (templateArgs.Length > 0)
                {
                  // With one template argument this is that argument, with two it is the second;
                  // other counts give "".
                  type = GetTemplateArgsSection(templateArgs);
                }
                else
                {
                  type = "";
                }

                // TypeIndex wins over TypeArgIndex when both are set, and the first argument to
                // claim an index keeps it.
                if (Parameters[i].ArgumentInfo.TypeIndex > -1)
                {
                  if (Parameters[i].ArgumentInfo.TypeIndex > highestIndex)
                    highestIndex = Parameters[i].ArgumentInfo.TypeIndex;
                  if (!typeIndexes.ContainsKey(Parameters[i].ArgumentInfo.TypeIndex))
                  {
                    string typeArgText = "";
                    if (templateArgs.Length > 0)
                    {
                      typeArgText = name + templateArgs;
                    }
                    else
                    {
                      typeArgText = name;
                    }
                    typeIndexes.Add(Parameters[i].ArgumentInfo.TypeIndex, typeArgText);
                  }
                }
                else if (Parameters[i].ArgumentInfo.TypeArgIndex > -1)
                {
                  if (Parameters[i].ArgumentInfo.TypeArgIndex > highestIndex)
                    highestIndex = Parameters[i].ArgumentInfo.TypeArgIndex;
                  typeIndexes.TryAdd(Parameters[i].ArgumentInfo.TypeArgIndex, type);
                }
              }
            }
          }

          if (highestIndex > -1)
          {
            bool complete = true;
            string typeResult = "<";

            // Indexes must be filled without gaps; a missing or blank entry abandons the whole
            // result instead of emitting a partial list.
            for (int i = 0; i <= highestIndex; i++)
            {
              if (!typeIndexes.ContainsKey(i) || string.IsNullOrWhiteSpace(typeIndexes[i]))
              {
                complete = false;
                break;
              }
              else
              {
                if (i > 0)
                  typeResult += ", ";
                typeResult += typeIndexes[i];
              }
            }

            if (complete)
            {
              typeResult += ">";
              return typeResult;
            }
          }
          return "";
        }

        /// <summary>
        /// On success, the new type is split back into Name, TemplateArgs and Arrayness through the
        /// ref parameters and true is returned; on false they are left unchanged. Source-side
        /// indexes take priority and read from TypeName's template arguments. Otherwise,
        /// target-side indexes read from TypeArgumentLookup for TargetTypeName.
        /// </summary>
        public static bool TryReplaceTypeParameter(string TypeName, TypeArgumentInfo ArgumentInfo, string TargetTypeName, ref string Name, ref string TemplateArgs, ref string Arrayness, bool ConvertTypeArgument = false)
        {
          if (ArgumentInfo == null)
            return false;

          string replace = "";
          if (ArgumentInfo.HasTypeIndex)
          {
            // Source-side indexes with an empty TypeName leave nothing to read, so the call fails.
            if (TypeName.Length > 0)
            {
              if (ArgumentInfo.TypeIndex > -1)
              {
                // TypeIndex replaces the whole type: with TypeName "<int, String>", TypeIndex 1
                // and Arrayness "[]", replace becomes "String[]".
                replace = GetTemplateArgAtIndex(TypeName, ArgumentInfo.TypeIndex);
              }
              else if (ArgumentInfo.TypeArgIndex > -1)
              {
                // TypeArgIndex keeps Name and swaps its type argument. A trailing bracket suffix
                // in the current argument section, such as "[]", is carried inside the new angle
                // brackets.
                string typeArg = GetTemplateArgAtIndex(TypeName, ArgumentInfo.TypeArgIndex);
                if (typeArg.Length > 0)
                {
                  string templateArgsSection = GetTemplateArgsSection(TemplateArgs);
                  if (TemplateArgs.Length > 0 && templateArgsSection.EndsWith(']'))
                  {
                    int startBracket = Brackets.FindOpening(templateArgsSection, templateArgsSection.Length - 1);
                    string arraySuffix = templateArgsSection.Substring(startBracket);
                    replace = Name + "<" + typeArg + arraySuffix + ">";
                  }
                  else
                  {
                    replace = Name + "<" + typeArg + ">";
                  }
                }
              }

              if (replace.Length > 0)
                replace = replace + Arrayness;
            }
            else
            {
              return false;
            }
          }
          else if (TargetTypeName.Length > 0 && ArgumentInfo.HasTargetTypeIndex)
          {
            if (ArgumentInfo.TargetTypeIndex > -1)
            {
              // The converted form is used only when both AppCore.UseConvertedTypeArguments and
              // ConvertTypeArgument are true.
              if (AppCore.UseConvertedTypeArguments & ConvertTypeArgument)
                replace = TypeArgumentLookup.Instance.GetConvertedTypeArgument(TargetTypeName, ArgumentInfo.TargetTypeIndex);
              else
                replace = TypeArgumentLookup.Instance.GetTypeArgument(TargetTypeName, ArgumentInfo.TargetTypeIndex);

              if (replace.Length > 0)
                replace = replace + Arrayness;
            }
            else if (ArgumentInfo.TargetTypeArgIndex > -1)
            {
              string typeArg;
              if (AppCore.UseConvertedTypeArguments & ConvertTypeArgument)
                typeArg = TypeArgumentLookup.Instance.GetConvertedTypeArgument(TargetTypeName, ArgumentInfo.TargetTypeArgIndex);
              else
                typeArg = TypeArgumentLookup.Instance.GetTypeArgument(TargetTypeName, ArgumentInfo.TargetTypeArgIndex);

              if (typeArg.Length > 0)
              {
                if (TemplateArgs.Length > 0)
                {
                  string templateArgsSection = GetTemplateArgsSection(TemplateArgs);
                  if (templateArgsSection.EndsWith(']'))
                  {
                    int startBracket = Brackets.FindOpening(templateArgsSection, templateArgsSection.Length - 1);
                    string arraySuffix = templateArgsSection.Substring(startBracket);
                    replace = Name + "<" + typeArg + arraySuffix + ">";
                  }
                  else
                  {
                    replace = Name + "<" + typeArg + ">";
                  }
                }
                else
                {
                  replace = Name + "<" + typeArg + ">";
                }

                if (replace.Length > 0)
                  replace = replace + Arrayness;
              }
              else
              {
                return false;
              }
            }
            else
            {
              return false;
            }
          }
          else
          {
            return false;
          }

          // An empty replacement, such as from an index past the available arguments, fails the
          // call.
          if (replace.Length > 0)
          {
            ExpressionParser.SplitType(replace, out Name, out TemplateArgs, out Arrayness);
            return true;
          }
          else
            return false;
        }

        /// <summary>
        /// Returns the "&lt;...&gt;" section written just before a final parenthesized group, so
        /// "Foo&lt;int&gt;(x)" gives "&lt;int&gt;". Text that does not end in ')' with a '&gt;'
        /// right before the matching '(' gives "".
        /// </summary>
        public static string GetLastTemplateArgSection(string TypeName)
        {
          if (TypeName.EndsWith(')'))
          {
            int openParen = Brackets.FindOpening(TypeName, TypeName.Length - 1);
            if (openParen > 0 && TypeName.GetCharAt(openParen - 1) == '>')
            {
              // LastIndexOf from openParen - 1 lands on that same '>', whose matching '<' bounds
              // the section.
              int rightAngleBracketIndex = TypeName.LastIndexOf('>', openParen - 1);
              int leftTemplateIndex = Brackets.FindOpeningAngleBracket(TypeName, rightAngleBracketIndex);
              if (leftTemplateIndex > -1)
              {
                return TypeName.Substring(leftTemplateIndex, rightAngleBracketIndex - leftTemplateIndex + 1);
              }
            }
          }
          return "";
        }

        /// <summary>
        /// Expects a type name that begins with '&lt;' and ends with '&gt;', and returns the
        /// argument at Index with trailing '*' and spaces removed, so "&lt;int*, String&gt;" at 0
        /// gives "int". Empty input, a negative or too large index, or other text give "".
        /// </summary>
        public static string GetTemplateArgAtIndex(string TypeName, int Index)
        {
          if (TypeName.Length == 0)
            return "";
          if (Index < 0)
            return "";

          string templateArgs = GetNonConvertedTemplateArgsSection(TypeName);

          if (templateArgs.Length == 0)
            return "";

          List<string> args;

          if (templateArgs.IndexOf(',') == -1)
          {
            args = new List<string>(1) {templateArgs};
          }
          else
          {
            args = templateArgs.SplitTopLevel(',', false);
          }

          if (Index < args.Count)
          {
            return args[Index].Trim().TrimEnd('*', ' ');
          }
          return "";
        }

        /// <summary>
        /// Scans TypeNameSections in order and reports the first match. Without a parameter type, a
        /// section equal to ParameterName sets NameIndex; with one, a section equal to any of its
        /// template arguments sets TypeArgIndex. Both outputs stay -1 when false is returned.
        /// </summary>
        public static bool MatchTemplateArg(IReadOnlyList<string> TypeNameSections, string ParameterName, string ParameterTypeName, out int NameIndex, out int TypeArgIndex)
        {
          NameIndex = -1;
          TypeArgIndex = -1;

          if (TypeNameSections != null)
          {
            for (int j = 0; j < TypeNameSections.Count; j++)
            {
              if (ParameterTypeName.Length == 0 && ParameterName == TypeNameSections[j])
              {
                NameIndex = j;
                return true;
              }
              else
              {
                if (ParameterTypeName.Length > 0)
                {
                  var typeArgs = GetTemplateArgs(ParameterTypeName);
                  foreach (string typeArg in typeArgs)
                  {
                    if (typeArg == TypeNameSections[j])
                    {
                      TypeArgIndex = j;
                      return true;
                    }
                  }
                }
              }
            }
          }

          return false;
        }

        /// <summary>
        /// Returns the trimmed arguments of a "&lt;...&gt;" type name. When there is no such
        /// section, the list still holds one entry, an empty string.
        /// </summary>
        public static IReadOnlyList<string> GetTemplateArgs(string TypeName)
        {
          List<string> args = new List<string>();

          string argsSection = GetNonConvertedTemplateArgsSection(TypeName);

            List<string> targs;
            if (argsSection.IndexOf(',') == -1)
            {
              targs = new List<string>(1) {argsSection};
            }
            else
            {
              targs = argsSection.SplitTopLevel(',', false);
            }

            foreach (string targ in targs)
            {
              string name = targ.Trim();
              args.Add(name);
            }

          return args;
        }

        /// <summary>
        /// Counts the arguments of a name starting with '&lt;' by dropping its first and last
        /// characters, so "&lt;K, V&gt;" gives 2; null, empty or other text gives 0.
        /// </summary>
        public static int GetTemplateArgCount(string TypeName)
        {
          if (TypeName != null && TypeName.Length > 0 && TypeName.StartsWith('<'))
          {
            string parts = TypeName.Substring(1, TypeName.Trim().Length - 2).Trim();

            if (parts.IndexOf(',') == -1)
            {
              return 1;
            }
            else
            {
              return parts.SplitTopLevel(',', false).Count;
            }
          }

          return 0;
        }

          /// <summary>
          /// Cuts everything from the first '&lt;' on and trims trailing spaces, so "Foo &lt;T&gt;"
          /// becomes "Foo".
          /// </summary>
          public static void RemoveIndexingTemplate(ref string TypeName)
          {
            int openAngle = TypeName.IndexOf('<');
            if (openAngle > -1)
            {
              TypeName = TypeName.Substring(0, openAngle).TrimEnd();
            }
          }

        /// <summary>
        /// Strips each balanced "&lt;...&gt;" group found by IndexOfCode, so "foo&lt;int&gt;(x)"
        /// becomes "foo (x)" before spaces are normalized. Returns at once when AppCore reports
        /// disposing or at a "&lt;=&gt;" operator; a '&lt;' with no closing bracket is passed over.
        /// </summary>
        public static void RemoveMethodTemplateArgs(ref string Source)
        {
          int startIndex = -1;
          while (startIndex < Source.Length - 1 && (startIndex = StringExtensions.IndexOfCode(Source, '<', startIndex + 1)) > -1)
          {
              if(AppCore.Disposing)
                return;

            int EndAngleBracket = Brackets.FindClosingAngleBracket(Source, startIndex);
            if (EndAngleBracket > -1)
            {
              if (Source.RegionEquals(startIndex, "<=>", false, true))
                return;

              // A space is inserted after the group unless a space, '.' or "::" already follows,
              // so the tokens on either side stay apart once the group is removed.
              bool followedByDot = false;
              if (EndAngleBracket + 1 < Source.Length)
              {
                followedByDot = Source[EndAngleBracket + 1] == '.' || Source.RegionEquals(EndAngleBracket + 1, "::", false, true);
                if (Source[EndAngleBracket + 1] != ' ' && !followedByDot)
                {
                  Source = Source.Insert(EndAngleBracket + 1, " ");
                }
              }

              // The next search starts one character past where the removed group began.
              Source = Source.Remove(startIndex, EndAngleBracket + 1 - startIndex);

              StringExtensions.NormalizeSpaces(ref Source);
            }
          }
        }

        /// <summary>
        /// Picks the element type from a "&lt;...&gt;" section. A single argument is returned; with
        /// two arguments the second is returned, as with a key and value, so "&lt;String, Foo*&gt;"
        /// gives "Foo". Other counts, or text not starting with '&lt;' and ending with '&gt;', give
        /// "".
        /// </summary>
        public static string GetTemplateArgsSection(string TypeName)
        {
          if (TypeName.Length > 0 && TypeName[0] == '<')
          {
            if (!TypeName.EndsWith('>'))
              return "";

            string argsSection = Brackets.GetTextBetween(TypeName, 0, TypeName.Length - 1);

            if (argsSection.Length > 0)
            {
              List<string> targs;
              if (argsSection.IndexOf(',') == -1)
              {
                targs = new List<string>(1) {argsSection};
              }
              else
              {
                targs = argsSection.SplitTopLevel(',', false);
              }

              if (targs.Count == 1) // just one
              {
                return argsSection.TrimEnd('*', ' ');
              }
              else if (targs.Count == 2) // just one (plus key)
              {
                return targs[1].Trim().TrimEnd('*', ' ');
              }
            }
          }

          return "";
        }

        /// <summary>
        /// Returns the raw text between the outer '&lt;' and '&gt;', without splitting or trimming.
        /// </summary>
        public static string GetNonConvertedTemplateArgsSection(string TypeName)
        {
          if (TypeName.Length > 0 && TypeName[0] == '<')
          {
            if (!TypeName.EndsWith('>'))
              return "";

            return Brackets.GetTextBetween(TypeName, 0, TypeName.Length - 1);
          }

          return "";
        }

  /// <summary>
  /// Returns the trimmed arguments of a "&lt;...&gt;" list or a "(Of ...)" list, dropping the "Of "
  /// keyword from the first one, so "(Of K, V)" gives ["K", "V"]. Empty text or any other opening
  /// gives null rather than an empty list.
  /// </summary>
  public static IReadOnlyList<string> GetTypeArgs(string TypeName)
  {
    if (TypeName.Length == 0)
      return null;

      bool angleBracket = TypeName[0] == '<';
      bool of = !angleBracket && StringSearch.StartsWithText(TypeName, "(Of ");

      if(!angleBracket && !of)
        return null;

      List<string> result = new List<string>();

      List<string> argList = Brackets.GetTextBetween(TypeName, 0).SplitTopLevel(',', false);
      for (int i = 0; i < argList.Count; i++) // there could be spaces
      {
        string arg;
        if (of && i == 0)
        {
          if(argList[i].RegionEquals(0, "Of ", true, true))
            arg = argList[i].Trim().Substring("Of ".Length);
          else
            arg = argList[i].Trim();
        }
        else
          arg = argList[i].Trim();

        result.Add(arg);
      }

      return result;
  }
}


/// <summary>
/// Positions of a type parameter, each -1 when absent. TypeIndex and TypeArgIndex point into the
/// template arguments of the type being converted, while TargetTypeIndex and TargetTypeArgIndex are
/// passed to TypeArgumentLookup with a target type name. In each pair, the first stands for a whole
/// type and the second for a type argument inside another type's arguments.
/// </summary>
internal sealed class TypeArgumentInfo
        {
          public int TypeIndex { get; private set; } = -1;
          public int TypeArgIndex { get; private set; } = -1;
          public int TargetTypeIndex { get; private set; } = -1;
          public int TargetTypeArgIndex { get; private set; } = -1;

          public TypeArgumentInfo()
          {
          }

        /// <summary>
        /// Default parameter indexes are tried first and fill the target pair. Only when they are
        /// not found are template parameter indexes tried, which fill the source pair.
        /// </summary>
        public TypeArgumentInfo(string TypeName, string TargetType)
        {
          int DefaultParameterTypeIndex, TemplateParameterTypeIndex;
          if (ClassConversion.Instance.TryGetDefaultParameterIndexes(TypeName, TargetType, out DefaultParameterTypeIndex, out TemplateParameterTypeIndex))
          {
            this.TargetTypeIndex = DefaultParameterTypeIndex;
            this.TargetTypeArgIndex = TemplateParameterTypeIndex;
          }
          else if (ClassConversion.Instance.TryGetTemplateParameterIndexes(TypeName, TargetType, out int typeIndex, out int typeArgIndex))
          {
            this.TypeIndex = typeIndex;
            this.TypeArgIndex = typeArgIndex;
          }
        }

          public TypeArgumentInfo(int TargetTypeIndex, int TargetTypeArgIndex)
          {
            this.TargetTypeIndex = TargetTypeIndex;
            this.TargetTypeArgIndex = TargetTypeArgIndex;
          }

          public TypeArgumentInfo(int TypeIndex, int TypeArgIndex, int TargetTypeIndex, int TargetTypeArgIndex)
          {
            this.TypeIndex = TypeIndex;
            this.TypeArgIndex = TypeArgIndex;
            this.TargetTypeIndex = TargetTypeIndex;
            this.TargetTypeArgIndex = TargetTypeArgIndex;
          }

        /// <summary>
        /// Memberwise copy; the only state is four ints, so the copy shares nothing with the
        /// original.
        /// </summary>
        public TypeArgumentInfo Clone { get { return (TypeArgumentInfo)MemberwiseClone(); } }

          /// <summary>
          /// Clears only TargetTypeIndex; TargetTypeArgIndex keeps its value, so HasTargetTypeIndex
          /// can still be true.
          /// </summary>
          public void ClearTargetTypeIndex()
          {
            this.TargetTypeIndex = -1;
          }

          public bool HasTypeIndex { get { return this.TypeIndex > -1 || this.TypeArgIndex > -1; } }
          public bool HasTargetTypeIndex { get { return this.TargetTypeIndex > -1 || this.TargetTypeArgIndex > -1; } }
        }

public static partial class Identifiers
{
  /// <summary>
  /// Start characters are letters in IsLetterChar's sense, '_' and '@'; digits are excluded.
  /// </summary>
  [DebuggerStepThrough]
  internal static bool IsIdentifierStartChar(char Character)
  {
    if (IsLetterChar(Character))
      return true;
    if (Character == '_')
      return true;
    if (Character == '@')
      return true;
    return false;
  }

  /// <summary>
  /// Unlike IsIdentifierStartChar, '@' is not accepted here.
  /// </summary>
  [DebuggerStepThrough]
  internal static bool IsIdentifierChar(char Character)
  {
    return IsLetterChar(Character) || char.IsDigit(Character) || Character == '_';
  }

  /// <summary>
  /// '$' and every character above 127 count as letters, besides whatever char.IsLetter accepts;
  /// '\0' never does.
  /// </summary>
  [DebuggerStepThrough]
  internal static bool IsLetterChar(char Character)
  {
    if (Character == '\0')
      return false;
    if (Character == '$')
      return true;
    if (Character > 127)
      return true;
    return char.IsLetter(Character);
  }

  /// <summary>
  /// Accepts qualified names because "::" and "-&gt;" become '.' first, so "a::b" passes. The last
  /// '@' must be at the start or right after a separator. Any character from the set below,
  /// including an inner space, rejects the text.
  /// </summary>
  [DebuggerStepThrough]
  public static bool IsIdentifier(string Text)
  {
    if (Text.Length == 0)
      return false;

    if (char.IsDigit(Text[0]))
      return false;

    Text = Text.Replace("::", ".").Replace("->", ".");

    int lastAtIndex = Text.LastIndexOf('@');
    if (lastAtIndex > 0 && Text[lastAtIndex - 1] != '.')
      return false;

    if (Text.AsSpan().Trim().IndexOfAny(SearchValuesForCharacterCheckInIdentifierName) > -1)
      return false;

    return true;
  }

    /// <summary>
    /// Characters that may not appear in an identifier once leading and trailing whitespace is
    /// trimmed.
    /// </summary>
    private static readonly System.Buffers.SearchValues<char> SearchValuesForCharacterCheckInIdentifierName = System.Buffers.SearchValues.Create(" {}[]()=,/<>+*-;:\"^~#%&|'\\?!`");

  /// <summary>
  /// Reads backwards from EndIndex (by default the last character), skipping trailing whitespace,
  /// over letters, digits and '_'. An '@' ends the scan and is included. "x = foo  " gives "foo";
  /// whitespace-only or empty input gives "".
  /// </summary>
  [DebuggerStepThrough]
  public static string GetIdentifierAtEnd(string Source, int EndIndex = -1)
        {
          if (EndIndex == -1)
            EndIndex = Source.Length - 1;

          int nameEnd = -1;
          for (int i = EndIndex; i > -1; i--)
          {
            if (Source[i] != ' ' && Source[i] != '\t' && Source[i] != '\r' && Source[i] != '\n')
            {
              nameEnd = i;
              break;
            }
          }

          if (nameEnd == -1)
            return "";

          for (int j = nameEnd; j > -1; j--)
          {
            if (Source[j] == '@')
            {
              return Source.Substring(j, 1 + nameEnd - j);
            }
            else if (!IsLetterChar(Source[j]) && !char.IsDigit(Source, j) && Source[j] != '_')
            {
              if (nameEnd > j)
                return Source.Substring(j + 1, nameEnd - j);
              return "";
            }
          }

          if (nameEnd == Source.Length - 1)
            return Source; // matches the whole string
          return Source.Substring(0, nameEnd + 1); // the string starts with the name
        }

  /// <summary>
  /// Like GetIdentifierAtEnd, but also crosses '.', "::" and "-&gt;", so "x = a-&gt;b::c" gives
  /// "a-&gt;b::c". An '@' is taken as the start unless a separator sits right before it.
  /// </summary>
  [DebuggerStepThrough]
  public static string GetQualifiedIdentifierAtEnd(string Source, int EndIndex = -1)
  {
    if (EndIndex == -1)
      EndIndex = Source.Length - 1;

    int nameEnd = -1;
    for (int i = EndIndex; i > -1; i--)
    {
      if (Source[i] != ' ' && Source[i] != '\t' && Source[i] != '\r' && Source[i] != '\n')
      {
        nameEnd = i;
        break;
      }
    }

    if (nameEnd == -1)
      return "";

    for (int j = nameEnd; j > -1; j--)
    {
      if (!IsLetterChar(Source[j]) && !char.IsDigit(Source[j]) && Source[j] != '_')
      {
        if (j > 0 && Source[j - 1] == ':' && Source[j] == ':')
        {
          j--;
        }
        else if (j > 0 && Source[j - 1] == '-' && Source[j] == '>')
        {
          j--;
        }
        else if (Source[j] == '@')
        {
          if (j > 1 && Source[j - 1] != '.' && (Source[j - 2] != ':' || Source[j - 1] != ':') && (Source[j - 2] != '-' || Source[j - 1] != '>')) // if it's not an ObjC method name
            return Source.Substring(j, 1 + nameEnd - j);
        }
        else if (j <= 0 || Source[j] != '.')
        {
          if (nameEnd > j)
            return Source.Substring(j + 1, nameEnd - j);
          return "";
        }
      }
    }

    if (nameEnd == Source.Length - 1)
      return Source; // matches the whole string
    return Source.Substring(0, nameEnd + 1); // the string starts with the name
  }
  
  /// <summary>
  /// True when '.', "::" or "-&gt;" ends right before Index; Index 0 is never preceded.
  /// </summary>
  [DebuggerStepThrough]
  public static bool IsPrecededByMemberAccess(string Source, int Index)
  { // must have member access operator or member pointer operator before it
    if (Index > 0)
    {
      if (Source[Index - 1] == '.')
        return true;
      else if (Index > 1)
      {
        if (Source[Index - 2] == ':' && Source[Index - 1] == ':')
          return true;
        else if (Source[Index - 2] == '-' && Source[Index - 1] == '>')
          return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Same test, also giving where the operator starts: Index - 1 for '.', Index - 2 for the
  /// two-character ones, and -1 when there is none.
  /// </summary>
  [DebuggerStepThrough]
  public static bool IsPrecededByMemberAccess(string Source, int Index, out int OperatorIndex)
  { // must have member access operator or member pointer operator before it
    if (Index > 0)
    {
      if (Source[Index - 1] == '.')
      {
        OperatorIndex = Index - 1;
        return true;
      }
      else if (Index > 1)
      {
        if (Source[Index - 2] == ':' && Source[Index - 1] == ':')
        {
          OperatorIndex = Index - 2;
          return true;
        }
        else if (Source[Index - 2] == '-' && Source[Index - 1] == '>')
        {
          OperatorIndex = Index - 2;
          return true;
        }
      }
    }
    OperatorIndex = -1;
    return false;
  }

  /// <summary>
  /// Skips spaces and tabs from StartIndex, requires an identifier start character, then reads
  /// letters, digits and '_', so "  foo(1)" gives "foo". Newlines are not skipped, so a leading
  /// newline makes the result "".
  /// </summary>
  [DebuggerStepThrough]
  public static string GetIdentifierAtStart(string Source, int StartIndex = 0)
  {
    int nameStart = -1;
    for (int i = StartIndex; i < Source.Length; i++)
    {
      if (Source[i] != ' ' && Source[i] != '\t')
      {
        nameStart = i;
        break;
      }
    }

    if (nameStart == -1)
      return "";

    if (!IsIdentifierStartChar(Source[nameStart])) // does not start with a letter
      return "";

    for (int j = nameStart + 1; j < Source.Length; j++)
    {
      if (!IsLetterChar(Source[j]) && !char.IsDigit(Source[j]) && Source[j] != '_')
        return Source.Substring(nameStart, j - nameStart);
    }
    if (nameStart == 0)
      return Source;
    return Source.Substring(nameStart);
  }

  /// <summary>
  /// Like GetIdentifierAtStart, but passes through '.', "::" and "-&gt;" and accepts '@' only right
  /// after one of them, so "a-&gt;b.c(x)" gives "a-&gt;b.c". A '.' as the last character stays in
  /// the result.
  /// </summary>
  [DebuggerStepThrough]
  public static string GetQualifiedIdentifierAtStart(string Source, int StartIndex = 0)
  { // doesn't pass back arrays
    int nameStart = -1;
    for (int i = StartIndex; i < Source.Length; i++)
    {
      if (Source[i] != ' ' && Source[i] != '\t')
      {
        nameStart = i;
        break;
      }
    }

    if (nameStart == -1)
      return "";

    if (!IsIdentifierStartChar(Source[nameStart])) // does not start with a letter
      return "";

    bool lastWasDot = false;
    for (int j = nameStart + 1; j < Source.Length; j++)
    {
      if (!IsLetterChar(Source[j]) && !char.IsDigit(Source[j]) && Source[j] != '_')
      {
        if (!lastWasDot || Source[j] != '@') // the chars are period, at, and underline - everything else returns
        {
            if(Source[j] == '.')
            {
              lastWasDot = true;
            }
            else if(j < Source.Length - 1)
            {
              if(Source[j] == ':' && Source[j + 1] == ':')
              {
                lastWasDot = true;
                j++;
              }
              else if(Source[j] == '-' && Source[j + 1] == '>')
              {
                lastWasDot = true;
                j++;
              }
              else
              {
                return Source.Substring(nameStart, j - nameStart);
              }
            }
            else
              return Source.Substring(nameStart, j - nameStart);
        }
        else
          lastWasDot = false;
      }
      else
        lastWasDot = false;
    }
    if (nameStart == 0)
      return Source;
    return Source.Substring(nameStart);
  }

  /// <summary>
  /// Keeps only letters, digits and '_', so "a-b c" gives "abc"; '$' and characters above 127 are
  /// kept as letters.
  /// </summary>
  [DebuggerStepThrough]
  internal static string GetIdentifierChars(string Source)
  {
    string result = "";

    for (int i = 0; i < Source.Length; i++)
    {
      if (IsLetterChar(Source[i]) || char.IsDigit(Source[i]) || Source[i] == '_')
        result += Source[i];
    }

    return result;
  }
}
