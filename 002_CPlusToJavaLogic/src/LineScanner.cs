// LineScanner is the line scanner CodeParsing = CodeParsing (its members ConvertPointerMemberAccess, IsEmptiedLine and NextCodeLineSkippingDirectives are ids of that class).
global using LineScanner = CodeParsing;
