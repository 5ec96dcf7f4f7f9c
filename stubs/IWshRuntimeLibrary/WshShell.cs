// Stand-in for the interop types of the Windows Script Host object model (IWshRuntimeLibrary, the
// COM reference whose types the core embeds). It holds what the installer uses: the shell object
// and the shortcut it creates. The shortcut is made by the system's own "WScript.Shell" object,
// reached late-bound; where that object is not registered (any system but Windows), there is no
// shortcut: CreateShortcut gives null, which the installer checks.

namespace IWshRuntimeLibrary
{
    using System;

    /// <summary>A shell link (.lnk) file; Save writes it.</summary>
    public interface IWshShortcut
    {
        string Arguments { get; set; }

        string Description { get; set; }

        string IconLocation { get; set; }

        string TargetPath { get; set; }

        string WorkingDirectory { get; set; }

        void Save();
    }

    /// <summary>The script host's shell object.</summary>
    public class WshShell
    {
        /// <summary>
        /// Opens (or starts) the shortcut file at <paramref name="pathLink"/>; null where the
        /// system has no script host.
        /// </summary>
        public object CreateShortcut(string pathLink)
        {
            var shellType = OperatingSystem.IsWindows() ? Type.GetTypeFromProgID("WScript.Shell") : null;
            if (shellType == null)
            {
                return null;
            }

            dynamic shell = Activator.CreateInstance(shellType);
            return new Shortcut(shell.CreateShortcut(pathLink));
        }

        private sealed class Shortcut : IWshShortcut
        {
            private readonly dynamic link;

            public Shortcut(dynamic link)
            {
                this.link = link;
            }

            public string Arguments { get => link.Arguments; set => link.Arguments = value; }

            public string Description { get => link.Description; set => link.Description = value; }

            public string IconLocation { get => link.IconLocation; set => link.IconLocation = value; }

            public string TargetPath { get => link.TargetPath; set => link.TargetPath = value; }

            public string WorkingDirectory { get => link.WorkingDirectory; set => link.WorkingDirectory = value; }

            public void Save() => link.Save();
        }
    }
}
