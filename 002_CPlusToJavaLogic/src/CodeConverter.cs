// TEMPORARY until issue 5 lands
internal static partial class CodeConverter { public static string Convert(string code, bool a, bool b, bool declarationOnly, bool hasDirectives, string fileName, SymbolTable symbols, MacroTable macros) => code; }
