using System.IO;
using System.Reflection;

namespace KnitExplorer
{
	/// <summary>
	/// The version of the KnitExplorer program as its main window shows it: the version number of
	/// the code base, and the build stream, release name and build date of this program's assembly.
	/// </summary>
	internal static class AssemblyInfo
	{
		private static readonly Assembly ProgramAssembly = typeof(AssemblyInfo).Assembly;

		/// <summary>The version number, e.g. "2.10.0.1".</summary>
		public static string AssemblyFileVersion => Phx.Version.VERSION;

		/// <summary>The build stream ("RELEASE" for a release build); empty when the assembly names none.</summary>
		public static string SubStream => ProgramAssembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion ?? string.Empty;

		/// <summary>The name of the release the program belongs to.</summary>
		public static string ReleaseVersion => ProgramAssembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? string.Empty;

		/// <summary>The build date (the date of the program file).</summary>
		public static string BuildDate => File.GetLastWriteTime(ProgramAssembly.Location).ToShortDateString();
	}
}
