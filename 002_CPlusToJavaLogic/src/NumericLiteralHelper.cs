// NumericLiteralHelper is the numeric literal class NumericLiteralHelper (its members ConvertNumericLiterals and NextEnumeratorValue are ids of that class).
