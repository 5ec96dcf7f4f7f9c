/*
 * Shows and edits the colour sequence of one jacquard table item, building one container view
 * model per colour. WorkMode decides whether the list holds sequence 1 or sequence 2, and it also
 * sets which sort index orders the collection view. Assigning CurrentItem2, from the constructor
 * or from Update2, moves the event subscriptions to the new item, rebuilds the list and marks the
 * relief colour. New colours come from the shared colour selection: a picked key is first
 * trial-added to the result of PhxClone and checked for errors, then added to the real item inside
 * a transaction. Drag and drop renumbers the active sequence, pushes the change into the affected
 * patterns and reports which colour arrangements use this jacquard.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows.Data;
using System.Windows.Threading;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Stitch;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using BindingBase = Phx.Components.UI.BasicControls.BaseClasses.BindingBase;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.Helpers.DragDrop;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.VmControls.Common.NewColorSelection;
using Phx.Components.UI.VmControls.Common.Tables.Jacquard;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Extensions;

namespace Phx.Components.UI.VmControls.Common.JacquardColorSequence
{
    public class JacquardColorSequenceViewModel : BindingBase, ICleanup
    {
        /// <summary>
        /// A single picker instance that every caller reuses; RequestColorSelection clears its
        /// hidden colours and handlers before each use, and Cleanup releases it.
        /// </summary>
        private readonly ColorSelectionViewModel colorSelection;
        /// <summary>
        /// Null until UpdateColorsOutOfSelection first runs. After that it is never null, because
        /// that method turns null input into an empty list.
        /// </summary>
        private List<Key16> colorsOutOfSelection;
        /// <summary>
        /// Change this only through CurrentItem2, so that the event subscriptions follow the item.
        /// </summary>
        private ITableItemRefJacquard currentItem2;
        private bool isSecondColorSequenceInUse;
        private bool isVisibleStitchLength = true;

        /// <summary>
        /// Backs JacquardColorCollectionView. UpdateColorSequence rebuilds it from scratch, and
        /// every item is cleaned up before it is removed.
        /// </summary>
        private ObservableCollection<JacquardColorSequenceContainerItemViewModel> JacquardColorItems { get; } =
            new ObservableCollection<JacquardColorSequenceContainerItemViewModel>();

        /// <summary>
        /// Order matters here: JacquardBusiness is initialised and the collection view is created
        /// before CurrentItem2 is set last, because that setter fills JacquardColorItems and
        /// computes the relief. If the presenter is neither pattern project data nor element data,
        /// Init is never called.
        /// </summary>
        public JacquardColorSequenceViewModel(IPatternProjectDataViewModel patternProjectDataViewModel,
            ITableRefJacquard jacTable, ITableItemRefJacquard jacTableItem,
            JacquardColorSequenceControlMode jacquardColorSequenceControlMode)
        {
            DropCommand = new ActionCommand<DropParameter>(OnDropCommandExecute);
            PatternProjectViewModel = patternProjectDataViewModel;
            WorkMode = jacquardColorSequenceControlMode;
            JacquardBusiness = DependencyInjectionFactory.GetInstance<ICreateDesignJacquard>();
            switch (jacTable.Presenter)
            {
                case IPatternProjectData patternProjectData:
                    // Takes the design state of the first single pattern across all orders. If
                    // PatternCollection is null, the whole chain short-circuits and Init receives
                    // null.
                    JacquardBusiness.Init(patternProjectData.PatternCollection?.Orders.SelectMany(a => a.SinglePatterns)
                        .Select(a => a.DesignState).FirstOrDefault());
                    break;
                case IPatternElementData element:
                    JacquardBusiness.Init(element.StateData);
                    break;
            }

            ColorViewModel = PatternProjectViewModel.TableColorViewModel;
            // Used only to name the sort properties in the lambdas passed to Property.NameOf.
            JacquardColorSequenceContainerItemViewModel dummyJacquardColorSequenceItem = null;
            JacquardColorCollectionView = new ListCollectionView(JacquardColorItems);
            // In second-sequence mode the view sorts by the sequence 2 index, otherwise by the
            // sequence 1 index. Where live sorting is supported, an item is re-sorted when its
            // index changes, without a full Refresh.
            if (WorkMode == JacquardColorSequenceControlMode.SecondColorSequence)
            {
                var sortDescription = new SortDescription(Property.NameOf(() => dummyJacquardColorSequenceItem.SortIndexSequence2),
                    ListSortDirection.Ascending);
                JacquardColorCollectionView.SortDescriptions.Add(sortDescription);
                if (JacquardColorCollectionView.CanChangeLiveSorting)
                {
                    JacquardColorCollectionView.LiveSortingProperties.Add(
                        Property.NameOf(() => dummyJacquardColorSequenceItem.SortIndexSequence2));
                    JacquardColorCollectionView.IsLiveSorting = true;
                }
            }
            else
            {
                var sortDescription = new SortDescription(Property.NameOf(() => dummyJacquardColorSequenceItem.SortIndexSequence1),
                    ListSortDirection.Ascending);
                JacquardColorCollectionView.SortDescriptions.Add(sortDescription);
                if (JacquardColorCollectionView.CanChangeLiveSorting)
                {
                    JacquardColorCollectionView.LiveSortingProperties.Add(
                        Property.NameOf(() => dummyJacquardColorSequenceItem.SortIndexSequence1));
                    JacquardColorCollectionView.IsLiveSorting = true;
                }
            }

            // The empty colour is hidden, and sub colours and palette commands are disabled, so a
            // pick always yields a concrete colour key.
            colorSelection = new ColorSelectionViewModel
            {
                ShowYarnColor = true,
                ShowMagazineColor = true,
                ShowTechnicalColor = true,
                ShowYarnCarrierColor = true,
                ShowPlatingColor = true,
                ShowEmptyColor = false,
                CanCreateSubColors = false,
                CanSelectSubColors = false,
                ShowColorPaletteCommands = false
            };
            if (false /* PatternProjectViewModel.ProjectKind == PatternProjectKind.JacquardTable (other version) */)
            {
                colorSelection.ShowMagazineColor = false;
                colorSelection.ShowTechnicalColor = false;
                colorSelection.ShowYarnCarrierColor = false;
                colorSelection.ShowPlatingColor = false;
            }

            colorSelection.Init(PatternProjectViewModel);
            // Goes through the setter, which subscribes to the item and builds the initial list.
            CurrentItem2 = jacTableItem;
        }

        /// <summary>
        /// Holds null until UpdateColorsOutOfSelection has been called.
        /// </summary>
        public IEnumerable<Key16> ColorsOutOfSelection => colorsOutOfSelection;

        /// <summary>
        /// Colours can always be added (the usage that blocked further colours is another version's).
        /// </summary>
        public bool CanAddAdditionalColors =>
            true /* ColorUsage != JacquardUseColors.OnlyOneColorWithBackground (other version) */;

        /// <summary>
        /// The items are re-translated first, then bindings on Translation are notified.
        /// </summary>
        public void OnLanguageChanged()
        {
            JacquardColorItems.ForEach(itm => itm.ChangeLanguage());
            OnPropertyChanged(() => Translation);
        }

        public JacquardUseColors ColorUsage
        {
            // Without a current item, usage reads as the first usage and writes are ignored.
            get => CurrentItem2?.ColorUsage ?? default(JacquardUseColors) /* JacquardUseColors.OnlyOneColor (other version) */;
            set
            {
                // Compares through the getter, so with no current item every write returns early.
                if (ColorUsage == value || CurrentItem2 == null)
                {
                    return;
                }

                CurrentItem2.ColorUsage = value;
                OnAutoPropertyChanged();
                // CanAddAdditionalColors is raised together with usage changes, so bindings
                // refresh as a pair; the item's ColorUsage event does the same.
                OnPropertyChanged(() => CanAddAdditionalColors);
            }
        }

        public ITableColorViewModel ColorViewModel { get; }

        /// <summary>
        /// There is no equality check, so assigning the same item again still re-subscribes and
        /// rebuilds the list. Handlers are detached from the old item before the field is
        /// overwritten; otherwise the replaced item would keep triggering rebuilds of this list.
        /// </summary>
        [CanBeNull]
        public ITableItemRefJacquard CurrentItem2
        {
            get => currentItem2;
            set
            {
                if (CurrentItem2 != null)
                {
                    CurrentItem2.TableItemChanged -= OnCurrentItemChanged;
                    CurrentItem2.ItemsCollectionChanged -= OnCurrentItemChanged;
                }

                currentItem2 = value;
                if (CurrentItem2 != null)
                {
                    CurrentItem2.TableItemChanged += OnCurrentItemChanged;
                    CurrentItem2.ItemsCollectionChanged += OnCurrentItemChanged;
                    // Only a non-null item updates this flag; assigning null keeps the previous
                    // value.
                    IsSecondColorSequenceInUse = CurrentItem2.UseSecondColorSequence;
                }

                // UpdateColorSequence already calls UpdateRelief when an item is present, so
                // relief is computed twice in that case.
                UpdateColorSequence();
                UpdateRelief();
                OnAutoPropertyChanged();
            }
        }

        public ActionCommand<DropParameter> DropCommand { get; }

        /// <summary>
        /// The getter and setter use the isVisibleStitchLength field, which starts as true;
        /// notification fires only on a real change.
        /// </summary>
        public bool IsShowStitchLength
        {
            get => isVisibleStitchLength;
            set
            {
                if (isVisibleStitchLength != value)
                {
                    isVisibleStitchLength = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// The colour icon is hidden in both drawing modes and in second-sequence mode.
        /// </summary>
        public bool IsVisibleColorIcon =>
            WorkMode != JacquardColorSequenceControlMode.DrawWithJaquardColor &&
            WorkMode != JacquardColorSequenceControlMode.DrawWithJaquard &&
            WorkMode != JacquardColorSequenceControlMode.SecondColorSequence;

        /// <summary>
        /// The context menu is shown in the same modes as the new-colour control; neither appears
        /// in second-sequence mode.
        /// </summary>
        public bool IsVisibleContextMenu =>
            WorkMode == JacquardColorSequenceControlMode.DrawWithJaquardColor ||
            WorkMode == JacquardColorSequenceControlMode.DrawWithJaquard ||
            WorkMode == JacquardColorSequenceControlMode.FirstColorSequence;

        public bool IsVisibleNewColor =>
            WorkMode == JacquardColorSequenceControlMode.DrawWithJaquardColor ||
            WorkMode == JacquardColorSequenceControlMode.DrawWithJaquard ||
            WorkMode == JacquardColorSequenceControlMode.FirstColorSequence;


        /// <summary>
        /// Set from the item's UseSecondColorSequence each time a non-null item is assigned; item
        /// change events do not refresh it here.
        /// </summary>
        public bool IsSecondColorSequenceInUse
        {
            get => isSecondColorSequenceInUse;
            set
            {
                if (IsSecondColorSequenceInUse != value)
                {
                    isSecondColorSequenceInUse = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public ICreateDesignJacquard JacquardBusiness { get; set; }

        public ListCollectionView JacquardColorCollectionView { get; }

        /// <summary>
        /// Every read resets the shared picker, hides all colour keys already listed and clears the
        /// selection, then hooks OnColorSelectionChanged. RequestColorSelection first drops earlier
        /// handlers, so repeated reads leave only one subscription.
        /// </summary>
        public ColorSelectionViewModel NewColorSelection
        {
            get
            {
                ColorSelectionViewModel colorSelectionViewModel = RequestColorSelection();
                var hiddenColors = new List<Key16>();
                hiddenColors.AddRange(JacquardColorItems.Select(itm => itm.JacquardColorItemRef.ColorKey));
                colorSelectionViewModel.HiddenColors = hiddenColors;
                colorSelectionViewModel.SelectedKey = Key16.Empty;
                colorSelectionViewModel.SelectedColorChanged += this.OnColorSelectionChanged;
                return colorSelectionViewModel;
            }
        }

        public IPatternProjectDataViewModel PatternProjectViewModel { get; set; }

        public JacquardColorSequenceControlMode WorkMode { get; }

        /// <summary>
        /// The items are cleaned up and removed, the picker's handlers are dropped, and the current
        /// item is detached, so none of its events reach this instance afterwards.
        /// </summary>
        public void Cleanup()
        {
            JacquardColorItems.ForEach(itm => itm.Cleanup());
            JacquardColorItems.Clear();
            colorSelection.ClearSelectedColorChangedEventHandlers();
            colorSelection.Cleanup();
            if (CurrentItem2 != null)
            {
                CurrentItem2.TableItemChanged -= OnCurrentItemChanged;
                CurrentItem2.ItemsCollectionChanged -= OnCurrentItemChanged;
            }
        }

        /// <summary>
        /// Same effect as assigning CurrentItem2, including the full rebuild.
        /// </summary>
        public void Update2(ITableItemRefJacquard jacquardItemViewModel)
        {
            CurrentItem2 = jacquardItemViewModel;
        }

        /// <summary>
        /// The list is stored before the items refresh, so each item sees the new set; null becomes
        /// an empty list.
        /// </summary>
        public void UpdateColorsOutOfSelection(IEnumerable<Key16> selectedColors)
        {
            if (selectedColors == null)
            {
                selectedColors = new List<Key16>();
            }

            colorsOutOfSelection = selectedColors.ToList();
            JacquardColorItems.ForEach(itm => itm.UpdateColorsOutOfSelection());
        }

        /// <summary>
        /// Only colours a user added can be removed.
        /// </summary>
        internal static bool CanRemoveColorSequence(JacquardColorSequenceContainerItemViewModel item)
        {
            return item.IsColorAddedByUser;
        }

        /// <summary>
        /// Nothing happens without a current item. The view model is cleaned up and removed only if
        /// the data item reports a successful removal, all within the DeleteJacquardColor
        /// transaction.
        /// </summary>
        internal void RemoveColorSequence(JacquardColorSequenceContainerItemViewModel item)
        {
            if (CurrentItem2 != null)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.DeleteJacquardColor, () =>
                {
                    if (CurrentItem2.RemoveJacquardColorItem(item.JacquardColorItemRef))
                    {
                        item.Cleanup();
                        JacquardColorItems.Remove(item);
                    }
                });
            }
        }

        /// <summary>
        /// Returns the shared instance with no hidden colours and no handlers, so a caller can
        /// never inherit another caller's subscription.
        /// </summary>
        internal ColorSelectionViewModel RequestColorSelection()
        {
            colorSelection.HiddenColors = new List<Key16>();
            colorSelection.ClearSelectedColorChangedEventHandlers();
            return colorSelection;
        }

        /// <summary>
        /// Calls from a background thread are re-run synchronously on the UI dispatcher, because
        /// JacquardColorItems feeds a ListCollectionView. Old view models are cleaned up and the
        /// list is emptied even when there is no current item.
        /// </summary>
        internal void UpdateColorSequence()
        {
            if (!ApplicationSettings.UIDispatcher.CheckAccess())
            {
                ApplicationSettings.UIDispatcher.Invoke(DispatcherPriority.Normal, new Action(UpdateColorSequence));
                return;
            }

            JacquardColorItems.ForEach(itm => itm.Cleanup());
            JacquardColorItems.Clear();
            if (CurrentItem2 != null)
            {
                IEnumerable<IJacquardColorItemRef> colorSequence = null;
                // Both drawing modes and first-sequence mode read sequence 1, and second-sequence
                // mode reads sequence 2. Any other mode leaves colorSequence null, so the list
                // stays empty.
                switch (WorkMode)
                {
                    case JacquardColorSequenceControlMode.FirstColorSequence:
                    case JacquardColorSequenceControlMode.DrawWithJaquard:
                    case JacquardColorSequenceControlMode.DrawWithJaquardColor:
                        colorSequence = CurrentItem2.ColorSequence1Items;
                        break;
                    case JacquardColorSequenceControlMode.SecondColorSequence:
                        colorSequence = CurrentItem2.ColorSequence2Items;
                        break;
                }

                if (colorSequence != null)
                {
                    foreach (IJacquardColorItemRef jacquardColorItemRef in colorSequence)
                    {
                        var itm = new JacquardColorSequenceContainerItemViewModel(this, CurrentItem2,
                            jacquardColorItemRef);
                        JacquardColorItems.Add(itm);
                    }
                }

                UpdateRelief();
            }
        }

        /// <summary>
        /// Empty keys and a missing current item are ignored. When the item belongs to a table, the
        /// colour is first added to the result of PhxClone and the error state is checked. On an
        /// error a message is shown and the method returns before the current item is touched.
        /// </summary>
        private void OnColorSelectionChanged(object sender, EventArgs<Key16> e)
        {
            if (CurrentItem2 != null)
            {
                if (!e.Argument.Equals(Key16.Empty))
                {
                    if (CurrentItem2.Table != null)
                    {
                        ITableItemRefJacquard tableRef = CurrentItem2.PhxClone();
                        IJacquardColorItemRef jacquardColorItem = tableRef.CreateJacquardColorItem();
                        jacquardColorItem.ColorKey = e.Argument;
                        jacquardColorItem.IsColorAddedByUser = true;
                        // The new colour goes after the highest sequence 1 index in the list: with
                        // indexes 0, 1 and 3 it gets 4, and in an empty list it gets 1. The
                        // maximum always reads SortIndexSequence1, even in second-sequence mode.
                        int sortIndex = 1;
                        if (JacquardColorItems.Any())
                        {
                            sortIndex = JacquardColorItems.Max(itm => itm.JacquardColorItemRef.SortIndexSequence1) + 1;
                        }

                        jacquardColorItem.SortIndexSequence1 = sortIndex;
                        // When the second sequence is in use, the new colour takes the same
                        // position there as in sequence 1.
                        if (CurrentItem2.UseSecondColorSequence)
                        {
                            jacquardColorItem.SortIndexSequence2 = jacquardColorItem.SortIndexSequence1;
                        }

                        tableRef.AddJacquardColorItem(jacquardColorItem);
                        JacquardErrorState errorState = tableRef.GetErrorState(PatternProjectViewModel);
                        if (errorState != JacquardErrorState.NoError)
                        {
                            PhxMessageBox.Show(errorState.GetErrorStateText(Translation, JacquardBusiness),
                                Translation["JacquardTable_MessageBoxCaption_ChangeNotPossible"].ToString());
                            return;
                        }
                    }

                    // The real item is built the same way as the trial item, so that it gets the
                    // index the check accepted.
                    IJacquardColorItemRef newJacquardColorItem = CurrentItem2.CreateJacquardColorItem();
                    newJacquardColorItem.ColorKey = e.Argument;
                    newJacquardColorItem.IsColorAddedByUser = true;
                    var sortIndex1 = 1;
                    if (JacquardColorItems.Any())
                    {
                        sortIndex1 = JacquardColorItems.Max(itm => itm.JacquardColorItemRef.SortIndexSequence1) + 1;
                    }

                    newJacquardColorItem.SortIndexSequence1 = sortIndex1;
                    if (CurrentItem2.UseSecondColorSequence)
                    {
                        newJacquardColorItem.SortIndexSequence2 = newJacquardColorItem.SortIndexSequence1;
                    }

                    // A bare item takes the colour directly, with no transaction and no jacquard
                    // update.
                    if (CurrentItem2.IsBare)
                    {
                        CurrentItem2.AddJacquardColorItem(newJacquardColorItem);
                    }
                    else
                    {
                        TransactionManagerHelper.UseTransaction(TransactionId.PatternJacquardChange, () =>
                        {
                            // For a sub item the colour is not added to the sub item itself. A
                            // copy goes to the main item, found in the table under the key built
                            // from MainIndex, and the jacquard is updated from that main item.
                            if (CurrentItem2.IsSubItem)
                            {
                                if (CurrentItem2.Table is ITableRefJacquard mainTableRef)
                                {
                                    Key16 mainKey = CurrentItem2.Key.CreateJacquardKey(CurrentItem2.MainIndex);
                                    ITableItemRefJacquard mainTableItemRef = mainTableRef[mainKey];

                                    IJacquardColorItemRef mainNewJacquardColorItem =
                                        mainTableItemRef.CreateJacquardColorItem();
                                    newJacquardColorItem.CopyTo(mainNewJacquardColorItem);
                                    mainTableItemRef.AddJacquardColorItem(mainNewJacquardColorItem);
                                    JacquardBusiness.UpdateJacquard(mainTableItemRef,
                                        default(TableItemRefJacquardProperties) /* TableItemRefJacquardProperties.AllColorItemsChanged (other version) */);
                                }
                            }
                            else
                            {
                                CurrentItem2.AddJacquardColorItem(newJacquardColorItem);
                                JacquardBusiness.UpdateJacquard(CurrentItem2,
                                    default(TableItemRefJacquardProperties) /* TableItemRefJacquardProperties.AllColorItemsChanged (other version) */);
                            }
                        });
                    }

                    // Recomputes relief, because the colour count that decides the relief index
                    // may have changed.
                    UpdateRelief();
                }
            }
        }

        /// <summary>
        /// Rebuilds only for events raised by the current item; any other sender is ignored.
        /// </summary>
        private void OnCurrentItemChanged(object sender, EventArgs<JacquardColorItemsCollectionChangeType, IJacquardColorItemRef> e)
        {
            if (CurrentItem2 == sender) UpdateColorSequence();
        }

        /// <summary>
        /// Only colour usage and relief index changes are handled; other property changes are
        /// ignored.
        /// </summary>
        private void OnCurrentItemChanged(object sender, EventArgs<TableItemRefJacquardProperties> e)
        {
            switch (e.Argument)
            {
                case TableItemRefJacquardProperties.ColorUsage:
                    OnPropertyChanged(() => ColorUsage);
                    OnPropertyChanged(() => CanAddAdditionalColors);
                    break;
                // case TableItemRefJacquardProperties.ColorItemSortIndex1Changed: (other version)
                //     UpdateRelief();
                //     break;
                case TableItemRefJacquardProperties.IndexOfReliefColor:
                    UpdateRelief();
                    break;
                // case TableItemRefJacquardProperties.AllColorItemsChanged: (other version)
                //     if (WorkMode == JacquardColorSequenceControlMode.SecondColorSequence &&
                //         CurrentItem2 != null &&
                //         CurrentItem2.UseSecondColorSequence)
                //     {
                //         // In second-sequence mode, a full colour change resets sequence 2 to the
                //         // order of sequence 1 and then rebuilds the list.
                //         foreach (var itemRef in CurrentItem2.ColorSequence1Items)
                //         {
                //             itemRef.SortIndexSequence2 = itemRef.SortIndexSequence1;
                //         }

                //         UpdateColorSequence();
                //         UpdateRelief();
                //     }

                //     break;
            }
        }

        /// <summary>
        /// The drop is ignored unless there is a current item and both source and target are colour
        /// container view models.
        /// </summary>
        private void OnDropCommandExecute(DropParameter dragAndDropData)
        {
            if (CurrentItem2 == null ||
                dragAndDropData.SourceItem == null ||
                dragAndDropData.TargetItem == null ||
                !(dragAndDropData.SourceItem is JacquardColorSequenceContainerItemViewModel sourceItemViewModel) ||
                !(dragAndDropData.TargetItem is JacquardColorSequenceContainerItemViewModel targetItemViewModel))
            {
                return;
            }


            // Each mode renumbers only its own sequence, and nothing changes when source and
            // target already share an index.
            if (WorkMode == JacquardColorSequenceControlMode.SecondColorSequence)
            {
                if (sourceItemViewModel.SortIndexSequence2 != targetItemViewModel.SortIndexSequence2)
                {
                    // The using declaration keeps the transaction open until the end of this
                    // block, so renumbering and the pattern update form one unit.
                    using var _ = new TransactionUnit(TransactionId.PatternJacquardSecondColorSequenceChanged);

                    List<JacquardColorSequenceContainerItemViewModel> sortedViewModels =
                        JacquardColorItems.ToArray().OrderBy(itm => itm.SortIndexSequence2).ToList();
                    sortedViewModels.Remove(sourceItemViewModel);
                    // The target's sort index is used as a list position. For indexes 0 to 3 (A,
                    // B, C, D), dragging A onto C removes A, inserts it at Min(2, 3) = 2 and gives
                    // B, C, A, D. The Min and Max calls clamp a position outside the shortened
                    // list.
                    int insertIndex = Math.Min(targetItemViewModel.SortIndexSequence2, sortedViewModels.Count);
                    insertIndex = Math.Max(0, insertIndex);
                    sortedViewModels.Insert(insertIndex, sourceItemViewModel);

                    // Every item is renumbered from 0 to n-1, so gaps or duplicates left by
                    // earlier additions disappear.
                    for (int i = sortedViewModels.Count - 1; i >= 0; --i)
                    {
                        sortedViewModels[i].SortIndexSequence2 = i;
                    }

                    // Re-sorts the view now, even where live sorting is unavailable.
                    JacquardColorCollectionView.Refresh();
                    // Only the state JacquardBusiness currently holds is updated for sequence 2.
                    JacquardBusiness.UpdateJacquardInPattern(CurrentItem2.Key);
                    PublishMessage();
                    UpdateRelief();
                }
            }
            else
            {
                if (sourceItemViewModel.SortIndexSequence1 != targetItemViewModel.SortIndexSequence1)
                {
                    using var _ = new TransactionUnit(TransactionId.PatternJacquardFirstColorSequenceChanged);
                    List<JacquardColorSequenceContainerItemViewModel> sortedViewModels =
                        JacquardColorItems.OrderBy(itm => itm.SortIndexSequence1).ToList();
                    sortedViewModels.Remove(sourceItemViewModel);
                    int insertIndex = Math.Min(targetItemViewModel.SortIndexSequence1, sortedViewModels.Count);
                    insertIndex = Math.Max(0, insertIndex);
                    sortedViewModels.Insert(insertIndex, sourceItemViewModel);

                    // The same renumbering as for sequence 2, giving indexes 0 to n-1.
                    for (ushort i = 0; i < sortedViewModels.Count; ++i)
                    {
                        sortedViewModels[i].SortIndexSequence1 = i;
                    }

                    JacquardColorCollectionView.Refresh();

                    // Each state with this jacquard in its needle area is loaded into
                    // JacquardBusiness in turn and updated. Afterwards JacquardBusiness stays
                    // initialised with the last state processed, not the one set in the
                    // constructor.
                    IStateDataBase[] statesWithJacquardInNeedleArea =
                        JacquardBusiness.GetStatesWithJacquardInNeedleArea(CurrentItem2.Key);
                    foreach (IDesignStateData designStateData in statesWithJacquardInNeedleArea.OfType<IDesignStateData>())
                    {
                        JacquardBusiness.Init(designStateData);
                        JacquardBusiness.UpdateJacquardInPattern(CurrentItem2.Key);
                    }

                    foreach (IPatternElementStateData patternElementStateData in statesWithJacquardInNeedleArea.OfType<IPatternElementStateData>())
                    {
                        JacquardBusiness.Init(patternElementStateData);
                        JacquardBusiness.UpdateJacquardInPattern(CurrentItem2.Key);
                    }

                    PublishMessage();
                    UpdateRelief();
                }
            }
        }

        /// <summary>
        /// Lists the names of the colour arrangement elements whose state data uses this jacquard
        /// key. Nothing is shown when none do or when there is no current item.
        /// </summary>
        private void PublishMessage()
        {
            if (CurrentItem2 == null)
            {
                return;
            }

            IColorArrangementLocalViewModel[] patternElementsWithJacquard =
                PatternProjectViewModel.ColorArrangementCollectionViewModel.Collection
                    .Where(itm =>
                        itm.StateData.UsedInformation.IsTableKeyUsed(TableKind.Jacquard, CurrentItem2.Key))
                    .ToArray();

            if (patternElementsWithJacquard.Any())
            {
                var sb = new StringBuilder();
                sb.AppendLine(Translation["OutputMessage_ChangeJacquardColor_JacquardInCa"].ToString());
                foreach (var itm in patternElementsWithJacquard)
                {
                    sb.AppendLine($"- {itm.MetaDataViewModel.Name}");
                }

                PhxMessageBox.Show(sb.ToString());
            }
        }

        /// <summary>
        /// Every relief flag is cleared first. A non-negative relief index is then moved to the
        /// last position of sequence 1: with 5 colours it becomes 4, and with 0 colours it becomes
        /// -1, which no item matches. A negative index stays as it is, so no item is marked.
        /// </summary>
        private void UpdateRelief()
        {
            if (CurrentItem2 != null)
            {
                JacquardColorItems.ForEach(itm => itm.IsRelief = false);
                if (CurrentItem2.IndexOfReliefColor >= 0)
                {
                    int countColorSequence1 = CurrentItem2.ColorSequence1Items.ToArray().Length;
                    CurrentItem2.IndexOfReliefColor = countColorSequence1 - 1;
                }

                // Both branches match on the sequence 1 index, so the same colour is marked in
                // either mode.
                if (WorkMode != JacquardColorSequenceControlMode.SecondColorSequence)
                {
                    JacquardColorSequenceContainerItemViewModel reliefItem = JacquardColorItems.FirstOrDefault(itm =>
                        itm.JacquardColorItemRef.SortIndexSequence1 == CurrentItem2.IndexOfReliefColor);
                    if (reliefItem != null)
                    {
                        reliefItem.IsRelief = true;
                    }
                }
                else
                {
                    JacquardColorSequenceContainerItemViewModel reliefItem = JacquardColorItems.FirstOrDefault(itm =>
                        itm.JacquardColorItemRef.SortIndexSequence1 == CurrentItem2.IndexOfReliefColor);
                    if (reliefItem != null)
                    {
                        reliefItem.IsRelief = true;
                    }
                }
            }
        }
    }
}
