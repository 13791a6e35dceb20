// NumericLiteralHelper is the numeric literal class _g1384 (its members _g1417 and _g1423 are ids of that class).
global using NumericLiteralHelper = _g1384;
