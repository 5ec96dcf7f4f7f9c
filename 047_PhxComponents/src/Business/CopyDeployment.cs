/*
 * Sets up the installed application for the current user and the machine after its files have been
 * copied into place. Start runs a fixed chain of steps behind a progress form, and each step is
 * also public, mostly paired with an Is...Required check, so a caller can run one step alone. The
 * steps create folder trees, write per-user and machine-wide registry values, copy reports, print
 * layouts and plug-in files, unpack a zipped standard repository, carry settings and the customer
 * repository over from earlier versions, and register a shell extension through RegAsm. Every step
 * appends to one shared StringBuilder log, which Done writes to a new file and ShowLog opens.
 * Order matters: later steps copy into folders, or set rights on folders, that InitDirectories
 * creates first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using JetBrains.Annotations;
using Microsoft.Win32;
using Phx.Components.Business.Importers;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.PrintData;
using Phx.Components.Infrastructure;
using IWshRuntimeLibrary;
using Phx.Translation;
using File = System.IO.File;
using Version = Phx.Version;

namespace Phx.Components.Business
{
    /// <summary>
    /// Holds no state besides the shared log text and the name of the log file written by Done, so
    /// one instance can run any mix of steps; each step reads its paths from
    /// ApplicationSettings.Directories and reports success as a bool instead of throwing, except
    /// where an exception is rethrown or escapes.
    /// </summary>
    internal class CopyDeployment : ICopyDeployment
    {
        /// <summary>
        /// Stays null until Done has run; ShowLog opens whatever name was stored by the most recent
        /// call to Done.
        /// </summary>
        private string logFileName;

        /// <summary>
        /// Forms one part of the per-user registry paths built by GetRegistryPath, so changing it
        /// moves where settings are read from and where they are copied to.
        /// </summary>
        public static string ApplicationName
        {
            get
            {
                return "CREATEPLUS";
            }
        }

        /// <summary>
        /// Settings count as installed once a per-user key for the current release line exists,
        /// whatever it holds; only a missing key makes this return true, which matches the early
        /// exit in InstallSettingsOfPreviousVersion.
        /// </summary>
        public bool IsInstallSettingsOfPreviousVersionRequired()
        {
            string registryPath = GetRegistryPath(false);
            // OpenSubKey returns null rather than throwing when the key is absent, and that null
            // is the whole test here.
            RegistryKey key = Registry.CurrentUser.OpenSubKey(registryPath);
            if (key != null)
            {
                key.Close();
                return false;
            }

            return true;
        }

        public bool InstallSettingsOfPreviousVersion()
        {
            return InstallSettingsOfPreviousVersion(null);
        }

        /// <summary>
        /// Copies the top-level values of the newest earlier release's settings key into a new key
        /// for the current release line; subkeys are not copied. It returns true on every path,
        /// including when nothing is found, so Start never stops at this step on a missing source.
        /// </summary>
        private bool InstallSettingsOfPreviousVersion([CanBeNull] CopyDeploymentForm form)
        {
            string registryCurrentVersionPath = GetRegistryPath(false);
            RegistryKey currentVersionKey = Registry.CurrentUser.OpenSubKey(registryCurrentVersionPath);
            // An existing key for the current release line means the user already has settings for
            // this release, and copying over it would overwrite them, so the method ends here.
            if (currentVersionKey != null)
            {
                currentVersionKey.Close();
                return true;
            }

            form?.SetMessage("Copy settings from previous version");

            logContext.AppendLine("Copy settings from previous version");

            // searching 
            string previousVersion = GetPreviousVersionForSettings();
            // No earlier release key was found, so the current release starts with no copied
            // settings and without a current key being created.
            if (string.IsNullOrEmpty(previousVersion))
            {
                logContext.AppendLine("no relevant version found to import settings");
                return true;
            }

            form?.SetMessage($"Copy settings from previous version: {previousVersion}");
            logContext.AppendLine("version for import settings: " + previousVersion);

            // previous version
            string registryPreviousPath = GetRegistryPath(true) + "\\" + previousVersion;
            // The source key sits one level below the version-independent Storage key and is named
            // by the release string that GetPreviousVersionForSettings picked.
            RegistryKey previousVersionKey = Registry.CurrentUser.OpenSubKey(registryPreviousPath);
            if (previousVersionKey != null)
            {
                // CreateSubKey opens the key if it exists and creates it otherwise, so this is
                // also the point where the current release key first appears, which later makes
                // IsInstallSettingsOfPreviousVersionRequired return false.
                RegistryKey key = Registry.CurrentUser.CreateSubKey(GetRegistryPath(false));
                if (key != null)
                {
                    // Each value keeps its original RegistryValueKind, so a DWORD stays a DWORD
                    // and a multi-string stays a multi-string in the new key.
                    foreach (string name in previousVersionKey.GetValueNames())
                    {
                        RegistryValueKind valueKind = previousVersionKey.GetValueKind(name);
                        object value = previousVersionKey.GetValue(name);
                        // GetValue returns null for a value that vanished between listing and
                        // reading; such names are skipped instead of passed to SetValue.
                        if (value != null)
                        {
                            key.SetValue(name, value, valueKind);
                        }
                    }

                    key.Close();
                }

                previousVersionKey.Close();
            }

            return true;
        }

        /// <summary>
        /// With true it returns the Storage key shared by all releases; with false it appends
        /// Version.ReleaseLine, giving the key that holds one release line's settings, a child of
        /// the shared key.
        /// </summary>
        private string GetRegistryPath(bool isVersionIndependend)
        {
            if (isVersionIndependend)
            {
                return "SOFTWARE\\Dalranix\\" + ApplicationName + "\\Storage";
            }

            return "SOFTWARE\\Dalranix\\" + ApplicationName + "\\Storage\\" + Version.ReleaseLine;
        }

        /// <summary>
        /// Scans the subkeys of the shared Storage key and returns the one that Version.Compare
        /// ranks highest among the allowed candidates, or null when none qualify. Names starting
        /// with "0" are ignored. When the running major version is 0 every remaining name is a
        /// candidate; otherwise only names that compare at or below the current release line, which
        /// can include the current line itself.
        /// </summary>
        [CanBeNull]
        private string GetPreviousVersionForSettings()
        {
            string registryCurrentVersionPath = GetRegistryPath(true);
            // "0.0" serves as the starting low mark: any candidate that Version.Compare ranks
            // above it replaces it, and if it survives the loop no candidate was found.
            string previousVersion = "0.0";
            RegistryKey key = Registry.CurrentUser.OpenSubKey(registryCurrentVersionPath);
            if (key != null)
            {
                // ToArray takes a snapshot of the filtered names before the loop, so the key is
                // only read once.
                foreach (string versionString in
                         key.GetSubKeyNames().Where((name) => { return !name.StartsWith("0"); }).ToArray())
                {
                    // With major version 0 the upper limit is dropped, so every subkey not
                    // starting with "0" can be chosen, even one that ranks above the running
                    // release line.
                    if (Version.MajorVersionNumber == 0 ||
                        Version.Compare(versionString, Version.ReleaseLine) <= 0)
                    {
                        if (Version.Compare(previousVersion, versionString) < 0)
                        {
                            previousVersion = versionString;
                        }
                    }
                }

                key.Close();
            }

            // Turning the low mark into null lets callers test with string.IsNullOrEmpty rather
            // than comparing against "0.0".
            if (previousVersion == "0.0")
            {
                return null;
            }

            return previousVersion;
        }

        public bool IsForceInstall { get; set; }

        /// <summary>
        /// Built anew on each read from the current Windows identity, so it reflects the rights of
        /// the running process; it is checked several times in Start and decides whether help, the
        /// shell extension and cleanup are attempted.
        /// </summary>
        private static bool IsAdministrator
        {
            get
            {
                return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
            }
        }

        /// <summary>
        /// Runs every deployment step in a fixed order behind a progress form. Each failing step
        /// sets errorMessage, updates the form, pauses, closes it and returns false, leaving
        /// earlier steps' effects in place. Directories come first because the ct, repository,
        /// report and layout steps write into them. Exceptions are caught below, and the finally
        /// block writes the log on every exit path, including the early returns.
        /// </summary>
        public bool Start(out string errorMessage)
        {
            CopyDeploymentForm form = null;
            try
            {
                form = new CopyDeploymentForm();
                // The form is shown modeless so the steps below keep running on this thread while
                // it displays their messages.
                form.Show();

                IsForceInstall = true;
                form.SetLabelForVersion($"Copy Deployment CREATE {Version.VersionString}");
                form.SetCheckBoxAdminRights(IsAdministrator);

                // Must stay first: InstallCtRegistry lists files in CtDirectory, CopyReports
                // requires both report folders, InstallPrintLayouts requires PrintLayoutDirectory,
                // and the customer repository copy needs its target folder, all of which are
                // created here.
                if (!InitDirectories(form))
                {
                    errorMessage = "Create directory structures failed";
                    form.SetCheckBoxInitDirectories(false);
                    form.SetMessage(errorMessage);

                    // The 1.5 second pause keeps the failure message on screen long enough to be
                    // read before the form closes.
                    System.Threading.Thread.Sleep(1500);
                    form.Close();
                    return false;
                }

                form.SetCheckBoxInitDirectories(true);

                // Runs after InitDirectories because, when the ct path has to be rewritten, it
                // points at CtDirectory and then lists the .ct files in it.
                if (!InstallCtRegistry(form))
                {
                    errorMessage = "Update ct registry failed";
                    form.SetMessage(errorMessage);

                    System.Threading.Thread.Sleep(1500);
                    form.Close();
                    return false;
                }

                // Corrupted document layout XML files are removed here before the rest of the
                // deployment continues.
                if (!CheckAndRepairDocumentLayouts(form))
                {
                    errorMessage = "Check and repair of the document layouts failed";
                    form.SetMessage(errorMessage);

                    System.Threading.Thread.Sleep(1500);
                    form.Close();
                    return false;
                }

                // Fills the current release's customer repository from an earlier one only when
                // the current folder is missing or empty, so rerunning Start on an installed
                // machine copies nothing.
                if (!CloneToVersionCustomerRepository(form))
                {
                    errorMessage = "Import customer repository failed";
                    form.SetCheckBoxImportRepositories(false);
                    form.SetMessage(errorMessage);

                    System.Threading.Thread.Sleep(1500);
                    form.Close();
                    return false;
                }

                form.SetCheckBoxImportRepositories(true);

                // Help is unpacked only when three things hold: the process has admin rights, the
                // packed help file exists in the application directory, and the application kind
                // is Cps.
                if (IsAdministrator && File.Exists(ApplicationSettings.Directories.ApplicationDirectory + "Dalranix.Cps.Help.dat") &&
                    ApplicationSettings.ApplicationKind == ApplicationKind.Cps)
                {
                    // Machines whose lower-cased name starts with "cpsbuild" skip the unpacking;
                    // the log records which branch was taken.
                    if (!Environment.MachineName.ToLower().StartsWith("cpsbuild"))
                    {
                        form.SetMessage("Installing help system - this may take some time");
                        logContext.AppendLine("Installing help system - this may take some time");
                        // Starts the application executable itself with the unpack arguments and
                        // waits at most 120000 ms, that is two minutes. exit is null if no process
                        // was started, true if it ended in time and false if it was still running,
                        // and only that value is logged.
                        bool? exit = System.Diagnostics.Process.Start(ApplicationSettings.Directories.ApplicationFileName, "-nosp -unpackhelp")?.WaitForExit(120000);

                        logContext.AppendLine($"Starting {ApplicationSettings.Directories.ApplicationFileName} -nosp -unpackhelp returns with {exit}");
                    }
                    else
                    {
                        logContext.AppendLine("No local help on build servers");
                    }
                }
                else
                {
                    logContext.AppendLine($"No local help will be installed");
                }


                // InstallRegistry only adds a value when it is missing and always returns true, so
                // this branch is never taken with the shown code.
                if (!InstallRegistry())
                {
                    errorMessage = "Update registry failed";
                    form.SetMessage(errorMessage);

                    System.Threading.Thread.Sleep(1500);
                    form.Close();
                    return false;
                }

                // Settings are copied after InstallRegistry and before reports; the form check box
                // reflects the result either way.
                if (!InstallSettingsOfPreviousVersion(form))
                {
                    errorMessage = "Install settings from previous version failed";
                    form.SetMessage(errorMessage);
                    form.SetCheckBoxImportSettings(false);

                    System.Threading.Thread.Sleep(1500);
                    form.Close();
                    return false;
                }

                form.SetCheckBoxImportSettings(true);

                // CopyReports fails if either report target folder is missing, which
                // InitDirectories should already have prevented.
                if (!CopyReports(form))
                {
                    errorMessage = "Install reports failed";
                    form.SetCheckBoxInitReports(false);
                    form.SetMessage(errorMessage);

                    System.Threading.Thread.Sleep(1500);
                    form.Close();
                    return false;
                }

                form.SetCheckBoxInitReports(true);

                // Unpacks the standard repository archive; a bad signature entry or any extraction
                // exception stops Start here.
                if (!InstallRepository(form))
                {
                    errorMessage = "Install repository failed";
                    form.SetCheckBoxInstallModuleRepository(false);
                    form.SetMessage(errorMessage);

                    System.Threading.Thread.Sleep(1500);
                    form.Close();
                    return false;
                }

                form.SetCheckBoxInstallModuleRepository(true);

                // Returns true when there are no plug-in files to copy, so a missing plug-in
                // folder is not a failure.
                if (!CopyBrowzwearPlugIn())
                {
                    errorMessage = "Install plugin failed";
                    form.SetMessage(errorMessage);

                    System.Threading.Thread.Sleep(1500);
                    form.Close();
                    return false;
                }

                // The two ini files and the locale key are written when running as administrator,
                // or when the application directory is not under Program Files, where the process
                // is expected to have write access without elevation.
                if (IsAdministrator || ApplicationSettings.Directories.ApplicationDirectory.IndexOf(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), StringComparison.OrdinalIgnoreCase) == -1)
                {
                    const string iniFilename = "Create";
                    // The ini file holds one section naming the machine database path;
                    // InstallFileExtensions writes the same content, and UnInstall deletes this
                    // file.
                    string pathname = ApplicationSettings.Directories.ApplicationDirectory + "import\\mcdb.ini";

                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine($"[{iniFilename}]");
                    sb.AppendLine($"DBPath = \"{ApplicationSettings.Directories.MachineDataBaseFilename}\"");

                    try
                    {
                        File.WriteAllText(pathname, sb.ToString());
                    }
                    catch (Exception ex)
                    {
                        logContext.AppendLine($"{pathname} failed to create");
                        logContext.AppendLine(ex.ToString());
                    }

                    pathname = ApplicationSettings.Directories.ApplicationDirectory + "import\\setup2\\M1plus.ini";
                    string[] version = Version.VersionString.Split(".".ToCharArray());
                    sb = new StringBuilder();
                    sb.AppendLine("[M1plus]");
                    sb.AppendLine($"Version=CREATEPLUS_{version[0]}.{version[1]}");

                    try
                    {
                        File.WriteAllText(pathname, sb.ToString());
                    }
                    catch (Exception ex)
                    {
                        logContext.AppendLine($"{pathname} failed to create");
                        logContext.AppendLine(ex.ToString());
                    }

                    // Creating a key under HKEY_LOCAL_MACHINE needs admin rights, and CreateSubKey
                    // throws when access is refused, which ends in the outer catch rather than the
                    // inner one.
                    RegistryKey localeKey = Registry.LocalMachine.CreateSubKey($"SOFTWARE\\WOW6432Node\\Dalranix\\M1plus\\CREATEPLUS_{version[0]}.{version[1]}\\Locale");
                    if (localeKey != null)
                    {
                        try
                        {
                            // The value 9 is written unchanged as a DWORD; only a failure of
                            // SetValue is caught and logged here.
                            localeKey.SetValue("UserDefinedLanguage", 9);
                        }
                        catch (Exception ex)
                        {
                            logContext.AppendLine($"SOFTWARE\\WOW6432Node\\Dalranix\\M1plus\\CREATEPLUS_{version[0]}.{version[1]}\\Locale failed to write");
                            logContext.AppendLine(ex.ToString());
                        }
                        localeKey.Close();
                    }
                }

                // Print layouts are copied after directories exist, since the step returns false
                // when PrintLayoutDirectory is missing.
                if (!InstallPrintLayouts())
                {
                    errorMessage = "Install print layouts failed";
                    form.SetMessage(errorMessage);

                    System.Threading.Thread.Sleep(1500);
                    form.Close();
                    return false;
                }

                // The && short-circuits, so RegisterWindowsExtension is never called without admin
                // rights and the step counts as passed.
                if (IsAdministrator && !RegisterWindowsExtension()) // if we are not administrator we are not allowed to register something 
                {
                    errorMessage = "Register windows extension failed";
                    form.SetMessage(errorMessage);

                    System.Threading.Thread.Sleep(1500);
                    form.Close();
                    return false;
                }

                // The form is closed before cleanup so the progress window does not stay open
                // while older release folders are deleted.
                form.Close();

                // remove previous version
                try
                {
                    string programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                    // Cleanup of older builds runs only when the application lives under Program
                    // Files; CleanupOfOlderVersionsOfThisRelease also returns at once without
                    // admin rights.
                    if (ApplicationSettings.Directories.ApplicationDirectory.StartsWith(programFiles, StringComparison.OrdinalIgnoreCase))
                    {
                        CleanupOfOlderVersionsOfThisRelease();
                    }
                }
                catch (Exception ex)
                {
                    logContext.AppendLine("uninstall desktop icons failed");
                    logContext.AppendLine(ex.ToString());
                }
            }
            catch (Exception ex)
            {
                logContext.AppendLine("copy deployment exception");
                logContext.AppendLine(ex.ToString());

                // The start goes on (e.g. a user without administrator rights outside the
                // program files, whose machine-wide registry write above is refused), but the
                // progress form must not stay open.
                form?.Close();
            }
            finally
            {
                // Runs after a success, after any early return false and after a caught exception,
                // so a log file is written for every call to Start.
                Done();
            }

            // Reached after full success and also after an exception caught above, so in both
            // cases the caller sees true with an empty message.
            errorMessage = string.Empty;
            return true;
        }

        /// <summary>
        /// Public entry for running only the print layout step, without a form or the other steps.
        /// </summary>
        public bool CopyPrintLayouts()
        {
            return InstallPrintLayouts();
        }

        /// <summary>
        /// Copies each .layout file from the application's layouts folder into
        /// PrintLayoutDirectory, overwriting existing copies unless the existing file loads as a
        /// customized layout. A missing target folder returns false before anything is copied.
        /// </summary>
        private bool InstallPrintLayouts()
        {
            logContext.AppendLine($"Installing print layouts to {ApplicationSettings.Directories.PrintLayoutDirectory}");
            if (!Directory.Exists(ApplicationSettings.Directories.PrintLayoutDirectory))
            {
                logContext.AppendLine($"{ApplicationSettings.Directories.PrintLayoutDirectory} does not exist");
                return false;
            }

            // GetFiles throws if the source layouts folder does not exist; from Start such an
            // exception ends in its outer catch.
            string[] sourceFilenames = Directory.GetFiles(ApplicationSettings.Directories.ApplicationDirectory + "layouts", "*.layout");
            logContext.AppendLine($"installation of {sourceFilenames.Length} print layouts");
            foreach (string sourceFilename in sourceFilenames)
            {
                string destFilename = ApplicationSettings.Directories.PrintLayoutDirectory + Path.GetFileName(sourceFilename);

                // Only files that already exist at the target are inspected; a new layout is
                // always copied.
                if (File.Exists(destFilename))
                {
                    // A fresh ICustomerLayout instance is taken from the container for each file,
                    // so no state from a previous file's load carries over.
                    var idLayout = DependencyInjectionFactory.GetInstance<ICustomerLayout>();
                    if (idLayout.LoadFile(destFilename))
                    {
                        // Customized layouts are kept as they are; standard layouts and files that
                        // fail to load fall through and are overwritten.
                        if (idLayout.IsCustomized)
                        {
                            logContext.AppendLine(destFilename + ": customized");
                            continue;
                        }

                        logContext.AppendLine(destFilename + ": standard");
                    }
                    else
                    {
                        logContext.AppendLine(destFilename + ": invalid");
                    }
                }

                try
                {
                    File.Copy(sourceFilename, destFilename, true);
                    // Resetting the attributes to Normal clears a read-only flag that File.Copy
                    // carries over from the source, so the next deployment can overwrite the file.
                    File.SetAttributes(destFilename, FileAttributes.Normal);
                }
                catch (Exception ex)
                {
                    logContext.AppendLine("Failed to copy print layouts:");
                    logContext.AppendLine(ex.ToString());

                    // The first failed copy ends the loop; layouts copied before it stay in place.
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Tries to parse every XML file in DocumentLayoutDirectory and deletes those that fail. It
        /// returns false only when a delete fails; a missing folder or an empty folder returns
        /// true.
        /// </summary>
        public bool CheckAndRepairDocumentLayouts([CanBeNull] CopyDeploymentForm form)
        {
            form?.SetMessage("Verify document layouts");
            logContext.AppendLine("Verify document layouts");

            if (Directory.Exists(ApplicationSettings.Directories.DocumentLayoutDirectory))
            {
                string[] filenames = Directory.GetFiles(ApplicationSettings.Directories.DocumentLayoutDirectory, "*.xml");
                foreach (string filename in filenames)
                {
                    bool isCorrupted = false;
                    try
                    {
                        // The loaded document is discarded; the load is only a test of whether the
                        // file parses as XML.
                        System.Xml.Linq.XDocument.Load(filename);
                    }
                    catch (Exception ex)
                    {
                        logContext.AppendLine($"{filename} failed to load");
                        logContext.AppendLine(ex.ToString());

                        isCorrupted = true;
                    }

                    if(isCorrupted)
                    {
                        try
                        {
                            // Deleting rather than repairing means the corrupted layout is simply
                            // gone once this step has run.
                            File.Delete(filename);
                        }
                        catch (Exception ex)
                        {
                            logContext.AppendLine($"{filename} failed to delete");
                            logContext.AppendLine(ex.ToString());
                            // The first file that cannot be deleted stops the scan, so later files
                            // are not checked in this run.
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// False when the packaged extension DLL is absent. Otherwise its ProductVersion is
        /// compared with the registered one, and true means VerifyShellExtensionVersions found no
        /// registration, no registered file, or an older registered version.
        /// </summary>
        public bool IsRegisterWindowsExtensionRequired()
        {
            if (!File.Exists(SOURCE_EXTENSION_PATH)) // nothing to register
            {
                return false;
            }

            var fileVersionInfo = FileVersionInfo.GetVersionInfo(SOURCE_EXTENSION_PATH);
            string codeBase;
            var result = VerifyShellExtensionVersions(fileVersionInfo.ProductVersion, out codeBase);
            // VerifyShellExtensionVersions returns 1 when an install is needed and 0 or -1 when
            // the same or a newer version is registered.
            return result > 0;
        }

        /// <summary>
        /// Installs the shell extension into a folder named after its ProductVersion under Program
        /// Files and registers it with RegAsm through generated batch files. An existing older
        /// registration is unregistered first. It needs admin rights, treats a missing packaged DLL
        /// as success, and turns any exception into false.
        /// </summary>
        public bool RegisterWindowsExtension()
        {
            try
            {
                logContext.AppendLine("Installing windows extension");

                // Start only calls this as administrator, but the public method can be called
                // directly, so the check repeats here.
                if (!IsAdministrator)
                {
                    logContext.AppendLine("missing admin rights");
                    return false;
                }

                // A distribution without the extension is not an error, so true is returned and
                // nothing is registered.
                if (!File.Exists(SOURCE_EXTENSION_PATH))
                {
                    logContext.AppendLine($"{SOURCE_EXTENSION_PATH} is not part of distribution");
                    return true;
                }

                // A missing RegAsm is only logged; the batch files are still written and run, and
                // their outcome is not checked.
                if (File.Exists("C:\\Windows\\Microsoft.NET\\Framework64\\v4.0.30319\\RegAsm.exe") == false)
                {
                    logContext.AppendLine($"C:\\Windows\\Microsoft.NET\\Framework64\\v4.0.30319\\RegAsm.exe not found");
                }

                FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(SOURCE_EXTENSION_PATH);

                string targetDirectory = $@"{Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles)}\Stoll\Extensions";

                string codeBase;
                string targetFile;
                // When the extension folder does not exist yet, no version check is made and the
                // install goes straight ahead.
                if (!Directory.Exists(targetDirectory))
                {
                    Directory.CreateDirectory(targetDirectory);
                }
                else
                {
                    // The version check also sets codeBase to the version folder name of the
                    // current registration, which names the folder to unregister below.
                    var result = VerifyShellExtensionVersions(fileVersionInfo.ProductVersion, out codeBase);
                    if (result <= 0) // same or newer
                    {
                        Console.WriteLine("not required");
                        logContext.AppendLine($"not required because same or newer is installed");
                        return true;
                    }

                    // This path is a folder, shell_ followed by the registered version, such as
                    // shell_1.05.2318.0 for the CodeBase shown in VerifyShellExtensionVersions.
                    var deleteFile = $@"{targetDirectory}\shell_{codeBase}";
                    if (Directory.Exists(deleteFile))
                    {
                        var sb = new StringBuilder();
                        sb.AppendLine("@echo off");
                        // The older folder can hold the DLL under either of two file names, and
                        // the unregister line targets whichever of the two is present.
                        if (File.Exists($@"{deleteFile}\Phx.ExplorerExtensions.dll"))
                        {
                            sb.AppendLine(
                                $@"""C:\Windows\Microsoft.NET\Framework64\v4.0.30319\RegAsm.exe"" ""{deleteFile}\Phx.ExplorerExtensions.dll"" /unregister");
                        }
                        else
                        {
                            sb.AppendLine(
                                $@"""C:\Windows\Microsoft.NET\Framework64\v4.0.30319\RegAsm.exe"" ""{deleteFile}\Stoll.ExplorerExtensions.dll"" /unregister");
                        }
                        // The script is written as ASCII so cmd reads it without a byte-order mark
                        // in front of the first command.
                        File.WriteAllText($@"{deleteFile}\uninstall.bat", sb.ToString(), Encoding.ASCII);

                        var process = new Process
                        {
                            StartInfo = {FileName = $@"{deleteFile}\uninstall.bat", RedirectStandardOutput = false, UseShellExecute = false}
                        };
                        process.Start();
                        // The wait is capped at 5000 ms, five seconds; the script file is then
                        // deleted whether or not RegAsm finished.
                        process.WaitForExit(5000);

                        File.Delete($@"{deleteFile}\uninstall.bat");
                    }
                }

                // The folder name carries the version after "shell_", and the /codebase
                // registration below stores a path through it; VerifyShellExtensionVersions later
                // reads the installed version back from exactly this part of the CodeBase, so the
                // naming must stay in step with that parser.
                targetDirectory = $@"{targetDirectory}\shell_{fileVersionInfo.ProductVersion}";
                if (!Directory.Exists(targetDirectory))
                {
                    Directory.CreateDirectory(targetDirectory);
                }

                targetFile = $@"{targetDirectory}\Stoll.ExplorerExtensions.dll";
                // Files are copied and install.bat is written only when the target DLL is absent;
                // an existing folder for the same version is reused as it is.
                if (!File.Exists(targetFile))
                {
                    // The packaged DLL is copied under a different target file name, and both
                    // batch scripts refer to the target name.
                    File.Copy(SOURCE_EXTENSION_DIRECTORY + "Dalranix.ExplorerExtensions.dll", targetFile);

                    // The three code pack libraries are copied only when the first of them is
                    // present in the extension folder; the other two are then expected to be there
                    // as well.
                    if (File.Exists(SOURCE_EXTENSION_DIRECTORY + "Microsoft.WindowsAPICodePack.dll"))
                    {
                        File.Copy(SOURCE_EXTENSION_DIRECTORY + "Microsoft.WindowsAPICodePack.dll",
                                  $@"{targetDirectory}\Microsoft.WindowsAPICodePack.dll");
                        File.Copy(SOURCE_EXTENSION_DIRECTORY + "Microsoft.WindowsAPICodePack.Shell.dll",
                                  $@"{targetDirectory}\Microsoft.WindowsAPICodePack.Shell.dll");
                        File.Copy(
                            SOURCE_EXTENSION_DIRECTORY +
                            "Microsoft.WindowsAPICodePack.ShellExtensions.dll",
                            $@"{targetDirectory}\Microsoft.WindowsAPICodePack.ShellExtensions.dll");
                    }

                    var sb = new StringBuilder();
                    sb.AppendLine("@echo off");
                    // RegAsm runs twice, once plainly and once with /codebase, which records the
                    // DLL's path in the class registration that VerifyShellExtensionVersions
                    // reads.
                    sb.AppendLine(
                        $@"""C:\Windows\Microsoft.NET\Framework64\v4.0.30319\RegAsm.exe"" ""{targetDirectory}\Stoll.ExplorerExtensions.dll""");
                    sb.AppendLine(
                        $@"""C:\Windows\Microsoft.NET\Framework64\v4.0.30319\RegAsm.exe"" ""{targetDirectory}\Stoll.ExplorerExtensions.dll"" /codebase");

                    File.WriteAllText($@"{targetDirectory}\install.bat", sb.ToString(), Encoding.ASCII);
                }

                {
                    // The install script runs on every call that gets this far, including when the
                    // folder already existed, again waiting at most five seconds.
                    var process = new Process
                    {
                        StartInfo =
                        {
                            FileName = $@"{targetDirectory}\install.bat",
                            RedirectStandardOutput = false,
                            UseShellExecute = false
                        }
                    };
                    process.Start();
                    process.WaitForExit(5000);
                }
            }
            catch (Exception ex)
            {
                logContext.AppendLine("windows extension installation failed");
                logContext.AppendLine(ex.ToString());
                // Any failure, including one from a file copy or from starting a script, is logged
                // and reported as false to Start, which then stops.
                return false;
            }

            return true;
        }

        /// <summary>
        /// verify the currently registered shell extension with the provided one
        /// </summary>
        /// <param name="newProductVersion"></param>
        /// <param name="codeBase"></param>
        /// <returns></returns>
        private int VerifyShellExtensionVersions(string newProductVersion, out string codeBase)
        {
            // assuming like Software\Classes\CLSID\{41961D8B-6F46-4CDC-905A-7DC6B417B4E7}\InprocServer32
            RegistryKey shellExtensionKey = Registry.ClassesRoot.OpenSubKey("CLSID\\{41961D8B-6F46-4CDC-905A-7DC6B417B4E7}\\InprocServer32");
            // Reads the CodeBase of the registered class and compares the version embedded in its
            // path with newProductVersion. It returns 1 when nothing is registered, when the
            // registered file is gone or when no "shell_" segment is found; otherwise it returns
            // the result of IsVersionNewer.
            if (shellExtensionKey != null)
            {
                // A missing CodeBase value comes back as the empty string given as default.
                codeBase = (string) shellExtensionKey.GetValue("CodeBase", string.Empty);
                shellExtensionKey.Close();

                // check existens of dll
                string filename = codeBase.Substring(8).Replace("/", "\\");
                if (File.Exists(filename) == false)
                {
                    return 1;
                }

                // "file:///C:/Program Files (x86)/Dalranix/Extensions/shell_1.05.2318.0/Dalranix.ExplorerExtensions.dll"
                int index = codeBase.IndexOf("shell_", StringComparison.OrdinalIgnoreCase);
                // Without a "shell_" segment no version can be read, so the code falls through to
                // the fallback result of 1.
                if (index != -1)
                {
                    // 1.05.2318.0/Dalranix.ExplorerExtensions.dll
                    codeBase = codeBase.Substring(index + 6);
                    // For the example path, after "shell_" the text is cut at the next slash,
                    // leaving "1.05.2318.0" in codeBase.
                    codeBase = codeBase.Substring(0, codeBase.IndexOf('/'));

                    // Positive means the new version is higher and must be installed; 0 or -1
                    // means the same or a newer version is registered.
                    return IsVersionNewer(newProductVersion, codeBase);
                }
            }

            // codeBase is cleared on this path, so callers never get a partly parsed value from
            // the fallback.
            codeBase = string.Empty;
            return 1;
        }

        /// <summary>
        /// Compares two dotted versions part by part as integers and returns 1, -1 or 0. For
        /// "1.05.2318.0" against "1.05.2300.0", parts 0 and 1 are equal (5 equals 05 once parsed)
        /// and part 2 gives 2318 &gt; 2300, so the result is 1.
        /// </summary>
        private static int IsVersionNewer(string newProductVersion, string currentProductVersion)
        {
            string[] parsedNewProductVersion = newProductVersion.Split(".".ToCharArray());
            string[] parsedCurrentProductVersion = currentProductVersion.Split(".".ToCharArray());
            // Exactly four parts are compared; each string needs at least four numeric parts,
            // otherwise the index or int.Parse throws.
            for (int ix = 0; ix < 4; ix++) // parsed values are formated as '1.05.2318.0'
            {
                if (int.Parse(parsedNewProductVersion[ix]) > int.Parse(parsedCurrentProductVersion[ix]))
                {
                    return 1;
                }

                if (int.Parse(parsedNewProductVersion[ix]) < int.Parse(parsedCurrentProductVersion[ix]))
                {
                    return -1;
                }
            }

            // All four parts equal means the same version, which callers treat as not required.
            return 0;
        }

        /// <summary>
        /// Refreshes the two ini files, then registers the application's file types under the
        /// current user's Software\Classes, adds a SendTo shortcut and refreshes the Windows icon
        /// cache. It returns early with true once the pattern file class already points into the
        /// current application directory. Any key that cannot be created returns false, leaving the
        /// earlier keys written.
        /// </summary>
        public bool InstallFileExtensions()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("[Create]");
            sb.AppendLine($"DBPath = \"{ApplicationSettings.Directories.MachineDataBaseFilename}\"");

            string pathname = ApplicationSettings.Directories.ApplicationDirectory + "import\\mcdb.ini";
            // The file is rewritten only when it is missing or differs by ordinal comparison from
            // the expected text, so an unchanged file keeps its timestamp.
            if (!File.Exists(pathname) || string.Compare(File.ReadAllText(pathname), sb.ToString(), StringComparison.Ordinal) != 0)
            {
                try
                {
                    File.WriteAllText(pathname, sb.ToString());
                }
                catch
                {
                    // nothing to do
                }
            }

            pathname = ApplicationSettings.Directories.ApplicationDirectory + "import\\setup2\\M1plus.ini";

            // Unlike the first ini file, this one is never rewritten once present, and the locale
            // key below is written only together with it.
            if (!File.Exists(pathname))
            {
                string[] version = Version.VersionString.Split(".".ToCharArray());
                sb = new StringBuilder();
                sb.AppendLine("[M1plus]");
                sb.AppendLine($"Version=CREATEPLUS_{version[0]}.{version[1]}");
                try
                {
                    // CreateDirectory makes sure the setup2 subfolder exists before writing;
                    // failures of either call are swallowed.
                    Directory.CreateDirectory(ApplicationSettings.Directories.ApplicationDirectory + "import\\setup2");
                    File.WriteAllText(pathname, sb.ToString());
                }
                catch
                {
                    // nothing to do
                }

                try
                {
                    // Writing under HKEY_LOCAL_MACHINE usually needs admin rights; a refusal
                    // throws and is swallowed so the per-user registration below still runs.
                    RegistryKey localeKey = Registry.LocalMachine.CreateSubKey($"SOFTWARE\\WOW6432Node\\Dalranix\\M1plus\\CREATEPLUS_{version[0]}.{version[1]}\\Locale");
                    if (localeKey != null)
                    {
                        localeKey.SetValue("UserDefinedLanguage", 9);
                        localeKey.Close();
                    }
                }
                catch
                {
                    // nothing to do
                }

            }

            // The pattern file's DefaultIcon serves as a marker for whether the associations
            // already belong to this installation.
            RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\Classes\\Cps.Dalranix Pattern File\\DefaultIcon");
            if (key != null)
            {
                // Case-insensitive match of the application directory inside the icon path; a null
                // application directory is searched as an empty string, which IndexOf finds at 0,
                // so the method also returns early then.
                if (key.GetValue(string.Empty).ToString().IndexOf(ApplicationSettings.Directories.ApplicationDirectory ?? "", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    key.Close();
                    return true;
                }

                key.Close();
            }

            // Each file type below follows the same sequence: the extension key names a class, and
            // the class key gets a description, a DefaultIcon, "open" as the default verb, a menu
            // label and a command line. Creating keys under HKEY_CURRENT_USER needs no admin
            // rights.
            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\.smd");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            // The default value of the extension key links the extension to the class key created
            // next; the two strings must match exactly.
            key.SetValue(string.Empty, "Cps.Dalranix Machine Data File");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Machine Data File");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            // The class key's default value is the type name that Explorer shows for such files.
            key.SetValue(string.Empty, "Dalranix Machine Data Files");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Machine Data File\DefaultIcon");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            // The icon path has the form file,index; the number after the comma picks an icon
            // resource inside the icons DLL and is kept as given.
            key.SetValue(string.Empty, ApplicationSettings.Directories.ApplicationDirectory + "Dalranix.Cps.Icons.dll,7");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Machine Data File\shell");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            // Setting the shell key's default to "open" makes the open verb the action for a
            // double-click.
            key.SetValue(string.Empty, "open");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\.spf");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "Cps.Dalranix Pattern File");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Pattern File");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "Dalranix Pattern Files");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Pattern File\DefaultIcon");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, ApplicationSettings.Directories.ApplicationDirectory + "Dalranix.Cps.Icons.dll,2");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Pattern File\shell");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "open");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Pattern File\shell\open");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            // The ampersand marks the following letter as the keyboard accelerator in the context
            // menu.
            key.SetValue(string.Empty, "&Open");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Pattern File\shell\open\command");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            // Both the program path and %1 are quoted so paths with spaces reach the application
            // as one argument each.
            key.SetValue(string.Empty, "\"" + ApplicationSettings.Directories.PhxAppFilename + "\" \"%1\"");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\.spfkw");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "Cps.Dalranix KW Pattern File");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix KW Pattern File");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "Dalranix KW Pattern Files");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix KW Pattern File\DefaultIcon");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, ApplicationSettings.Directories.ApplicationDirectory + "Dalranix.Cps.Icons.dll,2");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix KW Pattern File\shell");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "open");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix KW Pattern File\shell\open");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "&Open");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix KW Pattern File\shell\open\command");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "\"" + ApplicationSettings.Directories.PhxAppFilename + "\" \"%1\"");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\.slsfkw");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "Cps.Dalranix KW Line Shape File");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix KW Line Shape File");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "Dalranix KW Line Shape Files");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix KW Line Shape File\DefaultIcon");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, ApplicationSettings.Directories.ApplicationDirectory + "Dalranix.Cps.Icons.dll,3");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix KW Line Shape File\shell");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "open");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix KW Line Shape File\shell\open");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "&Open");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix KW Line Shape File\shell\open\command");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "\"" + ApplicationSettings.Directories.PhxAppFilename + "\" \"%1\"");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\.jac");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "Cps.Dalranix Jacquard File");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Jacquard File");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "Dalranix Jacquard Files");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Jacquard File\DefaultIcon");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, ApplicationSettings.Directories.ApplicationDirectory + "Dalranix.Cps.Icons.dll,0");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Jacquard File\shell");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "open");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Jacquard File\shell\open");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "&Open");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Jacquard File\shell\open\command");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "\"" + ApplicationSettings.Directories.PhxAppFilename + "\" \"%1\"");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\.sin");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "Cps.Dalranix Sintral File");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Sintral File");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "Dalranix Sintral Files");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Sintral File\DefaultIcon");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            // Text files of this type use the Notepad executable's first icon rather than one from
            // the icons DLL.
            key.SetValue(string.Empty, ApplicationSettings.Directories.NotepadFilename + ",0");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Sintral File\shell");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "open");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Sintral File\shell\open");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "&Open");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Sintral File\shell\open\command");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            // This type opens in the configured Notepad executable instead of the main
            // application.
            key.SetValue(string.Empty, "\"" + ApplicationSettings.Directories.NotepadFilename + "\" \"%1\"");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\.spfm1");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "Cps.Dalranix M1Plus Pattern File");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix M1Plus Pattern File");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "Dalranix M1Plus Pattern Files");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix M1Plus Pattern File\DefaultIcon");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, ApplicationSettings.Directories.ApplicationDirectory + "Dalranix.Cps.Icons.dll,8");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix M1Plus Pattern File\shell");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "open");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix M1Plus Pattern File\shell\open");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "&Open");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix M1Plus Pattern File\shell\open\command");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "\"" + ApplicationSettings.Directories.PhxAppFilename + "\" \"%1\"");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\.smf");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "Cps.Dalranix Module File");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Module File");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "Dalranix Module Files");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Module File\DefaultIcon");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, ApplicationSettings.Directories.ApplicationDirectory + "Dalranix.Cps.Icons.dll,1");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Module File\shell");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "open");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Module File\shell\open");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "&Open");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Module File\shell\open\command");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "\"" + ApplicationSettings.Directories.PhxAppFilename + "\" \"%1\"");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\.scaf");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "Cps.Dalranix Color Arrangement File");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Color Arrangement File");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "Dalranix Color Arrangement Files");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Color Arrangement File\DefaultIcon");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, ApplicationSettings.Directories.ApplicationDirectory + "Dalranix.Cps.Icons.dll,1");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Color Arrangement File\shell");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "open");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Color Arrangement File\shell\open");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "&Open");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Color Arrangement File\shell\open\command");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "\"" + ApplicationSettings.Directories.PhxAppFilename + "\" \"%1\"");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\.smaf");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "Cps.Dalranix Module Arrangement File");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Module Arrangement File");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "Dalranix Module Arrangement Files");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Module Arrangement File\DefaultIcon");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, ApplicationSettings.Directories.ApplicationDirectory + "Dalranix.Cps.Icons.dll,1");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Module Arrangement File\shell");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "open");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Module Arrangement File\shell\open");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "&Open");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Module Arrangement File\shell\open\command");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "\"" + ApplicationSettings.Directories.PhxAppFilename + "\" \"%1\"");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\.ctpl");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "Cps.Dalranix Configuration Template File");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Configuration Template File");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "Dalranix Configuration Template Files");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Configuration Template File\DefaultIcon");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            // Both template types take their icon and their open command from the user template
            // editor executable.
            key.SetValue(string.Empty, ApplicationSettings.Directories.UserTemplateEditorFilename + ",0");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Configuration Template File\shell");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "open");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Configuration Template File\shell\open");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "&Open");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Configuration Template File\shell\open\command");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "\"" + ApplicationSettings.Directories.UserTemplateEditorFilename + "\" \"%1\"");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\.tpl");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "Cps.Dalranix Template File");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Template File");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "Dalranix Template Files");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Template File\DefaultIcon");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, ApplicationSettings.Directories.UserTemplateEditorFilename + ",0");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Template File\shell");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "open");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Template File\shell\open");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "&Open");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Template File\shell\open\command");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "\"" + ApplicationSettings.Directories.UserTemplateEditorFilename + "\" \"%1\"");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\.sdpf");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "Cps.Dalranix Design Pattern File");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Design Pattern File");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "Dalranix Design Pattern Files");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Design Pattern File\DefaultIcon");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, ApplicationSettings.Directories.ApplicationDirectory + "Dalranix.Cps.Icons.dll,9");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Design Pattern File\shell");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "open");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Design Pattern File\shell\open");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "&Open");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Design Pattern File\shell\open\command");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "\"" + ApplicationSettings.Directories.PhxAppFilename + "\" \"%1\"");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\.sgsf");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "Cps.Dalranix Grading Shape File");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Grading Shape File");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "Dalranix Grading Shape File");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Grading Shape File\DefaultIcon");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, ApplicationSettings.Directories.ApplicationDirectory + "Dalranix.Cps.Icons.dll,4");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Grading Shape File\shell");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "open");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Grading Shape File\shell\open");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "&Open");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Grading Shape File\shell\open\command");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "\"" + ApplicationSettings.Directories.PhxAppFilename + "\" \"%1\"");
            key.Close();

            // Drawing Exchange Format DXF-Datei
            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\.dxf");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            // The DXF class gets a description, verb and command, but no DefaultIcon key is
            // written for it.
            key.SetValue(string.Empty, "Drawing Interchange Format File");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Drawing Interchange Format File");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "Drawing Interchange Format Files");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Drawing Interchange Format File\shell");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "open");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Drawing Interchange Format File\shell\open");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "&Open");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Drawing Interchange Format File\shell\open\command");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            // DXF files open through the separate DXF import executable, not the main application.
            key.SetValue(string.Empty, "\"" + ApplicationSettings.Directories.PhxDxfImportFilename + "\" \"%1\"");
            key.Close();
            // End of Drawing Exchange Format DXF-Datei

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\.slsf");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "Cps.Dalranix Line Shape File");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Line Shape File");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "Dalranix Line Shape Files");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Line Shape File\DefaultIcon");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, ApplicationSettings.Directories.ApplicationDirectory + "Dalranix.Cps.Icons.dll,3");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Line Shape File\shell");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "open");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Line Shape File\shell\open");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "&Open");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Line Shape File\shell\open\command");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "\"" + ApplicationSettings.Directories.PhxAppFilename + "\" \"%1\"");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\.spef");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "Cps.Dalranix Patternelement File");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Patternelement File");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "Dalranix Patternelement Files");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Patternelement File\DefaultIcon");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, ApplicationSettings.Directories.ApplicationDirectory + "Dalranix.Cps.Icons.dll,5");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Patternelement File\shell");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "open");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Patternelement File\shell\open");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "&Open");
            key.Close();

            key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Cps.Dalranix Patternelement File\shell\open\command");
            if (key == null)
            {
                Console.WriteLine("Registry: failed");
                return false;
            }

            key.SetValue(string.Empty, "\"" + ApplicationSettings.Directories.PhxAppFilename + "\" \"%1\"");
            key.Close();

            // Creates or overwrites a shortcut in the user's SendTo folder that points at the
            // extract tool, so it appears in Explorer's Send to menu.
            WshShell shell = new WshShell();
            var extractShortcut = shell.CreateShortcut(Environment.GetFolderPath(Environment.SpecialFolder.SendTo) + "\\Extract (spf).lnk") as IWshShortcut;
            if (extractShortcut != null)
            {
                extractShortcut.Arguments = string.Empty;
                extractShortcut.TargetPath = ApplicationSettings.Directories.ExtractFromSpfFilename;
                // The shortcut description comes from the translation table, so it follows the
                // language loaded at that time.
                extractShortcut.Description = TranslationManager.Translation["ExtractToolTitle"].ToString();
                extractShortcut.WorkingDirectory = ApplicationSettings.Directories.ApplicationDirectory;
                extractShortcut.IconLocation = ApplicationSettings.Directories.ExtractFromSpfFilename;
                extractShortcut.Save();
            }

            // Both ie4uinit calls are waited for without a time limit, so this method only returns
            // after the icon cache reset has finished.
            var process = Process.Start($"{Environment.SystemDirectory}\\ie4uinit.exe", "-ClearIconCache");
            process?.WaitForExit();

            process = Process.Start($"{Environment.SystemDirectory}\\ie4uinit.exe", "-show"); //causes desktop icons to be redrawn
            process?.WaitForExit();

            logContext.AppendLine("updating desktop icons");

            // Reaching the end means every key was created; the return value says nothing about
            // the ini writes, which are swallowed on failure.
            return true;
        }

        /// <summary>
        /// Writes the whole log collected so far to a file in LogDirectory. A new Guid in the name
        /// keeps each run's log separate. The log text is not cleared, so a second call on the same
        /// instance writes the earlier entries again.
        /// </summary>
        public void Done()
        {
            Directory.CreateDirectory(ApplicationSettings.Directories.LogDirectory);
            // LogDirectory is joined with the file name directly, so it is expected to end with a
            // path separator.
            logFileName = ApplicationSettings.Directories.LogDirectory + $"copydeploy_{Guid.NewGuid()}.log";

            File.WriteAllText(logFileName, logContext.ToString());
        }

        /// <summary>
        /// Opens the last file written by Done in Notepad; the name is quoted because the log
        /// directory can contain spaces.
        /// </summary>
        public void ShowLog()
        {
            ProcessStarter.StartNotepad("\"" + logFileName + "\"");
        }

        /// <summary>
        /// Public entry without a progress form; the form updates in the helpers are skipped
        /// through the null-conditional calls.
        /// </summary>
        public bool InitDirectories()
        {
            return InitDirectories(null);
        }

        /// <summary>
        /// Creates the per-user and program data folders in a fixed order, stopping at the first
        /// required folder that cannot be created. Each call advances a counter shown on the form
        /// against DIRECTORIES, which is 29: twelve user folders, one changelog folder, nine
        /// optional folders and seven program data folders.
        /// </summary>
        private bool InitDirectories([CanBeNull] CopyDeploymentForm form)
        {
            string caption = "Create required directory structures: ";

            // Returns false only when a missing folder cannot be created; an existing folder is
            // logged and counted as success.
            bool CreateUserDirectory(int directoryNumber, string name)
            {
                form?.SetMessage($"{directoryNumber}/{DIRECTORIES}");
                // The trailing backslash is removed so the log lines and the existence check use
                // the same form of the path.
                if (name.EndsWith("\\"))
                {
                    name = name.Substring(0, name.Length - 1);
                }

                if (!Directory.Exists(name))
                {
                    logContext.AppendLine($"create directory {name}");
                    if (!CreateDirectory(name))
                    {
                        logContext.AppendLine($"create directory {name} failed");
                        return false;
                    }
                }
                else
                {
                    logContext.AppendLine($"directory {name} already exists");
                }

                return true;
            }

            // Works like CreateUserDirectory, and additionally can set a broad access rule when it
            // has just created the folder.
            bool CreateProgramDataDirectory(int directoryNumber, string name, bool isFullAccess)
            {
                form?.SetMessage(caption + $"{directoryNumber}/{DIRECTORIES}");
                if (name.EndsWith("\\"))
                {
                    name = name.Substring(0, name.Length - 1);
                }

                if (!Directory.Exists(name))
                {
                    logContext.AppendLine($"create directory {name}");
                    if (!CreateDirectory(name))
                    {
                        logContext.AppendLine($"create directory {name} failed");
                        return false;
                    }

                    // The rule is only applied right after creation; a folder that already existed
                    // keeps whatever access it has.
                    if (isFullAccess)
                    {
                        logContext.AppendLine($"set full access to directory {name}");
                        try
                        {
                            var directoryInfo = new DirectoryInfo(ApplicationSettings.Directories.RootDataDirectory);
                            var directorySecurity = new DirectorySecurity();
                            // Grants Everyone (the world SID) full control, inherited by
                            // subfolders and files, so any user can write there later.
                            directorySecurity.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), FileSystemRights.FullControl,
                                                                                     InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow));
                            directoryInfo.SetAccessControl(directorySecurity);
                            logContext.AppendLine($"set full access to directory {name} done");
                        }
                        catch (Exception ex)
                        {
                            // A failure to set the rule is only logged; the folder still counts as
                            // created and the method returns true.
                            logContext.AppendLine($"set full access to directory {name} failed");
                            logContext.AppendLine(ex.ToString());
                        }
                    }
                }
                else
                {
                    logContext.AppendLine($"directory {name} already exists");
                }

                return true;
            }

            // Shows 00 out of the total before the first folder is handled, so the form has a
            // message even if the first call is slow.
            form?.SetMessage(caption + $"00/{DIRECTORIES}");

            logContext.AppendLine("Create required directory structures:");

            // The counter is advanced after each use, so the final folder shows 29/29 when
            // DIRECTORIES matches the number of calls.
            int nextDirectoryNumber = 1;
            // The version-independent user storage is created first; GetPreviousVersionForYarnDb
            // later lists release folders inside it.
            if (!CreateUserDirectory(nextDirectoryNumber++, ApplicationSettings.Directories.LocalUserStorageIndepended))
            {
                return false;
            }

            if (!CreateUserDirectory(nextDirectoryNumber++, ApplicationSettings.Directories.UserCommonDirectory))
            {
                return false;
            }

            if (!CreateUserDirectory(nextDirectoryNumber++, ApplicationSettings.Directories.LocalUserStorage))
            {
                return false;
            }

            if (!CreateUserDirectory(nextDirectoryNumber++, ApplicationSettings.Directories.TempStorage))
            {
                return false;
            }

            if (!CreateUserDirectory(nextDirectoryNumber++, ApplicationSettings.Directories.TempDirectory))
            {
                return false;
            }

            if (!CreateUserDirectory(nextDirectoryNumber++, ApplicationSettings.Directories.LogDirectory))
            {
                return false;
            }

            if (!CreateUserDirectory(nextDirectoryNumber++, ApplicationSettings.Directories.ReportDirectory))
            {
                return false;
            }

            if (!CreateUserDirectory(nextDirectoryNumber++, ApplicationSettings.Directories.SubReportDirectory))
            {
                return false;
            }

            if (!CreateUserDirectory(nextDirectoryNumber++, ApplicationSettings.Directories.UserTemplateDirectory))
            {
                return false;
            }

            if (!CreateUserDirectory(nextDirectoryNumber++, ApplicationSettings.Directories.UserBackupDirectory))
            {
                return false;
            }

            if (!CreateUserDirectory(nextDirectoryNumber++, ApplicationSettings.Directories.ShareRepositoryDirectory))
            {
                return false;
            }

            if (!CreateUserDirectory(nextDirectoryNumber++, ApplicationSettings.Directories.DocumentLayoutDirectory))
            {
                return false;
            }

            // The shared repository changelog folder goes through the program data helper but
            // without the access rule.
            if (!CreateProgramDataDirectory(
                    nextDirectoryNumber++, ApplicationSettings.Directories.ShareRepositoryDirectory + "changelog",
                    false))
            {
                return false;
            }

            // not important at the moment
            CreateUserDirectory(nextDirectoryNumber++, ApplicationSettings.Directories.MyGradingShapesDirectory);
            // These nine results are discarded, so a failure here only shows in the log and the
            // counter still advances.
            CreateUserDirectory(nextDirectoryNumber++, ApplicationSettings.Directories.MyDesignPatternsDirectory);
            CreateUserDirectory(nextDirectoryNumber++, ApplicationSettings.Directories.MyDesignsDirectory);
            CreateUserDirectory(nextDirectoryNumber++, ApplicationSettings.Directories.MyPatternsDirectory);
            CreateUserDirectory(nextDirectoryNumber++, ApplicationSettings.Directories.MyMachineProgramsDirectory);
            CreateUserDirectory(nextDirectoryNumber++, ApplicationSettings.Directories.MyKnittingElementsDirectory);
            CreateUserDirectory(nextDirectoryNumber++, ApplicationSettings.Directories.MyPatternElementsDirectory);
            CreateUserDirectory(nextDirectoryNumber++, ApplicationSettings.Directories.MyShapesDirectory);
            CreateUserDirectory(nextDirectoryNumber++, ApplicationSettings.Directories.MachineDirectory);

            // The root data folder gets the full-access rule when it is created, before the
            // repository and print layout folders are created.
            if (!CreateProgramDataDirectory(nextDirectoryNumber++, ApplicationSettings.Directories.RootDataDirectory, true))
            {
                return false;
            }

            if (!CreateProgramDataDirectory(nextDirectoryNumber++, ApplicationSettings.Directories.ApplicationHelpDirectory, false))
            {
                return false;
            }

            if (!CreateProgramDataDirectory(
                nextDirectoryNumber++, ApplicationSettings.Directories.DalranixRepositoryDirectory + "changelog", false))
            {
                return false;
            }

            if (!CreateProgramDataDirectory(nextDirectoryNumber++, ApplicationSettings.Directories.CustomerRepositoryDirectory,
                                            false)) // Not needed in future
            {
                return false;
            }

            if (!CreateProgramDataDirectory(
                    nextDirectoryNumber++, ApplicationSettings.Directories.CustomerRepositoryDirectory + "changelog", false))
            {
                return false;
            }

            if (!CreateProgramDataDirectory(nextDirectoryNumber++, ApplicationSettings.Directories.PrintLayoutDirectory, false))
            {
                return false;
            }

            // Created last; InstallCtRegistry, run next by Start, may point the ct registry value
            // at this folder and list its .ct files.
            if (!CreateProgramDataDirectory(nextDirectoryNumber++, ApplicationSettings.Directories.CtDirectory, true))
            {
                return false;
            }

            // if new directories are added please update DIRECTORIES
            return true;
        }

        /// <summary>
        /// Wraps Directory.CreateDirectory so that any failure becomes false with the exception
        /// type and text in the log. Each catch only differs in the log line it writes.
        /// </summary>
        private bool CreateDirectory(string filename)
        {
            try
            {
                // Directory.CreateDirectory also creates missing parent folders and does nothing
                // when the folder exists.
                Directory.CreateDirectory(filename);

                return true;
            }
            catch (UnauthorizedAccessException ex)
            {
                logContext.AppendLine("catched an UnauthorizedAccessException");
                logContext.AppendLine(ex.ToString());
                return false;
            }
            catch (DirectoryNotFoundException ex)
            {
                logContext.AppendLine("catched a DirectoryNotFoundException");
                logContext.AppendLine(ex.ToString());
                return false;
            }
            catch (IOException ex)
            {
                logContext.AppendLine("catched an IOException");
                logContext.AppendLine(ex.ToString());
                return false;
            }
            catch (Exception ex)
            {
                logContext.AppendLine("catched an Exception");
                logContext.AppendLine(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Decides whether the packed standard repository must be unpacked again. It is needed when
        /// the archive exists and the target folder or its .ver file is missing, when the archive
        /// has no readable sign entry, when the stored id cannot be parsed, or when the two ids
        /// differ.
        /// </summary>
        public bool IsCopyRepositoryRequired()
        {
            string filename = ApplicationSettings.Directories.ApplicationDirectory + "db\\DalranixRepository.dat";
            if (File.Exists(filename) == false)
            {
                return false;
            }

            if (Directory.Exists(ApplicationSettings.Directories.DalranixRepositoryDirectory) == false)
            {
                return true; // must create folder
            }

            string filenameInfo = ApplicationSettings.Directories.DalranixRepositoryDirectory + "DalranixRepository.ver";
            if (File.Exists(filenameInfo) == false)
            {
                return true;
            }

            Guid id;
            // Reading identification
            using (var archive = ZipFile.OpenRead(filename))
            {
                // The package id is carried in the name of an entry starting with "sign_" rather
                // than inside a file.
                var sign = archive.Entries.FirstOrDefault((entry) => { return entry.Name.StartsWith("sign_"); });
                if (sign != null)
                {
                    // Substring(5) skips the five characters of "sign_"; the rest of the entry
                    // name must parse as a Guid.
                    if (Guid.TryParse(sign.Name.Substring(5), out id) == false)
                    {
                        return true; // must create folder
                    }
                }
                else
                {
                    return true; // if no package id is found it is required to load it
                }
            }

            // The .ver file holds the id written at the end of the last successful
            // InstallRepository run.
            if (Guid.TryParse(File.ReadAllText(filenameInfo), out var oldId) == false) // in case readed id is corrupted - must apply update
            {
                return true;
            }

            // Equal ids mean this exact package was already unpacked, so nothing needs to happen.
            return id != oldId;
        }

        public bool CopyRepository()
        {
            return InstallRepository(null);
        }

        /// <summary>
        /// Unpacks every entry of the repository archive into DalranixRepositoryDirectory,
        /// overwriting existing files, then stores the package id from the sign entry in the .ver
        /// file. A missing archive returns true after the target folder has been ensured.
        /// </summary>
        private bool InstallRepository([CanBeNull] CopyDeploymentForm form)
        {
            form?.SetMessage("Installing DALRANIX standard repository");

            logContext.AppendLine("Installing DALRANIX standard repository");

            // assure target directory
            if (Directory.Exists(ApplicationSettings.Directories.DalranixRepositoryDirectory) == false)
            {
                try
                {
                    // The target is created before the archive check, so the folder exists even
                    // when there is nothing to unpack.
                    Directory.CreateDirectory(ApplicationSettings.Directories.DalranixRepositoryDirectory);
                }
                catch (Exception ex)
                {
                    logContext.AppendLine($"{ApplicationSettings.Directories.DalranixRepositoryDirectory} failed to create");
                    logContext.AppendLine(ex.ToString());

                    return false;
                }
            }

            string filenameSource = ApplicationSettings.Directories.ApplicationDirectory + "db\\DalranixRepository.dat";
            // A distribution without the archive simply has no standard repository to install;
            // that is not an error.
            if (File.Exists(filenameSource) == false)
            {
                logContext.AppendLine($"{filenameSource} does not exist");
                return true;
            }

            logContext.AppendLine($"Installing DALRANIX standard repository from {filenameSource} to {ApplicationSettings.Directories.DalranixRepositoryDirectory}");

            // Filled from the sign entry during the loop and written to the .ver file only after
            // all entries are extracted.
            var id = Guid.Empty;
            try
            {
                using (var archive = ZipFile.OpenRead(filenameSource))
                {
                    int count = 0;
                    // The count excludes one entry, the sign entry, so an archive with 120 entries
                    // shows progress up to 119.
                    int max = archive.Entries.Count - 1;
                    form?.SetMessage($"installed files: 0/{max}");
                    foreach (var entry in archive.Entries)
                    {
                        // The sign entry is only read for its name and never written to disk.
                        if (entry.FullName.StartsWith("sign_")) // get the package id
                        {
                            if (Guid.TryParse(entry.FullName.Substring(5), out id) == false)
                            {
                                logContext.AppendLine($"{filenameSource} is not signed");
                                return false;
                            }
                        }
                        else
                        {
                            // Entries can sit in subfolders, so the folder for each one is created
                            // first; GetDirectoryName returns null only for a root path, hence the
                            // empty-string fallback.
                            Directory.CreateDirectory(Path.GetDirectoryName(ApplicationSettings.Directories.DalranixRepositoryDirectory + entry.FullName) ?? string.Empty);
                            entry.ExtractToFile(ApplicationSettings.Directories.DalranixRepositoryDirectory + entry.FullName, true);

                            // Only index.xml gets an extra rule; the lower-case comparison matches
                            // any casing of the name at the archive root.
                            if (entry.FullName.ToLower() == "index.xml")
                            {
                                try
                                {
                                    FileInfo fileInfo = new FileInfo(ApplicationSettings.Directories.DalranixRepositoryDirectory + entry.FullName);

                                    var accessControl = fileInfo.GetAccessControl();
                                    // Adds full control for the built-in Users group to the
                                    // existing rules of index.xml; a failure is only logged and
                                    // the install goes on.
                                    accessControl.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null), FileSystemRights.FullControl, AccessControlType.Allow));

                                    fileInfo.SetAccessControl(accessControl);
                                }
                                catch (Exception ex)
                                {
                                    logContext.AppendLine("Failed to extract DALRANIX standard repository:");
                                    logContext.AppendLine(ex.ToString());
                                }
                            }

                            form?.SetMessage($"installed files: {++count}/{max}");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logContext.AppendLine("Failed to extract DALRANIX standard repository:");
                logContext.AppendLine(ex.ToString());
                return false;
            }

            // The id is written last, so an extraction that stops with an exception leaves the old
            // or no id behind and IsCopyRepositoryRequired keeps asking for another run.
            File.WriteAllText(ApplicationSettings.Directories.DalranixRepositoryDirectory + "DalranixRepository.ver", id.ToString());
            logContext.AppendLine($"writing package id: {id}");

            return true;
        }

        /// <summary>
        /// True whenever the internal check names a source to clone from, whether an earlier
        /// release folder or the old location.
        /// </summary>
        public bool IsCloneToVersionCustomerRepositoryRequired()
        {
            var result = IsCloneToVersionCustomerRepositoryRequiredInternal();
            return result.Item1 != CustomerRepositoryCloneKind.NoClone;
        }

        /// <summary>
        /// Picks where the current release's customer repository should be filled from. When the
        /// current folder is missing or empty, a release folder with files for the current line
        /// means nothing to do; otherwise the highest other release folder becomes the source.
        /// Failing that, the old location is used if it has more than one file and the current
        /// folder exists but is empty.
        /// </summary>
        private (CustomerRepositoryCloneKind cloneKind, string sourceDirectory) IsCloneToVersionCustomerRepositoryRequiredInternal()
        {
            // The check only starts when the current folder is missing or holds no files;
            // subfolders are not counted.
            if (!Directory.Exists(ApplicationSettings.Directories.CustomerRepositoryDirectory) ||
                Directory.GetFiles(ApplicationSettings.Directories.CustomerRepositoryDirectory).Length == 0)
            {
                // test directories
                string[] directories = Directory.GetDirectories(ApplicationSettings.Directories.CustomerRepositoryDirectoryRoot);

                if (directories.Length != 0) // if there is no any directory we have to import from current location
                {
                    foreach (var directory in directories)
                    {
                        // The last path segment is compared with Version.ReleaseLine; a folder for
                        // the current line that already has files means the repository is in
                        // place.
                        if (directory.Substring(directory.LastIndexOf("\\", StringComparison.OrdinalIgnoreCase) + 1) ==
                            Version.ReleaseLine)
                        {
                            if (Directory.GetFiles(directory).Length != 0)
                            {
                                return (CustomerRepositoryCloneKind.NoClone, string.Empty);
                            }
                        }
                    }

                    string candidate = string.Empty;
                    foreach (string directory in directories)
                    {
                        string version = directory.Substring(directory.LastIndexOf("\\", StringComparison.OrdinalIgnoreCase) + 1);
                        // Names starting with "0." and the changelog folder are never candidates;
                        // all other subfolder names are compared as versions.
                        if (!version.StartsWith("0.") && version != "changelog")
                        {
                            if (candidate == string.Empty)
                            {
                                candidate = version;
                            }
                            else
                            {
                                // Keeps the name that Version.Compare ranks highest, so after the
                                // loop candidate is the newest release folder found.
                                if (Version.Compare(candidate, version) < 0)
                                {
                                    candidate = version;
                                }
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(candidate))
                    {
                        // The source path ends with a backslash because callers list files from it
                        // directly.
                        return (CustomerRepositoryCloneKind.FromPreviousVersion, ApplicationSettings.Directories.CustomerRepositoryDirectoryRoot + candidate + "\\");
                    }
                }
            }

            // The old location counts only when it has at least two files and the current folder
            // exists and is empty.
            if (Directory.Exists(ApplicationSettings.Directories.CustomerRepositoryDirectoryOld) &&
                Directory.GetFiles(ApplicationSettings.Directories.CustomerRepositoryDirectoryOld).Length > 1 &&
                Directory.Exists(ApplicationSettings.Directories.CustomerRepositoryDirectory) && Directory.GetFiles(ApplicationSettings.Directories.CustomerRepositoryDirectory).Length == 0)
            {
                return (CustomerRepositoryCloneKind.FromVeryOldVersion, ApplicationSettings.Directories.CustomerRepositoryDirectoryOld);
            }

            return (CustomerRepositoryCloneKind.NoClone, string.Empty);
        }

        public bool CloneToVersionCustomerRepository()
        {
            return CloneToVersionCustomerRepository(null);
        }

        /// <summary>
        /// Copies every top-level file of the chosen release folder into the current customer
        /// repository, or hands the old location over to ImportOldCustomerRepository. Subfolders of
        /// the source are not copied.
        /// </summary>
        private bool CloneToVersionCustomerRepository(CopyDeploymentForm form)
        {
            var result = IsCloneToVersionCustomerRepositoryRequiredInternal();
            if (result.Item1 == CustomerRepositoryCloneKind.NoClone)
            {
                return true;
            }

            if (result.Item1 == CustomerRepositoryCloneKind.FromVeryOldVersion)
            {
                // The old location needs schema attributes added to its XML files, which the plain
                // copy below does not do.
                return ImportOldCustomerRepository(form);
            }

            form?.SetMessage("Import customer repository");
            logContext.AppendLine($"Import customer repository from {result.sourceDirectory}");

            string previousVersion = result.sourceDirectory;
            if (!string.IsNullOrEmpty(previousVersion))
            {
                string[] filenames = Directory.GetFiles(previousVersion);
                foreach (string sourceFilename in filenames)
                {
                    string destFilename = ApplicationSettings.Directories.CustomerRepositoryDirectory + Path.GetFileName(sourceFilename);

                    try
                    {
                        // No overwrite flag is passed, so an existing target file makes File.Copy
                        // throw and the method return false; the required check only lets this run
                        // on a missing or empty target.
                        File.Copy(sourceFilename, destFilename);
                    }
                    catch (Exception ex)
                    {
                        logContext.AppendLine($"Copy {sourceFilename} failed");
                        logContext.AppendLine(ex.ToString());
                        // The first failed copy ends the step; files copied before it remain in
                        // the target.
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Copies all files from the old repository location, overwriting, and gives every XML file
        /// except index.xml that has an AppVersion but no FileSchema a FileSchema derived from that
        /// version. A copy failure returns false, while an XML failure is logged and rethrown.
        /// </summary>
        private bool ImportOldCustomerRepository([CanBeNull] CopyDeploymentForm form)
        {
            form?.SetMessage("Import customer repository");
            logContext.AppendLine("Import customer repository");

            // if it is an old version we still have the repositories in the installation directory
            if (Directory.Exists(ApplicationSettings.Directories.CustomerRepositoryDirectoryOld))
            {
                string[] filenames = Directory.GetFiles(ApplicationSettings.Directories.CustomerRepositoryDirectoryOld);
                foreach (string sourceFilename in filenames)
                {
                    string destFilename = ApplicationSettings.Directories.CustomerRepositoryDirectory + Path.GetFileName(sourceFilename);

                    try
                    {
                        // Overwrite is allowed here because the same files may already have been
                        // copied by an earlier, interrupted run.
                        File.Copy(sourceFilename, destFilename, true);
                    }
                    catch (Exception ex)
                    {
                        logContext.AppendLine($"Copy {sourceFilename} failed");
                        logContext.AppendLine(ex.ToString());
                        return false;
                    }

                    // index.xml is matched case-insensitively by its name without extension and is
                    // never changed.
                    if (destFilename.EndsWith(".xml") && Path.GetFileNameWithoutExtension(destFilename).ToLower() != "index")
                    {
                        try
                        {
                            var document = System.Xml.Linq.XDocument.Load(destFilename);
                            if (document.Root != null)
                            {
                                var fileSchemaAttribute = document.Root.Attribute("FileSchema");
                                var appVersionAttribute = document.Root.Attribute("AppVersion");
                                // Files that already carry FileSchema are left untouched, so
                                // running the import twice does not change them again.
                                if (fileSchemaAttribute == null)
                                {
                                    if (!string.IsNullOrEmpty(appVersionAttribute?.Value))
                                    {
                                        string[] parsedVersion = appVersionAttribute.Value.Split(".".ToCharArray());
                                        // Major 0 maps by minor: up to 26 gives 14.0, 27 gives
                                        // 15.0, 28 gives 16.0, anything higher 17.0. So AppVersion
                                        // "0.27.3" becomes schema 15.0 and "0.30.1" becomes 17.0.
                                        if (parsedVersion[0] == "0")
                                        {
                                            int minor = int.Parse(parsedVersion[1]);
                                            if (minor <= 26)
                                            {
                                                document.Root.SetAttributeValue("FileSchema", "14.0");
                                            }
                                            else
                                            {
                                                if (minor == 27)
                                                {
                                                    document.Root.SetAttributeValue("FileSchema", "15.0");
                                                }
                                                else if (minor == 28)
                                                {
                                                    document.Root.SetAttributeValue("FileSchema", "16.0");
                                                }
                                                else
                                                {
                                                    document.Root.SetAttributeValue("FileSchema", "17.0");
                                                }
                                            }
                                        }
                                        else if (parsedVersion[0] == "1")
                                        {
                                            // Every 1.x version maps to 14.0 regardless of the
                                            // minor part.
                                            document.Root.SetAttributeValue("FileSchema", "14.0");
                                        }
                                        else if (parsedVersion[0] == "2")
                                        {
                                            // Major 2 maps by minor: below 7 gives 14.0, 7 gives
                                            // 15.0, above 7 gives 16.0; for example "2.9" becomes
                                            // 16.0.
                                            int minor = int.Parse(parsedVersion[1]);
                                            if (minor < 7)
                                            {
                                                document.Root.SetAttributeValue("FileSchema", "14.0");
                                            }
                                            else if (minor == 7)
                                            {
                                                document.Root.SetAttributeValue("FileSchema", "15.0");
                                            }
                                            else if (minor > 7)
                                            {
                                                document.Root.SetAttributeValue("FileSchema", "16.0");
                                            }
                                        }
                                        else
                                        {
                                            // Any other major, such as "3.1", maps to 17.0.
                                            document.Root.SetAttributeValue("FileSchema", "17.0");
                                        }

                                        // Only documents that received an attribute are saved,
                                        // because the save sits inside the AppVersion check.
                                        document.Save(destFilename);
                                    }
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            logContext.AppendLine(e.ToString());
                            // The rethrow leaves the loop and the method; from Start the exception
                            // lands in its outer catch, so Start still returns true.
                            throw;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Copies every file from the application's plugins\bw folder into
        /// BrowzwearPlugInDirectory, creating the target when needed and overwriting existing
        /// files. Without source files it does nothing and returns true.
        /// </summary>
        public bool CopyBrowzwearPlugIn()
        {
            string[] filenames = null;
            if (Directory.Exists(ApplicationSettings.Directories.ApplicationDirectory + "plugins\\bw\\"))
            {
                filenames = Directory.GetFiles(ApplicationSettings.Directories.ApplicationDirectory + "plugins\\bw\\");
            }

            // filenames stays null when the source folder is missing, and both null and an empty
            // array skip the install.
            if (filenames != null && filenames.Length != 0)
            {
                logContext.AppendLine("Installing Browzwear plugin");

                string filenameTarget = ApplicationSettings.Directories.BrowzwearPlugInDirectory;
                if (Directory.Exists(filenameTarget) == false)
                {
                    try
                    {
                        if (!CreateDirectory(filenameTarget))
                        {
                            logContext.AppendLine("Failed to create directory for Browzwear plugin:");
                            return false;
                        }
                    }
                    catch (Exception ex)
                    {
                        logContext.AppendLine("Failed to extract Browzwear plugin:");
                        logContext.AppendLine(ex.ToString());

                        return false;
                    }
                }

                foreach (string filename in filenames)
                {
                    try
                    {
                        string targetFile = ApplicationSettings.Directories.BrowzwearPlugInDirectory + Path.GetFileName(filename);
                        if (File.Exists(targetFile))
                        {
                            // File.Copy with overwrite refuses a read-only target, so the
                            // read-only flag is cleared first while the other attributes are kept.
                            File.SetAttributes(targetFile, File.GetAttributes(targetFile) & ~FileAttributes.ReadOnly);
                        }

                        File.Copy(filename, targetFile, true);

                        logContext.AppendLine("update plugin " + ApplicationSettings.Directories.BrowzwearPlugInDirectory + Path.GetFileName(filename));
                    }
                    catch (Exception ex)
                    {
                        logContext.AppendLine($"installing plugin {filename} failed:");
                        logContext.AppendLine(ex.ToString());
                        // The first failed file ends the step; files copied before it stay
                        // updated.
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// The ct registry value must be written when the machine-wide key is missing or its ctPath
        /// is unusable: a folder that does not exist, a path containing \AppData\ in any casing, or
        /// a path ending with a backslash.
        /// </summary>
        public bool IsInstallCtRegistryRequired()
        {
            bool installCt = false;

            RegistryKey ctKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Dalranix\\Common Settings\\ct");
            if (ctKey == null)
            {
                installCt = true;
            }
            else
            {
                string ctPath = (string)ctKey.GetValue("ctPath", string.Empty);
                // A missing ctPath value comes back as the empty string, which Directory.Exists
                // reports as missing, so it also counts as required.
                if (!Directory.Exists(ctPath) || ctPath.Contains("\\AppData\\", StringComparison.OrdinalIgnoreCase) || ctPath.EndsWith("\\"))
                {
                    installCt = true;
                }
                ctKey.Close();
            }

            return installCt;
        }

        public bool InstallCtRegistry()
        {
            return InstallCtRegistry(null);
        }

        /// <summary>
        /// Runs the same check as IsInstallCtRegistryRequired and, when needed, points ctPath at
        /// CtDirectory under HKEY_LOCAL_MACHINE. With admin rights it then gives the Users group
        /// full control of every .ct file in the chosen folder.
        /// </summary>
        private bool InstallCtRegistry([CanBeNull] CopyDeploymentForm form)
        {
            form?.SetMessage("Install ct registry settings");
            logContext.AppendLine("install ct registry");

            bool installCt = false;

            RegistryKey ctKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Dalranix\\Common Settings\\ct");
            string ctPath = string.Empty;
            if (ctKey == null)
            {
                installCt = true;
            }
            else
            {
                ctPath = (string)ctKey.GetValue("ctPath", string.Empty);
                if (!Directory.Exists(ctPath) || ctPath.Contains("\\AppData\\", StringComparison.OrdinalIgnoreCase) || ctPath.EndsWith("\\"))
                {
                    installCt = true;
                }
                ctKey.Close();
            }

            if (installCt)
            {
                // Without admin rights this call normally throws for HKEY_LOCAL_MACHINE; a null
                // result is handled as failure and logged.
                ctKey = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Dalranix\\Common Settings\\ct", RegistryKeyPermissionCheck.ReadWriteSubTree);
                if (ctKey == null)
                {
                    logContext.AppendLine("failed to create ct registry key -> exit");
                    return false;
                }

                // The value written has no trailing-backslash check of its own; the required check
                // above treats a value ending in a backslash as unusable on the next run.
                ctPath = ApplicationSettings.Directories.CtDirectory;

                ctKey.SetValue("ctPath", ctPath);
                ctKey.Close();
            }

            // workaround as cps is not allowed to write /modify
            if (IsAdministrator)
            {
                // When the existing value was kept, ctPath is its folder; otherwise it is
                // CtDirectory, which InitDirectories created earlier in Start. GetFiles throws if
                // that folder is missing.
                foreach (string ctFilename in Directory.GetFiles(ctPath, "*.ct"))
                {
                    FileInfo fileInfo = new FileInfo(ctFilename);

                    var accessControl = fileInfo.GetAccessControl();
                    accessControl.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null), FileSystemRights.FullControl, AccessControlType.Allow));

                    fileInfo.SetAccessControl(accessControl);
                }
            }

            return true;
        }

        /// <summary>
        /// The test only checks that a GPU preference value named after the application's
        /// executable path exists, not what it holds.
        /// </summary>
        public bool IsInstallRegistryRequired()
        {
            if (Registry.GetValue("HKEY_CURRENT_USER\\Software\\Microsoft\\DirectX\\UserGpuPreferences",
                                  ApplicationSettings.Directories.ApplicationFileName, null) == null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Adds the fixed preference string for the application executable only when no value
        /// exists, so a value set by the user is kept. It always returns true.
        /// </summary>
        public bool InstallRegistry()
        {
            logContext.AppendLine("install registry");
            if (Registry.GetValue("HKEY_CURRENT_USER\\Software\\Microsoft\\DirectX\\UserGpuPreferences",
                                  ApplicationSettings.Directories.ApplicationFileName, null) == null)
            {
                // The value name is the full executable path, so an installation in another folder
                // gets its own entry.
                Registry.SetValue("HKEY_CURRENT_USER\\Software\\Microsoft\\DirectX\\UserGpuPreferences",
                                  ApplicationSettings.Directories.ApplicationFileName, "GpuPreference=2;", RegistryValueKind.String);
            }

            return true;
        }

        /// <summary>
        /// Decides whether reports must be copied again. Missing target folders mean yes; an empty
        /// source report folder or an empty source subreport folder means no. Otherwise a target
        /// file that is missing or has an older UTC write time than its source means yes.
        /// </summary>
        public bool IsCopyReportsRequired()
        {
            if (!Directory.Exists(ApplicationSettings.Directories.ReportDirectory) || !Directory.Exists(ApplicationSettings.Directories.SubReportDirectory))
            {
                return true;
            }

            string[] reports = Directory.GetFiles(ApplicationSettings.Directories.ApplicationDirectory + "reports");
            // Either source folder being empty ends the check with false, even when the other
            // folder has newer files.
            if (reports.Length == 0)
            {
                return false;
            }

            string[] subreports = Directory.GetFiles(ApplicationSettings.Directories.ApplicationDirectory + "reports\\subreports");
            if (subreports.Length == 0)
            {
                return false;
            }

            foreach (string sourceFilename in reports)
            {
                if (!File.Exists(ApplicationSettings.Directories.ReportDirectory + Path.GetFileName(sourceFilename)))
                {
                    return true;
                }

                FileInfo fileInfo0 = new FileInfo(ApplicationSettings.Directories.ReportDirectory + Path.GetFileName(sourceFilename));
                FileInfo fileInfo1 = new FileInfo(sourceFilename);
                // Only an older target counts: a target with a later timestamp than its source is
                // left alone, and equal times also mean up to date.
                if (fileInfo0.LastWriteTimeUtc < fileInfo1.LastWriteTimeUtc)
                {
                    return true;
                }
            }

            foreach (string subreport in subreports)
            {
                if (!File.Exists(ApplicationSettings.Directories.SubReportDirectory + Path.GetFileName(subreport)))
                {
                    return true;
                }

                FileInfo fileInfo0 = new FileInfo(ApplicationSettings.Directories.SubReportDirectory + Path.GetFileName(subreport));
                FileInfo fileInfo1 = new FileInfo(subreport);
                if (fileInfo0.LastWriteTimeUtc < fileInfo1.LastWriteTimeUtc)
                {
                    return true;
                }
            }

            return false;
        }

        public bool CopyReports()
        {
            return CopyReports(null);
        }

        /// <summary>
        /// Copies all files from the application's reports and reports\subreports folders into the
        /// user report folders, overwriting every target. Both target folders must already exist;
        /// the first failed copy returns false.
        /// </summary>
        public bool CopyReports([CanBeNull] CopyDeploymentForm form)
        {
            form?.SetMessage("Installing standard reports");
            logContext.AppendLine($"Installing reports to {ApplicationSettings.Directories.ReportDirectory}");
            // These folders are created by InitDirectories; this step does not create them itself.
            if (!Directory.Exists(ApplicationSettings.Directories.ReportDirectory))
            {
                logContext.AppendLine($"{ApplicationSettings.Directories.ReportDirectory} does not exist");
                return false;
            }

            if (!Directory.Exists(ApplicationSettings.Directories.SubReportDirectory))
            {
                logContext.AppendLine($"{ApplicationSettings.Directories.SubReportDirectory} does not exist");
                return false;
            }

            string[] sourceFilenames = Directory.GetFiles(ApplicationSettings.Directories.ApplicationDirectory + "reports");
            foreach (string sourceFilename in sourceFilenames)
            {
                string destFilename = ApplicationSettings.Directories.ReportDirectory + Path.GetFileName(sourceFilename);
                logContext.AppendLine($"installing {Path.GetFileName(sourceFilename)} ");
                try
                {
                    // Overwriting is unconditional here; IsCopyReportsRequired is the place that
                    // compares timestamps before a caller decides to run this.
                    File.Copy(sourceFilename, destFilename, true);
                }
                catch (Exception ex)
                {
                    logContext.AppendLine(destFilename + $" cannot be copied:" + ex);
                    
                    return false;
                }
            }

            sourceFilenames = Directory.GetFiles(ApplicationSettings.Directories.ApplicationDirectory + "reports\\subreports");
            foreach (string sourceFilename in sourceFilenames)
            {
                string destFilename = ApplicationSettings.Directories.SubReportDirectory + Path.GetFileName(sourceFilename);
                logContext.AppendLine($"installing {Path.GetFileName(sourceFilename)} ");
                try
                {
                    File.Copy(sourceFilename, destFilename, true);
                }
                catch (Exception ex)
                {
                    logContext.AppendLine(destFilename + $" cannot be copied:" + ex);

                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// togething with full updates
        /// </summary>
        public void UnInstall()
        {
            // Removes per-user and machine leftovers of this installation: the help folder, the
            // log and temp folders, the temp storage, the GPU preference value, Start menu folders
            // and the public desktop link for this version, and the machine database ini. Every
            // removal ignores failures.
            RemoveDirectory(ApplicationSettings.Directories.ApplicationHelpDirectory);
            RemoveDirectory(ApplicationSettings.Directories.LocalUserStorage + "log");
            RemoveDirectory(ApplicationSettings.Directories.LocalUserStorage + "temp");
            RemoveDirectory(ApplicationSettings.Directories.TempStorage);

            string version = Version.VersionString.Substring(0, Version.VersionString.LastIndexOf('.'));
            version = version.Substring(0, version.LastIndexOf('.'));
            string appVersion = Version.ReleaseLine;

            if (Registry.GetValue("HKEY_CURRENT_USER\\Software\\Microsoft\\DirectX\\UserGpuPreferences",
                                  ApplicationSettings.Directories.ApplicationFileName, null) != null)
            {
                RegistryKey gpuKey = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\DirectX\\UserGpuPreferences", true);
                if (gpuKey != null)
                {
                    // The value is only deleted after Registry.GetValue confirmed it exists, since
                    // DeleteValue throws for a missing name.
                    gpuKey.DeleteValue(ApplicationSettings.Directories.ApplicationFileName);
                }
            }

            // Matches every Start menu folder for this major and minor version, for example all
            // "3.2.*" folders after the product prefix.
            string[] directories = Directory.GetDirectories("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs",
                                                            "CREATE PLUS " + version + ".*");
            foreach (string directory in directories)
            {
                RemoveDirectory(directory);
            }

            // c:\users\public\desktop\
            string[] files = Directory.GetFiles("C:\\users\\public\\desktop", "CREATE PLUS " + appVersion + ".lnk");
            // The link name uses the release line, and the exact-name pattern matches at most one
            // file.
            foreach (string file in files)
            {
                RemoveFile(file);
            }

            try
            {
                // mcdb.ini is recreated by Start and InstallFileExtensions, so removing it is all
                // that is needed here.
                File.Delete(ApplicationSettings.Directories.ApplicationDirectory + "import\\mcdb.ini");
            }
            catch
            {
                // nothing to do
            }
        }

        public void CleanupOfOlderVersionsOfThisRelease()
        {
            if (!IsAdministrator)
            {
                Console.WriteLine("Admin rights required");
                return;
            }

            string version = Version.VersionString.Substring(0, Version.VersionString.LastIndexOf('.'));
            string appVersion = Version.ReleaseLine;
            
            string directoryName = ApplicationSettings.Directories.DataDirectory;
            // The search for the separator starts two characters before the end so a trailing
            // backslash is skipped; a data path like X\Y\ is cut back to X, the parent that holds
            // the release folders.
            directoryName = directoryName.Substring(0, directoryName.LastIndexOf('\\', directoryName.Length - 2));

            string[] directories = Directory.GetDirectories(directoryName, appVersion + ".*");
            foreach (string directory in directories)
            {
                // Contains tests the full path, so any folder whose path includes the current
                // three-part version is kept.
                if (!directory.Contains(version))
                {
                    RemoveDirectory(directory);
                }
            }
        }

        /// <summary>
        /// Deletes every file first and then the folder tree, ignoring each failure; a file that
        /// cannot be deleted leaves its folder, and the folder delete then fails silently as well.
        /// </summary>
        private void RemoveDirectory(string directoryName)
        {
            if (Directory.Exists(directoryName))
            {
                // AllDirectories reaches files in every subfolder, so nested files are removed one
                // by one before the tree delete.
                string[] files = Directory.GetFiles(directoryName, "*.*", SearchOption.AllDirectories);
                foreach (string file in files)
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch
                    {
                      // ignored
                    }
                }

                try
                {
                    // The recursive delete removes the now empty subfolders along with the folder
                    // itself.
                    Directory.Delete(directoryName, true);
                }
                catch
                {
                    // in case of error - do nothing
                }
            }
        }

        /// <summary>
        /// Deletes one file if it exists and ignores any error, so an uninstall never stops on a
        /// locked file.
        /// </summary>
        private static void RemoveFile(string fileName)
        {
            if (File.Exists(fileName))
            {
                try
                {
                    File.Delete(fileName);
                }
                catch
                {
                    // in case of error - do nothing
                }
            }
        }

        /// <summary>
        /// True only when the yarn database of the chosen earlier version exists and its imported
        /// flag file is absent. Both paths are built by putting the chosen version in place of the
        /// running VersionString.
        /// </summary>
        public bool IsImportYarnDbRequired()
        {
            string previousVersion = GetPreviousVersionForYarnDb();
            // The yarn database path contains the running VersionString, and Replace swaps it for
            // the chosen version to reach that version's file.
            string ydb = ApplicationSettings.Directories.YarnDatabaseFilename.Replace(Version.VersionString, previousVersion);
            string ydbFlagFile = (ApplicationSettings.Directories.LocalUserStorage + ydbImportedFileName).Replace(Version.VersionString, previousVersion);

            bool ydbExists = File.Exists(ydb);
            bool ydbActionCompletedExists = File.Exists(ydbFlagFile);

            if (ydbExists && !ydbActionCompletedExists)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Lists the release folders under the version-independent storage that contain an
        /// install_flag file, keeps four-part names at or below the running version, and returns
        /// the highest one with a last part of 0. With no four-part running version or no match, it
        /// returns an empty string.
        /// </summary>
        private string GetPreviousVersionForYarnDb()
        {
            // Only folders with an install_flag file count as installed releases.
            var directories0 = Directory.GetDirectories(ApplicationSettings.Directories.LocalUserStorageIndepended).Where((d) =>
            {
                return File.Exists(d + "\\install_flag");
            }).ToList();

            for (int ix = 0; ix < directories0.Count; ix++)
            {
                directories0[ix] = directories0[ix].Substring(ApplicationSettings.Directories.LocalUserStorageIndepended.Length,
                                                             directories0[ix].Length -
                                                             ApplicationSettings.Directories.LocalUserStorageIndepended.Length);
            }

            // parse only valid values
            List<VersionNumber> additionalVersionNumbers = new List<VersionNumber>();
            var cpsVersion = Version.VersionString.Split(".".ToCharArray());
            // The running version must have four parts; the fourth is not used in comparisons.
            if (cpsVersion.Length != 4)
            {
                return string.Empty;
            }

            VersionNumber product = new VersionNumber(int.Parse(cpsVersion[0]), int.Parse(cpsVersion[1]), int.Parse(cpsVersion[2]));

            foreach (string releaseString in directories0)
            {
                cpsVersion = releaseString.Split(".".ToCharArray());
                // Folder names that do not split into four parts are skipped; four parts that are
                // not numbers make int.Parse throw.
                if (cpsVersion.Length == 4)
                {
                    VersionNumber version2 = new VersionNumber(int.Parse(cpsVersion[0]), int.Parse(cpsVersion[1]), int.Parse(cpsVersion[2]));
                    if (product.CompareTo(version2) <= 0) // decending - exact matching version must be on top
                    {
                        additionalVersionNumbers.Add(version2);
                    }
                }
            }

            if (!additionalVersionNumbers.Any())
            {
                return string.Empty;
            }

            // The negated CompareTo sorts in descending order, so index 0 is the highest kept
            // version, the running one itself when its folder is present.
            additionalVersionNumbers.Sort();

            var number = additionalVersionNumbers[0];
            // The fourth part is always written as 0, so a folder named with a different last part
            // is reached under a ".0" name instead.
            return $"{number.ReleaseMainVersion}.{number.ReleaseSubVersion}.{number.ReleaseBugfixVersion}.0";
        }

        /// <summary>
        /// ydb use the version of one download, for sure it is no the one currenly used
        /// </summary>
        /// <returns></returns>
        public bool ImportYarnDb()
        {
            // Imports the yarn database of the version chosen by GetPreviousVersionForYarnDb into
            // the current repository and then creates the imported flag file in that version's
            // storage folder. A missing source or an existing flag returns true without importing.
            string previousVersion = GetPreviousVersionForYarnDb();
            string ydb = ApplicationSettings.Directories.YarnDatabaseFilename.Replace(Version.VersionString, previousVersion);
            string ydbActionCompleted = (ApplicationSettings.Directories.LocalUserStorage + ydbImportedFileName).Replace(Version.VersionString, previousVersion);

            bool ydbExists = File.Exists(ydb);
            bool ydbActionCompletedExists = File.Exists(ydbActionCompleted);

            // The non-short-circuit | evaluates both flags, and either a missing database or an
            // existing flag skips the import.
            if (!ydbExists | ydbActionCompletedExists)
            {
                Console.Write("relevant version found");

                if (!ydbExists)
                {
                    Console.WriteLine("no Yarn Database to import");
                }

                if (ydbActionCompletedExists)
                {
                    Console.WriteLine("Yarn Database already imported");
                }

                logContext.AppendLine("no relevant version found to import settings");
                return true;
            }

            logContext.AppendLine("ImportYarnDb");
            Console.WriteLine();
            Console.Write("Import yarn db from ");
            Console.WriteLine(previousVersion);

            logContext.AppendLine("version for import settings: " + previousVersion);
            logContext.AppendLine($"check source yarn db: {ydb}");

            // The importer and the repository provider come from the dependency container; either
            // one missing ends the import with false.
            var importer = DependencyInjectionFactory.GetInstance<IImportYdb>();
            var repositoryProvider = DependencyInjectionFactory.GetInstance<IRepositoryProvider>();

            if (importer == null || repositoryProvider == null)
            {
                Console.WriteLine("dependency injection error");
                logContext.AppendLine("dependency injection error");
                return false;
            }

            try
            {
                // A failure of the import returns false before the flag is created, so the import
                // is offered again on the next run.
                importer.ImportToDatabase(repositoryProvider, ydb);
                Console.WriteLine("- Import done");
                logContext.AppendLine("import done");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                logContext.AppendLine(ex.ToString());
                return false;
            }

            try
            {
                // The flag lives in the chosen version's storage folder; IsImportYarnDbRequired
                // checks the same path and returns false once it exists.
                File.Create(ydbActionCompleted);
                Console.WriteLine("- Create already imported file");
                logContext.AppendLine($"create a already imported flag file");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                logContext.AppendLine(ex.ToString());
            }

            // A flag file that cannot be created is only logged, so the result is still true.
            return true;
        }

        /// <summary>
        /// Every step appends to this one builder, and Done writes its full content; it grows for
        /// the lifetime of the instance.
        /// </summary>
        private readonly StringBuilder logContext = new StringBuilder();
        /// <summary>
        /// Must equal the number of folder calls in InitDirectories, currently 29, because the form
        /// shows progress as the counter against this value.
        /// </summary>
        private const int DIRECTORIES = 29;
        /// <summary>
        /// File name of the flag that records a finished yarn database import; it is joined with
        /// LocalUserStorage and then has the version swapped.
        /// </summary>
        private const string ydbImportedFileName = "ydb_imported";

        /// <summary>
        /// Static readonly fields are set when the type is first used, so
        /// ApplicationSettings.Directories.ApplicationDirectory must be valid before any member of
        /// this class runs.
        /// </summary>
        private static readonly string SOURCE_EXTENSION_DIRECTORY = ApplicationSettings.Directories.ApplicationDirectory + "Extension\\";
        private static readonly string SOURCE_EXTENSION_PATH = SOURCE_EXTENSION_DIRECTORY + "Dalranix.ExplorerExtensions.dll";

        /// <summary>
        /// Result of IsCloneToVersionCustomerRepositoryRequiredInternal: nothing to do, copy from
        /// an earlier release folder, or import from the old location with schema updates.
        /// </summary>
        private enum CustomerRepositoryCloneKind
        {
            NoClone,
            FromPreviousVersion,
            FromVeryOldVersion
        }

        private readonly struct VersionNumber : IComparable<VersionNumber>
        {
            public readonly int ReleaseMainVersion;
            public readonly int ReleaseSubVersion;
            public readonly int ReleaseBugfixVersion;

            public VersionNumber(int releaseMainVersion, int releaseSubVersion, int releaseBugfixVersion)
            {
                ReleaseMainVersion = releaseMainVersion;
                ReleaseSubVersion = releaseSubVersion;
                ReleaseBugfixVersion = releaseBugfixVersion;
            }

            /// <summary>
            /// Compares main, then sub, then bugfix number, and negates the result so List.Sort
            /// orders from highest to lowest.
            /// </summary>
            public int CompareTo(VersionNumber y)
            {
                int result = ReleaseMainVersion.CompareTo(y.ReleaseMainVersion);
                if (result == 0)
                {
                    result = ReleaseMainVersion.CompareTo(y.ReleaseMainVersion);
                }

                if (result == 0)
                {
                    result = ReleaseSubVersion.CompareTo(y.ReleaseSubVersion);
                }

                if (result == 0)
                {
                    result = ReleaseBugfixVersion.CompareTo(y.ReleaseBugfixVersion);
                }

                // Negation reverses the order: for 3.2.1 against 3.1.5 the sub numbers give 1,
                // which becomes -1, so 3.2.1 sorts first.
                return result * -1;
            }
        }
    }
}
