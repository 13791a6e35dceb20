/*
 * Converts each file of a project in turn and collects the output as ConvertedFile entries, then
 * adds the Globals classes, a DefineConstants file and stub classes. Each source file goes through
 * preprocessing, macro expansion, four analysis passes, conversion and formatting, with
 * AppCore.IsCancelled checked between stages. Globals, DefineConstants and StubClasses are static
 * state filled by the per-file stages, so they are read only after the loop. ConversionState marks
 * the run as active and is cleared in the finally block, even on cancel or error.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

internal sealed class ProjectConverter
{
    private readonly string sourceFolder;
    private readonly string targetFolder;
    /// <summary>
    /// Keyed by source path, with the file's code as the value. Convert empties the dictionary once
    /// every file has been handled.
    /// </summary>
    private readonly Dictionary<string, string> sourceFiles;
    private readonly Dictionary<string, Encoding> sourceEncodings;
    /// <summary>
    /// Passed to the preprocessor to pick out the process-only code of each file.
    /// </summary>
    private readonly Dictionary<string, string> processOnlyDefinitions;

    /// <summary>
    /// Filled in order: converted source files, then one Globals file per package, then
    /// DefineConstants, then stubs. Entries already added stay when the run is cancelled part way.
    /// </summary>
    public List<ConvertedFile> ConvertedFiles { get; } = new List<ConvertedFile>();

    public ProjectConverter(string sourceFolder, string targetFolder, Dictionary<string, string> sourceFiles, Dictionary<string, Encoding> sourceEncodings, Dictionary<string, string> processOnlyDefinitions)
    {
        this.sourceFolder = sourceFolder;
        this.targetFolder = targetFolder;
        this.sourceFiles = sourceFiles;
        this.sourceEncodings = sourceEncodings;
        this.processOnlyDefinitions = processOnlyDefinitions;
    }

    public async Task Convert()
    {
        ConversionState.IsConverting = true;
        ConversionCleanup.Reset();
        // Shared by every GetTargetPath call in this run, for source files and stubs alike.
        List<string> usedTargetPaths = new List<string>();
        // Each package whose Globals class a source file's code went into, with that file.
        List<KeyValuePair<string, string>> globalsSources = new List<KeyValuePair<string, string>>();
        try
        {
            foreach (string sourcePath in sourceFiles.Keys)
            {
                // A cancel returns at once, leaving earlier files in ConvertedFiles and the source
                // dictionary not cleared.
                if (AppCore.IsCancelled)
                {
                    return;
                }
                await Task.Delay(5);
                ConversionState.CurrentFile = sourcePath;
                FileConversionState.Reset();
                string fileName = Path.GetFileName(sourcePath);
                string code = sourceFiles[sourcePath];
                // Snapshot of each package's globals code before this file is converted. Comparing
                // it afterwards shows which packages this file added to.
                Dictionary<string, string> globalsBefore = Globals.Packages.ToDictionary(package => package, Globals.GetCode);
                string processOnlyCode = Preprocessor.GetProcessOnlyCode(code, processOnlyDefinitions);
                if (processOnlyCode.Length > 0)
                {
                    // The process-only code goes ahead of the file's code between two marker line
                    // comments, so it passes through the same stages.
                    code = string.Concat(new string[] { CommentSyntax.LineComment, "Dorbevo Process Only Start\r\n", processOnlyCode, "\r\n", CommentSyntax.LineComment, "Dorbevo Process Only End\r\n", code });
                }
                bool hasDirectives = false;
                SymbolTable symbols = new SymbolTable();
                MacroTable macros = new MacroTable();
                // The preprocessor sets hasDirectives, which is later passed to the Bodies pass
                // and the converter. The symbol and macro tables made here also go to the
                // converter.
                code = Preprocessor.Process(code, false, false, fileName, ref hasDirectives, symbols, macros);
                if (AppCore.IsCancelled)
                {
                    return;
                }
                code = Preprocessor.ExpandMacros(code, fileName);
                if (AppCore.IsCancelled)
                {
                    return;
                }
                // The four passes run in a fixed order, Types, Members, Bodies and then Usages,
                // each over the same expanded code.
                Analyzer.Analyze(code, AnalysisPass.Types, false, false, fileName);
                if (AppCore.IsCancelled)
                {
                    return;
                }
                Analyzer.Analyze(code, AnalysisPass.Members, false, false, fileName);
                if (AppCore.IsCancelled)
                {
                    return;
                }
                Analyzer.Analyze(code, AnalysisPass.Bodies, false, hasDirectives, fileName);
                if (AppCore.IsCancelled)
                {
                    return;
                }
                Analyzer.Analyze(code, AnalysisPass.Usages, false, false, fileName);
                if (AppCore.IsCancelled)
                {
                    return;
                }
                code = CodeConverter.Convert(code, false, false, false, hasDirectives, fileName, symbols, macros);
                if (AppCore.IsCancelled)
                {
                    return;
                }
                code = CodeFormatter.Format(code, fileName, false).TrimStart('\n', '\r');
                // A source joined with a header is credited to both, header first, so the output
                // file and any globals it fed list both paths.
                List<string> sourcePaths = SourceReader.JoinedHeaders.TryGetValue(sourcePath, out string header) ? new List<string> { header, sourcePath } : new List<string> { sourcePath };
                foreach (string package in Globals.Packages)
                {
                    // A package missing from the snapshot is compared against null, so a package
                    // first created by this file is recorded as changed unless its code is null.
                    if (globalsBefore.GetValueOrDefault(package) != Globals.GetCode(package))
                    {
                        globalsSources.AddRange(sourcePaths.Select(path => new KeyValuePair<string, string>(package, path)));
                    }
                }
                // A file whose converted code is empty or whitespace gets no output file, though
                // its globals contributions are still recorded above.
                if (!string.IsNullOrWhiteSpace(code))
                {
                    ConvertedFiles.Add(new ConvertedFile(code, GetEncoding(sourceEncodings, sourcePath), ProjectFiles.GetTargetPath(sourcePath, sourceFolder, targetFolder, usedTargetPaths)));
                    ConvertedFiles[^1].SourcePaths.AddRange(sourcePaths);
                }
            }
            sourceFiles.Clear();

            if (Globals.HasGlobals)
            {
                foreach (string package in Globals.Packages)
                {
                    StringBuilder globalsClass = Globals.BuildClass(CodeFormatter.Format(Globals.GetCode(package), "Globals", false).TrimStart('\n', '\r'));
                    string globalsPath;
                    // An empty package name puts Globals directly in the target folder. Any other
                    // name becomes a subfolder, giving targetFolder, then the package name, then
                    // Globals plus the target extension.
                    if (package.Length == 0)
                    {
                        globalsPath = targetFolder + Path.DirectorySeparatorChar + "Globals" + Product.TargetExtension;
                    }
                    else
                    {
                        globalsPath = targetFolder + Path.DirectorySeparatorChar + package + Path.DirectorySeparatorChar + "Globals" + Product.TargetExtension;
                    }
                    ConvertedFiles.Add(new ConvertedFile(globalsClass.ToString(), new UTF8Encoding(UserSettings.WriteByteOrderMark), globalsPath));
                    // Lists the source paths recorded as having changed this package's globals.
                    ConvertedFiles[^1].SourcePaths.AddRange(globalsSources.Where(source => source.Key == package).Select(source => source.Value));
                }
            }

            string constants = DefineConstants.ConvertedCode;
            if (constants.Length > 0)
            {
                constants = CodeFormatter.Format(constants, "DefineConstants", false).TrimStart('\n', '\r');
                string constantsPath = targetFolder + Path.DirectorySeparatorChar + "DefineConstants" + Product.TargetExtension;
                ConvertedFiles.Add(new ConvertedFile(constants, new UTF8Encoding(UserSettings.WriteByteOrderMark), constantsPath));
            }

            foreach (string className in StubClasses.ClassNames)
            {
                if (AppCore.IsCancelled)
                {
                    return;
                }
                // For the name a.b.Stub, the last dot splits it into the package a.b, written as a
                // package line, and the class Stub. A name with no dot gets no package line.
                int lastDot = className.LastIndexOf('.');
                string simpleName;
                string stubCode = "";
                if (lastDot > -1)
                {
                    simpleName = className.Substring(lastDot + 1);
                    string packageName = className.Substring(0, lastDot);
                    stubCode = stubCode + "package " + packageName + ";";
                    stubCode += "\r\n";
                }
                else
                {
                    simpleName = className;
                }
                stubCode = stubCode + "\r\npublic class " + simpleName;
                stubCode += "\r\n{";
                StubClasses.AppendMethods(ref stubCode, className, "");
                stubCode += "\r\n}";
                string formattedStub = CodeFormatter.Format(stubCode, "", false).TrimStart('\n', '\r');
                // A fake ".h" path under the source folder lets GetTargetPath map the stub like a
                // real header, so the stub "a.b.Stub" is written to "a.b.Stub" plus the target
                // extension in the target folder.
                string stubPath = ProjectFiles.GetTargetPath(sourceFolder + Path.DirectorySeparatorChar + className + ".h", sourceFolder, targetFolder, usedTargetPaths);
                ConvertedFiles.Add(new ConvertedFile(formattedStub, new UTF8Encoding(UserSettings.WriteByteOrderMark), stubPath));
            }
            // Cleared only after every stub is written, so a cancel inside the loop leaves
            // StubClasses filled.
            StubClasses.Clear();
        }
        finally
        {
            ConversionState.IsConverting = false;
            ConversionState.CurrentFile = null;
        }
    }

    /// <summary>
    /// Falls back to UTF-8, with a byte order mark as the user setting says, for a path with no
    /// recorded encoding.
    /// </summary>
    private static Encoding GetEncoding(Dictionary<string, Encoding> encodings, string filePath)
    {
        if (encodings.TryGetValue(filePath, out Encoding encoding))
        {
            return encoding;
        }
        return new UTF8Encoding(UserSettings.WriteByteOrderMark);
    }
}
