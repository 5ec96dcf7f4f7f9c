/*
 * Presents one colour parameter table row to the UI by reading and writing the row's item view
 * model, which has knit-in, knit-out, clamp, additional, border processing and intarsia binding
 * parts. UI edits go through the wrapper's setters into those parts, and knit-in/out edits then
 * ask the owning table to restart its knit-in/out calculation. In the other direction,
 * InitItemViewModel subscribes to the parts' ParameterChanged and element PropertyChanged events
 * and turns them into change notifications on the wrapper's properties; Cleanup removes those
 * subscriptions. Sub-row visibility, the shared choice lists and the selector helpers all come
 * from the parent table, so most members need ParentViewModel to be set first.
 */
namespace Phx.Components.UI.VmControls.Common.Tables.ColorParameter
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using Phx.Components.Base;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.Tables;
    using Phx.Components.Infrastructure;
    using Phx.Components.UI.BasicControls.Validation;
    using Phx.Components.UI.BasicControls.Validation.Rules;
    using Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper;
    using Phx.Components.UI.VmControls.Common.Tables.Base;
    using Phx.Components.ViewModelFactory;
    using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
    using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
    using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements.KnittingElementInfo;
    using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef;
    using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.MultiSystemColorRef;
    using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PlatingColorRef;
    using Phx.Components.ViewModelFactory.StaticRepositories.ClampKind;
    using Phx.Components.ViewModelFactory.StaticRepositories.ClampRowKind;

    /// <summary>
    /// Wraps one colour parameter row (written from the colour parameter table's columns, picks and
    /// draws): the row's sub-row state, its knitting element selectors, the choice lists of the
    /// combo box columns (a choice that carries a number, such as a row placement with its row
    /// offset, writes both), the repetition widths and row offset of the knit-in/out elements, the
    /// value ranges of its number columns and the multi-system and plating colour usages the table
    /// fills in. Knit-in/out edits start the knit-in/out calculation, as the table's draw does.
    /// </summary>
    public class TableItemColorParameterWrapperViewModel : TableItemBaseWrapperViewModel<ITableItemRefColorParameter, ITableItemColorParameterViewModel>
    {
        /// <summary>
        /// Starts true, so a main row shows its sub rows until the user collapses them.
        /// </summary>
        private bool isShownSubItems = true;
        private bool isVisible = true;
        /// <summary>
        /// Starts editable; only the table's setter below changes it.
        /// </summary>
        private bool isKnitInBindingOrKnotAtColorFieldBeginKnittingElementEditAble = true;
        private bool isMultiSystemColorUsage;
        private bool isPlatingColorUsage;
        private string multiSystemColorUsage;
        private string platingColorUsage;
        /// <summary>
        /// Open state of each knitting element selector, keyed by the name of its Is…SelectorOpen
        /// property through CallerMemberName. A name that is not in the dictionary reads as closed.
        /// </summary>
        private readonly Dictionary<string, bool> selectorOpen = new Dictionary<string, bool>();
        /// <summary>
        /// The per-row choice lists are built lazily, once per wrapper, so HookValues attaches its
        /// handlers only once. Select and Choice depend on the same item instances being returned
        /// on every read, and Select treats a non-null itemsKnitInRowPlacement as the test for
        /// which row placement list an item belongs to.
        /// </summary>
        private IList<ComboBoxHelperItemViewModel> itemsKnitInRowPlacement;
        private IList<ComboBoxHelperItemViewModel> itemsKnitOutRowPlacement;
        private IList<ComboBoxHelperItemViewModel> itemsKnitOutDirection;
        private IList<ComboBoxHelperItemViewModel> itemsClampOpen;
        private IList<ComboBoxHelperItemViewModel> itemsBorderPosition;
        /// <summary>
        /// Per-row copies of the clamp row kinds, because SelectedClampRowKindItem writes this
        /// row's row offset into an item's NumericValue, and shared items would carry one row's
        /// number into another.
        /// </summary>
        private IList<IClampRowKindItemViewModel> clampRowItems;

        /// <summary>
        /// The parent is assigned before InitItemViewModel because InitItemViewModel runs the
        /// repetition updates. Those updates reach the table through ParentViewModel, and they skip
        /// the column visibility trigger while the table has no default row yet.
        /// </summary>
        public TableItemColorParameterWrapperViewModel(TableColorParameterControlViewModel parentViewModel, ITableItemColorParameterViewModel itemViewModel) : base(itemViewModel, false)
        {
            this.ParentViewModel = parentViewModel;
            this.InitItemViewModel();
        }

        /// <summary>
        /// Sets no parent and runs no InitItemViewModel, so no item events are relayed from this
        /// constructor. SetParent has to follow before any member that dereferences ParentViewModel
        /// without a null check, such as SubItems, the shared choice lists and the selectors.
        /// </summary>
        public TableItemColorParameterWrapperViewModel()
        {
        }

        public TableColorParameterControlViewModel ParentViewModel { get; private set; }

        /// <summary>
        /// Only stores the table. It raises no notifications and does not run
        /// UpdateParentViewModel, so callers that need the inherited values refreshed call that
        /// afterwards.
        /// </summary>
        public void SetParent(TableColorParameterControlViewModel parentViewModel)
        {
            this.ParentViewModel = parentViewModel;
        }

        /// <summary>
        /// Read from the row's colour view model, and null while the row has none. The setter drops
        /// the write when there is no colour view model, or when the colour compares equal with !=
        /// to the current one.
        /// </summary>
        public override DataColor ItemColor
        {
            get => this.ItemViewModel.TableItemColorViewModel?.ItemColor;
            set
            {
                if (this.ItemViewModel.TableItemColorViewModel != null && this.ItemColor != value)
                {
                    this.ItemViewModel.TableItemColorViewModel.ItemColor = value;
                }
            }
        }

        /// <summary>
        /// Held on the wrapper only, not written into the item view model.
        /// </summary>
        public override ushort SortIndex { get; set; }

        /// <summary>
        /// The table's default row, whose values a row shows while it has none of its own.
        /// </summary>
        public TableItemColorParameterWrapperViewModel DefaultItemViewModel => this.ParentViewModel?.DefaultColorParameterItemViewModel;

        public bool IsDefault => this.ItemViewModel.IsDefault;

        #region Sub rows

        /// <summary>
        /// Computed on every read from the parent's current rows. It is true only for a main row
        /// that has at least one sub row with the same MainIndex, so it needs ParentViewModel.
        /// </summary>
        public bool HasShowAbleSubItems => this.ItemViewModel.IsMainItem && this.SubItems().Any();

        /// <summary>
        /// Shows or hides the sub rows of this main row (the rows with its main index).
        /// </summary>
        public bool IsShownSubItems
        {
            get => this.isShownSubItems;
            set
            {
                // The sub rows are updated before this row's own notification, so each sub row
                // raises its IsVisible change first.
                if (this.isShownSubItems != value)
                {
                    this.isShownSubItems = value;
                    foreach (var itm in this.SubItems())
                    {
                        itm.IsVisible = value;
                    }

                    this.OnAutoPropertyChanged();
                }
            }
        }

        public bool IsVisible
        {
            // Set by the main row's IsShownSubItems or by UpdateHasMainItem; this wrapper never
            // derives it on its own.
            get => this.isVisible;
            set
            {
                if (this.isVisible != value)
                {
                    this.isVisible = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// HasShowAbleSubItems has no backing field and no change event of its own, so the table
        /// calls this after rows are added or removed or their main/sub roles change.
        /// </summary>
        public void UpdateHasShowAbleSubItems() => this.OnPropertyChanged(() => this.HasShowAbleSubItems);

        /// <summary>
        /// A sub row follows its main row's shown/hidden state.
        /// </summary>
        public void UpdateHasMainItem()
        {
            if (this.ItemViewModel.IsSubItem)
            {
                // Example: a sub row with MainIndex 3 takes IsShownSubItems from the first main
                // row with MainIndex 3. If there is no such main row, ?? true keeps the sub row
                // visible.
                var mainItem = this.ParentViewModel.InternalItems.FirstOrDefault(itm => itm.ItemViewModel.IsMainItem && itm.ItemViewModel.MainIndex == this.ItemViewModel.MainIndex);
                this.IsVisible = mainItem?.IsShownSubItems ?? true;
            }
        }

        /// <summary>
        /// Refreshes what the row takes over from its main row and the default row.
        /// </summary>
        public void UpdateParentViewModel()
        {
            // DefaultItemViewModel is read through the parent, so a new default row is announced
            // here. The repetition lists and the knot column offset flags, which can use values
            // taken over from the default, are recomputed after it.
            this.OnPropertyChanged(() => this.DefaultItemViewModel);
            this.UpdateKnitInRepetition();
            this.UpdateKnitOutRepetition();
            this.OnPropertyChanged(() => this.CanDefineColorFieldBeginKnotColumnOffset);
            this.OnPropertyChanged(() => this.CanDefineColorFieldEndKnotColumnOffset);
        }

        /// <summary>
        /// Lazily evaluated on every call, so it always reflects the parent's current
        /// InternalItems. Rows of other main indexes and main rows are excluded.
        /// </summary>
        private IEnumerable<TableItemColorParameterWrapperViewModel> SubItems() =>
            this.ParentViewModel.InternalItems.Where(itm => itm.ItemViewModel.IsSubItem && itm.ItemViewModel.MainIndex == this.ItemViewModel.MainIndex);

        #endregion

        #region Colour usages (filled by the table)

        /// <summary>
        /// Together with the text and item list below, filled in by the table. Only the flag and
        /// the text raise change notifications.
        /// </summary>
        public bool IsMultiSystemColorUsage
        {
            get => this.isMultiSystemColorUsage;
            set
            {
                if (this.isMultiSystemColorUsage != value)
                {
                    this.isMultiSystemColorUsage = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        public string MultiSystemColorUsage
        {
            get => this.multiSystemColorUsage;
            set
            {
                if (this.multiSystemColorUsage != value)
                {
                    this.multiSystemColorUsage = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Mutable list kept by the table. Adding or removing entries raises no property change on
        /// this wrapper.
        /// </summary>
        public List<ITableItemMultiSystemColorViewModel> MultiSystemColorItemUsages { get; } = new List<ITableItemMultiSystemColorViewModel>();

        public bool IsPlatingColorUsage
        {
            get => this.isPlatingColorUsage;
            set
            {
                if (this.isPlatingColorUsage != value)
                {
                    this.isPlatingColorUsage = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        public string PlatingColorUsage
        {
            get => this.platingColorUsage;
            set
            {
                if (this.platingColorUsage != value)
                {
                    this.platingColorUsage = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Same pattern as MultiSystemColorItemUsages: the table fills it, and list changes raise
        /// no notification here.
        /// </summary>
        public List<ITableItemPlatingColorViewModel> PlatingColorItemUsages { get; } = new List<ITableItemPlatingColorViewModel>();

        #endregion

        #region Knit-in / knit-out values

        public FirstKnittingDirection? KnitInFirstKnittingDirection
        {
            // Each knit-in/out value is read straight from the item's part. Its setter goes
            // through SetKnitIn, and the change notification comes back through ParameterChanged
            // in OnKnitInChanged rather than from the setter.
            get => this.ItemViewModel.KnitInViewModel.FirstKnittingDirection;
            set => this.SetKnitIn(() => this.ItemViewModel.KnitInViewModel.FirstKnittingDirection = value);
        }

        public ushort? KnitInCountMinColumns
        {
            get => this.ItemViewModel.KnitInViewModel.CountMinColumns;
            set => this.SetKnitIn(() => this.ItemViewModel.KnitInViewModel.CountMinColumns = value);
        }

        public UnionKeKeyOrId? KnitInKnittingElement
        {
            get => this.ItemViewModel.KnitInViewModel.KnittingElement;
            set => this.SetKnitIn(() => this.ItemViewModel.KnitInViewModel.KnittingElement = value);
        }

        public byte? KnitInRepetitionWidth
        {
            get => this.ItemViewModel.KnitInViewModel.RepetitionWidth;
            set => this.SetKnitIn(() => this.ItemViewModel.KnitInViewModel.RepetitionWidth = value);
        }

        public byte? KnitInMoveRowOffset
        {
            get => this.ItemViewModel.KnitInViewModel.MoveRowOffset;
            set => this.SetKnitIn(() => this.ItemViewModel.KnitInViewModel.MoveRowOffset = value);
        }

        public short? KnitInKnotColumnOffset
        {
            get => this.ItemViewModel.KnitInViewModel.KnotColumnOffset;
            set => this.SetKnitIn(() => this.ItemViewModel.KnitInViewModel.KnotColumnOffset = value);
        }

        public UnionKeKeyOrId? KnitOutKnittingElement
        {
            get => this.ItemViewModel.KnitOutViewModel.KnittingElement;
            // The knit-out setters also use SetKnitIn, since one calculation covers both knit-in
            // and knit-out.
            set => this.SetKnitIn(() => this.ItemViewModel.KnitOutViewModel.KnittingElement = value);
        }

        public byte? KnitOutRepetitionWidth
        {
            get => this.ItemViewModel.KnitOutViewModel.RepetitionWidth;
            set => this.SetKnitIn(() => this.ItemViewModel.KnitOutViewModel.RepetitionWidth = value);
        }

        public byte? KnitOutMoveRowOffset
        {
            get => this.ItemViewModel.KnitOutViewModel.MoveRowOffset;
            set => this.SetKnitIn(() => this.ItemViewModel.KnitOutViewModel.MoveRowOffset = value);
        }

        public short? KnitOutKnotColumnOffset
        {
            get => this.ItemViewModel.KnitOutViewModel.KnotColumnOffset;
            set => this.SetKnitIn(() => this.ItemViewModel.KnitOutViewModel.KnotColumnOffset = value);
        }

        public ushort? KnitOutCountRowsNotUsed
        {
            get => this.ItemViewModel.KnitOutViewModel.CountRowsNotUsed;
            set => this.SetKnitIn(() => this.ItemViewModel.KnitOutViewModel.CountRowsNotUsed = value);
        }

        /// <summary>
        /// Writes a knit-in/out value and starts the knit-in/out calculation.
        /// </summary>
        private void SetKnitIn(Action write)
        {
            // The value is written before the calculation is started, so the calculation sees it.
            // Without a parent only the write happens.
            write();
            this.ParentViewModel?.StartKnitInOutCalculation();
        }

        #endregion

        #region Repetition widths, row offsets, knot column offsets

        /// <summary>
        /// Empty until UpdateKnitInRepetition first runs, which InitItemViewModel does.
        /// </summary>
        public IEnumerable<ComboBoxByteHelperItemViewModel> ItemsKnitInRepetition { get; private set; } = Enumerable.Empty<ComboBoxByteHelperItemViewModel>();

        public IEnumerable<ComboBoxByteHelperItemViewModel> ItemsKnitOutRepetition { get; private set; } = Enumerable.Empty<ComboBoxByteHelperItemViewModel>();

        /// <summary>
        /// True only when the resolved knit-in element module lists at least one repetition width,
        /// counted before RepetitionItems filters the list.
        /// </summary>
        public bool CanDefineKnitInRepetitionWidth { get; private set; }

        public bool CanDefineKnitOutRepetitionWidth { get; private set; }

        /// <summary>
        /// The knit-in element has its attribute in a separate row, so the row can be moved.
        /// </summary>
        public bool CanDefineKnitInMoveRowOffset { get; private set; }

        public bool CanDefineKnitOutMoveRowOffset { get; private set; }

        /// <summary>
        /// A knot/binding element is set (or taken over) at the colour field's begin.
        /// </summary>
        public bool CanDefineColorFieldBeginKnotColumnOffset => HasElement(this.ItemViewModel.KnitInViewModel.BindingOrKnotAtColorFieldBeginKnittingActionIdentifierWithInheritanceViewModel);

        /// <summary>
        /// True when the knit-out part has its own or an inherited knot/binding element at the
        /// colour field's end; HasElement does the resolving.
        /// </summary>
        public bool CanDefineColorFieldEndKnotColumnOffset => HasElement(this.ItemViewModel.KnitOutViewModel.BindingOrKnotAtColorFieldEndKnittingActionIdentifierWithInheritanceViewModel);

        /// <summary>
        /// The repetition widths of the knit-in element (its own or the one taken over) and whether
        /// it has its attribute in a separate row.
        /// </summary>
        public void UpdateKnitInRepetition()
        {
            // The module is taken from the row's own element, or from the inherited one while the
            // row's element is null. A missing module gives null info, which yields only the empty
            // choice and false flags.
            var info = ElementModule(this.ItemViewModel.KnitInViewModel.KnittingActionIdentifierWithInheritanceViewModel)?.ModuleKnitInOutInfoViewModel;
            this.ItemsKnitInRepetition = RepetitionItems(info);
            // Counted on the unfiltered list. For example, widths {0} give true here while
            // RepetitionItems offers only the empty entry.
            this.CanDefineKnitInRepetitionWidth = info?.RepetitionsWidth.Any() ?? false;
            this.CanDefineKnitInMoveRowOffset = info?.HasAttributeInSeparateRow ?? false;
            this.OnPropertyChanged(() => this.ItemsKnitInRepetition);
            this.OnPropertyChanged(() => this.CanDefineKnitInRepetitionWidth);
            this.OnPropertyChanged(() => this.CanDefineKnitInMoveRowOffset);
            // Runs after all three notifications, so the table recomputes its column visibility
            // with the flags already updated.
            this.TriggerColumnVisibility();
        }

        public void UpdateKnitOutRepetition()
        {
            var info = ElementModule(this.ItemViewModel.KnitOutViewModel.KnittingActionIdentifierWithInheritanceViewModel)?.ModuleKnitInOutInfoViewModel;
            this.ItemsKnitOutRepetition = RepetitionItems(info);
            this.CanDefineKnitOutRepetitionWidth = info?.RepetitionsWidth.Any() ?? false;
            this.CanDefineKnitOutMoveRowOffset = info?.HasAttributeInSeparateRow ?? false;
            this.OnPropertyChanged(() => this.ItemsKnitOutRepetition);
            this.OnPropertyChanged(() => this.CanDefineKnitOutRepetitionWidth);
            this.OnPropertyChanged(() => this.CanDefineKnitOutMoveRowOffset);
            this.TriggerColumnVisibility();
        }

        /// <summary>
        /// Not while the table makes its first rows (before its default row and columns stand).
        /// </summary>
        private void TriggerColumnVisibility()
        {
            // The default row is the marker that the table has finished creating its first rows.
            if (this.ParentViewModel?.DefaultColorParameterItemViewModel != null)
            {
                this.ParentViewModel.TriggerColumnVisibility();
            }
        }

        /// <summary>
        /// The row's own element, the one it takes over while it has none (null), none when it is
        /// set empty.
        /// </summary>
        private static IRegionizedModuleViewModel ElementModule(IKnittingActionIdentifierWithInheritanceViewModel element) =>
            element.IsNull ? element.DefaultCurrentRegionizedModuleViewModel : element.CurrentRegionizedModuleViewModel;

        /// <summary>
        /// Example: with the row's element null and the default row holding a knot action, this
        /// returns true. With the row's own element set but its action view model null, it returns
        /// false.
        /// </summary>
        private static bool HasElement(IKnittingActionIdentifierWithInheritanceViewModel element) =>
            (element.IsNull ? element.DefaultKnittingActionViewModel : element.KnittingActionViewModel) != null;

        /// <summary>
        /// Example: widths {2, 4, 0, 300} give the entries 2 and 4 plus the empty entry. 0 and 300
        /// fall outside 1..255, which also keeps the byte cast from overflowing. ToList fixes the
        /// instances, so the UI binds to a stable list.
        /// </summary>
        private static IEnumerable<ComboBoxByteHelperItemViewModel> RepetitionItems(IModuleKnitInOutInfoViewModel info) =>
            (info?.RepetitionsWidth ?? Enumerable.Empty<int>())
                .Where(width => width > 0 && width <= byte.MaxValue)
                .Select(width => new ComboBoxByteHelperItemViewModel((byte)width) { TranslationText = width.ToString() })
                .Append(EmptyByteItem())
                .ToList();

        /// <summary>
        /// The "use default" entry: it has no enum value and IsEmpty is set, and it is appended
        /// last to every repetition list.
        /// </summary>
        private static ComboBoxByteHelperItemViewModel EmptyByteItem() =>
            new ComboBoxByteHelperItemViewModel((Enum)null) { IconResource = "DeleteAttribute16", TranslationKey = "KnittingElementSelector_Default", IsEmpty = true };

        #endregion

        #region Validations

        /// <summary>
        /// Each read builds a new Validator from the item's current range, so a range that changes
        /// in the model takes effect the next time the binding reads the validator.
        /// </summary>
        public Validator StepBorderLeftValidation => Range(this.ItemViewModel.BorderProcessingViewModel.ValueRangeMinimumStepLeft, this.ItemViewModel.BorderProcessingViewModel.ValueRangeMaximumStepLeft);

        public Validator StepBorderRightValidation => Range(this.ItemViewModel.BorderProcessingViewModel.ValueRangeMinimumStepRight, this.ItemViewModel.BorderProcessingViewModel.ValueRangeMaximumStepRight);

        public Validator StepMultiGaugeValidation => Range(this.ItemViewModel.BorderProcessingViewModel.ValueRangeMinimumStepMultiGauge, this.ItemViewModel.BorderProcessingViewModel.ValueRangeMaximumStepMultiGauge);

        public Validator ColumnCountForKnitInValidation => Range(this.ItemViewModel.KnitInViewModel.ValueRangeMinimumCountMinColumns, this.ItemViewModel.KnitInViewModel.ValueRangeMaximumCountMinColumns);

        public Validator KnittingElementKnitInMoveRowOffsetValidation => Range(this.ItemViewModel.KnitInViewModel.ValueRangeMinimumMoveRowOffset, this.ItemViewModel.KnitInViewModel.ValueRangeMaximumMoveRowOffset);

        public Validator KnittingElementKnitOutMoveRowOffsetValidation => Range(this.ItemViewModel.KnitOutViewModel.ValueRangeMinimumMoveRowOffset, this.ItemViewModel.KnitOutViewModel.ValueRangeMaximumMoveRowOffset);

        public Validator KnotColumnOffsetKnitInValidation => Range(this.ItemViewModel.KnitInViewModel.ValueRangeMinimumKnotColumnOffset, this.ItemViewModel.KnitInViewModel.ValueRangeMaximumKnotColumnOffset);

        public Validator KnotColumnOffsetKnitOutValidation => Range(this.ItemViewModel.KnitOutViewModel.ValueRangeMinimumKnotColumnOffset, this.ItemViewModel.KnitOutViewModel.ValueRangeMaximumKnotColumnOffset);

        /// <summary>
        /// A fixed range from ValueRanges rather than one supplied by the item.
        /// </summary>
        public Validator CountRowsNotUsedForKnitOutValidation => Range(ValueRanges.Table_ColorParameter_RowCountKnitOut_MinValue, ValueRanges.Table_ColorParameter_RowCountKnitOut_MaxValue);

        /// <summary>
        /// The short/ushort bounds widen to decimal without loss, and the RangeRule checks the
        /// edited value against them.
        /// </summary>
        private static Validator Range(decimal minimum, decimal maximum)
        {
            var validator = new Validator();
            validator.AddRule(new RangeRule { Minimum = minimum, Maximum = maximum });
            return validator;
        }

        #endregion

        #region Choice lists

        /// <summary>
        /// These lists are the parent's own instances, shared by every row. The lists further down
        /// are built per row because they carry this row's numbers and hooks.
        /// </summary>
        public IList<ComboBoxHelperItemViewModel> ItemsKnitInDirection => this.ParentViewModel.FirstKnittingDirectionItems;

        public IList<ComboBoxHelperItemViewModel> ItemsLeftBindingType => this.ParentViewModel.LeftBindingTypeItems;

        public IList<ComboBoxHelperItemViewModel> ItemsRightBindingType => this.ParentViewModel.RightBindingTypeItems;

        public IList<ComboBoxHelperItemViewModel> ItemsLeftBindingDirection => this.ParentViewModel.LeftBindingDirectionItems;

        public IList<ComboBoxHelperItemViewModel> ItemsRightBindingDirection => this.ParentViewModel.RightBindingDirectionItems;

        public IList<ComboBoxHelperItemViewModel> ItemsSwingYarnCarrier => this.ParentViewModel.SwingYcItems;

        public IList<ComboBoxHelperItemViewModel> ItemsYcInSystem => this.ParentViewModel.YcInSystemItems;

        /// <summary>
        /// Queried from the factory on every read. The kind items carry no per-row numbers, so they
        /// can be shared.
        /// </summary>
        public IEnumerable<IClampKindItemViewModel> ClampItems => ViewModel.Factory.GetClampKindViewModel().Items;

        /// <summary>
        /// The clamp row kinds, each with the row's own row count (the kind list is per row).
        /// </summary>
        public IList<IClampRowKindItemViewModel> ClampRowItems =>
            this.clampRowItems ??= ViewModel.Factory.GetClampRowKindViewModel().Items.Select(itm => (IClampRowKindItemViewModel)new ClampRowKindItemViewModel(itm.Value)).ToList();

        /// <summary>
        /// Built once with the knit-in row offset range of this row. The hook compares against
        /// SelectedItemKnitInRowPlacement, so only a number edited on the currently selected
        /// placement is written back.
        /// </summary>
        public IList<ComboBoxHelperItemViewModel> ItemsKnitInRowPlacement => this.itemsKnitInRowPlacement ??= this.HookValues(RowPlacementItems(this.ItemViewModel.KnitInViewModel.ValueRangeMinimumRowOffset, this.ItemViewModel.KnitInViewModel.ValueRangeMaximumRowOffset), () => this.SelectedItemKnitInRowPlacement);

        public IList<ComboBoxHelperItemViewModel> ItemsKnitOutRowPlacement => this.itemsKnitOutRowPlacement ??= this.HookValues(RowPlacementItems(this.ItemViewModel.KnitOutViewModel.ValueRangeMinimumRowOffset, this.ItemViewModel.KnitOutViewModel.ValueRangeMaximumRowOffset), () => this.SelectedItemKnitOutRowPlacement);

        /// <summary>
        /// Only ToPosition carries a number, which is written to KnitOutViewModel.Position.
        /// </summary>
        public IList<ComboBoxHelperItemViewModel> ItemsKnitOutDirection => this.itemsKnitOutDirection ??= this.HookValues(new List<ComboBoxHelperItemViewModel>
            {
                Item(KnitOutDirection.Automatic, "AutomaticValue16", "YarnCarrierDialog_FPM_Automatic"),
                Item(KnitOutDirection.ToLeft, "KnitOutToLeft16", "YarnCarrierDialog_FPM_KnitOutToLeft"),
                Item(KnitOutDirection.ToRight, "KnitOutToRight16", "YarnCarrierDialog_FPM_KnitOutToRight"),
                Item(KnitOutDirection.ToPosition, "AutomaticValue16", "YarnCarrierDialog_FPM_KnitOutToPosition", ValueRanges.Table_ColorParameter_KnitOutToPosition_MinValue, ValueRanges.Table_ColorParameter_KnitOutToPosition_MaxValue),
                Item(KnitOutDirection.NoAction, "KnitOutNot16", "YarnCarrierDialog_FPM_DoNotKnitOut"),
                EmptyItem()
            }, () => this.SelectedItemKnitOutDirection);

        /// <summary>
        /// Only ClampOpenAfterRows carries a number, which is written to
        /// ClampViewModel.OpenRowOffset.
        /// </summary>
        public IList<ComboBoxHelperItemViewModel> ItemsClampOpen => this.itemsClampOpen ??= this.HookValues(new List<ComboBoxHelperItemViewModel>
            {
                Item(ClampOpen.Automatic, "AutomaticValue16", "YarnCarrierDialog_FPM_Automatic"),
                Item(ClampOpen.ClampOpenAfterRows, "CdClampOpenAfterNPatternRows16", "YarnCarrierDialog_FPM_ClampOpenInXRows", ValueRanges.Table_ColorParameter_ClampOpenInXRows_MinValue, ValueRanges.Table_ColorParameter_ClampOpenInXRows_MaxValue),
                EmptyItem()
            }, () => this.SelectedItemClampOpen);

        /// <summary>
        /// The carrier's place outside the border; the Sen and W positions take a needle offset.
        /// </summary>
        public IList<ComboBoxHelperItemViewModel> ItemsBorderPosition => this.itemsBorderPosition ??= this.HookValues(new List<ComboBoxHelperItemViewModel>
            {
                Item(YcBorderPosInstruction.Automatic, "AutomaticValue16", "YarnCarrierDialog_FPM_Automatic"),
                Item(YcBorderPosInstruction.NoAction, "DoNothing16", "YarnCarrierDialog_FPM_DoNothing"),
                Item(YcBorderPosInstruction.SenPos, "ToSenBorder16", "YarnCarrierDialog_FPM_OnSenPos", ValueRanges.Table_ColorParameter_SenWPos_MinValue, ValueRanges.Table_ColorParameter_SenWPos_MaxValue),
                Item(YcBorderPosInstruction.WPos, "YarnCarrierWaitingPosition16", "YarnCarrierDialog_FPM_OnWPos", ValueRanges.Table_ColorParameter_SenWPos_MinValue, ValueRanges.Table_ColorParameter_SenWPos_MaxValue),
                Item(YcBorderPosInstruction.ClampPos, "ClampTableHeader16", "YarnCarrierDialog_FPM_ClampPos"),
                EmptyItem()
            }, () => this.SelectedItemBorderPosition);

        /// <summary>
        /// Automatic, the technical row and the pattern row (each with its row offset: the technic
        /// offset or the visual one, as the knit-in/out processing reads them) and an extra row.
        /// </summary>
        private static List<ComboBoxHelperItemViewModel> RowPlacementItems(short minimum, short maximum) => new List<ComboBoxHelperItemViewModel>
            {
                Item(KnittingRowPlacement.Automatic, "AutomaticValue16", "YarnCarrierDialog_FPM_Automatic"),
                Item(KnittingRowPlacement.TechnicalRow, "KnitInPatternRowsOffset16", "YarnCarrierDialog_FPM_KnitInPlacementTechnicalRow", minimum, maximum),
                Item(KnittingRowPlacement.PatternRow, "KnitOutPatternRowsOffset16", "YarnCarrierDialog_FPM_KnitInRowPlacementPatternRow", minimum, maximum),
                Item(KnittingRowPlacement.ExtraRow, "KnitInExtraRow16", "YarnCarrierDialog_FPM_KnitOutPlacementExtraRow"),
                EmptyItem()
            };

        /// <summary>
        /// HasValue follows minimum alone. Example: Item(ClampOpen.Automatic, …) has HasValue false
        /// and bounds 0..0, while the ClampOpenAfterRows entry has HasValue true with the
        /// ValueRanges bounds.
        /// </summary>
        private static ComboBoxHelperItemViewModel Item(Enum value, string icon, string translationKey, short? minimum = null, short? maximum = null) =>
            new ComboBoxHelperItemViewModel(value)
            {
                IconResource = icon,
                TranslationKey = translationKey,
                HasValue = minimum.HasValue,
                MinValue = minimum ?? 0,
                MaxValue = maximum ?? 0
            };

        /// <summary>
        /// Choice picks this entry when the model value is null. Selecting it writes null for both
        /// the enum and its number, because EnumValue is null and HasValue is false.
        /// </summary>
        private static ComboBoxHelperItemViewModel EmptyItem() =>
            new ComboBoxHelperItemViewModel((Enum)null) { IconResource = "DeleteAttribute16", TranslationKey = "KnittingElementSelector_Default", IsEmpty = true };

        /// <summary>
        /// A number edited in the selected choice is written as the selection again.
        /// </summary>
        private IList<ComboBoxHelperItemViewModel> HookValues(IList<ComboBoxHelperItemViewModel> items, Func<ComboBoxHelperItemViewModel> selected)
        {
            // Only entries that carry a number get a handler. The handlers are never detached, and
            // they live as long as the lazily stored list, which belongs to this wrapper.
            foreach (var item in items.Where(itm => itm.HasValue))
            {
                item.PropertyChanged += (sender, e) =>
                {
                    // The current selection is re-read through the getter and compared by
                    // reference. Editing the number of a choice that is not selected therefore
                    // writes nothing to the model.
                    if (e.PropertyName == nameof(ComboBoxHelperItemViewModel.Value) && ReferenceEquals(selected(), sender))
                    {
                        this.Select((ComboBoxHelperItemViewModel)sender);
                    }
                };
            }

            return items;
        }

        private void Select(ComboBoxHelperItemViewModel item)
        {
            switch (item.EnumValue)
            {
                // Both row placement lists hold KnittingRowPlacement values, so membership in the
                // knit-in list decides the target. Anything else, including any item when the
                // knit-in list has not been built, goes to the knit-out placement.
                case KnittingRowPlacement when this.itemsKnitInRowPlacement != null && this.itemsKnitInRowPlacement.Contains(item):
                    this.SelectedItemKnitInRowPlacement = item;
                    break;
                case KnittingRowPlacement:
                    this.SelectedItemKnitOutRowPlacement = item;
                    break;
                case KnitOutDirection:
                    this.SelectedItemKnitOutDirection = item;
                    break;
                case ClampOpen:
                    this.SelectedItemClampOpen = item;
                    break;
                case YcBorderPosInstruction:
                    this.SelectedItemBorderPosition = item;
                    break;
            }
        }

        /// <summary>
        /// The choice of the value (the empty choice while none is set), showing the value's number.
        /// </summary>
        private static ComboBoxHelperItemViewModel Choice(IList<ComboBoxHelperItemViewModel> items, Enum value, short? number)
        {
            // A null value gives the empty entry; First would throw without one, but every list
            // here ends with EmptyItem. A value not in the list gives null. Example:
            // ClampOpenAfterRows with OpenRowOffset 5 returns that entry with its Value set to 5.
            var item = value == null ? items.First(itm => itm.IsEmpty) : items.FirstOrDefault(itm => value.Equals(itm.EnumValue));
            // The number is pushed only into choices that carry one, and only when it differs, so
            // an equal value raises no extra change on the item.
            if (item is { HasValue: true } && item.Value != number)
            {
                item.Value = number;
            }

            return item;
        }

        #endregion

        #region Selected choices and their copy/paste values

        public IClampKindItemViewModel SelectedClampKindItem
        {
            // Null when the model's kind matches no factory item. The setter ignores null, so
            // clearing the selection leaves the kind unchanged.
            get => this.ClampItems.FirstOrDefault(itm => itm.Value == this.ItemViewModel.ClampViewModel.Kind);
            set
            {
                if (value != null)
                {
                    this.ItemViewModel.ClampViewModel.Kind = value.Value;
                }
            }
        }

        public IClampRowKindItemViewModel SelectedClampRowKindItem
        {
            get
            {
                // When the kind takes a row count and the model has one, the per-row item shows
                // that count. The setter below writes it back.
                var item = this.ClampRowItems.FirstOrDefault(itm => itm.Value == this.ItemViewModel.ClampViewModel.RowKind);
                if (item != null && item.HasAdditionalValue && this.ItemViewModel.ClampViewModel.RowOffset.HasValue)
                {
                    item.NumericValue = this.ItemViewModel.ClampViewModel.RowOffset.Value;
                }

                return item;
            }
            set
            {
                if (value != null)
                {
                    this.ItemViewModel.ClampViewModel.RowKind = value.Value;
                    // A kind without an additional value clears the row offset, so no stale count
                    // remains behind a kind that does not use one.
                    this.ItemViewModel.ClampViewModel.RowOffset = value.HasAdditionalValue ? (ushort?)value.NumericValue : null;
                }
            }
        }

        public ComboBoxHelperItemViewModel SelectedItemClampOpen
        {
            // The ushort offset is shown as short? because ComboBoxHelperItemViewModel carries
            // short values; the setter casts it back to ushort?.
            get => Choice(this.ItemsClampOpen, this.ItemViewModel.ClampViewModel.Open, (short?)this.ItemViewModel.ClampViewModel.OpenRowOffset);
            set
            {
                if (value != null)
                {
                    this.ItemViewModel.ClampViewModel.Open = (ClampOpen?)value.EnumValue;
                    // For the empty choice EnumValue is null and HasValue is false, so both Open
                    // and OpenRowOffset become null.
                    this.ItemViewModel.ClampViewModel.OpenRowOffset = value.HasValue ? (ushort?)value.Value : null;
                }
            }
        }

        public ComboBoxHelperItemViewModel SelectedItemBorderPosition
        {
            // The needle offset is shown only on the Sen and W position entries, which are the
            // only ones with HasValue.
            get => Choice(this.ItemsBorderPosition, this.ItemViewModel.AdditionalViewModel.YcBorderPosInstruction, this.ItemViewModel.AdditionalViewModel.YcBorderPosNeedleOffset);
            set
            {
                if (value != null)
                {
                    this.ItemViewModel.AdditionalViewModel.YcBorderPosInstruction = (YcBorderPosInstruction?)value.EnumValue;
                    this.ItemViewModel.AdditionalViewModel.YcBorderPosNeedleOffset = value.HasValue ? value.Value : null;
                }
            }
        }

        public ComboBoxHelperItemViewModel SelectedItemKnitOutDirection
        {
            get => Choice(this.ItemsKnitOutDirection, this.ItemViewModel.KnitOutViewModel.Direction, this.ItemViewModel.KnitOutViewModel.Position);
            set
            {
                if (value != null)
                {
                    // Routed through SetKnitIn because the knit-out direction feeds the
                    // knit-in/out calculation. The clamp and border setters above start no
                    // calculation.
                    this.SetKnitIn(() =>
                    {
                        this.ItemViewModel.KnitOutViewModel.Direction = (KnitOutDirection?)value.EnumValue;
                        this.ItemViewModel.KnitOutViewModel.Position = value.HasValue ? value.Value : null;
                    });
                }
            }
        }

        public ComboBoxHelperItemViewModel SelectedItemKnitInRowPlacement
        {
            get
            {
                var knitIn = this.ItemViewModel.KnitInViewModel;
                // A pattern row shows RowOffset and every other placement shows TechnicRowOffset.
                // Only the technical and pattern row entries carry a number, so for the other
                // placements nothing is shown.
                return Choice(this.ItemsKnitInRowPlacement, knitIn.RowPlacement, knitIn.RowPlacement == KnittingRowPlacement.PatternRow ? knitIn.RowOffset : knitIn.TechnicRowOffset);
            }
            set
            {
                if (value != null)
                {
                    this.SetKnitIn(() =>
                    {
                        var placement = (KnittingRowPlacement?)value.EnumValue;
                        this.ItemViewModel.KnitInViewModel.RowPlacement = placement;
                        // Only the offset that belongs to the chosen placement is written, and the
                        // other is kept. Example: TechnicalRow with 2 and then PatternRow with 5
                        // leaves TechnicRowOffset at 2, so switching back shows 2 again.
                        if (placement == KnittingRowPlacement.PatternRow)
                        {
                            this.ItemViewModel.KnitInViewModel.RowOffset = value.Value;
                        }
                        else if (placement == KnittingRowPlacement.TechnicalRow)
                        {
                            this.ItemViewModel.KnitInViewModel.TechnicRowOffset = value.Value;
                        }
                    });
                }
            }
        }

        public ComboBoxHelperItemViewModel SelectedItemKnitOutRowPlacement
        {
            get
            {
                var knitOut = this.ItemViewModel.KnitOutViewModel;
                // Unlike knit-in, knit-out keeps the pattern row offset in VisualRowOffset.
                return Choice(this.ItemsKnitOutRowPlacement, knitOut.RowPlacement, knitOut.RowPlacement == KnittingRowPlacement.PatternRow ? knitOut.VisualRowOffset : knitOut.TechnicRowOffset);
            }
            set
            {
                if (value != null)
                {
                    this.SetKnitIn(() =>
                    {
                        var placement = (KnittingRowPlacement?)value.EnumValue;
                        this.ItemViewModel.KnitOutViewModel.RowPlacement = placement;
                        if (placement == KnittingRowPlacement.PatternRow)
                        {
                            this.ItemViewModel.KnitOutViewModel.VisualRowOffset = value.Value;
                        }
                        else if (placement == KnittingRowPlacement.TechnicalRow)
                        {
                            this.ItemViewModel.KnitOutViewModel.TechnicRowOffset = value.Value;
                        }
                    });
                }
            }
        }

        public Tuple<ClampRowKind?, ushort?> CopyPasteClampRowSetting
        {
            // Copy/paste carries the raw model pair and bypasses the choice lists and HookValues.
            // Pasting clamp values starts no calculation.
            get => Tuple.Create(this.ItemViewModel.ClampViewModel.RowKind, this.ItemViewModel.ClampViewModel.RowOffset);
            set
            {
                this.ItemViewModel.ClampViewModel.RowKind = value.Item1;
                this.ItemViewModel.ClampViewModel.RowOffset = value.Item2;
            }
        }

        public Tuple<ClampOpen?, ushort?> CopyPasteClampOpen
        {
            get => Tuple.Create(this.ItemViewModel.ClampViewModel.Open, this.ItemViewModel.ClampViewModel.OpenRowOffset);
            set
            {
                this.ItemViewModel.ClampViewModel.Open = value.Item1;
                this.ItemViewModel.ClampViewModel.OpenRowOffset = value.Item2;
            }
        }

        public Tuple<YcBorderPosInstruction?, short?> CopyPasteBorderPosition
        {
            get => Tuple.Create(this.ItemViewModel.AdditionalViewModel.YcBorderPosInstruction, this.ItemViewModel.AdditionalViewModel.YcBorderPosNeedleOffset);
            set
            {
                this.ItemViewModel.AdditionalViewModel.YcBorderPosInstruction = value.Item1;
                this.ItemViewModel.AdditionalViewModel.YcBorderPosNeedleOffset = value.Item2;
            }
        }

        public Tuple<KnitOutDirection?, short?> CopyPasteKnitOutDirection
        {
            // Pasting the knit-out direction goes through SetKnitIn like the direction choice, so
            // the calculation restarts.
            get => Tuple.Create(this.ItemViewModel.KnitOutViewModel.Direction, this.ItemViewModel.KnitOutViewModel.Position);
            set => this.SetKnitIn(() =>
            {
                this.ItemViewModel.KnitOutViewModel.Direction = value.Item1;
                this.ItemViewModel.KnitOutViewModel.Position = value.Item2;
            });
        }

        /// <summary>
        /// The placement with both of its row offsets (technic, visual).
        /// </summary>
        public Tuple<KnittingRowPlacement?, short?, short?> CopyPasteKnitInRowPlacement
        {
            // The tuple order is placement, technic offset, pattern row offset (RowOffset), and
            // the setter reads the items back in that same order.
            get => Tuple.Create(this.ItemViewModel.KnitInViewModel.RowPlacement, this.ItemViewModel.KnitInViewModel.TechnicRowOffset, this.ItemViewModel.KnitInViewModel.RowOffset);
            set => this.SetKnitIn(() =>
            {
                this.ItemViewModel.KnitInViewModel.RowPlacement = value.Item1;
                this.ItemViewModel.KnitInViewModel.TechnicRowOffset = value.Item2;
                this.ItemViewModel.KnitInViewModel.RowOffset = value.Item3;
            });
        }

        public Tuple<KnittingRowPlacement?, short?, short?> CopyPasteKnitOutRowPlacement
        {
            // Same order as knit-in, with VisualRowOffset as the third item.
            get => Tuple.Create(this.ItemViewModel.KnitOutViewModel.RowPlacement, this.ItemViewModel.KnitOutViewModel.TechnicRowOffset, this.ItemViewModel.KnitOutViewModel.VisualRowOffset);
            set => this.SetKnitIn(() =>
            {
                this.ItemViewModel.KnitOutViewModel.RowPlacement = value.Item1;
                this.ItemViewModel.KnitOutViewModel.TechnicRowOffset = value.Item2;
                this.ItemViewModel.KnitOutViewModel.VisualRowOffset = value.Item3;
            });
        }

        #endregion

        #region Clamp columns and the begin knot

        /// <summary>
        /// The clamp columns can be edited where the machine can clamp.
        /// </summary>
        public bool AreClampColumnsEditAble => this.ParentViewModel?.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineClampViewModel.IsClampPossible ?? false;

        /// <summary>
        /// The clamp row (delay) column also needs the machine's clamp delay.
        /// </summary>
        public bool IsClampRowEnabled => this.AreClampColumnsEditAble && this.ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineClampViewModel.IsClampDelay;

        /// <summary>
        /// Both flags are computed from the machine data and raise no change of their own, so the
        /// table calls this when the machine's clamp abilities may have changed.
        /// </summary>
        public void UpdateAreClampColumnsEditAble()
        {
            this.OnPropertyChanged(() => this.AreClampColumnsEditAble);
            this.OnPropertyChanged(() => this.IsClampRowEnabled);
        }

        /// <summary>
        /// False for the protection row colours (set by the table).
        /// </summary>
        public bool IsKnitInBindingOrKnotAtColorFieldBeginKnittingElementEditAble
        {
            // Only the table's setter changes this flag; this wrapper only stores it and notifies.
            get => this.isKnitInBindingOrKnotAtColorFieldBeginKnittingElementEditAble;
            set
            {
                if (this.isKnitInBindingOrKnotAtColorFieldBeginKnittingElementEditAble != value)
                {
                    this.isKnitInBindingOrKnotAtColorFieldBeginKnittingElementEditAble = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        #endregion

        #region Knitting element selectors

        /// <summary>
        /// Each read fetches the table's shared selector helper, points it at this row's element
        /// and attaches another handler. Knit-in/out picks go through the element properties, so
        /// the calculation restarts.
        /// </summary>
        public KnittingActionSelectorHelper KnitInKnittingActionSelector =>
            this.Selector(this.ParentViewModel.GetKnitInKnittingElementSelector(), this.ItemViewModel.KnitInViewModel.KnittingElement, key => this.KnitInKnittingElement = key, nameof(this.IsKnitInKnittingElementSelectorOpen));

        public KnittingActionSelectorHelper KnitOutKnittingActionSelector =>
            this.Selector(this.ParentViewModel.GetKnitOutKnittingElementSelector(), this.ItemViewModel.KnitOutViewModel.KnittingElement, key => this.KnitOutKnittingElement = key, nameof(this.IsKnitOutKnittingElementSelectorOpen));

        /// <summary>
        /// The knot/binding element at the colour field's begin is wrapped in SetKnitIn because it
        /// feeds the calculation. The change notification arrives through OnKnitInChanged.
        /// </summary>
        public KnittingActionSelectorHelper BindingBeginKnittingActionSelector =>
            this.Selector(this.ParentViewModel.GetBindingBeginKnittingElementSelector(), this.ItemViewModel.KnitInViewModel.BindingOrKnotAtColorFieldBeginKnittingElement, key => this.SetKnitIn(() => this.ItemViewModel.KnitInViewModel.BindingOrKnotAtColorFieldBeginKnittingElement = key), nameof(this.IsBindingBeginKnittingElementSelectorOpen));

        public KnittingActionSelectorHelper BindingEndKnittingActionSelector =>
            this.Selector(this.ParentViewModel.GetBindingEndKnittingElementSelector(), this.ItemViewModel.KnitOutViewModel.BindingOrKnotAtColorFieldEndKnittingElement, key => this.SetKnitIn(() => this.ItemViewModel.KnitOutViewModel.BindingOrKnotAtColorFieldEndKnittingElement = key), nameof(this.IsBindingEndKnittingElementSelectorOpen));

        /// <summary>
        /// The intarsia binding and border processing selectors write straight into the item and
        /// start no knit-in/out calculation.
        /// </summary>
        public KnittingActionSelectorHelper BindingLeftKnittingActionSelector =>
            this.Selector(this.ParentViewModel.GetBindingLeftKnittingElementSelector(), this.ItemViewModel.IntarsiaBindingViewModel.LeftBindingKnittingElement, key => this.ItemViewModel.IntarsiaBindingViewModel.LeftBindingKnittingElement = key, nameof(this.IsBindingLeftKnittingElementSelectorOpen));

        public KnittingActionSelectorHelper BindingRightKnittingActionSelector =>
            this.Selector(this.ParentViewModel.GetBindingRightKnittingElementSelector(), this.ItemViewModel.IntarsiaBindingViewModel.RightBindingKnittingElement, key => this.ItemViewModel.IntarsiaBindingViewModel.RightBindingKnittingElement = key, nameof(this.IsBindingRightKnittingElementSelectorOpen));

        public KnittingActionSelectorHelper BorderProcessingLeftKnittingActionSelector =>
            this.Selector(this.ParentViewModel.GetBorderProcessingLeftKnittingElementSelector(), this.ItemViewModel.BorderProcessingViewModel.LeftCorrectingKnittingElement, key => this.ItemViewModel.BorderProcessingViewModel.LeftCorrectingKnittingElement = key, nameof(this.IsBorderProcessingLeftKnittingElementSelectorOpen));

        public KnittingActionSelectorHelper BorderProcessingRightKnittingActionSelector =>
            this.Selector(this.ParentViewModel.GetBorderProcessingRightKnittingElementSelector(), this.ItemViewModel.BorderProcessingViewModel.RightCorrectingKnittingElement, key => this.ItemViewModel.BorderProcessingViewModel.RightCorrectingKnittingElement = key, nameof(this.IsBorderProcessingRightKnittingElementSelectorOpen));

        public KnittingActionSelectorHelper BorderProcessingMultiGaugeKnittingActionSelector =>
            this.Selector(this.ParentViewModel.GetBorderProcessingMultiGaugeKnittingElementSelector(), this.ItemViewModel.BorderProcessingViewModel.MultiGaugeKnittingElement, key => this.ItemViewModel.BorderProcessingViewModel.MultiGaugeKnittingElement = key, nameof(this.IsBorderProcessingMultiGaugeKnittingElementSelectorOpen));

        /// <summary>
        /// CallerMemberName supplies each property's own name as the key into selectorOpen, so
        /// these nine properties share two helpers.
        /// </summary>
        public bool IsKnitInKnittingElementSelectorOpen { get => this.IsOpen(); set => this.SetOpen(value); }

        public bool IsKnitOutKnittingElementSelectorOpen { get => this.IsOpen(); set => this.SetOpen(value); }

        public bool IsBindingBeginKnittingElementSelectorOpen { get => this.IsOpen(); set => this.SetOpen(value); }

        public bool IsBindingEndKnittingElementSelectorOpen { get => this.IsOpen(); set => this.SetOpen(value); }

        public bool IsBindingLeftKnittingElementSelectorOpen { get => this.IsOpen(); set => this.SetOpen(value); }

        public bool IsBindingRightKnittingElementSelectorOpen { get => this.IsOpen(); set => this.SetOpen(value); }

        public bool IsBorderProcessingLeftKnittingElementSelectorOpen { get => this.IsOpen(); set => this.SetOpen(value); }

        public bool IsBorderProcessingRightKnittingElementSelectorOpen { get => this.IsOpen(); set => this.SetOpen(value); }

        public bool IsBorderProcessingMultiGaugeKnittingElementSelectorOpen { get => this.IsOpen(); set => this.SetOpen(value); }

        /// <summary>
        /// TryGetValue fails for a selector that has never been opened, which reads as closed.
        /// </summary>
        private bool IsOpen([System.Runtime.CompilerServices.CallerMemberName] string name = "") => this.selectorOpen.TryGetValue(name, out bool open) && open;

        /// <summary>
        /// Selector passes the property name explicitly, because CallerMemberName would otherwise
        /// give the name of the lambda's enclosing member. The notification is raised under that
        /// same name.
        /// </summary>
        private void SetOpen(bool value, [System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {
            if (this.IsOpen(name) != value)
            {
                this.selectorOpen[name] = value;
                this.OnPropertyChanged(name);
            }
        }

        /// <summary>
        /// Hands out the table's selector showing this row's element; a pick is written to the row
        /// (the empty entry as no element) and closes the selector.
        /// </summary>
        private KnittingActionSelectorHelper Selector(KnittingActionSelectorHelper helper, UnionKeKeyOrId? current, Action<UnionKeKeyOrId?> write, string openProperty)
        {
            // Setting the row's key first makes the table-wide helper show this row's element
            // before the UI opens it.
            helper.SetKeyOrId(current);
            helper.SelectedKnittingElementChanged += (sender, e) =>
            {
                // The picked key is read from the helper that raised the event and written before
                // the selector's open flag is cleared.
                write(((KnittingActionSelectorHelper)sender).KeyOrId);
                this.SetOpen(false, openProperty);
            };
            return helper;
        }

        #endregion

        #region Item changes

        /// <summary>
        /// The base setup runs first. The subscriptions are then made before the first repetition
        /// computation, and that computation runs once here because no module change event precedes
        /// it.
        /// </summary>
        internal override void InitItemViewModel()
        {
            base.InitItemViewModel();
            this.ItemViewModel.KnitInViewModel.ParameterChanged += this.OnKnitInChanged;
            this.ItemViewModel.KnitOutViewModel.ParameterChanged += this.OnKnitOutChanged;
            this.ItemViewModel.ClampViewModel.ParameterChanged += this.OnClampChanged;
            this.ItemViewModel.AdditionalViewModel.ParameterChanged += this.OnAdditionalChanged;
            this.ItemViewModel.KnitInViewModel.KnittingActionIdentifierWithInheritanceViewModel.PropertyChanged += this.OnKnitInElementChanged;
            this.ItemViewModel.KnitOutViewModel.KnittingActionIdentifierWithInheritanceViewModel.PropertyChanged += this.OnKnitOutElementChanged;
            this.UpdateKnitInRepetition();
            this.UpdateKnitOutRepetition();
        }

        /// <summary>
        /// Removes exactly the handlers added in InitItemViewModel, on the same part instances, so
        /// it relies on the item view model not being replaced in between.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
            this.ItemViewModel.KnitInViewModel.ParameterChanged -= this.OnKnitInChanged;
            this.ItemViewModel.KnitOutViewModel.ParameterChanged -= this.OnKnitOutChanged;
            this.ItemViewModel.ClampViewModel.ParameterChanged -= this.OnClampChanged;
            this.ItemViewModel.AdditionalViewModel.ParameterChanged -= this.OnAdditionalChanged;
            this.ItemViewModel.KnitInViewModel.KnittingActionIdentifierWithInheritanceViewModel.PropertyChanged -= this.OnKnitInElementChanged;
            this.ItemViewModel.KnitOutViewModel.KnittingActionIdentifierWithInheritanceViewModel.PropertyChanged -= this.OnKnitOutElementChanged;
        }

        /// <summary>
        /// Only a change of the row's own module or of the inherited module can change the
        /// repetition widths, so other element changes are ignored.
        /// </summary>
        private void OnKnitInElementChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IKnittingActionIdentifierWithInheritanceViewModel.CurrentRegionizedModuleViewModel)
                || e.PropertyName == nameof(IKnittingActionIdentifierWithInheritanceViewModel.DefaultCurrentRegionizedModuleViewModel))
            {
                this.UpdateKnitInRepetition();
            }
        }

        private void OnKnitOutElementChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IKnittingActionIdentifierWithInheritanceViewModel.CurrentRegionizedModuleViewModel)
                || e.PropertyName == nameof(IKnittingActionIdentifierWithInheritanceViewModel.DefaultCurrentRegionizedModuleViewModel))
            {
                this.UpdateKnitOutRepetition();
            }
        }

        /// <summary>
        /// The changed property carried in the event is not looked at; every wrapper property that
        /// reads knit-in data is announced, including the row placement choice and the begin knot
        /// flag.
        /// </summary>
        private void OnKnitInChanged(object sender, EventArgs<KnitInParameterRefProperties> e)
        {
            this.OnPropertyChanged(() => this.KnitInFirstKnittingDirection);
            this.OnPropertyChanged(() => this.KnitInCountMinColumns);
            this.OnPropertyChanged(() => this.KnitInKnittingElement);
            this.OnPropertyChanged(() => this.KnitInRepetitionWidth);
            this.OnPropertyChanged(() => this.KnitInMoveRowOffset);
            this.OnPropertyChanged(() => this.KnitInKnotColumnOffset);
            this.OnPropertyChanged(() => this.SelectedItemKnitInRowPlacement);
            this.OnPropertyChanged(() => this.CanDefineColorFieldBeginKnotColumnOffset);
        }

        /// <summary>
        /// Like OnKnitInChanged, this notifies all knit-out-backed properties, including the
        /// direction and row placement choices whose numbers Choice refreshes.
        /// </summary>
        private void OnKnitOutChanged(object sender, EventArgs<KnitOutParameterRefProperties> e)
        {
            this.OnPropertyChanged(() => this.KnitOutKnittingElement);
            this.OnPropertyChanged(() => this.KnitOutRepetitionWidth);
            this.OnPropertyChanged(() => this.KnitOutMoveRowOffset);
            this.OnPropertyChanged(() => this.KnitOutKnotColumnOffset);
            this.OnPropertyChanged(() => this.KnitOutCountRowsNotUsed);
            this.OnPropertyChanged(() => this.SelectedItemKnitOutDirection);
            this.OnPropertyChanged(() => this.SelectedItemKnitOutRowPlacement);
            this.OnPropertyChanged(() => this.CanDefineColorFieldEndKnotColumnOffset);
        }

        /// <summary>
        /// A clamp change can alter the kind, the row kind with its count, or the open choice with
        /// its offset, so all three are refreshed.
        /// </summary>
        private void OnClampChanged(object sender, EventArgs<ClampParameterRefProperties> e)
        {
            this.OnPropertyChanged(() => this.SelectedClampKindItem);
            this.OnPropertyChanged(() => this.SelectedClampRowKindItem);
            this.OnPropertyChanged(() => this.SelectedItemClampOpen);
        }

        /// <summary>
        /// Only the border position choice reads the additional part.
        /// </summary>
        private void OnAdditionalChanged(object sender, EventArgs<AdditionalParameterRefProperties> e) =>
            this.OnPropertyChanged(() => this.SelectedItemBorderPosition);

        /// <summary>
        /// The base class works on the table's row list, which needs ParentViewModel to be set.
        /// </summary>
        protected override IEnumerable<TableItemBaseWrapperViewModel<ITableItemRefColorParameter, ITableItemColorParameterViewModel>> GetInternalItems()
        {
            return this.ParentViewModel.InternalItems;
        }

        /// <summary>
        /// The highest sort index is taken from the table, so it is computed across all rows rather
        /// than this one alone.
        /// </summary>
        protected override int GetMaxSortIndex()
        {
            return this.ParentViewModel.GetMaxSortIndex();
        }

        #endregion
    }
}
