/*
 * Wraps one table color view model as a bindable color element and tracks which item is active:
 * the main item or one of its sub-color items. The public constructor builds a top-level element.
 * UpdateSubItems mirrors that element's sub items into child ColorElementItem instances, which the
 * private constructor creates and which share the parent's ColorBaseViewModel. Brushes for the
 * active item are built lazily and cached until the active item is switched or raises ItemChanged.
 * Handlers attached to ItemChanged are detached through Cleanup, which also cleans up each child
 * element.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using BindingBase = Phx.Components.UI.BasicControls.BaseClasses.BindingBase;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.VmControls.Common.ColorSelection.Common;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;
using JetBrains.Annotations;
using System.Collections.ObjectModel;
using Phx.Components.UI.BasicControls.Helpers;


namespace Phx.Components.UI.VmControls.Common.ColorSelection
{
    public class ColorElementItem : BindingBase, ICleanup
    {
        #region Fields

        /// <summary>
        /// Holds at most two entries, keyed 0 and 1 as described in Brush. Each is built on its
        /// first read after the cache was cleared.
        /// </summary>
        private readonly Dictionary<int, Brush> brushCache = new Dictionary<int, Brush>();

        /// <summary>
        /// Holds the sub-color items kept sorted by AddSubItem. SubColorElementItems is kept in
        /// step with this list by key in UpdateSubItems.
        /// </summary>
        private readonly List<ITableItemColorViewModel> subItems = new List<ITableItemColorViewModel>();

        /// <summary> Für Selection in SubColorUserControl </summary>
        private bool isSelected;

        /// <summary> DataVersion für Pattern Preview </summary>
        private bool isUsedInWholePattern;

        private bool isGhostMode;

        /// <summary> Hide/Unhide to avoid reactivation of bindings (Scaling)</summary>
        private bool isVisible = true;

        /// <summary> Show/Hide SubColor UserControl </summary>
        private bool showDetails;

        /// <summary> Für Sortierung der SubColorViewModels (<see cref="SubColorElementsView"/>) </summary>
        private ListCollectionView subColorElementsView;

        #endregion Fields


        /// <summary>
        /// The main item starts as the active item. The sub item list is still empty here, so
        /// UpdateSubItems leaves SubColorElementItems null until the first AddSubItem.
        /// </summary>
        public ColorElementItem(ColorBaseViewModel colorBaseViewModel, ITableItemColorViewModel item)
        {
            ColorBaseViewModel = colorBaseViewModel;
            MainItem = item;
            ActiveItem = item;

            UpdateSubItems();

            // This subscription lasts until Cleanup, or until UpdateActiveItem detaches it when
            // the main item stops being the active item.
            MainItem.ItemChanged += OnColorItemViewModelPropertyChanged;
        }

        /// <summary>
        /// Creates a child element for one sub item with a back-reference to its parent. It does
        /// not call UpdateSubItems, so its own SubColorElementItems starts as null.
        /// </summary>
        private ColorElementItem(ColorElementItem parentViewModel, ITableItemColorViewModel item)
        {
            ColorBaseViewModel = parentViewModel.ColorBaseViewModel;
            ParentViewModel = parentViewModel;
            MainItem = item;
            ActiveItem = item;

            MainItem.ItemChanged += OnColorItemViewModelPropertyChanged;
        }


        public ColorBaseViewModel ColorBaseViewModel { get; }

        /// <summary>
        /// Makes bindings re-read Translation and ToolTip after the language changes.
        /// </summary>
        public void ChangeLanguage()
        {
            OnPropertyChanged(() => Translation);
            OnPropertyChanged(() => ToolTip);
        }

        [NotNull]
        public ITableItemColorViewModel ActiveItem { get; private set; }

        public bool HasSubColors => SubItems.Count > 0;

        /// <summary>
        /// True only while this element is selected and the active item is not a sub item.
        /// </summary>
        public bool IsActiveItemMainColor => !IsActiveItemSubColor && IsSelected;

        public Brush Brush
        {
            get
            {
                // Index 0 holds the normal brush and index 1 the ghost-mode brush. The cache is
                // cleared when the active item is switched or reports a change.
                if (!brushCache.ContainsKey(0))
                {
                    brushCache[0] = TableColorBrushCreator.CreateBrush(ActiveItem, false, false, false, false);
                }

                return brushCache[0];
            }
        }

        /// <summary>
        /// Uses the same lazy caching as Brush, but passes true as the last CreateBrush argument
        /// and stores the result under key 1.
        /// </summary>
        public Brush BrushGhostMode
        {
            get
            {
                if (!brushCache.ContainsKey(1))
                {
                    brushCache[1] = TableColorBrushCreator.CreateBrush(
                        ActiveItem, false, false, false, true);
                }

                return brushCache[1];
            }
        }

        /// <summary>
        /// Also notifies IsActiveItemMainColor, because that property is derived from this flag.
        /// </summary>
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (IsSelected != value)
                {
                    isSelected = value;
                    OnPropertyChanged(() => IsActiveItemMainColor);
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool IsUsed => ActiveItem.IsUsed;

        public bool IsVisible
        {
            get => isVisible;
            set
            {
                if (IsVisible != value)
                {
                    isVisible = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool IsUsedInWholePattern
        {
            get => isUsedInWholePattern;
            set
            {
                if (IsUsedInWholePattern != value)
                {
                    isUsedInWholePattern = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool IsGhostMode
        {
            get => isGhostMode;
            set
            {
                if (IsGhostMode != value)
                {
                    isGhostMode = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Key, IsUsed and ToolTip follow ActiveItem, so their values change when a sub item
        /// becomes active.
        /// </summary>
        public Key16 Key => ActiveItem.Key;

        [NotNull]
        public ITableItemColorViewModel MainItem { get; }

        public ColorElementItem ParentViewModel { get; }

        public bool ShowDetails
        {
            get => showDetails;
            set
            {
                if (ShowDetails != value)
                {
                    showDetails = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// SubColors
        /// </summary>
        [CanBeNull]
        public ObservableCollection<ColorElementItem> SubColorElementItems { get; private set; }

        public ListCollectionView SubColorElementsView
        {
            get => subColorElementsView;
            private set
            {
                subColorElementsView = value;
                OnAutoPropertyChanged();
            }
        }

        public IList<ITableItemColorViewModel> SubItems => subItems;

        /// <summary>
        /// Current ToolTipText from Active Item / either Main or one of SubColors
        /// </summary>
        public string ToolTip => ActiveItem.IndicatorText;

        /// <summary>
        /// ToolTipText from Main Item
        /// </summary>
        public string MainItemToolTip => MainItem.IndicatorText;

        private bool IsActiveItemSubColor => ActiveItem.IsSubItem;

        /// <summary>
        /// Detaches the main item handler, then cleans up every child element, and through them
        /// their own children.
        /// </summary>
        public void Cleanup()
        {
            MainItem.ItemChanged -= OnColorItemViewModelPropertyChanged;

            SubColorElementItems?.ForEach(itm => itm.Cleanup());
        }

        /// <summary>
        /// Fügt SubColor-Element hinzu
        /// </summary>
        /// <param name="subItem"></param>
        internal void AddSubItem(ITableItemColorViewModel subItem)
        {
            // Sub items are unique by SubIndex. Adding an item whose SubIndex is already present
            // does nothing and raises no notifications.
            if (SubItems.All(itm => itm.SubIndex != subItem.SubIndex))
            {
                SubItems.Add(subItem);
                // If the new sub item has the same key as the current active item, the new item
                // becomes the active one, which clears the brush cache.
                if (ActiveItem.Key.Equals(subItem.Key))
                {
                    UpdateActiveItem(subItem);
                }

                // Sorts with the default comparer of the item type, so the items must be
                // comparable.
                subItems.Sort();

                // Creates the child element for the new item and, on the first add, may create the
                // sorted view.
                UpdateSubItems();

                OnAllPropertiesChanged();
            }
        }

        /// <summary>
        /// prüft, ob item <paramref name="testItem"/> vorhanden ist
        /// </summary>
        internal static bool CheckIfItemExisting(ITableItemColorViewModel testItem, Key16 key)
        {
            // For a null item, shows the message box only to users who have the CreatePattern
            // right. It returns false in both cases.
            if (testItem == null)
            {
                if (AccessSecurity.IsRightGranted(SecurityRights.CreatePattern))
                {
                    PhxMessageBox.Show(
                                       "Referenzierte Farbe nicht vorhanden!" +
                                       Environment.NewLine +
                                       "Key: " + key.Key);
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Entfernt SubColor-Element aus SubColors
        /// </summary>
        internal void RemoveSubItem(ITableItemColorViewModel colorItem)
        {
            // If the removed item had the active key, the active item falls back to the main item.
            SubItems.Remove(colorItem);

            if (ActiveItem.Key.Equals(colorItem.Key))
            {
                UpdateActiveItem(MainItem);
            }

            // Cleans up and drops the child element whose key is no longer among the sub items.
            UpdateSubItems();

            OnAllPropertiesChanged();
        }

        /// <summary>
        /// Zurücksetzen der Sub-/MainColor auf MainItem
        /// </summary>
        internal void SetMainItemToActiveItem()
        {
            UpdateActiveItem(MainItem);
        }

        internal void UnSelectSubItems()
        {
            SubColorElementItems?.ForEach(itm => itm.IsSelected = false);
        }

        /// <summary>
        /// Moves the ItemChanged handler from the old active item to the new one, then clears the
        /// cached brushes so both are rebuilt for the new item.
        /// </summary>
        internal void UpdateActiveItem(ITableItemColorViewModel newItem)
        {
            ActiveItem.ItemChanged -= OnColorItemViewModelPropertyChanged;

            ActiveItem = newItem;
            brushCache.Clear();
            if (ActiveItem != null)
            {
                // Removing before adding leaves exactly one subscription when the new item already
                // has the handler. For example, when the main item becomes active again, it still
                // holds its constructor subscription.
                ActiveItem.ItemChanged -= OnColorItemViewModelPropertyChanged;
                ActiveItem.ItemChanged += OnColorItemViewModelPropertyChanged;

                if (ActiveItem.IsSubItem)
                {
                    // Deselects every child whose key differs from the new active sub item. The
                    // matching child keeps its current selection state.
                    SubColorElementItems?.Where(itm => itm.Key.Key != newItem.Key.Key).ForEach(
                                                                                               itm => itm.IsSelected =
                                                                                                   false);
                }
            }

            OnAllPropertiesChanged();
        }

        /// <summary>
        /// Any change reported by a watched item invalidates both cached brushes and refreshes all
        /// bindings.
        /// </summary>
        private void OnColorItemViewModelPropertyChanged(object sender, EventArgs<TableItemRefColorProperties> e)
        {
            brushCache.Clear();
            OnAllPropertiesChanged();
        }

        /// <summary>
        /// Aktualisiert die SubViewModels entsprechend den SubItems
        /// </summary>
        private void UpdateSubItems()
        {
            //SubElements add
            foreach (var colorItemViewModel in subItems)
            {
                // The collection is created only when there is at least one sub item to mirror.
                if (SubColorElementItems == null)
                {
                    SubColorElementItems = new ObservableCollection<ColorElementItem>();
                }

                // Children are matched to items by Key.Key. An item that already has a child
                // element gets no second one.
                if (SubColorElementItems.All(itm => itm.Key.Key != colorItemViewModel.Key.Key))
                {
                    SubColorElementItems.Add(new ColorElementItem(this, colorItemViewModel));
                }
            }

            //SubElements remove
            if (SubColorElementItems != null)
            {
                // Iterates over a copy so that children can be removed from the collection inside
                // the loop.
                foreach (var subColor in SubColorElementItems.ToList())
                {
                    if (subItems.All(itm => itm.Key.Key != subColor.Key.Key))
                    {
                        subColor.Cleanup();
                        SubColorElementItems.Remove(subColor);
                    }
                }
            }

            // The view is created only once. Later additions and removals reach it through the
            // ObservableCollection it wraps.
            if (SubColorElementsView == null && SubColorElementItems != null)
            {
                // Only these color types get a sorted sub-color view; for any other type
                // SubColorElementsView stays null.
                switch (MainItem.ColorType)
                {
                    case TableColorTypes.YarnColor: // other version: ThreadColor
                    // other version: TableColorTypes.StitchColor, NoStitch, Additional (no such types here)
                    // case TableColorTypes.StitchColor:
                    // case TableColorTypes.NoStitch:
                    // case TableColorTypes.Additional:
                        if (SubColorElementItems.Any())
                        {
                            // Runs only when there is at least one child. With no children the
                            // view stays null, and creation is tried again on the next update.
                            SubColorElementsView = new ListCollectionView(SubColorElementItems);

                            #region ViewSorting

                            // Sorts ascending by the property name that Property.NameOf takes from
                            // the SubIndex expression.
                            SubColorElementsView.SortDescriptions.Add(
                                                                      new SortDescription(
                                                                          Property.NameOf(() => ActiveItem.SubIndex),
                                                                          ListSortDirection.Ascending));

                            // Where live sorting is supported, the view re-sorts when a child's
                            // SubIndex changes after it was inserted.
                            if (SubColorElementsView.CanChangeLiveSorting)
                            {
                                SubColorElementsView.LiveSortingProperties.Add(
                                                                               Property.NameOf(() => ActiveItem.SubIndex));
                                SubColorElementsView.IsLiveSorting = true;
                            }

                            #endregion ViewSorting
                        }

                        break;
                }
            }
        }
    }
}
