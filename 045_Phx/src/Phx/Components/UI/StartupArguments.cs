using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.UI
{
    /// <summary>
    /// The arguments the program was started with, as the programs start each other
    /// (ProcessStarter.StartPhxApp): an option is "-" and a <see cref="StartOptions"/> name, its
    /// value follows after the first ":" ("-knittingelement:&lt;id&gt;"); any other argument is a
    /// file ("&lt;file&gt; -ImportDxf", "-newmcjacquardselection &lt;file&gt;").<br />
    /// Read from the process command line on first use.
    /// </summary>
    public static class StartupArguments
    {
        private static Dictionary<StartOptions, string> options;
        private static List<string> files;

        /// <summary>
        /// The arguments that are no option, in their order.
        /// </summary>
        public static IReadOnlyList<string> Files
        {
            get
            {
                EnsureRead();
                return files;
            }
        }

        /// <summary>
        /// Whether the program was started with the option (under any of its names).
        /// </summary>
        public static bool IsOption(StartOptions option)
        {
            EnsureRead();
            return options.ContainsKey(option);
        }

        /// <summary>
        /// The value given after "-option:", empty when the option has none, null when the
        /// program was not started with the option.
        /// </summary>
        public static string GetOptionValue(StartOptions option)
        {
            EnsureRead();
            return options.TryGetValue(option, out string value) ? value : null;
        }

        /// <summary>
        /// Reads the given arguments (without the program path) in place of the command line.
        /// </summary>
        public static void Read(IEnumerable<string> arguments)
        {
            var readOptions = new Dictionary<StartOptions, string>();
            var readFiles = new List<string>();
            string[] names = Enum.GetNames(typeof(StartOptions));
            foreach (string argument in arguments)
            {
                if (argument.Length > 1 && argument[0] == '-')
                {
                    int separator = argument.IndexOf(':');
                    string name = separator < 0 ? argument.Substring(1) : argument.Substring(1, separator - 1);
                    string known = names.FirstOrDefault(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
                    if (known != null)
                    {
                        readOptions[(StartOptions)Enum.Parse(typeof(StartOptions), known)] = separator < 0 ? string.Empty : argument.Substring(separator + 1);
                    }
                }
                else
                {
                    readFiles.Add(argument);
                }
            }

            files = readFiles;
            options = readOptions;
        }

        private static void EnsureRead()
        {
            if (options == null)
            {
                Read(Environment.GetCommandLineArgs().Skip(1));
            }
        }
    }
}
