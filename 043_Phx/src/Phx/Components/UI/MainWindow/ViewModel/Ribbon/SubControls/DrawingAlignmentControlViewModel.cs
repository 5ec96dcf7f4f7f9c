using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.SubControls;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using System.Windows.Threading;

namespace Phx.Components.UI.MainWindow.ViewModel.Ribbon.SubControls
{
    /// <summary>
    ///     View Model: control for <see cref="ModifyDrawingAlignmentControl" /> with contextual ribbon alignment commands
    /// </summary>
    public class DrawingAlignmentControlViewModel : BindingBase, ICleanup
    {
        /// <summary>
        /// Holds one alignment object per design state, so switching to another pattern and back
        /// keeps that pattern's last alignment. The dictionary is cleared when no pattern is
        /// current.
        /// </summary>
        private readonly IDictionary<IDesignStateData, IStateAlignment> dictStateAlignment = new Dictionary<IDesignStateData, IStateAlignment>();

        private IStateAlignment currentAlignmentBusiness;

        private IDesignStateData currentState;

        private bool isEnabledStateAlignmentColorLeftCommand;

        private bool isEnabledStateAlignmentColorRightCommand;

        private bool isEnabledStateAlignmentSelectionLeftCommand;

        private bool isEnabledStateAlignmentSelectionRightCommand;

        private bool isEnabledStateAlignmentShapeSymbolCommand;

        /// <summary>
        ///     Colors (both left and right) align to this, contain GUIDs for back-translation
        /// </summary>
        public ObservableCollection<AlignmentColorElementItem> StateAlignmentColorsLeft { get; set; } = new();

        /// <summary>
        ///     Colors (both left and right) align to this, contain GUIDs for back-translation
        /// </summary>
        public ObservableCollection<AlignmentColorElementItem> StateAlignmentColorsRight { get; set; } = new();

        /// <summary>
        ///     The controls of the ribbon group get child control view models which are needed to execute commands etc.
        /// </summary>
        /// <param name="parentViewModel">The parent view model.</param>
        public DrawingAlignmentControlViewModel(RibbonViewModelBase parentViewModel)
        {
            ParentViewModel = parentViewModel;

            IPatternProjectDataViewModel patternProjectData = ParentViewModel.ParentViewModel.PatternProjectDataViewModel;
            PatternCollectionViewModel = patternProjectData.PatternCollectionViewModel;

            // With no pattern collection, no commands are created and no events are subscribed.
            if (PatternCollectionViewModel == null)
                return;

            PatternCollectionViewModel.CurrentSinglePatternChanged += PatternDataViewModel_CurrentSinglePatternChanged;
            // Runs the handler once by hand so the pattern that is already current is picked up.
            // The event only fires on later changes.
            PatternDataViewModel_CurrentSinglePatternChanged(this, new EventArgs<ISinglePatternDataViewModel>(PatternCollectionViewModel.CurrentSinglePatternDataViewModel));

            ColorViewModel = patternProjectData.TableColorViewModel;

            // Each list starts with one item built from the first colour table entry. The left and
            // right items differ only in their side flag.
            ITableItemColorViewModel colorItemViewModelByKey = ColorViewModel.Items.FirstOrDefault();
            AlignmentColorElementItem itemLeft = CreateAlignmentColorElementItem(colorItemViewModelByKey, true);
            AlignmentColorElementItem itemRight = CreateAlignmentColorElementItem(colorItemViewModelByKey, false);

            StateAlignmentColorsLeft.Add(itemLeft);
            StateAlignmentColorsRight.Add(itemRight);

            // Enabled states are computed again after both colour lists are filled. The call made
            // through SetState above ran while the lists were still empty, so both colour commands
            // were false at that point.
            InitCommands();
            UpdateEnabledStates();
        }

        /// <summary>
        ///     Gets a value indicating whether this instance is visible.
        /// </summary>
        /// <value><c>true</c> if this instance is visible; otherwise, <c>false</c>.</value>
        public bool IsVisible => currentState != null;

        /// <summary>
        ///     Gets or sets the command for adding colors to the left column.
        /// </summary>
        /// <value>The command for adding colors to the left column.</value>
        public ActionRibbonCommand AddColorToLeftCommand { get; set; }

        /// <summary>
        ///     Gets or sets the command for adding colors to the right column.
        /// </summary>
        /// <value>The command for adding colors to the right column.</value>
        public ActionRibbonCommand AddColorToRightCommand { get; set; }

        /// <summary>
        ///     describes a color list
        /// </summary>
        public ITableColorViewModel ColorViewModel { get; set; }

        /// <summary>
        ///     Gets the global status.
        /// </summary>
        /// <value>The global status.</value>
        public IGlobalStatus GlobalStatus => DependencyInjectionFactory.GetInstance<IGlobalStatus>();

        /// <summary>
        ///     Gets the last state alignment type.
        /// </summary>
        /// <value>The last state alignment type.</value>
        public StateAlignmentType LastStateAlignmentType => currentAlignmentBusiness?.StateAlignmentType ?? StateAlignmentType.None;

        /// <summary>
        ///     ViewModel of the parent RibbonGroup
        /// </summary>
        public RibbonViewModelBase ParentViewModel { get; set; }

        /// <summary>
        ///     Current PatternCollection
        /// </summary>
        public IPatternCollectionViewModel PatternCollectionViewModel { get; set; }

        /// <summary>
        ///     Gets or sets the command for matching the colors of the needles and the left color table.
        /// </summary>
        /// <value>The state alignment color left command.</value>
        public ActionRibbonCommand StateAlignmentColorLeftCommand { get; set; }

        /// <summary>
        ///     Gets or sets the command for matching the colors of the needles and the right color table.
        /// </summary>
        /// <value>The state alignment color right command.</value>
        public ActionRibbonCommand StateAlignmentColorRightCommand { get; set; }

        /// <summary>
        ///     Gets or sets the state alignment selection left command.
        /// </summary>
        /// <value>The state alignment selection left command.</value>
        public ActionRibbonCommand StateAlignmentSelectionLeftCommand { get; set; }

        /// <summary>
        ///     Gets or sets the state alignment selection right command.
        /// </summary>
        /// <value>The state alignment selection right command.</value>
        public ActionRibbonCommand StateAlignmentSelectionRightCommand { get; set; }

        /// <summary>
        ///     Gets or sets the state alignment shape symbol command.
        /// </summary>
        /// <value>The state alignment shape symbol command.</value>
        public ActionRibbonCommand StateAlignmentShapeSymbolCommand { get; set; }

        /// <summary>
        ///     Free ressources
        /// </summary>
        public void Cleanup()
        {
            // Detaches both event subscriptions so the state and the collection no longer hold
            // references to this view model.
            if (currentState != null)
            {
                currentState.Changed -= OnStateDataChanged;
            }

            if (PatternCollectionViewModel != null)
            {
                PatternCollectionViewModel.CurrentSinglePatternChanged -= PatternDataViewModel_CurrentSinglePatternChanged;
            }
        }

        private void OnStateDataChanged(object sender, EventArgs<StateDataChangedMessage> e)
        {
            // Change events can arrive off the UI thread. Invoke blocks the caller until the
            // handler has run again on the dispatcher.
            if (!ApplicationSettings.UIDispatcher.CheckAccess())
            {
                ApplicationSettings.UIDispatcher.Invoke(DispatcherPriority.Normal, new Action(() => OnStateDataChanged(sender, e)));
                return;
            }

            if (currentState == null)
                return;

            // Only events from the state this view model is subscribed to count. Events from other
            // states are ignored.
            if (e.Argument.StateData != currentState)
                return;

            bool isNeedleDataChanged = e.Argument.ChangedNeedleData.Contains(NeedleDataKind.FormFlags)
                                       || false /* other version: e.Argument.ChangedNeedleData.Contains(NeedleDataKind.Shape) (no such needle data here) */
                                       || e.Argument.ChangedNeedleData.Contains(NeedleDataKind.ColorIndexFront)
                                       || e.Argument.ChangedNeedleData.Contains(NeedleDataKind.ColorIndexRear)
                                       || e.Argument.ChangedNeedleData.Contains(NeedleDataKind.Selection);
            bool isSelectionChanged = e.Argument.ChangedColumnDataProperty.Contains(ColumnDataProperty.IsColumnSelected)
                                      || e.Argument.ChangedRowDataProperty.Contains(RowDataProperty.IsRowSelected);

            // The enabled states are recomputed only for needle changes that affect the criteria
            // (shape flags, front or rear colour, selection), for size changes, or for row or
            // column selection changes. Other edits skip the full scan of all rows.
            if ((e.Argument.Kind.HasFlag(StateDataChangedMessage.ChangeKind.NeedleDataChanged) && isNeedleDataChanged) || e.Argument.Kind.HasFlag(StateDataChangedMessage.ChangeKind.SizeChanged) || isSelectionChanged)
            {
                UpdateEnabledStates();
            }
        }

        /// <summary>
        ///     Changes the visible control text to the current language
        /// </summary>
        public void ChangeLanguage()
        {
            OnPropertyChanged(() => Translation);
        }

        private AlignmentColorElementItem CreateAlignmentColorElementItem(ITableItemColorViewModel colorItemViewModelByKey, bool isLeft)
        {
            AlignmentColorElementItem result = new(colorItemViewModelByKey, isLeft);
            // The placeholder item can never be removed. Every other item can.
            result.RemoveColorCommand = new ActionRibbonCommand(() => RemoveAndUpdateAlignmentColor(result), o => !result.IsPlaceHolder, true);
            result.SetColorCommand = new ActionRibbonCommand(() => SetColorCommandExecute(result));

            return result;
        }

        private ITableItemColorViewModel GetColorItemViewModelByKey(Key16 key)
        {
            return ColorViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(key));
        }

        private void InitCommands()
        {
            // CanExecute also accepts the active alignment type, so its button stays enabled even
            // after the pattern no longer has matching content and the user can still toggle it
            // back off. The same rule applies to the other four commands.
            StateAlignmentShapeSymbolCommand = new ActionRibbonCommand(() => OnStateAlignmentCommandExecute(StateAlignmentType.ShapeSymbols), _ => isEnabledStateAlignmentShapeSymbolCommand || currentAlignmentBusiness?.StateAlignmentType == StateAlignmentType.ShapeSymbols, true)
            {
                ImageSourceSmall = ImageLibrary.LoadDrawingBrush("StateAlignmentRightLeftFormSymbol16").CreateBitmap(16, 16),
                ImageSourceLarge = ImageLibrary.LoadDrawingBrush("StateAlignmentRightLeftFormSymbol16").CreateBitmap(32, 32),
                LabelTranslationKey = "StateAlignmentShapeSymbolCommand",
                ScreenTipHeaderTranslationKey = "StateAlignmentShapeSymbolCommandTooltipHeader",
                ScreenTipDescriptionTranslationKey = "StateAlignmentShapeSymbolCommandTooltip"
            };
            StateAlignmentColorLeftCommand = new ActionRibbonCommand(() => OnStateAlignmentCommandExecute(StateAlignmentType.ColorsToLeft), _ => isEnabledStateAlignmentColorLeftCommand || currentAlignmentBusiness?.StateAlignmentType == StateAlignmentType.ColorsToLeft, true)
            {
                ImageSourceSmall = ImageLibrary.LoadDrawingBrush("StateAlignmentLeftColor16").CreateBitmap(16, 16),
                ImageSourceLarge = ImageLibrary.LoadDrawingBrush("StateAlignmentLeftColor16").CreateBitmap(32, 32),
                LabelTranslationKey = "StateAlignmentColorLeftCommand",
                ScreenTipHeaderTranslationKey = "StateAlignmentColorLeftCommandTooltipHeader",
                ScreenTipDescriptionTranslationKey = "StateAlignmentColorLeftCommandTooltip"
            };
            StateAlignmentColorRightCommand = new ActionRibbonCommand(() => OnStateAlignmentCommandExecute(StateAlignmentType.ColorsToRight), _ => isEnabledStateAlignmentColorRightCommand || currentAlignmentBusiness?.StateAlignmentType == StateAlignmentType.ColorsToRight, true)
            {
                ImageSourceSmall = ImageLibrary.LoadDrawingBrush("StateAlignmentRightColor16").CreateBitmap(16, 16),
                ImageSourceLarge = ImageLibrary.LoadDrawingBrush("StateAlignmentRightColor16").CreateBitmap(32, 32),
                LabelTranslationKey = "StateAlignmentColorRightCommand",
                ScreenTipHeaderTranslationKey = "StateAlignmentColorRightCommandTooltipHeader",
                ScreenTipDescriptionTranslationKey = "StateAlignmentColorRightCommandTooltip"
            };
            StateAlignmentSelectionLeftCommand = new ActionRibbonCommand(() => OnStateAlignmentCommandExecute(StateAlignmentType.SelectionToLeft), _ => isEnabledStateAlignmentSelectionLeftCommand || currentAlignmentBusiness?.StateAlignmentType == StateAlignmentType.SelectionToLeft, true)
            {
                ImageSourceSmall = ImageLibrary.LoadDrawingBrush("StateAlignmentLeftSelection16").CreateBitmap(16, 16),
                ImageSourceLarge = ImageLibrary.LoadDrawingBrush("StateAlignmentLeftSelection16").CreateBitmap(32, 32),
                LabelTranslationKey = "StateAlignmentSelectionLeftCommand",
                ScreenTipHeaderTranslationKey = "StateAlignmentSelectionLeftCommandTooltipHeader",
                ScreenTipDescriptionTranslationKey = "StateAlignmentSelectionLeftCommandTooltip"
            };
            StateAlignmentSelectionRightCommand = new ActionRibbonCommand(() => OnStateAlignmentCommandExecute(StateAlignmentType.SelectionToRight), _ => isEnabledStateAlignmentSelectionRightCommand || currentAlignmentBusiness?.StateAlignmentType == StateAlignmentType.SelectionToRight, true)
            {
                ImageSourceSmall = ImageLibrary.LoadDrawingBrush("StateAlignmentRightSelection16").CreateBitmap(16, 16),
                ImageSourceLarge = ImageLibrary.LoadDrawingBrush("StateAlignmentRightSelection16").CreateBitmap(32, 32),
                LabelTranslationKey = "StateAlignmentSelectionRightCommand",
                ScreenTipHeaderTranslationKey = "StateAlignmentSelectionRightCommandTooltipHeader",
                ScreenTipDescriptionTranslationKey = "StateAlignmentSelectionRightCommandTooltip"
            };
        }

        /// <summary>
        /// Handles the Execute event of the CreateAlignmentCommand control.
        /// </summary>
        /// <param name="type">Aligns a <see cref="IDesignStateData"/></param>
        private void OnStateAlignmentCommandExecute(StateAlignmentType type)
        {
            if (currentState == null)
                return;

            const bool updateStateInternal = true;
            bool isChanged = type != LastStateAlignmentType;

            // Any alignment already active is undone first, so the new type always starts from the
            // unaligned state. If the user clicks the active type again, isChanged is false and
            // only this undo runs, so that click toggles the alignment off.
            if (LastStateAlignmentType != StateAlignmentType.None)
            {
                currentAlignmentBusiness.RealignState(currentState);
            }

            if (isChanged)
            {
                switch (type)
                {
                    case StateAlignmentType.ShapeSymbols:
                    case StateAlignmentType.SelectionToRight:
                    case StateAlignmentType.SelectionToLeft:
                        if (updateStateInternal)
                        {
                            currentAlignmentBusiness.AlignState(currentState, type, null);
                        }
                        else
                        {
                            currentAlignmentBusiness.GetNewAlignedState(currentState, type, null);
                        }

                        break;
                    case StateAlignmentType.ColorsToRight:
                        // The placeholder entry is excluded, so only colours the user has actually
                        // chosen are passed as keys. The order is the list order.
                        IEnumerable<Key16> alignKeysRight = StateAlignmentColorsRight.Where(d => !d.IsPlaceHolder).Select(d => d.Key);
                        if (updateStateInternal)
                        {
                            currentAlignmentBusiness.AlignState(currentState, type, alignKeysRight);
                        }
                        else
                        {
                            currentAlignmentBusiness.GetNewAlignedState(currentState, type, alignKeysRight);
                        }

                        break;
                    case StateAlignmentType.ColorsToLeft:

                        IEnumerable<Key16> alignKeysLeft = StateAlignmentColorsLeft.Where(d => !d.IsPlaceHolder).Select(d => d.Key);

                        if (updateStateInternal)
                        {
                            currentAlignmentBusiness.AlignState(currentState, type, alignKeysLeft);
                        }
                        else
                        {
                            currentAlignmentBusiness.GetNewAlignedState(currentState, type, alignKeysLeft);
                        }

                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(type), type, null);
                }
            }

            // Raised even when only the undo ran, so the bound buttons can reflect that the
            // alignment was removed.
            OnPropertyChanged(() => LastStateAlignmentType);

            if (updateStateInternal)
            {
                // Pushes the aligned state to the transaction client after the change has been
                // applied.
                currentState.UpdateTransactionClient();
            }
        }

        private void PatternDataViewModel_CurrentSinglePatternChanged(object sender, EventArgs<ISinglePatternDataViewModel> e)
        {
            SetState(e.Argument?.DesignState);
            OnPropertyChanged(() => LastStateAlignmentType);
        }

        private void RemoveAndUpdateAlignmentColor(AlignmentColorElementItem alignmentColorColorElementItem)
        {
            if (alignmentColorColorElementItem.IsAlignToLeft)
            {
                StateAlignmentColorsLeft.Remove(alignmentColorColorElementItem);
            }
            else
            {
                StateAlignmentColorsRight.Remove(alignmentColorColorElementItem);
            }

            UpdateEnabledStates();
        }

        private void SetColorCommandExecute(AlignmentColorElementItem colorItem)
        {
            bool isLeft = colorItem.IsAlignToLeft;

            // Acts only when a colour has been recorded under LastMovedControlIndex. Otherwise the
            // click does nothing and the enabled states are not recomputed.
            // other version: the colour picked in the table is recorded under DrawingAttributeKind.LastMovedControlIndex, which this version lacks
            // if (GlobalStatus.DrawingAttributes.ContainsKey(DrawingAttributeKind.LastMovedControlIndex))
            // {
                // ObservableCollection<AlignmentColorElementItem> collection = isLeft ? StateAlignmentColorsLeft : StateAlignmentColorsRight;

                // // Any attribute value that is not an ITableItemRefColor is ignored.
                // ITableItemRefColor daColor = GlobalStatus.DrawingAttributes[DrawingAttributeKind.LastMovedControlIndex] as ITableItemRefColor;
                // if (daColor != null)
                // {
                    // if (daColor.Key.Key != Key16.Empty.Key)
                    // {
                        // // A colour that is already in the list is not added a second time. The
                        // // click then leaves the list unchanged.
                        // if (collection.All(d => d.Key.Key != daColor.Key.Key))
                        // {
                            // ITableItemColorViewModel colorItemViewModelByKey = GetColorItemViewModelByKey(daColor.Key);
                            // AlignmentColorElementItem itemViewModel = CreateAlignmentColorElementItem(colorItemViewModelByKey, isLeft);

                            // if (colorItem.IsPlaceHolder)
                            // {
                                // // The placeholder is expected to sit last, so the new colour goes
                                // // in just before it. For example, with two colours plus the
                                // // placeholder, Count is 3 and the new item is inserted at index 2.
                                // collection.Insert(collection.Count - 1, itemViewModel);
                            // }
                            // else
                            // {
                                // // Clicking a real colour item replaces it at the same position
                                // // rather than appending.
                                // int insertIndex = collection.IndexOf(colorItem);
                                // collection.Remove(colorItem);
                                // collection.Insert(insertIndex, itemViewModel);
                            // }
                        // }
                    // }
                    // else if (!colorItem.IsPlaceHolder)
                    // {
                        // // A picked colour whose key equals Key16.Empty removes the clicked item,
                        // // unless that item is the placeholder.
                        // collection.Remove(colorItem);
                    // }
                // }

                // UpdateEnabledStates();
            // }
        }

        private void SetState(IDesignStateData stateDataBase)
        {
            // Unsubscribes from the previous state before switching. Otherwise a state that
            // becomes current again would raise Changed twice.
            if (currentState != null)
            {
                currentState.Changed -= OnStateDataChanged;
            }

            if (stateDataBase == null)
            {
                // With no current pattern, every cached alignment object is dropped and all
                // commands are reported as disabled.
                dictStateAlignment.Clear();
                currentState = null;
                currentAlignmentBusiness = null;
                UpdateEnabledStates();
                return;
            }

            // An alignment object is resolved from the container only the first time a state is
            // seen. After that, the stored instance is reused.
            if (!dictStateAlignment.ContainsKey(stateDataBase))
            {
                IStateAlignment instance = DependencyInjectionFactory.GetInstance<IStateAlignment>();
                dictStateAlignment.Add(stateDataBase, instance);
            }

            currentState = stateDataBase;

            if (currentState != null)
            {
                currentState.Changed += OnStateDataChanged;
            }

            // currentAlignmentBusiness is never null once a state is set.
            // OnStateAlignmentCommandExecute depends on this.
            currentAlignmentBusiness = dictStateAlignment[currentState];
            UpdateEnabledStates();
        }

        private void UpdateEnabledStates()
        {
            // IsVisible is raised first so the group hides or shows even when the method returns
            // early below.
            OnPropertyChanged(() => IsVisible);

            if (currentState == null)
            {
                isEnabledStateAlignmentColorRightCommand = false;
                isEnabledStateAlignmentColorLeftCommand = false;
                isEnabledStateAlignmentSelectionLeftCommand = false;
                isEnabledStateAlignmentSelectionRightCommand = false;
                isEnabledStateAlignmentShapeSymbolCommand = false;
                return;
            }

            HashSet<FormFlags> allShapeSymbols = [];
            currentState.Rows.ForEach(d => allShapeSymbols.UnionWith(d.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).Occurrences));

            // Enabled only if at least one needle in any row carries a shape symbol bit within
            // MaskShapeSymbolType.
            isEnabledStateAlignmentShapeSymbolCommand = false /* other version: allShapeSymbols.Any(d => (d & FormFlags.MaskShapeSymbolType) != FormFlags.AttrNone) (no shape symbol bits in FormFlags here) */;

            HashSet<Key16> allColors = [];
            // Front and rear colours are collected together, so a chosen colour counts as present
            // if it appears on either bed.
            currentState.Rows.ForEach(d => allColors.UnionWith(d.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).Occurrences));
            currentState.Rows.ForEach(d => allColors.UnionWith(d.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).Occurrences));

            // Each colour command needs at least one chosen colour, not the placeholder, that
            // actually occurs in the pattern. An empty list leaves the command disabled.
            isEnabledStateAlignmentColorRightCommand = StateAlignmentColorsRight.Where(d => !d.IsPlaceHolder).Any(d => allColors.Contains(d.Key));
            isEnabledStateAlignmentColorLeftCommand = StateAlignmentColorsLeft.Where(d => !d.IsPlaceHolder).Any(d => allColors.Contains(d.Key));

            isEnabledStateAlignmentSelectionLeftCommand = false;
            isEnabledStateAlignmentSelectionRightCommand = false;
            // Column selection is checked once, outside the loop, because it is the same for every
            // row.
            bool isAnyColumnSelected = currentState.Columns.Any(d => d.IsColumnSelected);

            foreach (IRowData rowData in currentState.Rows)
            {
                INeedleDataSelection dataSelection = rowData.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection);
                bool isSelectedLeft = false /* other version: dataSelection.Contains(SelectionKind.SelectedLeft) (no such selection kind here) */;
                bool isSelectedRight = false /* other version: dataSelection.Contains(SelectionKind.SelectedRight) (no such selection kind here) */;
                bool isRowSelected = rowData.IsRowSelected;

                // Selection alignment needs a row that is not itself selected, that has a left
                // selection mark, and that also has either a right mark or some selected column.
                // The first row that qualifies enables both directions, and the scan stops there.
                if (isSelectedLeft && (isSelectedRight || isAnyColumnSelected) && !isRowSelected)
                {
                    isEnabledStateAlignmentSelectionLeftCommand = true;
                    isEnabledStateAlignmentSelectionRightCommand = true;
                    return;
                }
            }
        }
    }
}
