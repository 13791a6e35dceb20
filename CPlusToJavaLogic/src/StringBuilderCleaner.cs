// StringBuilderCleaner is another name for the string helper class StringSplicer.
global using StringBuilderCleaner = StringSplicer;
