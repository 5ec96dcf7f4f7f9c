/*
 * Wraps a repository link as a tree item and forwards most of its displayed data to the view model
 * of the link's target. That target view model is resolved lazily, the first time
 * LinkTargetViewModel is read while the link has a target. LoadLinkedItemViewModel looks it up
 * through the provider view model, loads module metadata on a background task, and then raises
 * change notifications for name, author and source validity. The overlay icon, file-version
 * compatibility and application version properties each switch on the target's item type.
 * Double-click and OpenPath act on the target rather than on the link, and selection publishing
 * and double-click do nothing inside the recycle bin.
 */
#region Using directives

using System;
using System.Windows.Input;

using JetBrains.Annotations;

using Phx;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Infrastructure;
using Phx.Components.UI;
using Phx.Components.UI.Dialogs.Common;
using Phx.Translation;

using KnitExplorer.MainWindow.ViewModel.MainWindow;


#endregion

namespace KnitExplorer.RepositoryProviderViewModels.Items {

  /// <summary>
  /// Represents a repository link wrapper.
  /// </summary>
  public class RepositoryLinkViewModel : RepositoryTreeViewItemBaseViewModel {

    /// <summary>
    /// The wrapped link. Its TargetItem is null for a broken link, and most members below check for
    /// that.
    /// </summary>
    private readonly IRepositoryLink repositoryLink;
    /// <summary>
    /// Cache for the target's view model. It stays null until LoadLinkedItemViewModel runs, and it
    /// also stays null if the provider returns no view model for the target.
    /// </summary>
    private RepositoryItemBaseViewModel linkTargetViewModel;

    public RepositoryLinkViewModel(IRepositoryLink repositoryLink, RepositoryProviderViewModel providerViewModel)
      : base(repositoryLink, providerViewModel) {
      this.repositoryLink = repositoryLink;
    }

    [CanBeNull]
    public RepositoryItemBaseViewModel LinkTargetViewModel {
      get {
        // The lookup is retried on every read while the cache is null and a target exists. The
        // field is assigned before the loader's first await, so the value returned here is already
        // set even while metadata is still loading.
        if (linkTargetViewModel == null && repositoryLink.TargetItem != null) {
          LoadLinkedItemViewModel();
        }
        return linkTargetViewModel;
      }
    }

    public bool IsFolderLink => repositoryLink.IsFolderLink;

    public bool IsLinkValid => repositoryLink.TargetItem != null;

    public bool IsLinkedSourceValid {
      get {
        // A module target with a negative ValidOfVersion makes the source invalid even though the
        // link resolves. Every other target type only needs a non-null target.
        var repositoryModule = repositoryLink.TargetItem as IRepositoryModule;
        if (repositoryModule != null && repositoryModule.ValidOfVersion < 0) {
          return false;
        }
        return repositoryLink.TargetItem != null;
      }
    }

    public string LinkTargetOverlayResource {
      get {
        // Maps the target's item type to an image resource name. Types without a case, including
        // Directory, and an unresolved target give an empty string.
        if (LinkTargetViewModel != null) {
          switch (LinkTargetViewModel.RepositoryItemType) {
            case RepositoryItemType.PatternElement:
              return "PatternElement16";
            case RepositoryItemType.NeedleAction:
              return "KexTypeNeedleAction16";
            case RepositoryItemType.KnittingElement:
              return "Module16";
            case RepositoryItemType.ColorArrangement:
              return "CaCdSubContextRowBar16";
            case RepositoryItemType.ModuleArrangement:
              return "KaCdSubContextRowBar16";
            case RepositoryItemType.YarnType:
              return "Yarn16";
            // other version: case RepositoryItemType.Image: (no such member here)
              // return "Image16";
            case RepositoryItemType.Machine:
              return "SelectMachine16";
            case RepositoryItemType.LineShape:
              return "LineShape16";
            // other version: case RepositoryItemType.Formular: (no such member here)
              // return "FormularShape16";
          }
        }
        return string.Empty;
      }
    }

    /// <summary>
    /// A link has no module classification, so both this and ModuleSubType are fixed at Undefined.
    /// </summary>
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

    public bool IsFileVersionIncompatible {
      get {
        // Only pattern elements, knitting elements, color arrangements and module arrangements are
        // asked. A failed cast, any other type or a missing target gives false.
        if (LinkTargetViewModel != null) {
          switch (LinkTargetViewModel.RepositoryItemType) {
            case RepositoryItemType.PatternElement:
              var patternElementViewModel = LinkTargetViewModel as RepositoryPatternElementViewModel;
              return patternElementViewModel != null && patternElementViewModel.IsFileVersionIncompatible;
            case RepositoryItemType.NeedleAction:
              return false;
            case RepositoryItemType.KnittingElement:
              var knittingElementViewModel = LinkTargetViewModel as RepositoryKnittingElementViewModel;
              return knittingElementViewModel != null && knittingElementViewModel.IsFileVersionIncompatible;
            case RepositoryItemType.ColorArrangement:
              var colorArrangementViewModel = LinkTargetViewModel as RepositoryColorArrangementViewModel;
              return colorArrangementViewModel != null && colorArrangementViewModel.IsFileVersionIncompatible;
            case RepositoryItemType.ModuleArrangement:
              var knittingArrangeElementViewModel = LinkTargetViewModel as RepositoryKnittingArrangeElementViewModel;
              return knittingArrangeElementViewModel != null && knittingArrangeElementViewModel.IsFileVersionIncompatible;
            case RepositoryItemType.YarnType:
            // other version: case RepositoryItemType.Image: (no such member here)
            case RepositoryItemType.Machine:
            case RepositoryItemType.LineShape:
            // other version: case RepositoryItemType.Formular: (no such member here)
              return false;
          }
        }
        return false;
      }
    }

    public string AppVersion {
      get {
        // Uses the same dispatch as IsFileVersionIncompatible, but falls back to an empty string
        // instead of false.
        if (LinkTargetViewModel != null) {
          switch (LinkTargetViewModel.RepositoryItemType) {
            case RepositoryItemType.PatternElement:
              var patternElementViewModel = LinkTargetViewModel as RepositoryPatternElementViewModel;
              return patternElementViewModel != null ? patternElementViewModel.AppVersion : string.Empty;
            case RepositoryItemType.NeedleAction:
              return string.Empty;
            case RepositoryItemType.KnittingElement:
              var knittingElementViewModel = LinkTargetViewModel as RepositoryKnittingElementViewModel;
              return knittingElementViewModel != null ? knittingElementViewModel.AppVersion : string.Empty;
            case RepositoryItemType.ColorArrangement:
              var colorArrangementViewModel = LinkTargetViewModel as RepositoryColorArrangementViewModel;
              return colorArrangementViewModel != null ? colorArrangementViewModel.AppVersion : string.Empty;
            case RepositoryItemType.ModuleArrangement:
              var knittingArrangeElementViewModel = LinkTargetViewModel as RepositoryKnittingArrangeElementViewModel;
              return knittingArrangeElementViewModel != null ? knittingArrangeElementViewModel.AppVersion : string.Empty;
            case RepositoryItemType.YarnType:
            // other version: case RepositoryItemType.Image: (no such member here)
            case RepositoryItemType.Machine:
            case RepositoryItemType.LineShape:
            // other version: case RepositoryItemType.Formular: (no such member here)
              return string.Empty;
          }
        }
        return string.Empty;
      }
    }

    public override string Author {
      get {
        return LinkTargetViewModel?.Author ?? string.Empty;
      }
    }

    public override string DisplayName {
      get {
        // Name order: a firmware link is translated by its TargetId. A firmware target without a
        // link name is also translated. With no link name, or when the target is the shared
        // machines folder, the target's own display name is used. Otherwise, and for any broken
        // link, the link's Name is returned.
        if (repositoryLink.TargetItem != null) {
          if (repositoryLink.IsFirmware) {
            return TranslationManager.GetTextByKDB(repositoryLink.TargetId);
          }
          var linkedItemViewModel = LinkTargetViewModel;
          if (linkedItemViewModel != null) {
            if (linkedItemViewModel.IsFirmware && string.IsNullOrEmpty(repositoryLink.Name)) {
              return TranslationManager.GetTextByKDB(repositoryLink.TargetId);
            }
            // For the shared machines folder, the target's name wins even when the link has a name
            // of its own.
            if (string.IsNullOrEmpty(repositoryLink.Name) || repositoryLink.TargetId == ConstantId.ShareMachinesFolderId) {
              return linkedItemViewModel.DisplayName;
            }
          }
        }
        return repositoryLink.Name;
      }

      set {
        // Firmware links ignore renames. Otherwise the value goes to the base name, and a
        // notification is raised only when the name actually changes.
        if (!repositoryLink.IsFirmware && base.DisplayName != value) {
          base.DisplayName = value;
          OnAutoPropertyChanged("DisplayName");
        }
      }
    }

    /// <summary>
    /// Link properties are never editable from the explorer.
    /// </summary>
    public override bool CanEditProperties {
      get {
        return false;
      }
    }

    internal override void PublishKnitExplorerSelection() {
      var parentViewModel = this.GetParentViewModel();
      // Only valid knitting-element or pattern-element targets outside the recycle bin publish
      // their item id. A null InterProcessData writes nothing.
      if (LinkTargetViewModel != null && IsLinkedSourceValid && parentViewModel.UiDirectoryKind != ExplorerDirectoryKind.RecycleBin) {
        var repositoryItemType = LinkTargetViewModel.RepositoryItemType;
        if (repositoryItemType == RepositoryItemType.KnittingElement || repositoryItemType == RepositoryItemType.PatternElement) {
          InterProcessData?.SetKnitExplorerSelection(LinkTargetViewModel.ItemId.ToString());
        }
      }
    }

    internal override void PublishKnitExplorerDeselection() {
      var parentViewModel = this.GetParentViewModel();
      if (LinkTargetViewModel != null && IsLinkedSourceValid && parentViewModel.UiDirectoryKind != ExplorerDirectoryKind.RecycleBin) {
        var repositoryItemType = LinkTargetViewModel.RepositoryItemType;
        // Unlike selection, deselection only applies to knitting-element targets.
        if (repositoryItemType != RepositoryItemType.KnittingElement) {
          return;
        }
        Guid knitExplorerKeElementId;
        // The shared selection is cleared only when it parses as a GUID equal to this target's id.
        // This keeps a selection made by another item from being wiped.
        if (Guid.TryParse(InterProcessData?.GetKnitExplorerSelection(), out knitExplorerKeElementId) &&
            knitExplorerKeElementId == LinkTargetViewModel.ItemId) {
          InterProcessData?.SetKnitExplorerSelection(Guid.Empty.ToString());
        }
      }
    }

    public override void OnMouseDoubleClickHandler(object sender, MouseButtonEventArgs e) {
      // Only a left-button double-click is handled.
      if (e.ChangedButton != MouseButton.Left) {
        return;
      }
      var parentViewModel = this.GetParentViewModel();
      if (LinkTargetViewModel == null || parentViewModel.UiDirectoryKind == ExplorerDirectoryKind.RecycleBin) {
        return;
      }
      // In design mode a message is shown for every non-folder target, and the target is not
      // opened.
      if (MainWindowKnitExplorerViewModel.IsDesign && LinkTargetViewModel.RepositoryItemType != RepositoryItemType.Directory) {
        PhxMessageBox.Show(Translation["KnitExplorer_Label_OpenOnlyPatternElements"].ToString());
        return;
      }
      switch (LinkTargetViewModel.RepositoryItemType) {
        case RepositoryItemType.Directory:
          var directoryViewModel = LinkTargetViewModel as RepositoryDirectoryViewModel;
          if (directoryViewModel == null) {
            break;
          }
          directoryViewModel.IsSelectedTreeViewItem = true;
          directoryViewModel.IsExpanded = true;
          // Expands each ancestor up to the root so that the selected directory is visible in the
          // tree.
          for (var parent = directoryViewModel.GetParentViewModel(); parent != null; parent = parent.GetParentViewModel()) {
            parent.IsExpanded = true;
          }
          break;
        case RepositoryItemType.KnittingElement:
          // The external app receives a dash, the option, a colon and the target id. Target types
          // without a case start nothing.
          ProcessStarter.StartPhxApp("-" + (Phx.Components.UI.StartOptions.OpenKnittingElementDefinition) + ":" + LinkTargetViewModel.ItemId);
          break;
        case RepositoryItemType.PatternElement:
          ProcessStarter.StartPhxApp("-" + (Phx.Components.UI.StartOptions.OpenContouringElementDefinition) + ":" + LinkTargetViewModel.ItemId);
          break;
        case RepositoryItemType.ColorArrangement:
          ProcessStarter.StartPhxApp("-" + (Phx.Components.UI.StartOptions.OpenColorArrangementWithCalculation) + ":" + LinkTargetViewModel.ItemId);
          break;
        case RepositoryItemType.ModuleArrangement:
          ProcessStarter.StartPhxApp("-" + (Phx.Components.UI.StartOptions.OpenKnittingArrangeElementDefinition) + ":" + LinkTargetViewModel.ItemId);
          break;
      }
    }

    /// <summary>
    /// Makes the target's parent directory the active, selected directory and expands it and all
    /// its ancestors. It then moves the selection from the link to the target. The parent must not
    /// be null, because it is used before the loop checks for null.
    /// </summary>
    internal override void OpenPath() {
      if (LinkTargetViewModel != null) {
        var repositoryDirectoryViewModel = LinkTargetViewModel.GetParentViewModel();
        ProviderViewModel.ActiveDirectory = repositoryDirectoryViewModel;
        repositoryDirectoryViewModel.IsSelectedTreeViewItem = true;
        while (repositoryDirectoryViewModel != null) {
          repositoryDirectoryViewModel.IsExpanded = true;
          repositoryDirectoryViewModel = repositoryDirectoryViewModel.GetParentViewModel();
        }
        LinkTargetViewModel.IsSelected = true;
        this.IsSelected = false;
      }
    }

    /// <summary>
    /// Because this is async void, callers cannot await it. Change notifications are raised only
    /// after metadata loading has finished, and only if a view model was found.
    /// </summary>
    internal async void LoadLinkedItemViewModel() {
      linkTargetViewModel = ProviderViewModel.GetItemViewModel(repositoryLink.TargetItem);
      if (linkTargetViewModel != null) {
        var repositoryItem = linkTargetViewModel.RepositoryItem;
        var knittingElementItem = repositoryItem as IRepositoryModule;
        if (knittingElementItem != null) {
          // Metadata is loaded on a task-pool thread so the caller's thread is not blocked while
          // it waits for the load.
          await System.Threading.Tasks.Task.Factory.StartNew(() => knittingElementItem.LoadMetaData());
        }
        OnPropertyChanged(() => DisplayName);
        OnPropertyChanged(() => Author);
        OnPropertyChanged(() => IsLinkedSourceValid);
      }
    }
  }
}
