/*
 * Installs a local copy of the help by unpacking the help archive from the application directory
 * into the help directory, then announces help requests through the event aggregator. A marker
 * file "_.installed" records the archive's byte length, and a size mismatch or a missing marker
 * triggers a fresh install. PrepareLocalHelp does the install under a modal progress dialog.
 * PrepareLocalHelpBackground does it with a tray balloon instead. Both guard the install with the
 * named system mutex "MUTEXPREPAREHELP", so separate processes do not unpack at the same time. The
 * marker is deleted first and written last, so an interrupted install is repeated on the next
 * call.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Windows;
using Hardcodet.Wpf.TaskbarNotification;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Infrastructure;
using Phx.Components.UI.Dialogs.Common.ProgressBar;
using Phx.Translation;

namespace Phx.Components.UI;

internal class HelpSystem : IHelpSystem
{
    /// <summary>
    /// Preparation runs synchronously before publishing, so the help content is unpacked before any
    /// handler reacts to the message.
    /// </summary>
    public void ShowHelp()
    {
        PrepareLocalHelp();

        EventAggregator.Publish(new ActivateHelpMessage());
    }

    public void ShowTopic(HelpTopicId topicId)
    {
        PrepareLocalHelp();

        EventAggregator.Publish(new ActivateHelpMessage(topicId));
    }

    public void ShowMessageHelp(IEvidenceMessageData evidenceMessage)
    {
        PrepareLocalHelp();

        EventAggregator.Publish(new ActivateHelpMessage(evidenceMessage));
    }

    public void PrepareLocalHelp()
    {
        // The modal install needs both the archive to exist and the local-help option to be on;
        // otherwise nothing is unpacked.
        if (IsLocalHelpInstalled && DependencyInjectionFactory.GetInstance<IInterProcessData>().GetUseLocalHelp2())
        {
            var newHelpFileInfo = new FileInfo(ApplicationSettings.Directories.ApplicationDirectory + "Dalranix.Cps.Help.dat");
            var needsHelpInstall = false;


            if (File.Exists(ApplicationSettings.Directories.ApplicationHelpDirectory + "_.installed"))
            {
                // The marker holds the archive length as text. For example, a recorded 1048576
                // against a current archive of 1050000 bytes forces a reinstall. long.Parse throws
                // if the marker content is not a number.
                var size = long.Parse(File.ReadAllText(ApplicationSettings.Directories.ApplicationHelpDirectory + "_.installed"));
                if (size != newHelpFileInfo.Length)
                    needsHelpInstall = true;
            }
            else
            {
                needsHelpInstall = true;
            }

            if (needsHelpInstall)
            {
                //Avoid multiple update processes.

                var progress = DependencyInjectionFactory.GetInstance<IPrepareHelpProgressBarDialog>();
                progress.ToDo = () =>
                {
                    // The mutex is requested already owned. If createdNew is false, another holder
                    // exists, so this waits for that holder and then returns without unpacking
                    // again.
                    var mutex = new Mutex(true, "MUTEXPREPAREHELP", out var createdNew);
                    if (!createdNew)
                    {
                        mutex.WaitOne();
                        return;
                    }

                    try
                    {
                    // Removing the marker first means a crash between here and the final write
                    // leaves no marker, which forces a reinstall next time.
                    if (File.Exists(ApplicationSettings.Directories.ApplicationHelpDirectory + "_.installed"))
                        File.Delete(ApplicationSettings.Directories.ApplicationHelpDirectory + "_.installed");

                    //Clear existing help
                    foreach (var fi in Directory.GetFiles(ApplicationSettings.Directories.ApplicationHelpDirectory, "*.*", SearchOption.AllDirectories))
                        try
                        {
                            File.Delete(fi);
                        }
                        catch
                        {
                        }

                    using (var archive = ZipFile.OpenRead(ApplicationSettings.Directories.ApplicationDirectory + "Dalranix.Cps.Help.dat"))
                    {
                        foreach (var entry in archive.Entries)
                        {
                            var fullname = entry.FullName;
                            // Zip entry names use '/' separators; they are converted to
                            // backslashes before being appended to the help directory path.
                            if (fullname.IndexOf('/') >= 0)
                                fullname = fullname.Replace("/", "\\");
                            var entrypath = ApplicationSettings.Directories.ApplicationHelpDirectory + fullname;

                            var destination = Path.GetDirectoryName(entrypath);
                            if (!string.IsNullOrEmpty(destination) && !Directory.Exists(destination))
                                Directory.CreateDirectory(destination);

                            // Zero-length entries, which include folder entries ending in a
                            // separator, are skipped because the directory step above already
                            // created their folder.
                            if (entry.Length > 0)
                                entry.ExtractToFile(entrypath, true);
                        }
                    }

                    // Written only after every entry is extracted; this is the value the size
                    // check above compares against.
                    File.WriteAllText(ApplicationSettings.Directories.ApplicationHelpDirectory + "_.installed", newHelpFileInfo.Length.ToString());

                    }
                    finally
                    {
                        // Released in finally so a failed extraction does not leave the mutex
                        // owned.
                        mutex.ReleaseMutex();
                        mutex.Dispose();
                    }
                };
                progress.DoModal(Application.Current.MainWindow);
                progress.Cleanup();
            }
        }
    }

    /// <summary>
    /// Unlike PrepareLocalHelp, this ignores the local-help option and only requires the archive to
    /// exist. It also returns immediately, without waiting, when another holder owns the mutex.
    /// </summary>
    public void PrepareLocalHelpBackground()
    {
        if (IsLocalHelpInstalled)
        {
            var newHelpFileInfo = new FileInfo(ApplicationSettings.Directories.ApplicationDirectory + "Dalranix.Cps.Help.dat");
            var needsHelpInstall = false;


            if (File.Exists(ApplicationSettings.Directories.ApplicationHelpDirectory + "_.installed"))
            {
                var size = long.Parse(File.ReadAllText(ApplicationSettings.Directories.ApplicationHelpDirectory + "_.installed"));
                if (size != newHelpFileInfo.Length)
                    needsHelpInstall = true;
            }
            else
            {
                needsHelpInstall = true;
            }

            if (needsHelpInstall)
            {
                //Avoid multiple update processes.

                var mutex = new Mutex(true, "MUTEXPREPAREHELP", out var createdNew);

                if (!createdNew)
                    return;

                TaskbarIcon taskbar = null;
                try
                {
                if (File.Exists(ApplicationSettings.Directories.ApplicationHelpDirectory + "_.installed"))
                    File.Delete(ApplicationSettings.Directories.ApplicationHelpDirectory + "_.installed");

                // A tray icon with a translated balloon shows while extracting; the finally block
                // hides and disposes it, and the null checks there cover a failure before it was
                // created.
                taskbar = new TaskbarIcon { IconSource = ImageLibrary.LoadBitmap("Resources/Images/Icons/HelpInstall.ico") };
                taskbar.ShowBalloonTip(string.Empty, TranslationManager.Translation["HelpSystem_Install_Background"].ToString(),
                    BalloonIcon.Info);

                //Clear existing help
                foreach (var fi in Directory.GetFiles(ApplicationSettings.Directories.ApplicationHelpDirectory, "*.*", SearchOption.AllDirectories))
                    try
                    {
                        File.Delete(fi);
                    }
                    catch
                    {
                    }

                using (var archive = ZipFile.OpenRead(ApplicationSettings.Directories.ApplicationDirectory + "Dalranix.Cps.Help.dat"))
                {
                    foreach (var entry in archive.Entries)
                    {
                        var fullname = entry.FullName;
                        if (fullname.IndexOf('/') >= 0)
                            fullname = fullname.Replace("/", "\\");
                        var entrypath = ApplicationSettings.Directories.ApplicationHelpDirectory + fullname;

                        var destination = Path.GetDirectoryName(entrypath);
                        if (!string.IsNullOrEmpty(destination) && !Directory.Exists(destination))
                            Directory.CreateDirectory(destination);

                        if (entry.Length > 0)
                            entry.ExtractToFile(entrypath, true);
                    }
                }

                File.WriteAllText(ApplicationSettings.Directories.ApplicationHelpDirectory + "_.installed", newHelpFileInfo.Length.ToString());
                }
                finally
                {
                    taskbar?.HideBalloonTip();
                    taskbar?.Dispose();

                    mutex.ReleaseMutex();
                    mutex.Dispose();
                }
            }
        }
    }

    /// <summary>
    /// Checks only that the archive is present, not that it has been unpacked.
    /// </summary>
    public bool IsLocalHelpInstalled => File.Exists(ApplicationSettings.Directories.ApplicationDirectory + "Dalranix.Cps.Help.dat");
}
