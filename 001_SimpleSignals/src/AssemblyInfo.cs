using System.Reflection;

[assembly: AssemblyVersion("1.4.3.3899")]
