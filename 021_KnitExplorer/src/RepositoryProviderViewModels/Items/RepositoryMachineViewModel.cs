/*
 * Wraps a repository machine as an explorer item. The constructor loads metadata synchronously,
 * starts an asynchronous online-status check, and raises change notifications for all properties.
 * A left double-click opens the machine properties dialog, which works on a temporary pattern
 * collection seeded with a copy of the machine data. After OK, the edited data is written back
 * unless a shared repository is offline or needs synchronising, and the online status is
 * refreshed. Most descriptive properties return fixed empty or minimal values.
 */
#region Using directives

using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

using JetBrains.Annotations;

using Phx;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Converter;
using Phx.Components.UI.BasicControls.Controls;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.Pattern.MachineProperties;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject;
using static Phx.Components.ViewModelFactory.ViewModel;

using KnitExplorer.RepositoryProviderViewModels.Helpers;


#endregion

namespace KnitExplorer.RepositoryProviderViewModels.Items {
  /// <summary>
  /// Represents a repository machine wrapper.
  /// </summary>
  public class RepositoryMachineViewModel : RepositoryItemBaseViewModel {

    /// <summary>
    /// Gate used by AreMetaDataLoaded. It is created unsignalled, then set and set to null once
    /// LoadMetaData returns.
    /// </summary>
    private ManualResetEvent loadMetaDataLock;
    private OnlineStatus lastOnlineStatus;

    public RepositoryMachineViewModel(IRepositoryMachine repositoryMachine, RepositoryProviderViewModel providerViewModel)
      : base(repositoryMachine, providerViewModel) {
      RepositoryMachine = repositoryMachine;
      LastOnlineStatus = OnlineStatus.Unknown;
      InitializeRepositoryData();
    }

    public IRepositoryMachine RepositoryMachine { get; }

    [CanBeNull]
    public IMachineData MachineData {
      get {
        // Every read with missing data shows a warning box and returns null, so callers must check
        // the result.
        var machineData = RepositoryMachine.MachineData;
        if (machineData != null) {
          return machineData;
        }
        var text = $"{Translation["KnitExplorer_LoadItemMessageBox_TextReadDataFailed"]}\n\n{DisplayName}";
        var caption = Translation["KnitExplorer_LoadItemMessageBox_TitelReadDataFailed"].ToString();
        PhxMessageBox.Show(text, caption, MessageBoxButton.OK, MessageBoxImage.Warning);
        return null;
      }
    }

    public override string Description {
      get {
        // Reads MachineData directly, bypassing the warning above. Missing machine data gives an
        // empty string; it throws if the nested attributes are null.
        return RepositoryMachine.MachineData?.Attrib.BaseData.FullName ?? string.Empty;
      }
    }

    public OnlineStatus LastOnlineStatus {
      get {
        return this.lastOnlineStatus;
      }
      set {
        // A notification is raised only when the status changes.
        if (LastOnlineStatus != value) {
          this.lastOnlineStatus = value;
          OnAutoPropertyChanged("LastOnlineStatus");
        }
      }
    }

    public string Composition {
      get { return string.Empty; }
    }

    public override ImageSource DisplayBitmap {
      get {
        // A new converter is created on every read, and it always returns the same library icon.
        return new GetImageSourceFromImageLibraryConverter().Convert(
          "SelectMachine64", null, null, null) as ImageSource;
      }
    }

    public override DateTime DateLastModify {
      get { return DateTime.MinValue; }
    }

    public override DateTime DateCreated {
      get { return DateTime.MinValue; }
    }

    public override string Author {
      get { return string.Empty; }
    }

    public string Processor {
      get { return string.Empty; }
    }

    public string AppVersion {
      get { return string.Empty; }
    }

    public override RepositoryObjectSize ObjectSize {
      get {
        // Every machine reports the same fixed size of 1 by 1.
        return new RepositoryObjectSize(1, 1);
      }
    }

    public bool AreMetaDataLoaded {
      get {
        // While the gate exists, this waits up to 1000 ms and returns whether the gate was set.
        // Once the gate is null, which the constructor already ensures, it returns true at once.
        return loadMetaDataLock?.WaitOne(1000) ?? true;
      }
    }

    public ModuleTypes ModuleType {
      get {
        return ModuleTypes.Undefined;
      }
    }

    public ModuleSubTypes ModuleSubType {
      get {
        return ModuleSubTypes.Undefined;
      }
    }

    public override void OnMouseDoubleClickHandler(object sender, MouseButtonEventArgs e) {
      if (e.ChangedButton != MouseButton.Left) {
        return;
      }
      EditProperties();
    }

    public override bool CanEditProperties {
      get {
        // Machines can be edited, and their properties open from a double-click.
        return true;
      }
    }

    /// <summary>
    /// Returns early when MachineData is missing, in which case the warning has already been shown.
    /// </summary>
    internal void EditProperties() {
      var machineData = MachineData;
      if (machineData == null) {
        return;
      }
      // The wait cursor covers dialog preparation only, and the original cursor is restored before
      // the modal dialog appears.
      var originalCursor = Mouse.OverrideCursor;
      Mouse.OverrideCursor = Cursors.Wait;
      var dialog = DependencyInjectionFactory.GetInstance<IMachinePropertiesDialog>();
      var wasReadonly = RepositoryMachine.IsReadOnly;
      // For a shared repository that is offline or needs synchronising, the dialog is told to skip
      // saving, and no data is written back after OK.
      var skipSetMachineData = RepositoryMachine.RepositoryKind == RepositoryKind.Share && (ProviderViewModel.RepositoryProvider.IsShareOffline || ProviderViewModel.RepositoryProvider.IsShareSynchonizeRequired);
      var patternCollection = DependencyInjectionFactory.GetInstance<IPatternCollection>();
      // The temporary collection is initialised, overwritten with a copy of the machine data, and
      // its templates are switched to the machine's gauge.
      patternCollection.MachineData.Init(255, 8, 8, SetupType.Setup2, false, 0.0d, true);
      machineData.CopyTo(patternCollection.MachineData);
      var templateManager = DependencyInjectionFactory.GetInstance<ITemplateManager>();
      templateManager.LoadTemplates(patternCollection);
      templateManager.ChangeGauge(patternCollection.PatternProject, patternCollection.MachineData.Attrib.Gauges.GaugeId);
      var patternProjectDataViewModel = Factory.GetTemporaryPatternProjectViewModel(patternCollection.PatternProject);
      dialog.Init(machineData, patternProjectDataViewModel, new System.Collections.Generic.List<string>(), machineData.Attrib.BaseData.TypeName, skipSetMachineData);
      Mouse.OverrideCursor = originalCursor;
      dialog.DoModal(Application.Current.MainWindow, false);
      if (dialog.ExitState == DialogExitState.OK) {
        // Read-only status is captured before the dialog, and if the machine was read-only, all
        // properties are re-announced after OK.
        if (wasReadonly) {
          OnAllPropertiesChanged();
        }
        if (!skipSetMachineData) {
          var result = RepositoryMachine.SetMachineData(machineData);
          if (result != RepositoryProviderResult.OK) {
            ProviderViewModel.HandleErrorsInProviderActions(result, Translation["KnitExplorer_ErrorMessageBox_Title_ErrorWhileEditing"].ToString());
          }
        }
        RefreshOnlineStatus(true);
      }
      ((ICleanup)dialog).Cleanup();
      ((ICleanup)patternCollection).Cleanup();
      // The temporary view model is removed whatever the dialog's exit state.
      Factory.RemoveViewModel(patternProjectDataViewModel);
    }

    /// <summary>
    /// Metadata loads synchronously on the caller's thread before the gate is released.
    /// </summary>
    private void InitializeRepositoryData() {
      loadMetaDataLock = new ManualResetEvent(false);
      RepositoryMachine.LoadMetaData();
      if (loadMetaDataLock != null) {
        loadMetaDataLock.Set();
        this.loadMetaDataLock = null;
      }
      RefreshOnlineStatus(true);
      OnAllPropertiesChanged();
    }

    /// <summary>
    /// Because this is async void, the status property updates and notifies only when the check
    /// completes.
    /// </summary>
    private async void RefreshOnlineStatus(bool updateData) {
      LastOnlineStatus = await RepositoryMachine.CheckOnlineStatus(updateData);
    }
  }
}
