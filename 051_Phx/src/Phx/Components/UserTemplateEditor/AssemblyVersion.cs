using System.IO;
using System.Reflection;

namespace Phx.Components.UserTemplateEditor
{
    /// <summary>
    /// The build of the UserTemplateEditor program as its window shows it: the build stream with
    /// its status and the build date of this program's assembly.
    /// </summary>
    internal static class AssemblyVersion
    {
        private static readonly Assembly ProgramAssembly = typeof(AssemblyVersion).Assembly;

        /// <summary>The build stream ("RELEASE" for a release build); empty when the assembly names none.</summary>
        public static string Stream => ProgramAssembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion ?? string.Empty;

        /// <summary>The build date (the date of the program file).</summary>
        public static string Date => File.GetLastWriteTime(ProgramAssembly.Location).ToShortDateString();
    }
}
