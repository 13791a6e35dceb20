/*
 * Records the C preprocessor macros met during conversion and expands them inside source lines;
 * the global usings make this namespace and the alias MacroTable visible to every file of the
 * project. Each macro name maps to a list of definitions, each holding the index of its declaring
 * file and an active flag that halting clears, so redefinitions and per-file undefines keep the
 * older entries in place. AddSimpleMacro and AddParameterMacro record definitions, and
 * ExpandSimpleMacros and ExpandParameterMacros rewrite a line from a name's single active
 * definition, logging the name when that choice is ambiguous. Each constructor call republishes
 * the table through the static Current property.
 */
global using CPlusToCSharpLogic;
global using MacroTable = CPlusToCSharpLogic.GlobalMacros;
using System;
using System.Collections.Generic;

namespace CPlusToCSharpLogic
{
    public sealed class GlobalMacros
    {
        /// <summary>
        /// Function-like macros: name to every definition added for it, in the order added; halted
        /// entries stay in the list.
        /// </summary>
        private readonly Dictionary<string, List<ParameterMacro>> parameterMacros = new Dictionary<string, List<ParameterMacro>>();
        /// <summary>
        /// Object-like macros, kept the same way as parameterMacros.
        /// </summary>
        private readonly Dictionary<string, List<SimpleMacro>> simpleMacros = new Dictionary<string, List<SimpleMacro>>();
        /// <summary>
        /// Names marked local: first defined with a positive file index outside an expander file,
        /// or redefined while zero or several definitions were active and the conflict was not
        /// removed.
        /// </summary>
        private readonly HashSet<string> localMacroNames = new HashSet<string>();

        /// <summary>The table of the file being converted (each file gets a new one).</summary>
        internal static GlobalMacros Current { get; private set; }
        /// <summary>
        /// Replaces Current on every construction, so the last table built is the one reached
        /// through Current.
        /// </summary>
        public GlobalMacros() { Current = this; }
        /// <summary>
        /// True while the key exists, even when all of its definitions are halted, because halting
        /// never removes the key.
        /// </summary>
        internal bool IsDefined(string name) => simpleMacros.ContainsKey(name) || parameterMacros.ContainsKey(name);
        internal bool IsFunctionMacro(string name) => parameterMacros.ContainsKey(name);



        /// <summary>
        /// Membership is only ever added by AddSimpleMacro and AddParameterMacro.
        /// </summary>
        internal bool IsLocalMacro(string name)
        {
            return localMacroNames.Contains(name);
        }

        /// <summary>
        /// Succeeds only when exactly one definition is active; with none, or with two or more, it
        /// returns false and the out value is null.
        /// </summary>
        private bool TryGetSingleActiveMacro(IReadOnlyList<ParameterMacro> macros, out ParameterMacro activeMacro)
        {
            activeMacro = default;
            foreach (var macro in macros)
                if (macro.IsActive)
                {
                    if (activeMacro is null)
                    {
                        activeMacro = macro;
                    }
                    else
                    {
                        // A second active definition makes the choice ambiguous, so the first
                        // match is dropped and the scan stops at once.
                        activeMacro = default;
                        return false;
                    }
                }
            return !(activeMacro is null);
        }
        /// <summary>
        /// Same single-active rule as the ParameterMacro overload, for object-like macros.
        /// </summary>
        private bool TryGetSingleActiveMacro(IReadOnlyList<SimpleMacro> macros, out SimpleMacro activeMacro)
        {
            activeMacro = default;
            foreach (var macro in macros)
                if (macro.IsActive)
                {
                    if (activeMacro is null)
                    {
                        activeMacro = macro;
                    }
                    else
                    {
                        activeMacro = default;
                        return false;
                    }
                }
            return !(activeMacro is null);
        }
        /// <summary>
        /// Deactivates every simple definition declared by the given file index; the entries and
        /// their names stay, so IsDefined remains true for them.
        /// </summary>
        public void HaltSimpleMacros(int fileIndex)
        {
            foreach (string name in simpleMacros.Keys)
                foreach (SimpleMacro macro in simpleMacros[name])
                    if (macro.FileIndex == fileIndex)
                        macro.Halt();
        }
        /// <summary>
        /// Parameter-macro counterpart of HaltSimpleMacros.
        /// </summary>
        public void HaltParameterMacros(int fileIndex)
        {
            foreach (string name in parameterMacros.Keys)
                foreach (ParameterMacro macro in parameterMacros[name])
                    if (macro.FileIndex == fileIndex)
                        macro.Halt();
        }
        /// <summary>
        /// A redefinition while exactly one definition is active halts that one and appends the new
        /// value, even when the values are equal. With zero or several active ones, an active entry
        /// from file -1 or the same file with the same value makes the call a no-op; otherwise
        /// removeOnConflict drops the whole name, or the name is marked local and the new value
        /// appended.
        /// </summary>
        public void AddSimpleMacro(string name, string value, bool removeOnConflict, int fileIndex, bool flagSelfReferences, bool isExpanderFile)
        {
            // Self-references in the value are renamed with a suffix, so expanding the macro
            // cannot pull its own name back in. Done first, so a duplicate is compared as stored.
            if (flagSelfReferences)
                value = ConversionHelperMethods.ReplaceInCode(value, name, name + "DorbevoTempFlag_", true, true);
            if (simpleMacros.ContainsKey(name))
            {
                // Example: one active A=1, now A=2 is added: A=1 is halted and A=2 appended,
                // leaving A=2 as the single active definition.
                if (TryGetSingleActiveMacro(simpleMacros[name], out SimpleMacro activeMacro) == true)
                {
                    activeMacro.Halt();
                }
                else
                {
                    // Only active definitions that are global (file index -1) or from the same
                    // file count as duplicates.
                    foreach (SimpleMacro macro in simpleMacros[name])
                        if (macro.IsActive)
                            if (macro.FileIndex == -1 || macro.FileIndex == fileIndex)
                                if (macro.Value == value)
                                    return;
                    if (removeOnConflict)
                    {
                        // Removes every definition of the name, earlier ones included, and the new
                        // value is not stored.
                        simpleMacros.Remove(name);
                        return;
                    }
                    else
                        if (localMacroNames.Contains(name) == false)
                        localMacroNames.Add(name);
                }
            }
            else
            {
                simpleMacros.Add(name, new List<SimpleMacro>());
                // File index 0 or negative, or an expander file, keeps a new name out of the local
                // set.
                if (fileIndex > 0)
                    if (isExpanderFile == false)
                        if (localMacroNames.Contains(name) == false)
                            localMacroNames.Add(name);
            }
            // Every path that does not return ends here, so the new definition is always the last
            // in its list.
            simpleMacros[name].Add(new SimpleMacro(value, fileIndex));
        }
        /// <summary>
        /// Same bookkeeping as AddSimpleMacro; a duplicate needs an equal body and parameters that
        /// match per FirstPassHelpers.MacroParametersMatch. Unlike AddSimpleMacro, it does not
        /// rename self-references in the body.
        /// </summary>
        internal void AddParameterMacro(string name, IReadOnlyList<string> parameters, string body, bool isVariadic, bool removeOnConflict, int fileIndex, bool isExpanderFile)
        {
            var newMacro = new ParameterMacro(parameters, body, isVariadic, fileIndex);
            if (parameterMacros.ContainsKey(name))
            {
                if (TryGetSingleActiveMacro(parameterMacros[name], out ParameterMacro activeMacro) == true)
                {
                    activeMacro.Halt();
                }
                else
                {
                    foreach (ParameterMacro macro in parameterMacros[name])
                        if (macro.IsActive)
                            if (macro.FileIndex == -1 || macro.FileIndex == newMacro.FileIndex)
                                if (macro.Body == newMacro.Body && FirstPassHelpers.MacroParametersMatch(macro.Parameters, newMacro.Parameters))
                                    return;
                    if (removeOnConflict)
                    {
                        parameterMacros.Remove(name);
                        return;
                    }
                    else
                        if (localMacroNames.Contains(name) == false)
                        localMacroNames.Add(name);
                }
            }
            else
            {
                parameterMacros.Add(name, new List<ParameterMacro>());
                if (fileIndex > 0)
                    if (isExpanderFile == false)
                        if (localMacroNames.Contains(name) == false)
                            localMacroNames.Add(name);
            }
            parameterMacros[name].Add(newMacro);
        }
        /// <summary>
        /// Tries every simple macro name on the line, in dictionary order; each name sees the line
        /// as already rewritten by earlier names. A name found in expandedMacros is skipped, and
        /// each name that replaces something is added to it, so a shared set stops the same name
        /// being expanded again; a null set disables that tracking.
        /// </summary>
        public void ExpandSimpleMacros(ref string line, HashSet<string> expandedMacros, out bool replaced)
        {
            replaced = false;
            // Worked out once, before the loop; ReplaceSimpleMacro rebuilds a define line with its
            // "#define " prefix, so the answer stays valid as the line changes.
            bool isDefineLine = ConversionHelperMethods.StartsWithAtIndex(line, 0, "#define ", true, true);
            foreach (string name in simpleMacros.Keys)
            {
                if (expandedMacros is null || !expandedMacros.Contains(name))
                    if (ConversionHelperMethods.IndexOfOutsideLiterals(line, name, 0, true) > -1)
                    {
                        bool macroReplaced = false;
                        if (simpleMacros[name].Count > 1 || simpleMacros[name].Exists(macro => !macro.IsActive)) // more than 1 value per key only when a macro is defined and then undefined or redefined on some logic branch; a single halted one is not used either
                        {
                            if (TryGetSingleActiveMacro(simpleMacros[name], out SimpleMacro activeMacro) == true)
                            {
                                ReplaceSimpleMacro(ref line, name, activeMacro.Value, isDefineLine, out macroReplaced);
                            }
                            else
                            {
                                // Zero or several active definitions: the line is left unchanged
                                // for this name and only a message is logged.
                                MessageLogger.Log(Convert_Program_Status.Conversion_Result_Codes_Enum.DefineMacroDefinedInPreprocessorConditionalAndCannotBeReplaced, name);
                            }
                        }
                        else if (simpleMacros[name].Count > 0)
                        {
                            // A single active definition in the list: its value is used directly.
                            ReplaceSimpleMacro(ref line, name, simpleMacros[name][0].Value, isDefineLine, out macroReplaced);
                        }
                        // replaced reports whether any name changed the line in this call.
                        if (macroReplaced)
                        {
                            replaced = true;
                            if (!(expandedMacros is null))
                                expandedMacros.Add(name);
                        }
                    }
            }
        }
        /// <summary>
        /// Does nothing unless the ExpandFunctionMacros option is enabled. defineIndex tells ReplaceParameterMacro
        /// where a #define starts, so it can skip the macro's own name.
        /// </summary>
        public void ExpandParameterMacros(ref string line, HashSet<string> expandedMacros, out bool replaced)
        {
            replaced = false;
            int defineIndex;
            if (ConversionHelperMethods.StartsWithAtIndex(line, 0, "#define ", true, true))
            {
                defineIndex = StringSplicer.OrdinalIndexOf(line, "#define ");
            }
            else
            {
                defineIndex = -1;
            }
            // When the option is off, the method returns with replaced false and the line
            // unchanged.
            if (Options.CppInputSettings.ExpandFunctionMacros)
            {
                foreach (string name in parameterMacros.Keys)
                {
                    if (expandedMacros is null || !expandedMacros.Contains(name))
                        if (ConversionHelperMethods.IndexOfOutsideLiterals(line, name, 0, true) > -1)
                        {
                            bool macroReplaced = false;
                            // Same selection rules as ExpandSimpleMacros: a single active
                            // definition is used, anything else is logged and left unexpanded.
                            if (parameterMacros[name].Count > 1 || parameterMacros[name].Exists(macro => !macro.IsActive)) // more than 1 value per key only when a macro is defined and then undefined or redefined on some logic branch; a single halted one is not used either
                            {
                                if (TryGetSingleActiveMacro(parameterMacros[name], out ParameterMacro activeMacro) == true)
                                {
                                    ReplaceParameterMacro(ref line, name, activeMacro, defineIndex, out macroReplaced);
                                }
                                else
                                {
                                    MessageLogger.Log(Convert_Program_Status.Conversion_Result_Codes_Enum.DefineMacroDefinedInPreprocessorConditionalAndCannotBeReplaced, name);
                                }
                            }
                            else if (parameterMacros[name].Count > 0)
                            {
                                ReplaceParameterMacro(ref line, name, parameterMacros[name][0], defineIndex, out macroReplaced);
                            }
                            if (macroReplaced)
                            {
                                replaced = true;
                                if (!(expandedMacros is null))
                                    expandedMacros.Add(name);
                            }
                        }
                }
            }
        }



        /// <summary>
        /// On a #define line, only the value part is rewritten and the defined name is kept.
        /// Example: macro A with value 2 on "#define B A + 1" splits into name B and value "A + 1",
        /// giving "#define B 2 + 1". If the name occurs only in the defined-name part, nothing
        /// changes and replaced stays false.
        /// </summary>
        private void ReplaceSimpleMacro(ref string line, string name, string value, bool isDefineLine, out bool replaced)
        {
            replaced = false;
            if (ConversionHelperMethods.IndexOfOutsideLiterals(line, name, 0, true) > -1)
            {
                if (isDefineLine)
                {
                    int defineIndex = StringSplicer.OrdinalIndexOf(line, "#define ");
                    string definition = line.Substring(defineIndex + "#define ".Length).Trim();
                    string definedName = Identifiers.GetIdentifierAtStart(definition, 0);
                    string definedValue = definition.Substring(definedName.Length).Trim();
                    if (ConversionHelperMethods.IndexOfOutsideLiterals(definedValue, name, 0, true) > -1)
                    {
                        definedValue = ConversionHelperMethods.ReplaceOutsideLiterals(definedValue, name, value, true, true);
                        // The rebuilt line keeps the original leading whitespace and joins name
                        // and value with a single space.
                        line = ConversionHelperMethods.LeadingWhitespaceOf(line) + "#define " + definedName + " " + definedValue;
                        replaced = true;
                        return;
                    }
                }
                else if (ConversionHelperMethods.StartsWithAtIndex(line, 0, "typedef " + value, true, true) == false)
                {
                    // Reached only when the line does not start with "typedef " followed by the
                    // macro's value; such typedef lines are left unchanged.
                    line = ConversionHelperMethods.ReplaceOutsideLiterals(line, name, value, true, true);
                    replaced = true;
                }
            }
        }
        /// <summary>
        /// Replaces each call "name(args)" in the line with the body, substituting arguments for
        /// parameters. Because each search resumes one character after the start of the previous
        /// call, text spliced in at that position is scanned again for further calls of the same
        /// name.
        /// </summary>
        private void ReplaceParameterMacro(ref string line, string name, ParameterMacro macro, int defineIndex, out bool replaced)
        {
            replaced = false;
            // Normalizes "name (" to "name(" first, so the search below only has to look for the
            // joined form.
            if (line.IndexOf('(') > -1)
                line = ConversionHelperMethods.ReplaceOutsideLiterals(line, name + " (", name + "(", true, true); // whitespace between the macro name and the open parenthesis is allowed in macro invocations
            int matchIndex = -1;
            while ((matchIndex = ConversionHelperMethods.IndexOfWordOutsideLiterals(line, name + "(", matchIndex + 1, true)) > -1)
            {
                // Stops as soon as the conversion is cancelled, and whatever has been replaced up
                // to then is kept.
                if (AppCore.IsCancelled)
                {
                    return;
                }
                // Example: for "#define F(x) G(x)", defineIndex is 0 and "F(" sits at 8, below the
                // threshold of 10, so the defined name is passed over while calls in the body are
                // handled.
                if (defineIndex <= -1 || matchIndex >= defineIndex + "#define ".Length + 2) // skips the macro name in its own definition - causes an infinite loop if left out
                {
                    // The open parenthesis immediately follows the name, since the search pattern
                    // was name + "(".
                    int openParenIndex = matchIndex + name.Length;
                    int closeParenIndex = Brackets.FindClosing(line, openParenIndex);
                    // A call without a matching close parenthesis on this line is left as it is.
                    if (closeParenIndex > -1)
                    {
                        string argumentText = Brackets.RawContents(line, openParenIndex, closeParenIndex);
                        // An empty call of a macro with no parameter list becomes the body alone,
                        // with whitespace around ## removed.
                        if (argumentText.Length == 0 && macro.Parameters is null)
                        {
                            string body = macro.Body;
                            RemoveWhitespaceAroundTokenPasting(ref body);
                            // Replaces from the name through the close parenthesis inclusive.
                            line = StringSplicer.SpliceRange(line, matchIndex, 1 + closeParenIndex - matchIndex, body);
                            replaced = true;
                        }
                        else
                        {
                            // Splits only at commas at the top level of brackets, so an argument
                            // like f(a, b) stays one argument.
                            var arguments = ConversionHelperMethods.SplitAtTopLevel(argumentText, ',', false);
                            // The argument count must match exactly, unless the macro is variadic,
                            // in which case extra arguments may follow the fixed ones. Otherwise,
                            // or when the macro has no parameter list, the match is left as is and
                            // the search goes on.
                            if (!(macro.Parameters is null) && (arguments.Count == macro.Parameters.Count || macro.IsVariadic && arguments.Count >= macro.Parameters.Count))
                            {
                                string expansion = macro.Body;
                                bool hasTokenPasting;
                                // Token-pasting bodies are compacted once here, and the flag later
                                // relaxes the whole-word check for parameters next to #.
                                if (expansion.Contains("##"))
                                {
                                    RemoveWhitespaceAroundTokenPasting(ref expansion);
                                    hasTokenPasting = true;
                                }
                                else
                                {
                                    hasTokenPasting = false;
                                }
                                // Walks arguments by index and pairs each with the parameter of
                                // the same index; the "..." parameter ends the walk.
                                for (int paramIndex = 0; paramIndex < arguments.Count; paramIndex++)
                                {
                                    if (macro.IsVariadic && macro.Parameters[paramIndex] == "...")
                                    {
                                        // Example: parameters (fmt, ...) with arguments "s", " 1",
                                        // " 2" reaches "..." at index 1 and builds "1, 2", which
                                        // replaces __VA_ARGS__.
                                        string variadicArguments = "";
                                        for (int argIndex = paramIndex; argIndex < arguments.Count;
                                            argIndex++)
                                        {
                                            if (argIndex > paramIndex)
                                            {
                                                variadicArguments += ", ";
                                            }
                                            variadicArguments += arguments[argIndex].Trim();
                                        }
                                        expansion = ConversionHelperMethods.ReplaceInCode(expansion, "__VA_ARGS__", variadicArguments, false, true);
                                        break;
                                    }
                                    // Joins "# p" and "#@ p" into "#p" and "#@p", so the checks
                                    // below see the operator directly before the parameter.
                                    expansion = ConversionHelperMethods.ReplaceEverywhere(expansion, "# " + macro.Parameters[paramIndex], "#" + macro.Parameters[paramIndex], true, true);
                                    expansion = ConversionHelperMethods.ReplaceEverywhere(expansion, "#@ " + macro.Parameters[paramIndex], "#@" + macro.Parameters[paramIndex], true, true);
                                    int occurrence = -1;
                                    // Finds each occurrence of the parameter anywhere in the body,
                                    // including inside other words; the checks below decide
                                    // whether it is replaced.
                                    while ((occurrence = ConversionHelperMethods.IndexOfAnywhere(expansion, macro.Parameters[paramIndex], occurrence + 1, true)) > -1)
                                    {
                                        if (AppCore.IsCancelled)
                                        {
                                            return;
                                        }
                                        if (occurrence > 0 && expansion[occurrence - 1] == '#')
                                        {
                                            // A single # stringizes: "#x" with argument " a+b "
                                            // becomes "\"a+b\"". A ## before the parameter is
                                            // token pasting and falls through.
                                            if (occurrence < 2 || expansion[occurrence - 2] != '#')
                                            {
                                                // The continue goes straight to the next search, so
                                                // the checks below never test the rewritten text at
                                                // the old index.
                                                expansion = StringSplicer.SpliceRange(expansion, occurrence - 1, 1 + macro.Parameters[paramIndex].Length, "\"" + arguments[paramIndex].Trim() + "\"");
                                                continue; // required
                                            }
                                        }
                                        // "#@x" becomes the trimmed argument in single quotes,
                                        // e.g. 'c'.
                                        if (occurrence > 1 && expansion[occurrence - 1] == '@' && expansion[occurrence - 2] == '#')
                                        {
                                            expansion = StringSplicer.SpliceRange(expansion, occurrence - 2, 2 + macro.Parameters[paramIndex].Length, "'" + arguments[paramIndex].Trim() + "'");
                                        }
                                        else
                                        {
                                            // In a body with ##, a parameter touching # on either
                                            // side is substituted without the whole-word test.
                                            if (hasTokenPasting)
                                                if (occurrence + macro.Parameters[paramIndex].Length < expansion.Length && expansion[occurrence + macro.Parameters[paramIndex].Length] == '#' || occurrence > 0 && expansion[occurrence - 1] == '#')
                                                {
                                                    expansion = StringSplicer.SpliceRange(expansion, occurrence, macro.Parameters[paramIndex].Length, arguments[paramIndex].Trim());
                                                    // Moves past the inserted argument, so an argument
                                                    // that contains the parameter's own name is not
                                                    // substituted again.
                                                    occurrence += arguments[paramIndex].AsSpan().Trim().Length; // AsSpan to avoid allocation
                                                    continue; // required
                                                }
                                            // Other occurrences are replaced only as whole words,
                                            // so a parameter x leaves "max" untouched.
                                            if (ConversionHelperMethods.IsWholeWordAt(expansion, macro.Parameters[paramIndex], occurrence, macro.Parameters[paramIndex].Length))
                                            {
                                                expansion = StringSplicer.SpliceRange(expansion, occurrence, macro.Parameters[paramIndex].Length, arguments[paramIndex].Trim());
                                                occurrence += arguments[paramIndex].AsSpan().Trim().Length; // AsSpan to avoid allocation
                                            }
                                        }
                                    }
                                }
                                // An empty expansion removes the call, parentheses included.
                                if (expansion.Length > 0)
                                {
                                    line = StringSplicer.SpliceRange(line, matchIndex, 1 + closeParenIndex - matchIndex, expansion); // don't remove brackets
                                }
                                else
                                {
                                    line = line.Remove(matchIndex, 1 + closeParenIndex - matchIndex);
                                }
                                // Set for each successful replacement; when a call is left alone
                                // the flag keeps its earlier value.
                                replaced = true;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Joins the operands of each ## by trimming whitespace on both sides. Example: "a ## b"
        /// becomes "a##b"; a trailing "a ##" becomes "a", dropping the operator and the whitespace
        /// before it.
        /// </summary>
        private void RemoveWhitespaceAroundTokenPasting(ref string text)
        {
            int pasteIndex = -2; // could result in a preprocessor directive at the beginning of the macro if left at -1
            // Each search resumes two characters after the previous match position.
            while ((pasteIndex = ConversionHelperMethods.IndexOfAnywhere(text, "##", pasteIndex + 2, true)) > -1)
                if (pasteIndex + "##".Length < text.Length)
                {
                    text = text.Substring(0, pasteIndex).TrimEnd() + "##" + text.Substring(pasteIndex + "##".Length).TrimStart(); // must put back the "##" for the macro expander
                }
                else
                {
                    text = text.Substring(0, pasteIndex).TrimEnd();
                }
        }

        /// <summary>
        /// One function-like definition: parameter names, body, variadic flag and declaring file
        /// index.
        /// </summary>
        private sealed class ParameterMacro
        {
            public IReadOnlyList<string> Parameters { get; }
            public string Body { get; }
            public bool IsVariadic { get; }
            public int FileIndex { get; }
            /// <summary>
            /// Starts true; Halt only ever clears it, and no shown code sets it back.
            /// </summary>
            public bool IsActive { get; private set; }

            public ParameterMacro(IReadOnlyList<string> parameters, string body, bool isVariadic, int fileIndex)
            {
                Parameters = parameters;
                Body = body;
                IsVariadic = isVariadic;
                FileIndex = fileIndex;
                IsActive = true;
            }

            public void Halt()
            {
                IsActive = false;
            }
        }

        /// <summary>
        /// One object-like definition: the replacement value and its declaring file index.
        /// </summary>
        private sealed class SimpleMacro
        {
            public string Value { get; }
            public int FileIndex { get; }
            public bool IsActive { get; private set; }

            public SimpleMacro(string value, int fileIndex)
            {
                Value = value;
                FileIndex = fileIndex;
                IsActive = true;
            }

            /// <summary>
            /// One-way deactivation; the definition stays in its list and only the selection in the
            /// expand methods ignores it.
            /// </summary>
            public void Halt()
            {
                IsActive = false;
            }
        }
    }
}
