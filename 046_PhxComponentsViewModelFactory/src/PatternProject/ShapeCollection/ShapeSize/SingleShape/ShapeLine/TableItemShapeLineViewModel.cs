/*
 * Wraps one shape-line data item as a bindable view model. Each writable property reads straight
 * from the data item and writes back inside a transaction. Change events from the data item are
 * turned into property-changed notifications and then re-raised on this object's own ItemChanged
 * event. Helper view models for the line functions (narrowing, widening, bind off, fade out and
 * the rest) are built on first access and cached in fields. Main lines also collect their sub
 * lines, and every line keeps its shape marks in step with ShapeMarkKeys. SetShapeElementParent
 * should run before the helpers that need the default line values are first read, and Cleanup
 * undoes the subscriptions and caches.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine.Node;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeCurveType;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Translation;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine
{
    /// <summary>
    /// The debugger shows the text built by the DebuggerDisplay property below, which ToString also
    /// returns.
    /// </summary>
    [DebuggerDisplay("{DebuggerDisplay}")]
    public class TableItemShapeLineViewModel : TableItemRefPositionInfoBaseViewModel<TableShapeLineViewModel, ITableItemRefShapeLine>, ITableItemShapeLineViewModel
    {
        #region private fields

        /// <summary>
        /// Backs the public ItemChanged event. It fires from the SortIndex setter and at the end of
        /// OnTableItemChanged, and Cleanup clears its handlers.
        /// </summary>
        private readonly UiWeakEvent itemChangedUiWeakEvent = new("TableItemShapeLine - ItemChanged");

        /// <summary>
        /// Backing fields for the lazily built helper view models. Each stays null until its
        /// property is first read. The methods that fan out calls (highlight, language, cleanup,
        /// default-value changes) use ?. on these fields, so helpers that were never built are
        /// skipped rather than created.
        /// </summary>
        private BindOffRefViewModel? bindOffViewModel;
        private CurveParameterRefViewModel? curveParameterViewModel;
        private FadeOutRefViewModel? fadeOutViewModel;
        private GoreDataRefViewModel? goreDataViewModel;
        private MultiStepNarrowingRefViewModel? multiStepNarrowingViewModel;
        private MultiStepWideningRefViewModel? multiStepWideningViewModel;
        private NarrowingRefViewModel? narrowingViewModel;
        private RasterizeInformationViewModel? rasterizeInformationViewModel;
        /// <summary>
        /// Held only in this view model, not in the data item. It stays at -1 until the internal
        /// setter assigns an index.
        /// </summary>
        private int sortIndex = -1;
        private SteppingPresetRefViewModel? steppingPresetViewModel;
        private StitchLengthBorderViewModel? stitchLengthBorderViewModel;
        /// <summary>
        /// Cache for the grading point found by GradingPointKey. OnTableItemChanged clears it when
        /// that key changes, so the next read searches again.
        /// </summary>
        private ITableItemGradingPointViewModel? tableItemGradingPointViewModel;
        private WideningRefViewModel? wideningViewModel;
        /// <summary>
        /// Filled and emptied only through UpdateSubLineItems. The public read-only wrapper over it
        /// is created only for main lines.
        /// </summary>
        internal AsyncObservableCollection<ITableItemShapeLineViewModel> SubTableItemShapeLines { get; } = new();
        /// <summary>
        /// Kept in step with ShapeMarkKeys by UpdateShapeMarkItems, and exposed through
        /// TableItemShapeMarkCollection.
        /// </summary>
        internal AsyncObservableCollection<ITableItemShapeMarkViewModel> TableItemShapeMarks { get; } = new();
        /// <summary>
        /// Cache for the line found by ShapeLineMirroredKey. It is reset when that key changes.
        /// </summary>
        private ITableItemShapeLineViewModel? shapeLineMirroredViewModel;
        /// <summary>
        /// Cache for the stitch density item found by StitchDensityKey. It is reset when that key
        /// changes.
        /// </summary>
        private ITableItemStitchDensityViewModel? stitchDensityViewModel;
        #endregion private fields


        #region constructor

        /// <summary>
        /// The steps run in a set order. The data-item subscription comes first so that no change
        /// is missed. The shape marks are filled before the read-only wrapper is made. The grading
        /// point lookup is built last, once the item is wired.
        /// </summary>
        public TableItemShapeLineViewModel(TableShapeLineViewModel parentViewModel, ITableItemRefShapeLine tableDataItem) : base(parentViewModel, tableDataItem)
        {
            // Subscribing here routes every later data-item change through OnTableItemChanged.
            // Cleanup removes this handler again.
            DataItem.TableItemChanged += OnTableItemChanged;
            // Runs before the wrapper below exists, so the first view of the mark collection
            // already holds the marks found for the current keys.
            UpdateShapeMarkItems();
            TableItemShapeMarkCollection = new ReadOnlyObservableCollection<ITableItemShapeMarkViewModel>(TableItemShapeMarks);
            // IsMainLine is the negation of the data item's IsSubItem. For a sub line the wrapper
            // is never created, so SubTableItemShapeLineCollection stays null.
            if (IsMainLine)
            {
                SubTableItemShapeLineCollection = new ReadOnlyObservableCollection<ITableItemShapeLineViewModel>(SubTableItemShapeLines);
            }

            // Called again from OnTableItemChanged when GradingPointKey changes.
            UpdateGradingPointLookupDictionary();
        }

        #endregion constructor

        #region public interface

        /// <summary>
        /// Builds text such as "TableItemShapeLineViewModel Key : 5 \t LineSizeXInStitches : 12 \t
        /// LineSizeYInStitches : 30", using the raw Key.Key value and the two stitch sizes.
        /// </summary>
        public string DebuggerDisplay => $"{nameof(TableItemShapeLineViewModel)} {nameof(Key)} : {Key.Key} \t {nameof(LineSizeXInStitches)} : {LineSizeXInStitches} \t {nameof(LineSizeYInStitches)} : {LineSizeYInStitches}";

        /// <summary>
        /// A constant true, fixed at construction, that identifies this table item as a shape line
        /// to code working against the base type.
        /// </summary>
        public override bool IsShapeLine { get; } = true;

        #region private members

        /// <summary>
        /// Holds null until SetShapeElementParent fetches the grading defaults. Bind off, fade out,
        /// both multi-step helpers, narrowing, widening and stitch length border receive this value
        /// when they are first built. Reading any of them before a parent is set hands them null.
        /// </summary>
        private IDefaultShapeLineValuesViewModel DefaultShapeLineValuesViewModel { get; set; } = null!;

        #endregion private members

        /// <summary>
        /// Built once on first read with this line and the default values, and cached in the field
        /// until Cleanup clears it.
        /// </summary>
        public IBindOffRefViewModel BindOffViewModel => bindOffViewModel ??=
            new BindOffRefViewModel(this, DefaultShapeLineValuesViewModel);

        /// <summary>
        /// Passes the data item's curve parameter through on every read, with no caching.
        /// </summary>
        public ICurveParameterRef CurveParameterForMainLine => DataItem.CurveParameterForMainLine;

        /// <summary>
        /// Wraps the same data object that CurveParameterForMainLine returns. The wrapper is
        /// cached, so later reads return the first wrapper even if the data item later returns a
        /// different object.
        /// </summary>
        public ICurveParameterRefViewModel CurveParameterForMainLineViewModel => curveParameterViewModel ??=
            new CurveParameterRefViewModel(this, DataItem.CurveParameterForMainLine);

        public IFadeOutRefViewModel FadeOutViewModel => fadeOutViewModel ??=
            new FadeOutRefViewModel(this, DefaultShapeLineValuesViewModel, DataItem.FadeOut);

        /// <summary>
        /// The gore wrapper gets only the data object; it receives neither this line nor the
        /// default values.
        /// </summary>
        public IGoreDataRefViewModel GoreDataForMainLineViewModel => goreDataViewModel ??=
            new GoreDataRefViewModel(DataItem.GoreDataForMainLine);

        /// <summary>
        /// Like the other function helpers, it gets this line, the defaults and its own section of
        /// the data item.
        /// </summary>
        public IMultiStepNarrowingRefViewModel MultiStepNarrowingViewModel => multiStepNarrowingViewModel ??=
            new MultiStepNarrowingRefViewModel(this, DefaultShapeLineValuesViewModel, DataItem.MultiStepNarrowing);

        public IMultiStepWideningRefViewModel MultiStepWideningViewModel => multiStepWideningViewModel ??=
            new MultiStepWideningRefViewModel(this, DefaultShapeLineValuesViewModel, DataItem.MultiStepWidening);

        public IStitchLengthBorderViewModel StitchLengthBorderViewModel => stitchLengthBorderViewModel ??=
            new StitchLengthBorderViewModel(this, DefaultShapeLineValuesViewModel);

        public INarrowingRefViewModel NarrowingViewModel => narrowingViewModel ??=
            new NarrowingRefViewModel(this, DefaultShapeLineValuesViewModel, DataItem.Narrowing);

        /// <summary>
        /// Built from the data item's rasterize information and cached until Cleanup.
        /// </summary>
        public IRasterizeInformationViewModel RasterizeInformationViewModel => rasterizeInformationViewModel ??=
            new RasterizeInformationViewModel(this, DataItem.RasterizeInformation);

        /// <summary>
        /// Assigned only by SetShapeElementParent, and only once. It stays null until then.
        /// </summary>
        public IShapeElementDataViewModel ShapeElementDataViewModel { get; private set; } = null!;

        /// <summary>
        /// Climbs two levels, from the owning table to that table's parent.
        /// </summary>
        public override ISingleShapeDataViewModel SingleShapeDataViewModel => ParentViewModel.ParentViewModel;
        
        /// <summary>
        /// A pure view-model value that has no transaction or data-item write. A change fires
        /// ItemChanged with SortIndex and then the auto property notification. Assigning the
        /// current value does nothing.
        /// </summary>
        public int SortIndex
        {
            get => sortIndex;
            internal set
            {
                // Prevents repeated events when callers reassign the same index, for example 3
                // over 3.
                if (SortIndex == value)
                {
                    return;
                }

                sortIndex = value;
                itemChangedUiWeakEvent.FireEvent(this,
                    new EventArgs<TableItemShapeLineViewModelProperties>(TableItemShapeLineViewModelProperties.SortIndex));
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Built from the stepping preset data alone, with no link back to this line.
        /// </summary>
        public ISteppingPresetRefViewModel SteppingPresetViewModel => steppingPresetViewModel ??=
            new SteppingPresetRefViewModel(DataItem.SteppingPreset);

        /// <summary>
        /// Null for sub lines, because the constructor only creates it when IsMainLine is true.
        /// </summary>
        public ReadOnlyObservableCollection<ITableItemShapeLineViewModel> SubTableItemShapeLineCollection { get; }

        /// <summary>
        /// Climbs four parent levels to the grading data and searches its grading point items by
        /// key. When no item matches, the result is null. Because ??= runs again while the field is
        /// null, a failed lookup is retried on each read instead of being cached.
        /// </summary>
        public override ITableItemGradingPointViewModel TableItemGradingPointViewModel =>
            tableItemGradingPointViewModel ??= ParentViewModel.ParentViewModel.ParentViewModel.ParentViewModel.GradingDataViewModel.TableGradingPointViewModel.Items
                .FirstOrDefault(itm => itm.Key.Equals(GradingPointKey))!;

        public ReadOnlyObservableCollection<ITableItemShapeMarkViewModel> TableItemShapeMarkCollection { get; }

        public IWideningRefViewModel WideningViewModel => wideningViewModel ??=
            new WideningRefViewModel(this, DefaultShapeLineValuesViewModel, DataItem.Widening);

        /// <summary>
        /// Asks the parent's shape mark table to create an item. This does not add it anywhere;
        /// AddLineDependentTableItemShapeMark does that.
        /// </summary>
        public ITableItemRefShapeMark CreateTableItemShapeMark()
        {
            return ParentViewModel.TableShapeMarkViewModel.CreateItem();
        }

        /// <summary>
        /// Tags the mark as line dependent and adds it to the parent's shape mark table. It then
        /// appends the key to this line's ShapeMarkKeys. For example, keys [3, 7] plus new key 9
        /// become [3, 7, 9]. The method returns the view model the table produced for the new mark.
        /// </summary>
        public ITableItemShapeMarkViewModel AddLineDependentTableItemShapeMark(ITableItemRefShapeMark newTableItemShapeMark)
        {
            // Set before the item is handed to the table, so the table receives it already tagged.
            newTableItemShapeMark.ShapeMarkKind = ShapeMarkKind.LineDependend;
            var item = ParentViewModel.TableShapeMarkViewModel.AddItem(newTableItemShapeMark);
            var lstKeys = ShapeMarkKeys.ToList();
            lstKeys.Add(newTableItemShapeMark.Key);
            // The ShapeMarkKeys setter compares arrays by reference, so assigning this fresh array
            // always counts as a change and is written inside a transaction.
            ShapeMarkKeys = lstKeys.ToArray();
            return item;
        }
        
        public void RemoveTableItemShapeMark(ITableItemShapeMarkViewModel tableItemShapeMarkToRemove)
        {
            // Removal goes through the parent's shape mark table. This method does not change
            // ShapeMarkKeys.
            ParentViewModel.TableShapeMarkViewModel.RemoveItem(tableItemShapeMarkToRemove);
        }
        
        public ITableItemShapeLineViewModel GetMainLine()
        {
            // The parent table decides which main line this line belongs to. For a main line that
            // may be the line itself.
            return ParentViewModel.GetMainLine(this);
        }

        /// <summary>
        /// Handlers are stored in the weak event object rather than in a delegate field. Cleanup
        /// clears them all at once.
        /// </summary>
        public event EventHandler<EventArgs<TableItemShapeLineViewModelProperties>>? ItemChanged
        {
            add => itemChangedUiWeakEvent.Add(value);
            remove => itemChangedUiWeakEvent.Remove(value);
        }

        /// <summary>
        /// Leaves early when the highlight state is unchanged. Otherwise it passes the value to the
        /// knitting actions of the one function helper that matches ShapeLineFunctionType, then to
        /// fade out, stitch density and both stitch length defaults. The base call comes last.
        /// Helpers not yet built are skipped and are not created.
        /// </summary>
        public override void SetHighlightMouseOver(bool value)
        {
            if (HasHighlightMouseOver == value)
            {
                return;
            }

            // Only one function helper is touched. For example, on a Widening line a narrowing
            // helper that was built earlier keeps its old highlight. Function types with no case
            // here skip straight to the shared calls below.
            switch (ShapeLineFunctionType)
            {
                case ShapeLineFunctionType.Narrowing:
                    {
                        // Both the specific knitting action and the inherited default action get
                        // the same highlight value.
                        narrowingViewModel?.FillingKnittingActionIdentifierWithInheritanceViewModel?.KnittingActionViewModel?.SetHighlightMouseOver(value);
                        narrowingViewModel?.FillingKnittingActionIdentifierWithInheritanceViewModel?.DefaultKnittingActionViewModel?.SetHighlightMouseOver(value);
                        break;
                    }
                case ShapeLineFunctionType.Widening:
                    {
                        wideningViewModel?.FillingKnittingActionIdentifierWithInheritanceViewModel?.KnittingActionViewModel?.SetHighlightMouseOver(value);
                        wideningViewModel?.FillingKnittingActionIdentifierWithInheritanceViewModel?.DefaultKnittingActionViewModel?.SetHighlightMouseOver(value);
                        break;
                    }
                case ShapeLineFunctionType.MultiStepNarrowing:
                    {
                        multiStepNarrowingViewModel?.FillingKnittingActionIdentifierWithInheritanceViewModel?.KnittingActionViewModel?.SetHighlightMouseOver(value);
                        multiStepNarrowingViewModel?.FillingKnittingActionIdentifierWithInheritanceViewModel?.DefaultKnittingActionViewModel?.SetHighlightMouseOver(value);
                        break;
                    }
                case ShapeLineFunctionType.MultiStepWidening:
                    {
                        multiStepWideningViewModel?.FillingKnittingActionIdentifierWithInheritanceViewModel?.KnittingActionViewModel?.SetHighlightMouseOver(value);
                        multiStepWideningViewModel?.FillingKnittingActionIdentifierWithInheritanceViewModel?.DefaultKnittingActionViewModel?.SetHighlightMouseOver(value);
                        break;
                    }
                case ShapeLineFunctionType.BindOff:
                // case ShapeLineFunctionType.DoubleTurn: (other version)
                    {
                        bindOffViewModel?.FillingKnittingActionIdentifierWithInheritanceViewModel?.KnittingActionViewModel?.SetHighlightMouseOver(value);
                        bindOffViewModel?.FillingKnittingActionIdentifierWithInheritanceViewModel?.DefaultKnittingActionViewModel?.SetHighlightMouseOver(value);
                        break;
                    }
            }

            // Fade out is highlighted whatever the function type is.
            fadeOutViewModel?.FillingKnittingActionIdentifierWithInheritanceViewModel?.KnittingActionViewModel?.SetHighlightMouseOver(value);
            fadeOutViewModel?.FillingKnittingActionIdentifierWithInheritanceViewModel?.DefaultKnittingActionViewModel?.SetHighlightMouseOver(value);

            stitchDensityViewModel?.SetHighlightMouseOver(value);

            // For stitch length, only the default stitch lengths of the front and rear usage
            // receive the highlight.
            stitchLengthBorderViewModel?.StitchLengthUsageFrontViewModel.DefaultStitchLengthViewModel?.SetHighlightMouseOver(value);
            stitchLengthBorderViewModel?.StitchLengthUsageRearViewModel.DefaultStitchLengthViewModel?.SetHighlightMouseOver(value);
            // Runs after the early-return check has read HasHighlightMouseOver, so that check sees
            // the state from before this call.
            base.SetHighlightMouseOver(value);
        }

        /// <summary>
        /// Passes the language change to the nine helper fields listed here, where they have been
        /// built, and then to the base class.
        /// </summary>
        public override void ChangeLanguage()
        {
            curveParameterViewModel?.ChangeLanguage();
            fadeOutViewModel?.ChangeLanguage();
            goreDataViewModel?.ChangeLanguage();
            multiStepNarrowingViewModel?.ChangeLanguage();
            multiStepWideningViewModel?.ChangeLanguage();
            narrowingViewModel?.ChangeLanguage();
            steppingPresetViewModel?.ChangeLanguage();
            wideningViewModel?.ChangeLanguage();
            rasterizeInformationViewModel?.ChangeLanguage();
            base.ChangeLanguage();
        }

        /// <summary>
        /// The base class is cleaned up first. Then the data-item handler is removed, the built
        /// helpers are cleaned up, both collections are cleared through the factory, and every
        /// cache field is set to null. Clearing the weak event last means no ItemChanged handler
        /// survives.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
            // Without this removal the data item would keep calling OnTableItemChanged on a
            // cleaned-up view model.
            DataItem.TableItemChanged -= OnTableItemChanged;
            curveParameterViewModel?.Cleanup();
            fadeOutViewModel?.Cleanup();
            goreDataViewModel?.Cleanup();
            multiStepNarrowingViewModel?.Cleanup();
            multiStepWideningViewModel?.Cleanup();
            narrowingViewModel?.Cleanup();
            steppingPresetViewModel?.Cleanup();
            wideningViewModel?.Cleanup();
            rasterizeInformationViewModel?.Cleanup();

            if (SubTableItemShapeLines != null)
            {
                Factory.ClearSyncToUiThread(SubTableItemShapeLines);
            }

            if (TableItemShapeMarks != null)
            {
                Factory.ClearSyncToUiThread(TableItemShapeMarks);
            }

            // After nulling, any later read of a lazy property would build a fresh helper, and
            // DefaultShapeLineValuesViewModel would still be passed to it.
            bindOffViewModel = null;
            curveParameterViewModel = null;
            fadeOutViewModel = null;
            goreDataViewModel = null;
            multiStepNarrowingViewModel = null;
            multiStepWideningViewModel = null;
            narrowingViewModel = null;
            rasterizeInformationViewModel = null;
            steppingPresetViewModel = null;
            stitchLengthBorderViewModel = null;
            tableItemGradingPointViewModel = null;
            wideningViewModel = null;
            shapeLineMirroredViewModel = null;
            stitchDensityViewModel = null;

            // Removes every subscriber in one step, including those that never unsubscribed.
            itemChangedUiWeakEvent.Clear();
        }

        public override string ToString()
        {
            // Gives logs and string conversions the same text the debugger shows.
            return DebuggerDisplay;
        }

        /// <summary>
        /// Keeps this main line's sub-line collection in step with table changes. On Added, the sub
        /// line first inherits this line's shape element when one is set, and is then appended. On
        /// Removed it is taken out. Any other change type is ignored.
        /// </summary>
        public void UpdateSubLineItems(TableChangeType changeType, TableItemShapeLineViewModel changedItem)
        {
            switch (changeType)
            {
                case TableChangeType.Added:
                    {
                        // If this line has no shape element yet, the sub line is added without
                        // one, and this method never sets it later.
                        if (ShapeElementDataViewModel != null)
                        {
                            // Passes the same element, so the sub line either takes it for the
                            // first time or already holds it. Holding a different element makes
                            // SetShapeElementParent throw.
                            changedItem.SetShapeElementParent(ShapeElementDataViewModel);
                        }
                        SubTableItemShapeLines.Add(changedItem);
                        break;
                    }
                case TableChangeType.Removed:
                    {
                        SubTableItemShapeLines.Remove(changedItem);
                        break;
                    }
            }
        }

        #endregion public interface

        /// <summary>
        /// The first call stores the element, fetches the default line values from the grading
        /// properties four parent levels up, and subscribes to their changes. A later call with the
        /// same element does nothing. A call with a different element throws.
        /// </summary>
        internal void SetShapeElementParent(IShapeElementDataViewModel shapeElementDataViewModel)
        {
            if (ShapeElementDataViewModel == null)
            {
                ShapeElementDataViewModel = shapeElementDataViewModel;
                // Must happen before the function helpers are first read, because each one
                // captures this value when it is built.
                DefaultShapeLineValuesViewModel = ParentViewModel.ParentViewModel.ParentViewModel.ParentViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.DefaultShapeLineValuesViewModel;
                // Routes default-value changes to the helpers through OnDefaultValuesChanged.
                DefaultShapeLineValuesViewModel.ItemChanged += OnDefaultValuesChanged;
            }
            else
            {
                // Compares references, so only the exact same instance counts as a repeat call.
                if (ShapeElementDataViewModel != shapeElementDataViewModel)
                {
                    throw new Exception("ShapeLine has already a ShapeElementParent");
                }
            }
        }

        /// <summary>
        /// Forwards a default-value change only to the seven helpers that were built with the
        /// defaults. Curve parameter, gore data, stepping preset and rasterize information are not
        /// included. Helpers built later read the current defaults when they are created.
        /// </summary>
        private void OnDefaultValuesChanged(object? sender, EventArgs<DefaultShapeLineValueProperties> e)
        {
            bindOffViewModel?.OnDefaultValuesChanged(sender, e);
            fadeOutViewModel?.OnDefaultValuesChanged(sender, e);
            multiStepNarrowingViewModel?.OnDefaultValuesChanged(sender, e);
            multiStepWideningViewModel?.OnDefaultValuesChanged(sender, e);
            narrowingViewModel?.OnDefaultValuesChanged(sender, e);
            wideningViewModel?.OnDefaultValuesChanged(sender, e);
            stitchLengthBorderViewModel?.OnDefaultValuesChanged(sender, e);
        }

        /// <summary>
        /// Maps the data item's property enum to this view model's enum by name. For example, a
        /// data-side "SortIndex" becomes the view-side SortIndex. It then raises the matching
        /// notifications, resets caches that depend on changed keys, and finally re-raises the
        /// change on ItemChanged. Every data-side name must exist in
        /// TableItemShapeLineViewModelProperties, or Enum.Parse throws ArgumentException.
        /// </summary>
        private void OnTableItemChanged(object? sender, EventArgs<TableItemRefShapeLineProperties> e)
        {
            // Parses by name, not by number, so the two enums may number their members differently
            // as long as the names match.
            var newArg = (TableItemShapeLineViewModelProperties)Enum.Parse(typeof(TableItemShapeLineViewModelProperties), e.Argument.ToString());

            switch (newArg)
            {
                case TableItemShapeLineViewModelProperties.Key:
                    {
                        OnPropertyChanged(() => Key);
                        break;
                    }
                // The order matters. The lookup dictionary is rebuilt and the cache cleared before
                // the notification, so a binding that re-reads TableItemGradingPointViewModel
                // searches with the new key.
                case TableItemShapeLineViewModelProperties.GradingPointKey:
                    {
                        OnPropertyChanged(() => GradingPointKey);
                        UpdateGradingPointLookupDictionary();
                        tableItemGradingPointViewModel = null;
                        OnPropertyChanged(() => TableItemGradingPointViewModel);
                        break;
                    }
                case TableItemShapeLineViewModelProperties.AbsolutePositionInCm:
                    {
                        OnPropertyChanged(() => AbsolutePositionInCm);
                        break;
                    }
                case TableItemShapeLineViewModelProperties.AbsolutePositionInternalInCm:
                    {
                        OnPropertyChanged(() => AbsolutePositionInternalInCm);
                        break;
                    }
                case TableItemShapeLineViewModelProperties.LastAbsolutePositionInCm:
                    {
                        OnPropertyChanged(() => LastAbsolutePositionInCm);
                        break;
                    }
                case TableItemShapeLineViewModelProperties.TargetPositionInCm:
                    {
                        OnPropertyChanged(() => TargetPositionInCm);
                        break;
                    }
                case TableItemShapeLineViewModelProperties.IsAbsolutePositionXFixedAllSizes:
                    {
                        OnPropertyChanged(() => IsAbsolutePositionXFixedAllSizes);
                        break;
                    }
                case TableItemShapeLineViewModelProperties.IsAbsolutePositionYFixedAllSizes:
                    {
                        OnPropertyChanged(() => IsAbsolutePositionYFixedAllSizes);
                        break;
                    }
                case TableItemShapeLineViewModelProperties.IsAbsolutePositionXMovedInternal:
                    {
                        OnPropertyChanged(() => IsAbsolutePositionXMovedInternal);
                        break;
                    }
                case TableItemShapeLineViewModelProperties.IsAbsolutePositionYMovedInternal:
                    {
                        OnPropertyChanged(() => IsAbsolutePositionYMovedInternal);
                        break;
                    }
                case TableItemShapeLineViewModelProperties.LineHandKnittingXInStitches:
                    {
                        OnPropertyChanged(() => LineHandKnittingXInStitches);
                        break;
                    }
                case TableItemShapeLineViewModelProperties.LineHandKnittingYInCourses:
                    {
                        OnPropertyChanged(() => LineHandKnittingYInCourses);
                        break;
                    }
                case TableItemShapeLineViewModelProperties.LineSizeXInCm:
                    {
                        OnPropertyChanged(() => LineSizeXInCm);
                        break;
                    }
                case TableItemShapeLineViewModelProperties.LineSizeYInCm:
                    {
                        OnPropertyChanged(() => LineSizeYInCm);
                        break;
                    }
                case TableItemShapeLineViewModelProperties.LineSteppingXInStitches:
                    {
                        OnPropertyChanged(() => LineSteppingXInStitches);
                        break;
                    }
                case TableItemShapeLineViewModelProperties.LineSteppingYInStitches:
                    {
                        OnPropertyChanged(() => LineSteppingYInStitches);
                        break;
                    }
                case TableItemShapeLineViewModelProperties.IsStartGeometry:
                    {
                        OnPropertyChanged(() => IsStartGeometry);
                        break;
                    }
                case TableItemShapeLineViewModelProperties.DeviationPositionInStitches:
                    {
                        OnPropertyChanged(() => DeviationPositionInStitches);
                        break;
                    }
                case TableItemShapeLineViewModelProperties.EffectiveCurveLengthInCm:
                    {
                        OnPropertyChanged(() => EffectiveCurveLengthInCm);
                        break;
                    }
                case TableItemShapeLineViewModelProperties.IsMonitoringDistanceExceed:
                    {
                        OnPropertyChanged(() => IsMonitoringDistanceExceed);
                        break;
                    }
                case TableItemShapeLineViewModelProperties.ErrorState:
                    {
                        OnPropertyChanged(() => ErrorState);
                        break;
                    }
                // A change to the position also changes its X and Y projections, so all three are
                // announced.
                case TableItemShapeLineViewModelProperties.TargetPositionInStitches:
                    {
                        OnPropertyChanged(() => TargetPositionInStitches);
                        OnPropertyChanged(() => TargetPositionInStitchesX);
                        OnPropertyChanged(() => TargetPositionInStitchesY);
                        break;
                    }
                case TableItemShapeLineViewModelProperties.LineSizeXInStitches:
                    {
                        OnPropertyChanged(() => LineSizeXInStitches);
                        break;
                    }
                case TableItemShapeLineViewModelProperties.LineSizeYInStitches:
                    {
                        OnPropertyChanged(() => LineSizeYInStitches);
                        break;
                    }
                // Besides the value and its lookup view model, the fade-out edit state is
                // refreshed for this line and each sub line. Those edit states depend on the curve
                // type.
                case TableItemShapeLineViewModelProperties.ShapeCurveTypeForMainLine:
                    {
                        OnPropertyChanged(() => ShapeCurveTypeForMainLine);
                        OnPropertyChanged(() => ShapeCurveTypeForMainLineViewModel);
                        fadeOutViewModel?.UpdateCanEdit();
                        // The cast to the concrete class reaches each sub line's private fade-out
                        // field. An element of another ITableItemShapeLineViewModel type would
                        // make the cast throw.
                        foreach (ITableItemShapeLineViewModel shapeLine in SubTableItemShapeLines)
                        {
                            ((TableItemShapeLineViewModel?)shapeLine)?.fadeOutViewModel?.UpdateCanEdit();
                        }

                        break;
                    }
                case TableItemShapeLineViewModelProperties.SteppingFactor:
                    {
                        OnPropertyChanged(() => SteppingFactor);
                        break;
                    }
                case TableItemShapeLineViewModelProperties.SteppingFactorHandKnitting:
                    {
                        OnPropertyChanged(() => SteppingFactorHandKnitting);
                        break;
                    }
                case TableItemShapeLineViewModelProperties.GroupFactor:
                    {
                        OnPropertyChanged(() => GroupFactor);
                        break;
                    }
                case TableItemShapeLineViewModelProperties.GroupFactorId:
                    {
                        OnPropertyChanged(() => GroupFactorId);
                        break;
                    }
                case TableItemShapeLineViewModelProperties.IsDynamicLineFunction:
                    {
                        OnPropertyChanged(() => IsDynamicLineFunction);
                        break;
                    }
                case TableItemShapeLineViewModelProperties.IsSteppingFactorFixedForSubLine:
                    {
                        OnPropertyChanged(() => IsSteppingFactorFixedForSubLine);
                        break;
                    }
                case TableItemShapeLineViewModelProperties.IsGoreKnitting:
                    {
                        OnPropertyChanged(() => IsGoreKnitting);
                        break;
                    }
                // The fade-out edit state is refreshed here because it depends on this flag.
                case TableItemShapeLineViewModelProperties.IsEndRowCompensationRow:
                    {
                        OnPropertyChanged(() => IsEndRowCompensationRow);
                        fadeOutViewModel?.UpdateCanEdit();
                        break;
                    }
                case TableItemShapeLineViewModelProperties.IsHandKnittingSuppressFirstYForSubLine:
                    {
                        OnPropertyChanged(() => IsHandKnittingSuppressFirstYForSubLine);
                        break;
                    }
                case TableItemShapeLineViewModelProperties.IsHandKnittingSubstitutionRowForSubLine:
                    {
                        OnPropertyChanged(() => IsHandKnittingSubstitutionRowForSubLine);
                        break;
                    }
                case TableItemShapeLineViewModelProperties.IsHorizontalAlwaysToOriginForMainLine:
                    {
                        OnPropertyChanged(() => IsHorizontalAlwaysToOriginForMainLine);
                        break;
                    }
                case TableItemShapeLineViewModelProperties.IsInsertedByBindOffForSubLine:
                    {
                        OnPropertyChanged(() => IsInsertedByBindOffForSubLine);
                        break;
                    }
                case TableItemShapeLineViewModelProperties.IsMultiStep:
                    {
                        OnPropertyChanged(() => IsMultiStep);
                        break;
                    }
                case TableItemShapeLineViewModelProperties.IsStartForMainLine:
                    {
                        OnPropertyChanged(() => IsStartForMainLine);
                        break;
                    }
                case TableItemShapeLineViewModelProperties.IsStitchDensityTransitionForSubLine:
                    {
                        OnPropertyChanged(() => IsStitchDensityTransitionForSubLine);
                        break;
                    }
                case TableItemShapeLineViewModelProperties.IsRowForOddNumberedWidthForMainLine:
                    {
                        OnPropertyChanged(() => IsRowForOddNumberedWidthForMainLine);
                        break;
                    }
                case TableItemShapeLineViewModelProperties.IsVerticalAlwaysToOriginForMainLine:
                    {
                        OnPropertyChanged(() => IsVerticalAlwaysToOriginForMainLine);
                        break;
                    }
                case TableItemShapeLineViewModelProperties.LineLocationForMainLine:
                    {
                        OnPropertyChanged(() => LineLocationForMainLine);
                        break;
                    }
                case TableItemShapeLineViewModelProperties.ShapeLineFunctionType:
                    {
                        OnPropertyChanged(() => ShapeLineFunctionType);
                        break;
                    }
                // The fade-out edit state is refreshed here because it depends on this flag.
                case TableItemShapeLineViewModelProperties.IsCompletionLine:
                    {
                        OnPropertyChanged(() => IsCompletionLine);
                        fadeOutViewModel?.UpdateCanEdit();
                        break;
                    }
                case TableItemShapeLineViewModelProperties.LineSteppingRemainingXInStitches:
                    {
                        OnPropertyChanged(() => LineSteppingRemainingXInStitches);
                        break;
                    }
                case TableItemShapeLineViewModelProperties.LineSteppingRemainingYInStitches:
                    {
                        OnPropertyChanged(() => LineSteppingRemainingYInStitches);
                        break;
                    }
                // Clears the cached mirrored line before notifying, so the next read searches with
                // the new key.
                case TableItemShapeLineViewModelProperties.ShapeLineMirroredKey:
                    {
                        OnPropertyChanged(() => ShapeLineMirroredKey);
                        shapeLineMirroredViewModel = null;
                        OnPropertyChanged(() => ShapeLineMirroredViewModel);
                        break;
                    }
                // Rebuilds the mark collection from the new key list, adding and removing marks as
                // needed.
                case TableItemShapeLineViewModelProperties.ShapeMarkKeys:
                    {
                        OnPropertyChanged(() => ShapeMarkKeys);
                        UpdateShapeMarkItems();
                        break;
                    }
                // Clears the cached stitch density before notifying, so the next read finds the
                // item for the new key.
                case TableItemShapeLineViewModelProperties.StitchDensityKey:
                    {
                        OnPropertyChanged(() => StitchDensityKey);
                        stitchDensityViewModel = null;
                        OnPropertyChanged(() => StitchDensityViewModel);
                        break;
                    }
                // A change to the position also changes its X and Y projections, so all three are
                // announced.
                case TableItemShapeLineViewModelProperties.AbsolutePositionInStitches:
                    {
                        OnPropertyChanged(() => AbsolutePositionInStitches);
                        OnPropertyChanged(() => AbsolutePositionXInStitches);
                        OnPropertyChanged(() => AbsolutePositionYInStitches);
                        break;
                    }
                // Color is derived from ItemColor, so both are announced.
                case TableItemShapeLineViewModelProperties.ItemColor:
                    {
                        OnPropertyChanged(() => ItemColor);
                        OnPropertyChanged(() => Color);
                        break;
                    }
                case TableItemShapeLineViewModelProperties.IsAbsolutePositionXFixedForGroupMove:
                    {
                        OnPropertyChanged(() => IsAbsolutePositionXFixedForGroupMove);
                        break;
                    }
                case TableItemShapeLineViewModelProperties.IsAbsolutePositionYFixedForGroupMove:
                    {
                        OnPropertyChanged(() => IsAbsolutePositionYFixedForGroupMove);
                        break;
                    }
                case TableItemShapeLineViewModelProperties.GroupPositionInPercentage:
                    {
                        OnPropertyChanged(() => GroupPositionInPercentage);
                        break;
                    }
                // This case covers a SortIndex reported by the data item. The setter above raises
                // its own notifications separately.
                case TableItemShapeLineViewModelProperties.SortIndex:
                    {
                        OnPropertyChanged(() => SortIndex);
                        break;
                    }
                case TableItemShapeLineViewModelProperties.Description:
                    {
                        OnPropertyChanged(() => Description);
                        break;
                    }
            }

            // Fires for every parsed name, including those without a case above, so ItemChanged
            // subscribers see all data-item changes.
            itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemShapeLineViewModelProperties>(newArg));
        }

        /// <summary>
        /// Syncs TableItemShapeMarks to ShapeMarkKeys by comparing raw key values. For example,
        /// held keys {1, 2} against model keys {2, 3} removes 1 and adds 3. Added marks go to the
        /// end, not in ShapeMarkKeys order. Nothing happens while the parent has no shape mark
        /// table.
        /// </summary>
        private void UpdateShapeMarkItems()
        {
            if (ParentViewModel.TableShapeMarkViewModel != null)
            {
                // Materialised with ToList before any removal, so changing TableItemShapeMarks in
                // the loops below does not disturb the sets being enumerated.
                var lstCurrent = TableItemShapeMarks.Select(itm => itm.Key.Key).ToList();
                var lstModel = ShapeMarkKeys.Select(itm => itm.Key).ToList();
                // Except also drops duplicates, so a key listed twice in ShapeMarkKeys yields at
                // most one added mark.
                var lstIdsForRemove = lstCurrent.Except(lstModel);
                var lstIdsToAdd = lstModel.Except(lstCurrent);

                foreach (var keyToRemove in lstIdsForRemove)
                {
                    var tableItemKeep = TableItemShapeMarks.FirstOrDefault(itm => itm.Key.Key == keyToRemove);

                    if (tableItemKeep != null)
                    {
                        TableItemShapeMarks.Remove(tableItemKeep);
                    }
                }

                foreach (var keyToAdd in lstIdsToAdd)
                {
                    // A key with no matching item in the parent's mark table is skipped silently,
                    // and it is tried again on the next sync.
                    var tableItem = ParentViewModel.TableShapeMarkViewModel.Items.FirstOrDefault(itm => itm.Key.Key == keyToAdd);

                    if (tableItem != null)
                    {
                        TableItemShapeMarks.Add(tableItem);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the color out of ItemColor. The setter wraps a new color in a DataColor and goes
        /// through the ItemColor setter, and so through its transaction.
        /// </summary>
        public Color Color
        {
            get => ItemColor.Color;
            set
            {
                if (ItemColor.Color == value)
                {
                    return;
                }

                ItemColor = new DataColor(value);
            }
        }

        /// <summary>
        /// Setters of this form skip equal values so that no empty transaction is opened. They
        /// write the data item inside a transaction with one shared id. They raise nothing
        /// themselves; notifications arrive through OnTableItemChanged once the data item reports
        /// the change.
        /// </summary>
        public Position<int> DeviationPositionInStitches
        {
            get => DataItem.DeviationPositionInStitches;
            set
            {
                if (DeviationPositionInStitches == value)
                {
                    return;
                }

                TransactionManagerHelper.UseTransaction(TransactionId.UltimateExtendedShapeLineDataChange, () => DataItem.DeviationPositionInStitches = value);
            }
        }

        /// <summary>
        /// Double properties compare with Equals rather than ==, so NaN counts as equal to NaN.
        /// Writing NaN over NaN is then skipped.
        /// </summary>
        public double EffectiveCurveLengthInCm
        {
            get => DataItem.EffectiveCurveLengthInCm;
            set
            {
                if (EffectiveCurveLengthInCm.Equals(value))
                {
                    return;
                }

                TransactionManagerHelper.UseTransaction(TransactionId.UltimateExtendedShapeLineDataChange, () => DataItem.EffectiveCurveLengthInCm = value);
            }
        }

        public ShapeLineErrorState ErrorState
        {
            get => DataItem.ErrorState;
            set
            {
                if (ErrorState == value)
                {
                    return;
                }
                TransactionManagerHelper.UseTransaction(TransactionId.UltimateExtendedShapeLineDataChange, () => DataItem.ErrorState = value);
            }
        }

        public ushort GroupFactor
        {
            get => DataItem.GroupFactor;
            set
            {
                if (GroupFactor == value)
                {
                    return;
                }

                TransactionManagerHelper.UseTransaction(TransactionId.UltimateExtendedShapeLineDataChange, () => DataItem.GroupFactor = value);
            }
        }

        public ushort GroupFactorId
        {
            get => DataItem.GroupFactorId;
            set
            {
                if (GroupFactorId == value)
                {
                    return;
                }

                TransactionManagerHelper.UseTransaction(TransactionId.UltimateExtendedShapeLineDataChange, () => DataItem.GroupFactorId = value);
            }
        }

        /// <summary>
        /// The getter returns the text translated from the stored id. The setter compares the
        /// incoming value with that translated text, but writes the incoming value unchanged to the
        /// data item.
        /// </summary>
        public string Description
        {
            get => TranslationManager.GetTextByGID(DataItem.Description);
            set
            {
                if (Description == value)
                {
                    return;
                }
                TransactionManagerHelper.UseTransaction(TransactionId.UltimateExtendedShapeLineDataChange, () => DataItem.Description = value);
            }
        }

        public bool IsEndRowCompensationRow
        {
            get => DataItem.IsEndRowCompensationRow;
            set
            {
                if (IsEndRowCompensationRow == value)
                {
                    return;
                }

                TransactionManagerHelper.UseTransaction(TransactionId.UltimateExtendedShapeLineDataChange, () => DataItem.IsEndRowCompensationRow = value);
            }
        }

        public bool IsGoreKnitting
        {
            get => DataItem.IsGoreKnitting;
            set
            {
                if (IsGoreKnitting == value)
                {
                    return;
                }

                TransactionManagerHelper.UseTransaction(TransactionId.UltimateExtendedShapeLineDataChange, () => DataItem.IsGoreKnitting = value);
            }
        }

        public bool IsHandKnittingSubstitutionRowForSubLine
        {
            get => DataItem.IsHandKnittingSubstitutionRowForSubLine;
            set
            {
                if (IsHandKnittingSubstitutionRowForSubLine == value)
                {
                    return;
                }

                TransactionManagerHelper.UseTransaction(TransactionId.UltimateExtendedShapeLineDataChange, () => DataItem.IsHandKnittingSubstitutionRowForSubLine = value);
            }
        }

        public bool IsHandKnittingSuppressFirstYForSubLine
        {
            get => DataItem.IsHandKnittingSuppressFirstYForSubLine;
            set
            {
                if (IsHandKnittingSuppressFirstYForSubLine == value)
                {
                    return;
                }

                TransactionManagerHelper.UseTransaction(TransactionId.UltimateExtendedShapeLineDataChange, () => DataItem.IsHandKnittingSuppressFirstYForSubLine = value);
            }
        }

        public bool IsHorizontalAlwaysToOriginForMainLine
        {
            get => DataItem.IsHorizontalAlwaysToOriginForMainLine;
            set
            {
                if (IsHorizontalAlwaysToOriginForMainLine == value)
                {
                    return;
                }

                TransactionManagerHelper.UseTransaction(TransactionId.UltimateExtendedShapeLineDataChange, () => DataItem.IsHorizontalAlwaysToOriginForMainLine = value);
            }
        }

        public bool IsInsertedByBindOffForSubLine
        {
            get => DataItem.IsInsertedByBindOffForSubLine;
            set
            {
                if (IsInsertedByBindOffForSubLine == value)
                {
                    return;
                }

                TransactionManagerHelper.UseTransaction(TransactionId.UltimateExtendedShapeLineDataChange, () => DataItem.IsInsertedByBindOffForSubLine = value);
            }
        }

        /// <summary>
        /// Derived from IsSubLine, so a line is either a main line or a sub line, never both.
        /// </summary>
        public bool IsMainLine => !IsSubLine;

        public bool IsMonitoringDistanceExceed
        {
            get => DataItem.IsMonitoringDistanceExceed;
            set
            {
                if (IsMonitoringDistanceExceed == value)
                {
                    return;
                }

                TransactionManagerHelper.UseTransaction(TransactionId.UltimateExtendedShapeLineDataChange, () => DataItem.IsMonitoringDistanceExceed = value);
            }
        }

        /// <summary>
        /// Read-only here. Its changes are still announced through OnTableItemChanged.
        /// </summary>
        public bool IsMultiStep => DataItem.IsMultiStep;

        public bool IsStartForMainLine
        {
            get => DataItem.IsStartForMainLine;
            set
            {
                if (IsStartForMainLine == value)
                {
                    return;
                }

                TransactionManagerHelper.UseTransaction(TransactionId.UltimateExtendedShapeLineDataChange, () => DataItem.IsStartForMainLine = value);
            }
        }

        public bool IsStartGeometry
        {
            get => DataItem.IsStartGeometry;
            set
            {
                if (IsStartGeometry == value)
                {
                    return;
                }

                TransactionManagerHelper.UseTransaction(TransactionId.UltimateExtendedShapeLineDataChange, () => DataItem.IsStartGeometry = value);
            }
        }

        public bool IsSteppingFactorFixedForSubLine
        {
            get => DataItem.IsSteppingFactorFixedForSubLine;
            set
            {
                if (IsSteppingFactorFixedForSubLine == value)
                {
                    return;
                }

                TransactionManagerHelper.UseTransaction(TransactionId.UltimateExtendedShapeLineDataChange, () => DataItem.IsSteppingFactorFixedForSubLine = value);
            }
        }

        public bool IsStitchDensityTransitionForSubLine
        {
            get => DataItem.IsStitchDensityTransitionForSubLine;
            set
            {
                if (IsStitchDensityTransitionForSubLine == value)
                {
                    return;
                }

                TransactionManagerHelper.UseTransaction(TransactionId.UltimateExtendedShapeLineDataChange, () => DataItem.IsStitchDensityTransitionForSubLine = value);
            }
        }

        public bool IsRowForOddNumberedWidthForMainLine
        {
            get => DataItem.IsRowForOddNumberedWidthForMainLine;
            set
            {
                if (IsRowForOddNumberedWidthForMainLine == value)
                {
                    return;
                }

                TransactionManagerHelper.UseTransaction(TransactionId.UltimateExtendedShapeLineDataChange, () => DataItem.IsRowForOddNumberedWidthForMainLine = value);
            }
        }

        /// <summary>
        /// Taken from the data item's IsSubItem and not cached, so it always reflects the data
        /// item.
        /// </summary>
        public bool IsSubLine => DataItem.IsSubItem;

        public bool IsVerticalAlwaysToOriginForMainLine
        {
            get => DataItem.IsVerticalAlwaysToOriginForMainLine;
            set
            {
                if (IsVerticalAlwaysToOriginForMainLine == value)
                {
                    return;
                }

                TransactionManagerHelper.UseTransaction(TransactionId.UltimateExtendedShapeLineDataChange, () => DataItem.IsVerticalAlwaysToOriginForMainLine = value);
            }
        }

        public bool IsDynamicLineFunction
        {
            get => DataItem.IsDynamicLineFunction;
            set
            {
                if (IsDynamicLineFunction == value)
                {
                    return;
                }

                TransactionManagerHelper.UseTransaction(TransactionId.UltimateExtendedShapeLineDataChange, () => DataItem.IsDynamicLineFunction = value);
            }
        }

        /// <summary>
        /// Compared with == before writing; the Color property above also funnels through this
        /// setter.
        /// </summary>
        public DataColor ItemColor
        {
            get => DataItem.ItemColor;
            set
            {
                if (ItemColor == value)
                {
                    return;
                }

                TransactionManagerHelper.UseTransaction(TransactionId.UltimateExtendedShapeLineDataChange, () => DataItem.ItemColor = value);
            }
        }

        public double LineHandKnittingXInStitches
        {
            get => DataItem.LineHandKnittingXInStitches;
            set
            {
                if (LineHandKnittingXInStitches.Equals(value))
                {
                    return;
                }

                TransactionManagerHelper.UseTransaction(TransactionId.UltimateExtendedShapeLineDataChange, () => DataItem.LineHandKnittingXInStitches = value);
            }
        }

        public double LineHandKnittingYInCourses
        {
            get => DataItem.LineHandKnittingYInCourses;
            set
            {
                if (LineHandKnittingYInCourses.Equals(value))
                {
                    return;
                }

                TransactionManagerHelper.UseTransaction(TransactionId.UltimateExtendedShapeLineDataChange, () => DataItem.LineHandKnittingYInCourses = value);
            }
        }

        public LineLocation LineLocationForMainLine
        {
            get => DataItem.LineLocationForMainLine;
            set
            {
                if (LineLocationForMainLine == value)
                {
                    return;
                }

                TransactionManagerHelper.UseTransaction(TransactionId.UltimateExtendedShapeLineDataChange, () => DataItem.LineLocationForMainLine = value);
            }
        }

        public double LineSizeXInCm
        {
            get => DataItem.LineSizeXInCm;
            set
            {
                if (LineSizeXInCm.Equals(value))
                {
                    return;
                }

                TransactionManagerHelper.UseTransaction(TransactionId.UltimateExtendedShapeLineDataChange, () => DataItem.LineSizeXInCm = value);
            }
        }

        public int LineSizeXInStitches
        {
            get => DataItem.LineSizeXInStitches;
            set
            {
                if (LineSizeXInStitches == value)
                {
                    return;
                }

                TransactionManagerHelper.UseTransaction(TransactionId.UltimateExtendedShapeLineDataChange, () => DataItem.LineSizeXInStitches = value);
            }
        }

        public double LineSizeYInCm
        {
            get => DataItem.LineSizeYInCm;
            set
            {
                if (LineSizeYInCm.Equals(value))
                {
                    return;
                }

                TransactionManagerHelper.UseTransaction(TransactionId.UltimateExtendedShapeLineDataChange, () => DataItem.LineSizeYInCm = value);
            }
        }

        public int LineSizeYInStitches
        {
            get => DataItem.LineSizeYInStitches;
            set
            {
                if (LineSizeYInStitches == value)
                {
                    return;
                }

                TransactionManagerHelper.UseTransaction(TransactionId.UltimateExtendedShapeLineDataChange, () => DataItem.LineSizeYInStitches = value);
            }
        }

        public int LineSteppingRemainingXInStitches
        {
            get => DataItem.LineSteppingRemainingXInStitches;
            set
            {
                if (LineSteppingRemainingXInStitches == value)
                {
                    return;
                }

                TransactionManagerHelper.UseTransaction(TransactionId.UltimateExtendedShapeLineDataChange, () => DataItem.LineSteppingRemainingXInStitches = value);
            }
        }

        public int LineSteppingRemainingYInStitches
        {
            get => DataItem.LineSteppingRemainingYInStitches;
            set
            {
                if (LineSteppingRemainingYInStitches == value)
                {
                    return;
                }

                TransactionManagerHelper.UseTransaction(TransactionId.UltimateExtendedShapeLineDataChange, () => DataItem.LineSteppingRemainingYInStitches = value);
            }
        }

        public int LineSteppingXInStitches
        {
            get => DataItem.LineSteppingXInStitches;
            set
            {
                if (LineSteppingXInStitches == value)
                {
                    return;
                }

                TransactionManagerHelper.UseTransaction(TransactionId.UltimateExtendedShapeLineDataChange, () => DataItem.LineSteppingXInStitches = value);
            }
        }

        public int LineSteppingYInStitches
        {
            get => DataItem.LineSteppingYInStitches;
            set
            {
                if (LineSteppingYInStitches == value)
                {
                    return;
                }

                TransactionManagerHelper.UseTransaction(TransactionId.UltimateExtendedShapeLineDataChange, () => DataItem.LineSteppingYInStitches = value);
            }
        }

        /// <summary>
        /// MainIndex and SubIndex are read-only views of the data item's indices.
        /// </summary>
        public ushort MainIndex => DataItem.MainIndex;

        public ShapeCurveType ShapeCurveTypeForMainLine
        {
            get => DataItem.ShapeCurveTypeForMainLine;
            set
            {
                if (ShapeCurveTypeForMainLine == value)
                {
                    return;
                }

                TransactionManagerHelper.UseTransaction(TransactionId.UltimateExtendedShapeLineDataChange, () => DataItem.ShapeCurveTypeForMainLine = value);
            }
        }

        /// <summary>
        /// Not cached. Each read searches the factory's curve-type list for the item whose Value
        /// equals the current curve type, and returns null when none matches.
        /// </summary>
        public IShapeCurveTypeItemViewModel ShapeCurveTypeForMainLineViewModel =>
            ViewModel.Factory.GetShapeCurveTypeViewModel().Items.FirstOrDefault(itm => itm.Value == ShapeCurveTypeForMainLine)!;

        public Key16 ShapeLineMirroredKey
        {
            get => DataItem.ShapeLineMirroredKey;
            set
            {
                // Compares only the raw Key values, so two Key16 instances with equal Key count as
                // the same.
                if (ShapeLineMirroredKey.Key == value.Key)
                {
                    return;
                }

                TransactionManagerHelper.UseTransaction(TransactionId.UltimateExtendedShapeLineDataChange, () => DataItem.ShapeLineMirroredKey = value);
            }
        }

        /// <summary>
        /// Searches the sibling lines of the owning table by key. A null result leaves the field
        /// null, so the search runs again on the next read.
        /// </summary>
        public ITableItemShapeLineViewModel ShapeLineMirroredViewModel => shapeLineMirroredViewModel ??=
            ParentViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(ShapeLineMirroredKey))!;

        public bool IsCompletionLine
        {
            get => DataItem.IsCompletionLine;
            set
            {
                if (IsCompletionLine == value)
                {
                    return;
                }

                TransactionManagerHelper.UseTransaction(TransactionId.UltimateExtendedShapeLineDataChange, () => DataItem.IsCompletionLine = value);
            }
        }

        public ShapeLineFunctionType ShapeLineFunctionType
        {
            get => DataItem.ShapeLineFunctionType;
            set
            {
                if (ShapeLineFunctionType == value)
                {
                    return;
                }

                TransactionManagerHelper.UseTransaction(TransactionId.UltimateExtendedShapeLineDataChange, () => DataItem.ShapeLineFunctionType = value);
            }
        }

        public Key16[] ShapeMarkKeys
        {
            get => DataItem.ShapeMarkKeys;
            set
            {
                // Array == is reference equality. An array with the same contents but a different
                // instance still triggers a write.
                if (ShapeMarkKeys == value)
                {
                    return;
                }

                TransactionManagerHelper.UseTransaction(TransactionId.UltimateExtendedShapeLineDataChange, () => DataItem.ShapeMarkKeys = value);
            }
        }

        public ushort SteppingFactor
        {
            get => DataItem.SteppingFactor;
            set
            {
                if (SteppingFactor == value)
                {
                    return;
                }

                TransactionManagerHelper.UseTransaction(TransactionId.UltimateExtendedShapeLineDataChange, () => DataItem.SteppingFactor = value);
            }
        }

        public ushort SteppingFactorHandKnitting
        {
            get => DataItem.SteppingFactorHandKnitting;
            set
            {
                if (SteppingFactorHandKnitting == value)
                {
                    return;
                }

                TransactionManagerHelper.UseTransaction(TransactionId.UltimateExtendedShapeLineDataChange, () => DataItem.SteppingFactorHandKnitting = value);
            }
        }

        public Key16 StitchDensityKey
        {
            get => DataItem.StitchDensityKey;
            set
            {
                // Only the raw Key values are compared, the same as for ShapeLineMirroredKey.
                if (StitchDensityKey.Key == value.Key)
                {
                    return;
                }

                TransactionManagerHelper.UseTransaction(TransactionId.UltimateExtendedShapeLineDataChange, () => DataItem.StitchDensityKey = value);
            }
        }

        /// <summary>
        /// Caches the match from the stitch density table four parent levels up. When no item has
        /// the key, null is stored and returned, and the next read searches again.
        /// </summary>
        public ITableItemStitchDensityViewModel StitchDensityViewModel
        {
            get
            {
                if (stitchDensityViewModel != null)
                {
                    return stitchDensityViewModel;
                }
                var tableStitchDensity = ParentViewModel.ParentViewModel.ParentViewModel.ParentViewModel.GradingDataViewModel.TableStitchDensityViewModel;
                stitchDensityViewModel = tableStitchDensity.Items.FirstOrDefault(itm => itm.Key.Equals(StitchDensityKey))!;
                return stitchDensityViewModel;
            }
        }

        public ushort SubIndex => DataItem.SubIndex;

        public Position<int> TargetPositionInStitches
        {
            get => DataItem.TargetPositionInStitches;
            set
            {
                if (TargetPositionInStitches == value)
                {
                    return;
                }

                TransactionManagerHelper.UseTransaction(TransactionId.UltimateExtendedShapeLineDataChange, () => DataItem.TargetPositionInStitches = value);
            }
        }

        /// <summary>
        /// Setting X builds a new position that keeps the current Y. For example, (4, 10) with X =
        /// 6 becomes (6, 10). The write then goes through the TargetPositionInStitches setter and
        /// its transaction.
        /// </summary>
        public int TargetPositionInStitchesX
        {
            get => DataItem.TargetPositionInStitches.X;
            set
            {
                if (TargetPositionInStitchesX == value)
                {
                    return;
                }

                TargetPositionInStitches = new Position<int>(value, TargetPositionInStitchesY);
            }
        }

        /// <summary>
        /// Mirrors the X property. For example, (4, 10) with Y = 12 becomes (4, 12).
        /// </summary>
        public int TargetPositionInStitchesY
        {
            get => DataItem.TargetPositionInStitches.Y;
            set
            {
                if (TargetPositionInStitchesY == value)
                {
                    return;
                }

                TargetPositionInStitches = new Position<int>(TargetPositionInStitchesX, value);
            }
        }
    }
}
