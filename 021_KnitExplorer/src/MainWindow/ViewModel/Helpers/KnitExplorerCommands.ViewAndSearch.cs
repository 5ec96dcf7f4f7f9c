/*
 * Supplies the ribbon commands for sorting, column visibility, view layout, selection, recycle-bin
 * handling, navigation and search options of the explorer's item view. Each command property
 * builds its ActionRibbonCommand on first read and caches it in a backing field, so every later
 * read and every binding sees the same instance. Creation wires an execute handler, sometimes a
 * can-execute predicate, and then applies labels, images and hotkeys either inline or through a
 * RibbonCommandHelper initializer. The handlers keep no state of their own: view handlers read and
 * write properties of mainWindowViewModel.ToolWindowElementViewModel, while recycle-bin and search
 * handlers go through providerViewModel and its SearchOptions. Toggle handlers flip the current
 * value, so repeated execution alternates it.
 */
namespace KnitExplorer.MainWindow.ViewModel.Helpers;

using System;
using System.Collections.Generic;
using System.Linq;
using KnitExplorer.MainWindow.View;
using KnitExplorer.RepositoryProviderViewModels.Items;
using KnitExplorer.RepositoryProviderViewModels.Search;
using Phx.Components.Data;
using Phx.Components.Data.Repository;
using Phx.Components.UI;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;

public partial class KnitExplorerCommands : BindingBase
{
  /// <summary>
  /// Sorting by author is the only sort-field command exposed as a property among these members;
  /// its handler forwards to ToolWindowElementViewModel.SortByAuthor.
  /// </summary>
  public ActionRibbonCommand SortByAuthorCommand
  {
    get
    {
      if (this.sortByAuthorCommand == null)
      {
        this.sortByAuthorCommand = new ActionRibbonCommand(new Action(this.OnSortByAuthorCommandExecute));
        // The helper runs only inside the null branch, right after the field is assigned, so
        // styling is applied once to the new instance and never re-applied to a cached one.
        RibbonCommandHelper.InitAsSortByAuthorCommand(this.sortByAuthorCommand);
      }
      return this.sortByAuthorCommand;
    }
  }

  /// <summary>
  /// Sets the direction to Ascending and re-sorts; SortDescendingCommand has the same shape and
  /// differs only in the direction value its handler writes.
  /// </summary>
  public ActionRibbonCommand SortAscendingCommand
  {
    get
    {
      if (this.sortAscendingCommand == null)
      {
        this.sortAscendingCommand = new ActionRibbonCommand(new Action(this.OnSortAscendingCommandExecute));
        RibbonCommandHelper.InitAsSortDirectionAscendingCommand(this.sortAscendingCommand);
      }
      return this.sortAscendingCommand;
    }
  }

  public ActionRibbonCommand SortDescendingCommand
  {
    get
    {
      if (this.sortDescendingCommand == null)
      {
        this.sortDescendingCommand = new ActionRibbonCommand(new Action(this.OnSortDescendingCommandExecute));
        RibbonCommandHelper.InitAsSortDirectionDescendingCommand(this.sortDescendingCommand);
      }
      return this.sortDescendingCommand;
    }
  }

  public ActionRibbonCommand SelectAllCommand
  {
    // Uses the null-coalescing form of the same lazy pattern: the parenthesised assignment stores
    // the new command and also yields it, so the first read both caches and returns it. The
    // tooltip text is resolved from Translation at that moment, whereas DeselectAllCommand passes
    // translation keys instead. The hotkey is looked up for the select-all action against the
    // IHotkeyConfigurationKnitExplorer2 configuration type.
    get => this.selectAllCommand ?? (this.selectAllCommand = new ActionRibbonCommand(new Action(this.OnSelectAllCommandExecute), new Predicate<object>(this.OnSelectAllCommandCanExecute), true)
    {
      ImageSourceSmallKey = "SelectAll32",
      LabelTranslationKey = "SelectAllRibbonCommand",
      ScreenTipDescription = this.Translation["KnitExplorerCommands_SelectAllRibbonCommandTooltip"],
      HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.KnitExplorer_SelectAllElements, typeof (IHotkeyConfigurationKnitExplorer2))
    });
  }

  public ActionRibbonCommand DeselectAllCommand
  {
    get
    {
      // Configured inline with small and large images, three translation keys and a hotkey for the
      // deselect action; enablement comes from OnDeselectAllCommandCanExecute.
      if (this.deselectAllCommand == null)
        this.deselectAllCommand = new ActionRibbonCommand(new Action(this.OnDeselectAllCommandExecute), new Predicate<object>(this.OnDeselectAllCommandCanExecute), true)
        {
          LabelTranslationKey = "DeselectAllRibbonCommand",
          ScreenTipDescriptionTranslationKey = "DeselectAllRibbonCommandTooltip",
          ScreenTipHeaderTranslationKey = "DeselectAllRibbonCommandTooltipHeader",
          ImageSourceSmallKey = "DeselectAll16",
          ImageSourceLargeKey = "DeselectAll32",
          HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.KnitExplorer_DeselectAllElements, typeof (IHotkeyConfigurationKnitExplorer2))
        };
      return this.deselectAllCommand;
    }
  }

  public ActionRibbonCommand InvertSelectionCommand
  {
    get
    {
      // Same inline setup as deselect, but no HotKey is assigned to this command.
      if (this.invertSelectionCommand == null)
        this.invertSelectionCommand = new ActionRibbonCommand(new Action(this.OnInvertSelectionCommandExecute), new Predicate<object>(this.OnInvertSelectionCommandCanExecute), true)
        {
          LabelTranslationKey = "InvertSelectionRibbonCommand",
          ScreenTipDescriptionTranslationKey = "InvertSelectionRibbonCommandTooltip",
          ScreenTipHeaderTranslationKey = "InvertSelectionRibbonCommandTooltipHeader",
          ImageSourceSmallKey = "SelectInvert16",
          ImageSourceLargeKey = "SelectInvert32"
        };
      return this.invertSelectionCommand;
    }
  }

  /// <summary>
  /// The property name says ViewOption, but it is backed by adjustAllColumnsCommand and wired to
  /// the AdjustAllColumns handlers; keep these names in step when renaming. It is the only
  /// column-related command here with a can-execute predicate.
  /// </summary>
  public ActionRibbonCommand AdjustAllColumnsViewOptionCommand
  {
    get
    {
      if (this.adjustAllColumnsCommand == null)
      {
        this.adjustAllColumnsCommand = new ActionRibbonCommand(new Action(this.OnAdjustAllColumnsCommandExecute), new Predicate<object>(this.OnAdjustAllColumnsCommandCanExecute), true);
        RibbonCommandHelper.InitAsAdjustAllColumnsCommand(this.adjustAllColumnsCommand);
      }
      return this.adjustAllColumnsCommand;
    }
  }

  public ActionRibbonCommand ShowFabricThumbnailsCommand
  {
    get
    {
      if (this.showFabricThumbnailsCommand == null)
      {
        this.showFabricThumbnailsCommand = new ActionRibbonCommand(new Action(this.OnShowFabricThumbnailsCommandExecute));
        RibbonCommandHelper.InitAsShowFabricThumbnailsCommand(this.showFabricThumbnailsCommand);
      }
      return this.showFabricThumbnailsCommand;
    }
  }

  /// <summary>
  /// The eight column-toggle commands that follow share one shape: an execute handler that inverts
  /// a single IsColumn...Visible flag on ToolWindowElementViewModel, plus a matching helper
  /// initializer.
  /// </summary>
  public ActionRibbonCommand ToggleColumnNameVisibilityCommand
  {
    get
    {
      if (this.toggleColumnNameVisibilityCommand == null)
      {
        this.toggleColumnNameVisibilityCommand = new ActionRibbonCommand(new Action(this.OnToggleColumnNameVisibilityCommandExecute));
        RibbonCommandHelper.InitAsToggleColumnNameVisibilityCommand(this.toggleColumnNameVisibilityCommand);
      }
      return this.toggleColumnNameVisibilityCommand;
    }
  }

  public ActionRibbonCommand ToggleColumnRepositoryTypeVisibilityCommand
  {
    get
    {
      if (this.toggleColumnRepositoryTypeVisibilityCommand == null)
      {
        this.toggleColumnRepositoryTypeVisibilityCommand = new ActionRibbonCommand(new Action(this.OnToggleColumnRepositoryTypeVisibilityCommandExecute));
        RibbonCommandHelper.InitAsToggleColumnRepositoryTypeVisibilityCommand(this.toggleColumnRepositoryTypeVisibilityCommand);
      }
      return this.toggleColumnRepositoryTypeVisibilityCommand;
    }
  }

  public ActionRibbonCommand ToggleColumnKnittingElementTypeVisibilityCommand
  {
    get
    {
      if (this.toggleColumnKnittingElementTypeVisibilityCommand == null)
      {
        this.toggleColumnKnittingElementTypeVisibilityCommand = new ActionRibbonCommand(new Action(this.OnToggleColumnKnittingElementTypeVisibilityCommandExecute));
        RibbonCommandHelper.InitAsToggleColumnKnittingElementTypeVisibilityCommand(this.toggleColumnKnittingElementTypeVisibilityCommand);
      }
      return this.toggleColumnKnittingElementTypeVisibilityCommand;
    }
  }

  public ActionRibbonCommand ToggleColumnKnittingElementSubTypeVisibilityCommand
  {
    get
    {
      if (this.toggleColumnKnittingElementSubTypeVisibilityCommand == null)
      {
        this.toggleColumnKnittingElementSubTypeVisibilityCommand = new ActionRibbonCommand(new Action(this.OnToggleColumnKnittingElementSubTypeVisibilityCommandExecute));
        RibbonCommandHelper.InitAsToggleColumnKnittingElementSubTypeVisibilityCommand(this.toggleColumnKnittingElementSubTypeVisibilityCommand);
      }
      return this.toggleColumnKnittingElementSubTypeVisibilityCommand;
    }
  }

  public ActionRibbonCommand ToggleColumnObjectSizeVisibilityCommand
  {
    get
    {
      if (this.toggleColumnObjectSizeVisibilityCommand == null)
      {
        this.toggleColumnObjectSizeVisibilityCommand = new ActionRibbonCommand(new Action(this.OnToggleColumnObjectSizeVisibilityCommandExecute));
        RibbonCommandHelper.InitAsToggleColumnObjectSizeVisibilityCommand(this.toggleColumnObjectSizeVisibilityCommand);
      }
      return this.toggleColumnObjectSizeVisibilityCommand;
    }
  }

  public ActionRibbonCommand ToggleColumnLastModifyVisibilityCommand
  {
    get
    {
      if (this.toggleColumnLastModifyVisibilityCommand == null)
      {
        this.toggleColumnLastModifyVisibilityCommand = new ActionRibbonCommand(new Action(this.OnToggleColumnLastModifyVisibilityCommandExecute));
        RibbonCommandHelper.InitAsToggleColumnLastModifyVisibilityCommand(this.toggleColumnLastModifyVisibilityCommand);
      }
      return this.toggleColumnLastModifyVisibilityCommand;
    }
  }

  public ActionRibbonCommand ToggleColumnDateCreatedVisibilityCommand
  {
    get
    {
      if (this.toggleColumnDateCreatedVisibilityCommand == null)
      {
        this.toggleColumnDateCreatedVisibilityCommand = new ActionRibbonCommand(new Action(this.OnToggleColumnDateCreatedVisibilityCommandExecute));
        RibbonCommandHelper.InitAsToggleColumnDateCreatedVisibilityCommand(this.toggleColumnDateCreatedVisibilityCommand);
      }
      return this.toggleColumnDateCreatedVisibilityCommand;
    }
  }

  public ActionRibbonCommand ToggleColumnAuthorVisibilityCommand
  {
    get
    {
      if (this.toggleColumnAuthorVisibilityCommand == null)
      {
        this.toggleColumnAuthorVisibilityCommand = new ActionRibbonCommand(new Action(this.OnToggleColumnAuthorVisibilityCommandExecute));
        RibbonCommandHelper.InitAsToggleColumnAuthorVisibilityCommand(this.toggleColumnAuthorVisibilityCommand);
      }
      return this.toggleColumnAuthorVisibilityCommand;
    }
  }

  /// <summary>
  /// The three view-option commands set ItemsViewType to Symbol, List or Details; only the details
  /// handler also resizes the visible columns.
  /// </summary>
  public ActionRibbonCommand SetViewOptionSymbolCommand
  {
    get
    {
      if (this.setViewOptionSymbolCommand == null)
      {
        this.setViewOptionSymbolCommand = new ActionRibbonCommand(new Action(this.OnSetViewOptionSymbolCommandExecute));
        RibbonCommandHelper.InitAsSetViewOptionSymbolCommand(this.setViewOptionSymbolCommand);
      }
      return this.setViewOptionSymbolCommand;
    }
  }

  public ActionRibbonCommand SetViewOptionListCommand
  {
    get
    {
      if (this.setViewOptionListCommand == null)
      {
        this.setViewOptionListCommand = new ActionRibbonCommand(new Action(this.OnSetViewOptionListCommandExecute));
        RibbonCommandHelper.InitAsSetViewOptionListCommand(this.setViewOptionListCommand);
      }
      return this.setViewOptionListCommand;
    }
  }

  public ActionRibbonCommand SetViewOptionDetailCommand
  {
    get
    {
      if (this.setViewOptionDetailCommand == null)
      {
        this.setViewOptionDetailCommand = new ActionRibbonCommand(new Action(this.OnSetViewOptionDetailCommandExecute));
        RibbonCommandHelper.InitAsSetViewOptionDetailCommand(this.setViewOptionDetailCommand);
      }
      return this.setViewOptionDetailCommand;
    }
  }

  /// <summary>
  /// Enablement follows OnClearRecycleBinCommandCanExecute, which requires the active directory to
  /// be the recycle bin and its repository directory to hold at least one item.
  /// </summary>
  public ActionRibbonCommand ClearRecycleBinCommand
  {
    get
    {
      if (this.clearRecycleBinCommand == null)
      {
        this.clearRecycleBinCommand = new ActionRibbonCommand(new Action(this.OnClearRecycleBinCommandExecute), new Predicate<object>(this.OnClearRecycleBinCommandCanExecute), true);
        RibbonCommandHelper.InitAsClearRecycleBinCommand(this.clearRecycleBinCommand);
      }
      return this.clearRecycleBinCommand;
    }
  }

  public ActionRibbonCommand RestoreCommand
  {
    get
    {
      if (this.restoreCommand == null)
      {
        // The execute delegate binds directly to providerViewModel.RestoreSelectedItems, capturing
        // the provider instance present at first read; providerViewModel must be non-null then,
        // and a later reassignment of that field is not seen by this command.
        this.restoreCommand = new ActionRibbonCommand(new Action(this.providerViewModel.RestoreSelectedItems), new Predicate<object>(this.OnRestoreCommandCanExecute), true);
        RibbonCommandHelper.InitAsRestoreCommand(this.restoreCommand);
      }
      return this.restoreCommand;
    }
  }

  public ActionRibbonCommand RestoreDalranixOrderCommand
  {
    get
    {
      if (this.restoreDalranixOrderCommand == null)
      {
        // Follows the same lazy pattern with its own execute handler, can-execute predicate and
        // helper initializer.
        this.restoreDalranixOrderCommand = new ActionRibbonCommand(new Action(this.OnRestoreDalranixOrderCommandExecute), new Predicate<object>(this.OnRestoreDalranixOrderCommandCanExecute), true);
        RibbonCommandHelper.InitAsRestoreDalranixOrderCommand(this.restoreDalranixOrderCommand);
      }
      return this.restoreDalranixOrderCommand;
    }
  }

  public ActionRibbonCommand SetViewTypeAsDefaultCommand
  {
    get
    {
      if (this.setViewTypeAsDefaultCommand == null)
      {
        this.setViewTypeAsDefaultCommand = new ActionRibbonCommand(new Action(this.OnSetViewTypeAsDefaultCommandExecute));
        RibbonCommandHelper.InitAsSetViewTypeAsDefaultCommand(this.setViewTypeAsDefaultCommand);
      }
      return this.setViewTypeAsDefaultCommand;
    }
  }

  public ActionRibbonCommand SetActiveSortingAsDefaultCommand
  {
    get
    {
      if (this.setActiveSortingAsDefaultCommand == null)
      {
        this.setActiveSortingAsDefaultCommand = new ActionRibbonCommand(new Action(this.OnSetActiveSortingAsDefaultCommandExecute));
        // The helper is named InitAsSortingAsDefaultCommand, not after the property, which matters
        // when searching for where this command is configured.
        RibbonCommandHelper.InitAsSortingAsDefaultCommand(this.setActiveSortingAsDefaultCommand);
      }
      return this.setActiveSortingAsDefaultCommand;
    }
  }

  public ActionRibbonCommand NavigateBackwardCommand
  {
    get
    {
      // Navigation commands are configured inline; both image keys use the same resource key, and
      // enablement comes from the matching can-execute predicate.
      if (this.navigateBackwardCommand == null)
        this.navigateBackwardCommand = new ActionRibbonCommand(new Action(this.OnNavigateBackwardCommandExecute), new Predicate<object>(this.OnNavigateBackwardCommandCanExecute), true)
        {
          ImageSourceSmallKey = "NavigateBackward16",
          ImageSourceLargeKey = "NavigateBackward16",
          LabelTranslationKey = "KnitExplorer_NavigateBackwardCommand"
        };
      return this.navigateBackwardCommand;
    }
  }

  public ActionRibbonCommand NavigateForwardCommand
  {
    get
    {
      if (this.navigateForwardCommand == null)
        this.navigateForwardCommand = new ActionRibbonCommand(new Action(this.OnNavigateForwardCommandExecute), new Predicate<object>(this.OnNavigateForwardCommandCanExecute), true)
        {
          ImageSourceSmallKey = "NavigateForward16",
          ImageSourceLargeKey = "NavigateForward16",
          LabelTranslationKey = "KnitExplorer_NavigateForwardCommand"
        };
      return this.navigateForwardCommand;
    }
  }

  public ActionRibbonCommand SelectLocalRepositoryCommand
  {
    get
    {
      if (this.selectLocalRepositoryCommand == null)
      {
        this.selectLocalRepositoryCommand = new ActionRibbonCommand(new Action(this.OnSelectLocalRepositoryCommandExecute));
        RibbonCommandHelper.InitAsSelectLocalRepositoryCommand(this.selectLocalRepositoryCommand);
      }
      return this.selectLocalRepositoryCommand;
    }
  }

  public ActionRibbonCommand SearchInCurrentDirectoryCommand
  {
    get
    {
      if (this.searchInCurrentDirectoryCommand == null)
      {
        // This command and SearchInAllSubDirectoriesCommand write the same DirectorySearchOption
        // property, so they act as a mutually exclusive pair rather than as toggles.
        this.searchInCurrentDirectoryCommand = new ActionRibbonCommand(new Action(this.OnSearchInCurrentDirectoryCommandExecute));
        RibbonCommandHelper.InitAsSearchInCurrentDirectoryCommand(this.searchInCurrentDirectoryCommand);
      }
      return this.searchInCurrentDirectoryCommand;
    }
  }

  public ActionRibbonCommand SearchInAllSubDirectoriesCommand
  {
    get
    {
      if (this.searchInAllSubDirectoriesCommand == null)
      {
        this.searchInAllSubDirectoriesCommand = new ActionRibbonCommand(new Action(this.OnSearchInAllSubDirectoriesCommandExecute));
        RibbonCommandHelper.InitAsSearchInAllSubDirectoriesCommand(this.searchInAllSubDirectoriesCommand);
      }
      return this.searchInAllSubDirectoriesCommand;
    }
  }

  public ActionRibbonCommand SearchNameCommand
  {
    get
    {
      if (this.searchNameCommand == null)
      {
        // The name, description and author search commands each flip an independent boolean on
        // SearchOptions, so any combination can result, including all three off.
        this.searchNameCommand = new ActionRibbonCommand(new Action(this.OnSearchNameCommandExecute));
        RibbonCommandHelper.InitAsSearchNameCommand(this.searchNameCommand);
      }
      return this.searchNameCommand;
    }
  }

  public ActionRibbonCommand SearchDescriptionCommand
  {
    get
    {
      if (this.searchDescriptionCommand == null)
      {
        this.searchDescriptionCommand = new ActionRibbonCommand(new Action(this.OnSearchDescriptionCommandExecute));
        RibbonCommandHelper.InitAsSearchDescriptionCommand(this.searchDescriptionCommand);
      }
      return this.searchDescriptionCommand;
    }
  }

  public ActionRibbonCommand SearchAuthorCommand
  {
    get
    {
      if (this.searchAuthorCommand == null)
      {
        this.searchAuthorCommand = new ActionRibbonCommand(new Action(this.OnSearchAuthorCommandExecute));
        RibbonCommandHelper.InitAsSearchAuthorCommand(this.searchAuthorCommand);
      }
      return this.searchAuthorCommand;
    }
  }

  public ActionRibbonCommand CloseRepositorySearchCommand
  {
    get
    {
      if (this.closeRepositorySearchCommand == null)
      {
        this.closeRepositorySearchCommand = new ActionRibbonCommand(new Action(this.OnCloseRepositorySearchCommandExecute));
        RibbonCommandHelper.InitAsCloseRepositorySearchCommand(this.closeRepositorySearchCommand);
      }
      return this.closeRepositorySearchCommand;
    }
  }

  private void OnSortBySortIndexCommandExecute()
  {
    // Each SortBy handler only forwards to the matching sort method on ToolWindowElementViewModel;
    // these handlers do not touch ActiveSortDirection, which only the ascending and descending
    // handlers write.
    this.mainWindowViewModel.ToolWindowElementViewModel.SortBySortIndex();
  }

  private void OnSortByNameCommandExecute()
  {
    this.mainWindowViewModel.ToolWindowElementViewModel.SortByName();
  }

  private void OnSortByRepositoryTypeCommandExecute()
  {
    this.mainWindowViewModel.ToolWindowElementViewModel.SortByRepositoryType();
  }

  private void OnSortByKnittingElementTypeCommandExecute()
  {
    this.mainWindowViewModel.ToolWindowElementViewModel.SortByKnittingElementType();
  }

  private void OnSortByKnittingElementSubTypeCommandExecute()
  {
    this.mainWindowViewModel.ToolWindowElementViewModel.SortByKnittingElementSubType();
  }

  private void OnSortByObjectSizeCommandExecute()
  {
    this.mainWindowViewModel.ToolWindowElementViewModel.SortByObjectSize();
  }

  private void OnSortByLastModifyCommandExecute()
  {
    this.mainWindowViewModel.ToolWindowElementViewModel.SortByLastModify();
  }

  private void OnSortByDateCreatedCommandExecute()
  {
    this.mainWindowViewModel.ToolWindowElementViewModel.SortByDateCreated();
  }

  private void OnSortByAuthorCommandExecute()
  {
    this.mainWindowViewModel.ToolWindowElementViewModel.SortByAuthor();
  }

  private void OnSortAscendingCommandExecute()
  {
    // The direction is written before SetSort(true) is called, so that call already sees the new
    // direction.
    this.mainWindowViewModel.ToolWindowElementViewModel.ActiveSortDirection = System.ComponentModel.ListSortDirection.Ascending;
    this.mainWindowViewModel.ToolWindowElementViewModel.SetSort(true);
  }

  private void OnSortDescendingCommandExecute()
  {
    // Mirrors the ascending handler. Example: clicking Ascending and then Descending leaves
    // ActiveSortDirection as Descending and calls SetSort(true) twice, once per click.
    this.mainWindowViewModel.ToolWindowElementViewModel.ActiveSortDirection = System.ComponentModel.ListSortDirection.Descending;
    this.mainWindowViewModel.ToolWindowElementViewModel.SetSort(true);
  }

  private void OnToggleColumnNameVisibilityCommandExecute()
  {
    // Reads the flag and writes its negation, so true becomes false and false becomes true; two
    // executions restore the original visibility.
    this.mainWindowViewModel.ToolWindowElementViewModel.IsColumnNameVisible = !this.mainWindowViewModel.ToolWindowElementViewModel.IsColumnNameVisible;
  }

  private void OnToggleColumnRepositoryTypeVisibilityCommandExecute()
  {
    this.mainWindowViewModel.ToolWindowElementViewModel.IsColumnRepositoryTypeVisible = !this.mainWindowViewModel.ToolWindowElementViewModel.IsColumnRepositoryTypeVisible;
  }

  private void OnToggleColumnKnittingElementTypeVisibilityCommandExecute()
  {
    this.mainWindowViewModel.ToolWindowElementViewModel.IsColumnKnittingElementTypeVisible = !this.mainWindowViewModel.ToolWindowElementViewModel.IsColumnKnittingElementTypeVisible;
  }

  private void OnToggleColumnKnittingElementSubTypeVisibilityCommandExecute()
  {
    this.mainWindowViewModel.ToolWindowElementViewModel.IsColumnKnittingElementSubTypeVisible = !this.mainWindowViewModel.ToolWindowElementViewModel.IsColumnKnittingElementSubTypeVisible;
  }

  private void OnToggleColumnObjectSizeVisibilityCommandExecute()
  {
    this.mainWindowViewModel.ToolWindowElementViewModel.IsColumnObjectSizeVisible = !this.mainWindowViewModel.ToolWindowElementViewModel.IsColumnObjectSizeVisible;
  }

  private void OnToggleColumnLastModifyVisibilityCommandExecute()
  {
    this.mainWindowViewModel.ToolWindowElementViewModel.IsColumnLastModifyVisible = !this.mainWindowViewModel.ToolWindowElementViewModel.IsColumnLastModifyVisible;
  }

  private void OnToggleColumnDateCreatedVisibilityCommandExecute()
  {
    this.mainWindowViewModel.ToolWindowElementViewModel.IsColumnDateCreatedVisible = !this.mainWindowViewModel.ToolWindowElementViewModel.IsColumnDateCreatedVisible;
  }

  private void OnToggleColumnAuthorVisibilityCommandExecute()
  {
    this.mainWindowViewModel.ToolWindowElementViewModel.IsColumnAuthorVisible = !this.mainWindowViewModel.ToolWindowElementViewModel.IsColumnAuthorVisible;
  }

  private void OnSetViewOptionSymbolCommandExecute()
  {
    // Only switches the view type; no column resize is done for the symbol or list layouts.
    this.mainWindowViewModel.ToolWindowElementViewModel.ItemsViewType = ActiveViewType.Symbol;
  }

  private void OnSetViewOptionListCommandExecute()
  {
    this.mainWindowViewModel.ToolWindowElementViewModel.ItemsViewType = ActiveViewType.List;
  }

  private void OnSetViewOptionDetailCommandExecute()
  {
    // The resize runs after the switch, once Details is already the active view type; the symbol
    // and list handlers skip this step.
    this.mainWindowViewModel.ToolWindowElementViewModel.ItemsViewType = ActiveViewType.Details;
    this.mainWindowViewModel.ToolWindowElementViewModel.ResizeVisibleColumns();
  }

  private bool OnClearRecycleBinCommandCanExecute(object obj)
  {
    // recycleBin stays null in three cases: no active directory, an active directory of another
    // kind, or a RepositoryItem that is not an IRepositoryDirectory, because the as cast yields
    // null instead of throwing. The short-circuiting || keeps UiDirectoryKind from being read on a
    // null directory.
    IRepositoryDirectory recycleBin = this.providerViewModel.ActiveDirectory == null || this.providerViewModel.ActiveDirectory.UiDirectoryKind != ExplorerDirectoryKind.RecycleBin ? (IRepositoryDirectory) null : this.providerViewModel.ActiveDirectory.RepositoryItem as IRepositoryDirectory;
    // Any stops at the first element, so a bin holding, say, 3 items gives true and an empty bin
    // gives false, without counting. Selection plays no part here, unlike the restore predicate.
    // If Items were null, Enumerable.Any would throw ArgumentNullException.
    return recycleBin != null && Enumerable.Any<IRepositoryItemBase>((IEnumerable<IRepositoryItemBase>) recycleBin.Items);
  }

  private bool OnRestoreCommandCanExecute(object obj)
  {
    // Requires the active directory to be the recycle bin and at least one item view model in
    // RepositoryItems to have IsSelected. For example, two items with neither selected give false,
    // and selecting one makes it true. The && chain stops at the first false test, so a null
    // directory is never dereferenced.
    return this.providerViewModel.ActiveDirectory != null && this.providerViewModel.ActiveDirectory.UiDirectoryKind == ExplorerDirectoryKind.RecycleBin && Enumerable.Any<RepositoryItemBaseViewModel>((IEnumerable<RepositoryItemBaseViewModel>) this.providerViewModel.ActiveDirectory.RepositoryItems, (Func<RepositoryItemBaseViewModel, bool>) (itm => itm.IsSelected));
  }

  private void OnSearchInCurrentDirectoryCommandExecute()
  {
    // Sets the scope to the active directory only; the sub-directory handler overwrites the same
    // property, so whichever runs last decides the scope.
    this.providerViewModel.SearchOptions.DirectorySearchOption = DirectorySearchOption.ActiveDirectoryOnly;
  }

  private void OnSearchInAllSubDirectoriesCommandExecute()
  {
    this.providerViewModel.SearchOptions.DirectorySearchOption = DirectorySearchOption.SubDirectoriesAlso;
  }

  private void OnSearchNameCommandExecute()
  {
    // Flips the name flag alone; the description and author flags are left as they are.
    this.providerViewModel.SearchOptions.SearchOnName = !this.providerViewModel.SearchOptions.SearchOnName;
  }

  private void OnSearchDescriptionCommandExecute()
  {
    this.providerViewModel.SearchOptions.SearchOnDescription = !this.providerViewModel.SearchOptions.SearchOnDescription;
  }

  private void OnSearchAuthorCommandExecute()
  {
    this.providerViewModel.SearchOptions.SearchOnAuthor = !this.providerViewModel.SearchOptions.SearchOnAuthor;
  }

  private void OnCloseRepositorySearchCommandExecute()
  {
    // Deactivation is a single property write; the scope and the name, description and author
    // flags stay as set for the next search.
    this.providerViewModel.SearchOptions.IsSearchActive = false;
  }
}
