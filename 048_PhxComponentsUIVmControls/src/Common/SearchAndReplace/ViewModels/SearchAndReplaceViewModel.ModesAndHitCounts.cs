/*
 * Keeps the search-and-replace dialog's hit counts, working mode, tab flags and session lifecycle,
 * and turns the counts into translated hit labels and button texts. Count setters store a value
 * and raise change notifications for the label and flag properties built from it. Mode, direction,
 * area and range setters pass the new value to SearchAndReplaceBusiness, and several then recount
 * the results. Proceed and Interrupt start and stop a session: while it runs, changes to the
 * target state data are queued in stateDataChanges. Cleanup calls Interrupt and then detaches
 * every event handler before the view model is disposed.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors.Core;
using Phx.Components.Base;
using Phx.Components.Base.Exchange.ModuleRegionGlobal;
using Phx.Components.Business;
using Phx.Components.Business.Search;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.DataInterfaces;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.ColorAndConstraint.ColorAndConstraintPanel.ActionCommands;
using Phx.Components.UI.VmControls.ColorAndConstraint.ColorAndConstraintPanel.ViewModels.Helper;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper;
using Phx.Components.UI.VmControls.DesignView.Panel.Raster.ViewModels;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Components.ViewModelFactory.ViewModelInterfaces;
using Phx.Components.ViewModelFactory.ViewModels;
using Phx.Extensions;
using Phx.Methods;
using ActionCommand = Phx.Components.UI.BasicControls.ActionCommands.ActionCommand;

#nullable disable
namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels
{
    public partial class SearchAndReplaceViewModel : 
      ViewModelBase,
      IHotkeyConfigurationSearchAndReplaceViewModel
    {
        /// <summary>
        /// Number of knitting-element hits from the exchange search. Only the "with knitting
        /// elements" exchange label shows this count, so that is the only label notified besides
        /// the property itself.
        /// </summary>
        public int FoundedExchangeKnittingElementCount
        {
            get => this.foundedExchangeKnittingElementCount;
            set
            {
                // The equality guard makes storing the same count a no-op, so bound labels are not
                // rebuilt and no notification is raised.
                if (this.FoundedExchangeKnittingElementCount == value)
                    return;
                this.foundedExchangeKnittingElementCount = value;
                this.OnPropertyChanged(() => this.ExchangeMatchesWithKnittingElementCount);
                this.OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Number of control (row) hits in the exchange result. The setter notifies only this
        /// property; the exchange labels read the separate FoundedExchangeControlDataCount.
        /// </summary>
        public int FoundedExchangeResultControlCount
        {
            get => this.foundedExchangeResultControlCount;
            set
            {
                if (this.FoundedExchangeResultControlCount == value)
                    return;
                this.foundedExchangeResultControlCount = value;
                this.OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Number of needle hits in the exchange result. Like the control count, it raises only its
        /// own notification.
        /// </summary>
        public int FoundedExchangeResultNeedleCount
        {
            get => this.foundedExchangeResultNeedleCount;
            set
            {
                if (this.FoundedExchangeResultNeedleCount == value)
                    return;
                this.foundedExchangeResultNeedleCount = value;
                this.OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Builds the exchange hit label by appending a four-space separator, a translated category
        /// name and its count for each category with a positive count. Example: rows 3, needles 0,
        /// knitting elements 2 gives Hits + "    " + Rows + " 3" + "    " + KnittingElements + "
        /// 2".
        /// </summary>
        public string ExchangeMatchesWithKnittingElementCount
        {
            get
            {
                var text = Translation["SearchAndReplaceDialog_Label_Hits"].ToString();

                if (FoundedExchangeControlDataCount > 0)
                {
                    text = text + "    " + Translation["SearchAndReplace_Rows_SearchHit"] + " " + FoundedExchangeControlDataCount;
                }

                if (FoundedExchangeNeedleDataCount > 0)
                {
                    text = text + "    " + Translation["SearchAndReplace_Needles_SearchHit"] + " " + FoundedExchangeNeedleDataCount;
                }

                if (FoundedExchangeKnittingElementCount > 0)
                {
                    text = text + "    " + Translation["SearchAndReplace_KnittingElements_SearchHit"] + " " + FoundedExchangeKnittingElementCount;
                }

                // If no category added anything, the text still equals the bare label, so "    0"
                // is appended; zero and negative counts both end up here.
                if (text == Translation["SearchAndReplaceDialog_Label_Hits"].ToString())
                {
                    text = text + "    " + 0;
                }

                return text;
            }
        }

        /// <summary>
        /// Same label as the knitting-element variant but without the knitting-element category, so
        /// a knitting-element-only result reads as "Hits    0".
        /// </summary>
        public string ExchangeMatchesWithoutKnittingElementCount
        {
            get
            {
                var text = Translation["SearchAndReplaceDialog_Label_Hits"].ToString();

                if (FoundedExchangeControlDataCount > 0)
                {
                    text = text + "    " + Translation["SearchAndReplace_Rows_SearchHit"] + " " + FoundedExchangeControlDataCount;
                }

                if (FoundedExchangeNeedleDataCount > 0)
                {
                    text = text + "    " + Translation["SearchAndReplace_Needles_SearchHit"] + " " + FoundedExchangeNeedleDataCount;
                }

                if (text == Translation["SearchAndReplaceDialog_Label_Hits"].ToString())
                {
                    text = text + "    " + 0;
                }

                return text;
            }
        }

        /// <summary>
        /// Control hits from the current search. It feeds both search labels and the additive-range
        /// flag, so all three are re-notified.
        /// </summary>
        public int FoundedSearchResultControlCount
        {
            get => this.foundedSearchResultControlCount;
            set
            {
                if (this.FoundedSearchResultControlCount == value)
                    return;
                this.foundedSearchResultControlCount = value;
                this.OnPropertyChanged(() => this.SearchMatchesWithKnittingElementCount);
                this.OnPropertyChanged(() => this.SearchMatchesWithoutKnittingElementCount);
                this.OnPropertyChanged(() => this.IsAddAdditiveSelectionRangePossible);
                this.OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Needle hits from the current search, with the same notifications as the control count
        /// because both counts decide IsAddAdditiveSelectionRangePossible.
        /// </summary>
        public int FoundedSearchResultNeedleCount
        {
            get => this.foundedSearchResultNeedleCount;
            set
            {
                if (this.FoundedSearchResultNeedleCount == value)
                    return;
                this.foundedSearchResultNeedleCount = value;
                this.OnPropertyChanged(() => this.SearchMatchesWithKnittingElementCount);
                this.OnPropertyChanged(() => this.SearchMatchesWithoutKnittingElementCount);
                this.OnPropertyChanged(() => this.IsAddAdditiveSelectionRangePossible);
                this.OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Knitting-element hits from the current search. Only the "with" label uses it, and it
        /// does not affect the additive-range flag.
        /// </summary>
        public int FoundedSearchResultKnittingElementCount
        {
            get => this.foundedSearchResultKnittingElementCount;
            set
            {
                if (this.FoundedSearchResultKnittingElementCount == value)
                    return;
                this.foundedSearchResultKnittingElementCount = value;
                this.OnPropertyChanged(() => this.SearchMatchesWithKnittingElementCount);
                this.OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Search counterpart of the exchange label: rows, needles and knitting elements, each
        /// added only when its count is above zero, falling back to "    0" when all are zero.
        /// </summary>
        public string SearchMatchesWithKnittingElementCount
        {
            get
            {
                var text = Translation["SearchAndReplaceDialog_Label_Hits"].ToString();

                if (FoundedSearchResultControlCount > 0)
                {
                    text = text + "    " + Translation["SearchAndReplace_Rows_SearchHit"] + " " + FoundedSearchResultControlCount;
                }

                if (FoundedSearchResultNeedleCount > 0)
                {
                    text = text + "    " + Translation["SearchAndReplace_Needles_SearchHit"] + " " + FoundedSearchResultNeedleCount;
                }

                if (FoundedSearchResultKnittingElementCount > 0)
                {
                    text = text + "    " + Translation["SearchAndReplace_KnittingElements_SearchHit"] + " " + FoundedSearchResultKnittingElementCount;
                }

                if (text == Translation["SearchAndReplaceDialog_Label_Hits"].ToString())
                {
                    text = text + "    " + 0;
                }

                return text;
            }
        }

        /// <summary>
        /// Search label without the knitting-element category, for use when knitting elements are
        /// not part of the search.
        /// </summary>
        public string SearchMatchesWithoutKnittingElementCount
        {
            get
            {
                var text = Translation["SearchAndReplaceDialog_Label_Hits"].ToString();

                if (FoundedSearchResultControlCount > 0)
                {
                    text = text + "    " + Translation["SearchAndReplace_Rows_SearchHit"] + " " + FoundedSearchResultControlCount;
                }
                if (FoundedSearchResultNeedleCount > 0)
                {
                    text = text + "    " + Translation["SearchAndReplace_Needles_SearchHit"] + " " + FoundedSearchResultNeedleCount;
                }

                if (text == Translation["SearchAndReplaceDialog_Label_Hits"].ToString())
                {
                    text = text + "    " + 0;
                }

                return text;
            }
        }

        public IGlobalStatus GlobalStatus { get; }

        /// <summary>
        /// Whether new hits extend the selection range; the setter copies each change to
        /// SearchAndReplaceBusiness.DoAddSelectionRange so the business layer and the view model
        /// hold the same flag.
        /// </summary>
        public bool IsAddSelectionRange
        {
            get => this.isAddSelectionRange;
            set
            {
                if (this.IsAddSelectionRange == value)
                    return;
                this.isAddSelectionRange = value;
                SearchAndReplaceBusiness.DoAddSelectionRange = value;
                this.OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Exchange counterpart of IsAddSelectionRange, copied to
        /// SearchAndReplaceBusiness.DoAddExchangeRange on each change.
        /// </summary>
        public bool IsAddExchangeRange
        {
            get => this.isAddExchangeRange;
            set
            {
                if (this.IsAddExchangeRange == value)
                    return;
                this.isAddExchangeRange = value;
                SearchAndReplaceBusiness.DoAddExchangeRange = value;
                this.OnAutoPropertyChanged();
            }
        }


        public bool IsAddSelectionRangePossible =>
          true /* other version: this.SelectedWorkingArea.WorkingArea != WorkingArea.HeadersPanel */;

        /// <summary>
        /// Additive selection is offered only when the search found at least one control or needle
        /// hit; knitting-element hits alone do not enable it.
        /// </summary>
        public bool IsAddAdditiveSelectionRangePossible =>
          true /* other version: this.SelectedWorkingArea.WorkingArea != WorkingArea.HeadersPanel */ &&
          (this.FoundedSearchResultControlCount > 0 ||
          this.FoundedSearchResultNeedleCount > 0);

        public bool IsExchangeMode => this.ResultMode == WorkingMode.Exchange;

        /// <summary>
        /// Replacing is disabled whenever the target state data is expanded (IExpandedStateData).
        /// </summary>
        public bool IsReplaceEnabled => !(this.SearchTargetStateData is IExpandedStateData);

        /// <summary>
        /// Selecting a tab recalculates the work mode through SetWorkMode. The four tab setters
        /// differ only in the pattern-element flag: the plain replace and exchange tabs set it to
        /// false, the pattern-element tabs set it to true. Deselecting a tab leaves the flag
        /// unchanged.
        /// </summary>
        public bool IsExchangeTabSelected
        {
            get => this.isExchangeTabSelected;
            set
            {
                if (this.IsExchangeTabSelected == value)
                    return;
                this.isExchangeTabSelected = value;
                this.SetWorkMode();
                if (value)
                    this.IsPatternElementReplaceExchange = false;
                this.OnAutoPropertyChanged();
            }
        }

        public bool IsReplaceTabSelected
        {
            get => this.isReplaceTabSelected;
            set
            {
                if (this.IsReplaceTabSelected == value)
                    return;
                this.isReplaceTabSelected = value;
                this.SetWorkMode();
                if (value)
                    this.IsPatternElementReplaceExchange = false;
                this.OnAutoPropertyChanged();
            }
        }

        public bool IsExchangePatternElementTabSelected
        {
            get => this.isExchangePatternElementTabSelected;
            set
            {
                if (this.IsExchangePatternElementTabSelected == value)
                    return;
                this.isExchangePatternElementTabSelected = value;
                this.SetWorkMode();
                if (value)
                    this.IsPatternElementReplaceExchange = true;
                this.OnAutoPropertyChanged();
            }
        }

        public bool IsReplacePatternElementTabSelected
        {
            get => this.isReplacePatternElementTabSelected;
            set
            {
                if (this.IsReplacePatternElementTabSelected == value)
                    return;
                this.isReplacePatternElementTabSelected = value;
                this.SetWorkMode();
                if (value)
                    this.IsPatternElementReplaceExchange = true;
                this.OnAutoPropertyChanged();
            }
        }

        public bool IsReplaceMode => this.ResultMode == WorkingMode.Replace;

        public bool IsReplaceOrExchangeMode => this.IsExchangeMode || this.IsReplaceMode;

        public bool IsSelectionMode => this.ResultMode == WorkingMode.Selection;

        public ActionCommand MoveToFirstHitCommand { get; }

        public ActionCommand SelectSearchHitsCommand { get; }

        public ActionCommand ProtectSearchHitsCommand { get; }

        public ActionCommand UnProtectSearchHitsCommand { get; }

        public ActionRibbonCommand MoveToNextHitCommand { get; }

        public ActionRibbonCommand RemoveAllResultConstraintCommand { get; }

        public ActionRibbonCommand RemoveAllSearchConstraintCommand { get; }

        public ActionRibbonCommand RemoveAllConstraintsCommand { get; }

        public ActionCommand ShowListEditingControlCommand { get; }

        /// <summary>
        /// The three Show...Constraints flags forward HasConstraints of the matching option view
        /// model, so each "remove all" button is visible only when that panel has constraints.
        /// </summary>
        public bool ShowRemoveAllSearchConstraints => this.SearchOptionViewModel.HasConstraints;

        public bool ShowRemoveAllResultConstraints => this.ResultOptionViewModel.HasConstraints;

        public bool ShowRemoveAllExchangeConstraints => this.ExchangeOptionViewModel.HasConstraints;

        /// <summary>
        /// Because &amp;&amp; binds before ||, this is true when a non-default pattern element is
        /// selected, or when a temporary pattern element exists even if the default is selected.
        /// </summary>
        public bool ShowApplyPatternElement => this.SearchPatternElementOptionViewModel.SelectedPatternElementLocalViewModel != null && this.SearchPatternElementOptionViewModel.SelectedPatternElementLocalViewModel != this.SearchPatternElementOptionViewModel.DefaultPatternElementLocalViewModel || this.SearchPatternElementOptionViewModel.IsTemporaryPatternElement;

        [Obsolete]
        public Boolean ShowAddFromGlobalStatus => this.GlobalStatus.DrawingAttributes.Any();

        public ActionRibbonCommand ReplaceAllCommand { get; }

        public ActionRibbonCommand ReplaceAndFindNextCommand { get; }

        /// <summary>
        /// Changing the mode informs the business layer and recounts the results before the derived
        /// Is...Mode flags are notified. UpdateSelectedTab runs last so the tabs follow the new
        /// mode.
        /// </summary>
        public WorkingMode ResultMode
        {
            get => this.resultMode;
            set
            {
                if (this.ResultMode == value)
                    return;
                this.resultMode = value;
                this.SearchAndReplaceBusiness.UpdateWorkingMode(value);
                this.UpdateSearchResultCount();
                this.OnAutoPropertyChanged();
                this.OnPropertyChanged(() => this.IsReplaceOrExchangeMode);
                this.OnPropertyChanged(() => this.IsReplaceMode);
                this.OnPropertyChanged(() => this.IsExchangeMode);
                this.OnPropertyChanged(() => this.IsSelectionMode);
                this.UpdateSelectedTab();
            }
        }

        public SearchOrReplaceOptionViewModel ResultOptionViewModel { get; set; }

        public SearchOrReplaceOptionViewModel ExchangeOptionViewModel { get; set; }

        /// <summary>
        /// Whether the dialog works on knitting elements; the setter only stores the value and
        /// notifies.
        /// </summary>
        public bool SearchAndReplaceKnittingElementMode
        {
            get => this.searchAndReplaceKnittingElementMode;
            set
            {
                if (this.SearchAndReplaceKnittingElementMode == value)
                    return;
                this.searchAndReplaceKnittingElementMode = value;
                this.OnAutoPropertyChanged();
            }
        }

        public ListCollectionView SearchAreaView { get; set; }

        public SearchOrReplaceOptionViewModel SearchOptionViewModel { get; set; }

        /// <summary>
        /// Index into SearchDirectionSource: 0 maps to SearchDirection.Up and any other index to
        /// Down, matching the order in which that source yields the up and down items.
        /// </summary>
        public int SelectedSearchDirectionIndex
        {
            get => this.selectedSearchDirectionIndex;
            set
            {
                if (this.selectedSearchDirectionIndex == value)
                    return;
                this.selectedSearchDirectionIndex = value;
                this.SearchAndReplaceBusiness.UpdateSearchDirection(value == 0 ? SearchDirection.Up : SearchDirection.Down);
                this.OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Only items from searchAreaItems are accepted; any other value, including one from
        /// another list, leaves the selection unchanged.
        /// </summary>
        public WorkingAreaItemViewModel SelectedWorkingArea
        {
            get => this.selectedWorkingArea;
            set
            {
                if (this.SelectedWorkingArea == value || !this.searchAreaItems.Contains(value))
                    return;
                this.selectedWorkingArea = value;
                if (false /* other version: value.WorkingArea == WorkingArea.RegionPanel */)
                {
                    if (value.SinglePatternDataViewModel == null)
                    {
                        var moduleRegionData = ((IModuleStateData)this.SearchTargetStateData).Regions
                          .FirstOrDefault<IModuleRegionData>(itm => itm.RegionKind == value.ModuleRegion);
                        this.SearchAndReplaceBusiness.UpdateWorkingArea(value.WorkingArea, moduleRegionData);
                    }
                    else
                        this.SearchAndReplaceBusiness.UpdateWorkingArea(value.WorkingArea, (IModuleRegionData)null);
                }
                else
                {
                    // Moving to another area turns off an active add-selection range; the property
                    // setter also clears the business flag before the business receives the new
                    // area.
                    if (this.IsAddSelectionRange)
                        this.IsAddSelectionRange = false /* other version: this.SelectedWorkingArea.WorkingArea == WorkingArea.Raster */;
                    this.SearchAndReplaceBusiness.UpdateWorkingArea(value.WorkingArea, (IModuleRegionData)null);
                }
                // After the area changes the hit counts are recalculated, and both range-possible
                // flags are re-notified because they depend on the area and the counts.
                this.UpdateSearchResultCount();
                this.OnPropertyChanged(() => this.IsAddSelectionRangePossible);
                this.OnPropertyChanged(() => this.IsAddAdditiveSelectionRangePossible);
                this.OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Toggling working-area selection passes the new value to UpdateWorkingArea before
        /// notifying.
        /// </summary>
        public bool IsWorkingAreaSelection
        {
            get => this.isWorkingAreaSelection;
            set
            {
                if (this.IsWorkingAreaSelection == value)
                    return;
                this.isWorkingAreaSelection = value;
                this.UpdateWorkingArea(value);
                this.OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// For a design-view window the merged layer data is used; any other window must implement
        /// IDocumentWindowStateDataViewModelBase, otherwise the cast throws InvalidCastException.
        /// </summary>
        public IStateDataBase StateData => !(this.DocumentWindowViewModel is IDocumentWindowDesignViewViewModel windowDesignViewViewModel) ? (
          (IDocumentWindowStateDataViewModelBase)this.DocumentWindowViewModel).StateData : windowDesignViewViewModel.MergedStateLayerData;

        /// <summary>
        /// Resolves exactly like StateData: merged layer data in a design view, the window's own
        /// state data elsewhere.
        /// </summary>
        public IStateDataBase SearchSourceStateData => !(this.DocumentWindowViewModel is IDocumentWindowDesignViewViewModel windowDesignViewViewModel) ? (
          (IDocumentWindowStateDataViewModelBase)this.DocumentWindowViewModel).StateData : windowDesignViewViewModel.MergedStateLayerData;

        /// <summary>
        /// Always the window's own state data, even in a design view. This is the object whose
        /// Changed event is subscribed while a session runs.
        /// </summary>
        public IStateDataBase SearchTargetStateData => ((IDocumentWindowStateDataViewModelBase)this.DocumentWindowViewModel).StateData;

        /// <summary>
        /// The "{1}" placeholder is always removed and double spaces collapsed, so the replace-all
        /// button never shows a count.
        /// </summary>
        public String ReplaceAllResultsCommandText =>
          this.Translation["ReplaceMatchButtonFindReplaceDialog"].ToString()
            .Replace("{1}", String.Empty).Replace("  ", " ");

        /// <summary>
        /// Inserts the exchange result count in place of "{1}", formatted with the invariant
        /// culture. At zero the placeholder is removed instead.
        /// </summary>
        public String ExchangeAllResultsCommandText
        {
            get
            {
                var t = this.Translation["ExchangeMatchButtonFindReplaceDialog"].ToString();
                if (this.FoundedExchangeResultCount != 0)
                {
                    t = t.Replace("{1}", this.FoundedExchangeResultCount.ToString(CultureInfo.InvariantCulture));
                }

                if (this.FoundedExchangeResultCount == 0)
                {
                    t = t.Replace("{1}", String.Empty);
                    // Replace handles non-overlapping pairs, so two spaces become one, while a run
                    // of three becomes two.
                    t = t.Replace("  ", " ");
                }

                return t;
            }
        }

        /// <summary>
        /// The order matters: the first item is "up" and the second "down", matching the index
        /// mapping in SelectedSearchDirectionIndex. Translations are read on each enumeration, so
        /// they follow the current language.
        /// </summary>
        public IEnumerable<String> SearchDirectionSource
        {
            get
            {
                yield return this.Translation["SearchUpItemFindReplaceDialog"].ToString();
                yield return this.Translation["SearchDownItemFindReplaceDialog"].ToString();
            }
        }

        /// <summary>
        /// Queues state-data change messages only while a session is running; messages that arrive
        /// while stopped are dropped.
        /// </summary>
        private void OnStateDataChanged(
          Object sender,
          EventArgs<StateDataChangedMessage> e)
        {
            if (!this.isRunning)
                return;
            this.stateDataChanges.Add(e.Argument);
        }

        /// <summary>
        /// Dialog hotkeys (next hit, replace and find next, replace all) are checked first and
        /// consume the key. Unmatched keys go to the table-list control and only then to the base
        /// handler, so the dialog's bindings take precedence.
        /// </summary>
        public override Boolean HandleHotKey(KeyEventArgs e)
        {

            switch (HotkeyConfiguration.GetHotKeyAction(this, e))
            {
                case HotkeyActions.Searching_MoveToNextHit:
                    this.MoveToNextHitCommand.Execute();
                    return true;
                case HotkeyActions.Searching_ReplaceAndFindNextCommand:
                    this.ReplaceAndFindNextCommand.Execute();
                    return true;
                case HotkeyActions.Searching_Replace_ReplaceAll:
                    this.ReplaceAllCommand.Execute();
                    return true;
            }

            if (((ViewModelBase)this.TableListSearchAndReplaceControlViewModel).HandleHotKey(e))
                return true;

            return base.HandleHotKey(e);
        }

        /// <summary>
        /// Tears down in a fixed order: stop a running session, drop queued changes, then detach
        /// from the state data, design-view options, transaction manager, global status and child
        /// collections before the child view models are cleaned up. The base cleanup runs last.
        /// </summary>
        public override void Cleanup()
        {
            // Interrupt returns at once when no session is running, so Cleanup can call it
            // unconditionally.
            this.Interrupt();
            this.stateDataChanges.Clear();
            if (this.SearchTargetStateData != null)
                this.SearchTargetStateData.Changed -= new EventHandler<EventArgs<StateDataChangedMessage>>(this.OnStateDataChanged);
            if (this.DocumentWindowViewModel is IDocumentWindowDesignViewViewModel windowDesignViewViewModel && windowDesignViewViewModel.VmfDesignViewOptionsViewModel != null)
                ((IVmfDesignViewBaseOptionsViewModel)windowDesignViewViewModel.VmfDesignViewOptionsViewModel).Changed -= new EventHandler<EventArgs<DesignViewOptionProperties>>(this.VmfRasterViewOptionsBaseViewModel_Changed);
            // Transaction events are detached from the ITransactionManager returned by the
            // dependency-injection factory.
            ITransactionManager instance = DependencyInjectionFactory.GetInstance<ITransactionManager>();
            instance.TransactionStarted -= new EventHandler<EventArgs<TransactionId>>(this.OnTransactionStarted);
            instance.TransactionClosed -= new EventHandler<EventArgs<TransactionId>>(this.OnTransactionClosed);
            this.searchAreaItems.ForEach<WorkingAreaItemViewModel>(itm => itm.Cleanup());
            this.searchAreaItems.Clear();
            this.SearchPatternElementOptionViewModel?.Cleanup();
            this.ReplacePatternElementOptionViewModel?.Cleanup();
            this.ExchangePatternElementOptionViewModel?.Cleanup();
            // The collection-changed handlers are removed before the option view models are
            // cleaned up, so their cleanup cannot call back into this view model.
            this.SearchOptionViewModel.ControlDataConstraints.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.OnSearchControlDataCollectionChanged);
            this.SearchOptionViewModel.NeedleDataConstraints.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.OnSearchNeedleDataCollectionChanged);
            this.ResultOptionViewModel.ControlDataConstraints.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.OnResultControlDataCollectionChanged);
            this.ResultOptionViewModel.NeedleDataConstraints.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.OnResultNeedleDataCollectionChanged);
            this.ExchangeOptionViewModel.ControlDataConstraints.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.OnExchangeControlDataCollectionChanged);
            this.ExchangeOptionViewModel.NeedleDataConstraints.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.OnExchangeNeedleDataCollectionChanged);
            this.SearchOptionViewModel.Cleanup();
            this.ResultOptionViewModel.Cleanup();
            this.ExchangeOptionViewModel.Cleanup();
            this.GlobalStatus.CurrentEdgingTypeChanged -= OnGlobalStatusEdgingTypeChanged;
            this.ActiveDocumentWindowTitleControlViewModel.Cleanup();
            base.Cleanup();
        }

        /// <summary>
        /// Ends a running session; a second call does nothing because isRunning is already false.
        /// </summary>
        public void Interrupt()
        {
            if (!this.isRunning)
                return;
            // The Changed handler is removed before the business layer is interrupted, so changes
            // raised while stopping are not queued even though isRunning is still true at that
            // point.
            if (this.SearchTargetStateData != null)
                this.SearchTargetStateData.Changed -= new EventHandler<EventArgs<StateDataChangedMessage>>(this.OnStateDataChanged);
            this.SearchAndReplaceBusiness.Interrupt();
            this.SearchTargetStateData?.UpdateTransactionClient();
            this.isRunning = false;
            // The current tab selections and the additive-search flag are recorded in the was*
            // fields when the session stops.
            this.wasReplaceTabSelected = this.IsReplaceTabSelected;
            this.wasExchangeTabSelected = this.IsExchangeTabSelected;
            this.wasReplacePatternElementTabSelected = this.IsReplacePatternElementTabSelected;
            this.wasExchangePatternElementTabSelected = this.IsExchangePatternElementTabSelected;
            this.wasNormalSearchTabSelected = this.IsNormalSearchTabSelected;
            this.wasPatternSearchTabSelected = this.IsPatternSearchTabSelected;
            this.wasAdditiveSearchSelected = this.AddSearchSelectionAdditive;
        }

        /// <summary>
        /// Child view models refresh first, then OnAllPropertiesChanged makes bindings re-read
        /// every translated label, including the hit texts and SearchDirectionSource. The
        /// null-conditional calls allow this to run before those children exist.
        /// </summary>
        public override void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            this.searchAreaItems?.ForEach<WorkingAreaItemViewModel>(itm => itm.OnLanguageChanged());
            this.SearchOptionViewModel?.OnLanguageChanged();
            this.ResultOptionViewModel?.OnLanguageChanged();
            this.ExchangeOptionViewModel?.OnLanguageChanged();
            ((ViewModelBase)this.TableListSearchAndReplaceControlViewModel)?.OnLanguageChanged();
            this.OnAllPropertiesChanged();
        }

        /// <summary>
        /// Starts a session unless one is already running. It subscribes to target changes, resumes
        /// the business layer, then marks itself running.
        /// </summary>
        public void Proceed()
        {
            if (this.isRunning)
                return;
            // SearchTargetStateData is dereferenced without a null check here, so a target must
            // exist before Proceed is called.
            this.SearchTargetStateData.Changed += new EventHandler<EventArgs<StateDataChangedMessage>>(this.OnStateDataChanged);
            this.SearchAndReplaceBusiness.Proceed();
            // isRunning becomes true only after the business layer has resumed, so changes raised
            // inside SearchAndReplaceBusiness.Proceed are dropped by OnStateDataChanged.
            this.isRunning = true;
            this.UpdateUsedFlags((StateDataChangedMessage?)null);
            this.UpdateTabSelection();
        }

        /// <summary>
        /// Picks the module region for a knitting-element selection. It starts at
        /// RegionStandardLeft, switches to the Region1x1L1 pair when a technology is set, and lets
        /// a KwLayer of L0 or L1 override that because it is checked later. MirrorKind.Mirrored
        /// selects the Right region of each pair.
        /// </summary>
        internal static ModuleRegionKind GetCurrentKnittingElementRegion(
          KnittingElementSelectionItemViewModel knittingActionSelectionItemViewModel)
        {
            var currentKnittingElementRegion = ModuleRegionKind.RegionStandardLeft;
            if (knittingActionSelectionItemViewModel.KnittingTechnology.HasValue)
            {
                if (false /* other version: knittingActionSelectionItemViewModel.KnittingTechnology == KnittingTechnology.Default */)
                {
                    currentKnittingElementRegion = ModuleRegionKind.RegionStandardLeft;
                    if (knittingActionSelectionItemViewModel.MirrorKind == MirrorKind.Mirrored)
                        currentKnittingElementRegion = ModuleRegionKind.RegionStandardRight;
                }
                else
                {
                    currentKnittingElementRegion = ModuleRegionKind.Region1x1L1Left;
                    if (knittingActionSelectionItemViewModel.MirrorKind == MirrorKind.Mirrored)
                        currentKnittingElementRegion = ModuleRegionKind.Region1x1L1Right;
                }
            }
            // A KwLayer other than L0 or L1 keeps whichever region was chosen above.
            if (knittingActionSelectionItemViewModel.KwLayer.HasValue)
            {
                if (knittingActionSelectionItemViewModel.KwLayer == KwLayer.L0)
                {
                    currentKnittingElementRegion = ModuleRegionKind.RegionKwL0Left;
                    if (knittingActionSelectionItemViewModel.MirrorKind == MirrorKind.Mirrored)
                        currentKnittingElementRegion = ModuleRegionKind.RegionKwL0Right;
                }
                else if (knittingActionSelectionItemViewModel.KwLayer == KwLayer.L1)
                {
                    currentKnittingElementRegion = ModuleRegionKind.RegionKwL1Left;
                    if (knittingActionSelectionItemViewModel.MirrorKind == MirrorKind.Mirrored)
                        currentKnittingElementRegion = ModuleRegionKind.RegionKwL1Right;
                }
            }
            // Falls back to the module's first region when the chosen one is absent. Example:
            // KwLayer L1 with Mirrored gives RegionKwL1Right; a module without it returns its
            // first region, or the enum's default value when it has no regions.
            return knittingActionSelectionItemViewModel.ModuleViewModelBase.Regions.Contains(currentKnittingElementRegion) ? currentKnittingElementRegion : knittingActionSelectionItemViewModel.ModuleViewModelBase.Regions.FirstOrDefault();
        }
    }
}
