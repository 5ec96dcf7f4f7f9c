/*
 * Packs the customer repository, print layout, machine and report directories into a dated zip
 * archive, and restores chosen parts of such an archive over the live directories. A backup copies
 * each existing directory into a staging folder under the temp directory using DirectoryCopy. It
 * then zips that folder under a name no existing archive uses, deletes the staging folder and
 * trims the backup folder with DeleteOldBackup. A restore extracts the archive to the same kind of
 * staging folder, then for each selected part deletes the live directory and copies the extracted
 * one in its place. Both public methods clear the shared copyError field before copying and turn a
 * non-null value into a message box and a false result at the end.
 */
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Components.UI.Dialogs.Common;
using Phx.Translation;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Phx.Components.Business;

internal class BackupAndRestore : IBackupAndRestore
{
    /// <summary>
    /// Part of every archive and staging folder name, which has the form
    /// CREATE-Plus_Backup_&lt;version&gt;_&lt;yyyy-MM-dd&gt;.
    /// </summary>
    private const string APPNAME = "Plus";
    /// <summary>
    /// Holds the message of the first file that DirectoryCopy could not copy, and null when every
    /// file was copied.
    /// </summary>
    private string copyError;
    /// <summary>
    /// Returns true only when the zip was written, the staging folder was removed and every file
    /// was copied; each other outcome returns false, mostly after a message box.
    /// </summary>
    public bool BackupPrivateData(string backupPath, bool backupTriggeredManually = false)
    {
        // An automatic call does nothing unless ApplicationSettings reports the first start of
        // today, so it makes at most one backup per day; a manual call skips this check.
        if (!backupTriggeredManually && !ApplicationSettings.IsFirstStartOfToday)
        {
            return false;
        }

        // An empty or nonexistent path falls back to the user backup directory, which is created
        // if needed and published through IInterProcessData as the automatic backup path;
        // Directory.Exists also returns false for null, so null falls back too.
        if (backupPath == string.Empty || !Directory.Exists(backupPath))
        {
            backupPath = ApplicationSettings.Directories.UserBackupDirectory;
            if (!Directory.Exists(backupPath))
            {
                _ = Directory.CreateDirectory(backupPath);
            }

            DependencyInjectionFactory.GetInstance<IInterProcessData>().SetBackupAndRestoreAutomaticBackupPath(backupPath);
        }

        var version = VersionInfo.ReleaseVersion;

        // Only the date is used, so every backup of one version on one day shares this base name,
        // and the loop below adds a counter to keep names apart.
        var actualDate = DateTime.Now.Date.ToString("yyyy-MM-dd");
        var backupDirectoryName = $"CREATE-{APPNAME}_Backup_{version}_{actualDate}";

        var customerRepositoryDirectory = ApplicationSettings.Directories.CustomerRepositoryDirectory;
        var layoutsDirectory = ApplicationSettings.Directories.PrintLayoutDirectory;
        // This is plain concatenation, not Path.Combine, so the staging folder lands inside
        // TempDirectory only if that value ends with a separator.
        var tempDirectory = ApplicationSettings.Directories.TempDirectory + backupDirectoryName;
        var machineDirectory = ApplicationSettings.Directories.MachineDirectory;
        var reportDirectory = ApplicationSettings.Directories.ReportDirectory;

        var tempCustomerRepositoryDirectory = Path.Combine(tempDirectory, "customer_repository");
        var tempLayoutsDirectory = Path.Combine(tempDirectory, "layouts");
        var tempMachineDirectory = Path.Combine(tempDirectory, "Machines");
        var tempReportDirectory = Path.Combine(tempDirectory, "reports");

        // Only a manual backup stops here with a message; an automatic backup goes on and zips an
        // empty staging folder.
        if (!Directory.Exists(customerRepositoryDirectory) && !Directory.Exists(layoutsDirectory) && !Directory.Exists(machineDirectory) && !Directory.Exists(reportDirectory) && backupTriggeredManually)
        {
            _ = PhxMessageBox.Show(TranslationManager.Translation["BackupAndRestore_NoDataForBackup"].ToString());
            return false;
        }

        // Cleared before any copy, so a message left by an earlier call is never reported again.
        copyError = null;
        _ = Directory.CreateDirectory(tempDirectory);

        // Each part that exists is copied into a fixed subfolder name, which RestorePrivateData
        // later matches; a missing part only triggers a message on a manual backup, and the other
        // parts are still copied.
        if (Directory.Exists(customerRepositoryDirectory))
        {
            DirectoryCopy(customerRepositoryDirectory, tempCustomerRepositoryDirectory, true);
        }
        else if (!Directory.Exists(customerRepositoryDirectory) && backupTriggeredManually)
        {
            _ = PhxMessageBox.Show(TranslationManager.Translation["BackupAndRestore_CustomerRepositoryNoBackup"].ToString());
        }

        if (Directory.Exists(layoutsDirectory))
        {
            DirectoryCopy(layoutsDirectory, tempLayoutsDirectory, true);
        }
        else if (!Directory.Exists(layoutsDirectory) && backupTriggeredManually)
        {
            _ = PhxMessageBox.Show(TranslationManager.Translation["BackupAndRestore_LayoutsNoBackup"].ToString());
        }

        if (Directory.Exists(machineDirectory))
        {
            DirectoryCopy(machineDirectory, tempMachineDirectory, true);
        }
        else if (!Directory.Exists(machineDirectory) && backupTriggeredManually)
        {
            _ = PhxMessageBox.Show(TranslationManager.Translation["BackupAndRestore_MachinesNoBackup"].ToString());
        }

        if (Directory.Exists(reportDirectory))
        {
            DirectoryCopy(reportDirectory, tempReportDirectory, true);
        }
        else if (!Directory.Exists(reportDirectory) && backupTriggeredManually)
        {
            _ = PhxMessageBox.Show(TranslationManager.Translation["BackupAndRestore_ReportsNoBackup"].ToString());
        }

        if (!Directory.Exists(backupPath))
        {
            _ = Directory.CreateDirectory(backupPath);
        }

        // Picks a free archive name: if X.zip exists it tries X(1).zip, then X(2).zip, and so on
        // until no file with that name exists.
        int i = 1;
        string tempPath = backupDirectoryName;

        while (File.Exists(backupPath + "\\" + tempPath + ".zip"))
        {
            tempPath = backupDirectoryName + "(" + i++ + ")";
        }

        backupDirectoryName = tempPath;

        // If zipping fails, the staging folder is removed before the message is shown; if that
        // removal also fails, the method returns false with no message.
        try
        {
            ZipFile.CreateFromDirectory(tempDirectory, backupPath + "\\" + backupDirectoryName + ".zip");
        }
        catch (UnauthorizedAccessException)
        {
            try
            {
                Directory.Delete(tempDirectory, true);
            }
            catch (Exception)
            {
                return false;
            }

            _ = PhxMessageBox.Show(TranslationManager.Translation["BackupAndRestore_NoWritePermissionBackupPath"].ToString());
            return false;
        }
        catch (Exception ex)
        {
            try
            {
                Directory.Delete(tempDirectory, true);
            }
            catch (Exception)
            {
                return false;
            }

            _ = PhxMessageBox.Show(ex.Message);
            return false;
        }

        // The staging folder is removed whether or not any copy failed, and a failure to remove it
        // ends the call before old backups are trimmed.
        try
        {
            Directory.Delete(tempDirectory, true);
        }
        catch (Exception)
        {
            return false;
        }

        // Runs after the new zip exists, so that archive counts toward the file limit in
        // DeleteOldBackup.
        DeleteOldBackup(backupPath);

        // The zip holds every file that could be copied; a skipped file is reported and the
        // backup counts as failed.
        if (copyError != null)
        {
            _ = PhxMessageBox.Show(copyError);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Extracts the archive at backupDirectoryPath, and each of the four flags selects whether the
    /// matching part replaces the live directory; returns false if extraction fails, the archive
    /// holds none of the four parts, or a file copy fails.
    /// </summary>
    public bool RestorePrivateData(string backupDirectoryPath, bool restoreCustomerRepository, bool restoreLayouts, bool restoreMachines, bool restoreReports)
    {
        var version = VersionInfo.ReleaseVersion;

        var actualDate = DateTime.Now.Date.ToString("yyyy-MM-dd");
        // The staging name comes from the current version and today's date, not from the archive's
        // own name.
        var backupSubDirectoryName = $"CREATE-{APPNAME}_Backup_{version}_{actualDate}";

        var tempDirectory = ApplicationSettings.Directories.TempDirectory + backupSubDirectoryName;

        var tempCustomerRepositoryDirectory = Path.Combine(tempDirectory, "customer_repository");
        var tempLayoutsDirectory = Path.Combine(tempDirectory, "layouts");
        var tempMachineDirectory = Path.Combine(tempDirectory, "Machines");
        var tempReportDirectory = Path.Combine(tempDirectory, "reports");

        var customerRepositoryPath = ApplicationSettings.Directories.CustomerRepositoryDirectory;
        var layoutPath = ApplicationSettings.Directories.PrintLayoutDirectory;
        var machinePath = ApplicationSettings.Directories.MachineDirectory;
        var reportPath = ApplicationSettings.Directories.ReportDirectory;

        try
        {
            // Any exception during extraction is reported as an invalid backup file.
            ZipFile.ExtractToDirectory(backupDirectoryPath, tempDirectory);
        }
        catch
        {
            _ = PhxMessageBox.Show(TranslationManager.Translation["BackupAndRestore_InvalidBackupFile"].ToString());
            return false;
        }

        DirectoryInfo tempDirectoryInfo = new(tempDirectory);
        DirectoryInfo[] tempSubDirectories = tempDirectoryInfo.GetDirectories();
        _ = tempDirectoryInfo.GetFiles();

        // Nothing is deleted or copied unless at least one of the four expected folders came out
        // of the archive.
        if (!Directory.Exists(tempCustomerRepositoryDirectory) && !Directory.Exists(tempLayoutsDirectory) && !Directory.Exists(tempMachineDirectory) && !Directory.Exists(tempReportDirectory))
        {
            _ = PhxMessageBox.Show(TranslationManager.Translation["BackupAndRestore_BackupContainsNoFiles"].ToString());
            return false;
        }

        bool doesCustomerRepositoryExists = Directory.Exists(tempCustomerRepositoryDirectory);
        bool doesLayoutsExists = Directory.Exists(tempLayoutsDirectory);
        bool doesMachinesExists = Directory.Exists(tempMachineDirectory);
        bool doesReportsExists = Directory.Exists(tempReportDirectory);

        // A part that is requested but missing from the archive is reported here, and the parts
        // that are present are still restored.
        if (!doesCustomerRepositoryExists && restoreCustomerRepository)
        {
            _ = PhxMessageBox.Show(TranslationManager.Translation["BackupAndRestore_CustomerRepositoryNoRestore"].ToString());
        }

        if (!doesLayoutsExists && restoreLayouts)
        {
            _ = PhxMessageBox.Show(TranslationManager.Translation["BackupAndRestore_LayoutsNoRestore"].ToString());
        }

        if (!doesMachinesExists && restoreMachines)
        {
            _ = PhxMessageBox.Show(TranslationManager.Translation["BackupAndRestore_MachinesNoRestore"].ToString());
        }

        if (!doesReportsExists && restoreReports)
        {
            _ = PhxMessageBox.Show(TranslationManager.Translation["BackupAndRestore_ReportsNoRestore"].ToString());
        }

        copyError = null;
        // Extracted top-level folders are matched by a case-sensitive check on the end of their
        // names. The live directory is deleted first so that no stale files remain. If deletion
        // fails, the error is shown and the copy still runs, overwriting files in the remaining
        // directory.
        foreach (DirectoryInfo subDir in tempSubDirectories)
        {
            if (subDir.FullName.EndsWith("customer_repository") && restoreCustomerRepository)
            {
                if (Directory.Exists(customerRepositoryPath))
                {
                    try
                    {
                        Directory.Delete(customerRepositoryPath, true);
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                        _ = PhxMessageBox.Show(ex.Message);
                    }
                    catch
                    {
                        _ = PhxMessageBox.Show(TranslationManager.Translation["BackupAndRestore_CustomerRepositoryNoRestore"].ToString());
                    }
                }

                // Copies from the fixed staging path rather than from subDir, so the folder's
                // exact name must match the one the backup writes.
                DirectoryCopy(tempCustomerRepositoryDirectory, customerRepositoryPath, true);
            }
            else if (subDir.FullName.EndsWith("layouts") && restoreLayouts)
            {
                if (Directory.Exists(layoutPath))
                {
                    try
                    {
                        Directory.Delete(layoutPath, true);
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                        _ = PhxMessageBox.Show(ex.Message);
                    }
                    catch
                    {
                        _ = PhxMessageBox.Show(TranslationManager.Translation["BackupAndRestore_LayoutsNoRestore"].ToString());
                    }
                }

                DirectoryCopy(tempLayoutsDirectory, layoutPath, true);
            }
            else if (subDir.FullName.EndsWith("Machines") && restoreMachines)
            {
                if (Directory.Exists(machinePath))
                {
                    try
                    {
                        Directory.Delete(machinePath, true);
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                        _ = PhxMessageBox.Show(ex.Message);
                    }
                    catch
                    {
                        _ = PhxMessageBox.Show(TranslationManager.Translation["BackupAndRestore_MachinesNoRestore"].ToString());
                    }
                }

                DirectoryCopy(tempMachineDirectory, machinePath, true);
            }
            else if (subDir.FullName.EndsWith("reports") && restoreReports)
            {
                if (Directory.Exists(reportPath))
                {
                    try
                    {
                        Directory.Delete(reportPath, true);
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                        _ = PhxMessageBox.Show(ex.Message);
                    }
                    catch
                    {
                        _ = PhxMessageBox.Show(TranslationManager.Translation["BackupAndRestore_ReportsNoRestore"].ToString());
                    }
                }
                DirectoryCopy(tempReportDirectory, reportPath, true);
            }
        }

        // A failure to remove the staging folder is shown but does not change the result.
        try
        {
            Directory.Delete(tempDirectory, true);
        }
        catch (Exception ex)
        {
            _ = PhxMessageBox.Show(ex.Message);
        }

        if (copyError != null)
        {
            _ = PhxMessageBox.Show(copyError);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Counts every file in the folder, not only backup archives. Above 10 files it deletes just
    /// one, the file with the oldest LastWriteTime; for example, 12 files become 11, so several
    /// backups may be needed to get back to 10.
    /// </summary>
    private void DeleteOldBackup(string backupFolderPath)
    {
        DirectoryInfo dirInfo = new(backupFolderPath);
        FileInfo[] dirInfoFiles = dirInfo.GetFiles();
        if (dirInfoFiles.Length > 10)
        {
            var filesOrderedByDate = dirInfoFiles.OrderBy(i => i.LastWriteTime);
            // Delete earliest created file

            var fileInfo = filesOrderedByDate.First();

            File.Delete(fileInfo.FullName);
        }
    }

    /// <summary>
    /// Recursive copy that overwrites existing files; a file that cannot be copied is skipped and
    /// the first such error is kept in copyError, so callers can report an incomplete copy.
    /// </summary>
    private void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
    {
        DirectoryInfo dir = new(sourceDirName);
        // If the source directory does not exist, throw an exception.
        if (!dir.Exists)
        {
            throw new DirectoryNotFoundException($"Source directory does not exist or could not be found: {sourceDirName}");
        }

        DirectoryInfo[] dirs = dir.GetDirectories();

        // If the destination directory does not exist, create it.
        _ = Directory.CreateDirectory(destDirName);

        // Get the files in the directory and copy them to the new location.
        FileInfo[] files = dir.GetFiles();
        foreach (FileInfo file in files)
        {
            string temppath = Path.Combine(destDirName, file.Name);
            try
            {
                _ = file.CopyTo(temppath, true);
            }
            catch (Exception ex)
            {
                // The ??= keeps only the first failure message; later failures are skipped
                // silently, and the loop goes on with the next file.
                copyError ??= ex.Message;
                continue;
            }
        }

        // If copying subdirectories, copy them and their contents to new location.
        if (copySubDirs)
        {
            foreach (DirectoryInfo subDir in dirs)
            {
                string temppath = Path.Combine(destDirName, subDir.Name);
                // Recurses with the same flag, so with copySubDirs true the whole tree below the
                // source is copied.
                DirectoryCopy(subDir.FullName, temppath, copySubDirs);
            }
        }
    }
}
