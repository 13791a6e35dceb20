// LineScanner is CodeParsing where it scans lines (ConvertPointerMemberAccess, IsEmptiedLine and NextCodeLineSkippingDirectives).
global using LineScanner = CodeParsing;
