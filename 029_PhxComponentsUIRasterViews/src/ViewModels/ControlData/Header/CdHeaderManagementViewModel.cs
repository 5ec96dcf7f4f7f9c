/*
 * Keeps the control-data column header of a raster view in step with the columns the raster image
 * actually shows. Header items are built once per supported control-data kind and grouped by group
 * kind. Changes a group reports are pushed into the raster image through UpdateRasterImage. Raster
 * image changes are pulled back into item visibility, widths and start positions through
 * RasterImage_HasChanged. The nested UpdateManager sets a shared flag that holds off those pushes
 * during batch edits, and can run one push when it is disposed. Collapsing remembers the visible
 * kinds in temporaryCollapsedCdHeaderItems, and expanding restores them or falls back to the kinds
 * the state really uses.
 */
using IDrawingAttribute = Phx.Components.Business.IDrawingAttribute;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using Phx.Components.Business;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.Native.EventArguments;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.State;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.StaticRepositories.ControlDataGroup;
using Phx.Components.ViewModelFactory.StaticRepositories.RasterImageControlDataKind;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Extensions;

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.Header
{
    public class CdHeaderManagementViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// One group view model per group kind, created lazily in InitControlDataHeaderViewModels
        /// when the first item of that kind is met. HideHeaderItem, ShowHeaderItem,
        /// IsHeaderItemLocked and ToggleHeaderItemLock route a kind to its group through this map.
        /// </summary>
        private readonly Dictionary<ControlDataGroupKind, CdHeaderGroupItemViewModel> cdHeaderGroupItemViewModelsDictionary = new Dictionary<ControlDataGroupKind, CdHeaderGroupItemViewModel>();
        /// <summary>
        /// Flat list of every header item, in the order
        /// RasterImageControlDataKindHelper.GetSupportedAndOrdered returns. It is appended to on
        /// initialisation and emptied only by Cleanup.
        /// </summary>
        private readonly List<CdHeaderItemViewModel>                                  cdHeaderItemViewModels             = new List<CdHeaderItemViewModel>();

        private bool areControlColumnsCollapsed = true;

        /// <summary>
        /// True while an UpdateManager is alive. UpdateRasterImage returns at once while it is set,
        /// so a batch of visibility changes does not call SetVisibleControlData once per item.
        /// </summary>
        private bool cumulativeUpdateOrRasterImageUpdate;

        /// <summary>
        /// Kinds that were visible when the header was collapsed, or the kinds read from a stored
        /// layout. An expand restores exactly these and then sets the field back to null. Null
        /// means there is nothing to restore, and ShowUsedOnlyControlData is used instead.
        /// </summary>
        private HashSet<RasterImageControlDataKind> temporaryCollapsedCdHeaderItems;

        private double toggleButtonIconWidth;

        private string toggleButtonTooltipResourceKey;

        private double toggleButtonWidth;

        #endregion

        #region Properties

        /// <summary>
        /// Gets a value indicating whether the header item icons are collapsed or not.
        /// </summary>
        public bool AreControlColumnsCollapsed
        {
            // Recomputed in OnHeaderItemGroupPropertyChanged after every group visibility or
            // visible-items change.
            get => areControlColumnsCollapsed;

            set
            {
                if (areControlColumnsCollapsed != value)
                {
                    areControlColumnsCollapsed = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets the cd header item view models.
        /// </summary>
        public IEnumerable<CdHeaderGroupItemViewModel> CdHeaderGroupItemViewModels => cdHeaderGroupItemViewModelsDictionary.Values;

        /// <summary>
        /// Every header item, visible or not, in supported order, unlike the group-based views
        /// below.
        /// </summary>
        public IEnumerable<CdHeaderItemViewModel> CdHeaderItemViewModels => cdHeaderItemViewModels;
        public IPatternProjectDataViewModel       PatternProjectDataViewModel { get; }

        /// <summary>
        /// Gets the raster view view model.
        /// </summary>
        public RasterViewViewModel RasterViewViewModel { get; }

        /// <summary>
        /// Gets the visible cd header group item view models.
        /// </summary>
        public ObservableCollection<CdHeaderGroupItemViewModel> VisibleCdHeaderGroupItemViewModels { get; } = new ObservableCollection<CdHeaderGroupItemViewModel>();

        public double ToggleButtonIconWidth
        {
            get => toggleButtonIconWidth;

            set
            {
                // Differences under 0.01 are treated as no change, so width recalculations that
                // give e.g. 16.004 instead of 16 raise no notification.
                if (Math.Abs(toggleButtonIconWidth - value) < 0.01)
                {
                    return;
                }

                toggleButtonIconWidth = value;
                OnAutoPropertyChanged();
            }
        }

        public string ToggleButtonTooltipResourceKey
        {
            get => toggleButtonTooltipResourceKey;

            set
            {
                if (toggleButtonTooltipResourceKey != value)
                {
                    toggleButtonTooltipResourceKey = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public double ToggleButtonWidth
        {
            get => toggleButtonWidth;

            set
            {
                // Same 0.01 tolerance as ToggleButtonIconWidth.
                if (Math.Abs(toggleButtonWidth - value) < 0.01)
                {
                    return;
                }

                toggleButtonWidth = value;
                OnAutoPropertyChanged();
            }
        }

        #endregion

        #region Constructors and Destructors

        public CdHeaderManagementViewModel(RasterViewViewModel rasterViewViewModel)
        {
            RasterViewViewModel = rasterViewViewModel;
            // Builds the items and groups before the event subscription below. This means the
            // initial sync inside InitControlDataHeaderViewModels runs once, directly. A null
            // StateData leaves the header empty, and InitLayout builds it later.
            InitControlDataHeaderViewModels(rasterViewViewModel.StateData);

            // The subscription is made only if a raster image exists at construction time. A
            // raster image set afterwards is not listened to by this instance.
            if (RasterViewViewModel.RasterImage != null)
            {
                RasterViewViewModel.RasterImage.CdDefaultAreaBitmapInstancesChanged += RasterImageOnCdDefaultAreaBitmapInstancesChanged;
            }
        }

        #endregion

        #region Methods

        public override void Cleanup()
        {
            if (RasterViewViewModel?.RasterImage != null)
            {
                RasterViewViewModel.RasterImage.CdDefaultAreaBitmapInstancesChanged -= RasterImageOnCdDefaultAreaBitmapInstancesChanged;
            }

            // Looks up the single-pattern view model the same way InitControlDataHeaderViewModels
            // does, in order to remove the ConfigurationChanged handler added there.
            if (RasterViewViewModel?.StateData is ISinglePatternStateDataBase singlePatternStateData)
            {
                var singlePatternViewModel = Factory.GetPatternProjectDataViewModel(RasterViewViewModel.StateData.PatternProject).PatternCollectionViewModel?.GetSinglePatternViewModel(singlePatternStateData.SinglePattern);

                if (singlePatternViewModel != null)
                {
                    singlePatternViewModel.ConfigurationDataViewModel.ConfigurationChanged -= SinglePatternConfigurationDataViewModel_ConfigurationChanged;
                }
            }

            // Handlers are detached before each group's Cleanup, so anything a group raises while
            // cleaning up does not reach OnHeaderItemGroupPropertyChanged.
            cdHeaderGroupItemViewModelsDictionary.Values.ForEach(itm => itm.PropertyChanged -= OnHeaderItemGroupPropertyChanged);
            cdHeaderGroupItemViewModelsDictionary.Values.ForEach(itm => itm.Cleanup());
            cdHeaderGroupItemViewModelsDictionary.Clear();
            cdHeaderItemViewModels.Clear();

            VisibleCdHeaderGroupItemViewModels.Clear();

            base.Cleanup();
        }

        public string GetCurrentLayoutString()
        {
            // Captures the visible kinds of visible groups, in group then item order, under the
            // layout kind of the current state. It is serialised through CdHeaderItemsLayout, the
            // same type InitLayout parses stored strings with.
            var layout = new CdHeaderItemsLayout();
            layout.SetLayout(CdHeaderItemsLayout.GetHeaderItemsLayoutKind(RasterViewViewModel.StateData), VisibleCdHeaderGroupItemViewModels.SelectMany(itm => itm.VisibleItems).Select(itm2 => itm2.RasterImageControlDataKind));

            return layout.ToString();
        }

        public void HideAll()
        {
            // A single UpdateManager covers all groups, so the raster image receives one combined
            // SetVisibleControlData call when it is disposed.
            using (new UpdateManager(this))
            {
                cdHeaderGroupItemViewModelsDictionary.Values.ForEach(itm => itm.HideAllHeaderItemsInGroup());
            }
        }

        /// <summary>
        /// Hides the group.
        /// </summary>
        /// <param name="groupKindType">Type of the group kind.</param>
        public void HideGroup(ControlDataGroupKind groupKindType)
        {
            using (new UpdateManager(this))
            {
                // Searches only the visible groups, so a kind whose group is already hidden is
                // ignored. The early return still disposes the UpdateManager, which runs
                // UpdateRasterImage once.
                var itemViewModel = VisibleCdHeaderGroupItemViewModels.FirstOrDefault(itm => itm.CdHeaderItemGroupKindType == groupKindType);

                if (itemViewModel == null)
                {
                    return;
                }

                itemViewModel.HideAllHeaderItemsInGroup();
            }
        }

        /// <summary>
        /// Hides the image of the of CD header item.
        /// </summary>
        /// <param name="rasterImageControlDataKind">Kind of the raster image control data.</param>
        public void HideHeaderItem(RasterImageControlDataKind rasterImageControlDataKind)
        {
            // Maps the column kind to its group kind. Kinds whose group was never created, because
            // no supported kind of that group existed, are ignored. No UpdateManager is used here,
            // so any resulting group change is pushed to the raster image right away.
            var controlDataGroupKindForReferenceKind = rasterImageControlDataKind.GetControlDataGroupKindOfControlDataKind();

            if (cdHeaderGroupItemViewModelsDictionary.ContainsKey(controlDataGroupKindForReferenceKind))
            {
                cdHeaderGroupItemViewModelsDictionary[controlDataGroupKindForReferenceKind]?.HideHeaderItem(rasterImageControlDataKind);
            }
        }

        /// <summary>
        /// A null state leaves everything empty. InitLayout calls this again only when no group
        /// exists yet. Items are appended, not replaced, so existing entries are kept.
        /// </summary>
        public void InitControlDataHeaderViewModels(IStateDataBase stateData)
        {
            if (stateData == null)
            {
                return;
            }

            var supportedAndOrdered = RasterImageControlDataKindHelper.GetSupportedAndOrdered(stateData);

            if (stateData is ISinglePatternStateDataBase singlePatternStateData)
            {
                // For single-pattern states, configuration changes are observed so that a YlcWm
                // change re-runs UpdateRasterImage. Cleanup removes this handler.
                var singlePaternViewModel = Factory.GetPatternProjectDataViewModel(stateData.PatternProject).PatternCollectionViewModel?.GetSinglePatternViewModel(singlePatternStateData.SinglePattern);

                if (singlePaternViewModel != null)
                {
                    singlePaternViewModel.ConfigurationDataViewModel.ConfigurationChanged += SinglePatternConfigurationDataViewModel_ConfigurationChanged;
                }
            }

            var rasterImageControlDataKindViewModel = Factory.GetRasterImageControlDataKindViewModel();

            foreach (var rasterImageControlDataKind in supportedAndOrdered)
            {
                // Kinds that the control-data kind factory does not list get no header item at
                // all. The last constructor argument marks the raster view's persistent kind.
                var rasterImageControlDataKindItemViewModel = rasterImageControlDataKindViewModel.Items.FirstOrDefault(itm => itm.Value == rasterImageControlDataKind);

                if (rasterImageControlDataKindItemViewModel != null)
                {
                    cdHeaderItemViewModels.Add(new CdHeaderItemViewModel(rasterImageControlDataKindItemViewModel, 0, 0, rasterImageControlDataKind == RasterViewViewModel.PersistentControlDataKind));
                }
            }

            var controlDataGroupKindViewModel = Factory.GetControlDataGroupViewModel();

            foreach (var cdHeaderItemViewModel in cdHeaderItemViewModels)
            {
                // Each group is created the first time one of its kinds appears and receives all
                // items of that group kind at once, in supported order. Later items of the same
                // group are skipped here. The group item view model from the factory is null if
                // the factory lists no such group.
                if (!cdHeaderGroupItemViewModelsDictionary.ContainsKey(cdHeaderItemViewModel.CdHeaderItemGroupKind))
                {
                    var controlDataGroupKindItemViewModel = controlDataGroupKindViewModel.Items.FirstOrDefault(itm => itm.Value == cdHeaderItemViewModel.CdHeaderItemGroupKind);
                    cdHeaderGroupItemViewModelsDictionary[cdHeaderItemViewModel.CdHeaderItemGroupKind] = new CdHeaderGroupItemViewModel(controlDataGroupKindItemViewModel, cdHeaderItemViewModels.Where(itm => itm.CdHeaderItemGroupKind == cdHeaderItemViewModel.CdHeaderItemGroupKind));
                }
            }

            cdHeaderGroupItemViewModelsDictionary.Values.ForEach(itm => itm.PropertyChanged += OnHeaderItemGroupPropertyChanged);

            // Pulls the raster image's current visible columns, widths and positions into the
            // freshly built items.
            RasterImage_HasChanged();
        }

        /// <summary>
        /// Inits the layout.
        /// </summary>
        /// <param name="storedLayoutString">The stored layout string.</param>
        public void InitLayout(string storedLayoutString, IStateBaseViewModel stateDataBaseViewModel)
        {
            // Builds the header from the given state when construction had no state to build from.
            if (cdHeaderGroupItemViewModelsDictionary.Count <= 0)
            {
                InitControlDataHeaderViewModels(stateDataBaseViewModel.State);
            }

            // Machine jacquard pattern elements and argyle views get an empty visible control-data
            // list and skip all layout handling below.
            if (stateDataBaseViewModel.State is IPatternElementStateData patternElementStateData && patternElementStateData.PatternElement.IsMcJacquard)
            {
                RasterViewViewModel.SetVisibleControlData([/* RasterImageControlDataKind.Pattern, RasterImageControlDataKind.JacquardMachine (other version: no such columns here) */]);

                return;
            }

            if (RasterViewViewModel is ArgyleViewViewModel)
            {
                RasterViewViewModel.SetVisibleControlData([/* RasterImageControlDataKind.Pattern (other version: no such column here) */]);

                return;
            }

            // Check if there is a layout stored in the database that has to be loaded as well.
            var collapsed = true;

            // The layout kind selects which stored per-kind layout applies, and also drives the
            // module and knitting-element branch.
            var layout = CdHeaderItemsLayout.GetHeaderItemsLayoutKind(stateDataBaseViewModel.State);

            switch (layout)
            {
                case CdHeaderItemsLayoutKind.PatternElement:
                case CdHeaderItemsLayoutKind.DesignState:

                    var patternProjectData = RasterViewViewModel.PatternProjectData;

                    if (false /* patternProjectData?.ProjectKind == PatternProjectKind.Collection (other version) */ || false /* patternProjectData?.ProjectKind == PatternProjectKind.Db (other version) */)
                    {
                        collapsed = !string.IsNullOrEmpty(patternProjectData.PatternCollection.MetaData.FilePath);
                    }
                    else if (false /* patternProjectData?.ProjectKind == PatternProjectKind.Import (other version) */)
                    {
                        collapsed = false;
                    }
                    else
                    {
                        if (stateDataBaseViewModel.State is IPatternElementStateData)
                        {
                            collapsed = true /* ((IPatternElementStateData)stateDataBaseViewModel.State).PatternElement.PatternProject.ProjectKind != PatternProjectKind.ImportDb (other version) */ || ((IPatternElementStateData)stateDataBaseViewModel.State).PatternElement.MetaData.IsFromDb || !string.IsNullOrEmpty(((IPatternElementStateData)stateDataBaseViewModel.State).PatternElement.MetaData.FilePath);
                        }
                    }

                    break;

                case CdHeaderItemsLayoutKind.ColorArrangement:
                case CdHeaderItemsLayoutKind.ModuleArrangement:
                case CdHeaderItemsLayoutKind.KnittingElement:
                    // For module states the header stays collapsed.
                    if (stateDataBaseViewModel.State is IModuleStateData)
                    {
                        collapsed = true /* ((IModuleStateData)stateDataBaseViewModel.State).Module.PatternProject.ProjectKind != PatternProjectKind.ModuleImportDb (other version) */ || ((IModuleStateData)stateDataBaseViewModel.State).Module.MetaData.IsFromDb || !string.IsNullOrEmpty(((IModuleStateData)stateDataBaseViewModel.State).Module.MetaData.FilePath);
                    }

                    break;
            }

            // No stored string given: the user layout kept in InterProcessData is used instead,
            // and a missing one becomes an empty string for Parse.
            if (string.IsNullOrEmpty(storedLayoutString))
            {
                // check if any layout is stored in settings version 2 and use this one.
                var layoutElement = InterProcessData.GetControlColumnUserLayoutV2();
                storedLayoutString = layoutElement != null ? layoutElement.ToString() : string.Empty;
            }

            var layoutv2 = CdHeaderItemsLayout.Parse(storedLayoutString);

            // A stored layout for this layout kind becomes the set to restore on the next expand.
            // Without one, the header starts collapsed.
            if (layoutv2?.HasLayout(layout) == true)
            {
                temporaryCollapsedCdHeaderItems = layoutv2.GetLayout(layout).ToHashSet();
            }
            else
            {
                if (true /* RasterViewViewModel.PatternProjectData?.ProjectKind != PatternProjectKind.Import (other version) */)
                {
                    collapsed = true;
                }
            }

            if (temporaryCollapsedCdHeaderItems != null)
            {
                // A non-empty remembered set, whether taken from the stored layout or left over
                // from an earlier collapse, means collapsed. For example, a stored layout listing
                // two kinds gives collapsed = true, while a stored but empty layout gives false.
                collapsed = temporaryCollapsedCdHeaderItems.Any();
            }

            if (collapsed)
            {
                // Runs the same toggle the user triggers. If the raster image shows at most one
                // column, the toggle expands to the remembered set. If it shows more, the toggle
                // remembers the current ones and hides them.
                ToggleVisibleControlDataColumns();

                return;
            }

            // Expanded with no visible column at all: at least the persistent column is shown, so
            // the header is never blank.
            if (RasterViewViewModel.RasterImage?.VisibleControlData.Length == 0)
            {
                RasterViewViewModel.SetVisibleControlData([RasterViewViewModel.PersistentControlDataKind]);
            }
        }

        /// <summary>
        /// Determines whether if the specified raster image control data kind is locked.
        /// </summary>
        /// <returns>
        /// True if the specified raster image control data kind is locked; else, false.
        /// </returns>
        public bool IsHeaderItemLocked(RasterImageControlDataKind rasterImageControlDataKind)
        {
            var controlDataGroupKindForReferenceKind = rasterImageControlDataKind.GetControlDataGroupKindOfControlDataKind();

            // An unknown group kind or a null group counts as unlocked.
            if (cdHeaderGroupItemViewModelsDictionary.TryGetValue(controlDataGroupKindForReferenceKind, out var cdHeaderGroupItemViewModel))
            {
                return cdHeaderGroupItemViewModel?.IsHeaderItemLocked(rasterImageControlDataKind) ?? false;
            }

            return false;
        }

        public void ShowAll()
        {
            using (new UpdateManager(this))
            {
                // Same batching as HideAll: one raster image update after all groups are shown.
                cdHeaderGroupItemViewModelsDictionary.Values.ForEach(itm => itm.ShowAllHeaderItemsInGroup());
            }
        }

        /// <summary>
        /// Shows the group.
        /// </summary>
        /// <param name="groupKindType">Type of the group kind.</param>
        public void ShowGroup(ControlDataGroupKind groupKindType)
        {
            using (new UpdateManager(this))
            {
                // Unlike HideGroup, this searches all groups, including hidden ones, since a
                // hidden group is the one that can be shown.
                var itemViewModel = cdHeaderGroupItemViewModelsDictionary.Values.FirstOrDefault(itm => itm.CdHeaderItemGroupKindType == groupKindType);

                if (itemViewModel == null)
                {
                    return;
                }

                itemViewModel.ShowAllHeaderItemsInGroup();
            }
        }

        /// <summary>
        /// Shows the header item.
        /// </summary>
        /// <param name="rasterImageControlDataKind">Kind of the raster image control data.</param>
        public void ShowHeaderItem(RasterImageControlDataKind rasterImageControlDataKind)
        {
            var controlDataGroupKindForReferenceKind = rasterImageControlDataKind.GetControlDataGroupKindOfControlDataKind();

            // Kinds without a group are ignored. Visibility is pushed through the group's change
            // notifications without batching.
            if (cdHeaderGroupItemViewModelsDictionary.TryGetValue(controlDataGroupKindForReferenceKind, out var cdHeaderGroupItemViewModel))
            {
                cdHeaderGroupItemViewModel?.ShowHeaderItem(rasterImageControlDataKind);
            }
        }

        public void ShowUsedOnlyControlData()
        {
            if (RasterViewViewModel.StateData == null)
            {
                return;
            }

            // The kinds the state uses, plus the persistent column and, for some state kinds, the
            // row number column.
            var usedControlDataKinds = GetUsedAndFixedRasterImageControlDataKinds(RasterViewViewModel.StateData);

            using (new UpdateManager(this))
            {
                // Inside one UpdateManager every item becomes visible only if its kind is in that
                // list and is hidden otherwise. The raster image is then updated once on dispose.
                cdHeaderGroupItemViewModelsDictionary.Values.SelectMany(itm => itm.CdHeaderItemViewModels).Where(itm => itm != null).ForEach(itm => itm.IsVisible = usedControlDataKinds.Contains(itm.RasterImageControlDataKind));
            }
        }

        public bool ToggleCdHeaderItemLock(RasterImageControlDataKind? rasterImageControlDataKind)
        {
            if (rasterImageControlDataKind == null)
            {
                return false;
            }

            // Toggles first and then reads back, so the return value is the new lock state. A null
            // kind does nothing and reports false.
            ToggleHeaderItemLock(rasterImageControlDataKind.Value);

            return IsHeaderItemLocked(rasterImageControlDataKind.Value);
        }

        public void RefreshControlDataHeaderIconsVisibility()
        {
            if (RasterViewViewModel.RasterImage != null)
            {
                foreach (var item in CdHeaderItemViewModels)
                {
                    // Icons are shown only for columns at least 16 wide: a width of 15.9 hides the
                    // icon, 16 shows it. Nothing happens without a raster image.
                    item.IsIconVisible = !(item.Width < 16);
                }
            }
        }

        public void ToggleVisibleControlDataColumns()
        {
            // A null raster image or a null visible list falls to the last branch, which
            // collapses.
            var visibleControlDataOfRasterImage = RasterViewViewModel.RasterImage?.VisibleControlData;

            if (visibleControlDataOfRasterImage != null)
            {
                // Check implicit if all visible columns are locked or persistent; if yes expand header
                if (visibleControlDataOfRasterImage.Length <= 1 || CdHeaderItemViewModels.Where(itm => itm.IsVisible).All(itm => itm.IsLocked || itm.RasterImageControlDataKind == RasterViewViewModel.PersistentControlDataKind))
                {
                    // Nothing was remembered, for example on first use: only the used and fixed
                    // kinds are shown.
                    if (temporaryCollapsedCdHeaderItems == null)
                    {
                        ShowUsedOnlyControlData();
                    }
                    else
                    {
                        using (new UpdateManager(this))
                        {
                            // Restores exactly the remembered kinds and clears the set inside the
                            // same UpdateManager. The raster image gets one update on dispose, and
                            // the next toggle starts from a fresh state.
                            cdHeaderItemViewModels.ForEach(itm => itm.IsVisible = temporaryCollapsedCdHeaderItems.Contains(itm.RasterImageControlDataKind));

                            temporaryCollapsedCdHeaderItems = null;
                        }
                    }

                    // No columns are shown or other are visible; collapse header
                }
                else
                {
                    // Remembers every visible kind, including locked and persistent ones, before
                    // hiding all groups, so the next expand can restore this exact set.
                    temporaryCollapsedCdHeaderItems = cdHeaderItemViewModels.Where(itm => itm.IsVisible).Select(itm => itm.RasterImageControlDataKind).ToHashSet();

                    HideAll();
                }
            }
            else
            {
                temporaryCollapsedCdHeaderItems = cdHeaderItemViewModels.Where(itm => itm.IsVisible).Select(itm => itm.RasterImageControlDataKind).ToHashSet();

                HideAll();
            }

            // Pulses the panning-abort flag on the raster view, true then false, so it ends false
            // after signalling.
            RasterViewViewModel.IsViewMousePanningAbortRequest = true;
            RasterViewViewModel.IsViewMousePanningAbortRequest = false;
        }

        /// <summary>
        /// Makes hidden columns visible again when the global drawing status refers to their
        /// control data. Only drawing views other than argyle views are handled. It is not wrapped
        /// in an UpdateManager.
        /// </summary>
        internal void SetGlobalStatusItemVisible()
        {
            if (RasterViewViewModel is not DrawingViewViewModelBase drawingViewViewModel)
            {
                return;
            }

            if (RasterViewViewModel is ArgyleViewViewModel)
            {
                return;
            }

            var drawingAttributes           = DependencyInjectionFactory.GetInstance<IGlobalStatus>().DrawingAttributes;
            var controlDataKindsToMakeVisibleAgain = new HashSet<RasterImageControlDataKind>();
            // Snapshot of the hidden items taken before any change, so both checks below work from
            // the same list.
            var hiddenCdHeaderItemViewModels = cdHeaderItemViewModels.Where(n => !n.IsVisible)
                                                                     .ToList();

            foreach (var hiddenCdHeaderItemViewModel in hiddenCdHeaderItemViewModels)
            {
                // A hidden column is revealed when the drawing attribute kind mapped from its
                // control-data kind is present among the current drawing attributes.
                if (drawingAttributes.Keys
                                     .Contains(drawingAttributes
                                              .GetDrawingAttributeKind(hiddenCdHeaderItemViewModel.RasterImageControlDataKind
                                                                                                  .ToControlDataKind())))
                {
                    controlDataKindsToMakeVisibleAgain.Add(hiddenCdHeaderItemViewModel.RasterImageControlDataKind);
                }
            }

            // Checks a source state that is about to be inserted. A hidden kind is revealed if the
            // source gives it non-default values, so the inserted data does not land in a column
            // the user cannot see.
            void AddControlDataIfUsed(IStateDataBase sourceState)
            {
                foreach (var hiddenCdHeaderItemViewModel in hiddenCdHeaderItemViewModels)
                {
                    var cdKind = hiddenCdHeaderItemViewModel.RasterImageControlDataKind.ToControlDataKind();

                    // For design states only design rows count. A row qualifies when it uses the
                    // kind with a value other than the row's default.
                    if (sourceState.StateKind == StateKind.Design)
                    {
                        if (sourceState.Rows.Any(n => n.IsDesignRow && n.UsedControlData.Contains(cdKind) && !n.IsDefaultControlDataWrapper(cdKind)))
                        {
                            controlDataKindsToMakeVisibleAgain.Add(hiddenCdHeaderItemViewModel.RasterImageControlDataKind);
                        }
                    }
                    else
                    {
                        if (sourceState.Rows.Any(n => n.UsedControlData.Contains(cdKind) && !n.IsDefaultControlDataWrapper(cdKind)))
                        {
                            controlDataKindsToMakeVisibleAgain.Add(hiddenCdHeaderItemViewModel.RasterImageControlDataKind);
                        }
                        else
                        {
                            // No row uses the kind. Its default value still counts if the context
                            // menu offers default items and the source default is set, not
                            // transparent and different from the current state's default.
                            var cdData = sourceState.DefaultControlData.Get(cdKind);

                            if (drawingViewViewModel.CdAreaContextMenuViewModel.HasDefaultCdAreaContextMenuItems && cdData != null && !cdData.IsTransparent && !cdData.IsEqual(RasterViewViewModel.StateData.DefaultControlData.Get(cdKind)))
                            {
                                controlDataKindsToMakeVisibleAgain.Add(hiddenCdHeaderItemViewModel.RasterImageControlDataKind);
                            }
                        }
                    }
                }
            }

            // A pattern element attribute takes precedence. The knitting element is checked only
            // when no non-null pattern element attribute is present. Either source is examined
            // only while the insert mode includes control data.
            if (drawingAttributes.TryGetValue(DrawingAttributeKind.PatternElement, out object s) && s != null)
            {
                if (s is IDrawingAttribute.IDrawingAttributePatternElement drawingAttributePatternElement && drawingAttributePatternElement.SourcePatternElementData != null)
                {
                    if (DependencyInjectionFactory.GetInstance<IGlobalStatus>().DrawingAttributeInsertMode.IsInsertModeControlData)
                    {
                        AddControlDataIfUsed(drawingAttributePatternElement.SourcePatternElementData.StateData);
                    }
                }
            }
            else if (drawingAttributes.TryGetValue(DrawingAttributeKind.KnittingElement, out s) && s != null)
            {
                if (s is IDrawingAttribute.IDrawingAttributeKnittingElement drawingAttributeKnittingElement && drawingAttributeKnittingElement.ModuleRegionHost != null)
                {
                    if (DependencyInjectionFactory.GetInstance<IGlobalStatus>().DrawingAttributeInsertMode.IsInsertModeControlData)
                    {
                        AddControlDataIfUsed(drawingAttributeKnittingElement.ModuleRegionHost.Module.StateData);
                    }
                }
            }

            hiddenCdHeaderItemViewModels.ForEach(n =>
                                                 {
                                                     if (controlDataKindsToMakeVisibleAgain.Contains(n.RasterImageControlDataKind))
                                                     {
                                                         n.IsVisible = true;
                                                     }
                                                 });
        }

        /// <summary>
        /// Apart from the jacquard check on the parameter, the kinds are taken from
        /// RasterViewViewModel.StateData. The result can hold the persistent kind twice, which is
        /// harmless because callers use it only with Contains.
        /// </summary>
        private List<RasterImageControlDataKind> GetUsedAndFixedRasterImageControlDataKinds(IStateDataBase stateDataBase)
        {
            // Machine jacquard pattern elements get an empty list, so ShowUsedOnlyControlData
            // hides every column for them.
            if (stateDataBase is IPatternElementStateData patternElementStateData && patternElementStateData.PatternElement.IsMcJacquard)
            {
                return new List<RasterImageControlDataKind>
                       {
                               // RasterImageControlDataKind.Pattern, (other version: no such column here)
                               // RasterImageControlDataKind.JacquardMachine (other version)
                       };
            }

            var stateDataSupportedRasterImageControlDataKind = RasterImageControlDataKindHelper.GetSupportedAndOrdered(RasterViewViewModel.StateData);

            var patternElementStateDataUsedControlData    = RasterViewViewModel.StateData.GetUsedKindsOfControlDataWithoutEmpty.ToHashSet();
            var rasterImageControlDataKindsWithFixedItems = new List<RasterImageControlDataKind>();

            foreach (var kind in stateDataSupportedRasterImageControlDataKind)
            {
                if (false /* kind == RasterImageControlDataKind.PenetrationFactor (other version) */ && RasterViewViewModel.StateData.StateKind != StateKind.Design)
                {
                    // skip penetration factor CD in the control column layout as it does not have any usage in the control student stripe view.
                    continue;
                }
                
                // Keeps supported kinds, in supported order, that appear in the state's used
                // control data.
                if (patternElementStateDataUsedControlData.Contains(kind.ToControlDataKind()))
                {
                    rasterImageControlDataKindsWithFixedItems.Add(kind);
                }
            }

            rasterImageControlDataKindsWithFixedItems.Add(RasterViewViewModel.PersistentControlDataKind);

            // Knitting element and design states also keep the row number column.
            if (false /* RasterViewViewModel.StateData.StateKind == StateKind.RackState (other version) */ ||
                false /* RasterViewViewModel.StateData.StateKind == StateKind.FeederState (other version) */ ||
                false /* RasterViewViewModel.StateData.StateKind == StateKind.LayoutState (other version) */ ||
                RasterViewViewModel.StateData.StateKind == StateKind.KnittingElement ||
                RasterViewViewModel.StateData.StateKind == StateKind.Design)
            {
                rasterImageControlDataKindsWithFixedItems.Add(RasterImageControlDataKind.RowNumber);
            }

            return rasterImageControlDataKindsWithFixedItems;
        }

        private void OnHeaderItemGroupPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only groups still registered in the dictionary are handled, so events from groups of
            // a cleaned-up header are ignored.
            if (sender is CdHeaderGroupItemViewModel cdHeaderGroupItemViewModel && cdHeaderGroupItemViewModelsDictionary.ContainsKey(cdHeaderGroupItemViewModel.CdHeaderItemGroupKindType))
            {
                if (e.PropertyName == nameof(CdHeaderGroupItemViewModel.IsVisible))
                {
                    // A newly visible group triggers a rebuild of the whole visible list from the
                    // dictionary, not an append. The visible groups therefore keep the
                    // dictionary's enumeration order instead of the order they were shown in.
                    if (cdHeaderGroupItemViewModel.IsVisible && !VisibleCdHeaderGroupItemViewModels.Contains(cdHeaderGroupItemViewModel))
                    {
                        VisibleCdHeaderGroupItemViewModels.Clear();
                        cdHeaderGroupItemViewModelsDictionary.Values.Where(itm => itm.IsVisible).ForEach(itm => VisibleCdHeaderGroupItemViewModels.Add(itm));

                        UpdateRasterImage();
                    }
                    else if (!cdHeaderGroupItemViewModel.IsVisible && VisibleCdHeaderGroupItemViewModels.Contains(cdHeaderGroupItemViewModel))
                    {
                        VisibleCdHeaderGroupItemViewModels.Remove(cdHeaderGroupItemViewModel);

                        UpdateRasterImage();
                    }
                }
                else if (e.PropertyName == nameof(CdHeaderGroupItemViewModel.VisibleItems))
                {
                    // A change of which items inside a group are visible also has to reach the
                    // raster image.
                    UpdateRasterImage();
                }

                // True when every visible item is locked or persistent, and also when none is
                // visible, since All on an empty sequence is true. The tooltip then offers to
                // expand; otherwise it offers to collapse.
                AreControlColumnsCollapsed = CdHeaderItemViewModels.Where(itm => itm.IsVisible).All(itm => itm.IsLocked || itm.IsPersistent);
                ToggleButtonTooltipResourceKey = areControlColumnsCollapsed ? "SymbolView_ControlDataHeader_TooltipExpandControlData" : "SymbolView_ControlDataHeader_TooltipCollapsControlData";
            }
        }

        private void RasterImage_HasChanged()
        {
            // Non-cumulative: UpdateRasterImage stays suppressed while item visibility is set from
            // the raster image and is not run on dispose. The raster image's own state is
            // therefore never pushed back to it.
            using (new UpdateManager(this, false))
            {
                // With no visible columns in the raster image, item visibility, widths and toggle
                // sizes are left unchanged.
                if (RasterViewViewModel.RasterImage?.VisibleControlData == null || RasterViewViewModel.RasterImage?.VisibleControlData.Length == 0)
                {
                    return;
                }

                var rasterImage = RasterViewViewModel.RasterImage;

                if (rasterImage == null)
                {
                    return;
                }

                HashSet<RasterImageControlDataKind> visibleControlDataOfRasterImage = RasterViewViewModel.RasterImage?.VisibleControlData.ToHashSet();
                var visibleControlDataOfCdHeader    = VisibleCdHeaderGroupItemViewModels.SelectMany(itm => itm.VisibleItems).Select(itm => itm.RasterImageControlDataKind).ToHashSet();

                if (visibleControlDataOfRasterImage != null)
                {
                    // The sets differ when their counts differ or when a header kind is missing
                    // from the image. For example, header {A, B} and image {A, C} differ because B
                    // is absent. Every item then takes its visibility from the image.
                    if (visibleControlDataOfCdHeader.Count != visibleControlDataOfRasterImage.Count || visibleControlDataOfCdHeader.Any(itm => !visibleControlDataOfRasterImage.Contains(itm)))
                    {
                        foreach (var cdKind in cdHeaderGroupItemViewModelsDictionary.Values.SelectMany(itm => itm.CdHeaderItemViewModels).Where(itm => itm != null))
                        {
                            cdKind.IsVisible = visibleControlDataOfRasterImage.Contains(cdKind.RasterImageControlDataKind);
                        }
                    }
                }

                var cdHeaderVisibleItemViewModels = cdHeaderItemViewModels.Where(itm => itm.IsVisible).ToArray();

                // Widths and start positions are copied only to visible items. Kinds the raster
                // image reports without a visible header item are skipped.
                foreach ((var cdKind, var startPosition, var cdWidth) in rasterImage.GetCdAreaVisibleInformation())
                {
                    var cdHeaderItemViewModel = cdHeaderVisibleItemViewModels.FirstOrDefault(itm => itm.RasterImageControlDataKind == cdKind);

                    if (cdHeaderItemViewModel != null)
                    {
                        cdHeaderItemViewModel.Width = cdWidth;
                        cdHeaderItemViewModel.Start = startPosition;
                    }
                }

                if (cdHeaderVisibleItemViewModels.Any())
                {
                    var minWidth = cdHeaderVisibleItemViewModels.Min(itm => itm.Width);
                    // The toggle button takes the persistent column's width, or the narrowest
                    // visible width if there is no persistent item, with a minimum of 16. For
                    // example, visible widths 10 and 24 with a persistent width of 12 give a
                    // button width of 16 and an icon width of 10.
                    var width    = cdHeaderItemViewModels.FirstOrDefault(itm => itm.RasterImageControlDataKind == RasterViewViewModel.PersistentControlDataKind)?.Width ?? minWidth;

                    if (width < 16)
                    {
                        width = 16;
                    }

                    ToggleButtonWidth     = width;
                    ToggleButtonIconWidth = minWidth;
                }

                // Re-evaluates icon visibility against the widths just assigned.
                RefreshControlDataHeaderIconsVisibility();
            }
        }

        private void RasterImageOnCdDefaultAreaBitmapInstancesChanged(object sender, EventArgs e)
        {
            RasterImage_HasChanged();
        }

        private void SinglePatternConfigurationDataViewModel_ConfigurationChanged(object sender, EventArgs<ConfigurationProperties> e)
        {
            // Only the YlcWm configuration property affects the header. Other configuration
            // changes are ignored.
            if (e.Argument == ConfigurationProperties.YlcWm)
            {
                UpdateRasterImage();
            }
        }

        /// <summary>
        /// Toggles the lock of the header item of the specified raster image control data kind.
        /// </summary>
        private void ToggleHeaderItemLock(RasterImageControlDataKind rasterImageControlDataKind)
        {
            var controlDataGroupKindForReferenceKind = rasterImageControlDataKind.GetControlDataGroupKindOfControlDataKind();

            if (cdHeaderGroupItemViewModelsDictionary.TryGetValue(controlDataGroupKindForReferenceKind, out var cdHeaderGroupItemViewModel))
            {
                cdHeaderGroupItemViewModel?.ToggleHeaderItemLock(rasterImageControlDataKind);
            }
        }

        private void UpdateRasterImage()
        {
            // Don't update raster image as there will be several update calls
            if (cumulativeUpdateOrRasterImageUpdate)
            {
                return;
            }

            var visibleRasterImageControlDataKinds = RasterViewViewModel.RasterImage?.VisibleControlData.ToHashSet();

            if (visibleRasterImageControlDataKinds == null)
            {
                return;
            }

            // The group refresh below runs only for users without the expert group right and only
            // for single-pattern states.
            if (!AccessSecurity.IsRightGranted(SecurityRights.ExpertGroup))
            {
                if (RasterViewViewModel?.StateData is ISinglePatternStateDataBase singlePatternStateData)
                {
                    var patternCollectionViewModel = Factory.GetPatternProjectDataViewModel(RasterViewViewModel.StateData.PatternProject).PatternCollectionViewModel;

                    if (patternCollectionViewModel != null)
                    {
                        var singlePatternViewModel = patternCollectionViewModel.GetSinglePatternViewModel(singlePatternStateData.SinglePattern);

                        if (singlePatternViewModel != null && false /* singlePatternViewModel.ConfigurationDataViewModel.YarnLengthControlWorkingMode == YarnLengthControlWorkingMode.ConstrictorLengthPer100DvwSignalHighLow (other version) */)
                        {
                            var cdHeaderItem = cdHeaderItemViewModels.FirstOrDefault(itm => false /* itm.RasterImageControlDataKind == RasterImageControlDataKind.YarnLength (other version) */);

                            if (cdHeaderItem != null)
                            {
                                cdHeaderItem.IsNotSupportedByCurrentConfigurationSettings = true;
                            }
                        }
                        else
                        {
                            var cdHeaderItem = cdHeaderItemViewModels.FirstOrDefault(itm => false /* itm.RasterImageControlDataKind == RasterImageControlDataKind.YarnLength (other version) */);

                            if (cdHeaderItem != null)
                            {
                                cdHeaderItem.IsNotSupportedByCurrentConfigurationSettings = false;
                            }
                        }
                    }

                    CdHeaderGroupItemViewModels.ForEach(itm => itm.Refresh());
                }
            }

            // Pushes the header's visible kinds only when they differ from the image's set in
            // count or membership. For example, header {A, B} against image {A} sends {A, B},
            // while equal sets send nothing and so do not re-render.
            var cdHeaderControlColumnsKinds = cdHeaderItemViewModels.Where(itm => itm.IsVisible).Select(itm => itm.RasterImageControlDataKind).ToHashSet();

            if (cdHeaderControlColumnsKinds.Count != visibleRasterImageControlDataKinds.Count || cdHeaderControlColumnsKinds.Any(itm => !visibleRasterImageControlDataKinds.Contains(itm)))
            {
                RasterViewViewModel.SetVisibleControlData(cdHeaderControlColumnsKinds.ToArray());
            }
        }

        #endregion

        /// <summary>
        /// Class UpdateManager.
        /// </summary>
        private class UpdateManager : IDisposable
        {
            #region Fields

            private readonly bool isCumulativeUpdate;

            private CdHeaderManagementViewModel cdHeaderManagementViewModel;
            private bool                        disposed;

            #endregion

            #region Constructors and Destructors

            public UpdateManager(CdHeaderManagementViewModel cdHeaderManagementViewModel,
                                 bool                        isCumulativeUpdate = true)
            {
                this.cdHeaderManagementViewModel           = cdHeaderManagementViewModel;
                this.isCumulativeUpdate                    = isCumulativeUpdate;
                // Set immediately, so any group events raised inside the using block do not reach
                // SetVisibleControlData one by one.
                this.cdHeaderManagementViewModel.cumulativeUpdateOrRasterImageUpdate = true;
            }

            #endregion

            #region Public Methods and Operators

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            #endregion

            #region Methods

            private void Dispose(bool disposing)
            {
                // The disposed guard makes a second Dispose do nothing, so the flag is cleared and
                // the update runs at most once.
                if (!disposed)
                {
                    if (disposing)
                    {
                        // The flag is cleared before calling UpdateRasterImage, because that
                        // method returns early while the flag is set.
                        cdHeaderManagementViewModel.cumulativeUpdateOrRasterImageUpdate = false;

                        if (isCumulativeUpdate)
                        {
                            cdHeaderManagementViewModel.UpdateRasterImage();
                        }

                        // Drops the reference to the owning view model once the scope has ended.
                        cdHeaderManagementViewModel = null;
                    }

                    disposed = true;
                }
            }

            #endregion
        }
    }
}
