/*
 * Supplies the event log name shared by the shell extensions and an AssemblyResolve handler that
 * finds missing assemblies under an install folder recorded in the machine registry. The handler
 * reads that folder, searches it recursively for a DLL whose file name and full assembly name both
 * match the request, and loads the first match.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;

namespace Phx.Components.Tools.ExplorerExtensions
{
    class Utility
    {
        public const string LogName = "Cps.ExplorerExtension";

        #region Methodes

        internal Assembly CurrentDomain_AssemblyResolve(
            object sender,
            ResolveEventArgs args)
        {
            Assembly assembly = null;

            const string canonicalFormat = @"Software\VELVOVAN MELLAVIO R&D GmbH\InstallRoot";

            // Opens the registry view that matches the OS bitness. If the key is absent, the
            // handler returns null and the runtime reports the original load failure.
            var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32)
                .OpenSubKey(canonicalFormat);
            if (key != null)
            {
                EventLog log = new EventLog(LogName);
                log.Source = LogName;
                log.WriteEntry("CurrentDomain_AssemblyResolve " + args.Name, EventLogEntryType.Information);

                string path = key.GetValue("Path").ToString();
                List<FileInfo> fileInfos = SearchFilesByName(path, args.Name);
                if (fileInfos.Count > 0)
                {
                    assembly = Assembly.LoadFrom(fileInfos.First().FullName);
                }
            }
            return assembly;
        }

        #endregion Methodes

        #region private Methodes

        private List<FileInfo> SearchFilesByName(string directoryPath, string fileName)
        {
            string fileName1 = fileName.Substring(0, fileName.IndexOf(",", StringComparison.Ordinal)) + ".dll";
            DirectoryInfo dir = new DirectoryInfo(directoryPath);
            // GetAssemblyName reads each candidate's manifest without loading it, and only an
            // exact ordinal match on the full display name is kept.
            return dir
                .EnumerateFiles("*.dll", SearchOption.AllDirectories)
                .Where(p => p.Name == fileName1 && AssemblyName.GetAssemblyName(p.FullName).FullName == fileName).ToList();
        }

        #endregion private Methodes
    }
}
