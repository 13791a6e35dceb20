// LineScanner is the line scanner _g1869 = CodeParsing (its members _g1903, _g1915 and _g1924 are ids of that class).
global using LineScanner = CodeParsing;
