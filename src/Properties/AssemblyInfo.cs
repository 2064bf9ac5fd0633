using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("SqlMyTunes for iTunes")]
[assembly: AssemblyDescription("Exports an iTunes library into Microsoft SQL Server and applies what SQL returns back to iTunes.")]
#if DEBUG
[assembly: AssemblyConfiguration("Debug")]
#else
[assembly: AssemblyConfiguration("Release")]
#endif
[assembly: AssemblyProduct("SqlMyTunes for iTunes")]
[assembly: ComVisible(false)]
[assembly: AssemblyVersion("1.2.5.0")]
[assembly: AssemblyFileVersion("1.2.5.0")]
[assembly: InternalsVisibleTo("SqlMyTunesiTunes.Tests")]
