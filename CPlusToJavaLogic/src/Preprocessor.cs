using System.Collections.Generic;

/// <summary>
/// The preprocessing passes under the names the program uses: Process is the first cleanup pass
/// (CP1), ExpandMacros the second (CP2).
/// </summary>
public static class Preprocessor
{
	public static string Process(string code, bool addProgramOptionFlags, bool isFragment, string fileName, ref bool hasDirectives, SymbolTable symbols, MacroTable macros) =>
		CppToJavaConverter.CleanupPassOne(code, addProgramOptionFlags, isFragment, fileName, ref hasDirectives, symbols, macros);

	public static string ExpandMacros(string code, string fileName) => CppToJavaConverter.CleanupPassTwo(code, fileName);

	public static string GetProcessOnlyCode(string code, IReadOnlyDictionary<string, string> codeByNamespace) => CppToJavaConverter.GetImportedCode(code, codeByNamespace);
}

/// <summary>Folder-level preprocessing: splits exported C++ modules before the files are converted.</summary>
public static class SourcePreprocessor
{
	public static void Preprocess(Dictionary<string, string> files, ref Dictionary<string, string> newFiles) => CppToJavaConverter.SplitExportModules(files, out newFiles);
}
