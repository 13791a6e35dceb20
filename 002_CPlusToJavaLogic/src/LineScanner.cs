// LineScanner is the line scanner CodeParsing (its members ConvertPointerMemberAccess, IsEmptiedLine and NextCodeLineSkippingDirectives).
global using LineScanner = CodeParsing;
