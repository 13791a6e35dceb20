/// <summary>
/// Converts one piece of code into the text held in Result. It runs the same preprocess, macro,
/// analysis, convert and format stages as a project conversion, with the preprocessor's snippet
/// flag set. Globals code from every package and the DefineConstants output are appended to the
/// converted code before formatting, and then cleanup and the helper files are applied.
/// ConversionState.IsConverting is set for the duration and cleared in finally. When a stage is
/// cancelled, Result keeps its earlier value, which is empty for a new instance.
/// </summary>
internal sealed class SnippetConverter
{
    /// <summary>
    /// Passed to the preprocessor and the formatter to mark the code as a fragment rather than a
    /// whole file.
    /// </summary>
    private readonly bool isFragment;
    private readonly bool hasDirectives;
    private readonly string fileName = "";
    private readonly string sourceCode = "";

    public string Result { get; private set; } = "";

    public SnippetConverter(string sourceCode, bool isFragment, string fileName, bool hasDirectives)
    {
        this.sourceCode = sourceCode;
        this.isFragment = isFragment;
        this.fileName = fileName;
        this.hasDirectives = hasDirectives;
    }

    public void Convert()
    {
        ConversionState.IsConverting = true;
        try
        {
            bool declarationOnly = false;
            // A local copy, since the preprocessor may set it through ref while the field is
            // readonly.
            bool directives = hasDirectives;
            SymbolTable symbols = new SymbolTable();
            MacroTable macros = new MacroTable();
            string code = sourceCode;
            // Empty input skips preprocessing and analysis but still goes through the converter,
            // with declarationOnly left false.
            if (code.Length > 0)
            {
                code = Preprocessor.Process(code, true, isFragment, fileName, ref directives, symbols, macros);
                if (AppCore.IsCancelled)
                {
                    return;
                }
                code = Preprocessor.ExpandMacros(code, fileName);
                if (AppCore.IsCancelled)
                {
                    return;
                }
                // Decided once from the expanded code and passed to all four passes and the
                // converter.
                declarationOnly = Analyzer.IsDeclarationOnly(code);
                Analyzer.Analyze(code, AnalysisPass.Types, declarationOnly, false, fileName);
                if (AppCore.IsCancelled)
                {
                    return;
                }
                Analyzer.Analyze(code, AnalysisPass.Members, declarationOnly, false, fileName);
                if (AppCore.IsCancelled)
                {
                    return;
                }
                Analyzer.Analyze(code, AnalysisPass.Bodies, declarationOnly, directives, fileName);
                if (AppCore.IsCancelled)
                {
                    return;
                }
                Analyzer.Analyze(code, AnalysisPass.Usages, declarationOnly, false, fileName);
                if (AppCore.IsCancelled)
                {
                    return;
                }
            }
            code = CodeConverter.Convert(code, false, false, declarationOnly, directives, fileName, symbols, macros);
            if (AppCore.IsCancelled)
            {
                return;
            }
            if (Globals.HasGlobals)
            {
                string globalsCode = "";
                foreach (string package in Globals.Packages)
                {
                    // Packages are separated by one blank line, and the whole block is set off
                    // from the converted code the same way.
                    if (globalsCode.Length > 0)
                    {
                        globalsCode += "\r\n\r\n";
                    }
                    globalsCode += Globals.GetCode(package);
                }
                code = code + "\r\n\r\n" + globalsCode;
            }
            // Appended directly, with no separator.
            code += DefineConstants.ConvertedCode;
            string result = CodeFormatter.Format(code, fileName, isFragment);
            if (AppCore.IsCancelled)
            {
                return;
            }
            ConversionCleanup.Apply(ref result);
            // The helper classes the converted code calls follow it, as the folder conversion writes them beside it.
            HelperFlags.appendActiveHelperFilesToOutput(ref result);
            Result = result;
        }
        finally
        {
            ConversionState.IsConverting = false;
        }
    }
}
