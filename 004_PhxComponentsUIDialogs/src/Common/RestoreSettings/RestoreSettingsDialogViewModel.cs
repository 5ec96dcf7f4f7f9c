using Phx.Framework;
using System;
using System.IO.Compression;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.Dialogs.Common.RestoreSettings;

/// <summary>
/// Dialog state for choosing which parts of a backup archive to restore. The four single options
/// drive the derived "all" checkbox exposed as RestoreAllData.
/// </summary>
public class RestoreSettingsDialogViewModel : DialogViewModelBase
{
    #region private fields

    private bool restoreCustomerRepository;
    private bool restoreLayouts;
    private bool restoreMachines;
    private bool? restoreAllData;
    private bool restoreReports;
    private string restoreFilepath;

    #endregion

    #region Properties

    public bool RestoreCustomerRepository
    {
        get => restoreCustomerRepository;
        set
        {
            if (restoreCustomerRepository != value)
            {
                restoreCustomerRepository = value;
                // Any change to a single option makes the "all" checkbox re-read its getter, which
                // recomputes it from the four options.
                OnPropertyChanged(() => RestoreAllData);
                OnAutoPropertyChanged();
            }
        }
    }

    public bool RestoreLayouts
    {
        get => restoreLayouts;
        set
        {
            if (restoreLayouts != value)
            {
                restoreLayouts = value;
                OnPropertyChanged(() => RestoreAllData);
                OnAutoPropertyChanged();
            }
        }
    }

    public bool RestoreMachines
    {
        get => restoreMachines;
        set
        {
            if (restoreMachines != value)
            {
                restoreMachines = value;
                OnPropertyChanged(() => RestoreAllData);
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// On every read this is derived from the four options. The field only holds the last computed
    /// or requested value.
    /// </summary>
    public bool? RestoreAllData
    {
        get
        {
            // Reading overwrites the field. RestoreAllDataEnabled reads that field, so it is
            // notified here to stay in step.
            restoreAllData = AllOptionsChecked();
            OnPropertyChanged(() => RestoreAllDataEnabled);
            return restoreAllData;
        }
        set
        {
            if (restoreAllData != value)
            {
                // The comparison above uses the value the getter last computed.
                restoreAllData = ToggleAllOptions(restoreAllData, value);
                // A null result leaves all four options unchanged.
                if (restoreAllData == true)
                {
                    RestoreCustomerRepository = true;
                    RestoreLayouts = true;
                    RestoreMachines = true;
                    RestoreReports = true;
                }
                else if (restoreAllData == false)
                {
                    RestoreCustomerRepository = false;
                    RestoreLayouts = false;
                    RestoreMachines = false;
                    RestoreReports = false;
                }
                OnPropertyChanged(() => RestoreAllDataEnabled);
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// False only when every option is cleared. Checked and mixed states both keep it enabled.
    /// </summary>
    public bool RestoreAllDataEnabled => restoreAllData != false;
    
    public bool RestoreReports
    {
        get => restoreReports;
        set
        {
            if (restoreReports != value)
            {
                restoreReports = value;
                OnPropertyChanged(() => RestoreAllData);
                OnAutoPropertyChanged();
            }
        }
    }

    public string RestoreFilePath
    {
        get => restoreFilepath;
        set
        {
            if (restoreFilepath != value)
            {
                restoreFilepath = value;
                // The scan reads RestoreFilePath, so the field must be assigned before this call.
                CheckContentOfBackupFile();
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsCustomerRepositoryFolderInBackup { get; set; }

    public bool IsLayoutsFolderInBackup { get; set; }

    public bool IsMachinesFolderInBackup { get; set; }

    public bool IsReportsFolderInBackup { get; set; }

    /// <summary>
    /// Only show "Restore Reports" if the customer has the app report feature
    /// </summary>
    public bool IsRestoreReportsVisible => IsReportsFolderInBackup && Framework.Features.IsFeatureEnabled(FeatureKind.ReportsApp);

    #endregion

    #region Methods

    /// <summary>
    /// Always accepts. No check on the selection is made here.
    /// </summary>
    protected override bool OnOk()
    {
        return true;
    }

    /// <summary>
    /// Almost three-value logic for checkbox all
    /// </summary>
    private bool? AllOptionsChecked()
    {

        // A folder missing from the backup is ignored when the other three options agree, and
        // their shared value decides. Example: no reports folder, the other three checked and
        // Reports unchecked gives true. If they disagree, the next check runs.
        if (!IsCustomerRepositoryFolderInBackup)
        {
            if (RestoreLayouts && RestoreMachines && RestoreReports)
            {
                return true;
            }
            else if (!RestoreLayouts && !RestoreMachines && !RestoreReports)
            {
                return false;
            }
        }

        if (!IsLayoutsFolderInBackup)
        {
            if (RestoreCustomerRepository && RestoreMachines && RestoreReports)
            {
                return true;
            }
            else if (!RestoreCustomerRepository && !RestoreMachines && !RestoreReports)
            {
                return false;
            }
        }

        if (!IsMachinesFolderInBackup)
        {
            if (RestoreCustomerRepository && RestoreLayouts && RestoreReports)
            {
                return true;
            }
            else if (!RestoreCustomerRepository && !RestoreLayouts && !RestoreReports)
            {
                return false;
            }
        }

        if (!IsReportsFolderInBackup)
        {
            if (RestoreCustomerRepository && RestoreLayouts && RestoreMachines)
            {
                return true;
            }
            else if (!RestoreCustomerRepository && !RestoreLayouts && !RestoreMachines)
            {
                return false;
            }
        }

        // All four are compared. Any mix returns null, the indeterminate state.
        if (RestoreCustomerRepository && RestoreLayouts && RestoreMachines && RestoreReports)
        {
            return true;
        }
        else if (!RestoreCustomerRepository && !RestoreLayouts && !RestoreMachines && !RestoreReports)
        {
            return false;
        }

        return null;
    }

    /// <summary>
    /// Follow the toggle order from info below
    /// * Neither checkbox is checked in its three-state version.
    /// * Clicking the checkbox once checks them all.
    /// * Clicking the checkbox a second time leaves them all in the checked state.
    /// * Clicking the checkbox a third time leaves them all in the unchecked state.
    /// * If you uncheck individual checkbox when they are all checked, they briefly move to
    ///   the indeterminate state, and then they move to a checked state as the current 
    ///   settings still check at least one of the options.
    /// *If you then uncheck all of the specific settings, the checkbox moves to a complete
    ///   unchecked state.
    /// </summary>
    private bool? ToggleAllOptions(bool? restoreAllDataChecked, bool? value)
    {
        // Only a request for null while everything is checked is changed. It becomes false, so
        // clicking the fully checked box clears all options instead of showing indeterminate.
        // Every other request is taken as given.
        if (restoreAllDataChecked == true && value == null)
        {
            restoreAllDataChecked = false;
        }
        else if (restoreAllDataChecked == false && value == true)
        {
            restoreAllDataChecked = true;
        }
        else
        {
            restoreAllDataChecked = value;
        }

        return restoreAllDataChecked;
    }

    /// <summary>
    /// set dialog restore settings based on the backup file it is going to load
    /// </summary>
    private void CheckContentOfBackupFile()
    {
        // A path that cannot be opened as a zip archive returns here and leaves the flags and
        // selections as they were.
        ZipArchive archive;
        try
        {
            archive = ZipFile.OpenRead(RestoreFilePath);
        }
        catch
        {
            return;
        }

        // Entry paths are matched by case-sensitive substring, and the first match wins. An entry
        // whose path holds both "customer_repository" and "layouts" counts only as customer
        // repository. Each folder found also selects its option.
        foreach (var zipArchiveEntry in archive.Entries)
        {
            if (zipArchiveEntry.FullName.Contains("customer_repository"))
            {
                IsCustomerRepositoryFolderInBackup = true;
                RestoreCustomerRepository = true; // always want to restore
            }
            else if (zipArchiveEntry.FullName.Contains("layouts"))
            {
                IsLayoutsFolderInBackup = true;
                RestoreLayouts = true; // always want to restore
            }
            else if (zipArchiveEntry.FullName.Contains("Machines"))
            {
                IsMachinesFolderInBackup = true;
                RestoreMachines = true; // always want to restore
            }
            else if (zipArchiveEntry.FullName.Contains("reports"))
            {
                IsReportsFolderInBackup = true;
                RestoreReports = true; // always want to restore
            }
        }
    }

    #endregion
}
