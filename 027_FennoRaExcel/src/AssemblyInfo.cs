using System.Reflection;

[assembly: AssemblyVersion("4.0.20141.391")]
[assembly: AssemblyFileVersion("4.0.20141.391")]
