/*
 * Saves pattern projects to disk, either to their current path or to one the user picks in a save
 * dialog. The public entry points map the project kind to a filter text and extension, then hand
 * off to the save routines. Those routines call SelectFile when a path is needed. SelectFile shows
 * the dialog and returns the chosen file and storage schema. Before writing, the save routines
 * release the held named mutex and take a new one for the target file through the main window
 * service. On success they add the file to the recent-file list.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Threading;
using System.IO;

using Microsoft.WindowsAPICodePack.Dialogs.Controls;

using Phx.Components.Infrastructure;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.MainWindow;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data;
using Phx.Components.Business;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Translation;

using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.WindowsAPICodePack.Shell;

namespace Phx.Components.UI.ApplicationService.Project
{
  /// <summary>
  /// Holds no state besides the owning ApplicationService, which is used only to reach its
  /// RecentFileService after a successful save.
  /// </summary>
  internal class ProjectService : Phx.Components.UI.ApplicationService.Services.IProjectService
  {
    public ProjectService(ApplicationService applicationService)
    {
      ApplicationService = applicationService;
    }

    public ApplicationService ApplicationService { get; }

    /// <summary>
    /// Always shows the save dialog. A Pattern project saves as ".spf" and a PatternKw project as
    /// ".spfkw"; any other kind throws NotImplementedException before any dialog opens.
    /// </summary>
    public void SaveFileAs(IPatternProjectDataViewModel patternProjectDataViewModel)
    {
      switch (patternProjectDataViewModel.ProjectKind)
      {
        case PatternProjectKind.Pattern:
          {
            SavePatternFileAs(patternProjectDataViewModel, TranslationManager.Translation["MainWindow_CommonSaveFileDialog_WindowPatternTextPattern"].ToString(), ".spf");
            break;
          }

        // case PatternProjectKind.DesignPattern: (other version)
          // {
            // SavePatternFileAs(patternProjectDataViewModel, TranslationManager.Translation["MainWindow_CommonSaveFileDialog_WindowPatternTextDesignPattern"].ToString(), ".sdpf");
            // break;
          // }

        case PatternProjectKind.PatternKw:
          {
            SavePatternFileAs(patternProjectDataViewModel, TranslationManager.Translation["MainWindow_CommonSaveFileDialog_WindowPatternTextKwPattern"].ToString(), ".spfkw");
            break;
          }

        default:
          throw new NotImplementedException();
      }
    }

    /// <summary>
    /// Uses the same kind-to-extension mapping as SaveFileAs, but SavePatternFile reuses the
    /// existing path when it can and only falls back to the dialog otherwise.
    /// </summary>
    public void SaveFile(IPatternProjectDataViewModel patternProjectDataViewModel)
    {
      switch (patternProjectDataViewModel.ProjectKind)
      {
        case PatternProjectKind.Pattern:
          {
            SavePatternFile(patternProjectDataViewModel, TranslationManager.Translation["MainWindow_CommonSaveFileDialog_WindowPatternTextPattern"].ToString(), ".spf");
            break;
          }

        // case PatternProjectKind.DesignPattern: (other version)
          // {
            // SavePatternFile(patternProjectDataViewModel, TranslationManager.Translation["MainWindow_CommonSaveFileDialog_WindowPatternTextDesignPattern"].ToString(), ".sdpf");
            // break;
          // }

        case PatternProjectKind.PatternKw:
          {
            SavePatternFile(patternProjectDataViewModel, TranslationManager.Translation["MainWindow_CommonSaveFileDialog_WindowPatternTextKwPattern"].ToString(), ".spfkw");
            break;
          }

        default:
          throw new NotImplementedException();
      }
    }

    #region Private methods

    /// <summary>
    /// Returns false when there is nothing to save, when the dialog is cancelled, when the target
    /// name is held by another mutex owner, or when the user cancels the old-schema warning. Only a
    /// true result leaves fileName and selectedSchema meaningful.
    /// </summary>
    private bool SelectFile(IPatternProjectDataViewModel patternProjectDataViewModel, string filterDisplayText, string fileExtension, out string fileName, out IStorageSchema selectedSchema)
    {
      fileName = String.Empty;
      selectedSchema = null;

      var patternProjectData = patternProjectDataViewModel.PatternProjectData;

      if (patternProjectData.PatternCollection == null) { return false; }

      var dlg = new CommonSaveFileDialog();
      dlg.DefaultFileName = patternProjectData.PatternCollection.MetaData.Name;

      // A previously saved project opens the dialog in its own folder with its own base name;
      // otherwise the collection name is the only default.
      if (!String.IsNullOrEmpty(patternProjectData.PatternCollection.MetaData.FilePath))
      {
        dlg.DefaultDirectory = Path.GetDirectoryName(patternProjectData.PatternCollection.MetaData.FilePath);
        dlg.DefaultFileName = Path.GetFileNameWithoutExtension(patternProjectData.PatternCollection.MetaData.FilePath);
        dlg.InitialDirectory = dlg.DefaultDirectory;
      }

      var fileFilterDisplayText = TranslationManager.Translation["MainWindow_CommonSaveFileDialog_WindowPatternTextPattern"].ToString();
      dlg.Filters.Add(new CommonFileDialogFilter(filterDisplayText, "*" + fileExtension));
      dlg.DefaultExtension = fileExtension;

      // The remembered last directory overrides the project's folder when it still exists.
      // InitialDirectory is then set again below so the dialog opens there.
      string lastDir = DependencyInjectionFactory.GetInstance<IInterProcessData>().GetLastDirectory();
      if (Directory.Exists(lastDir))
      {
        dlg.DefaultDirectory = lastDir;
      }

      dlg.InitialDirectory = dlg.DefaultDirectory;

      // Adds the user's pattern folder as a shortcut at the top of the dialog's places list, but
      // only if the folder exists on disk.
      if (Directory.Exists(ApplicationSettings.Directories.MyPatternsDirectory))
      {
        ShellContainer myPattern = ShellFileSystemFolder.FromFolderPath(ApplicationSettings.Directories.MyPatternsDirectory);
        dlg.AddPlace(myPattern, FileDialogAddPlaceLocation.Top);
      }

      // Sorting ascending and then reversing puts the newest schema first. The project then
      // narrows this list to the schemas it can be saved in.
      var saveVersionList = DependencyInjectionFactory.GetInstance<IStorageSchema>().GetPossibleSchemas().OrderBy(static a => a.SchemaVersionNumeric).Reverse().ToList();

      var schemasSupportedBySavingProject = patternProjectData.FilterSupportedSchemasToSave(saveVersionList);

      var cbGroup = new CommonFileDialogGroupBox("grp", TranslationManager.Translation["CommonDialogs_FileVersion"].ToString());
      var ddlVersions = new CommonFileDialogComboBox("cb1");
      {

        // Combo items are added in the same order as schemasSupportedBySavingProject, so the
        // selected combo index later indexes that list directly.
        foreach (var schema in schemasSupportedBySavingProject)
        {
          ddlVersions.Items.Add(String.IsNullOrEmpty(schema.SchemaTitle) ? new CommonFileDialogComboBoxItem(schema.SchemaVersion) : new CommonFileDialogComboBoxItem(schema.SchemaVersion + " (" + schema.SchemaTitle + ")"));
        }

        // Preselects index 0, which is the newest supported schema.
        ddlVersions.SelectedIndex = 0;
        cbGroup.Items.Add(ddlVersions);

        dlg.Controls.Add(cbGroup);
      }

      if (dlg.ShowDialog() == CommonFileDialogResult.Cancel) { return false; }

      // Strips any "*." pattern text that can end up in the returned name.
      fileName = dlg.FileName.Replace("*.", String.Empty);

      // Path.GetFileNameWithoutExtension drops both directory and extension. When the result
      // equals the name, the extension is appended, e.g. "pattern" becomes "pattern.spf".
      if (fileName == Path.GetFileNameWithoutExtension(fileName))
      {
        fileName += fileExtension;
      }

      // Stores the chosen folder so the next dialog opens there.
      DependencyInjectionFactory.GetInstance<IInterProcessData>().SetLastDirectory(Path.GetDirectoryName(fileName));

      // The comparison is case-insensitive. Saving over the currently open file skips the probe,
      // since this application already holds that file's lock mutex.
      if (String.CompareOrdinal(patternProjectData.PatternCollection.MetaData.FilePath.ToLower(), fileName.ToLower()) != 0)
      {
        // The mutex name is the lowercased path with backslashes turned into underscores, e.g.
        // "C:\Pat\a.spf" gives "c:_pat_a.spf". Backslashes would otherwise be read as a namespace
        // separator in a mutex name. If the mutex already existed, another holder has that file
        // open. The using declaration disposes this probe when the block ends, so no lock outlives
        // it.
        using var mutex = new Mutex(true, fileName.Replace("\\", "_").ToLower(), out bool mutexCreated);
        if (!mutexCreated)
        {
          string errorMsg = TranslationManager.Translation["IO_MsgBox_FilenameInUse"].ToString();
          string errorMsgHeader = TranslationManager.Translation["Error"].ToString();

          PhxMessageBox.Show(errorMsg, errorMsgHeader, MessageBoxButton.OK, MessageBoxImage.Error);
          return false;
        }
      }

      selectedSchema = schemasSupportedBySavingProject[ddlVersions.SelectedIndex];

      // Both versions are parsed with the invariant culture so "2.1" reads as 2.1 in any locale.
      // Example: choosing "2.1" for a project loaded as "3.0" triggers the OK/Cancel warning,
      // since 2.1 < 3.0.
      double selectedSchemaVersion = Double.Parse(selectedSchema.SchemaVersion, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
      double loadedSchemaVersion = Double.Parse(patternProjectData.MetaData.LoadedSchemaVersion, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);

      if (selectedSchemaVersion < loadedSchemaVersion)
      {
        string errorMsg = TranslationManager.Translation["IO_MsgBox_SaveAsOldSchema"].ToString();
        string errorMsgHeader = TranslationManager.Translation["IO_MsgBox_SchemaSaveWarning"].ToString();

        var result = PhxMessageBox.Show(errorMsg, errorMsgHeader, MessageBoxButton.OKCancel, MessageBoxImage.Warning);

        if (result == MessageBoxResult.Cancel) { return false; }
      }

      return true;
    }

    /// <summary>
    /// Silently returns when there is no collection or when the user cancels at any prompt. Save
    /// failures are reported in a message box, not thrown.
    /// </summary>
    private void SavePatternFile(IPatternProjectDataViewModel patternProjectDataViewModel, string filterDisplayText, string fileExtension)
    {
      var patternProjectData = patternProjectDataViewModel.PatternProjectData;

      if (patternProjectData.PatternCollection == null) { return; }

      string fileName;
      IStorageSchema schemaX;

      // A dialog is needed when there is no stored path, the file no longer exists, or the
      // collection was imported. Saving an import in place would write to its source.
      if (String.IsNullOrEmpty(patternProjectData.PatternCollection.MetaData.FilePath) || !File.Exists(patternProjectData.PatternCollection.MetaData.FilePath) || patternProjectData.PatternCollection.IsImported)
      {
        // The stored name and path are updated as soon as a file is chosen, before the save itself
        // succeeds.
        if (!this.SelectFile(patternProjectDataViewModel, filterDisplayText, fileExtension, out fileName, out schemaX)) { return; }
        patternProjectData.PatternCollection.MetaData.Name = Path.GetFileNameWithoutExtension(fileName);
        patternProjectData.PatternCollection.MetaData.FilePath = fileName;

        IMainWindowService mainWindowService = DependencyInjectionFactory.GetInstance<IMainWindowService>();
        // Releases and disposes the lock held for the previously open file first. It then takes a
        // new mutex for the new path and stores its name and handle in the main window service, so
        // the lock stays held while the file is open.
        var lastFileLock = mainWindowService.GetFileLockMutex();
        if (lastFileLock.Item2 != null)
        {
          lastFileLock.Item2.ReleaseMutex();
          lastFileLock.Item2.Dispose();
        }

        var newFileLock = new Mutex(true, fileName.Replace("\\", "_").ToLower(), out bool createdNew);
        mainWindowService.SetFileLockMutex((fileName.Replace("\\", "_").ToLower(), newFileLock));
      }
      else
      {
        // In-place saves always use the latest schema. The user is warned whenever the loaded
        // version differs from it.
        fileName = patternProjectData.PatternCollection.MetaData.FilePath;
        if (!String.IsNullOrEmpty(patternProjectData.MetaData.LoadedSchemaVersion))
        {
          schemaX = DependencyInjectionFactory.GetInstance<IStorageSchema>();
          schemaX.LoadLatestSchema();
          if (patternProjectData.MetaData.LoadedSchemaVersion != schemaX.LatestSchemaVersion)
          {
            string errorMsg = TranslationManager.Translation["IO_MsgBox_SaveAsNewSchema"].ToString();
            string errorMsgHeader = TranslationManager.Translation["IO_MsgBox_SchemaSaveWarning"].ToString();

            var result = PhxMessageBox.Show(errorMsg, errorMsgHeader, MessageBoxButton.OKCancel, MessageBoxImage.Warning);

            if (result == MessageBoxResult.Cancel) { return; }
          }
        }
        else
        {
          // With no loaded schema version recorded, the file is treated as predating schema
          // tracking, and the warning is always shown.
          schemaX = DependencyInjectionFactory.GetInstance<IStorageSchema>();
          schemaX.LoadLatestSchema();
          string errorMsg = TranslationManager.Translation["IO_MsgBox_SaveAsNewSchema"].ToString();
          string errorMsgHeader = TranslationManager.Translation["IO_MsgBox_SchemaSaveWarning"].ToString();

          var result = PhxMessageBox.Show(errorMsg, errorMsgHeader, MessageBoxButton.OKCancel, MessageBoxImage.Warning);

          if (result == MessageBoxResult.Cancel) { return; }
        }
      }

      // The project is made independent before it is written. This happens after all prompts, so a
      // cancelled save never reaches it.
      DependencyInjectionFactory.GetInstance<IIndependency>().MakeIndependent(patternProjectData);

      // The cursor is changed only on the UI dispatcher's thread; CheckAccess is false elsewhere.
      if (ApplicationSettings.UIDispatcher.CheckAccess()) { Mouse.SetCursor(Cursors.Wait); }

      if (!patternProjectData.PatternCollection.SaveFile(fileName, schemaX))
      {
        string errorMsg = TranslationManager.Translation["MainWindow_SaveFailed_MsgBox"].ToString();
        string errorMsgHeader = TranslationManager.Translation["Error"].ToString();

        PhxMessageBox.Show(errorMsg, errorMsgHeader, MessageBoxButton.OK, MessageBoxImage.Error);
      }
      else
      {
        // The file is added to the recent list only after a successful write.
        ApplicationService.RecentFileService.Add(new Uri(fileName));
      }

      if (ApplicationSettings.UIDispatcher.CheckAccess()) { Mouse.SetCursor(Cursors.Arrow); }
    }



    /// <summary>
    /// Always prompts through SelectFile and switches the held file lock to the new path, even when
    /// the user picks the current file.
    /// </summary>
    private void SavePatternFileAs(IPatternProjectDataViewModel patternProjectDataViewModel, string filterDisplayText, string fileExtension)
    {
      var patternProjectData = patternProjectDataViewModel.PatternProjectData;

      if (patternProjectData.PatternCollection == null) { return; }

      // The name and path are assigned before the write. A failed save still leaves the project
      // pointing at the new file.
      if (!this.SelectFile(patternProjectDataViewModel, filterDisplayText, fileExtension, out string fileName, out IStorageSchema schemaX)) { return; }
      patternProjectData.PatternCollection.MetaData.Name = Path.GetFileNameWithoutExtension(fileName);
      patternProjectData.PatternCollection.MetaData.FilePath = fileName;

      IMainWindowService mainWindowService = DependencyInjectionFactory.GetInstance<IMainWindowService>();
      var lastFileLock = mainWindowService.GetFileLockMutex();
      if (lastFileLock.Item2 != null)
      {
        lastFileLock.Item2.ReleaseMutex();
        lastFileLock.Item2.Dispose();
      }

      // The name uses the same lowercase, underscore form as the probe in SelectFile, so both
      // refer to the same mutex for a given path.
      var newFileLock = new Mutex(true, fileName.Replace("\\", "_").ToLower(), out bool createdNew);
      mainWindowService.SetFileLockMutex((fileName.Replace("\\", "_").ToLower(), newFileLock));

      DependencyInjectionFactory.GetInstance<IIndependency>().MakeIndependent(patternProjectData);

      if (ApplicationSettings.UIDispatcher.CheckAccess()) { Mouse.SetCursor(Cursors.Wait); }

      // On failure the cursor is restored before the early return, so the recent-file update is
      // skipped but the cursor is not left waiting.
      if (!patternProjectData.PatternCollection.SaveFile(fileName, schemaX))
      {
        string errorMsg = TranslationManager.Translation["MainWindow_SaveFailed_MsgBox"].ToString();
        string errorMsgHeader = TranslationManager.Translation["Error"].ToString();

        PhxMessageBox.Show(errorMsg, errorMsgHeader, MessageBoxButton.OK, MessageBoxImage.Error);
        if (ApplicationSettings.UIDispatcher.CheckAccess()) { Mouse.SetCursor(Cursors.Arrow); }
        return;
      }

      if (ApplicationSettings.UIDispatcher.CheckAccess()) { Mouse.SetCursor(Cursors.Arrow); }

      ApplicationService.RecentFileService.Add(new Uri(fileName));
    }

    #endregion
  }
}
