using System.IO;
using System.Reflection;

namespace Phx.Components.DxfImport
{
    /// <summary>
    /// The version of the DxfImport program as its main window shows it: the version number of the
    /// code base, and the build status, suite name and date of this program's assembly.
    /// </summary>
    internal static class VersionStatus
    {
        private static readonly Assembly ProgramAssembly = typeof(VersionStatus).Assembly;

        /// <summary>The version number, e.g. "2.10.0.1".</summary>
        public static string Numeric => Phx.Version.VERSION;

        /// <summary>The build stream with its status ("RELEASE" for a release build); empty when the assembly names none.</summary>
        public static string StringWithStatus => ProgramAssembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion ?? string.Empty;

        /// <summary>The name of the suite the program belongs to.</summary>
        public static string SuiteVersion => ProgramAssembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? string.Empty;

        /// <summary>The build date (the date of the program file).</summary>
        public static string DateTime => File.GetLastWriteTime(ProgramAssembly.Location).ToShortDateString();
    }
}
