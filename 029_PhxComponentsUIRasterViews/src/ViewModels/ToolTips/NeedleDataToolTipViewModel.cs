using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

using JetBrains.Annotations;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using BindingBase = Phx.Components.UI.BasicControls.BaseClasses.BindingBase;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.VmControls.Common.MouseOverStateData;
using Phx.Components.ViewModelFactory.Option;
using Phx.Components.ViewModelFactory.Option.SymbolViewToolTip;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CarriageDirection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Comb;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.HoldDownFront;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.HoldDownRear;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.KnittingSystem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.PresserFoot;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingAdditionalFrontValue;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingAdditionalRearValue;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TakeDownMainOpen;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Extensions;


namespace Phx.Components.UI.RasterViews.ViewModels.ToolTips
{
    /// <summary>
    /// View model of the hover tool tip over a needle or row: one item per tool tip configuration
    /// entry plus a fixed knitting element item, shown sorted and filtered, and an optional
    /// enlarged preview of the hovered knitting element.
    /// </summary>
    public class NeedleDataToolTipViewModel : BindingBase, ICleanup
    {
        #region private fields

        /// <summary>
        /// The control data carriage direction view model items.
        /// </summary>
        private IEnumerable<IControlDataItemCarriageDirectionViewModel>? controlDataCarriageDirectionViewModelItems;

        /// <summary>
        /// The control data comb view model items.
        /// </summary>
        private IEnumerable<IControlDataItemCombViewModel>? controlDataCombViewModelItems;

        /// <summary>
        /// The control data hold down front view model items.
        /// </summary>
        private IEnumerable<IControlDataItemHoldDownFrontViewModel>? controlDataHoldDownFrontViewModelItems;

        /// <summary>
        /// The control data hold down rear view model items.
        /// </summary>
        private IEnumerable<IControlDataItemHoldDownRearViewModel>? controlDataHoldDownRearViewModelItems;

        /// <summary>
        /// The control data knitting system view model items.
        /// </summary>
        private IEnumerable<IControlDataItemKnittingSystemViewModel>? controlDataKnittingSystemViewModelItems;

        /// <summary>
        /// The control data presser foot view model items.
        /// </summary>
        private IEnumerable<IControlDataItemPresserFootSViewModel>? controlDataPresserFootSViewModelItems;

        /// <summary>
        /// The control data racking additional front value view model items.
        /// </summary>
        private IEnumerable<IControlDataItemRackingAdditionalFrontValueViewModel>? controlDataRackingAdditionalFrontValueViewModelItems;

        /// <summary>
        /// The control data racking additional rear value view model items.
        /// </summary>
        private IEnumerable<IControlDataItemRackingAdditionalRearValueViewModel>? controlDataRackingAdditionalRearValueViewModelItems;

        /// <summary>
        /// The control data take down main open view model items.
        /// </summary>
        private IEnumerable<IControlDataItemTakeDownMainOpenViewModel>? controlDataTakeDownMainOpenViewModelItems;

        /// <summary>
        /// current knitting element preview key
        /// </summary>
        private KeKey16 currentKnittingElementPreviewKey;

        /// <summary>
        /// The current tool tip configuration view model.
        /// </summary>
        private IToolTipConfigurationViewModel? currentToolTipConfigurationViewModel;

        /// <summary>
        /// The full size raster view knitting element preview view model.
        /// </summary>
        private FullSizeRasterViewViewModel? fullSizeRasterViewKnittingElementPreviewViewModel;

        /// <summary>
        /// state data position
        /// </summary>
        private Position<int>? stateCoordinate;
        #endregion

        #region construction

        /// <summary>
        /// Initializes a new instance of the <see cref="NeedleDataToolTipViewModel"/> class.
        /// </summary>
        /// <param name="mouseOverStateDataViewModel">The mouse over state data view model.</param>
        public NeedleDataToolTipViewModel(MouseOverStateDataViewModel mouseOverStateDataViewModel)
        {
            this.MouseOverStateDataViewModel = mouseOverStateDataViewModel;

            this.DrawingVisualScreenTipViewModel = new DrawingVisualScreenTipViewModel();

            // The single pattern view model is looked up once, only for single pattern state data
            // with a loaded pattern collection; otherwise it stays null for the object's whole
            // life.
            if (this.StateData is ISinglePatternStateDataBase singlePatternStateDataBase && this.MouseOverStateDataViewModel.PatternProjectDataViewModel.PatternCollectionViewModel is not null)
            {
                this.SinglePatternDataViewModel = this.MouseOverStateDataViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.GetSinglePatternViewModel(singlePatternStateDataBase.SinglePattern);
            }

            this.ToolTipCollectionView = new ListCollectionView(this.ToolTipItems);
            // Typed null used only inside the expression so Property.NameOf can name the nested
            // SortIndex path; it is never dereferenced.
            var dummyItem = (NeedleDataToolTipItemViewModel?)null;
            // Sorting is done by the view, not the collection, so items added later by
            // configuration changes still appear in SortIndex order.
            this.ToolTipCollectionView.SortDescriptions.Add(new System.ComponentModel.SortDescription(Property.NameOf(() => dummyItem!.ToolTipConfigurationItemViewModel.SortIndex), System.ComponentModel.ListSortDirection.Ascending));
            // Live sorting re-sorts when an item's SortIndex changes after it was added; without
            // it a changed index would only take effect on the next refresh.
            if (this.ToolTipCollectionView.CanChangeLiveSorting)
            {
                this.ToolTipCollectionView.LiveSortingProperties.Add(Property.NameOf(() => dummyItem!.ToolTipConfigurationItemViewModel.SortIndex));
                this.ToolTipCollectionView.IsLiveSorting = true;
            }

            // Items with a null or empty display string are hidden, so entries with nothing to
            // show for the hovered position take no line.
            this.ToolTipCollectionView.Filter = this.Filter;
            // Live filtering re-runs the filter when DisplayString changes, so an item appears or
            // disappears as the mouse moves without rebuilding the view.
            if (this.ToolTipCollectionView.CanChangeLiveFiltering)
            {
                this.ToolTipCollectionView.LiveFilteringProperties.Add(Property.NameOf(() => dummyItem!.DisplayString));
                this.ToolTipCollectionView.IsLiveFiltering = true;
            }
        }

        #endregion

        #region public properties

        /// <summary>
        /// Gets the tool tip items.
        /// </summary>
        public ObservableCollection<NeedleDataToolTipItemViewModel> ToolTipItems { get; } = new ObservableCollection<NeedleDataToolTipItemViewModel>();

        /// <summary>
        /// Gets the current row data.
        /// </summary>
        public IRowData? CurrentRowData => this.MouseOverStateDataViewModel.CurrentRow;

        /// <summary>
        /// Gets the current tool tip configuration view model.
        /// </summary>
        public IToolTipConfigurationViewModel? CurrentToolTipConfigurationViewModel
        {
            get => this.currentToolTipConfigurationViewModel;
            private set
            {
                // Reference comparison; setting the same instance raises no change notification.
                if (this.CurrentToolTipConfigurationViewModel == value)
                {
                    return;
                }

                this.currentToolTipConfigurationViewModel = value;
                this.OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the drawing visual screen tip view model.
        /// </summary>
        public DrawingVisualScreenTipViewModel DrawingVisualScreenTipViewModel { get; private set; }

        /// <summary>
        /// Gets or sets the full size raster view knitting element preview view model.
        /// </summary>
        public FullSizeRasterViewViewModel? FullSizeRasterViewKnittingElementPreviewViewModel
        {
            get => this.fullSizeRasterViewKnittingElementPreviewViewModel;

            set
            {
                // Only a switch between null and non-null is applied; replacing one preview with
                // another non-null preview is ignored, so callers change the state data of the
                // existing preview instead.
                if (this.FullSizeRasterViewKnittingElementPreviewViewModel == null && value != null ||
                    this.FullSizeRasterViewKnittingElementPreviewViewModel != null && value == null)
                {
                    // The outgoing preview is cleaned up before it is dropped.
                    this.fullSizeRasterViewKnittingElementPreviewViewModel?.Cleanup();
                    this.fullSizeRasterViewKnittingElementPreviewViewModel = value;

                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets the general option view model.
        /// </summary>
        public IGeneralOptionViewModel GeneralOptionViewModel => ViewModelFactory.ViewModel.Factory.GetOptionManagementViewModel().GeneralOptionViewModel;

        /// <summary>
        /// Gets the mouse over state data view model.
        /// </summary>
        public MouseOverStateDataViewModel MouseOverStateDataViewModel { get; }

        /// <summary>
        /// Gets the pattern project data view model.
        /// </summary>
        public IPatternProjectDataViewModel PatternProjectDataViewModel => this.MouseOverStateDataViewModel.PatternProjectDataViewModel;

        /// <summary>
        /// Gets the height of the selection size.
        /// </summary>
        public double SelectionSizeHeight { get; private set; }

        /// <summary>
        /// Gets the width of the selection size.
        /// </summary>
        public double SelectionSizeWidth { get; private set; }

        /// <summary>
        /// Gets the selection start point X.
        /// </summary>
        public double SelectionStartPointX { get; private set; }

        /// <summary>
        /// Gets the selection start point Y.
        /// </summary>
        public double SelectionStartPointY { get; private set; }

        /// <summary>
        /// Gets the single pattern data view model.
        /// </summary>
        [CanBeNull]
        public ISinglePatternDataViewModel SinglePatternDataViewModel { get; }

        /// <summary>
        /// Gets the state position.
        /// </summary>
        public Position<int>? StateCoordinate
        {
            get => this.stateCoordinate;
            private set
            {
                this.stateCoordinate = value;
                this.OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the state data.
        /// </summary>
        public IStateDataBase? StateData => this.MouseOverStateDataViewModel.StateData;

        /// <summary>
        /// Gets the tool tip collection view.
        /// </summary>
        public ListCollectionView ToolTipCollectionView { get; }

        /// <summary>
        /// Clean up.
        /// </summary>
        public void Cleanup()
        {
            // Both subscriptions are detached from the configuration so it stops calling back into
            // this object after cleanup.
            if (this.CurrentToolTipConfigurationViewModel != null)
            {
                this.CurrentToolTipConfigurationViewModel.ToolTipConfigurationCollection.RemoveCollectionChanged(this.OnToolTipConfigChanged);
                this.CurrentToolTipConfigurationViewModel.PropertyChangedEvent -= this.OnToolTipConfigurationViewModelChanged;
            }

            this.fullSizeRasterViewKnittingElementPreviewViewModel?.Cleanup();
            // Each item is cleaned up before the list is cleared, as Clear alone would leave the
            // items' own resources alive.
            this.ToolTipItems.ForEach(itm => itm.Cleanup());
            this.ToolTipItems.Clear();

            // The cached control data items are dropped so the next getter call recreates them.
            this.controlDataCarriageDirectionViewModelItems = null;
            this.controlDataKnittingSystemViewModelItems = null;
            this.controlDataHoldDownRearViewModelItems = null;
            this.controlDataHoldDownFrontViewModelItems = null;
            this.controlDataPresserFootSViewModelItems = null;
            this.controlDataTakeDownMainOpenViewModelItems = null;
            this.controlDataCombViewModelItems = null;
            this.controlDataRackingAdditionalRearValueViewModelItems = null;
            this.controlDataRackingAdditionalFrontValueViewModelItems = null;
        }

        /// <summary>
        /// Ons the language changed.
        /// </summary>
        public void OnLanguageChanged()
        {
            foreach (var item in this.ToolTipItems)
            {
                item.OnLanguageChanged();
            }

            // Items refresh their own texts first, then the translation binding of this view model
            // is raised.
            this.OnPropertyChanged(() => this.Translation);
        }

        /// <summary>
        /// Sets the selection area.
        /// </summary>
        /// <param name="selection">The selection.</param>
        public void SetSelectionArea(Rect selection)
        {
            this.SelectionStartPointX = selection.X;
            this.SelectionStartPointY = selection.Y;
            this.SelectionSizeWidth = selection.Width;
            this.SelectionSizeHeight = selection.Height;
        }

        /// <summary>
        /// Updates the after is active changed.
        /// </summary>
        public void UpdateAfterIsActiveChanged()
        {
            // Runs once as an X move and once as a Y move, so items refresh both the parts that
            // depend on X and those that depend on Y.
            this.UpdateToolTip(false);
            this.UpdateToolTip(true);
        }

        /// <summary>
        /// Updates the after mouse move X position.
        /// </summary>
        /// <param name="newStatePosition">The new state position.</param>
        public void UpdateAfterMouseMoveXPosition(Position<int>? newStatePosition)
        {
            // Moves within the same state cell are ignored, so the items are not updated for every
            // mouse pixel.
            if (this.StateCoordinate != newStatePosition)
            {
                this.StateCoordinate = newStatePosition;
                // false tells the items that only the X position changed.
                this.UpdateToolTip(false);
            }
        }

        /// <summary>
        /// Updates the after mouse move Y position.
        /// </summary>
        /// <param name="newStatePosition">The new state position.</param>
        public void UpdateAfterMouseMoveYPosition(Position<int>? newStatePosition)
        {
            if (this.StateCoordinate != newStatePosition)
            {
                this.StateCoordinate = newStatePosition;
                this.UpdateToolTip(true);
            }
        }


        /// <summary>
        /// Updates the tool tip configuration view model.
        /// </summary>
        /// <param name="newToolTipConfigurationViewModel">The new tool tip configuration view model.</param>
        public void UpdateToolTipConfigurationViewModel(IToolTipConfigurationViewModel newToolTipConfigurationViewModel)
        {
            // The old configuration is unsubscribed first; otherwise its changes would keep adding
            // items to this list.
            if (this.CurrentToolTipConfigurationViewModel != null)
            {
                this.CurrentToolTipConfigurationViewModel.ToolTipConfigurationCollection.RemoveCollectionChanged(this.OnToolTipConfigChanged);
                this.CurrentToolTipConfigurationViewModel.PropertyChangedEvent -= this.OnToolTipConfigurationViewModelChanged;
            }

            this.CurrentToolTipConfigurationViewModel = newToolTipConfigurationViewModel;

            this.ToolTipItems.ForEach(itm => itm.Cleanup());
            this.ToolTipItems.Clear();

            // Items are created in SortIndex order; the view sorts them as well.
            foreach (var item in this.CurrentToolTipConfigurationViewModel.ToolTipConfigurationCollection.OrderBy(itm => itm.SortIndex))
            {
                var toolTipItem = new NeedleDataToolTipItemViewModel(this, this.CurrentToolTipConfigurationViewModel, item);
                this.ToolTipItems.Add(toolTipItem);
            }

            // The knitting element item is always added after the configured ones, with SortIndex
            // 99 placing it after configured entries with smaller indexes. It is kept out of the
            // configuration collection, so Remove events never delete it.
            var defaultToolTipConfigurationItemViewModel = new DefaultToolTipConfigurationItemViewModel { Category = ToolTipConfigurationCategory.NeedleData, Type = ToolTipConfigurationNeedleKind.KnittingElementName, SortIndex = 99 };
            var defaultToolTipItem = new NeedleDataToolTipItemViewModel(this, this.CurrentToolTipConfigurationViewModel, defaultToolTipConfigurationItemViewModel);
            this.ToolTipItems.Add(defaultToolTipItem);

            // Subscription happens only after the list is rebuilt, so the rebuild itself raises no
            // Add or Remove handling.
            this.CurrentToolTipConfigurationViewModel.ToolTipConfigurationCollection.AddCollectionChanged(this.OnToolTipConfigChanged);
            this.CurrentToolTipConfigurationViewModel.PropertyChangedEvent += this.OnToolTipConfigurationViewModelChanged;

            // true asks items to refresh as after a Y move, i.e. the full row-dependent data.
            this.UpdateToolTip(true);
        }

        /// <summary>
        /// Gets the control data carriage direction view model items.
        /// </summary>
        /// <returns>The control data carriage direction view model items.</returns>
        internal IEnumerable<IControlDataItemCarriageDirectionViewModel> GetControlDataCarriageDirectionViewModelItems()
        {
            // Editable items are created on first request and reused until Cleanup resets the
            // cache; the other control data getters below follow the same pattern.
            if (this.controlDataCarriageDirectionViewModelItems is null)
            {
                this.controlDataCarriageDirectionViewModelItems = this.PatternProjectDataViewModel.ControlDataCarriageDirectionViewModel.CreateNewEditableItems();
            }

            return this.controlDataCarriageDirectionViewModelItems;
        }

        /// <summary>
        /// Gets the control data comb view model items.
        /// </summary>
        /// <returns>The control data comb view model items.</returns>
        internal IEnumerable<IControlDataItemCombViewModel> GetControlDataCombViewModelItems()
        {
            if (this.controlDataCombViewModelItems is null)
            {
                this.controlDataCombViewModelItems = this.PatternProjectDataViewModel.ControlDataCombViewModel.CreateNewEditableItems();
            }

            return this.controlDataCombViewModelItems;
        }

        /// <summary>
        /// Gets the control data hold down front view model items.
        /// </summary>
        /// <returns>The control data hold down front view model items.</returns>
        internal IEnumerable<IControlDataItemHoldDownFrontViewModel> GetControlDataHoldDownFrontViewModelItems()
        {
            if (this.controlDataHoldDownFrontViewModelItems is null)
            {
                this.controlDataHoldDownFrontViewModelItems = this.PatternProjectDataViewModel.ControlDataHoldDownFrontViewModel.CreateNewEditableItems();
            }

            return this.controlDataHoldDownFrontViewModelItems;
        }

        /// <summary>
        /// Gets the control data hold down rear view model items.
        /// </summary>
        /// <returns>The control data hold down rear view model items.</returns>
        internal IEnumerable<IControlDataItemHoldDownRearViewModel> GetControlDataHoldDownRearViewModelItems()
        {
            if (this.controlDataHoldDownRearViewModelItems is null)
            {
                this.controlDataHoldDownRearViewModelItems = this.PatternProjectDataViewModel.ControlDataHoldDownRearViewModel.CreateNewEditableItems();
            }

            return this.controlDataHoldDownRearViewModelItems;
        }

        /// <summary>
        /// Gets the control data knitting system view model items.
        /// </summary>
        /// <returns>The control data knitting system view model items.</returns>
        internal IEnumerable<IControlDataItemKnittingSystemViewModel> GetControlDataKnittingSystemViewModelItems()
        {
            if (this.controlDataKnittingSystemViewModelItems is null)
            {
                this.controlDataKnittingSystemViewModelItems = this.PatternProjectDataViewModel.ControlDataKnittingSystemViewModel.CreateNewEditableItems();
            }

            return this.controlDataKnittingSystemViewModelItems;
        }

        /// <summary>
        /// Gets the control data presser foot view model items.
        /// </summary>
        /// <returns>The control data presser foot view model items.</returns>
        internal IEnumerable<IControlDataItemPresserFootSViewModel> GetControlDataPresserFootSViewModelItems()
        {
            if (this.controlDataPresserFootSViewModelItems is null)
            {
                this.controlDataPresserFootSViewModelItems = this.PatternProjectDataViewModel.ControlDataPresserFootSViewModel.CreateNewEditableItems();
            }

            return this.controlDataPresserFootSViewModelItems;
        }

        /// <summary>
        /// Gets the control data racking additional front value view model items.
        /// </summary>
        /// <returns>The control data racking additional front value view model items.</returns>
        internal IEnumerable<IControlDataItemRackingAdditionalFrontValueViewModel> GetControlDataRackingAdditionalFrontValueViewModelItems()
        {
            if (this.controlDataRackingAdditionalFrontValueViewModelItems is null)
            {
                this.controlDataRackingAdditionalFrontValueViewModelItems = this.PatternProjectDataViewModel.ControlDataRackingAdditionalFrontValueViewModel.CreateNewEditableItems();
            }

            return this.controlDataRackingAdditionalFrontValueViewModelItems;
        }

        /// <summary>
        /// Gets the control data racking additional rear value view model items.
        /// </summary>
        /// <returns>The control data racking additional rear value view model items.</returns>
        internal IEnumerable<IControlDataItemRackingAdditionalRearValueViewModel> GetControlDataRackingAdditionalRearValueViewModelItems()
        {
            if (this.controlDataRackingAdditionalRearValueViewModelItems is null)
            {
                this.controlDataRackingAdditionalRearValueViewModelItems = this.PatternProjectDataViewModel.ControlDataRackingAdditionalRearValueViewModel.CreateNewEditableItems();
            }

            return this.controlDataRackingAdditionalRearValueViewModelItems;
        }

        /// <summary>
        /// Gets the control data take down main open view model items.
        /// </summary>
        /// <returns>The control data take down main open view model items.</returns>
        internal IEnumerable<IControlDataItemTakeDownMainOpenViewModel> GetControlDataTakeDownMainOpenViewModelItems()
        {
            if (this.controlDataTakeDownMainOpenViewModelItems is null)
            {
                this.controlDataTakeDownMainOpenViewModelItems = this.PatternProjectDataViewModel.ControlDataTakeDownMainOpenViewModel.CreateNewEditableItems();
            }

            return this.controlDataTakeDownMainOpenViewModelItems;
        }
        #endregion

        #region private methods
        /// <summary>
        ///     Cleanups the KnittingElementPreview.
        /// </summary>
        private void CleanupKnittingElementPreview()
        {
            // Resetting the key makes the next update treat any hovered element as new and rebuild
            // the preview.
            this.currentKnittingElementPreviewKey = KeKey16.Empty;
            this.FullSizeRasterViewKnittingElementPreviewViewModel = null;
        }

        /// <summary>
        /// Filters the specified o.
        /// </summary>
        /// <param name="o">The o.</param>
        /// <returns><c>true</c> if the item is a tool tip item with a display string, <c>false</c> otherwise.</returns>
        private bool Filter(object o)
        {
            if (o is NeedleDataToolTipItemViewModel needleDataToolTipItem && !string.IsNullOrEmpty(needleDataToolTipItem.DisplayString))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Ons the tool tip config changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Collections.Specialized.NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private void OnToolTipConfigChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    // Added entries are appended; the sorted view puts them in place by SortIndex.
                    foreach (var newItem in e.NewItems!.OfType<IToolTipConfigurationItemViewModel>())
                    {
                        var toolTipItem = new NeedleDataToolTipItemViewModel(this, this.CurrentToolTipConfigurationViewModel!, newItem);
                        this.ToolTipItems.Add(toolTipItem);
                    }

                    break;

                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    foreach (var oldItem in e.OldItems!.OfType<IToolTipConfigurationItemViewModel>())
                    {
                        // Matched by reference against the configuration item the tool tip item
                        // was built from; entries without a match are skipped.
                        var toolTipItem = this.ToolTipItems.FirstOrDefault(itm => itm != null && itm.ToolTipConfigurationItemViewModel == oldItem);

                        if (toolTipItem != null)
                        {
                            // Removed from the list before cleanup so the view no longer shows an
                            // item being torn down.
                            _ = this.ToolTipItems.Remove(toolTipItem);
                            toolTipItem.Cleanup();
                        }
                    }

                    break;

                // A reset also removes the fixed knitting element item, which is recreated only by
                // UpdateToolTipConfigurationViewModel. Replace and Move are not handled here.
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    this.ToolTipItems.ForEach(itm => itm.Cleanup());
                    this.ToolTipItems.Clear();
                    break;
            }
        }

        /// <summary>
        /// Ons the tool tip configuration view model changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The changed <see cref="ToolTipConfigurationViewModelProperties"/> value.</param>
        private void OnToolTipConfigurationViewModelChanged(object? sender, ToolTipConfigurationViewModelProperties e)
        {
            switch (e)
            {
                // Both a translation change and a collection property change refresh the item
                // texts.
                // case ToolTipConfigurationViewModelProperties.Translation: (other version)
                    // this.OnLanguageChanged();
                    // break;
                // case ToolTipConfigurationViewModelProperties.ToolTipConfigurationCollection: (other version)
                    // this.OnLanguageChanged();
                    // break;
            }
        }

        /// <summary>
        /// Updates the knitting element preview.
        /// </summary>
        private void UpdateKnittingElementPreview()
        {
            // Without a hovered row the preview is left as it is.
            if (this.CurrentRowData == null)
            {
                return;
            }

            // if more then one knitting element selected
            if (this.MouseOverStateDataViewModel.KnittingElementKey.Key == ushort.MinValue)
            {
                this.CleanupKnittingElementPreview();
                return;
            }

            // if hovered knitting element is same as in preview
            if (this.currentKnittingElementPreviewKey.Key == this.MouseOverStateDataViewModel.KnittingElementKey.Key)
            {
                return;
            }

            // The key is stored before the lookup, so a failed lookup is not retried until another
            // element is hovered.
            this.currentKnittingElementPreviewKey = this.MouseOverStateDataViewModel.KnittingElementKey;

            IRegionizedModuleData? regionizedModuleData;

            if (this.StateData is IModuleStateData moduleStateData)
            {
                regionizedModuleData = moduleStateData.Module.Collection.GetRegionizedModule(this.currentKnittingElementPreviewKey);
            }
            else
            {
                // For non-module state data the regionized module is found through the state
                // data's modules presenter.
                regionizedModuleData = this.StateData!.FindModulesDataPresenter().GetRegionizedModule(this.currentKnittingElementPreviewKey);
            }

            // No regionized module found: the previous preview stays visible.
            if (regionizedModuleData == null)
            {
                return;
            }

            // prevent a custom symbol preview of itself
            if (false /* regionizedModuleData.ModuleType == ModuleTypes.CustomSymbol (other version) */)
            {
                this.FullSizeRasterViewKnittingElementPreviewViewModel = null;
                return;
            }

            // An existing preview is reused by swapping its state data, as the property setter
            // ignores replacing one non-null preview with another.
            if (this.FullSizeRasterViewKnittingElementPreviewViewModel != null)
            {
                this.FullSizeRasterViewKnittingElementPreviewViewModel.StateData = regionizedModuleData.StateData;
                return;
            }

            this.FullSizeRasterViewKnittingElementPreviewViewModel = new FullSizeRasterViewViewModel(regionizedModuleData.StateData, 9d);
        }

        /// <summary>
        /// Updates the tool tip.
        /// </summary>
        /// <param name="yPositionChanged">if set to <c>true</c> [y position changed].</param>
        private void UpdateToolTip(bool yPositionChanged)
        {
            // Items are updated only when the symbol view tool tip option is on; when off they
            // keep their last values.
            if (this.GeneralOptionViewModel.SymbolViewToolTipOptionViewModel.IsSymbolViewToolTipActive)
            {
                if (this.CurrentRowData != null)
                {
                    foreach (var item in this.ToolTipItems)
                    {
                        item.Update(yPositionChanged);
                    }
                }
                else
                {
                    // Without a hovered row each item is reset rather than updated.
                    foreach (var item in this.ToolTipItems)
                    {
                        item.Reset();
                    }
                }
            }

            // The preview follows its own option, independent of whether the tool tip items are
            // active.
            if (this.GeneralOptionViewModel.SymbolViewToolTipOptionViewModel.IsKnittingElementPreviewActive)
            {
                this.UpdateKnittingElementPreview();
            }
            else
            {
                this.CleanupKnittingElementPreview();
            }
        }
        #endregion
    }
}
