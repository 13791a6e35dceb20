// StringBuilderCleaner is the string class _g1675 = StringSplicer; _g1699 is one of its member ids.
global using StringBuilderCleaner = StringSplicer;
