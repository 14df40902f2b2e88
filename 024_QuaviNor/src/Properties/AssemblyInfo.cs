using System.Runtime.CompilerServices;

// The sample's forms (PanoramaPrintSample.exe) use the internal CommonDef module built here.
[assembly: InternalsVisibleTo("PanoramaPrintSample")]
