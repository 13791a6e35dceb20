global using OriginalImplDataRecoverer = OrphanedMethods;
global using StubClasses = OrphanedMethods;
