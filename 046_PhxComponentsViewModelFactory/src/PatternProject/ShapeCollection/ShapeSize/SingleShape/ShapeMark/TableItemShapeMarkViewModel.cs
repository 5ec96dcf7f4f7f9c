/*
 * A view model for one shape-mark row of a shape-mark table, exposing the row's stored values for
 * binding. Each persisted setter ignores unchanged values and otherwise writes to the data item
 * inside a TransactionManagerHelper transaction. Change notification comes back from the data
 * item's TableItemChanged event: OnTableItemChanged raises PropertyChanged for the affected
 * properties, refreshes derived lookups, and re-raises the change through ItemChanged. Selection
 * is mirrored in both directions with the global SelectionService list of selected origin or free
 * shape marks. The constructor subscribes to events, and Cleanup must be called to detach them and
 * drop the cached view models.
 */
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeMarkAlignment;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeMarkLinePos;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeSide;
using static Phx.Components.ViewModelFactory.ViewModel;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark
{
    /// <summary>
    /// The debugger shows the row's key and MarkContentKind, taken from the DebuggerDisplay
    /// property, instead of the type name.
    /// </summary>
    [DebuggerDisplay("{DebuggerDisplay}")]
    public class TableItemShapeMarkViewModel : TableItemRefPositionInfoBaseViewModel<TableShapeMarkViewModel, ITableItemRefShapeMark>, ITableItemShapeMarkViewModel
    {
        /// <summary>
        /// Holds ItemChanged subscribers through a UiWeakEvent; Cleanup clears every subscriber at
        /// once.
        /// </summary>
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent("TableItemShapeMark - ItemChanged");
        /// <summary>
        /// Selection state kept only in this view model and never persisted; it mirrors whether
        /// this item is in the global selection list.
        /// </summary>
        private bool isSelected;
        /// <summary>
        /// Created lazily by the KnittingActionIdentifierViewModel getter and then updated in place
        /// by UpdateFillingKnittingAction, so bindings keep the same instance; Cleanup sets it back
        /// to null.
        /// </summary>
        private KnittingActionIdentifierViewModel knittingActionItemViewModel;
        /// <summary>
        /// Cache for the grading-point row whose key matches GradingPointKey; it is reset whenever
        /// the data item reports a GradingPointKey change.
        /// </summary>
        private ITableItemGradingPointViewModel tableItemGradingPointViewModel;

        #region ctor

        /// <summary>
        /// The subscriptions made here are removed again in Cleanup, so Cleanup has to run before
        /// the instance is discarded.
        /// </summary>
        public TableItemShapeMarkViewModel(TableShapeMarkViewModel parentViewModel, ITableItemRefShapeMark tableDataItem)
            : base(parentViewModel, tableDataItem)
        {
            // Every change to the data item, whether made by this view model's setters or
            // elsewhere, reaches OnTableItemChanged through this handler.
            this.DataItem.TableItemChanged += this.OnTableItemChanged;

            // The selection subscription is made only when an IGlobalStatus instance can be
            // resolved; Cleanup repeats the same check before unsubscribing.
            if (DependencyInjectionFactory.GetInstance<IGlobalStatus>() != null)
                DependencyInjectionFactory.GetInstance<IGlobalStatus>().SelectionService.SelectedOriginOrFreeShapeMarkViewModels.SelectedItemsChanged += this.OnSelectedOriginOrFreeShapeMarViewModelItemsChanged;

            // Builds the grading-point lookup for the initial GradingPointKey; OnTableItemChanged
            // repeats this when the key changes.
            this.UpdateGradingPointLookupDictionary();
        }

        #endregion ctor
        /// <summary>
        /// Forwards the highlight to the knitting action view model before the base highlight.
        /// Reading KnittingActionIdentifierViewModel creates the identifier if it does not exist
        /// yet.
        /// </summary>
        public override void SetHighlightMouseOver(bool value)
        {
            this.KnittingActionIdentifierViewModel?.KnittingActionViewModel?.SetHighlightMouseOver(value);
            base.SetHighlightMouseOver(value);
        }

        /// <summary>
        /// Built from the key's Key value and MarkContentKind, separated by a tab; ToString returns
        /// the same text.
        /// </summary>
        public string DebuggerDisplay
        {
            get
            {
                return $"{nameof(TableItemShapeMarkViewModel)} {nameof(Key)} : {this.Key.Key} \t {nameof(this.MarkContentKind)} : {this.MarkContentKind}";
            }
        }

        #region Persistent properties

        /// <summary>
        /// This setter pattern repeats for the persisted properties below. An equal value returns
        /// before any transaction is opened. No PropertyChanged is raised here; it arrives once the
        /// data item fires TableItemChanged.
        /// </summary>
        public OriginKind OriginPointAllSizes
        {
            get { return DataItem.OriginPointAllSizes; }
            set
            {
                if (this.OriginPointAllSizes == value) return;

                TransactionManagerHelper.UseTransaction(
                                                       TransactionId.ShapeMarkChanged,
                                                       () => DataItem.OriginPointAllSizes = value);
            }
        }

        public bool IsPatternElementJacquardForYarnCalculation
        {
            get { return DataItem.IsPatternElementJacquardForYarnCalculation; }
            set
            {
                if (this.IsPatternElementJacquardForYarnCalculation == value) return;

                TransactionManagerHelper.UseTransaction(
                                                       TransactionId.ShapeMarkChanged,
                                                       () => DataItem.IsPatternElementJacquardForYarnCalculation = value);
            }
        }

        /// <summary>
        /// Updates the field and notifies first, then rewrites the global selection list. If
        /// assigning the list raises SelectedItemsChanged, the handler sets IsSelected to the same
        /// value and stops at the equality check, so the exchange ends after one round.
        /// </summary>
        public bool IsSelected
        {
            get { return this.isSelected; }
            set
            {
                if (value == this.isSelected) return;

                this.isSelected = value;

                this.OnAutoPropertyChanged();

                var items = DependencyInjectionFactory.GetInstance<IGlobalStatus>().SelectionService.SelectedOriginOrFreeShapeMarkViewModels;
                // The selection is copied to a list because the service's SelectedItems is
                // replaced as a whole rather than changed in place.
                var currSelItms = items.SelectedItems.ToList();

                if (this.isSelected)
                {
                    // Prevents a duplicate entry. When this item is already selected the list is
                    // not reassigned, so no further selection change is raised.
                    if (currSelItms.Contains(this)) return;

                    currSelItms.Add(this);
                }
                else
                {
                    // Removing an item that is not in the list leaves the list unchanged, but it
                    // is still assigned back below.
                    currSelItms.Remove(this);
                }

                items.SelectedItems = currSelItms;
            }

        }

        /// <summary>
        /// Tells base-class logic that this row is a mark and not a shape line.
        /// </summary>
        public override bool IsShapeLine => false;
        /// <summary>
        /// The data item can report this as empty, in which case the knitting action identifier
        /// falls back to PatternElement.
        /// </summary>
        public UnionKeKeyOrId KnittingElement
        {
            get { return DataItem.KnittingElement; }
            set
            {
                if (this.KnittingElement == value) return;

                TransactionManagerHelper.UseTransaction(
                                                       TransactionId.ShapeMarkChanged,
                                                       () => DataItem.KnittingElement = value);
            }
        }

        /// <summary>
        /// Lazy creation: when KnittingElement is empty, the identifier is built from
        /// PatternElement through UnionKeyOrIdConverter and flagged as a pattern element. Otherwise
        /// it uses KnittingElement directly with the flag false.
        /// </summary>
        public IKnittingActionIdentifierViewModel KnittingActionIdentifierViewModel
        {
            get
            {
                if (knittingActionItemViewModel == null)
                {
                    var id = this.KnittingElement;
                    var isPatternElement = false;

                    if (id.IsEmpty)
                    {
                        // The same fallback appears in UpdateFillingKnittingAction; the two must
                        // stay in step, or a rebuilt identifier and an updated one would differ.
                        id = UnionKeyOrIdConverter.ConvertPatternElementKeyOrId(this.PatternElement);
                        isPatternElement = true;
                    }

                    knittingActionItemViewModel = new KnittingActionIdentifierViewModel(ParentViewModel.PatternProjectDataViewModel.RepositoryCollectionViewModel, id, isPatternElement, false);
                }

                return knittingActionItemViewModel;
            }
        }

        public MarkContentKind MarkContentKind
        {
            get { return DataItem.MarkContentKind; }
            set
            {
                if (this.MarkContentKind == value) return;

                TransactionManagerHelper.UseTransaction(
                                                       TransactionId.ShapeMarkChanged,
                                                       () => DataItem.MarkContentKind = value);
            }
        }

        /// <summary>
        /// The data is stored as Position&lt;int&gt; but exposed as a double Point. The setter
        /// casts each coordinate to int, which truncates toward zero, so (2.7, -1.5) is stored as
        /// (2, -1).
        /// </summary>
        public Point OffsetInStitchesAtShapeLine
        {
            get { return new Point(DataItem.OffsetInStitchesAtShapeLine.X, DataItem.OffsetInStitchesAtShapeLine.Y); }
            set
            {
                if (this.OffsetInStitchesAtShapeLine == value) return;

                var newValue = new Position<int>((int)value.X, (int)value.Y);

                TransactionManagerHelper.UseTransaction(
                                                       TransactionId.ShapeMarkChanged,
                                                       () => DataItem.OffsetInStitchesAtShapeLine = newValue);
            }
        }

        /// <summary>
        /// Unit offsets keep double precision, so no rounding takes place here, unlike the stitch
        /// offset.
        /// </summary>
        public Point OffsetInUnitAtShapeLine
        {
            get { return new Point(DataItem.OffsetInUnitAtShapeLine.X, DataItem.OffsetInUnitAtShapeLine.Y); }
            set
            {
                if (this.OffsetInUnitAtShapeLine == value) return;

                var newValue = new Position<double>(value.X, value.Y);

                TransactionManagerHelper.UseTransaction(
                                                       TransactionId.ShapeMarkChanged,
                                                       () => DataItem.OffsetInUnitAtShapeLine = newValue);
            }
        }

        /// <summary>
        /// Replaces only X and keeps the current stored Y. The whole Position is written, so the
        /// data item reports OffsetInStitchesAtShapeLine, which notifies the combined, X and Y
        /// properties together.
        /// </summary>
        public int OffsetXInStitchesAtShapeLine
        {
            get { return DataItem.OffsetInStitchesAtShapeLine.X; }
            set
            {
                if (this.OffsetInStitchesAtShapeLine.X.Equals(value)) return;

                var newValue = new Position<int>(value, DataItem.OffsetInStitchesAtShapeLine.Y);

                TransactionManagerHelper.UseTransaction(
                                                       TransactionId.ShapeMarkChanged,
                                                       () => DataItem.OffsetInStitchesAtShapeLine = newValue);
            }
        }

        /// <summary>
        /// Same as the stitch X setter, but for the double unit offset; Y is kept from the stored
        /// position.
        /// </summary>
        public double OffsetXInUnitAtShapeLine
        {
            get { return DataItem.OffsetInUnitAtShapeLine.X; }
            set
            {
                if (this.OffsetInUnitAtShapeLine.X.Equals(value)) return;

                var newValue = new Position<double>(value, DataItem.OffsetInUnitAtShapeLine.Y);

                TransactionManagerHelper.UseTransaction(
                                                       TransactionId.ShapeMarkChanged,
                                                       () => DataItem.OffsetInUnitAtShapeLine = newValue);
            }
        }

        /// <summary>
        /// Keeps the stored X and replaces only Y within one transaction.
        /// </summary>
        public int OffsetYInStitchesAtShapeLine
        {
            get { return DataItem.OffsetInStitchesAtShapeLine.Y; }
            set
            {
                if (this.OffsetYInStitchesAtShapeLine == value) return;

                var newValue = new Position<int>(DataItem.OffsetInStitchesAtShapeLine.X, value);

                TransactionManagerHelper.UseTransaction(
                                                       TransactionId.ShapeMarkChanged,
                                                       () => DataItem.OffsetInStitchesAtShapeLine = newValue);
            }
        }

        /// <summary>
        /// Keeps the stored X of the unit offset and replaces only Y.
        /// </summary>
        public double OffsetYInUnitAtShapeLine
        {
            get { return DataItem.OffsetInUnitAtShapeLine.Y; }
            set
            {
                if (this.OffsetYInUnitAtShapeLine.Equals(value)) return;

                var newValue = new Position<double>(DataItem.OffsetInUnitAtShapeLine.X, value);

                TransactionManagerHelper.UseTransaction(
                                                       TransactionId.ShapeMarkChanged,
                                                       () => DataItem.OffsetInUnitAtShapeLine = newValue);
            }
        }

        /// <summary>
        /// Used as the fallback source for the knitting action identifier whenever KnittingElement
        /// is empty.
        /// </summary>
        public UnionKeyOrId PatternElement
        {
            get { return DataItem.PatternElement; }
            set
            {
                if (this.PatternElement == value) return;

                TransactionManagerHelper.UseTransaction(
                                                       TransactionId.ShapeMarkChanged,
                                                       () => DataItem.PatternElement = value);
            }
        }

        /// <summary>
        /// OnTableItemChanged also notifies SelectedShapeMarkAlignmentItemViewModel when this value
        /// changes.
        /// </summary>
        public ShapeSideAnchor Alignment
        {
            get { return DataItem.Alignment; }
            set
            {
                if (this.Alignment == value) return;

                TransactionManagerHelper.UseTransaction(
                                                       TransactionId.ShapeMarkChanged,
                                                       () => DataItem.Alignment = value);
            }
        }

        public ShapeMarkLinePos PositionAtShapeLine
        {
            get { return DataItem.PositionAtShapeLine; }
            set
            {
                if (this.PositionAtShapeLine == value) return;

                TransactionManagerHelper.UseTransaction(
                                                       TransactionId.ShapeMarkChanged,
                                                       () => DataItem.PositionAtShapeLine = value);
            }
        }

        /// <summary>
        /// Finds the shared item whose Value matches PositionAtShapeLine, or returns null if none
        /// matches. The setter needs a non-null item because it reads value.Value, and it writes
        /// through PositionAtShapeLine so the change goes through a transaction.
        /// </summary>
        public IShapeMarkLinePosItemViewModel SelectedShapeMarkLinePosItemViewModel
        {
            get { return this.ShapeMarkLinePosViewModel.Items.FirstOrDefault(itm => itm.Value == this.PositionAtShapeLine); }
            set
            {
                if (this.SelectedShapeMarkLinePosItemViewModel == value) return;

                this.PositionAtShapeLine = value.Value;
            }
        }

        /// <summary>
        /// Matches alignment items with Equals against Alignment. Setting an item writes its Value
        /// to Alignment, which opens the transaction.
        /// </summary>
        public IShapeMarkAlignmentItemViewModel SelectedShapeMarkAlignmentItemViewModel
        {
            get { return ShapeMarkAlignmentViewModel.Items.FirstOrDefault(m => m.Value.Equals(this.Alignment)); }
            set
            {
                if (this.SelectedShapeMarkAlignmentItemViewModel == value) return;

                this.Alignment = value.Value;
            }
        }

        public ShapeMarkKind ShapeMarkKind
        {
            get { return DataItem.ShapeMarkKind; }
            set
            {
                if (this.ShapeMarkKind == value) return;

                TransactionManagerHelper.UseTransaction(
                                                       TransactionId.ShapeMarkChanged,
                                                       () => DataItem.ShapeMarkKind = value);
            }
        }

        /// <summary>
        /// These option lists are requested from ViewModel.Factory on every read and are not stored
        /// in this instance.
        /// </summary>
        public IShapeMarkLinePosViewModel ShapeMarkLinePosViewModel => ViewModel.Factory.GetShapeMarkLinePosViewModel();

        public IShapeMarkAlignmentViewModel ShapeMarkAlignmentViewModel => ViewModel.Factory.GetShapeMarkAlignmentViewModel();

        public IShapeSideViewModel ShapeSideViewModel => ViewModel.Factory.GetShapeSideViewModel();

        /// <inheritdoc />
        public override ISingleShapeDataViewModel SingleShapeDataViewModel => ParentViewModel.ParentViewModel;

        /// <summary>
        /// Walks four parent levels up to the grading data and looks for the grading point whose
        /// key equals GradingPointKey. A found row is cached, but a null result is not, so the
        /// search runs again on each read until a match exists.
        /// </summary>
        public override ITableItemGradingPointViewModel TableItemGradingPointViewModel => this.tableItemGradingPointViewModel ?? (this.tableItemGradingPointViewModel = ParentViewModel.ParentViewModel.ParentViewModel.ParentViewModel.GradingDataViewModel.TableGradingPointViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(this.GradingPointKey)));

        /// <summary>
        /// Delegated to the single-shape view model on every read with no caching, so it always
        /// reflects that view model's current lines.
        /// </summary>
        public ITableItemShapeLineViewModel TableItemShapeLineViewModel => this.ParentViewModel.ParentViewModel.GetShapeLineItemViewModel(this);

        public int ZIndex
        {
            get { return DataItem.ZIndex; }
            set
            {
                if (this.ZIndex == value) return;

                TransactionManagerHelper.UseTransaction(
                                                       TransactionId.ShapeMarkChanged,
                                                       () => DataItem.ZIndex = value);
            }
        }
        #endregion Persistent properties

        /// <summary>
        /// Subscribers are held weakly. The event fires after each TableItemChanged, carrying the
        /// same property identifier.
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefShapeMarkProperties>> ItemChanged
        {
            add { this.itemChangedUiWeakEvent.Add(value); }
            remove { this.itemChangedUiWeakEvent.Remove(value); }
        }

        #region Methods
        /// <summary>
        /// Reverses the constructor's subscriptions, applying the same IGlobalStatus null check,
        /// then drops both cached view models and every ItemChanged subscriber.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();

            this.DataItem.TableItemChanged -= this.OnTableItemChanged;

            if (DependencyInjectionFactory.GetInstance<IGlobalStatus>() != null)
                DependencyInjectionFactory.GetInstance<IGlobalStatus>().SelectionService.SelectedOriginOrFreeShapeMarkViewModels.SelectedItemsChanged -= this.OnSelectedOriginOrFreeShapeMarViewModelItemsChanged;

            this.knittingActionItemViewModel = null;
            this.tableItemGradingPointViewModel = null;
            this.itemChangedUiWeakEvent.Clear();
        }

        public override string ToString()
        {
            return this.DebuggerDisplay;
        }

        #endregion

        #region Persistent properties shape mark can have different values in group

        /// <summary>
        /// These values may differ between marks of one group. MirrorKind uses the group
        /// transaction id, and Name uses its own group-name id.
        /// </summary>
        public MirrorKind MirrorKind
        {
            get { return DataItem.MirrorKind; }
            set
            {
                if (this.MirrorKind == value) return;

                TransactionManagerHelper.UseTransaction(
                                                       TransactionId.ShapeMarkGroupChanged,
                                                       () => DataItem.MirrorKind = value);
            }
        }

        public string Name
        {
            get { return DataItem.Name; }
            set
            {
                if (this.Name == value) return;

                TransactionManagerHelper.UseTransaction(
                                                       TransactionId.ShapeMarkGroupNameChanged,
                                                       () => DataItem.Name = value);
            }
        }

        #endregion Persistent properties shape mark can have different values in group

        #region EventHandler
        /// <summary>
        /// Recomputes selection from whether the new selection contains this item by Equals.
        /// Setting IsSelected to its current value returns at once, so no list rewrite follows.
        /// </summary>
        private void OnSelectedOriginOrFreeShapeMarViewModelItemsChanged(object sender, EventArgs<IEnumerable<ITableItemShapeMarkViewModel>> e)
        {
            this.IsSelected = e.Argument.Any(m => m.Equals(this));
        }

        /// <summary>
        /// Applies the KnittingElement-or-PatternElement fallback to an identifier that already
        /// exists. If none has been created yet nothing happens, and the getter builds it from the
        /// current values later.
        /// </summary>
        private void UpdateFillingKnittingAction()
        {
            var id = this.KnittingElement;
            var isPatternElement = false;

            if (id.IsEmpty)
            {
                id = UnionKeyOrIdConverter.ConvertPatternElementKeyOrId(this.PatternElement);
                isPatternElement = true;
            }

            if (this.knittingActionItemViewModel != null)
            {
                this.knittingActionItemViewModel.IsPatternElement = isPatternElement;
                this.knittingActionItemViewModel.UnionKeKeyOrId = id;
            }
        }
        /// <summary>
        /// Translates each data-item property identifier into PropertyChanged for the matching
        /// view-model properties, some of which are defined in the base class. Position values
        /// raise the combined property and both components. Identifiers without a case raise
        /// nothing here but are still forwarded below.
        /// </summary>
        private void OnTableItemChanged(object sender, EventArgs<TableItemRefShapeMarkProperties> eventArgs)
        {
            switch (eventArgs.Argument)
            {

                // One absolute position change updates the point and both its X and Y component
                // properties.
                case TableItemRefShapeMarkProperties.AbsolutePositionInCm:
                    this.OnPropertyChanged(nameof(this.AbsolutePositionInCm));
                    this.OnPropertyChanged(nameof(this.AbsolutePositionXInCm));
                    this.OnPropertyChanged(nameof(this.AbsolutePositionYInCm));
                    break;

                case TableItemRefShapeMarkProperties.AbsolutePositionInternalInCm:
                    this.OnPropertyChanged(nameof(this.AbsolutePositionInternalInCm));
                    break;

                case TableItemRefShapeMarkProperties.LastAbsolutePositionInCm:
                    this.OnPropertyChanged(nameof(this.LastAbsolutePositionInCm));
                    break;

                case TableItemRefShapeMarkProperties.IsAbsolutePositionXFixedAllSizes:
                    this.OnPropertyChanged(nameof(this.IsAbsolutePositionXFixedAllSizes));
                    break;

                case TableItemRefShapeMarkProperties.IsAbsolutePositionYFixedAllSizes:
                    this.OnPropertyChanged(nameof(this.IsAbsolutePositionYFixedAllSizes));
                    break;

                case TableItemRefShapeMarkProperties.IsAbsolutePositionXMovedInternal:
                    this.OnPropertyChanged(nameof(this.IsAbsolutePositionXMovedInternal));
                    break;

                case TableItemRefShapeMarkProperties.IsAbsolutePositionYMovedInternal:
                    this.OnPropertyChanged(nameof(this.IsAbsolutePositionYMovedInternal));
                    break;

                case TableItemRefShapeMarkProperties.TargetPositionInCm:
                    this.OnPropertyChanged(nameof(this.TargetPositionInCm));
                    break;

                case TableItemRefShapeMarkProperties.IsPatternElementJacquardForYarnCalculation:
                    this.OnPropertyChanged(nameof(this.IsPatternElementJacquardForYarnCalculation));
                    break;

                case TableItemRefShapeMarkProperties.ShapeMarkKind:
                    this.OnPropertyChanged(nameof(this.ShapeMarkKind));
                    break;

                case TableItemRefShapeMarkProperties.PositionAtShapeLine:
                    this.OnPropertyChanged(nameof(this.PositionAtShapeLine));
                    break;

                case TableItemRefShapeMarkProperties.OffsetInUnitAtShapeLine:
                    this.OnPropertyChanged(nameof(this.OffsetInUnitAtShapeLine));
                    this.OnPropertyChanged(nameof(this.OffsetXInUnitAtShapeLine));
                    this.OnPropertyChanged(nameof(this.OffsetYInUnitAtShapeLine));
                    break;

                case TableItemRefShapeMarkProperties.OffsetInStitchesAtShapeLine:
                    this.OnPropertyChanged(nameof(this.OffsetInStitchesAtShapeLine));
                    this.OnPropertyChanged(nameof(this.OffsetXInStitchesAtShapeLine));
                    this.OnPropertyChanged(nameof(this.OffsetYInStitchesAtShapeLine));
                    break;

                case TableItemRefShapeMarkProperties.Key:
                    this.OnPropertyChanged(nameof(this.Key));
                    break;

                case TableItemRefShapeMarkProperties.MarkContentKind:
                    this.OnPropertyChanged(nameof(this.MarkContentKind));
                    break;

                // The identifier depends on both KnittingElement and PatternElement, so a change
                // to either one refreshes it.
                case TableItemRefShapeMarkProperties.KnittingElement:
                    this.OnPropertyChanged(nameof(this.KnittingElement));
                    this.UpdateFillingKnittingAction();
                    break;

                case TableItemRefShapeMarkProperties.PatternElement:
                    this.OnPropertyChanged(nameof(this.PatternElement));
                    this.UpdateFillingKnittingAction();
                    break;

                case TableItemRefShapeMarkProperties.Alignment:
                    this.OnPropertyChanged(nameof(this.Alignment));
                    this.OnPropertyChanged(nameof(this.SelectedShapeMarkAlignmentItemViewModel));
                    break;

                // Order matters: the lookup is rebuilt and the cache cleared before
                // TableItemGradingPointViewModel is raised, so bindings that re-read it find the
                // row for the new key.
                case TableItemRefShapeMarkProperties.GradingPointKey:
                    this.OnPropertyChanged(nameof(this.GradingPointKey));
                    this.UpdateGradingPointLookupDictionary();
                    this.tableItemGradingPointViewModel = null;
                    this.OnPropertyChanged(nameof(this.TableItemGradingPointViewModel));
                    break;

                case TableItemRefShapeMarkProperties.ZIndex:
                    this.OnPropertyChanged(nameof(this.ZIndex));
                    break;

                case TableItemRefShapeMarkProperties.OriginPointAllSizes:
                    this.OnPropertyChanged(nameof(this.OriginPointAllSizes));
                    break;

                case TableItemRefShapeMarkProperties.AbsolutePositionInStitches:
                    this.OnPropertyChanged(nameof(this.AbsolutePositionInStitches));
                    this.OnPropertyChanged(nameof(this.AbsolutePositionXInStitches));
                    this.OnPropertyChanged(nameof(this.AbsolutePositionYInStitches));
                    break;

                case TableItemRefShapeMarkProperties.IsAbsolutePositionXFixedForGroupMove:
                    this.OnPropertyChanged(nameof(this.IsAbsolutePositionXFixedForGroupMove));
                    break;

                case TableItemRefShapeMarkProperties.IsAbsolutePositionYFixedForGroupMove:
                    this.OnPropertyChanged(nameof(this.IsAbsolutePositionYFixedForGroupMove));
                    break;

                case TableItemRefShapeMarkProperties.GroupPositionInPercentage:
                    this.OnPropertyChanged(nameof(this.GroupPositionInPercentage));
                    break;

                case TableItemRefShapeMarkProperties.MirrorKind:
                    this.OnPropertyChanged(nameof(this.MirrorKind));
                    break;

                case TableItemRefShapeMarkProperties.Name:
                    this.OnPropertyChanged(nameof(this.Name));
                    break;
            }

            // Forwarded for every identifier, including ones without a case above, so ItemChanged
            // listeners see all data-item changes.
            this.itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefShapeMarkProperties>(eventArgs.Argument));
        }

        /// <summary>
        /// A pattern element collection change can alter what the current PatternElement resolves
        /// to, so the knitting action identifier is refreshed.
        /// </summary>
        internal void OnPatternCollectionChanged(EventArgs<PatternElementsCollectionChangeType, IPatternElementData> eventArgs)
        {
            this.UpdateFillingKnittingAction();
        }

        #endregion
    }
}
