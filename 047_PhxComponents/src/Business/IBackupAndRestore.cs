/*
 * Backs up and restores private data; each call reports its outcome as a bool.
 */
using System;
using System.Runtime.InteropServices;

namespace Phx.Components.Business
{
    [Guid("9C2A86EB-7ACF-4CA7-9474-A2CBD2271E41")]
    public interface IBackupAndRestore
    {
        bool BackupPrivateData(string backupPath, bool backupTriggeredManually = false);
        /// <summary>
        /// Each bool flag selects one area to restore from the given backup directory.
        /// </summary>
        bool RestorePrivateData(
            string backupDirectoryPath,
            bool restoreCustomerRepository,
            bool restoreLayouts,
            bool restoreMachines,
            bool restoreReports);
    }
}
