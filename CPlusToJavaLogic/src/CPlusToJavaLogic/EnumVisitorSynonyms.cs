// The enum visitor and the final pass name existing classes in their own words (same members).
global using TypeNameExtractor = CPlusToJavaLogic.CPlusCodeAnalysis;
global using MethodOrVarTypeOrDelegateConverter = Identifiers;
global using TypeConverterBase = ContainerConversion;
global using IdentifierRenamer = CPlusToJavaLogic.ClassMembers;
global using LexerGenerator = TargetKeywords;
