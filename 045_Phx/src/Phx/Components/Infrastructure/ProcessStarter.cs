/*
 * Starts the companion executables, tools, the browser and Windows Explorer from the WPF front
 * end, and reports a missing executable in an error message box instead of launching it. Most
 * launchers check that the file exists before starting anything. Several tool launchers first look
 * for a running copy of the same tool and bring its window to the front, so only one instance is
 * opened. The helpers that run a converter or send a file to the machine are synchronous: they
 * redirect standard output, read it to the end and wait for the child to exit. Most other
 * launchers return at once and leave the started process unmanaged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Phx.Translation;
using Phx.Components.Infrastructure.Win32Helper;

namespace Phx.Components.Infrastructure;

public static class ProcessStarter
{
    /// <summary>
    /// Checks and starts ApplicationFileName with an empty argument list, so the process gets no
    /// command-line arguments; this is a different path from the one used by the overload below.
    /// </summary>
    public static void StartPhxApp()
    {
        if (!File.Exists(ApplicationSettings.Directories.ApplicationFileName))
        {
            _ = MessageBox.Show(ApplicationSettings.Directories.ApplicationFileName + " not found", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        _ = Process.Start(ApplicationSettings.Directories.ApplicationFileName, new List<string>());
    }

    /// <summary>
    /// Checks and starts PhxAppFilename, passing the arguments as a single unparsed command-line
    /// string.
    /// </summary>
    public static void StartPhxApp(string arguments)
    {
        if (!File.Exists(ApplicationSettings.Directories.PhxAppFilename))
        {
            _ = MessageBox.Show(ApplicationSettings.Directories.PhxAppFilename + " not found", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        _ = Process.Start(ApplicationSettings.Directories.PhxAppFilename, arguments);
    }

    /// <summary>
    /// Hands the arguments straight to explorer.exe without checking a file, so whatever Explorer
    /// does with them decides what opens.
    /// </summary>
    public static void StartWindowsExplorer(string arguments)
    {
        _ = Process.Start("explorer.exe", arguments);
    }

    /// <summary>
    /// Order matters: the existence check runs first, then a running copy is reused, and only if
    /// none qualifies is a new process started.
    /// </summary>
    public static void OpenKeExplorer(string arguments)
    {
        if (!File.Exists(ApplicationSettings.Directories.PhxKnitExplorerFilename))
        {
            _ = MessageBox.Show(ApplicationSettings.Directories.PhxKnitExplorerFilename + " not found", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        if (BringKexIntoViewIfAlreadyRunning())
        {
            return;
        }

        // Invoke is synchronous, so the calling thread waits until the UI dispatcher has run
        // Process.Start; the returned object is discarded.
        _ = ApplicationSettings.UIDispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                                                                                              {
                                                                                                  _ = Process.Start(ApplicationSettings.Directories.PhxKnitExplorerFilename, arguments);
                                                                                              }));
    }

    /// <summary>
    /// Same flow as OpenKeExplorer, using the DXF import executable and its own running-instance
    /// check.
    /// </summary>
    public static void OpenDfxImport(string arguments)
    {
        if (!File.Exists(ApplicationSettings.Directories.PhxDxfImportFilename))
        {
            _ = MessageBox.Show(ApplicationSettings.Directories.PhxDxfImportFilename + " not found", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        if (BringDxfImportIntoViewIfAlreadyRunning())
        {
            return;
        }

        _ = ApplicationSettings.UIDispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                                                                                              {
                                                                                                  _ = Process.Start(ApplicationSettings.Directories.PhxDxfImportFilename, arguments);
                                                                                              }));
    }

    /// <summary>
    /// Has no running-instance check, so every call that finds the file starts another editor
    /// process on the UI dispatcher.
    /// </summary>
    public static void OpenUserTemplateEditor(string arguments)
    {
        if (!File.Exists(ApplicationSettings.Directories.UserTemplateEditorFilename))
        {
            _ = MessageBox.Show(ApplicationSettings.Directories.UserTemplateEditorFilename + " not found", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        _ = ApplicationSettings.UIDispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                                                                                              {
                                                                                                  _ = Process.Start(ApplicationSettings.Directories.UserTemplateEditorFilename, arguments);
                                                                                              }));
    }

    /// <summary>
    /// Like OpenUserTemplateEditor: existence check, then a new process started through the UI
    /// dispatcher on every call.
    /// </summary>
    public static void OpenSequenceEditor(string arguments)
    {
        if (!File.Exists(ApplicationSettings.Directories.SequenceEditorFilename))
        {
            _ = MessageBox.Show(ApplicationSettings.Directories.SequenceEditorFilename + " not found", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        _ = ApplicationSettings.UIDispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                                                                                              {
                                                                                                  _ = Process.Start(ApplicationSettings.Directories.SequenceEditorFilename, arguments);
                                                                                              }));
    }

    /// <summary>
    /// Returns the started Process so the caller can track or wait for it; no existence check or
    /// message box is done here.
    /// </summary>
    public static Process StartNotepad(string arguments)
    {
        return Process.Start(ApplicationSettings.Directories.NotepadFilename, arguments);
    }

    /// <summary>
    /// Starts the image import tool without arguments, unless a qualifying running copy was brought
    /// to the front.
    /// </summary>
    public static void StartImageImportTool()
    {
        if (!File.Exists(ApplicationSettings.Directories.PhxImageImportToolFilename))
        {
            _ = MessageBox.Show(ApplicationSettings.Directories.PhxImageImportToolFilename + " not found", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        if (BringImageImportToolIntoViewIfAlreadyRunning())
        {
            return;
        }

        _ = ApplicationSettings.UIDispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                                                                                              {
                                                                                                  _ = Process.Start(ApplicationSettings.Directories.PhxImageImportToolFilename);
                                                                                              }));
    }

    /// <summary>
    /// Opens the URL indirectly by writing a small HTML page whose meta refresh, with a delay of 0
    /// seconds, sends the browser to the URL at once; the link in the body is the fallback if the
    /// refresh does not fire.
    /// </summary>
    public static void StartBrowser(string url)
    {
        StringBuilder sb = new();
        _ = sb.AppendLine(@"<!DOCTYPE html>");
        _ = sb.AppendLine(@"<html>");
        _ = sb.AppendLine(@"<head>");
        // The URL is inserted as given into both the meta content and the href attribute.
        _ = sb.AppendLine($@"<meta http-equiv=""refresh"" content=""0; url='{url}'"" />");
        _ = sb.AppendLine(@"</head>");
        _ = sb.AppendLine(@"<body>");
        _ = sb.AppendLine($@"<p>Please follow <a href=""{url}"">this link</a>.</p>");
        _ = sb.AppendLine(@"</body>");
        _ = sb.AppendLine(@"</html>");
        // The page always goes to the same file name in the temp folder, so each call overwrites
        // the previous redirect page.
        File.WriteAllText(Path.GetTempPath() + "redirect.html", sb.ToString());
        // Explorer receives the .html path and opens it with whatever program is associated with
        // HTML files, usually the default browser.
        _ = Process.Start("explorer", Path.GetTempPath() + "redirect.html");
    }

    /// <summary>
    /// Same redirect page as the string overload, but it writes uri.AbsoluteUri, the escaped
    /// absolute form of the Uri.
    /// </summary>
    public static void StartBrowser(Uri uri)
    {
        StringBuilder sb = new();
        _ = sb.AppendLine(@"<!DOCTYPE html>");
        _ = sb.AppendLine(@"<html>");
        _ = sb.AppendLine(@"<head>");
        _ = sb.AppendLine($@"<meta http-equiv=""refresh"" content=""0; url='{uri.AbsoluteUri}'"" />");
        _ = sb.AppendLine(@"</head>");
        _ = sb.AppendLine(@"<body>");
        _ = sb.AppendLine($@"<p>Please follow <a href=""{uri.AbsoluteUri}"">this link</a>.</p>");
        _ = sb.AppendLine(@"</body>");
        _ = sb.AppendLine(@"</html>");
        File.WriteAllText(Path.GetTempPath() + "redirect.html", sb.ToString());
        _ = Process.Start("explorer", Path.GetTempPath() + "redirect.html");
    }

    /// <summary>
    /// Completes synchronously despite the Task return type: the result is set before returning. It
    /// is null when a running copy was brought to the front, and otherwise the value Process.Start
    /// returned for the new editor.
    /// </summary>
    public static Task<Process> StartSetupEditor2AppAsync(string arguments, string applicationName)
    {
        TaskCompletionSource<Process> returnProcess = new();

        if (BringSetupEditorIntoViewIfAlreadyRunning())
        {
            returnProcess.SetResult(null);
            return returnProcess.Task;
        }

        ProcessStartInfo startInfo = new(ApplicationSettings.Directories.SetupEditor2AppFileName);
        // ArgumentList quotes each entry separately, so spaces inside either value stay within one
        // argument; null becomes an empty argument, so the second value keeps its position.
        startInfo.ArgumentList.Add(arguments ?? string.Empty);
        startInfo.ArgumentList.Add(applicationName ?? string.Empty);

        returnProcess.SetResult(Process.Start(startInfo));

        return returnProcess.Task;
    }

    /// <summary>
    /// Runs the send tool hidden and blocks the caller until it finishes. For example, knitLanId 3
    /// with isEALL true and isEAY false produces the arguments filePath, ipAddress, "3", "-EALL".
    /// </summary>
    public static void StartSendToMachine(string filePath, string ipAddress, int knitLanId, bool isEALL, bool isEAY)
    {
        Process process = new();
        process.StartInfo.FileName = ApplicationSettings.Directories.SendFileToMachine;
        process.StartInfo.ArgumentList.Add(filePath ?? string.Empty);
        process.StartInfo.ArgumentList.Add(ipAddress ?? string.Empty);
        process.StartInfo.ArgumentList.Add(knitLanId.ToString());
        if (isEALL)
        {
            process.StartInfo.ArgumentList.Add("-EALL");
        }

        if (isEAY)
        {
            process.StartInfo.ArgumentList.Add("-EAY");
        }

        process.StartInfo.CreateNoWindow = true;
        // UseShellExecute must be false for the output and input redirection set below to work.
        process.StartInfo.UseShellExecute = false;
        process.StartInfo.RedirectStandardOutput = true;
        process.StartInfo.RedirectStandardInput = true;
        _ = process.Start();
        // Reading output to the end before waiting keeps the child from blocking on a full output
        // pipe; this call itself returns only once the child closes its output.
        _ = process.StandardOutput.ReadToEnd();
        // Shows the translated success message only if the tool exits within 15000 ms with exit
        // code 0; a timeout or any other code ends silently.
        if (process.WaitForExit(15000) && process.ExitCode == 0)
        {
            _ = MessageBox.Show(TranslationManager.Translation["SendPatternToMachine_Successful"].ToString(), TranslationManager.Translation["AppTitle"].ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }

    /// <summary>
    /// The executable path depends on currentLanguage and is looked up again for the check, the
    /// error message and the start.
    /// </summary>
    public static void StartOrderingApp(string arguments, string currentLanguage)
    {
        if (!File.Exists(ApplicationSettings.Directories.GetOrderAppFileName(currentLanguage)))
        {
            _ = MessageBox.Show(ApplicationSettings.Directories.GetOrderAppFileName(currentLanguage) + " not found", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        _ = Process.Start(ApplicationSettings.Directories.GetOrderAppFileName(currentLanguage), arguments);
    }

    /// <summary>
    /// Same pattern as StartOrderingApp, choosing the sequence editor executable by language.
    /// </summary>
    public static void StartSequenceEditorApp(string arguments, string currentLanguage)
    {
        if (!File.Exists(ApplicationSettings.Directories.GetSequenceAppFileName(currentLanguage)))
        {
            _ = MessageBox.Show(ApplicationSettings.Directories.GetSequenceAppFileName(currentLanguage) + " not found", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        _ = Process.Start(ApplicationSettings.Directories.GetSequenceAppFileName(currentLanguage), arguments);
    }

    /// <summary>
    /// Same pattern, choosing the sequence list editor executable by language.
    /// </summary>
    public static void StartSequenceListEditorApp(string arguments, string currentLanguage)
    {
        if (!File.Exists(ApplicationSettings.Directories.GetSequenceListAppFileName(currentLanguage)))
        {
            _ = MessageBox.Show(ApplicationSettings.Directories.GetSequenceListAppFileName(currentLanguage) + " not found", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        _ = Process.Start(ApplicationSettings.Directories.GetSequenceListAppFileName(currentLanguage), arguments);
    }

    /// <summary>
    /// Returns -1 when the converter executable is missing; otherwise it returns the converter's
    /// exit code after an unbounded wait.
    /// </summary>
    public static int OpenConvertFiles(string fileName, string workingDirectory)
    {
        if (!File.Exists(ApplicationSettings.Directories.ConvertFilesFilename))
        {
            _ = MessageBox.Show(ApplicationSettings.Directories.ConvertFilesFilename + " not found", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            return -1;
        }

        Process process = new()
                          {
                              StartInfo =
                                  {
                                      FileName = ApplicationSettings.Directories.ConvertFilesFilename
                                  }
                          };

        process.StartInfo.ArgumentList.Add(fileName ?? string.Empty);
        // Trailing whitespace is trimmed from the directory, which is passed as the second
        // argument rather than set as the process working directory.
        process.StartInfo.ArgumentList.Add((workingDirectory ?? string.Empty).TrimEnd());
        process.StartInfo.CreateNoWindow = true;
        process.StartInfo.UseShellExecute = false;
        process.StartInfo.RedirectStandardOutput = true;
        process.StartInfo.RedirectStandardInput = true;
        _ = process.Start();
        // Output is drained before waiting so the child does not stall on a full pipe.
        _ = process.StandardOutput.ReadToEnd();
        process.WaitForExit();

        return process.ExitCode;
    }

    /// <summary>
    /// Runs RegExtension.exe from the application directory with the argument "SC" and waits
    /// without a timeout. The result is true for any exit code except -1, and false when
    /// Process.Start returns null.
    /// </summary>
    public static bool StartSmartcardCheck()
    {
        Process process = Process.Start(ApplicationSettings.Directories.ApplicationDirectory + "RegExtension.exe", "SC");
        if (process != null)
        {
            process.WaitForExit();
            return process.ExitCode != -1;
        }

        return false;
    }

    /// <summary>
    /// Scans processes whose name equals the executable file name without its extension. The first
    /// one whose main module carries the fixed version string is restored and brought to the
    /// foreground, and the method returns true; otherwise it returns false.
    /// </summary>
    private static bool BringKexIntoViewIfAlreadyRunning()
    {
        // SW_RESTORE tells ShowWindowAsync to restore a minimized or maximized window to its
        // normal size and position.
        const int SW_RESTORE = 9;
        Process[] kexProcesses = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(ApplicationSettings.Directories.PhxKnitExplorerFilename));
        foreach (Process process in kexProcesses)
        {
            try
            {
                // Reading Handle or MainModule can throw for processes this user may not open; the
                // empty catch skips such a process and moves on to the next one.
                if (process.Handle != IntPtr.Zero)
                {
                    // A process with the same name is reused only if its file version equals this
                    // exact string; other versions are ignored, and a new instance is then
                    // started.
                    if (process.MainModule?.FileVersionInfo.FileVersion == "2.11.3700.0")
                    {
                        IntPtr mainWindowHandle = process.MainWindowHandle;
                        // ShowWindowAsync only posts the restore request and does not wait;
                        // SetForegroundWindow then asks for the window to be activated.
                        _ = Win32User32.ShowWindowAsync(new HandleRef(null, mainWindowHandle), SW_RESTORE);
                        _ = Win32User32.SetForegroundWindow(process.MainWindowHandle);
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        return false;
    }

    /// <summary>
    /// Same search and activation as the knit explorer check, but matches on the DXF import
    /// executable name.
    /// </summary>
    private static bool BringDxfImportIntoViewIfAlreadyRunning()
    {
        const int SW_RESTORE = 9;
        Process[] kexProcesses = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(ApplicationSettings.Directories.PhxDxfImportFilename));
        foreach (Process process in kexProcesses)
        {
            try
            {
                if (process.Handle != IntPtr.Zero)
                {
                    if (process.MainModule?.FileVersionInfo.FileVersion == "2.11.3700.0")
                    {
                        IntPtr mainWindowHandle = process.MainWindowHandle;
                        _ = Win32User32.ShowWindowAsync(new HandleRef(null, mainWindowHandle), SW_RESTORE);
                        _ = Win32User32.SetForegroundWindow(process.MainWindowHandle);
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        return false;
    }

    /// <summary>
    /// Same search as the other checks, using the setup editor name; a true result makes
    /// StartSetupEditor2AppAsync complete with null.
    /// </summary>
    private static bool BringSetupEditorIntoViewIfAlreadyRunning()
    {
        const int SW_RESTORE = 9;
        Process[] kexProcesses = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(ApplicationSettings.Directories.SetupEditor2AppFileName));
        foreach (Process process in kexProcesses)
        {
            try
            {
                if (process.Handle != IntPtr.Zero)
                {
                    if (process.MainModule?.FileVersionInfo.FileVersion == "2.11.3700.0")
                    {
                        IntPtr mainWindowHandle = process.MainWindowHandle;
                        _ = Win32User32.ShowWindowAsync(new HandleRef(null, mainWindowHandle), SW_RESTORE);
                        _ = Win32User32.SetForegroundWindow(process.MainWindowHandle);
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        return false;
    }

    /// <summary>
    /// Same search and activation, matching the image import tool executable name.
    /// </summary>
    private static bool BringImageImportToolIntoViewIfAlreadyRunning()
    {
        const int SW_RESTORE = 9;
        Process[] kexProcesses = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(ApplicationSettings.Directories.PhxImageImportToolFilename));
        foreach (Process process in kexProcesses)
        {
            try
            {
                if (process.Handle != IntPtr.Zero)
                {
                    if (process.MainModule?.FileVersionInfo.FileVersion == "2.11.3700.0")
                    {
                        IntPtr mainWindowHandle = process.MainWindowHandle;
                        _ = Win32User32.ShowWindowAsync(new HandleRef(null, mainWindowHandle), SW_RESTORE);
                        _ = Win32User32.SetForegroundWindow(process.MainWindowHandle);
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        // Reached when no process matched the name or version or when every candidate threw, so
        // the caller starts a new instance.
        return false;
    }
}
