/*
 * Scans C++ source line by line in one of several passes chosen by SourceInfoPassKind, and records
 * what later conversion needs about the source in shared registries such as ClassMembers,
 * GlobalMembers, NamespaceUsings and ScopeTracker. AcquireSourceInfo keeps running state for brace
 * depth (per type, per method body and per namespace), the current access level, pending template
 * parameters, enum context and conditional-compilation scope snapshots. It classifies each line
 * and hands it to pass-specific registration: the Translational pass registers type names,
 * friends, operators and static members, the Members pass registers methods, fields, enum members
 * and thrown types, and the BaseClassMembers pass copies members from base types. Base lookups
 * only find types that are already registered, and in this file that registration happens in the
 * Translational pass. IsStatementSnippet separately decides whether a fragment holds loose
 * statements rather than declarations.
 */
using System;
using System.Collections.Generic;

public static class SourceInfoPass
{
    /// <summary>
    /// Set to true in the Translational pass when UserTypeInfo.RecordOperator reports an operator
    /// member. AcquireSourceInfo never clears it, so it stays true across files and passes until
    /// ResetOperatorMemberFound runs.
    /// </summary>
    public static bool OperatorMemberFound { get; private set; }
    /// <summary>
    /// Clears the flag that AcquireSourceInfo only ever sets. Call this before a run so that a
    /// result left over from an earlier run is not seen.
    /// </summary>
    public static void ResetOperatorMemberFound()
    {
        OperatorMemberFound = false;
    }
    /// <summary>
    /// Scans every line once. It returns early if AppCore.IsCancelled becomes true, and the finally
    /// block still runs in that case. startInsideMethod makes the scan begin in method mode at
    /// depth 1, so lines are skipped until the first unmatched '}'. registerGlobals controls
    /// whether top-level methods and fields go into GlobalMembers in the Members pass. fileName is
    /// used only for tracing and timing output.
    /// </summary>
    public static void AcquireSourceInfo(
        string code,
        SourceInfoPassKind pass,
        bool startInsideMethod,
        bool registerGlobals,
        string fileName)
    {
        // Read once, so the timing report in the finally block matches the tracing state at entry.
        bool tracing = TimingStatistics.TracingEnabled;
        int startTicks = Environment.TickCount;
        // The helpers below receive this list and the current index. The loop therefore reads
        // lines[lineIndex] again on every iteration instead of keeping its own copy.
        List<string> lines = ConversionHelperMethods.BreakIntoLines(code);
        // Both flags are toggled by marker lines further down. While processOnly is true,
        // anonymous classes, unions and enums are still named and scoped but are neither counted
        // nor registered.
        bool processOnly = false;
        bool processOnlySuspended = false;
        bool insideMethod = startInsideMethod;
        // Starting at 1 means one closing brace brings the depth to 0 and ends method mode, which
        // matches code that begins inside a body.
        int methodBraceDepth = startInsideMethod ? 1 : 0;
        // Numbering for anonymous types: the first one keeps the plain name and the second one
        // gets the suffix "2". For example, the third anonymous class is named "AnonymousClass3".
        int anonymousStructCount = 0;
        int anonymousClassCount = 0;
        int anonymousEnumCount = 0;
        // Holds one depth counter per open class, struct, union or enum. When the counter returns
        // to 0 on a '}' line, the innermost of these has closed.
        BraceDepthStack typeBraces = new BraceDepthStack();
        // Holds the name of a type or enum whose closing line did not end in "};". The next
        // classified line can then be read as a declarator of that type. It is cleared by any line
        // that is not a field declaration.
        string pendingDeclaratorType = "";
        // Set by a template header and handed to the next type or method header, which then nulls
        // it. A using line also nulls it, so an alias template's parameters do not leak to the
        // following declaration.
        List<string> templateParameters = null;
        string templateText = "";
        string currentNamespace = "";
        // Counts braces per open namespace. Closing brace lines change it only while ScopeTracker
        // reports an open namespace.
        BraceDepthStack namespaceBraces = new BraceDepthStack();
        // Holds one entry per #if. An entry is a scope snapshot when the #if has an alternative
        // branch, and null otherwise.
        Stack<ScopeTracker> conditionalScopes = new Stack<ScopeTracker>();
        // Enum state set by an enum header. Closing brace lines clear it, and line classification
        // reads it.
        bool insideEnum = false;
        bool unscopedEnum = false;
        string enumName = "";
        ScopeTracker.Instance.BeginPass(true);
        // Written only by ConvertBaseTypes for class and struct headers. The value from the most
        // recent one is used when filtering base names and when inheriting in the BaseClassMembers
        // pass.
        InheritanceKind inheritance = InheritanceKind.NotApplicable;
        // Holds one entry per open class, struct or union. An access label replaces the top entry,
        // and closing a type pops it, so the enclosing type's access comes back.
        Stack<string> accessStack = new Stack<string>();
        string currentAccess = "";
        NamespaceUsings.AddAssumedStdUsing();

        try
        {
            // In the Members pass, property accessors are rewritten across the whole list before
            // any line is scanned.
            if (pass == SourceInfoPassKind.Members)
            {
                CppToJavaConverter.ConvertPropertyAccessors(lines);
            }

            for (int lineIndex = 0; lineIndex < lines.Count; lineIndex++)
            {
                if (AppCore.IsCancelled)
                {
                    return;
                }

                string line = lines[lineIndex];

                try
                {
                    // Multi-line readers below take this by ref to report the last line they
                    // joined. It starts equal to the current index.
                    int lastLineIndex = lineIndex;
                    // A line set to the literal "ignore" is skipped entirely.
                    if (line == "ignore")
                    {
                        continue;
                    }

                    // Published for other components while the line is processed. The finally
                    // block resets it to an empty string.
                    LineState.WorkingLine = line;
                    if (tracing)
                    {
                        TimingStatistics.Display(
                            line,
                            "AcquireSourceInfoPass(" + pass.ToString() + ")",
                            fileName,
                            false);
                    }
                    if (string.IsNullOrWhiteSpace(line))
                    {
                        continue;
                    }
                    if (CPlusCodeAnalysis.IsModuleStatement(line))
                    {
                        continue;
                    }
                    // Handles the process-only markers in this order. A start marker turns
                    // processOnly on, a suspend-start marker turns it off and remembers the
                    // suspension, a suspend-end marker turns it back on, and an end marker turns
                    // it off. The marker line itself is not consumed here and continues through
                    // the checks below.
                    if (!processOnly && StringSplicer.OrdinalEndsWith(line, "Dorbevo Process Only Start"))
                    {
                        processOnly = true;
                    }
                    else if (processOnlySuspended && StringSplicer.OrdinalEndsWith(line, "Dorbevo Process Only Suspend End"))
                    {
                        processOnlySuspended = false;
                        processOnly = true;
                    }
                    else if ((processOnly) && StringSplicer.OrdinalEndsWith(line, "Dorbevo Process Only End"))
                    {
                        processOnly = false;
                    }
                    else if ((processOnly) && line.EndsWith("Dorbevo Process Only Suspend Start"))
                    {
                        processOnly = false;
                        processOnlySuspended = true;
                    }
                    // Lines beginning with the output comment marker are dropped before
                    // CodeLineCounter.CountLine, so they are never counted.
                    if (ConversionHelperMethods.StartsWithAtIndex(line, 0, CommentWriter.OutputLineComment, true, true))
                    {
                        continue;
                    }
                    // Only lines that get past the blank, module and comment checks are counted.
                    CodeLineCounter.CountLine();
                    // Every preprocessor line is skipped after this block. Only #if, #else, #elif
                    // and #endif change the conditional scope stack.
                    if (ConversionHelperMethods.StartsWithAtIndex(line, 0, '#', true))
                    {
                        if (StringSplicer.OrdinalStartsWith(line.TrimStart(), "#if"))
                        {
                            // When the #if has an alternative branch, the current scope state is
                            // saved. #else and #elif can then restore it, and the alternative
                            // branch is scanned from the same scope the first branch started in.
                            if (CodeParsing.HasAlternativeBranch(lines, lineIndex + 1))
                            {
                                conditionalScopes.Push(ScopeTracker.Instance.Snapshot);
                            }
                            else
                            {
                                conditionalScopes.Push(null);
                            }
                        }
                        else if ((StringSplicer.OrdinalStartsWith(line.TrimStart(), "#else")) || (StringSplicer.OrdinalStartsWith(line.TrimStart(), "#elif")))
                        {
                            // A null entry marks an #if that CodeParsing.HasAlternativeBranch did not flag. #else and
                            // #elif act only on non-null entries, while #endif pops either kind,
                            // so every #if and #endif stays paired on the stack.
                            if (conditionalScopes.Count > 0 && (conditionalScopes.Peek() != null))
                            {
                                ScopeTracker.RestoreSavedScope(conditionalScopes);
                            }
                        }
                        else if (StringSplicer.OrdinalStartsWith(line.TrimStart(), "#endif"))
                        {
                            // A stray #endif with an empty stack is ignored instead of throwing.
                            if (conditionalScopes.Count > 0)
                            {
                                conditionalScopes.Pop();
                            }
                        }
                        continue;
                    }
                    // The trailing comment is kept because a __property header moves it into the
                    // property's comment.
                    CommentWriter.StripComment(ref line, out string trailingComment);
                    LineState.OriginalLine = line;

                    if (ConversionHelperMethods.StartsWithAtIndex(line, 0, "using ", true, true))
                    {
                        // A using line ends any pending template parameters, whether or not it is
                        // kept.
                        templateParameters = null;
                        if (ConversionHelperMethods.StartsWithAtIndex(line, 0, "using namespace ", true, true))
                        {
                            // The namespace directive is recorded in every pass. Only the
                            // Translational pass may keep the line for the checks below, and only
                            // when UsingAliasConverter.TryConvertFunctionAliasToTypedef accepts it.
                            NamespaceUsings.AddUsingOnce(line.Trim().Substring("using namespace".Length).Trim().TrimEnd(';').TrimEnd());
                        }
                        if (pass == SourceInfoPassKind.Translational)
                        {
                            // For example, "using Fn = void(*)(int);" yields "Fn = void(*)(int)".
                            // If UsingAliasConverter.TryConvertFunctionAliasToTypedef accepts it,
                            // the rewritten line continues to the typedef check below. Otherwise
                            // the line is skipped.
                            string usingTarget = line.Trim().Substring("using".Length).Trim().TrimEnd(';').TrimEnd();
                            if (!UsingAliasConverter.TryConvertFunctionAliasToTypedef(ref line, usingTarget))
                            {
                                continue;
                            }
                        }
                        else
                        {
                            continue;
                        }
                    }
                    bool isTypedef = false;
                    bool isFunctionPointerTypedef = false;
                    if (ConversionHelperMethods.StartsWithAtIndex(line, 0, "typedef ", true, true))
                    {
                        // A typedef with no '(' that ends in ';', such as "typedef int Count;", is
                        // skipped. Function-pointer typedefs and unfinished typedefs go on,
                        // flagged as typedefs.
                        if (line.IndexOf('(') == -1 && line.EndsWith(';'))
                        {
                            continue;
                        }
                        isTypedef = true;
                        // TypedefConverter.ConvertStdFunctionTypedef may rewrite the line. Its
                        // result marks the line as a function-pointer typedef, which later forces
                        // LineType.FunctionPointer.
                        isFunctionPointerTypedef = TypedefConverter.ConvertStdFunctionTypedef(ref line);
                    }
                    if (line.EndsWith(';'))
                    {
                        // Matches "friend class X;" and any two-word friend line such as "friend
                        // Helper;", whose trimmed text has exactly one space. Only the
                        // Translational pass records it, but every pass skips it.
                        if ((ConversionHelperMethods.StartsWithAtIndex(line, 0, "friend class", true, true)) || ((ConversionHelperMethods.StartsWithAtIndex(line, 0, "friend ", true, true)) && ConversionHelperMethods.CountCharacter(line.Trim(), ' ') == 1))
                        {
                            if (pass == SourceInfoPassKind.Translational)
                            {
                                ClassMembers.Instance.AddFriendDeclaration(line);
                            }
                            continue;
                        }
                    }
                    if (CPlusCodeAnalysis.IsTemplateHeader(line))
                    {
                        // An explicit specialization header "template<>" leaves the pending
                        // template values unchanged. Either way the header line itself is skipped.
                        if (!StringSplicer.OrdinalStartsWith(StringSplicer.RemoveAllWhitespace(line), "template<>"))
                        {
                            CPlusCodeAnalysis.ConvertTemplateSpecifier(line, out templateText, out templateParameters, out string templateRemainder);
                        }
                        continue;
                    }
                    // Forward declarations register a type name only in the Translational pass.
                    // Other passes just skip them.
                    if (CPlusCodeAnalysis.IsForwardDeclaration(line))
                    {
                        if (pass == SourceInfoPassKind.Translational)
                        {
                            RegisterElaboratedType(line);
                        }
                        continue;
                    }
                    string trimmedLine = line.Trim();
                    string attributes;
                    if (trimmedLine.StartsWith('['))
                    {
                        // A leading attribute group is converted and its text is kept in
                        // attributes for the classifier and header readers. A line that held
                        // nothing but attributes is then skipped.
                        ContainerConversion.ConvertParenGroupsToSquareBrackets(ref line, out attributes);
                        trimmedLine = line.Trim();
                        if (trimmedLine.Length == 0)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        attributes = "";
                    }

                    ConversionHelperMethods.LastLineIndentation = ConversionHelperMethods.LeadingWhitespaceOf(line);
                    // The depth counters change only on a line that is exactly "{" or that starts
                    // with '}'. A lone "{" deepens the current type, the current method body when
                    // in method mode, and the namespace counter.
                    if (trimmedLine == "{")
                    {
                        typeBraces.OpenBrace();
                        if (insideMethod)
                        {
                            methodBraceDepth++;
                        }
                        namespaceBraces.OpenBrace();
                        continue;
                    }
                    else if ((trimmedLine.StartsWith('}')))
                    {
                        typeBraces.CloseBrace();
                        // Depth 0 means the innermost type or enum has closed. The pending
                        // declarator is chosen before LeaveType, so GetInnermostTypeName still
                        // returns the closing type. A line ending in "};" clears it. A bare "}" or
                        // a line such as "} origin;" leaves the enum name or type name pending for
                        // the next line.
                        if (typeBraces.CurrentBraceDepth == 0)
                        {
                            if (StringSplicer.OrdinalEndsWith(line.TrimEnd(), "};"))
                            {
                                pendingDeclaratorType = "";
                            }
                            else if (insideEnum)
                            {
                                pendingDeclaratorType = enumName;
                            }
                            else
                            {
                                pendingDeclaratorType = ScopeTracker.Instance.GetInnermostTypeName();
                            }
                            typeBraces.PopScope();
                            // Enum headers push a brace scope but never enter a ScopeTracker type
                            // or push an access entry. Only non-enum closes therefore leave a type
                            // and pop access.
                            if (!(insideEnum))
                            {
                                ScopeTracker.Instance.LeaveType();
                                if (accessStack.Count > 0)
                                {
                                    accessStack.Pop();
                                    // After the pop, the enclosing type's access level applies
                                    // again, or an empty string at top level.
                                    if (accessStack.Count > 0)
                                    {
                                        currentAccess = accessStack.Peek();
                                    }
                                    else
                                    {
                                        currentAccess = "";
                                    }
                                }
                            }
                        }
                        // Any closing brace line ends the enum state, so an enum body is taken to
                        // end at the first line that starts with '}'.
                        if (insideEnum)
                        {
                            insideEnum = false;
                            unscopedEnum = false;
                            enumName = "";
                        }
                        // Worked example: a method header sets the depth to 0, "{" raises it to 1,
                        // an inner "{" to 2, and the matching "}" lines bring it back to 1 and
                        // then 0, which ends method mode.
                        if (insideMethod)
                        {
                            methodBraceDepth--;
                            if (methodBraceDepth == 0)
                            {
                                insideMethod = false;
                            }
                        }
                        // When a namespace's own brace count returns to 0, its scope is popped.
                        // currentNamespace is then recomputed from ScopeTracker, so the enclosing
                        // namespace's name applies again.
                        if (ScopeTracker.Instance.OpenNamespaceCount > 0)
                        {
                            namespaceBraces.CloseBrace();
                            if (namespaceBraces.CurrentBraceDepth == 0)
                            {
                                namespaceBraces.PopScope();
                                ScopeTracker.Instance.LeaveNamespace();
                                currentNamespace = ScopeTracker.Instance.GetInnermostNamespace();
                            }
                        }
                        continue;
                    }
                    else if ((insideEnum) && pass == SourceInfoPassKind.Members && (!(processOnly) || !StringSplicer.OrdinalStartsWith(enumName, "AnonymousEnum")))
                    {
                        RegisterEnumMembers(line, enumName, unscopedEnum);
                        continue;
                    }
                    else if (CPlusCodeAnalysis.IsAccessLabel(line, out string accessSpecifier))
                    {
                        currentAccess = accessSpecifier;
                        if (accessStack.Count > 0)
                        {
                            accessStack.Pop();
                        }
                        accessStack.Push(currentAccess);
                        continue;
                    }
                    PlatformSpecifiers.RemovePlatformSpecifiers(ref line, insideMethod);
                    // A line that opens a block is never tested as a function-pointer declaration.
                    bool isStatement = BlockOperations.OpensBlock(line, lines, lineIndex);
                    bool isFunctionPointer = (isStatement) ? false : CPlusCodeAnalysis.IsFunctionPointerDeclaration(line);
                    // Handles function pointers at type or global level. The Translational pass
                    // registers a delegate type, and the Members pass registers a non-typedef
                    // pointer as a member. Other combinations, and pointers inside a method, fall
                    // through and are classified as LineType.FunctionPointer, which no case below
                    // handles.
                    if (isFunctionPointer && !(insideMethod))
                    {
                        if ((pass == SourceInfoPassKind.Translational) || (pass == SourceInfoPassKind.Members && !(isTypedef)))
                        {
                            string pointerName = CPlusCodeAnalysis.GetFunctionPointerName(line, out int pointerArity);
                            if (pointerName.Length > 0)
                            {
                                string delegateName;
                                // A typedef keeps its own name as the delegate name, while a field
                                // gets the suffix "Delegate". For example, "onDone" inside scope
                                // qualifier "Widget" becomes "Widget.onDoneDelegate".
                                if (isTypedef)
                                {
                                    delegateName = pointerName;
                                }
                                else
                                {
                                    delegateName = pointerName + "Delegate";
                                }
                                string qualifier = ScopeTracker.Instance.ScopeQualifier;
                                string qualifiedName;
                                if (qualifier.Length > 0)
                                {
                                    qualifiedName = qualifier + "." + delegateName;
                                }
                                else
                                {
                                    qualifiedName = delegateName;
                                }
                                if (pass == SourceInfoPassKind.Members && !(isTypedef))
                                {
                                    bool isPrivate = (currentAccess == KeywordReplacements.PrivateKeyword);
                                    bool isProtected = (currentAccess == KeywordReplacements.ProtectedKeyword);
                                    // A function-pointer field is recorded as a method of kind
                                    // FunctionPointerType on the innermost type. Its private and
                                    // protected flags come from currentAccess, and its static flag
                                    // comes from the word static appearing outside literals.
                                    bool isStatic = ConversionHelperMethods.IndexOfWordOutsideLiterals(line, KeywordReplacements.StaticKeyword, 0, true) > -1;
                                    ClassMembers.Instance.AddMethod(pointerName, isPrivate, isProtected, ScopeTracker.Instance.GetInnermostTypeName(), qualifiedName, isStatic, false, false, UserDefinedTypeKind.FunctionPointerType, false, "", "", 0, false);
                                }
                                else if (pass == SourceInfoPassKind.Translational)
                                {
                                    ClassMembers.Instance.RegisterUserType(delegateName, qualifiedName, UserDefinedTypeKind.FunctionPointerType, null);
                                    UserTypeInfo delegateType = ClassMembers.Instance.FindQualifiedType(qualifiedName);
                                    if (delegateType != null)
                                    {
                                        // The declaration text is attached only if the type can be
                                        // found again by its qualified name right after
                                        // registration.
                                        delegateType.SetDelegateDeclaration(line, isFunctionPointerTypedef);
                                    }
                                }
                            }
                            if (pass == SourceInfoPassKind.Members)
                            {
                                LineType methodLogic = LineType.MethodLogic;
                                // lineIndex and lastLineIndex are passed by ref, so a declaration
                                // that spans several lines can move the loop past the lines it
                                // consumed. Continuation lines are joined only when
                                // ReadMethodHeader neither handled nor skipped the line.
                                MethodHeaderReader.ReadMethodHeader(ref line, ref methodLogic, false, lines, ref lineIndex, null, ref lastLineIndex, isStatement, ScopeTracker.Instance.GetInnermostTypeName(), pendingDeclaratorType, attributes, currentNamespace, out bool logicHandled, out bool logicSkipped, out _, out _, out _, null, out _, null);
                                if (!(logicHandled) && !(logicSkipped))
                                {
                                    MethodHeaderReader.JoinDeclarationLines(ref line, lines, ref lastLineIndex, insideMethod, false, false, currentAccess);
                                }
                            }
                            continue;
                        }
                    }
                    else if ((insideMethod) && !(isFunctionPointer))
                    {
                        if (pass == SourceInfoPassKind.Members)
                        {
                            RegisterThrownType(line);
                        }
                        continue;
                    }

                    string currentTypeName = ScopeTracker.Instance.GetInnermostTypeName();
                    LineType lineType;
                    if (isFunctionPointer | isFunctionPointerTypedef)
                    {
                        lineType = LineType.FunctionPointer;
                    }
                    else
                    {
                        lineType = CPlusCodeAnalysis.GetLineType(line, isStatement, currentTypeName, lines, lineIndex, (pendingDeclaratorType.Length > 0), attributes);
                    }
                    // Only a field declaration may still use the pending declarator type. Any
                    // other kind of line drops it.
                    if (lineType != LineType.FieldDeclaration)
                    {
                        pendingDeclaratorType = "";
                    }
                    if (lineType == LineType.NoCodeConversion)
                    {
                        // A line with no conversion that opens a block switches to method mode, so
                        // its body is skipped like a method body.
                        if (!(insideMethod) && BlockOperations.OpensBlock(line, lines, lineIndex))
                        {
                            insideMethod = true;
                        }
                        continue;
                    }
                    // Set only in the Members pass for out-of-class definitions. The second switch
                    // reads it to skip registering such a method or recording it as an operator.
                    bool headerExcluded = false;

                    // This first switch only reads method-like headers. State changes for every
                    // kind of line happen in the second switch below.
                    switch (lineType)
                    {
                    case LineType.APIDeclaration:
                    case LineType.DeclspecProperty:
                    case LineType.StandardMethodHeader:
                    case LineType.StandardMethodHeaderDeclaration:
                    case LineType.ConstructorMethodHeader:
                    case LineType.ConstructorMethodHeaderDeclaration:
                        if (pass == SourceInfoPassKind.Translational)
                        {
                            if (ConversionHelperMethods.IndexOfWordOutsideLiterals(line, KeywordReplacements.StaticKeyword, 0, true) > -1)
                            {
                                UserTypeInfo staticOwner = ClassMembers.Instance.CurrentType;
                                if (staticOwner != null)
                                {
                                    CPlusCodeAnalysis.GetParameterCounts(line, out int argumentCount, out _);
                                    // A static header is added to the current type. The return
                                    // flag is true when the word void does not appear, so "static
                                    // int count();" gives true and "static void reset();" gives
                                    // false. The first count from GetParameterCounts is passed for
                                    // both count arguments.
                                    staticOwner.AddStaticMember(CPlusCodeAnalysis.GetMethodName(line), ConversionHelperMethods.IndexOfWordOutsideLiterals(line, KeywordReplacements.VoidKeyword, 0, true) == -1, argumentCount, argumentCount, false, NameSource.UserCode, (currentAccess == KeywordReplacements.PrivateKeyword), ScopeTracker.Instance.HasTemplateParametersInScope);
                                }
                            }
                        }
                        else if (pass == SourceInfoPassKind.Members)
                        {
                            // When the target is C#, headers containing "void set" as a word are
                            // left alone here. Other targets always go on.
                            if (!(TargetLanguage.IsCSharp) || ConversionHelperMethods.IndexOfWordOutsideLiterals(line, KeywordReplacements.VoidKeyword + " set", 0, true) <= -1)
                            {
                                // Pure virtual declarations skip the out-of-class check. If the
                                // check excludes the header, the break leaves the outer switch,
                                // and the second switch then runs with headerExcluded set.
                                if (!(CPlusCodeAnalysis.IsPureVirtualDeclaration(line)))
                                {
                                    switch (lineType)
                                    {
                                        case LineType.StandardMethodHeader:
                                        case LineType.ConstructorMethodHeader:
                                        case LineType.DeclspecProperty:
                                            headerExcluded = CPlusCodeAnalysis.IsOutOfClassMemberDefinition(line, ScopeTracker.Instance.OpenTypeCount);
                                            break;
                                    }
                                    if (headerExcluded)
                                    {
                                        break;
                                    }
                                }
                                bool skipLine;
                                bool stopProcessing = false;
                                string returnType;
                                bool isConstMethod = false;
                                bool isConstructor = false;
                                try
                                {
                                    // Joining the parameter lines may change lineType, so the
                                    // constructor test comes after the join.
                                    MethodHeaderReader.JoinParameterListLines(ref line, ref lineType, lines, lineIndex);
                                    isConstructor = ((lineType == LineType.ConstructorMethodHeader) || (lineType == LineType.ConstructorMethodHeaderDeclaration));
                                    bool isPureVirtual = false;
                                    bool isVirtualMethod = false;
                                    if (isConstructor)
                                    {
                                        MethodHeaderReader.ReadConstructorHeader(ref line, lineType, false, lines, ref lineIndex, out _, null, currentTypeName, currentNamespace, attributes, out _, out skipLine, out returnType, null, out _, null);
                                    }
                                    else
                                    {
                                        MethodHeaderReader.ReadMethodHeader(ref line, ref lineType, false, lines, ref lineIndex, null, ref lastLineIndex, isStatement, currentTypeName, pendingDeclaratorType, attributes, currentNamespace, out skipLine, out stopProcessing, out returnType, out bool isVirtual, out _, null, out _, null);
                                        if (!(skipLine) && !(stopProcessing))
                                        {
                                            // A header that still looks like a function pointer
                                            // after reading, such as a function returning a
                                            // function pointer, gets its return part converted
                                            // before the trailing specifiers are read.
                                            if (CPlusCodeAnalysis.IsFunctionPointerDeclaration(line) && CPlusCodeAnalysis.TryExtractNestedParameterList(line, out string pointerText))
                                            {
                                                MethodBodyReader.ConvertFunctionPointerReturnHeader(ref line, ref pointerText, null, lines, lineIndex, ref lastLineIndex, null, currentAccess);
                                            }
                                            MethodHeaderReader.ReadTrailingSpecifiers(ref line, lineType, false, lines, lineIndex, currentTypeName, out stopProcessing, ref returnType, out isConstMethod, isVirtual, out _, out isPureVirtual, out isVirtualMethod);
                                        }
                                    }
                                    // The virtual count is recorded before the skip check, so a
                                    // virtual method is counted even when its line is skipped
                                    // afterwards.
                                    if (isVirtualMethod)
                                    {
                                        UserTypeInfo virtualMethodOwner = ClassMembers.Instance.CurrentType;
                                        if (virtualMethodOwner != null)
                                        {
                                            virtualMethodOwner.RecordVirtualMethod(isPureVirtual);
                                        }
                                    }
                                    // skipLine moves on to the next line without running the
                                    // second switch. stopProcessing only leaves this switch, so
                                    // the second switch still runs.
                                    if (skipLine)
                                    {
                                        continue;
                                    }
                                    if (stopProcessing)
                                    {
                                        break;
                                    }
                                    // The collected lines are not used after the call.
                                    // CollectMethodLines runs for its side effects on the
                                    // registries and takes lineIndex by ref, so it can move the
                                    // loop past the lines it consumed.
                                    List<string> methodLines = new List<string>();
                                    bool isStaticMember = ConversionHelperMethods.IndexOfOutsideLiterals(line, KeywordReplacements.StaticKeyword, 0, true) > -1;
                                    // The pending template parameters apply only while this member
                                    // is read. They are then cleared from both the tracker and the
                                    // local variable.
                                    ScopeTracker.Instance.SetMemberTemplateParameters(templateParameters);
                                    templateParameters = null;
                                    string headerLine = line;
                                    string propertyComment = "";
                                    if (lineType == LineType.DeclspecProperty)
                                    {
                                        int propertyIndex = ConversionHelperMethods.IndexOfWordOutsideLiterals(line, "__property ", 0, true);
                                        // The trailing comment becomes the property comment only
                                        // when one exists. In that case "__property " is removed
                                        // from the text handed to the reader, while line itself is
                                        // unchanged.
                                        if (propertyIndex > -1 && trailingComment.Length > 0)
                                        {
                                            propertyComment = trailingComment;
                                            trailingComment = "";
                                            headerLine = headerLine.Remove(propertyIndex, "__property ".Length);
                                        }
                                    }
                                    MethodBodyReader.CollectMethodLines(ref headerLine, null, lines, ref lineIndex, null, returnType, out _, methodLines, currentTypeName, null, isConstMethod, isStaticMember, templateText, out _, isConstructor, true, lineType, currentAccess, false, out _, propertyComment);
                                    ScopeTracker.Instance.ClearMemberTemplateParameters();
                                }
                                catch { }
                            }
                        }
                        break;
                    }

                    // Updates scanning state for every pass: method mode, type, enum and namespace
                    // entry, plus the pass-specific registration of methods, operators, types and
                    // fields.
                    switch (lineType)
                    {
                    case LineType.DeclspecProperty:
                        // A property body is skipped like a method body. The depth counter is not
                        // reset here.
                        insideMethod = true;
                        templateText = "";
                        break;
                    case LineType.StandardMethodHeader:
                    case LineType.ConstructorMethodHeader:
                        // A pure virtual method has no body, so it is recorded on its type without
                        // entering method mode.
                        if (CPlusCodeAnalysis.IsPureVirtualDeclaration(line))
                        {
                            UserTypeInfo declaringType = ClassMembers.Instance.CurrentType;
                            if (declaringType != null)
                            {
                                declaringType.AddPureVirtualMethod(line);
                            }
                            templateText = "";
                        }
                        else
                        {
                            string methodName = CPlusCodeAnalysis.GetMethodName(line);
                            // Destructors are left out: either the line starts with '~' or it
                            // contains "::~". A '~' anywhere else, as in "operator~", still counts
                            // as an ordinary method.
                            if (line.IndexOf('~') == -1 || (!ConversionHelperMethods.StartsWithAtIndex(line, 0, '~', true) && !line.Contains("::~")))
                            {
                                MethodHeaderReader.MoveOpeningBraceToOwnLine(lines, lineIndex);
                                bool isStaticMethod = ConversionHelperMethods.IndexOfOutsideLiterals(line, KeywordReplacements.StaticKeyword, 0, true) > -1;
                                // When SplitOneLineMethod splits a one-line method, the same index
                                // is scanned again; see the existing comment below.
                                if (OneLineMethodSplitter.SplitOneLineMethod(lines, lineIndex, isStaticMethod, null, methodName, currentAccess))
                                {
                                    insideMethod = false;
                                    // Stepping the index back cancels the loop's increment, so the
                                    // same index is read again on the next pass with insideMethod
                                    // cleared. Whatever OneLineMethodSplitter.SplitOneLineMethod did to the lines is therefore
                                    // seen by the ordinary classification path.
                                    lineIndex--;
                                    continue;
                                }
                                ScopeTracker.Instance.SetMemberTemplateParameters(templateParameters);
                                templateParameters = null;
                                insideMethod = true;
                                // Depth 0 combined with method mode means the method's own opening
                                // "{" raises the depth to 1, and its matching "}" ends method
                                // mode.
                                methodBraceDepth = 0;
                                if (pass == SourceInfoPassKind.Translational)
                                {
                                    // An indexer is found only by the exact text "operator []"
                                    // with the space. Otherwise a non-static method whose name
                                    // starts with operator is recorded, and OperatorMemberFound is
                                    // set to true when RecordOperator confirms it.
                                    int indexerPosition = StringSplicer.OrdinalIndexOf(line, "operator []");
                                    if (indexerPosition > -1)
                                    {
                                        UserTypeInfo indexerOwner = ClassMembers.Instance.CurrentType;
                                        if (indexerOwner != null)
                                        {
                                            indexerOwner.RecordIndexer(line, indexerPosition);
                                        }
                                    }
                                    else if (!(headerExcluded) && ConversionHelperMethods.IndexOfWordOutsideLiterals(line, KeywordReplacements.StaticKeyword, 0, true) == -1 && ConversionHelperMethods.StartsWithAtIndex(methodName, 0, KeywordReplacements.OperatorKeyword, false, true))
                                    {
                                        UserTypeInfo operatorOwner = ClassMembers.Instance.CurrentType;
                                        if (operatorOwner != null)
                                        {
                                            operatorOwner.RecordOperator(line, out bool operatorFound);
                                            if (operatorFound)
                                            {
                                                OperatorMemberFound = true;
                                            }
                                        }
                                    }
                                }
                                else if (!(headerExcluded) && pass == SourceInfoPassKind.Members && methodName != "main")
                                {
                                    bool isQualified = false;
                                    int parenthesisIndex = line.IndexOf('(');
                                    if (parenthesisIndex > -1 && Identifiers.GetQualifiedIdentifierAtEnd(line, parenthesisIndex - 1).Contains("::"))
                                    {
                                        isQualified = true;
                                    }
                                    if (!(isQualified))
                                    {
                                        bool registerGlobal;
                                        // A method counts as global only when registerGlobals is
                                        // set and no type is open. The Python target also requires
                                        // that no namespace is open.
                                        if (TargetLanguage.IsPython)
                                        {
                                            registerGlobal = registerGlobals && ScopeTracker.Instance.OpenTypeCount == 0 && ScopeTracker.Instance.OpenNamespaceCount == 0;
                                        }
                                        else
                                        {
                                            registerGlobal = registerGlobals && ScopeTracker.Instance.OpenTypeCount == 0;
                                        }
                                        if (registerGlobal && methodName.Length > 0)
                                        {
                                            CPlusCodeAnalysis.GetParameterCounts(line, out int parameterCount, out int requiredParameterCount);
                                            // The global entry stores the method's package
                                            // together with its required and total parameter
                                            // counts.
                                            GlobalMembers.AddReplacement(methodName, ScopeTracker.Instance.CurrentPackage, true, requiredParameterCount, parameterCount);
                                        }
                                        UserTypeInfo methodOwner = ClassMembers.Instance.CurrentType;
                                        if (methodOwner != null)
                                        {
                                            methodOwner.RegisterMethod(methodName, line, currentAccess);
                                        }
                                    }
                                }
                                templateText = "";
                                ScopeTracker.Instance.ClearMemberTemplateParameters();
                            }
                        }
                        break;
                    // Declarations without a body never enter method mode. Lines starting with '~'
                    // are destructor declarations and are skipped.
                    case LineType.StandardMethodHeaderDeclaration:
                    case LineType.ConstructorMethodHeaderDeclaration:
                        if (!ConversionHelperMethods.StartsWithAtIndex(line, 0, '~', true))
                        {
                            ScopeTracker.Instance.SetMemberTemplateParameters(templateParameters);
                            templateParameters = null;
                            string declaredName = CPlusCodeAnalysis.GetMethodName(line);
                            if (pass == SourceInfoPassKind.Translational)
                            {
                                if (ConversionHelperMethods.IndexOfWordOutsideLiterals(line, KeywordReplacements.StaticKeyword, 0, true) == -1 && ConversionHelperMethods.StartsWithAtIndex(declaredName, 0, KeywordReplacements.OperatorKeyword, false, true))
                                {
                                    UserTypeInfo declarationOwner = ClassMembers.Instance.CurrentType;
                                    if (declarationOwner != null)
                                    {
                                        declarationOwner.RecordOperator(line, out bool declaredOperatorFound);
                                        if (declaredOperatorFound)
                                        {
                                            OperatorMemberFound = true;
                                        }
                                    }
                                }
                            }
                            else if (pass == SourceInfoPassKind.Members)
                            {
                                UserTypeInfo memberOwner = ClassMembers.Instance.CurrentType;
                                if (memberOwner != null)
                                {
                                    memberOwner.RegisterMethod(declaredName, line, currentAccess);
                                }
                            }
                            templateText = "";
                            ScopeTracker.Instance.ClearMemberTemplateParameters();
                        }
                        break;
                    case LineType.ClassHeader:
                    case LineType.StructureHeader:
                    case LineType.UnionHeader:
                        // Default access follows C++: private for a class, public for a struct or
                        // a union.
                        if (lineType == LineType.ClassHeader)
                        {
                            currentAccess = "private";
                        }
                        else
                        {
                            currentAccess = "public";
                        }
                        accessStack.Push(currentAccess);
                        CPlusCodeAnalysis.GetTypeHeaderInfo(line, lineType, out bool isClass, out bool isStruct, out string typeKeyword, out string typeName);
                        if (lineType != LineType.UnionHeader)
                        {
                            // A declarator after the class or struct header is removed from the
                            // line. Unions keep their line as it is.
                            ClassDeclarationConverter.RemoveTrailingDeclaration(ref line, typeKeyword, typeName, out _);
                        }
                        bool skipTypeRegistration = false;
                        // An unnamed union is named "AnonymousStruct" and counted with the struct
                        // counter, and an unnamed class or struct is named "AnonymousClass".
                        // Inside a process-only region the name is not numbered and registration
                        // is skipped. The type scope is still entered, so the closing brace stays
                        // balanced.
                        if (lineType == LineType.UnionHeader)
                        {
                            if (typeName.Length == 0)
                            {
                                typeName = "AnonymousStruct";
                                if (processOnly)
                                {
                                    skipTypeRegistration = true;
                                }
                                else
                                {
                                    anonymousStructCount++;
                                    if (anonymousStructCount > 1)
                                    {
                                        typeName = typeName + anonymousStructCount.ToString();
                                    }
                                }
                            }
                        }
                        else if (typeName.Length == 0)
                        {
                            typeName = "AnonymousClass";
                            if (processOnly)
                            {
                                skipTypeRegistration = true;
                            }
                            else
                            {
                                anonymousClassCount++;
                                if (anonymousClassCount > 1)
                                {
                                    typeName = typeName + anonymousClassCount.ToString();
                                }
                            }
                        }
                        List<BaseTypeReference> baseClasses = new List<BaseTypeReference>();
                        if (lineType == LineType.ClassHeader || lineType == LineType.StructureHeader)
                        {
                            // Base types are parsed only for classes and structs. This also sets
                            // the inheritance kind used below.
                            ClassDeclarationConverter.ConvertBaseTypes(ref line, (lineType == LineType.StructureHeader), baseClasses, out inheritance);
                        }
                        // Paired with PopScope and LeaveType when the type's brace depth returns
                        // to 0. Unions have no base list and get an empty one.
                        typeBraces.PushScope();
                        ScopeTracker.Instance.EnterType(typeName, templateParameters, TypeScopeKind.ClassType, isClass, isStruct, baseClasses);
                        templateParameters = null;
                        if (lineType == LineType.ClassHeader || lineType == LineType.StructureHeader)
                        {
                            // Base names are recorded only in the Translational pass, and not for
                            // private inheritance. The current base types are set in every pass.
                            if (baseClasses.Count > 0 && (inheritance != InheritanceKind.PrivateInheritance))
                            {
                                if (pass == SourceInfoPassKind.Translational)
                                {
                                    foreach (var baseClass in baseClasses)
                                    {
                                        ClassMembers.Instance.AddBaseName(typeName, baseClass.Name);
                                    }
                                }
                            }
                            ScopeTracker.Instance.SetCurrentBaseTypes(baseClasses);
                        }
                        if (!(skipTypeRegistration))
                        {
                            if (pass == SourceInfoPassKind.Translational)
                            {
                                if (lineType == LineType.ClassHeader || lineType == LineType.StructureHeader)
                                {
                                    // Classes and structs are registered with their bases, and
                                    // unions with no bases. Each registration is counted and added
                                    // to the current package's type list.
                                    ClassMembers.Instance.RegisterUserType(typeName, ScopeTracker.Instance.ScopeQualifier, ScopeTracker.Instance.CurrentTypeTemplateParameterCount, UserDefinedTypeKind.ClassicUserDefinedType, baseClasses);
                                }
                                else
                                {
                                    ClassMembers.Instance.RegisterUserType(typeName, ScopeTracker.Instance.ScopeQualifier, ScopeTracker.Instance.CurrentTypeTemplateParameterCount, UserDefinedTypeKind.ClassicUserDefinedType, null);
                                }
                                RegisteredTypeCounts.CountType(UserDefinedTypeKind.ClassicUserDefinedType);
                                NamespaceUsings.AddType(ScopeTracker.Instance.CurrentPackage, typeName);
                            }
                            else if (pass == SourceInfoPassKind.Members)
                            {
                                if (lineType != LineType.UnionHeader)
                                {
                                    // In the Members pass, a non-union type gets a private
                                    // pseudo-member named TargetKeywords.This for itself, and one
                                    // TargetKeywords.Super entry for each base's full name.
                                    ClassMembers.Instance.AddMethod(TargetKeywords.This, true, false, typeName, typeName, false, true, false, UserDefinedTypeKind.ClassicUserDefinedType, false, "", "", 0, false);
                                    foreach (var baseClass in baseClasses)
                                    {
                                        ClassMembers.Instance.AddMethod(TargetKeywords.Super, true, false, typeName, baseClass.FullName, false, true, false, UserDefinedTypeKind.ClassicUserDefinedType, false, "", "", 0, false);
                                    }
                                }
                            }
                            else if (pass == SourceInfoPassKind.BaseClassMembers)
                            {
                                if (lineType == LineType.ClassHeader || lineType == LineType.StructureHeader)
                                {
                                    if (baseClasses != null)
                                    {
                                        // In the BaseClassMembers pass, each base's members are
                                        // copied into the type ClassMembers reports as current.
                                        // Type arguments are passed along so base type parameters
                                        // can be mapped.
                                        foreach (var baseClass in baseClasses)
                                        {
                                            InheritBaseClassMembers(ClassMembers.Instance.CurrentType, baseClass.FullName, baseClass.TypeArgumentCount, baseClass.TypeArguments, inheritance);
                                        }
                                    }
                                }
                            }
                        }
                        templateText = "";
                        break;
                    case LineType.EnumHeader:
                        // An enum pushes a brace scope but does not enter a ScopeTracker type. The
                        // closing brace path relies on this when it skips LeaveType.
                        insideEnum = true;
                        enumName = CPlusCodeAnalysis.GetEnumName(line);
                        bool skipEnumRegistration = false;
                        if (enumName.Length == 0)
                        {
                            enumName = "AnonymousEnum";
                            if (processOnly)
                            {
                                skipEnumRegistration = true;
                            }
                            else
                            {
                                anonymousEnumCount++;
                                if (anonymousEnumCount > 1)
                                {
                                    enumName = enumName + anonymousEnumCount.ToString();
                                }
                            }
                        }
                        typeBraces.PushScope();
                        // The Translational pass registers the enum under its scope-qualified
                        // name, for example "Widget.Color".
                        if (pass == SourceInfoPassKind.Translational && !(skipEnumRegistration))
                        {
                            NamespaceUsings.AddType(ScopeTracker.Instance.CurrentPackage, enumName);
                            string enumQualifier = ScopeTracker.Instance.ScopeQualifier;
                            string qualifiedEnumName;
                            if (enumQualifier.Length > 0)
                            {
                                qualifiedEnumName = enumQualifier + "." + enumName;
                            }
                            else
                            {
                                qualifiedEnumName = enumName;
                            }
                            ClassMembers.Instance.RegisterUserType(enumName, qualifiedEnumName, UserDefinedTypeKind.EnumType, null);
                            RegisteredTypeCounts.CountType(UserDefinedTypeKind.EnumType);
                            // For the Java target, four static members are added to the current
                            // type with these arities: forValue 1, getValue 0, values 0 and
                            // valueOf 1.
                            if (TargetLanguage.IsJava)
                            {
                                UserTypeInfo enumType = ClassMembers.Instance.CurrentType;
                                if (enumType != null)
                                {
                                    enumType.AddStaticMember("forValue", true, 1, 1, false, NameSource.UserCode, false, false);
                                    enumType.AddStaticMember("getValue", true, 0, 0, false, NameSource.UserCode, false, false);
                                    enumType.AddStaticMember("values", true, 0, 0, false, NameSource.UserCode, false, false);
                                    enumType.AddStaticMember("valueOf", true, 1, 1, false, NameSource.UserCode, false, false);
                                }
                            }
                        }
                        // An enum is unscoped unless "enum class" or "enum struct" appears.
                        // Members of an unscoped enum are also registered with EnumValueQualifier.
                        if (ConversionHelperMethods.IndexOfOutsideLiterals(line, KeywordReplacements.EnumKeyword + " " + KeywordReplacements.ClassKeyword, 0, true) == -1 && ConversionHelperMethods.IndexOfOutsideLiterals(line, KeywordReplacements.EnumKeyword + " " + KeywordReplacements.StructKeyword, 0, true) == -1)
                        {
                            unscopedEnum = true;
                        }
                        break;
                    case LineType.NamespaceStatement:
                        // Even an unnamed namespace enters a scope and pushes a brace counter, so
                        // its closing brace balances.
                        currentNamespace = CPlusCodeAnalysis.GetNamespaceName(line);
                        ScopeTracker.Instance.EnterNamespace(currentNamespace);
                        namespaceBraces.PushScope();
                        SeenNamespaces.RecordNamespace(ScopeTracker.Instance.CurrentPackage);
                        if (currentNamespace.Length > 0 && Options.JavaOutputSettings.LowerCasePackages)
                        {
                            // With LowerCasePackages set, a named namespace's package is
                            // registered in dotted form. For example, "outer::inner" becomes
                            // "outer.inner".
                            GlobalEnumMethodRenames.RegisterNamespace(ScopeTracker.Instance.CurrentPackage.Replace("::", "."));
                        }
                        break;
                    case LineType.FieldDeclaration:
                        if (pass == SourceInfoPassKind.Members)
                        {
                            // Only the Members pass reads fields, and extern declarations are
                            // skipped. ReadFieldName uses the pending declarator type, which is
                            // cleared afterwards.
                            if (ConversionHelperMethods.IndexOfOutsideLiterals(line, KeywordReplacements.ExternKeyword, 0, true) <= -1)
                            {
                                FieldDeclarationReader.ReadFieldName(ref line, lines, lineIndex, ref lastLineIndex, currentTypeName, pendingDeclaratorType, out string fieldName, currentAccess, true, out string fieldScope);
                                pendingDeclaratorType = "";
                                if (pass == SourceInfoPassKind.Members)
                                {
                                    bool registerField;
                                    if (TargetLanguage.IsPython)
                                    {
                                        // Global fields follow the same rule as global methods. A
                                        // non-empty fieldScope from ReadFieldName forces
                                        // registration under that scope instead of the current
                                        // package.
                                        registerField = registerGlobals && ScopeTracker.Instance.OpenTypeCount == 0 && ScopeTracker.Instance.OpenNamespaceCount == 0;
                                    }
                                    else
                                    {
                                        registerField = registerGlobals && ScopeTracker.Instance.OpenTypeCount == 0;
                                    }
                                    if (!(registerField) && fieldScope.Length > 0)
                                    {
                                        registerField = true;
                                    }
                                    if (registerField && fieldName.Length > 0)
                                    {
                                        if (fieldScope.Length > 0)
                                        {
                                            GlobalMembers.AddReplacement(fieldName, fieldScope, false, -1, -1);
                                        }
                                        else
                                        {
                                            GlobalMembers.AddReplacement(fieldName, ScopeTracker.Instance.CurrentPackage, false, -1, -1);
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    }
                }
                catch { }
            }
        }
        finally
        {
            // Runs on normal completion, on the cancellation return and on exceptions. It resets
            // WorkingLine and reports elapsed ticks under the "ASIP" label when tracing.
            LineState.WorkingLine = "";
            if (tracing)
            {
                TimingStatistics.DisplayTiming(fileName, Environment.TickCount - startTicks, "ASIP");
            }
        }
    }
    /// <summary>
    /// Registers the type a "class" or "struct" forward declaration names. "class" wins when both
    /// keywords are present. A line with neither keyword, or with no name, registers nothing.
    /// </summary>
    private static void RegisterElaboratedType(string line)
    {
        bool hasClassKeyword = (ConversionHelperMethods.IndexOfWordOutsideLiterals(line, KeywordReplacements.ClassKeyword, 0, true) > -1);
        bool hasStructKeyword = (ConversionHelperMethods.IndexOfWordOutsideLiterals(line, KeywordReplacements.StructKeyword, 0, true) > -1);
        if (hasClassKeyword | hasStructKeyword)
        {
            string keyword;
            if (hasClassKeyword)
            {
                keyword = KeywordReplacements.ClassKeyword;
            }
            else
            {
                keyword = KeywordReplacements.StructKeyword;
            }
            string typeName = CPlusCodeAnalysis.GetNameAfter(line, keyword);
            if (typeName.Length == 0)
            {
                return;
            }
            // The name is qualified with the current scope. For example, "class Impl;" with
            // qualifier "Widget" registers "Widget.Impl".
            string qualifier = ScopeTracker.Instance.ScopeQualifier;
            string qualifiedName;
            if (qualifier.Length > 0)
            {
                qualifiedName = qualifier + "." + typeName;
            }
            else
            {
                qualifiedName = typeName;
            }
            ClassMembers.Instance.RegisterUserType(typeName, qualifiedName, UserDefinedTypeKind.ClassicUserDefinedType, null);
        }
    }
    /// <summary>
    /// Registers each comma-separated member of an enum body line. "Red = 1, Green," splits into
    /// "Red = 1", "Green" and an empty part, and the empty part is skipped. Leading attributes are
    /// removed, and the identifier at the start becomes the member name. Unscoped members are also
    /// recorded with their qualifier, and every member is added as an enum method under the
    /// scope-qualified enum name.
    /// </summary>
    private static void RegisterEnumMembers(string line, string enumName, bool unscoped)
    {
        if (!string.IsNullOrWhiteSpace(line))
        {
            string qualifier = ScopeTracker.Instance.ScopeQualifier;
            List<string> members = ConversionHelperMethods.SplitAtTopLevel(line, ',', false);
            for (int index = 0; index < members.Count; index++)
            {
                string member = members[index].Trim();
                if (member.Length > 0)
                {
                    if (member[0] == '[')
                    {
                        TypeReplacerTransformer.RemoveLeadingAttributes(ref member);
                    }
                    string memberName = Identifiers.GetIdentifierAtStart(member, 0);
                    if (unscoped)
                    {
                        EnumValueQualifier.AddUnscopedMember(enumName, memberName, qualifier);
                    }
                    string qualifiedEnumName;
                    if (ScopeTracker.Instance.ScopeQualifier.Length > 0)
                    {
                        qualifiedEnumName = qualifier + "." + enumName;
                    }
                    else
                    {
                        qualifiedEnumName = enumName;
                    }
                    ClassMembers.Instance.AddEnumMethod(memberName, enumName, qualifiedEnumName);
                }
            }
        }
    }
    /// <summary>
    /// Marks the type of a "throw X(...)" or "throw new X(...)" statement as thrown. A bare
    /// "throw;" is ignored because it does not start with "throw ". The substring after "throw new
    /// " is taken by the length of that literal text.
    /// </summary>
    private static void RegisterThrownType(string line)
    {
        if (ConversionHelperMethods.StartsWithAtIndex(line, 0, "throw ", true, true))
        {
            string typeName;
            if (ConversionHelperMethods.StartsWithAtIndex(line, 0, "throw " + TargetKeywords.New + " ", true, true))
            {
                typeName = Identifiers.GetQualifiedIdentifierAtStart(line.TrimStart().Substring("throw new ".Length), 0);
            }
            else
            {
                typeName = Identifiers.GetQualifiedIdentifierAtStart(line.TrimStart().Substring("throw ".Length), 0);
            }
            // Only a valid identifier is resolved. If a '<' follows the name, its type arguments
            // are counted, so "throw Failure<int, long>(x);" resolves Failure with arity 2.
            // Without '<' the arity is 0.
            if (typeName.Length > 0 && Identifiers.IsIdentifier(typeName))
            {
                int genericArity = 0;
                int nameEnd = ConversionHelperMethods.IndexOfWordOutsideLiterals(line, typeName, 0, true) + typeName.Length;
                if (nameEnd < line.Length)
                {
                    string rest = line.Substring(nameEnd).Trim();
                    if (rest.StartsWith('<'))
                    {
                        int closingIndex = Brackets.FindClosingAngleBracket(rest, 0);
                        if (closingIndex > 0)
                        {
                            genericArity = TypeArgumentUtilities.CountTypeArguments(rest.Substring(0, closingIndex + 1));
                        }
                    }
                }
                // Names that do not resolve to a registered user type are ignored.
                UserTypeInfo thrownType = ClassMembers.Instance.ResolveUserType(typeName, genericArity);
                if (thrownType != null)
                {
                    thrownType.MarkThrown();
                }
            }
        }
    }
    /// <summary>
    /// Copies members of a base type, and then recursively of that base's own bases, into
    /// derivedType. It stops when the derived type is null, when the base is not registered, or
    /// when the base's simple name equals the derived type's name.
    /// </summary>
    private static void InheritBaseClassMembers(UserTypeInfo derivedType, string baseName, int genericArity, string typeArguments, InheritanceKind inheritance)
    {
        if (derivedType == null)
        {
            return;
        }
        UserTypeInfo baseType = ClassMembers.Instance.FindQualifiedType(baseName, genericArity);
        if (baseType == null)
        {
            return;
        }
        string simpleBaseName = CodeParsing.GetSimpleName(baseName);
        if (derivedType.Name == simpleBaseName)
        {
            return;
        }
        IReadOnlyList<string> typeArgumentList, typeParameters;
        // Type arguments are mapped only for the direct base. For example, class D : B<int> with
        // B's parameter T gives parameters [T] and arguments ["int"]. The recursive calls pass "",
        // so bases further up get no mapping.
        if (typeArguments.Length > 0)
        {
            typeParameters = baseType.TypeParameters;
            typeArgumentList = TypeArgumentUtilities.SplitTypeArguments(typeArguments);
        }
        else
        {
            typeParameters = null;
            typeArgumentList = null;
        }
        // Both the type object and the ClassMembers registry get the inherited members. The
        // registry call is given the scope and package that are current during the scan.
        derivedType.InheritMembersOf(baseType);
        ClassMembers.Instance.InheritBaseMembers(baseType.QualifiedName, typeParameters, typeArgumentList, derivedType.Name, derivedType.TypeParameterCount, ScopeTracker.Instance.NestedTypeName, ScopeTracker.Instance.CurrentPackage, inheritance);
        if (baseType.BaseTypes != null)
        {
            foreach (var baseOfBase in baseType.BaseTypes)
            {
                // Cancellation is checked between bases of a base, so a long chain can stop early.
                if (AppCore.IsCancelled)
                {
                    return;
                }
                InheritBaseClassMembers(derivedType, baseOfBase.FullName, baseOfBase.TypeArgumentCount, "", inheritance);
            }
        }
    }

    /// <summary>
    /// Returns true when code looks like loose statements rather than declarations. The first line
    /// that decides returns right away, trimmed lines of length 1 or less such as braces are
    /// ignored, and true is returned when no line decides. An #include, an attribute, a template
    /// header or an access label all mean declarations.
    /// </summary>
    public static bool IsStatementSnippet(string code)
    {
        List<string> lines = ConversionHelperMethods.BreakIntoLines(code);
        for (int index = 0; index < lines.Count; index++)
        {
            string line = lines[index].Trim();
            if (line.Length > 1)
            {
                if (line[0] == '#')
                {
                    if (StringSplicer.OrdinalStartsWith(line, "#include"))
                    {
                        return false;
                    }
                }
                else if (line[0] == '[')
                {
                    return false;
                }
                else if (CPlusCodeAnalysis.IsTemplateHeader(line))
                {
                    return false;
                }
                else if (!StringSplicer.OrdinalStartsWith(line, CommentWriter.OutputLineComment))
                {
                    if (ContainsAccessLabel(line))
                    {
                        return false;
                    }
                    else
                    {
                        // Control statements, lines starting with "auto " and stream output
                        // through cout mean statements. Function-pointer declarations and using
                        // lines that do not open a block mean declarations.
                        if (CPlusCodeAnalysis.IsControlStatement(line))
                        {
                            return true;
                        }
                        CommentWriter.StripComment(ref line, out string comment);
                        bool isStatement = BlockOperations.OpensBlock(line, lines, index);
                        if (!(isStatement))
                        {
                            if (StringSplicer.OrdinalStartsWith(line, KeywordReplacements.AutoKeyword + " "))
                            {
                                return true;
                            }
                            else if (CPlusCodeAnalysis.IsFunctionPointerDeclaration(line))
                            {
                                return false;
                            }
                            else if (StringSplicer.OrdinalStartsWith(line, "using"))
                            {
                                return false;
                            }
                            else if (StringSplicer.OrdinalStartsWith(line, "std::cout") || StringSplicer.OrdinalStartsWith(line, "cout"))
                            {
                                return true;
                            }
                        }
                        LineType lineType = CPlusCodeAnalysis.GetLineType(line, isStatement, "", lines, index, false, "");
                        if (!(isStatement))
                        {
                            if (lineType == LineType.StandardMethodHeaderDeclaration ||
                                lineType == LineType.ConstructorMethodHeaderDeclaration)
                            {
                                // A prototype-like line ending in ");" is a declaration when any
                                // argument parses as a variable declaration, as in "void draw(int
                                // x);", and a call when none does, as in "draw(a, b);". With empty
                                // parentheses, as in "reset();", it falls through and the check
                                // below returns false.
                                if (StringSplicer.OrdinalEndsWith(line, ");"))
                                {
                                    int openIndex = Brackets.FindOpening(line, line.LastIndexOf(')'));
                                    if (openIndex > -1)
                                    {
                                        string parameterText = Brackets.RawContents(line, openIndex);
                                        if (parameterText.Length > 0)
                                        {
                                            List<string> parameters = ConversionHelperMethods.SplitAtTopLevel(parameterText, ',', false);
                                            for (int parameterIndex = 0; parameterIndex < parameters.Count; parameterIndex++)
                                            {
                                                if (CodeParsing.IsVariableDeclaration(parameters[parameterIndex].Trim() + ";", out _, out _))
                                                {
                                                    return false;
                                                }
                                            }
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                        // A field declaration is a declaration when it is static, or when its
                        // assignment target is qualified with "::", as in "int Widget::count =
                        // 0;". For a subscripted target such as "a[i] = 1", the name before '[' is
                        // used. An unmatched ']' returns true.
                        if (lineType == LineType.FieldDeclaration)
                        {
                            if (ConversionHelperMethods.IndexOfWordOutsideLiterals(line, KeywordReplacements.StaticKeyword, 0, true) > -1)
                            {
                                return false;
                            }
                            int equalsIndex = line.IndexOf('=');
                            // The character after '=' must not be '=', so a comparison such as "x
                            // == y" is not treated as an assignment. A line ending in '=' is still
                            // treated as an assignment.
                            if (equalsIndex > -1 && (equalsIndex + 1 == line.Length || line[equalsIndex + 1] != '='))
                            {
                                string targetName;
                                if (ConversionHelperMethods.PreviousNonWhitespaceCharacter(line, equalsIndex - 1) == ']')
                                {
                                    int bracketIndex = line.LastIndexOf(']', equalsIndex - 1);
                                    int bracketOpen = Brackets.FindOpeningSquareBracket(line, bracketIndex);
                                    if (bracketOpen > -1)
                                    {
                                        targetName = Identifiers.GetQualifiedIdentifierAtEnd(line.Substring(0, bracketOpen), -1);
                                    }
                                    else
                                    {
                                        return true;
                                    }
                                }
                                else
                                {
                                    targetName = Identifiers.GetQualifiedIdentifierAtEnd(line.Substring(0, equalsIndex), -1);
                                }
                                if (targetName.Contains("::"))
                                {
                                    return false;
                                }
                            }
                        }
                        else if (lineType != LineType.NoCodeConversion)
                        {
                            return false;
                        }
                    }
                }
            }
        }
        return true;
    }
    /// <summary>
    /// A line with no ':' is rejected quickly. Otherwise it is true when "public:", "private:" or
    /// "protected:" appears as a word outside literals.
    /// </summary>
    private static bool ContainsAccessLabel(string line)
    {
        if (line.IndexOf(':') == -1)
        {
            return false;
        }
        if (ConversionHelperMethods.IndexOfWordOutsideLiterals(line, KeywordReplacements.PublicKeyword + ":", 0, true) > -1 ||
            ConversionHelperMethods.IndexOfWordOutsideLiterals(line, KeywordReplacements.PrivateKeyword + ":", 0, true) > -1 ||
            ConversionHelperMethods.IndexOfWordOutsideLiterals(line, KeywordReplacements.ProtectedKeyword + ":", 0, true) > -1)
        {
            return true;
        }
        return false;
    }
}
