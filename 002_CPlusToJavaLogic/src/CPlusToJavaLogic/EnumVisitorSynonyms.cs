// The enum visitor and the final pass name existing classes in their own words (same member ids).
global using TypeNameExtractor = CPlusToJavaLogic.CPlusCodeAnalysis;
global using MethodOrVarTypeOrDelegateConverter = Identifiers;
global using TypeConverterBase = ContainerConversion;
global using IdentifierRenamer = CPlusToJavaLogic.ClassMembers;
global using GlobalEnumMethodRenames = _g1023;
global using LexerGenerator = _g1191;
global using RecordTypeConverter = _g1292;
