/*
 * Drives the item list of one explorer tool window: it binds a CollectionViewSource to the active
 * directory's repository items and keeps that list's sort, view type, thumbnail state and detail
 * column visibility in step with the directory. Sort changes come from column-header clicks,
 * hotkeys, ribbon commands or a directory switch; each sets ActiveSortColumn and
 * ActiveSortDirection and then calls SetSort, which rebuilds the view's SortDescriptions from the
 * sortDescriptions table, turns on live sorting and, unless told not to, writes the choice back to
 * the directory. When the provider reports a new active directory, OnActiveDirectoryChanged swaps
 * the source and reloads that directory's stored settings, using provider defaults wherever the
 * directory holds Default. ProviderViewModel must be assigned before the property setters run,
 * since they read it, and Cleanup detaches the handler and clears it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using System.Collections;
using JetBrains.Annotations;
using KnitExplorer.MainWindow.ViewModel.Helpers;
using KnitExplorer.MainWindow.ViewModel.MainWindow;
using KnitExplorer.RepositoryProviderViewModels;
using KnitExplorer.RepositoryProviderViewModels.Helpers;
using KnitExplorer.RepositoryProviderViewModels.Items;
using Phx.Components.Data;
using Phx.Components.Data.Repository;
using Phx.Components.Infrastructure;
using Phx.Components.UI;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Extensions;
using BindingBase = Phx.Components.UI.BasicControls.BaseClasses.BindingBase;
using NotNull = JetBrains.Annotations.NotNullAttribute;

namespace KnitExplorer.MainWindow.ViewModel.ToolWindow
{
	/// <summary>
	/// Serves as its own content view model and handles list hotkeys before handing the rest to the
	/// base tool window.
	/// </summary>
	public class ToolWindowElementViewModel : ToolWindowItemViewModel, IHotkeyConfigurationKnitExplorer2
	{
        #region Column Visibility Management

        // This area was basically setup by the wounderfull resharper. 
        private static readonly Dictionary<SortPropertyType, Action<ToolWindowElementViewModel, bool>> ColumnSetVisibilityManagement =
            new Dictionary<SortPropertyType, Action<ToolWindowElementViewModel, bool>>
            {
                { SortPropertyType.SortIndex, (toolWindowElementViewModel, visible) => { toolWindowElementViewModel.IsColumnSortIndexVisible = visible; } },
                { SortPropertyType.Name, (toolWindowElementViewModel, visible) => { toolWindowElementViewModel.IsColumnNameVisible = visible; } },
                { SortPropertyType.RepositoryType, (toolWindowElementViewModel, visible) => { toolWindowElementViewModel.IsColumnRepositoryTypeVisible = visible; } },
                { SortPropertyType.ModuleType, (toolWindowElementViewModel, visible) => { toolWindowElementViewModel.IsColumnKnittingElementTypeVisible = visible; } },
                { SortPropertyType.ModuleSubType, (toolWindowElementViewModel, visible) => { toolWindowElementViewModel.IsColumnKnittingElementSubTypeVisible = visible; } },
                { SortPropertyType.ObjectSize, (toolWindowElementViewModel, visible) => { toolWindowElementViewModel.IsColumnObjectSizeVisible = visible; } },
                { SortPropertyType.LastModify, (toolWindowElementViewModel, visible) => { toolWindowElementViewModel.IsColumnLastModifyVisible = visible; } },
                { SortPropertyType.DateCreated, (toolWindowElementViewModel, visible) => { toolWindowElementViewModel.IsColumnDateCreatedVisible = visible; } },
                { SortPropertyType.Author, (toolWindowElementViewModel, visible) => { toolWindowElementViewModel.IsColumnAuthorVisible = visible; } }
            };
        /// <summary>
        /// Reads the backing fields directly, while the setter table above goes through the
        /// properties so that change notifications fire. Neither table has a Default entry, so any
        /// loop over the SortPropertyType values must skip Default before looking up a key, or the
        /// lookup throws KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<SortPropertyType, Func<ToolWindowElementViewModel, bool>> ColumnGetVisibilityManagement =
            new Dictionary<SortPropertyType, Func<ToolWindowElementViewModel, bool>>
            {
                { SortPropertyType.SortIndex, d => d.isColumnSortIndexVisible },
                { SortPropertyType.Name, d => d.isColumnNameVisible },
                { SortPropertyType.RepositoryType, d => d.isColumnRepositoryTypeVisible },
                { SortPropertyType.ModuleType, d => d.isColumnKnittingElementTypeVisible },
                { SortPropertyType.ModuleSubType, d => d.isColumnKnittingElementSubTypeVisible },
                { SortPropertyType.ObjectSize, d => d.isColumnObjectSizeVisible },
                { SortPropertyType.LastModify, d => d.isColumnLastModifyVisible },
                { SortPropertyType.DateCreated, d => d.isColumnDateCreatedVisible },
                { SortPropertyType.Author, d => d.isColumnAuthorVisible }
            };

        #endregion

		/// <summary>
		/// Source of ItemsView; its Source is replaced whenever the active directory changes, while
		/// this one instance and its SortDescriptions stay in use.
		/// </summary>
		private readonly CollectionViewSource itemsView;
        private ActiveViewType itemsViewType;
        private ListSortDirection activeSortDirection;
        private SortPropertyType activeSortColumn;
        /// <summary>
        /// Sort templates per column, filled in the constructor. SetSort copies each entry and
        /// overrides its direction, so the stored templates keep the directions written here.
        /// </summary>
        private readonly Dictionary<SortPropertyType, List<SortDescription>> sortDescriptions;

        /// <summary>
        /// Mirrors the provider's DefaultFabricThumbnailState; the setter writes both.
        /// </summary>
        private FabricThumbnailStateType fabricThumbnailState;
        
        #region colum view states
        /// <summary>
        /// Detail column visibility flags. Except for the sort index column, they stay false until
        /// VisibleDetailColumns is assigned.
        /// </summary>
        private bool isColumnSortIndexVisible;
        private bool isColumnNameVisible;
        private bool isColumnRepositoryTypeVisible;
        private bool isColumnKnittingElementTypeVisible;
        private bool isColumnKnittingElementSubTypeVisible;
        private bool isColumnObjectSizeVisible;
        private bool isColumnLastModifyVisible;
        private bool isColumnDateCreatedVisible;
        private bool isColumnAuthorVisible;
        #endregion

        #region sort command - columns
        /// <summary>
        /// Ribbon commands, each created on first access by its property getter and then reused.
        /// </summary>
        private ActionRibbonCommand setSortColumnSortIndexCommand;
        private ActionRibbonCommand setSortColumnNameCommand;
        private ActionRibbonCommand setSortColumnRepositoryTypeCommand;
        private ActionRibbonCommand setSortColumnKnittingElementTypeCommand;
        private ActionRibbonCommand setSortColumnKnittingElementSubTypeCommand;
        private ActionRibbonCommand setSortColumnObjectSizeCommand;
        private ActionRibbonCommand setSortColumnLastModifyCommand;
        private ActionRibbonCommand setSortColumnDateCreatedCommand;
        private ActionRibbonCommand setSortColumnAuthorCommand;
        #endregion

        #region sort command

        private ActionRibbonCommand setSortDirectionAscendingCommand;
        private ActionRibbonCommand setSortDirectionDescendingCommand;

        #endregion
        /// <summary>
        /// The order matters: ProviderViewModel is assigned before ItemsViewType and
        /// FabricThumbnailState are set, because their setters dereference it.
        /// </summary>
        public ToolWindowElementViewModel(MainWindowKnitExplorerViewModel mainWindowKnitExplorerViewModel,
			RepositoryProviderViewModel providerViewModel)
			: base(mainWindowKnitExplorerViewModel)
		{

			// The Name sort puts directories first, then orders by NumericSuffix and then
			// DisplayName. ObjectSize, LastModify, DateCreated and Author also put directories
			// first. SortIndex, RepositoryType, ModuleType and ModuleSubType use a single key, so
			// directories and files are mixed under them.
			itemsView = new CollectionViewSource();

            // Is it necessary to sort normally?
            sortDescriptions = new Dictionary<SortPropertyType, List<SortDescription>>
            {
                { SortPropertyType.SortIndex, new List<SortDescription>(1) { new("SortIndex", ListSortDirection.Ascending) } },
                {
                    SortPropertyType.Name,
                    new List<SortDescription>(3)
                    {
                        new("IsDirectory", ListSortDirection.Descending),
                        new("NumericSuffix", ListSortDirection.Ascending),
                        new("DisplayName", ListSortDirection.Ascending),
                    }
                },
                { SortPropertyType.RepositoryType, new List<SortDescription>(1) { new("RepositoryItemType", ListSortDirection.Ascending) } },
                { SortPropertyType.ModuleType, new List<SortDescription>(1) { new("ModuleType", ListSortDirection.Ascending) } },
                { SortPropertyType.ModuleSubType, new List<SortDescription>(1) { new("ModuleSubType", ListSortDirection.Ascending) } },
                {
                    SortPropertyType.ObjectSize, new List<SortDescription>(2)
                    {
                        new("IsDirectory", ListSortDirection.Descending), new("ObjectSize", ListSortDirection.Ascending)
                    }
                },
                {
                    SortPropertyType.LastModify, new List<SortDescription>(2)
                    {
                        new("IsDirectory", ListSortDirection.Descending), new("DateLastModify", ListSortDirection.Ascending)
                    }
                },
                {
                    SortPropertyType.DateCreated, new List<SortDescription>(2)
                    {
                        new("IsDirectory", ListSortDirection.Descending), new("DateCreated", ListSortDirection.Ascending)
                    }
                },
                {
                    SortPropertyType.Author, new List<SortDescription>(2)
                    {
                        new("IsDirectory", ListSortDirection.Descending), new("Author", ListSortDirection.Ascending)
                    }
                }
            };

            #region visible columns

            // Sets the field rather than the property, so no change notification is raised while
            // the object is still being built. The column starts visible only when the user holds
            // the write right.
            isColumnSortIndexVisible = AccessSecurity.IsRightGranted(SecurityRights.Write);

            #endregion

			#region AttachProviderViewModel..
			ProviderViewModel = providerViewModel;
			// Subscribing here is balanced by the unsubscribe in Cleanup.
			ProviderViewModel.ActiveDirectoryChanged += OnActiveDirectoryChanged;

			if (ProviderViewModel.ActiveDirectory != null)
			{
				// Uses the same fallback rules as OnActiveDirectoryChanged, applied to the
				// directory that is already active when the window opens.
				itemsView.Source = ProviderViewModel.ActiveDirectory.RepositoryItems;
				// SortPropertyType.Default means the folder has no stored sort, so the provider
				// default is used. The same fallback applies to direction and view type below.
				ActiveSortColumn = ProviderViewModel.ActiveDirectory.SortProperty == SortPropertyType.Default ? ProviderViewModel.DefaultSortProperty : ProviderViewModel.ActiveDirectory.SortProperty;
				// A stored Default direction takes the provider default; any other stored value
				// maps Descending to Descending and everything else to Ascending.
				ActiveSortDirection = ProviderViewModel.ActiveDirectory.SortDirection == SortDirectionType.Default
										? ProviderViewModel.DefaultSortDirection
										: (ProviderViewModel.ActiveDirectory.SortDirection ==
																SortDirectionType.Descending
																? ListSortDirection.Descending
																: ListSortDirection.Ascending);
				// A folder whose stored view type is Default shows the provider's default view.
				ItemsViewType = ProviderViewModel.ActiveDirectory.MetaDataViewType != ActiveViewType.Default
									 ? ProviderViewModel.ActiveDirectory.MetaDataViewType
									 : ProviderViewModel.DefaultView;

				// The thumbnail state comes from the provider in both branches and is never read
				// from the directory.
				FabricThumbnailState = ProviderViewModel.DefaultFabricThumbnailState;
			}
			else
			{
				// just to avoid an unnecessary toggle-reassignment of the values above..
				ActiveSortColumn = ProviderViewModel.DefaultSortProperty;
				ActiveSortDirection = ProviderViewModel.DefaultSortDirection;
				ItemsViewType = ProviderViewModel.DefaultView;
				FabricThumbnailState = ProviderViewModel.DefaultFabricThumbnailState;
			}

			// Initial detail columns are applied once and then cleared on the provider, so the
			// next view model built for this provider starts from the column defaults. A null or
			// empty list leaves the columns unchanged.
			if (ProviderViewModel.InitialDetailColumns?.Any() == true)
			{
                VisibleDetailColumns = ProviderViewModel.InitialDetailColumns;
				ProviderViewModel.InitialDetailColumns = null;
			}
			
			// Passes false, so opening a window applies the sort without storing it on the
			// directory. A folder whose stored values are Default keeps them.
			SetSort(false);
			#endregion

		}

		public override BindingBase ContentViewModel => this;

		/// <summary>
		/// After this call ProviderViewModel is null, so the ItemsViewType, FabricThumbnailState
		/// and hotkey code must not run again on this instance.
		/// </summary>
		public override void Cleanup()
		{
			ProviderViewModel.ActiveDirectoryChanged -= OnActiveDirectoryChanged;
			ProviderViewModel = null;
		}

		/// <summary>
		/// The view that CollectionViewSource creates for its current Source.
		/// OnActiveDirectoryChanged raises a change for this property after swapping the source.
		/// </summary>
		public ICollectionView ItemsView => itemsView.View;

        public RepositoryProviderViewModel ProviderViewModel { get; private set; }

		public bool CustomizeFolderEnabled
		{
			get
			{
				// Returns false while a search is active; the view is told to re-read this value
				// after each directory change.
				if (ProviderViewModel.SearchOptions.IsSearchActive) return false;

                var ad = ProviderViewModel.ActiveDirectory;

				return ad == null || true /* other version: ad.RepositoryItem.RepositoryKind != RepositoryKind.AssetRepositoryStructurePortfolio (no such repository kind here) */;
			}
		}

		/// <summary>
		/// Gets or sets the type of the items view.
		/// </summary>
		/// <value>
		/// The type of the items view.
		/// </value>
		public ActiveViewType ItemsViewType
		{
			get => itemsViewType;
            // The view type is stored on the directory only when it differs from the provider
            // default, or when the directory already holds a non-default value. Example:
            // DefaultView is Details and the directory holds Default; choosing Details stores
            // nothing, choosing a different view stores it, and switching back to Details then
            // stores Details as well, since the directory is no longer Default.
            set
			{
				if(itemsViewType != value)
				{
					itemsViewType = value;

                    var ad = ProviderViewModel.ActiveDirectory;

					if(ad != null && (itemsViewType != ProviderViewModel.DefaultView ||
					                  ad.MetaDataViewType != ActiveViewType.Default))
						ad.MetaDataViewType = itemsViewType;

                    OnAutoPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets the sort order of the items in the item collection
		/// </summary>
		/// <value>The current sort order for the items in the item collection.</value>
		public ListSortDirection ActiveSortDirection
		{
			get => activeSortDirection;
            // Also raises a change for ActiveSortInfo, which is built from this field. Setting the
            // same value does nothing and raises no events.
            set
			{
                if (activeSortDirection == value) return;

				activeSortDirection = value;
                OnAutoPropertyChanged();
                OnPropertyChanged(() => ActiveSortInfo);
            }
		}

		/// <summary>
		/// Gets or sets the sort column of the items in the item collection.
		/// </summary>
		/// <value>The sort column of the items in the item collection.</value>
		public SortPropertyType ActiveSortColumn
		{
			get => activeSortColumn;
            // Changing the column alone does not re-sort; callers follow it with SetSort.
            set
			{
                if (activeSortColumn == value) return;

				activeSortColumn = value;
                OnAutoPropertyChanged();
                OnPropertyChanged(() => ActiveSortInfo);
            }
		}

		public FabricThumbnailStateType FabricThumbnailState
		{
			get => fabricThumbnailState;
            // Also writes the value to the provider default, so other windows and later directory
            // switches pick it up. Every item in the active directory then refreshes its display
            // image, and nothing is refreshed when there is no active directory.
            set
			{
				if (fabricThumbnailState == value) return;

                fabricThumbnailState = value;
                ProviderViewModel.DefaultFabricThumbnailState = value;

                ProviderViewModel.ActiveDirectory?.
                                  RepositoryItems.ForEach(itm => itm.UpdateDisplayImage());
                OnAutoPropertyChanged();
            }
		}

		/// <summary>
		/// Builds a new tuple on each read from the two backing fields, so a binding sees column
		/// and direction together.
		/// </summary>
		public Tuple<SortPropertyType, ListSortDirection> ActiveSortInfo =>
            new Tuple<SortPropertyType, ListSortDirection>(activeSortColumn, activeSortDirection);

        /// <summary>
        /// Each visibility setter returns early on an unchanged value, so a notification fires only
        /// on a real change; ResizeVisibleColumns relies on this.
        /// </summary>
        public bool IsColumnSortIndexVisible
        {
            get => isColumnSortIndexVisible;
            set
            {
                if (isColumnSortIndexVisible == value) return;

                isColumnSortIndexVisible = value;
                OnAutoPropertyChanged();
            }
        }

        public bool IsColumnNameVisible
        {
            get => isColumnNameVisible;
            set
            {
                if (isColumnNameVisible == value) return;

                isColumnNameVisible = value;
                OnAutoPropertyChanged();
            }
        }

        public bool IsColumnRepositoryTypeVisible
        {
            get => isColumnRepositoryTypeVisible;
            set
            {
                if (isColumnRepositoryTypeVisible == value) return;

                isColumnRepositoryTypeVisible = value;
                OnAutoPropertyChanged();
            }
        }

        public bool IsColumnKnittingElementTypeVisible
        {
            get => isColumnKnittingElementTypeVisible;
            set
            {
                if (isColumnKnittingElementTypeVisible == value) return;

                isColumnKnittingElementTypeVisible = value;
                OnAutoPropertyChanged();
            }
        }

        public bool IsColumnKnittingElementSubTypeVisible
        {
            get => isColumnKnittingElementSubTypeVisible;
            set
            {
                if (isColumnKnittingElementSubTypeVisible == value) return;

                isColumnKnittingElementSubTypeVisible = value;
                OnAutoPropertyChanged();
            }
        }

        public bool IsColumnObjectSizeVisible
        {
            get => isColumnObjectSizeVisible;
            set
            {
                if (isColumnObjectSizeVisible == value) return;

                isColumnObjectSizeVisible = value;
                OnAutoPropertyChanged();
            }
        }

        public bool IsColumnLastModifyVisible
        {
            get => isColumnLastModifyVisible;
            set
            {
                if (isColumnLastModifyVisible == value) return;

                isColumnLastModifyVisible = value;
                OnAutoPropertyChanged();
            }
        }

        public bool IsColumnDateCreatedVisible
        {
            get => isColumnDateCreatedVisible;
            set
            {
                if (isColumnDateCreatedVisible == value) return;

                isColumnDateCreatedVisible = value;
                OnAutoPropertyChanged();
            }
        }

        public bool IsColumnAuthorVisible
        {
            get => isColumnAuthorVisible;
            set
            {
                if (isColumnAuthorVisible == value) return;

                isColumnAuthorVisible = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Returns true when this method ran a command itself. Otherwise, including when a
        /// command's CanExecute is false, the key goes to the base handler. A null active directory
        /// counts as not the recycle bin, so the full key set applies.
        /// </summary>
        public override bool HandleHotKey(KeyEventArgs e)
        {
            var hotkey = HotkeyConfiguration.GetHotKeyAction(this, e);

            if (ProviderViewModel.ActiveDirectory?.UiDirectoryKind != ExplorerDirectoryKind.RecycleBin)
            {
                switch (hotkey)
                {
                    // The sort hotkeys are not handled here and fall through to the base handler.
                    case HotkeyActions.SortIndex:
                    case HotkeyActions.SortByName:
                    case HotkeyActions.SortByLastModify:
                        break;
                    case HotkeyActions.OpenSelectedItem:
                        if (!ProviderViewModel.KnitExplorerCommands.OpenSelectedItemCommand.CanExecute())
                            break;
                        ProviderViewModel.KnitExplorerCommands.OpenSelectedItemCommand.Execute();
                        return true;
                    case HotkeyActions.Copy:
                        if (!ProviderViewModel.KnitExplorerCommands.CopyCommand.CanExecute())
                            break;
                        ProviderViewModel.KnitExplorerCommands.CopyCommand.Execute();
                        return true;
                    case HotkeyActions.Paste:
                        if (!ProviderViewModel.KnitExplorerCommands.PasteCommand.CanExecute())
                            break;
                        ProviderViewModel.KnitExplorerCommands.PasteCommand.Execute();
                        return true;
                    case HotkeyActions.Cut:
                        if (!ProviderViewModel.KnitExplorerCommands.CutCommand.CanExecute())
                            break;
                        ProviderViewModel.KnitExplorerCommands.CutCommand.Execute();
                        return true;
                    case HotkeyActions.SelectAll:
                        if (!ProviderViewModel.KnitExplorerCommands.SelectAllCommand.CanExecute())
                            break;
                        ProviderViewModel.KnitExplorerCommands.SelectAllCommand.Execute();
                        return true;
                    case HotkeyActions.DeselectAll:
                        if (!ProviderViewModel.KnitExplorerCommands.DeselectAllCommand.CanExecute())
                            break;
                        ProviderViewModel.KnitExplorerCommands.DeselectAllCommand.Execute();
                        return true;
                    // Delete and DeleteFinally both run the same delete command.
                    case HotkeyActions.Delete:
                    case HotkeyActions.DeleteFinally:
                        if (!ProviderViewModel.KnitExplorerCommands.DeleteSelectedItemsCommand.CanExecute())
                            break;
                        ProviderViewModel.KnitExplorerCommands.DeleteSelectedItemsCommand.Execute();
                        return true;
                    case HotkeyActions.RenameItem:
                        if (!ProviderViewModel.KnitExplorerCommands.RenameSelectedItemCommand.CanExecute())
                            break;
                        ProviderViewModel.KnitExplorerCommands.RenameSelectedItemCommand.Execute();
                        return true;
                    case HotkeyActions.QuickInfoToggle:
                        if (!ProviderViewModel.KnitExplorerCommands.ToggleQuickInfoStateCommand.CanExecute())
                            break;
                        ProviderViewModel.KnitExplorerCommands.ToggleQuickInfoStateCommand.Execute();
                        return true;
                    default:
                        break;
                }
            }
            else
            {
                // Inside the recycle bin only Cut, SelectAll, DeselectAll and the delete keys are
                // handled here, so open, copy, paste, rename and quick-info keys go to the base
                // handler.
                switch (hotkey)
                {
                    case HotkeyActions.Cut:
                        if (ProviderViewModel.KnitExplorerCommands.CutCommand.CanExecute())
                        {
                            ProviderViewModel.KnitExplorerCommands.CutCommand.Execute();
                            return true;
                        }
                        break;
                    case HotkeyActions.SelectAll:
                        if (ProviderViewModel.KnitExplorerCommands.SelectAllCommand.CanExecute())
                        {
                            ProviderViewModel.KnitExplorerCommands.SelectAllCommand.Execute();
                            return true;
                        }
                        break;
                    case HotkeyActions.DeselectAll:
                        if (ProviderViewModel.KnitExplorerCommands.DeselectAllCommand.CanExecute())
                        {
                            ProviderViewModel.KnitExplorerCommands.DeselectAllCommand.Execute();
                            return true;
                        }
                        break;
                    case HotkeyActions.Delete:
                    case HotkeyActions.DeleteFinally:
                        if (ProviderViewModel.KnitExplorerCommands.DeleteSelectedItemsCommand.CanExecute())
                        {
                            ProviderViewModel.KnitExplorerCommands.DeleteSelectedItemsCommand.Execute();
                            return true;
                        }
                        break;
                    default:
                        break;
                }
            }

            return base.HandleHotKey(e);
        }


        #region Column Header Mouse Down methodes

        /// <summary>
        /// The header handlers react only to the left mouse button. The sort index column always
        /// sorts ascending, while the other columns toggle direction through their SortByX methods.
        /// </summary>
        [UsedImplicitly]
        public void SortBySortIndexOnMouseDown([NotNull]object sender, [NotNull]MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                ActiveSortColumn = SortPropertyType.SortIndex;
                ActiveSortDirection = ListSortDirection.Ascending;
                SetSort();
            }
        }

        [UsedImplicitly]
        public void SortByNameOnMouseDown([NotNull]object sender, [NotNull]MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                SortByName();
            }
        }

        [UsedImplicitly]
        public void SortByRepositoryTypeOnMouseDown([NotNull]object sender, [NotNull]MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                SortByRepositoryType();
            }
        }

        [UsedImplicitly]
        public void SortByContentTypeOnMouseDown([NotNull]object sender, [NotNull]MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                SortByKnittingElementType();
            }
        }

        [UsedImplicitly]
        public void SortByContentSubTypeOnMouseDown([NotNull]object sender, [NotNull]MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                SortByKnittingElementSubType();
            }
        }

        [UsedImplicitly]
        public void SortByObjectSizeOnMouseDown([NotNull]object sender, [NotNull]MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                SortByObjectSize();
            }
        }

        [UsedImplicitly]
        public void SortByLastModifyOnMouseDown([NotNull]object sender, [NotNull]MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                SortByLastModify();
            }
        }

        [UsedImplicitly]
        public void SortByDateCreatedOnMouseDown([NotNull] object sender, [NotNull] MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                SortByDateCreated();
            }
        }
        [UsedImplicitly]
        public void SortByAuthorOnMouseDown([NotNull] object sender, [NotNull] MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                SortByAuthor();
            }
        }

        #endregion

        #region Sorting methodes

        /// <summary>
        /// The direction flips even when the column changes. Example: with Author ascending active,
        /// sorting by Name gives Name descending.
        /// </summary>
        internal void SortByName()
        {
            ActiveSortColumn = SortPropertyType.Name;
            ActiveSortDirection = ActiveSortDirection == ListSortDirection.Ascending
                                  ? ListSortDirection.Descending
                                  : ListSortDirection.Ascending;
            SetSort();
        }

        internal void SortByRepositoryType()
        {
            ActiveSortColumn = SortPropertyType.RepositoryType;
            ActiveSortDirection = ActiveSortDirection == ListSortDirection.Ascending
                                  ? ListSortDirection.Descending
                                  : ListSortDirection.Ascending;
            SetSort();
        }

        internal void SortByKnittingElementType()
        {
            ActiveSortColumn = SortPropertyType.ModuleType;
            ActiveSortDirection = ActiveSortDirection == ListSortDirection.Ascending
                                  ? ListSortDirection.Descending
                                  : ListSortDirection.Ascending;
            SetSort();
        }

        internal void SortByKnittingElementSubType()
        {
            ActiveSortColumn = SortPropertyType.ModuleSubType;
            ActiveSortDirection = ActiveSortDirection == ListSortDirection.Ascending
                                  ? ListSortDirection.Descending
                                  : ListSortDirection.Ascending;
            SetSort();
        }

        internal void SortByObjectSize()
        {
            ActiveSortColumn = SortPropertyType.ObjectSize;
            ActiveSortDirection = ActiveSortDirection == ListSortDirection.Ascending
                                  ? ListSortDirection.Descending
                                  : ListSortDirection.Ascending;
            SetSort();
        }

        internal void SortByLastModify()
        {
            ActiveSortColumn = SortPropertyType.LastModify;
            ActiveSortDirection = ActiveSortDirection == ListSortDirection.Ascending
                                  ? ListSortDirection.Descending
                                  : ListSortDirection.Ascending;
            SetSort();
        }

        internal void SortByDateCreated()
        {
            ActiveSortColumn = SortPropertyType.DateCreated;
            ActiveSortDirection = ActiveSortDirection == ListSortDirection.Ascending
                                  ? ListSortDirection.Descending
                                  : ListSortDirection.Ascending;
            SetSort();
        }

        internal void SortByAuthor()
        {
            ActiveSortColumn = SortPropertyType.Author;
            ActiveSortDirection = ActiveSortDirection == ListSortDirection.Ascending
                                  ? ListSortDirection.Descending
                                  : ListSortDirection.Ascending;
            SetSort();
        }

        /// <summary>
        /// Sort index ordering has no toggle; it always resets to ascending.
        /// </summary>
        internal void SortBySortIndex()
        {
            ActiveSortColumn = SortPropertyType.SortIndex;
            ActiveSortDirection = ListSortDirection.Ascending;
            SetSort();
        }

        #endregion

        #region Command - Some basic ribon stuff, i hadnt the space there left.  (sorty by...)

        /// <summary>
        /// The ribbon column commands change only the column and keep the current direction, unlike
        /// the header clicks, which toggle it.
        /// </summary>
        public ActionRibbonCommand SetSortColumnSortIndexCommand
        {
            get
            {
                if (setSortColumnSortIndexCommand == null)
                {
                    setSortColumnSortIndexCommand = new ActionRibbonCommand(
                                                       () =>
                                                       {
                                                           ActiveSortColumn = SortPropertyType.SortIndex;
                                                           SetSort();
                                                       });
                    RibbonCommandHelper.InitAsSortBySortIndexCommand(setSortColumnSortIndexCommand);
                }
                return setSortColumnSortIndexCommand;
            }
        }
        public ActionRibbonCommand SetSortColumnNameCommand
        {
            get
            {
                if (setSortColumnNameCommand == null)
                {
                    setSortColumnNameCommand = new ActionRibbonCommand(
                                                       () =>
                                                       {
                                                           ActiveSortColumn = SortPropertyType.Name;                                                           
                                                           SetSort();
                                                       });
                    RibbonCommandHelper.InitAsSortByNameCommand(setSortColumnNameCommand);
                }
                return setSortColumnNameCommand;
            }
        }

        public ActionRibbonCommand SetSortColumnRepositoryTypeCommand
        {
            get
            {
                if (setSortColumnRepositoryTypeCommand == null)
                {
                    setSortColumnRepositoryTypeCommand = new ActionRibbonCommand(
                                                       () =>
                                                       {
                                                           ActiveSortColumn = SortPropertyType.RepositoryType;                                                           
                                                           SetSort();
                                                       });
                    RibbonCommandHelper.InitAsSortByRepositoryTypeCommand(setSortColumnRepositoryTypeCommand);
                }
                return setSortColumnRepositoryTypeCommand;
            }
        }

        public ActionRibbonCommand SetSortColumnKnittingElementTypeCommand
        {
            get
            {
                if (setSortColumnKnittingElementTypeCommand == null)
                {
                    setSortColumnKnittingElementTypeCommand = new ActionRibbonCommand(
                                                       () =>
                                                       {
                                                           ActiveSortColumn = SortPropertyType.ModuleType;                                                           
                                                           SetSort();
                                                       });
                    RibbonCommandHelper.InitAsSortByKnittingElementTypeCommand(setSortColumnKnittingElementTypeCommand);
                }
                return setSortColumnKnittingElementTypeCommand;
            }
        }

        public ActionRibbonCommand SetSortColumnKnittingElementSubTypeCommand
        {
            get
            {
                if (setSortColumnKnittingElementSubTypeCommand == null)
                {
                    setSortColumnKnittingElementSubTypeCommand = new ActionRibbonCommand(
                                                       () =>
                                                       {
                                                           ActiveSortColumn = SortPropertyType.ModuleSubType;                                                           
                                                           SetSort();
                                                       });
                    RibbonCommandHelper.InitAsSortByKnittingElementSubTypeCommand(setSortColumnKnittingElementSubTypeCommand);
                }
                return setSortColumnKnittingElementSubTypeCommand;
            }
        }

        public ActionRibbonCommand SetSortColumnObjectSizeCommand
        {
            get
            {
                if (setSortColumnObjectSizeCommand == null)
                {
                    setSortColumnObjectSizeCommand = new ActionRibbonCommand(
                                                       () =>
                                                       {
                                                           ActiveSortColumn = SortPropertyType.ObjectSize;                                                           
                                                           SetSort();
                                                       });
                    RibbonCommandHelper.InitAsSortByObjectSizeCommand(setSortColumnObjectSizeCommand);
                }
                return setSortColumnObjectSizeCommand;
            }
        }

        public ActionRibbonCommand SetSortColumnLastModifyCommand
        {
            get
            {
                if (setSortColumnLastModifyCommand == null)
                {
                    setSortColumnLastModifyCommand = new ActionRibbonCommand(
                                                       () =>
                                                       {
                                                           ActiveSortColumn = SortPropertyType.LastModify;                                                           
                                                           SetSort();
                                                       });
                    RibbonCommandHelper.InitAsSortByLastModifyCommand(setSortColumnLastModifyCommand);
                }
                return setSortColumnLastModifyCommand;
            }
        }

        public ActionRibbonCommand SetSortColumnDateCreatedCommand
        {
            get
            {
                if (setSortColumnDateCreatedCommand == null)
                {
                    setSortColumnDateCreatedCommand = new ActionRibbonCommand(
                                                        () =>
                                                        {
                                                            ActiveSortColumn = SortPropertyType.DateCreated;
                                                            SetSort();
                                                        });
                    RibbonCommandHelper.InitAsSortByDateCreatedCommand(setSortColumnDateCreatedCommand);
                }
                return setSortColumnDateCreatedCommand;
            }
        }
        public ActionRibbonCommand SetSortColumnAuthorCommand
        {
            get
            {
                if (setSortColumnAuthorCommand == null)
                {
                    setSortColumnAuthorCommand = new ActionRibbonCommand(
                                                        () =>
                                                        {
                                                            ActiveSortColumn = SortPropertyType.Author;
                                                            SetSort();
                                                        });
                    RibbonCommandHelper.InitAsSortByAuthorCommand(setSortColumnAuthorCommand);
                }
                return setSortColumnAuthorCommand;
            }
        }
        
        /// <summary>
        /// The direction commands keep the current column and set a fixed direction.
        /// </summary>
        public ActionRibbonCommand SetSortDirectionAscendingCommand
        {
            get
            {
                if (setSortDirectionAscendingCommand == null)
                {
                    setSortDirectionAscendingCommand = new ActionRibbonCommand(
                                                        () =>
                                                        {									
                                                            ActiveSortDirection = ListSortDirection.Ascending;
                                                            SetSort();
                                                        });
                    RibbonCommandHelper.InitAsSortDirectionAscendingCommand(setSortDirectionAscendingCommand);
                }
                return setSortDirectionAscendingCommand;
            }
        }

        public ActionRibbonCommand SetSortDirectionDescendingCommand
        {
            get
            {
                if (setSortDirectionDescendingCommand == null)
                {
                    setSortDirectionDescendingCommand = new ActionRibbonCommand(
                                                        () =>
                                                        {
                                                            ActiveSortDirection = ListSortDirection.Descending;
                                                            SetSort();
                                                        });
                    RibbonCommandHelper.InitAsSortDirectionDescendingCommand(setSortDirectionDescendingCommand);
                }
                return setSortDirectionDescendingCommand;
            }
        }

        #endregion

		/// <summary>
		/// Clears the view's sort and rebuilds it from the template list for ActiveSortColumn.
		/// IsDirectory is always forced to Descending so folders stay on top in either direction,
		/// and every other key takes ActiveSortDirection. Example: Size with Ascending gives
		/// IsDirectory descending, then ObjectSize ascending; with Descending, only ObjectSize
		/// flips. The property names used go to live sorting. When writeToRepository is true and a
		/// directory is active, the column and direction are stored on it, mapped to
		/// SortDirectionType.
		/// </summary>
		internal void SetSort(bool writeToRepository = true)
		{
			itemsView.SortDescriptions.Clear();

			var involvedProperties = new List<string>();

			// Each SortDescription is a struct, so the assignment below changes the lambda's copy,
			// which is the one added to the view; the template in sortDescriptions keeps its own
			// direction.
			sortDescriptions[ActiveSortColumn].ForEach(d =>
			                                           {
				                                           d.Direction =
					                                           d.PropertyName ==
					                                           "IsDirectory"
						                                           ? ListSortDirection
							                                           .Descending
						                                           : ActiveSortDirection;
				                                           itemsView.SortDescriptions
				                                                    .Add(d);
				                                           involvedProperties
					                                           .Add(d.PropertyName);
			                                           });

			SetActiveLiveSorting(itemsView.View, involvedProperties);

			// keep this as the last statement
			if (writeToRepository && ProviderViewModel.ActiveDirectory != null)
			{
				ProviderViewModel.ActiveDirectory.SortProperty = ActiveSortColumn;
				ProviderViewModel.ActiveDirectory.SortDirection =
					ActiveSortDirection == ListSortDirection.Ascending
						? SortDirectionType.Ascending
						: SortDirectionType.Descending;
			}
        }

        /// <summary>
        /// Hides and then re-shows every visible detail column, raising two change notifications
        /// for each, so bound columns are laid out again. Hidden columns are left untouched.
        /// Default is skipped because it has no entry in the visibility tables.
        /// </summary>
        internal void ResizeVisibleColumns()
        {
            foreach (SortPropertyType sortPropertyType in Enum.GetValues(typeof (SortPropertyType)))
            {
                switch (sortPropertyType)
                {
                    case SortPropertyType.Default:
                    case SortPropertyType.SortIndex: // once per session is enaugh, as long this column is user moveable.
                        continue;
                    default:
                        break;
                }

                if (ColumnGetVisibilityManagement[sortPropertyType](this))
                {
                    ColumnSetVisibilityManagement[sortPropertyType](this, false);
                    ColumnSetVisibilityManagement[sortPropertyType](this, true);
                }
            }
        }
     
        /// <summary>
        /// Lists the visible detail columns in enum order, excluding Default and SortIndex. The
        /// setter shows each column found in the given list and hides every other one, so a list
        /// that omits a column hides it. SortIndex is outside both, and its visibility is set only
        /// in the constructor or through its own property.
        /// </summary>
        internal List<SortPropertyType> VisibleDetailColumns
        {
            get
            {
                List<SortPropertyType> visibleColumns = new List<SortPropertyType>();

                foreach (SortPropertyType sortPropertyType in Enum.GetValues(typeof(SortPropertyType)))
                {
                    switch (sortPropertyType)
                    {
                        case SortPropertyType.Default:
                        case SortPropertyType.SortIndex:
                            continue;
                        default:
                            break;
                    }

                    if (ColumnGetVisibilityManagement[sortPropertyType](this))
                    {
                        visibleColumns.Add(sortPropertyType);
                    }
                }
                return visibleColumns;
            }
            set
            {
                foreach (SortPropertyType sortPropertyType in Enum.GetValues(typeof(SortPropertyType)))
                {
                    switch (sortPropertyType)
                    {
                        case SortPropertyType.Default:
                        case SortPropertyType.SortIndex:
                            continue;
                        default:
                            break;
                    }

                    if (value.Contains(sortPropertyType))
                    {
                        ColumnSetVisibilityManagement[sortPropertyType](this, true);
                    }
                    else
                    {
                        ColumnSetVisibilityManagement[sortPropertyType](this, false);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when the new directory is null. Otherwise it swaps the source and decides
        /// whether the directory's stored sort differs from the active one. The direction test
        /// counts a stored Default as different. Example: the window sorts by Name ascending and
        /// the directory holds Name with Default direction, so the first branch reloads. A
        /// directory holding Name ascending matches and takes the else branch.
        /// </summary>
        private void OnActiveDirectoryChanged([NotNull]object sender, [NotNull]EventArgs<RepositoryDirectoryViewModel> args)
        {
            RepositoryDirectoryViewModel directory = args.Argument;
			if (directory != null)
			{
				itemsView.Source = directory.RepositoryItems;

				if (directory.SortProperty != ActiveSortColumn ||
				    (directory.SortDirection != SortDirectionType.Ascending &&
				     ActiveSortDirection == ListSortDirection.Ascending) ||
				    (directory.SortDirection != SortDirectionType.Descending &&
				     ActiveSortDirection == ListSortDirection.Descending))
				{
                    // Reloads column, direction, view type and thumbnail state with the same
                    // Default fallbacks as the constructor, and re-sorts without writing back, so
                    // browsing a folder does not store defaults on it. View type and thumbnail
                    // state are refreshed only in this branch.
                    ActiveSortColumn = directory.SortProperty == SortPropertyType.Default ? ProviderViewModel.DefaultSortProperty : directory.SortProperty;
					ActiveSortDirection = ProviderViewModel.ActiveDirectory.SortDirection == SortDirectionType.Default
											? ProviderViewModel.DefaultSortDirection
											: (ProviderViewModel.ActiveDirectory.SortDirection ==
																SortDirectionType.Descending
																? ListSortDirection.Descending
																: ListSortDirection.Ascending);

					SetSort(false);

					ItemsViewType = ProviderViewModel.ActiveDirectory.MetaDataViewType != ActiveViewType.Default
									 ? ProviderViewModel.ActiveDirectory.MetaDataViewType
									 : ProviderViewModel.DefaultView;

					FabricThumbnailState = ProviderViewModel.DefaultFabricThumbnailState;
				}
				else
				{
					// The sort already matches, and the SortDescriptions on itemsView are left as
					// they are. Only live sorting is set up for the new view, using the current
					// column's property names.
					List<string> involvedProperties = new List<string>();
					sortDescriptions[ActiveSortColumn]
						.ForEach(d => involvedProperties.Add(d.PropertyName));

					SetActiveLiveSorting(itemsView.View, involvedProperties);
				}

				// Column widths are refreshed only in the details view.
				if (itemsViewType == ActiveViewType.Details)
				{
					ResizeVisibleColumns();
				}

				OnPropertyChanged(() => ItemsView);
				OnPropertyChanged(() => CustomizeFolderEnabled);
			}
		}

		/// <summary>
		/// Views that do not implement ICollectionViewLiveShaping, or that refuse live-sorting
		/// changes, are left as they are. Otherwise each name is added to LiveSortingProperties and
		/// live sorting is switched on, so edits to those properties move items without a manual
		/// refresh.
		/// </summary>
		private void SetActiveLiveSorting([NotNull]ICollectionView collectionView, [NotNull][ItemNotNull]IList<string> propertiesToObserve)
		{
			if(!(collectionView is ICollectionViewLiveShaping liveShapingView)) return;
			
			if (liveShapingView.CanChangeLiveSorting)
			{
				propertiesToObserve.ForEach(d => liveShapingView.LiveSortingProperties.Add(d));
				liveShapingView.IsLiveSorting = true;
			}
		}
    }
}
