// The tests call the internal language import/export and the logger.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("lanlevex.Tests")]
