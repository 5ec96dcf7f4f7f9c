/*
 * Wraps one row of a shape-line table so a view can bind to it: values are read from the wrapped
 * ITableItemShapeLineViewModel, and each user edit is written back inside a TableShapeLineChanged
 * transaction, then passed to StartBusinessCalculation and usually announced with a
 * ShapeEditorChangeInfoMessage. StartBusinessCalculation gets the shape service from the
 * application service, grading for GKS tables and line shape otherwise. GetChangedInfos decides
 * which geometry update and which mirroring copy an edited property needs. Change events from the
 * item and its narrowing, widening, multi-step, fade-out and stitch-length sub-models come back as
 * PropertyChanged notifications, including the derived IsEnabled* flags. ItemViewModel must be set
 * through the two-argument constructor or SetNewItem before other members are used, and Cleanup
 * detaches the handlers that setting it attached.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Media;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.VmControls.Common.Helpers;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper;
using Phx.Components.UI.VmControls.Common.StitchLengthSelector;
using Phx.Components.UI.VmControls.Shape;
using Phx.Components.UI.VmControls.Shape.ShapeLineAttribute;
using Phx.Components.Business;
using CoordinateType = Phx.Components.Business.CoordinateType;
using Phx.Components.Business.Base;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.DefaultItems;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine.Node;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeCurveType;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeNarrowingLook;
using Phx.Extensions;

namespace Phx.Components.UI.VmControls.Common.Tables.ShapeLine
{
    /// <summary>
    /// Holds row-only state here: selection, visibility, group markers and the running header. All
    /// shape data lives in ItemViewModel, and ParentViewModel supplies the table-wide context such
    /// as IsGks, ShapeLineItems and the shared selector helpers.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("# = {Index} ItemViewModel = {ItemViewModel} IsSelected = {IsSelectedInternal}")]
    public class TableItemShapeLineWrapperViewModel : BindingBase, ICleanup, IChangeableColor
    {
        #region Variables

        /// <summary>
        /// Backing field for the selected function entry. UpdateAutoShapeLineFunctionTypeViewModels
        /// writes it directly, so a sync does not go back through the setter and start another
        /// transaction and recalculation.
        /// </summary>
        private AutoShapeLineFunctionTypeItemViewModel autoShapeLineFunctionTypeItemViewModel;
        /// <summary>
        /// isSelected backs the read-only IsSelected and isSelectedInternal backs the bindable
        /// IsSelectedInternal. SetIsSelected, UnSelect and their WithoutUpdate variants change both
        /// together, while the IsSelectedInternal setter changes only the second.
        /// </summary>
        private bool isSelected;
        private bool isSelectedInternal;

        // Variables für die Anzeige des Einstellungsfensters
        private bool isStitchLengthSelectorFrontOpen;
        private bool isStitchLengthSelectorRearOpen;

        #endregion Variables

        #region ShapeLineAttributes

        #region AutoShapeLineFunctionTypeItemViewModels

        /// <summary>
        /// Choice list for the function column. UpdateAutoShapeLineFunctionTypeViewModels treats
        /// the first entry as the dynamic-function entry and reads the model of every later entry
        /// with a null-forgiving operator, so only the first entry may carry a null model.
        /// </summary>
        public ObservableCollection<AutoShapeLineFunctionTypeItemViewModel> AutoShapeLineFunctionTypeItemViewModels { get; }

        public AutoShapeLineFunctionTypeItemViewModel AutoShapeLineFunctionTypeItemViewModel
        {
            get => autoShapeLineFunctionTypeItemViewModel;
            // The value must not be null, since its model is read at once. An entry whose model is
            // null switches the line to a dynamic function; any other entry fixes
            // ShapeLineFunctionType to that entry's value. After the transaction the list is
            // resynced, so the shown selection reflects the item's state, not simply the entry
            // just picked.
            set
            {
                if (autoShapeLineFunctionTypeItemViewModel == value)
                    return;

                autoShapeLineFunctionTypeItemViewModel = value;

                // The item write and the recalculation are grouped under one TableShapeLineChanged
                // transaction, so the function change and the geometry work it starts belong to
                // the same step.
                TransactionManagerHelper.UseTransaction(TransactionId.TableShapeLineChanged, () =>
                {

                    if (value.ShapeLineFunctionTypeItemViewModelModel == null)
                    {
                        ItemViewModel.IsDynamicLineFunction = true;
                    }
                    else
                    {
                        ItemViewModel.IsDynamicLineFunction = false;
                        ItemViewModel.ShapeLineFunctionType = value.ShapeLineFunctionTypeItemViewModelModel.Value;
                    }

                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.ShapeLineFunctionType);
                });

                UpdateAutoShapeLineFunctionTypeViewModels();
            }
        }

        /// <summary>
        /// Copy-and-paste form of the function setting: null means dynamic, a value means that
        /// fixed type. The setter has no equality guard, so pasting the current value still
        /// recalculates. It ends with the same resync as the entry setter above.
        /// </summary>
        public ShapeLineFunctionType? ShapeLineFunctionTypeCopyPaste
        {
            get => ItemViewModel.IsDynamicLineFunction ? (ShapeLineFunctionType?)null : ItemViewModel.ShapeLineFunctionType;
            set
            {
                TransactionManagerHelper.UseTransaction(TransactionId.TableShapeLineChanged, () =>
                {

                    if (value is null)
                    {
                        ItemViewModel.IsDynamicLineFunction = true;
                    }
                    else
                    {
                        ItemViewModel.IsDynamicLineFunction = false;
                        ItemViewModel.ShapeLineFunctionType = value.Value;
                    }

                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.ShapeLineFunctionType);
                });

                UpdateAutoShapeLineFunctionTypeViewModels();
            }
        }

        /// <summary>
        /// Keeps the entry list and the item consistent. Example: the item is dynamic and resolves
        /// to Narrowing, so the first entry borrows the Narrowing entry's model and becomes the
        /// selection, and the row shows the type in effect. If the item is fixed at Widening, the
        /// first entry's model is cleared and the Widening entry is selected. Returns silently when
        /// the list is empty or no later entry matches the item's type.
        /// </summary>
        private void UpdateAutoShapeLineFunctionTypeViewModels()
        {
            var temp = AutoShapeLineFunctionTypeItemViewModels.FirstOrDefault();
            if (temp == null)
                return;

            var vm = AutoShapeLineFunctionTypeItemViewModels.Skip(1).FirstOrDefault(a => a.ShapeLineFunctionTypeItemViewModelModel!.Value.Equals(ItemViewModel.ShapeLineFunctionType));
            if (vm == null)
                return;

            if (ItemViewModel.IsDynamicLineFunction)
            {
                temp.ShapeLineFunctionTypeItemViewModelModel = vm.ShapeLineFunctionTypeItemViewModelModel;
                autoShapeLineFunctionTypeItemViewModel = temp;
            }
            else
            {
                temp.ShapeLineFunctionTypeItemViewModelModel = null;
                autoShapeLineFunctionTypeItemViewModel = vm;
            }
             
            // This is the only notification for AutoShapeLineFunctionTypeItemViewModel; its setter
            // raises none of its own and relies on this call.
            OnPropertyChanged(() => AutoShapeLineFunctionTypeItemViewModel);
        }



        #endregion AutoShapeLineFunctionTypeItemViewModels

        #region ValueLabels

        // Standardwerte für die Einheiten
        public const double InchToCmFactor = 2.54d;

        /// <summary>
        /// Spinner steps paired with the shown precision: stitch and increase values move by whole
        /// units with no decimals, cm by 0.1 with one decimal, inch by 0.01 with two, the same
        /// precision the LineSize getters round to.
        /// </summary>
        public const double StepSizeForStitch = 1d;
        public const double StepSizeForCm = 0.1d;
        public const double StepSizeForInch = 0.01d;
        public const double StepSizeForIncreasing = 1d;

        public const int DecimalPlacesForStitch = 0;
        public const int DecimalPlacesForCm = 1;
        public const int DecimalPlacesForInch = 2;
        public const int DecimalPlacesForIncreasing = 0;

        #endregion ValueLabels

        #endregion

        #region BindableProperties

        private bool isFirstGroupItem;

        /// <summary>
        /// Offset of a sub-line from its main line in sort order. Example: main SortIndex 4 and
        /// sub-line SortIndex 6 give 2. Main lines give 0. A sub-line must have a main line,
        /// because GetMainLine's result is dereferenced without a check.
        /// </summary>
        internal int Index
        {
            get
            {
                if (ItemViewModel.IsSubLine)
                    return ItemViewModel.SortIndex - ItemViewModel.GetMainLine().SortIndex;
                return 0;
            }
        }
        /// <summary>
        /// Group markers are set from outside through the internal setters. This flag and IsGrouped
        /// also raise IsEnabledFactorRepeat because its getter reads them; IsLastGroupItem feeds no
        /// derived property here.
        /// </summary>
        public bool IsFirstGroupItem
        {
            get => isFirstGroupItem;
            internal set
            {
                if (IsFirstGroupItem == value)
                    return;
                isFirstGroupItem = value;
                OnPropertyChanged(() => IsEnabledFactorRepeat);
                OnAutoPropertyChanged();
            }
        }

        private bool isGrouped;
        public bool IsGrouped
        {
            get => isGrouped;
            internal set
            {
                if (IsGrouped == value)
                    return;
                isGrouped = value;
                OnPropertyChanged(() => IsEnabledFactorRepeat);
                OnAutoPropertyChanged();
            }
        }

        private bool isLastGroupItem;
        public bool IsLastGroupItem
        {
            get => isLastGroupItem;
            internal set
            {
                if (IsLastGroupItem == value)
                    return;
                isLastGroupItem = value;
                OnAutoPropertyChanged();
            }
        }

        #region Property Enabled

        /// <summary>
        /// Gibt an, ob der Faktor wiederholen aktiviert werden soll.
        /// </summary>
        public bool IsEnabledFactorRepeat
        {
            get
            {
                if (ParentViewModel.IsGks && ItemViewModel.IsSubLine)
                {
                    var mainLine = ItemViewModel.GetMainLine();
                    return mainLine != null && false /* other version: mainLine.ShapeCurveTypeForMainLine == ShapeCurveType.ThreeGravityPoints (no such curve type here) */;
                }

                // Outside the GKS sub-line case, the repeat factor is editable only on the first
                // row of a group. Example: in a three-row group only the top row gets it, and an
                // ungrouped row never does.
                return IsGrouped && IsFirstGroupItem;
            }
        }

        public bool IsEnabled
        {
            // Rows that the item marks as end-row compensation rows or as hand-knitting
            // substitution rows for a sub-line are read-only. IsEnableFunctionModule,
            // IsEnabledFunctionWidth and several GKS gates build on this flag.
            get => !ItemViewModel.IsEndRowCompensationRow && 
                   !ItemViewModel.IsHandKnittingSubstitutionRowForSubLine;
        }

        /// <summary>
        /// Gibt an, ob die Funktion aktiviert wird.
        /// </summary>
        public bool IsEnabledFunction
        {
            get
            {
                // Non-GKS tables always allow the function column. In GKS tables main lines allow
                // it and sub-lines never do, whether or not a main line is found.
                if (ParentViewModel.IsGks)
                {
                    if (ItemViewModel.IsSubLine)
                    {
                        var parentLine = ItemViewModel.GetMainLine();
                        if (parentLine != null)
                        {
                            return false /* other version: parentLine.ShapeCurveTypeForMainLine == ShapeCurveType.ThreeGravityPoints (no such curve type here) */;
                        }

                        return false;
                    }

                    return true /* other version: ItemViewModel.ShapeCurveTypeForMainLine != ShapeCurveType.ThreeGravityPoints (no such curve type here) */;
                }
                return true;
            }
        }

        #region Handknitting

        /// <summary>
        /// Gibt an, ob die Segmentierungen X/Y aktiviert werden.
        /// </summary>
        public bool IsEnabledHandKnitting
        {
            get
            {
                // GKS tables use the same gate as the stepping columns, so hand-knitting and
                // stepping enable together there.
                if (ParentViewModel.IsGks)
                {
                    return IsEnabledSteppingForGks;
                }
                // Completion lines never take hand-knitting values, whatever the input type.
                if (ItemViewModel.IsCompletionLine)
                    return false;
                var result = ItemViewModel.IsSubLine
                             && false /* other version: ParentViewModel.SingleShapeDataViewModel.ShapeInputType == ShapeInputType.HandKnittingSegmentation (no such input type here) */ ||
                             !HasShowAbleSubItems &&
                             false /* other version: ParentViewModel.SingleShapeDataViewModel.ShapeInputType == ShapeInputType.HandKnittingSegmentation (no such input type here) */;
                return result;
            }
        }

        /// <summary>
        /// Gibt an, ob der Wert für die Handstrickrepeat-Spalten aktiviert ist.
        /// </summary>
        public bool IsEnabledHandKnittingFactor
        {
            get
            {
                // Outside GKS the factor column follows IsEnabledHandKnitting; completion lines
                // are excluded first.
                if (ParentViewModel.IsGks)
                {
                    return IsEnabledSteppingFactorForGks;
                }
                if (ItemViewModel.IsCompletionLine)
                    return false;
                return IsEnabledHandKnitting;
            }
        }
        #endregion Handknitting

        #region Line
        /// <summary>
        /// Gibt an, ob die Linziendefinition aktiviert ist.
        /// </summary>
        public bool IsEnabledLine
        {
            get
            {
                return !HasShowAbleSubItems && !ItemViewModel.IsCompletionLine &&
                       false /* other version: ParentViewModel.SingleShapeDataViewModel.ShapeInputType == ShapeInputType.Line (no such input type here) */;
            }
        }
        #endregion

        #region Steps

        /// <summary>
        /// Gibt an, ob die Segmentierungen X/Y aktiviert werden.
        /// </summary>
        public bool IsEnabledStepping
        {
            get
            {
                if (ParentViewModel.IsGks)
                {
                    return IsEnabledSteppingForGks;
                }
                // Outside GKS, completion lines are disabled and sub-lines are enabled. A main
                // line is enabled only when it has no visible sub-lines and the shape input type
                // is Steps, so a main line that owns sub-lines leaves stepping to them.
                if (ItemViewModel.IsCompletionLine)
                    return false;
                var result = false;

                if (ItemViewModel.IsSubLine)
                {
                    var mainLine = ItemViewModel.GetMainLine();
                    if (false /* other version: mainLine?.ShapeCurveTypeForMainLine == ShapeCurveType.MiadEqual (no such curve type here) */)
                    {
                        return !ItemViewModel.IsInsertedByBindOffForSubLine && IsEnabled;
                    }

                    result = true /* other version: !ParentViewModel.SingleShapeDataViewModel.ShapeInputType.Equals(ShapeInputType.HandKnittingSegmentation) (no such input type here) */;
                }
                else
                {
                    // HasShowAbleSubItems separates a plain main line from a group head here; when
                    // sub-lines exist, result stays false.
                    if (!HasShowAbleSubItems)
                        result = ParentViewModel.SingleShapeDataViewModel.ShapeInputType.Equals(ShapeInputType.Steps);
                    else if (false /* other version: ItemViewModel.ShapeCurveTypeForMainLine == ShapeCurveType.ThreeGravityPoints (no such curve type here) */)
                        result = false;

                    if (ParentViewModel.SingleShapeDataViewModel.ShapeInputType.Equals(ShapeInputType.Stitches)
                        && false /* other version: ItemViewModel.ShapeCurveTypeForMainLine == ShapeCurveType.MiadEqual (no such curve type here) */)
                        result = true;
                }

                return result;
            }
        }

        /// <summary>
        /// Gibt an, ob die Segmentierungen X/Y angezeigt wird
        /// </summary>
        public bool IsEnabledSteppingFactor
        {
            get
            {
                if (ParentViewModel.IsGks)
                {
                    return IsEnabledSteppingFactorForGks;
                }

                // Outside GKS the factor needs both the stepping gate and the GKS factor gate to
                // pass.
                return IsEnabledStepping && IsEnabledSteppingFactorForGks;
            }
        }

        public bool IsEnabledSteppingFactorForInputTypeSteps
        {
            get
            {
                if (ParentViewModel.IsGks)
                {
                    return IsEnabledSteppingFactorForGks;
                }
                // For the Steps-input column variant, non-GKS tables reuse IsEnabledStepping
                // directly, without the extra factor gate that IsEnabledSteppingFactor applies.
                return IsEnabledStepping;
            }
        }
        #endregion Steps

        #region Stitch
        /// <summary>
        /// Gibt an, ob der Schlitten-StichLänge aktiviert wird.
        /// </summary>
        public bool IsEnabledStitch
        {
            get
            {
                if (ParentViewModel.IsGks)
                {
                    // The carriage stitch length is never editable in GKS tables.
                    return false;
                }
                if (ItemViewModel.IsCompletionLine)
                    return false;

                // Outside GKS it needs the Stitches input type and is then narrowed to main lines,
                // so sub-lines and completion lines never get it.
                var result = ParentViewModel.SingleShapeDataViewModel.ShapeInputType.Equals(ShapeInputType.Stitches) ||
                             false /* other version: ParentViewModel.SingleShapeDataViewModel.ShapeInputType.Equals(ShapeInputType.Line) (no such input type here) */;

                if (false /* other version: ItemViewModel.ShapeCurveTypeForMainLine == ShapeCurveType.ThreeGravityPoints (no such curve type here) */)
                    result = false;
                if (false /* other version: ItemViewModel.ShapeCurveTypeForMainLine == ShapeCurveType.MiadEqual (no such curve type here) */)
                    result = false;

                result = result && IsMainItem;

                return result;
            }
        }
        #endregion Stitch

        /// <summary>
        /// Gibt an, ob das Modul Funktion ab- bzw. anwählbar ist.
        /// </summary>
        public bool IsEnableFunctionModule
        {
            get
            {
                var mirrored = false; //Prüfung, ob die Tabelle eine gespiegelte Tabelle ist 
                if (ParentViewModel.IsGks)
                {
                    var mainLine = ItemViewModel.GetMainLine();
                    if (mainLine != null)
                    {
                        if (false /* other version: mainLine.ShapeCurveTypeForMainLine == ShapeCurveType.ThreeGravityPoints (no such curve type here) */)
                        {
                            mirrored = true;
                        }
                        if (true /* other version: mainLine.ShapeLineFunctionType != ShapeLineFunctionType.BindOffLeft */ &&
                            false /* other version: ItemViewModel.ShapeLineFunctionType == ShapeLineFunctionType.BindOffLeft */)
                        {
                            mirrored = true;
                        }
                    }
                }
                else
                {
                    // Outside GKS the module toggle follows IsEnabled with no further condition.
                    return IsEnabled;
                }
                return IsEnabled && mirrored;
            }
        }
        /// <summary>
        /// Gibt an, ob die Funktionsbreite aktiviert wird.
        /// Ist nur aktiviert, wenn Funktion auf ShapeLineFunctionType.Narrowing oder ShapeLineFunctionType.Widening steht.
        /// </summary>
        public bool IsEnabledFunctionWidth => IsEnabled && IsMainItemOrNotAutomaticCurve &&
                                              IsEnableFunctionWidthInShapeLine;

        #endregion property Enabled

        /// <summary>
        /// True only for plain Narrowing or Widening, the two types whose sub-models carry a Width.
        /// FunctionWidth and DefaultFunctionWidth return null for every other type, including the
        /// multi-step types.
        /// </summary>
        public bool IsEnableFunctionWidthInShapeLine => ItemViewModel.ShapeLineFunctionType.Equals(ShapeLineFunctionType.Narrowing) ||
                                  ItemViewModel.ShapeLineFunctionType.Equals(ShapeLineFunctionType.Widening);

        public bool IsHandKnittingSuppressFirstYForSubLine
        {
            get => ItemViewModel.IsHandKnittingSuppressFirstYForSubLine;
            // Recalculates as IsHandKnittingSuppressFirstYForSubLine. GetChangedInfos treats that
            // as an attribute to copy to a mirrored line, not as a coordinate change, so no
            // geometry update follows.
            set
            {
                if (IsHandKnittingSuppressFirstYForSubLine == value)
                    return;
                TransactionManagerHelper.UseTransaction(TransactionId.TableShapeLineChanged, () =>
                {
                    ItemViewModel.IsHandKnittingSuppressFirstYForSubLine = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.IsHandKnittingSuppressFirstYForSubLine);
                });
                EventAggregator.Publish(new ShapeEditorChangeInfoMessage(ParentViewModel.SingleShapeDataViewModel.SingleShape), false,
                    "IsHandKnittingSuppressFirstYForSubLine");
            }
        }

        public bool IsMainItem => ItemViewModel.IsMainLine;

        public bool IsMainItemOrNotAutomaticCurve
        {
            get
            {
                if (ItemViewModel.IsSubLine)
                {
                    var mainLine = ItemViewModel.GetMainLine();
                    return mainLine != null && (false /* other version: mainLine.ShapeCurveTypeForMainLine == ShapeCurveType.MiadEqual (no such curve type here) */ ||
                                                false /* other version: mainLine.ShapeCurveTypeForMainLine == ShapeCurveType.ThreeGravityPoints (no such curve type here) */ ||
                                                false /* other version: mainLine.ShapeCurveTypeForMainLine == ShapeCurveType.DfAdaptiveCurve (no such curve type here) */);
                }
                // Main lines always pass this check.
                return true;
            }
        }

        public bool IsNotGks
        {
            get => !ParentViewModel.IsGks;
        }

        /// <summary>
        /// Gibt an, ob der Wert gilt.
        /// Nur der Haupt-Knoten hat diese Eigenschaft
        /// </summary>
        private bool isShownSubItems = true;

        /// <summary>
        /// Collapse state of a main line's sub-rows. Sub-lines ignore writes. A change is pushed to
        /// every sibling row that shares this main line's MainIndex through
        /// ChangeSubItemsVisibility, before the own notification is raised.
        /// </summary>
        public bool IsShownSubItems
        {
            get => isShownSubItems;
            set
            {
                if (isShownSubItems == value || !IsMainItem)
                    return;

                isShownSubItems = value;
                ChangeSubItemsVisibility(this);

                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Set by the owning main line when it is collapsed or expanded; hiding a row does not
        /// change its data.
        /// </summary>
        private bool isVisible = true;

        public bool IsVisible
        {
            get => isVisible;
            set
            {
                if (IsVisible == value)
                    return;
                isVisible = value;
                OnAutoPropertyChanged();
            }
        }

        public DataColor ItemColor
        {
            get => ItemViewModel.ItemColor;
            // Colour changes are written straight to the item, with none of the transaction,
            // recalculation or change message used for shape values.
            set
            {
                if (ItemViewModel.ItemColor == value)
                    return;
                ItemViewModel.ItemColor = value;
            }
        }

        public Color Color
        {
            get => ItemViewModel.ItemColor.Color;
            // Converts a WPF Color into a new DataColor. The guard compares colours, so setting
            // the same colour leaves the existing ItemColor instance in place.
            set
            {
                if (ItemViewModel.ItemColor.Color == value)
                    return;
                ItemViewModel.ItemColor = new DataColor(value);
            }
        }

        private ITableItemShapeLineViewModel itemViewModel;

        public ITableItemShapeLineViewModel ItemViewModel
        {
            get => itemViewModel;
            // Setting the item also wires every handler that keeps the bindings current: the item
            // itself, its stitch-length border, the four function sub-models, bind-off and
            // fade-out. A main line listens to its sub-line collection because HasShowAbleSubItems
            // depends on it; a sub-line listens to its main line and to the main line's curve
            // parameters. Cleanup removes exactly this set, so each new subscription here needs a
            // matching removal there. The value must not be null.
            private set
            {
                itemViewModel = value;

                itemViewModel.ItemChanged += OnItemViewModelChanged;
                itemViewModel.StitchLengthBorderViewModel.ItemChanged += OnStitchLengthBorderViewModelChanged;
                itemViewModel.NarrowingViewModel.ItemChanged += OnNarrowingViewModelChanged;
                itemViewModel.WideningViewModel.ItemChanged += OnWideningViewModelChanged;
                itemViewModel.MultiStepNarrowingViewModel.ItemChanged += OnMultiStepNarrowingViewModelChanged;
                itemViewModel.MultiStepWideningViewModel.ItemChanged += OnMultiStepWideningViewModelChanged;
                itemViewModel.BindOffViewModel.ItemChanged += OnBindOffViewModelChanged;
                itemViewModel.FadeOutViewModel.ItemChanged += OnFadeOutViewModelChanged;

                if (itemViewModel.IsMainLine)
                {
                    itemViewModel.SubTableItemShapeLineCollection.AddCollectionChanged(OnSubItemsChanged);
                }
                else
                {
                    var mainLine = itemViewModel.GetMainLine();
                    if (mainLine != null)
                    {
                        mainLine.ItemChanged += OnMainLineViewModelChanged;
                        mainLine.CurveParameterForMainLineViewModel.ItemChanged += OnMainLineCurveParameterChanged;
                    }
                }

                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gibt an, ob die shapeLineFunctionType == Narrowing ist.
        /// </summary>
        public bool IsShapeLineTypeNarrowing
        {
            get
            {
                // Multi-step narrowing counts as narrowing here. The non-short-circuit | gives the
                // same result as ||, since both operands are plain comparisons.
                var temp = ShapeLineType;

                return (temp == ShapeLineFunctionType.Narrowing) |
                       (temp == ShapeLineFunctionType.MultiStepNarrowing);
            }
        }

        #region LineHandknittingPosition

        public double LineHandKnittingXInStitches
        {
            // Hand-knitting X position. Outside GKS, GetChangedInfos maps it to
            // CoordinateType.HandKnitting, so the edit starts a geometry update in that coordinate
            // system.
            get => ItemViewModel.LineHandKnittingXInStitches;
            set
            {
                if (LineHandKnittingXInStitches.Equals(value))
                    return;

                TransactionManagerHelper.UseTransaction(TransactionId.TableShapeLineChanged, () =>
                {
                    ItemViewModel.LineHandKnittingXInStitches = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.LineHandKnittingXInStitches);
                });

                EventAggregator.Publish(
                    new ShapeEditorChangeInfoMessage(ParentViewModel.SingleShapeDataViewModel.SingleShape), false,
                    "LineHandKnittingXInStitches");
            }
        }

        public double LineHandKnittingYInCourses
        {
            get => ItemViewModel.LineHandKnittingYInCourses;
            set
            {
                if (LineHandKnittingYInCourses.Equals(value))
                    return;

                TransactionManagerHelper.UseTransaction(TransactionId.TableShapeLineChanged, () =>
                {
                    ItemViewModel.LineHandKnittingYInCourses = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.LineHandKnittingYInCourses);
                });

                EventAggregator.Publish(
                    new ShapeEditorChangeInfoMessage(ParentViewModel.SingleShapeDataViewModel.SingleShape), false,
                    "LineHandKnittingYInCourses");
            }
        }

        #endregion

        #region LineSizePosition

        public double LineSizeXInCm
        {
            // Shown rounded to one decimal, half away from zero, e.g. 12.35 shows as 12.4. The
            // guard compares against the rounded value, so writing 12.4 over a stored 12.35 is
            // ignored, while a different value is stored exactly as given.
            get => Math.Round(ItemViewModel.LineSizeXInCm, 1, MidpointRounding.AwayFromZero);
            set
            {
                if (LineSizeXInCm.Equals(value))
                    return;

                TransactionManagerHelper.UseTransaction(TransactionId.TableShapeLineChanged, () =>
                {
                    ItemViewModel.LineSizeXInCm = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.LineSizeXInCm);
                });

                EventAggregator.Publish(
                    new ShapeEditorChangeInfoMessage(ParentViewModel.SingleShapeDataViewModel.SingleShape), false,
                    "LineSizeXInCm");
            }
        }

        public double LineSizeXInInch
        {
            // Derived from the rounded cm value, e.g. 10.0 cm / 2.54 = 3.937, shown as 3.94.
            // Writing 3.94 stores 3.94 × 2.54 = 10.0076 cm through the cm setter, so the inch path
            // gets the same transaction, recalculation and change message.
            get => Math.Round(LineSizeXInCm / InchToCmFactor, 2, MidpointRounding.AwayFromZero);
            set
            {
                if (LineSizeXInInch.Equals(value))
                    return;

                LineSizeXInCm = value *
                                InchToCmFactor;
            }
        }

        public int LineSizeXInStitches
        {
            // Stitch-count edits recalculate with CoordinateType.LinearMeasureXInStitches but,
            // unlike the cm edits, publish no ShapeEditorChangeInfoMessage.
            get => ItemViewModel.LineSizeXInStitches;
            set
            {
                if (LineSizeXInStitches == value)
                    return;

                TransactionManagerHelper.UseTransaction(TransactionId.TableShapeLineChanged, () =>
                {
                    ItemViewModel.LineSizeXInStitches = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.LineSizeXInStitches);
                });
            }
        }

        public double LineSizeYInCm
        {
            get => Math.Round(ItemViewModel.LineSizeYInCm, 1, MidpointRounding.AwayFromZero);
            set
            {
                if (LineSizeYInCm.Equals(value))
                    return;

                TransactionManagerHelper.UseTransaction(TransactionId.TableShapeLineChanged, () =>
                {
                    ItemViewModel.LineSizeYInCm = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.LineSizeYInCm);
                });

                EventAggregator.Publish(
                    new ShapeEditorChangeInfoMessage(ParentViewModel.SingleShapeDataViewModel.SingleShape), false,
                    "LineSizeYInCm");
            }
        }

        public double LineSizeYInInch
        {
            // Same conversion as on the X axis: 25.0 cm shows as 9.84 inch, and writing 9.84
            // stores 24.9936 cm.
            get => Math.Round(LineSizeYInCm / InchToCmFactor, 2, MidpointRounding.AwayFromZero);
            set
            {
                if (LineSizeYInInch.Equals(value))
                    return;

                LineSizeYInCm = value *
                                InchToCmFactor;
            }
        }

        public int LineSizeYInStitches
        {
            get => ItemViewModel.LineSizeYInStitches;
            set
            {
                if (LineSizeYInStitches == value)
                    return;

                TransactionManagerHelper.UseTransaction(TransactionId.TableShapeLineChanged, () =>
                {
                    ItemViewModel.LineSizeYInStitches = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.LineSizeYInStitches);
                });
            }
        }

        #endregion

        #region LineSteppingRemainig

        public int LineSteppingRemainingXInStitches
        {
            // The remaining-stitch values map to CoordinateType.Geometry in GetChangedInfos, like
            // the stepping X/Y values and SteppingFactor.
            get => ItemViewModel.LineSteppingRemainingXInStitches;
            set
            {
                if (LineSteppingRemainingXInStitches == value)
                    return;

                TransactionManagerHelper.UseTransaction(TransactionId.TableShapeLineChanged, () =>
                {
                    ItemViewModel.LineSteppingRemainingXInStitches = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.LineSteppingRemainingXInStitches);
                });

                EventAggregator.Publish(
                    new ShapeEditorChangeInfoMessage(ParentViewModel.SingleShapeDataViewModel.SingleShape), false,
                    "LineSteppingRemainingXInStitches");
            }
        }

        public int LineSteppingRemainingYInStitches
        {
            get => ItemViewModel.LineSteppingRemainingYInStitches;
            set
            {
                if (LineSteppingRemainingYInStitches == value)
                    return;

                TransactionManagerHelper.UseTransaction(TransactionId.TableShapeLineChanged, () =>
                {
                    ItemViewModel.LineSteppingRemainingYInStitches = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.LineSteppingRemainingYInStitches);
                });
                EventAggregator.Publish(
                    new ShapeEditorChangeInfoMessage(ParentViewModel.SingleShapeDataViewModel.SingleShape), false,
                    "LineSteppingRemainingYInStitches");
            }
        }

        public int LineSteppingXInStitches
        {
            get => ItemViewModel.LineSteppingXInStitches;
            set
            {
                if (LineSteppingXInStitches == value)
                    return;

                TransactionManagerHelper.UseTransaction(TransactionId.TableShapeLineChanged, () =>
                {
                    ItemViewModel.LineSteppingXInStitches = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.LineSteppingXInStitches);
                });

                EventAggregator.Publish(
                    new ShapeEditorChangeInfoMessage(ParentViewModel.SingleShapeDataViewModel.SingleShape), false,
                    "LineSteppingXInStitches");
            }
        }

        public int LineSteppingYInStitches
        {
            get => ItemViewModel.LineSteppingYInStitches;
            set
            {
                if (LineSteppingYInStitches == value)
                    return;

                TransactionManagerHelper.UseTransaction(TransactionId.TableShapeLineChanged, () =>
                {
                    ItemViewModel.LineSteppingYInStitches = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.LineSteppingYInStitches);
                });

                EventAggregator.Publish(
                    new ShapeEditorChangeInfoMessage(ParentViewModel.SingleShapeDataViewModel.SingleShape), false,
                    "LineSteppingYInStitches");
            }
        }

        #endregion

        public string RowHeader
        {
            // Main lines show M; sub-lines show S. followed by Index right-aligned to width two,
            // e.g. Index 3 gives "S.  3" and Index 12 gives "S. 12". A line that is not a main
            // line and finds no main line gets an empty header. UpdateSortIndex raises it again
            // when the order changes.
            get
            {
                var result = string.Empty;

                if (ItemViewModel.IsMainLine)
                {
                    result = "M";
                }
                else
                {
                    var mainLine = ItemViewModel.GetMainLine();
                    if (mainLine != null)
                        result = $"S. {Index,2}";

                }


                return result;
            }
        }

        private string runningRowHeader;

        /// <summary>
        /// Plain bindable text set from outside; unlike RowHeader it is not derived from the item.
        /// </summary>
        public string RunningRowHeader
        {
            get => runningRowHeader;
            set
            {
                if (RunningRowHeader == value)
                    return;
                runningRowHeader = value;
                OnAutoPropertyChanged();
            }
        }

        public int? NarrowingIncrease
        {
            // Nullable so the cell can stay empty. The write goes to the narrowing sub-model and
            // recalculates as Narrowing, which GetChangedInfos treats as a mirrored attribute, not
            // as a coordinate.
            get => ItemViewModel.NarrowingViewModel.Increase;
            set
            {
                if (NarrowingIncrease == value)
                    return;

                TransactionManagerHelper.UseTransaction(TransactionId.TableShapeLineChanged, () =>
                {
                    ItemViewModel.NarrowingViewModel.Increase = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.Narrowing);
                });

                EventAggregator.Publish(
                    new ShapeEditorChangeInfoMessage(ParentViewModel.SingleShapeDataViewModel.SingleShape), false,
                    "NarrowingIncrease");
            }
        }

        public ushort? FadeOutWidth
        {
            get => ItemViewModel.FadeOutViewModel.Width;
            set
            {
                // The ushort? values are compared as int?, so two nulls count as equal and null
                // differs from 0.
                if ((int?)FadeOutWidth == (int?)value)
                    return;

                TransactionManagerHelper.UseTransaction(TransactionId.TableShapeLineChanged, () =>
                {
                    ItemViewModel.FadeOutViewModel.Width = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.FadeOut);
                });

                EventAggregator.Publish(
                    new ShapeEditorChangeInfoMessage(ParentViewModel.SingleShapeDataViewModel.SingleShape), false,
                    "FadeOutWidth");
            }
        }

        public UnionKeKeyOrId? FadeOutKeAssignment
        {
            get
            {
                // A fade-out filling can be stored as a union key or as a pattern element key. The
                // union key wins whenever it is set. Only when it is empty and a pattern element
                // key exists is that key converted into union form; with neither set the result is
                // null.
                if (!ItemViewModel.FadeOutViewModel.FillingUnionKeyOrId.HasValue &&
                    !ItemViewModel.FadeOutViewModel.FillingPatternElementKeyOrId.HasValue)
                {
                    return ItemViewModel.FadeOutViewModel.FillingUnionKeyOrId;
                }

                if (!ItemViewModel.FadeOutViewModel.FillingUnionKeyOrId.HasValue &&
                    ItemViewModel.FadeOutViewModel.FillingPatternElementKeyOrId.HasValue)
                {
                    return
                        UnionKeyOrIdConverter.ConvertPatternElementKeyOrId(ItemViewModel.FadeOutViewModel
                            .FillingPatternElementKeyOrId.Value);
                }

                if (ItemViewModel.FadeOutViewModel.FillingUnionKeyOrId.HasValue &&
                    ItemViewModel.FadeOutViewModel.FillingPatternElementKeyOrId.HasValue)
                {
                    return ItemViewModel.FadeOutViewModel.FillingUnionKeyOrId;
                }

                return ItemViewModel.FadeOutViewModel.FillingUnionKeyOrId;
            }

            set
            {
                // A non-null value is looked up in the repository. If it resolves to a pattern
                // element it is converted and handed on as a pattern element filling; otherwise it
                // is handed on as a knitting element filling. Null is handed to both handlers, so
                // both kinds are cleared. This setter starts no transaction, recalculation or
                // change message of its own.
                var old = FadeOutKeAssignment;
                if (old != value)
                {
                    if (value.HasValue)
                    {
                        if (ParentViewModel.PatternProjectDataViewModel
                                .RepositoryCollectionViewModel
                                .GetKnittingActionItemViewModel(value.Value) is IPatternElementViewModelBase)
                        {
                            //Es handelt sich um ein Pattern Element
                            var unionPatternElementKeyOrId = UnionKeyOrIdConverter.ConvertKeKeyOrIdToPatternElementKeyOrId(value.Value);
                            ShapeKnittingElementChangeHelper.HandleShapeLineFadeOutPatternElementChange(ItemViewModel, unionPatternElementKeyOrId, ParentViewModel.IsGks);
                            return;
                        }

                        //Es handelt sich um ein Knitting Element
                        ShapeKnittingElementChangeHelper.HandleShapeLineFadeOutKnittingElementChange(ItemViewModel, value, ParentViewModel.IsGks);
                    }
                    else
                    {
                        ShapeKnittingElementChangeHelper.HandleShapeLineFadeOutPatternElementChange(ItemViewModel, null, ParentViewModel.IsGks);
                        ShapeKnittingElementChangeHelper.HandleShapeLineFadeOutKnittingElementChange(ItemViewModel, null, ParentViewModel.IsGks);
                    }
                }
            }
        }

        public Tuple<UnionKeKeyOrId?, bool> FadeOutKeAssignmentCopyPaste
        {
            // Pairs the assignment with a flag that is true only when the value came from a
            // pattern element key, e.g. an empty union key with a set pattern element key gives
            // (converted key, true). On paste only Item1 is compared and applied, through
            // FadeOutKeAssignment, which resolves the kind again from the repository, so the flag
            // is not read.
            get
            {
                if (!ItemViewModel.FadeOutViewModel.FillingUnionKeyOrId.HasValue &&
                    !ItemViewModel.FadeOutViewModel.FillingPatternElementKeyOrId.HasValue)
                {
                    return new Tuple<UnionKeKeyOrId?, bool>(ItemViewModel.FadeOutViewModel.FillingUnionKeyOrId, false);
                }

                if (!ItemViewModel.FadeOutViewModel.FillingUnionKeyOrId.HasValue &&
                    ItemViewModel.FadeOutViewModel.FillingPatternElementKeyOrId.HasValue)
                {
                    return
                        new Tuple<UnionKeKeyOrId?, bool>(UnionKeyOrIdConverter.ConvertPatternElementKeyOrId(ItemViewModel
                            .FadeOutViewModel
                            .FillingPatternElementKeyOrId.Value), true);
                }

                if (ItemViewModel.FadeOutViewModel.FillingUnionKeyOrId.HasValue &&
                    ItemViewModel.FadeOutViewModel.FillingPatternElementKeyOrId.HasValue)
                {
                    return new Tuple<UnionKeKeyOrId?, bool>(ItemViewModel.FadeOutViewModel.FillingUnionKeyOrId, false);
                }

                return new Tuple<UnionKeKeyOrId?, bool>(ItemViewModel.FadeOutViewModel.FillingUnionKeyOrId, false);
            }

            set
            {
                var old = FadeOutKeAssignmentCopyPaste.Item1;
                if (old != value.Item1)
                {
                    FadeOutKeAssignment = value.Item1;
                }
            }
        }

        public ushort? FadeOutJacquardWidth
        {
            // Recalculates as FadeOut, the same property as FadeOutWidth, so both widths get the
            // same classification in GetChangedInfos.
            get => ItemViewModel.FadeOutViewModel.JacquardWidth;
            set
            {
                if ((int?)FadeOutJacquardWidth == (int?)value)
                    return;

                TransactionManagerHelper.UseTransaction(TransactionId.TableShapeLineChanged, () =>
                {
                    ItemViewModel.FadeOutViewModel.JacquardWidth = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.FadeOut);
                });

                EventAggregator.Publish(
                    new ShapeEditorChangeInfoMessage(ParentViewModel.SingleShapeDataViewModel.SingleShape), false,
                    "FadeOutJacquardWidth");
            }
        }

        public UnionKeKeyOrId? FadeOutJacquardKeAssignment
        {
            get
            {
                // The jacquard filling has only a union key, so there is no pattern element
                // fallback as in FadeOutKeAssignment.
                return ItemViewModel.FadeOutViewModel.JacquardFillingUnionKeyOrId;
            }

            set
            {
                var old = FadeOutJacquardKeAssignment;
                if (old != value)
                {
                    ShapeKnittingElementChangeHelper.HandleShapeLineFadeOutJacquardKnittingElementChange(ItemViewModel,
                        value, ParentViewModel.IsGks);
                }
            }
        }
        public Tuple<UnionKeKeyOrId?, bool> FadeOutJacquardKeAssignmentCopyPaste
        {
            get
            {
                // The flag is always false because the jacquard filling has no pattern element
                // form.
                return new Tuple<UnionKeKeyOrId?, bool>(ItemViewModel.FadeOutViewModel.JacquardFillingUnionKeyOrId, false);
            }

            set
            {
                var old = FadeOutJacquardKeAssignmentCopyPaste.Item1;
                if (old != value.Item1)
                {
                    FadeOutJacquardKeAssignment = value.Item1;
                }
            }
        }

        public IKnittingActionIdentifierWithInheritanceAndPatternElementViewModel FunctionKnittingActionIdentifierWithInheritanceViewModel
        {
            get
            {
                // Returns the inheritance view model of the function sub-model that matches
                // ShapeLineType; every other type gives null, so bindings must accept null.
                switch (ShapeLineType)
                {
                    case ShapeLineFunctionType.Narrowing:
                        return ItemViewModel.NarrowingViewModel.FillingKnittingActionIdentifierWithInheritanceViewModel;

                    case ShapeLineFunctionType.Widening:
                        return ItemViewModel.WideningViewModel.FillingKnittingActionIdentifierWithInheritanceViewModel;

                    case ShapeLineFunctionType.MultiStepNarrowing:
                        return ItemViewModel.MultiStepNarrowingViewModel.FillingKnittingActionIdentifierWithInheritanceViewModel;

                    case ShapeLineFunctionType.MultiStepWidening:
                        return ItemViewModel.MultiStepWideningViewModel.FillingKnittingActionIdentifierWithInheritanceViewModel;

                    // (other version: ShapeLineFunctionType holds no BindOffLeft/BindOffRight)
                    // case ShapeLineFunctionType.BindOffLeft:
                    // case ShapeLineFunctionType.BindOffRight:
                    //     return ItemViewModel.BindOffViewModel.FillingKnittingActionIdentifierWithInheritanceViewModel;

                    default:
                        return null;
                }
            }
        }
        public UnionKeKeyOrId? FunctionKeAssignment
        {
            get
            {
                // Getter and setter dispatch on the same four types. For any other type the getter
                // returns null and the setter does nothing, so a value written then is dropped.
                switch (ShapeLineType)
                {
                    case ShapeLineFunctionType.Narrowing:
                        return ItemViewModel.NarrowingViewModel.FillingUnionKeyOrId;

                    case ShapeLineFunctionType.Widening:
                        return ItemViewModel.WideningViewModel.FillingUnionKeyOrId;

                    case ShapeLineFunctionType.MultiStepNarrowing:
                        return ItemViewModel.MultiStepNarrowingViewModel.FillingUnionKeyOrId;

                    case ShapeLineFunctionType.MultiStepWidening:
                        return ItemViewModel.MultiStepWideningViewModel.FillingUnionKeyOrId;

                    // (other version: ShapeLineFunctionType holds no BindOffLeft/BindOffRight)
                    // case ShapeLineFunctionType.BindOffLeft:
                    // case ShapeLineFunctionType.BindOffRight:
                    //     return ItemViewModel.BindOffViewModel.FillingUnionKeyOrId;

                    default:
                        return null;
                }
            }

            set
            {
                var old = FunctionKeAssignment;
                if (old != value)
                {
                    switch (ShapeLineType)
                    {
                        case ShapeLineFunctionType.Narrowing:
                            ShapeKnittingElementChangeHelper.HandleShapeLineNarrowingKnittingElementChange(ItemViewModel, value, ParentViewModel.IsGks);
                            break;

                        case ShapeLineFunctionType.Widening:
                            ShapeKnittingElementChangeHelper.HandleShapeLineWideningKnittingElementChange(ItemViewModel, value, ParentViewModel.IsGks);
                            break;

                        case ShapeLineFunctionType.MultiStepNarrowing:
                            ShapeKnittingElementChangeHelper.HandleShapeLineMultiStepNarrowingKnittingElementChange(ItemViewModel, value, ParentViewModel.IsGks);
                            break;

                        case ShapeLineFunctionType.MultiStepWidening:
                            ShapeKnittingElementChangeHelper.HandleShapeLineMultiStepWideningKnittingElementChange(ItemViewModel, value, ParentViewModel.IsGks);
                            break;

                        // (other version: ShapeLineFunctionType holds no BindOffLeft/BindOffRight)
                        // case ShapeLineFunctionType.BindOffLeft:
                        // case ShapeLineFunctionType.BindOffRight:
                        //     ShapeKnittingElementChangeHelper.HandleShapeLineBindOffKnittingElementChange(ItemViewModel, value, ParentViewModel.IsGks);
                        //     break;

                        default:
                            return;
                    }
                }
            }
        }

        public KnittingActionSelectorHelper FadeOutKeSelectorHelper
        {
            get
            {
                // Each read fetches the parent's fade-out selector helper, loads it with the
                // current filling and subscribes OnFadeOutKittingElementChanged, which writes the
                // user's choice back. The current key follows the same precedence as
                // FadeOutKeAssignment, except that when both keys are set SetKeyOrId is not
                // called.
                var helper = ParentViewModel.GetFadeOutKnittingElementSelectorHelper();
                if (!ItemViewModel.FadeOutViewModel.FillingUnionKeyOrId.HasValue &&
                    !ItemViewModel.FadeOutViewModel.FillingPatternElementKeyOrId.HasValue)
                {
                    helper.SetKeyOrId(ItemViewModel.FadeOutViewModel.FillingUnionKeyOrId);
                }
                else if (!ItemViewModel.FadeOutViewModel.FillingUnionKeyOrId.HasValue &&
                         ItemViewModel.FadeOutViewModel.FillingPatternElementKeyOrId.HasValue)
                {
                    helper.SetKeyOrId(ItemViewModel.FadeOutViewModel.FillingPatternElementKeyOrId);
                }
                else if (ItemViewModel.FadeOutViewModel.FillingUnionKeyOrId.HasValue &&
                         !ItemViewModel.FadeOutViewModel.FillingPatternElementKeyOrId.HasValue)
                {
                    helper.SetKeyOrId(ItemViewModel.FadeOutViewModel.FillingUnionKeyOrId);
                }

                // A default pattern element takes precedence over a default union key; when both
                // are empty the helper's defaults are left as they are.
                if (!ItemViewModel.FadeOutViewModel.DefaultPatternElementKeyOrId.IsEmpty)
                {
                    var unionPatternElementKeyOrId =
                        UnionKeyOrIdConverter.ConvertPatternElementKeyOrId(
                            ItemViewModel.FadeOutViewModel.DefaultPatternElementKeyOrId);
                    helper.DefaultPatternElementKeyOrId = unionPatternElementKeyOrId;
                }
                else if (!ItemViewModel.FadeOutViewModel.DefaultFillingUnionKeyOrId.IsEmpty)
                {
                    helper.DefaultKeyOrId = ItemViewModel.FadeOutViewModel.DefaultFillingUnionKeyOrId;
                }

                helper.SelectedKnittingElementChanged += OnFadeOutKittingElementChanged;
                return helper;
            }
        }
        public KnittingActionSelectorHelper FadeOutJacquardKeSelectorHelper
        {
            get
            {
                // Same pattern for the jacquard filling, which has one key and one default, both
                // passed every time.
                var helper = ParentViewModel.GetFadeOutJacquardKnittingElementSelectorHelper();

                helper.SetKeyOrId(ItemViewModel.FadeOutViewModel.JacquardFillingUnionKeyOrId);
                helper.DefaultKeyOrId = ItemViewModel.FadeOutViewModel.DefaultJacquardFillingUnionKeyOrId;

                helper.SelectedKnittingElementChanged += OnFadeOutJacquardKittingElementChanged;
                return helper;
            }
        }
        public KnittingActionSelectorHelper FunctionKeSelectorHelper
        {
            get
            {
                // Picks the parent's selector helper for the active function type and loads it
                // with that sub-model's filling and default. The choice comes back through
                // OnFunctionKnittingElementChanged into FunctionKeAssignment. Types without a
                // filling return null.
                switch (ShapeLineType)
                {
                    case ShapeLineFunctionType.Narrowing:
                        var narrowingHelper = ParentViewModel.GetNarrowingKnittingElementSelectorHelper();

                        narrowingHelper.SetKeyOrId(ItemViewModel.NarrowingViewModel.FillingUnionKeyOrId);
                        narrowingHelper.DefaultKeyOrId = ItemViewModel.NarrowingViewModel.DefaultFillingUnionKeyOrId;

                        narrowingHelper.SelectedKnittingElementChanged += OnFunctionKnittingElementChanged;
                        return narrowingHelper;

                    case ShapeLineFunctionType.Widening:
                        var wideningHelper = ParentViewModel.GetWideningKnittingElementSelectorHelper();

                        wideningHelper.SetKeyOrId(ItemViewModel.WideningViewModel.FillingUnionKeyOrId);
                        wideningHelper.DefaultKeyOrId = ItemViewModel.WideningViewModel.DefaultFillingUnionKeyOrId;

                        wideningHelper.SelectedKnittingElementChanged += OnFunctionKnittingElementChanged;
                        return wideningHelper;

                    case ShapeLineFunctionType.MultiStepNarrowing:
                        var multiStepNarrowingHelper =
                            ParentViewModel.GetMultiStepNarrowingKnittingElementSelectorHelper();

                        multiStepNarrowingHelper.SetKeyOrId(ItemViewModel.MultiStepNarrowingViewModel
                            .FillingUnionKeyOrId);
                        multiStepNarrowingHelper.DefaultKeyOrId = ItemViewModel.MultiStepNarrowingViewModel
                            .DefaultFillingUnionKeyOrId;

                        multiStepNarrowingHelper.SelectedKnittingElementChanged += OnFunctionKnittingElementChanged;
                        return multiStepNarrowingHelper;

                    case ShapeLineFunctionType.MultiStepWidening:
                        var multiStepWideningHelper = ParentViewModel.GetMultiStepWideningKnittingElementSelectorHelper();

                        multiStepWideningHelper.SetKeyOrId(ItemViewModel.MultiStepWideningViewModel
                            .FillingUnionKeyOrId);
                        multiStepWideningHelper.DefaultKeyOrId = ItemViewModel.MultiStepWideningViewModel
                            .DefaultFillingUnionKeyOrId;

                        multiStepWideningHelper.SelectedKnittingElementChanged += OnFunctionKnittingElementChanged;
                        return multiStepWideningHelper;

                    // (other version: ShapeLineFunctionType holds no BindOffLeft/BindOffRight)
                    // case ShapeLineFunctionType.BindOffLeft:
                    // case ShapeLineFunctionType.BindOffRight:
                    //     var bindOffHelper = ParentViewModel.GetBindOffKnittingElementSelectorHelper();

                    //     bindOffHelper.SetKeyOrId(ItemViewModel.BindOffViewModel.FillingUnionKeyOrId);
                    //     bindOffHelper.DefaultKeyOrId = ItemViewModel.BindOffViewModel.DefaultFillingUnionKeyOrId;

                    //     bindOffHelper.SelectedKnittingElementChanged += OnFunctionKnittingElementChanged;
                    //     return bindOffHelper;

                    default:
                        return null;
                }
            }
        }

        public ushort? FunctionWidth
        {
            get
            {
                // Only plain Narrowing and Widening have a width. Each branch of the setter
                // recalculates under its own property, Narrowing or Widening.
                switch (ItemViewModel.ShapeLineFunctionType)
                {
                    case ShapeLineFunctionType.Narrowing:
                        return ItemViewModel.NarrowingViewModel.Width;

                    case ShapeLineFunctionType.Widening:
                        return ItemViewModel.WideningViewModel.Width;
                }

                return null;
            }
            set
            {
                if ((int?)FunctionWidth != (int?)value)
                {
                    switch (ItemViewModel.ShapeLineFunctionType)
                    {
                        case ShapeLineFunctionType.Narrowing:
                            TransactionManagerHelper.UseTransaction(TransactionId.TableShapeLineChanged, () =>
                            {
                                ItemViewModel.NarrowingViewModel.Width = value;
                                StartBusinessCalculation(TableItemShapeLineViewModelProperties.Narrowing);
                            });
                            break;

                        case ShapeLineFunctionType.Widening:
                            TransactionManagerHelper.UseTransaction(TransactionId.TableShapeLineChanged, () =>
                            {
                                ItemViewModel.WideningViewModel.Width = value;
                                StartBusinessCalculation(TableItemShapeLineViewModelProperties.Widening);
                            });
                            break;
                    }

                    // The change message is sent after the switch whenever the value differed from
                    // the current width.
                    EventAggregator.Publish(
                        new ShapeEditorChangeInfoMessage(ParentViewModel.SingleShapeDataViewModel.SingleShape), false,
                        "FunctionWidth");
                }
            }
        }

        public ushort GroupFactor
        {
            get => ItemViewModel.GroupFactor;
            set
            {
                // A group factor is shared by every line with the same GroupFactorId, so the
                // setter writes it to all of them, this line included, inside one transaction and
                // recalculates once from this line. Example: three rows share one id and the
                // factor goes from 2 to 3; all three items get 3 and a single GroupFactor
                // calculation follows.
                if (GroupFactor != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TableShapeLineChanged, () =>
                    {
                        var lines = ParentViewModel.ShapeLineItems
                            .Where(itm => itm.ItemViewModel.GroupFactorId == ItemViewModel.GroupFactorId);
                        foreach (var line in lines)
                        {
                            line.ItemViewModel.GroupFactor = value;
                        }

                        StartBusinessCalculation(TableItemShapeLineViewModelProperties.GroupFactor);
                    });

                    EventAggregator.Publish(
                        new ShapeEditorChangeInfoMessage(ParentViewModel.SingleShapeDataViewModel.SingleShape), false,
                        "GroupFactor");
                }
            }
        }

        /// <summary>
        /// Gibt an, ob eine Subtabelle vorhanden ist.
        /// </summary>
        public bool HasShowAbleSubItems
        {
            // False for sub-lines whatever their collection holds; for a main line, true as soon
            // as one sub-line exists. IsEnabledStepping, IsEnabledHandKnitting and IsEnabledLine
            // read it, so OnSubItemsChanged refreshes every property.
            get => !ItemViewModel.IsSubLine && ItemViewModel.SubTableItemShapeLineCollection.Any();
        }

        /// <summary>
        /// Assigned by the two-argument constructor or SetNewItem; most getters and every setter
        /// dereference it.
        /// </summary>
        public TableShapeLineControlViewModelBase ParentViewModel { get; private set; }

        #endregion BindableProperties

        /// <summary>
        /// Leaves ItemViewModel and ParentViewModel unset; SetNewItem must be called before
        /// anything reads them.
        /// </summary>
        public TableItemShapeLineWrapperViewModel()
        {

            AutoShapeLineFunctionTypeItemViewModels = ShapeLineAttributeHelpers.CreateAutoShapeLineFunctionTypeItemViewModels();
        }

        public TableItemShapeLineWrapperViewModel(TableShapeLineControlViewModelBase parentViewModel,
            ITableItemShapeLineViewModel tableItemShapeLineViewModel)
        {
            ParentViewModel = parentViewModel;

            AutoShapeLineFunctionTypeItemViewModels = ShapeLineAttributeHelpers.CreateAutoShapeLineFunctionTypeItemViewModels();

            // The item is assigned after the choice list exists and before the two update calls,
            // since both read the item's function type and the sync needs the list.
            ItemViewModel = tableItemShapeLineViewModel;

            UpdateNarrowingLookItems();
            UpdateAutoShapeLineFunctionTypeViewModels();
        }


        /// <summary>
        /// Narrowing look choices. The first UpdateNarrowingLookItems call fills it with a default
        /// entry first; later calls extend or trim it as the function type moves between Narrowing
        /// and MultiStepNarrowing.
        /// </summary>
        public ObservableCollection<ShapeNarrowingLookItemWrapperViewModel> NarrowingLookItems { get; } = new ObservableCollection<ShapeNarrowingLookItemWrapperViewModel>();


        #region Counting

        public ushort StitchLengthBorderWidthFrontCopyPaste
        {
            // Copying returns the explicit width, or the default when none is set, so a pasted
            // value always becomes an explicit width. The setter has no equality guard and calls
            // StartBusinessCalculation without the transaction wrapper or change message used by
            // StitchLengthBorderWidthFront.
            get => ItemViewModel.StitchLengthBorderViewModel.WidthFront ??
                   ItemViewModel.StitchLengthBorderViewModel.DefaultWidthFront;
            set
            {
                ItemViewModel.StitchLengthBorderViewModel.WidthFront = value;
                StartBusinessCalculation(TableItemShapeLineViewModelProperties.StitchLengthBorderWidthFront);
            }
        }

        public ushort StitchLengthBorderWidthRearCopyPaste
        {
            get => ItemViewModel.StitchLengthBorderViewModel.WidthRear ??
                   ItemViewModel.StitchLengthBorderViewModel.DefaultWidthRear;
            set
            {
                ItemViewModel.StitchLengthBorderViewModel.WidthRear = value;
                StartBusinessCalculation(TableItemShapeLineViewModelProperties.StitchLengthBorderWidthRear);
            }
        }

        public ushort? DefaultFunctionWidth
        {
            get
            {
                // Default counterpart of FunctionWidth for the same two types; it is raised when a
                // sub-model reports a width change or the function type changes.
                switch (ItemViewModel.ShapeLineFunctionType)
                {
                    case ShapeLineFunctionType.Narrowing:
                        return ItemViewModel.NarrowingViewModel.DefaultWidth;

                    case ShapeLineFunctionType.Widening:
                        return ItemViewModel.WideningViewModel.DefaultWidth;
                }

                return null;
            }
        }

        public ushort SteppingFactor
        {
            // Maps to CoordinateType.Geometry in GetChangedInfos, while SteppingFactorHandKnitting
            // maps to HandKnitting.
            get => ItemViewModel.SteppingFactor;
            set
            {
                if (SteppingFactor != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TableShapeLineChanged, () =>
                    {
                        ItemViewModel.SteppingFactor = value;
                        StartBusinessCalculation(TableItemShapeLineViewModelProperties.SteppingFactor);
                    });

                    EventAggregator.Publish(
                        new ShapeEditorChangeInfoMessage(ParentViewModel.SingleShapeDataViewModel.SingleShape), false,
                        "SteppingFactor");
                }
            }
        }

        public ushort SteppingFactorHandKnitting
        {
            get => ItemViewModel.SteppingFactorHandKnitting;
            set
            {
                if (SteppingFactorHandKnitting == value)
                    return;

                TransactionManagerHelper.UseTransaction(TransactionId.TableShapeLineChanged, () =>
                {
                    ItemViewModel.SteppingFactorHandKnitting = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.SteppingFactorHandKnitting);
                });
                EventAggregator.Publish(
                    new ShapeEditorChangeInfoMessage(ParentViewModel.SingleShapeDataViewModel.SingleShape), false,
                    "SteppingFactorHandKnitting");
            }
        }

        /// <summary>
        /// Open flags for the three selector popups. Each selection handler below sets its flag
        /// back to false once the choice is applied, so the popup closes after selection.
        /// </summary>
        public bool IsFadeOutJacquardKittingElementSelectorOpen
        {
            get => isFadeOutJacquardKittingElementSelectorOpen;
            set
            {
                if (IsFadeOutJacquardKittingElementSelectorOpen == value)
                    return;
                isFadeOutJacquardKittingElementSelectorOpen = value;
                OnAutoPropertyChanged();
            }
        }

        public bool IsFadeOutKittingElementSelectorOpen
        {
            get => isFadeOutKittingElementSelectorOpen;
            set
            {
                if (IsFadeOutKittingElementSelectorOpen == value)
                    return;
                isFadeOutKittingElementSelectorOpen = value;
                OnAutoPropertyChanged();
            }
        }

        public bool IsFunctionKnittingElementSelectorOpen
        {
            get => isFunctionKnittingElementSelectorOpen;
            set
            {
                if (IsFunctionKnittingElementSelectorOpen == value)
                    return;
                isFunctionKnittingElementSelectorOpen = value;
                OnAutoPropertyChanged();
            }
        }

        private bool isNarrowingLookForMultiStepNarrowing;
        private bool isFadeOutKittingElementSelectorOpen;
        private bool isFadeOutJacquardKittingElementSelectorOpen;
        private bool isFunctionKnittingElementSelectorOpen;

        private void OnFadeOutKittingElementChanged(object sender, EventArgs e)
        {
            // Hands the whole helper to HandleShapeLineFadeOutChange instead of going through
            // FadeOutKeAssignment, unlike the jacquard and function handlers, which write the
            // helper's KeyOrId through their properties.
            var helper = (KnittingActionSelectorHelper)sender;
            ShapeKnittingElementChangeHelper.HandleShapeLineFadeOutChange(ItemViewModel, helper,
                ParentViewModel.IsGks);
            IsFadeOutKittingElementSelectorOpen = false;
        }

        private void OnFadeOutJacquardKittingElementChanged(object sender, EventArgs e)
        {
            var helper = (KnittingActionSelectorHelper)sender;
            FadeOutJacquardKeAssignment = helper.KeyOrId;
            IsFadeOutJacquardKittingElementSelectorOpen = false;
        }

        private void OnFunctionKnittingElementChanged(object sender, EventArgs e)
        {
            var helper = (KnittingActionSelectorHelper)sender;
            FunctionKeAssignment = helper.KeyOrId;
            IsFunctionKnittingElementSelectorOpen = false;
        }

        #endregion Counting


        /// <summary>
        /// Removes every handler the ItemViewModel setter added. For a sub-line the main line is
        /// looked up again, so it has to be the same main line as when the handlers were added for
        /// them to be removed from it.
        /// </summary>
        public void Cleanup()
        {
            ItemViewModel.ItemChanged -= OnItemViewModelChanged;
            ItemViewModel.StitchLengthBorderViewModel.ItemChanged -= OnStitchLengthBorderViewModelChanged;
            ItemViewModel.NarrowingViewModel.ItemChanged -= OnNarrowingViewModelChanged;
            ItemViewModel.WideningViewModel.ItemChanged -= OnWideningViewModelChanged;

            ItemViewModel.MultiStepNarrowingViewModel.ItemChanged -= OnMultiStepNarrowingViewModelChanged;
            ItemViewModel.MultiStepWideningViewModel.ItemChanged -= OnMultiStepWideningViewModelChanged;

            ItemViewModel.BindOffViewModel.ItemChanged -= OnBindOffViewModelChanged;
            ItemViewModel.FadeOutViewModel.ItemChanged -= OnFadeOutViewModelChanged;
            if (ItemViewModel.IsMainLine)
            {
                ItemViewModel.SubTableItemShapeLineCollection.RemoveCollectionChanged(OnSubItemsChanged);
            }
            else
            {
                var mainLine = itemViewModel.GetMainLine();
                if (mainLine != null)
                {
                    mainLine.ItemChanged -= OnMainLineViewModelChanged;
                    mainLine.CurveParameterForMainLineViewModel.ItemChanged -= OnMainLineCurveParameterChanged;
                }
            }
        }

        /// <summary>
        /// Setzt das ITableItemShapeLineViewModel.
        /// </summary>
        /// <param name="parentViewModel">Das Eltern ViewModel.</param>
        /// <param name="item">Das zu setzende ITableItemShapeLineViewModel.</param>
        public void SetNewItem(TableShapeLineControlViewModelBase parentViewModel, ITableItemShapeLineViewModel item)
        {
            // Only the first assignment counts; once an item is set, later calls are ignored
            // together with their parent. The function-type selection is synced later, when the
            // item reports ShapeLineFunctionType or IsDynamicLineFunction.
            if (ItemViewModel != null)
                return;
            ParentViewModel = parentViewModel;
            ItemViewModel = item;

            UpdateNarrowingLookItems();
        }

        public ShapeLineFunctionType ShapeLineType
        {
            // Changing the type recalculates as ShapeLineFunctionType, which outside GKS also runs
            // UpdateLineFunction. FunctionWidth, FunctionKeAssignment and the narrowing look list
            // refresh when the item reports the change through OnItemViewModelChanged.
            get => ItemViewModel.ShapeLineFunctionType;
            set
            {
                if (ShapeLineType == value)
                    return;

                TransactionManagerHelper.UseTransaction(TransactionId.TableShapeLineChanged,
                    () =>
                    {
                        ItemViewModel.ShapeLineFunctionType = value;
                        StartBusinessCalculation(TableItemShapeLineViewModelProperties.ShapeLineFunctionType);
                    });
                EventAggregator.Publish(
                    new ShapeEditorChangeInfoMessage(ParentViewModel.SingleShapeDataViewModel.SingleShape), false,
                    "ShapeLineType");
            }
        }

        public ShapeNarrowingLook? NarrowingLook
        {
            // MultiStepNarrowing reads and writes the multi-step sub-model; every other type,
            // widening included, uses the plain narrowing sub-model. The recalculation property
            // follows the same split.
            get
            {
                if (ShapeLineType == ShapeLineFunctionType.MultiStepNarrowing)
                    return ItemViewModel.MultiStepNarrowingViewModel.ShapeNarrowingLook;
                return ItemViewModel.NarrowingViewModel.ShapeNarrowingLook;
            }
            set
            {
                var old = NarrowingLook;
                if (old == value)
                    return;

                TransactionManagerHelper.UseTransaction(TransactionId.TableShapeLineChanged, () =>
                {
                    if (ShapeLineType == ShapeLineFunctionType.MultiStepNarrowing)
                    {
                        ItemViewModel.MultiStepNarrowingViewModel.ShapeNarrowingLook = value;
                        StartBusinessCalculation(TableItemShapeLineViewModelProperties.MultiStepNarrowing);
                    }
                    else
                    {
                        ItemViewModel.NarrowingViewModel.ShapeNarrowingLook = value;
                        StartBusinessCalculation(TableItemShapeLineViewModelProperties.Narrowing);
                    }
                });

                EventAggregator.Publish(
                    new ShapeEditorChangeInfoMessage(ParentViewModel.SingleShapeDataViewModel.SingleShape), false,
                    "NarrowingLook");
            }
        }

        public Key16? StitchLengthBorderKeyFront
        {
            // Also written by OnStitchLengthFrontChanged when a selection is made in
            // StitchLengthSelectorFront.
            get => ItemViewModel.StitchLengthBorderViewModel.KeyFront;
            set
            {
                if (StitchLengthBorderKeyFront.Equals(value))
                    return;

                TransactionManagerHelper.UseTransaction(TransactionId.TableShapeLineChanged, () =>
                {
                    ItemViewModel.StitchLengthBorderViewModel.KeyFront = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.StitchLengthBorderKeyFront);
                });

                EventAggregator.Publish(
                    new ShapeEditorChangeInfoMessage(ParentViewModel.SingleShapeDataViewModel.SingleShape), false,
                    "StitchLengthBorderKeyFront");
            }
        }

        public Key16? StitchLengthBorderKeyRear
        {
            get => ItemViewModel.StitchLengthBorderViewModel.KeyRear;
            set
            {
                if (StitchLengthBorderKeyRear.Equals(value))
                    return;

                TransactionManagerHelper.UseTransaction(TransactionId.TableShapeLineChanged, () =>
                {
                    ItemViewModel.StitchLengthBorderViewModel.KeyRear = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.StitchLengthBorderKeyRear);
                });

                EventAggregator.Publish(
                    new ShapeEditorChangeInfoMessage(ParentViewModel.SingleShapeDataViewModel.SingleShape), false,
                    "StitchLengthBorderKeyRear");
            }
        }

        public ushort? StitchLengthBorderWidthFront
        {
            get => ItemViewModel.StitchLengthBorderViewModel.WidthFront;
            set
            {
                if ((int?)StitchLengthBorderWidthFront == (int?)value)
                    return;

                TransactionManagerHelper.UseTransaction(TransactionId.TableShapeLineChanged, () =>
                {
                    ItemViewModel.StitchLengthBorderViewModel.WidthFront = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.StitchLengthBorderWidthFront);
                });

                EventAggregator.Publish(
                    new ShapeEditorChangeInfoMessage(ParentViewModel.SingleShapeDataViewModel.SingleShape), false,
                    "StitchLengthBorderWidthFront");
            }
        }

        public ushort? StitchLengthBorderWidthRear
        {
            get => ItemViewModel.StitchLengthBorderViewModel.WidthRear;
            set
            {
                if ((int?)StitchLengthBorderWidthRear == (int?)value)
                    return;

                TransactionManagerHelper.UseTransaction(TransactionId.TableShapeLineChanged, () =>
                {
                    ItemViewModel.StitchLengthBorderViewModel.WidthRear = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.StitchLengthBorderWidthRear);
                });

                EventAggregator.Publish(
                    new ShapeEditorChangeInfoMessage(ParentViewModel.SingleShapeDataViewModel.SingleShape), false,
                    "StitchLengthBorderWidthRear");
            }
        }

        public int? WideningIncrease
        {
            // Counterpart of NarrowingIncrease on the widening sub-model, recalculated as
            // Widening.
            get => ItemViewModel.WideningViewModel.Increase;
            set
            {
                if (WideningIncrease == value)
                    return;

                TransactionManagerHelper.UseTransaction(TransactionId.TableShapeLineChanged,
                    () =>
                    {
                        ItemViewModel.WideningViewModel.Increase = value;
                        StartBusinessCalculation(TableItemShapeLineViewModelProperties.Widening);
                    });

                EventAggregator.Publish(
                    new ShapeEditorChangeInfoMessage(ParentViewModel.SingleShapeDataViewModel.SingleShape), false,
                    "WideningIncrease");
            }
        }

        public StitchLengthSelectorViewModel StitchLengthSelectorFront
        {
            get
            {
                // Each read takes the parent's stitch length selector, loads the current front key
                // and its default, and subscribes OnStitchLengthFrontChanged; the rear selector
                // does the same with the rear key.
                var selector = ParentViewModel.GetStitchLengthSelectorViewModel();

                selector.SetKey(StitchLengthBorderKeyFront);
                selector.SetDefaultKey(ItemViewModel.StitchLengthBorderViewModel.DefaultKeyFront);
                selector.SelectedStitchLengthChanged += OnStitchLengthFrontChanged;
                return selector;
            }
        }

        public Key16 StitchLengthBorderFrontCopyPaste
        {
            // Copying falls back to the default key, so a paste always writes an explicit key. The
            // setter writes the sub-model directly with no recalculation or change message.
            get => ItemViewModel.StitchLengthBorderViewModel.KeyFront ??
                   ItemViewModel.StitchLengthBorderViewModel.DefaultKeyFront;
            set => ItemViewModel.StitchLengthBorderViewModel.KeyFront = value;
        }

        public bool IsStitchLengthSelectorFrontOpen
        {
            get => isStitchLengthSelectorFrontOpen;
            set
            {
                if (IsStitchLengthSelectorFrontOpen == value)
                    return;
                isStitchLengthSelectorFrontOpen = value;
                OnAutoPropertyChanged();
            }
        }

        public StitchLengthSelectorViewModel StitchLengthSelectorRear
        {
            get
            {
                var selector = ParentViewModel.GetStitchLengthSelectorViewModel();
                selector.SetKey(StitchLengthBorderKeyRear);
                selector.SetDefaultKey(ItemViewModel.StitchLengthBorderViewModel.DefaultKeyRear);
                selector.SelectedStitchLengthChanged += OnStitchLengthRearChanged;
                return selector;
            }
        }

        public Key16 StitchLengthBorderRearCopyPaste
        {
            get => ItemViewModel.StitchLengthBorderViewModel.KeyRear ??
                   ItemViewModel.StitchLengthBorderViewModel.DefaultKeyRear;
            set => ItemViewModel.StitchLengthBorderViewModel.KeyRear = value;
        }

        public bool IsStitchLengthSelectorRearOpen
        {
            get => isStitchLengthSelectorRearOpen;
            set
            {
                if (IsStitchLengthSelectorRearOpen == value)
                    return;
                isStitchLengthSelectorRearOpen = value;
                OnAutoPropertyChanged();
            }
        }

        private void OnBindOffViewModelChanged(object sender, EventArgs<BindOffRefProperties> e)
        {
            switch (e.Argument)
            {
                case BindOffRefProperties.FillingUnionKeyOrId:
                    if (true /* other version: ShapeLineType != ShapeLineFunctionType.BindOffLeft (no such line function type here) */)
                        return;

                    OnPropertyChanged(() => FunctionKeAssignment);
                    break;
            }
        }

        private void OnFadeOutViewModelChanged(object sender, EventArgs<FadeOutRefProperties> e)
        {
            // Only width changes are forwarded; fade-out filling changes are not mapped to a
            // property here.
            switch (e.Argument)
            {
                case FadeOutRefProperties.Width:

                    OnPropertyChanged(() => FadeOutWidth);
                    break;
            }
        }

        private void OnItemViewModelChanged(object sender,
            EventArgs<TableItemShapeLineViewModelProperties> e)
        {
            // These two are raised for every item change, before the switch, because both depend
            // on several item values. The switch then raises the properties tied to the specific
            // argument, and unmapped arguments end at the default.
            OnPropertyChanged(() => IsEnabledFunctionWidth);
            OnPropertyChanged(() => IsEnableFunctionModule);
            switch (e.Argument)
            {
                // A main line's curve type feeds most enabled flags and the preview brush.
                // Sub-lines get the same signal from their main line through
                // OnMainLineViewModelChanged.
                case TableItemShapeLineViewModelProperties.ShapeCurveTypeForMainLine:
                    OnPropertyChanged(() => IsEnabledFactorRepeat);
                    OnPropertyChanged(() => IsEnabledFunction);
                    OnPropertyChanged(() => IsMainItemOrNotAutomaticCurve);
                    OnPropertyChanged(() => IsEnableFunctionWidthInShapeLine);
                    OnPropertyChanged(() => IsEnabledFunctionWidth);
                    OnPropertyChanged(() => IsEnabledHandKnitting);
                    OnPropertyChanged(() => IsEnabledHandKnittingFactor);
                    OnPropertyChanged(() => IsEnabledStepping);
                    OnPropertyChanged(() => IsEnabledStitch);
                    OnPropertyChanged(() => IsEnabledHandKnittingFactor);
                    OnPropertyChanged(() => ShapeCurvePreview);
                    break;

                case TableItemShapeLineViewModelProperties.IsSteppingFactorFixedForSubLine:
                    OnPropertyChanged(() => IsEnabledSteppingFactor);
                    OnPropertyChanged(() => IsEnabledSteppingFactorForInputTypeSteps);
                    OnPropertyChanged(() => IsEnabledHandKnittingFactor);
                    break;

                case TableItemShapeLineViewModelProperties.IsInsertedByBindOffForSubLine:
                    OnPropertyChanged(() => IsEnabled);
                    OnPropertyChanged(() => IsEnabledStepping);
                    OnPropertyChanged(() => IsEnabledHandKnittingFactor);
                    OnPropertyChanged(() => IsEnabledHandKnitting);
                    OnPropertyChanged(() => IsEnabledHandKnittingFactor);
                    OnPropertyChanged(() => IsEnabledSteppingFactor);
                    OnPropertyChanged(() => IsEnabledSteppingFactorForInputTypeSteps);
                    break;

                // case TableItemShapeLineViewModelProperties.IsEnabled: (other version: the line raises no IsEnabled here)
                //     OnPropertyChanged(() => IsEnabled);
                //     OnPropertyChanged(() => IsEnabledStepping);
                //     OnPropertyChanged(() => IsEnabledHandKnittingFactor);
                //     OnPropertyChanged(() => IsEnabledHandKnitting);
                //     OnPropertyChanged(() => IsEnabledHandKnittingFactor);
                //     OnPropertyChanged(() => IsEnabledSteppingFactor);
                //     OnPropertyChanged(() => IsEnabledSteppingFactorForInputTypeSteps);
                //     break;

                case TableItemShapeLineViewModelProperties.IsDynamicLineFunction:
                // A function change alters which sub-model the function columns read, so width,
                // assignment, module flag, inheritance view model and the narrowing look list are
                // all refreshed, and the function selection is resynced.
                case TableItemShapeLineViewModelProperties.ShapeLineFunctionType:
                    OnPropertyChanged(() => DefaultFunctionWidth);
                    OnPropertyChanged(() => IsShapeLineTypeNarrowing);
                    OnPropertyChanged(() => FunctionWidth);
                    OnPropertyChanged(() => IsEnabledFunctionWidth);
                    UpdateAutoShapeLineFunctionTypeViewModels();

                    OnPropertyChanged(() => FunctionKeAssignment);
                    OnPropertyChanged(() => IsEnableFunctionModule);
                    OnPropertyChanged(() => FunctionKnittingActionIdentifierWithInheritanceViewModel);
                    UpdateNarrowingLookItems();
                    OnPropertyChanged(() => NarrowingLook);
                    break;

                // case TableItemShapeLineViewModelProperties.ShapeLineFunctionTypeFilling: (other version)
                case TableItemShapeLineViewModelProperties.Narrowing:
                case TableItemShapeLineViewModelProperties.Widening:
                case TableItemShapeLineViewModelProperties.MultiStepNarrowing:
                case TableItemShapeLineViewModelProperties.MultiStepWidening:
                    OnPropertyChanged(() => FunctionKeAssignment);
                    break;

                // case TableItemShapeLineViewModelProperties.FunctionColor: (other version: the line raises no FunctionColor here)
                //     OnPropertyChanged(() => Color);
                //     OnPropertyChanged(() => ItemColor);
                //     break;

                case TableItemShapeLineViewModelProperties.GroupFactor:
                    OnPropertyChanged(() => GroupFactor);
                    break;

                // Group membership changed, so the parent is asked to update its group
                // information.
                case TableItemShapeLineViewModelProperties.GroupFactorId:
                    ParentViewModel.UpdateGroupInformation();
                    break;

                case TableItemShapeLineViewModelProperties.IsHandKnittingSuppressFirstYForSubLine:
                    OnPropertyChanged(() => IsHandKnittingSuppressFirstYForSubLine);
                    break;

                // A reorder changes both row headers and group boundaries, so the parent updates
                // sort indices and then group information.
                case TableItemShapeLineViewModelProperties.SortIndex:
                    ParentViewModel.UpdateSortIndex();
                    ParentViewModel.UpdateGroupInformation();
                    break;

                case TableItemShapeLineViewModelProperties.SteppingFactor:
                    OnPropertyChanged(() => SteppingFactor);
                    break;

                case TableItemShapeLineViewModelProperties.SteppingFactorHandKnitting:
                    OnPropertyChanged(() => SteppingFactorHandKnitting);
                    break;

                // Both units are raised because the inch value is derived from the cm value.
                case TableItemShapeLineViewModelProperties.LineSizeXInCm:
                    OnPropertyChanged(() => LineSizeXInCm);
                    OnPropertyChanged(() => LineSizeXInInch);
                    break;

                case TableItemShapeLineViewModelProperties.LineSizeYInCm:
                    OnPropertyChanged(() => LineSizeYInCm);
                    OnPropertyChanged(() => LineSizeYInInch);
                    break;

                case TableItemShapeLineViewModelProperties.LineSizeXInStitches:
                    OnPropertyChanged(() => LineSizeXInStitches);
                    break;

                case TableItemShapeLineViewModelProperties.LineSizeYInStitches:
                    OnPropertyChanged(() => LineSizeYInStitches);
                    break;

                case TableItemShapeLineViewModelProperties.LineSteppingXInStitches:
                    OnPropertyChanged(() => LineSteppingXInStitches);
                    break;

                case TableItemShapeLineViewModelProperties.LineSteppingYInStitches:
                    OnPropertyChanged(() => LineSteppingYInStitches);
                    break;

                case TableItemShapeLineViewModelProperties.LineSteppingRemainingXInStitches:
                    OnPropertyChanged(() => LineSteppingRemainingXInStitches);
                    break;

                case TableItemShapeLineViewModelProperties.LineSteppingRemainingYInStitches:
                    OnPropertyChanged(() => LineSteppingRemainingYInStitches);
                    break;

                case TableItemShapeLineViewModelProperties.LineHandKnittingXInStitches:
                    OnPropertyChanged(() => LineHandKnittingXInStitches);
                    break;

                case TableItemShapeLineViewModelProperties.LineHandKnittingYInCourses:
                    OnPropertyChanged(() => LineHandKnittingYInCourses);
                    break;

                default:
                    return;
            }
        }

        private void OnMainLineViewModelChanged(object sender, EventArgs<TableItemShapeLineViewModelProperties> e)
        {
            // Sub-lines subscribe here. Only a change of the main line's curve type matters; it
            // raises the flags a main line raises for itself, plus the stepping factor flags.
            if (e.Argument == TableItemShapeLineViewModelProperties.ShapeCurveTypeForMainLine)
            {
                OnPropertyChanged(() => IsEnabledFactorRepeat);
                OnPropertyChanged(() => IsEnabledFunction);
                OnPropertyChanged(() => IsMainItemOrNotAutomaticCurve);
                OnPropertyChanged(() => IsEnableFunctionWidthInShapeLine);
                OnPropertyChanged(() => IsEnabledFunctionWidth);
                OnPropertyChanged(() => IsEnabledHandKnitting);
                OnPropertyChanged(() => IsEnabledHandKnittingFactor);
                OnPropertyChanged(() => IsEnableFunctionModule);
                OnPropertyChanged(() => IsEnabledStepping);
                OnPropertyChanged(() => IsEnabledSteppingFactor);
                OnPropertyChanged(() => IsEnabledSteppingFactorForInputTypeSteps);
                OnPropertyChanged(() => IsEnabledHandKnittingFactor);
                OnPropertyChanged(() => IsShapeLineTypeNarrowing);
            }
        }

        private void OnMultiStepNarrowingViewModelChanged(object sender, EventArgs<MultiStepNarrowingRefProperties> e)
        {
            switch (e.Argument)
            {
                case MultiStepNarrowingRefProperties.FillingUnionKeyOrId:
                    // Filling changes are forwarded only while multi-step narrowing is the active
                    // function, since otherwise FunctionKeAssignment reads a different sub-model.
                    if (ShapeLineType != ShapeLineFunctionType.MultiStepNarrowing)
                        return;
                    OnPropertyChanged(() => FunctionKeAssignment);
                    break;

                case MultiStepNarrowingRefProperties.ShapeNarrowingLook:
                    // A look change can change the default look, so the list is rebuilt before
                    // NarrowingLook is raised.
                    UpdateNarrowingLookItems();
                    OnPropertyChanged(() => NarrowingLook);
                    break;

            }
        }

        private void OnMultiStepWideningViewModelChanged(object sender, EventArgs<MultiStepWideningRefProperties> e)
        {
            switch (e.Argument)
            {
                case MultiStepWideningRefProperties.FillingUnionKeyOrId:
                    if (ShapeLineType != ShapeLineFunctionType.MultiStepWidening)
                        return;
                    OnPropertyChanged(() => FunctionKeAssignment);
                    break;
            }
        }

        private void OnNarrowingViewModelChanged(object sender, EventArgs<NarrowingRefProperties> e)
        {
            switch (e.Argument)
            {
                case NarrowingRefProperties.FillingUnionKeyOrId:
                    if (ShapeLineType != ShapeLineFunctionType.Narrowing)
                        return;
                    OnPropertyChanged(() => FunctionKeAssignment);
                    break;

                case NarrowingRefProperties.Width:
                    OnPropertyChanged(() => FunctionWidth);
                    OnPropertyChanged(() => DefaultFunctionWidth);
                    break;

                case NarrowingRefProperties.Increase:
                    OnPropertyChanged(() => NarrowingIncrease);
                    break;

                case NarrowingRefProperties.ShapeNarrowingLook:
                    UpdateNarrowingLookItems();
                    OnPropertyChanged(() => NarrowingLook);
                    break;

            }
        }

        /// <summary>
        /// Ist jeweils vorhanden, falls diese Tabellenzeile eine Haupttabelle ist.
        /// </summary>
        private void OnSubItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Sub-line collection changes alter HasShowAbleSubItems, which several enabled flags
            // read, so every property is refreshed at once.
            OnAllPropertiesChanged();
        }

        private void OnWideningViewModelChanged(object sender, EventArgs<WideningRefProperties> e)
        {
            switch (e.Argument)
            {
                case WideningRefProperties.FillingUnionKeyOrId:
                    if (ShapeLineType != ShapeLineFunctionType.Widening)
                        return;
                    OnPropertyChanged(() => FunctionKeAssignment);
                    break;

                case WideningRefProperties.Width:
                    OnPropertyChanged(() => FunctionWidth);
                    OnPropertyChanged(() => DefaultFunctionWidth);
                    break;

                case WideningRefProperties.Increase:
                    OnPropertyChanged(() => WideningIncrease);
                    break;
            }
        }

        private void OnStitchLengthBorderViewModelChanged(object sender, EventArgs<StitchLengthBorderProperties> e)
        {
            // Maps each stitch-length border property one to one onto the matching wrapper
            // property; the copy-paste forms are not raised.
            switch (e.Argument)
            {
                case StitchLengthBorderProperties.StitchLengthBorderKeyFront:
                    OnPropertyChanged(() => StitchLengthBorderKeyFront);
                    break;

                case StitchLengthBorderProperties.StitchLengthBorderKeyRear:
                    OnPropertyChanged(() => StitchLengthBorderKeyRear);
                    break;

                case StitchLengthBorderProperties.StitchLengthBorderWidthFront:
                    OnPropertyChanged(() => StitchLengthBorderWidthFront);
                    break;

                case StitchLengthBorderProperties.StitchLengthBorderWidthRear:
                    OnPropertyChanged(() => StitchLengthBorderWidthRear);
                    break;
            }
        }

        private void OnStitchLengthFrontChanged(object sender, EventArgs<Key16?> e)
        {
            // Writes through the property, so the choice gets the transaction, recalculation and
            // change message; then the popup is closed.
            StitchLengthBorderKeyFront = e.Argument;

            IsStitchLengthSelectorFrontOpen = false;
        }

        private void OnStitchLengthRearChanged(object sender, EventArgs<Key16?> e)
        {
            StitchLengthBorderKeyRear = e.Argument;

            IsStitchLengthSelectorRearOpen = false;
        }

        private void UpdateNarrowingLookItems()
        {
            // Builds the list once, then keeps it in step with the function type. The first build
            // adds a default entry with Value null and IsDefaultValue true, then every factory
            // look except Overlying and Underlying. Those two are added when the type becomes
            // MultiStepNarrowing and removed when it becomes Narrowing again;
            // isNarrowingLookForMultiStepNarrowing records whether they are present, so repeated
            // calls do not add them twice.
            var tempShapeNarrowingLookViewModel = ViewModel.Factory.GetShapeNarrowingLookViewModel();

            if (!NarrowingLookItems.Any())
            {
                // The default entry wraps the first factory item for now; the end of the method
                // points it at the item for the current default look. First throws if the factory
                // has no items.
                var defaultItem = new ShapeNarrowingLookItemWrapperViewModel(tempShapeNarrowingLookViewModel.Items.First())
                {
                    Value = null,
                    IsDefaultValue = true
                };
                NarrowingLookItems.Add(defaultItem);
                foreach (var item in tempShapeNarrowingLookViewModel.Items)
                {
                    if (item.Value == ShapeNarrowingLook.Underlying || item.Value == ShapeNarrowingLook.Overlying)
                        continue;

                    var tempItem = new ShapeNarrowingLookItemWrapperViewModel(item)
                    {
                        Value = item.Value,
                        IsDefaultValue = false
                    };
                    NarrowingLookItems.Add(tempItem);
                }
            }

            var overlyingAlternating = tempShapeNarrowingLookViewModel.Items.FirstOrDefault(itm =>
                itm.Value == ShapeNarrowingLook.Overlying);
            var underlyingAlternating = tempShapeNarrowingLookViewModel.Items.FirstOrDefault(itm =>
                itm.Value == ShapeNarrowingLook.Underlying);
            if (overlyingAlternating != null && underlyingAlternating != null)
            {
                // Example: Narrowing, then MultiStepNarrowing, then Narrowing adds the two
                // alternating looks on the first change and removes them on the second. Going from
                // MultiStepNarrowing to Widening leaves them in the list, since only Narrowing
                // removes them.
                if (isNarrowingLookForMultiStepNarrowing && ShapeLineType == ShapeLineFunctionType.Narrowing)
                {
                    var rememberedOverlyingAlternating = NarrowingLookItems.FirstOrDefault(itm =>
                        itm.Value.HasValue && itm.Value.Value == overlyingAlternating.Value);
                    var rememberedUnderlyingAlternating = NarrowingLookItems.FirstOrDefault(itm =>
                        itm.Value.HasValue && itm.Value.Value == underlyingAlternating.Value);

                    NarrowingLookItems.Remove(rememberedOverlyingAlternating);
                    NarrowingLookItems.Remove(rememberedUnderlyingAlternating);
                    isNarrowingLookForMultiStepNarrowing = false;
                }
                else if(!isNarrowingLookForMultiStepNarrowing && ShapeLineType == ShapeLineFunctionType.MultiStepNarrowing)
                {
                    var rememberedOverlyingAlternating = new ShapeNarrowingLookItemWrapperViewModel(overlyingAlternating)
                    {
                        Value = overlyingAlternating.Value,
                        IsDefaultValue = false
                    };

                    var rememberedUnderlyingAlternating = new ShapeNarrowingLookItemWrapperViewModel(underlyingAlternating)
                    {
                        Value = underlyingAlternating.Value,
                        IsDefaultValue = false
                    };

                    NarrowingLookItems.Add(rememberedOverlyingAlternating);
                    NarrowingLookItems.Add(rememberedUnderlyingAlternating);
                    isNarrowingLookForMultiStepNarrowing = true;

                }
            }

            // The default entry is pointed at a new item on every call, so it shows the default
            // look of the active sub-model; First throws if the factory has no item with that
            // value.
            var defaultItem2 = NarrowingLookItems.First(itm => itm.IsDefaultValue);
            var newDefaultValue = ItemViewModel.NarrowingViewModel.DefaultShapeNarrowingLook;

            if (ShapeLineType == ShapeLineFunctionType.MultiStepNarrowing)
            {
                newDefaultValue = ItemViewModel.MultiStepNarrowingViewModel.DefaultShapeNarrowingLook;
            }
            defaultItem2.ShapeNarrowingLookItemViewModel = tempShapeNarrowingLookViewModel.Items.First(itm =>
                itm.Value == newDefaultValue);
        }

        private void OnMainLineCurveParameterChanged(object sender, EventArgs<CurveParameterRefProperties> e)
        {
            switch (e.Argument)
            {
                // case CurveParameterRefProperties.CurveTypesHandknittingSuppressFirstY: (other version: no such curve parameter here)
                //     OnPropertyChanged(() => IsEnabledStepping);
                //     OnPropertyChanged(() => IsEnabledHandKnittingFactor);
                //     break;
            }
        }

        private void ChangeSubItemsVisibility(TableItemShapeLineWrapperViewModel sender)
        {
            if (sender == null)
                return;
            // Matches rows by MainIndex, so every sub-line of the sender's main line follows its
            // IsShownSubItems value; main rows are never hidden here.
            var rows = ParentViewModel
                       .ShapeLineItems.Where(a => a.ItemViewModel.MainIndex == sender.ItemViewModel.MainIndex
                                                   && !a.IsMainItem);
            foreach (var row in rows)
            {
                row.IsVisible = sender.IsShownSubItems;
            }
        }

        #region Preview

        /// <summary>
        /// Looks up the curve type item that matches the main line curve type and loads its
        /// indicator icon as a brush on every read; First throws when no item has that value.
        /// </summary>
        public Brush ShapeCurvePreview => Phx.ImageLibrary.LoadDrawingBrush(((ViewModel.Factory.GetShapeCurveTypeViewModel()).Items.First(a=>a.Value == ItemViewModel.ShapeCurveTypeForMainLine)).IndicatorIconResource);

        #endregion Preview

        private bool IsEnabledSteppingForGks
        {
            get
            {
                if (ItemViewModel.IsSubLine)
                {
                    var mainLine = ItemViewModel.GetMainLine();
                    if (mainLine != null)
                    {
                        if (false /* other version: mainLine.ShapeCurveTypeForMainLine == ShapeCurveType.MiadEqual (no such curve type here) */)
                        {
                            return !ItemViewModel.IsInsertedByBindOffForSubLine && IsEnabled;
                        }

                        if (false /* other version: mainLine.ShapeCurveTypeForMainLine == ShapeCurveType.ThreeGravityPoints (no such curve type here) */)
                        {
                            return IsEnabled;
                        }

                    }
                }

                return false;
            }
        }

        private bool IsEnabledSteppingFactorForGks
        {
            get
            {
                var mainLine = ItemViewModel.GetMainLine();
                if (mainLine != null)
                {

                    if (false /* other version: mainLine.ShapeCurveTypeForMainLine == ShapeCurveType.ThreeGravityPoints (no such curve type here) */)
                    {
                        return ItemViewModel.IsSubLine  && IsEnabled ;
                    }
                    if (false /* other version: mainLine.ShapeCurveTypeForMainLine == ShapeCurveType.MiadEqual (no such curve type here) */)
                    {
                        return ItemViewModel.IsSteppingFactorFixedForSubLine && IsEnabled;
                    }
                }

                return false;
            }
        }
        /// <summary>
        /// Public hook that raises the enabled flags reading the shape input type again; the
        /// wrapper does not observe that setting itself.
        /// </summary>
        public void UpdateShapeInputType()
        {

            OnPropertyChanged(() => IsEnabledLine);
            OnPropertyChanged(() => IsEnabledStepping);
            OnPropertyChanged(() => IsEnabledHandKnittingFactor);
        }

        /// <summary>
        /// Public hook for reorders; RowHeader depends on SortIndex through Index.
        /// </summary>
        public void UpdateSortIndex()
        {
            OnPropertyChanged(() => RowHeader);
        }

        internal void SetIsSelected()
        {
            // Selecting an already selected row does nothing; otherwise both flags are set and
            // both are raised.
            if (isSelected)
                return;
            isSelected = true;
            isSelectedInternal = true;
            OnPropertyChanged(() => IsSelected);
            OnPropertyChanged(() => IsSelectedInternal);

        }

        /// <summary>
        /// Sets both flags without raising PropertyChanged, so bound views keep showing the
        /// previous state until some later notification.
        /// </summary>
        internal void SetIsSelectedWithoutUpdate()
        {
            isSelected = true;
                isSelectedInternal = true;
        }

        /// <summary>
        /// Runs the business update for one edited property. GKS tables pass the item and property
        /// to the grading service's UpdateShapeLineGeometry and do nothing if the service is not a
        /// grading service. Other tables require a line shape service and throw ArgumentException
        /// otherwise. They copy attributes to the mirrored line when mirroring is on and the
        /// property counts as an attribute, then update geometry for coordinate properties and the
        /// line function for type changes.
        /// </summary>
        internal void StartBusinessCalculation(TableItemShapeLineViewModelProperties changedProperty)
        {
            if (ParentViewModel.IsGks)
            {
                var service = DependencyInjectionFactory.GetInstance<IApplicationService>();
                var shapeLineBusiness = service.ShapeService.ShapingBase as IShapingGrading;
                shapeLineBusiness?.SingleShapeBusiness.UpdateShapeLineGeometry(ItemViewModel, false, changedProperty);
            }
            else
            {
                var service = DependencyInjectionFactory.GetInstance<IApplicationService>();
                GetChangedInfos(changedProperty, out var hasCoordinatesChanged,
                    out var hasAttributesForMirroringChanged, out var coordinateType);
                var shapeLineBusiness = service.ShapeService.ShapingBase as IShapingLineShape;
                if (shapeLineBusiness == null)
                    throw new ArgumentException("ShapingBase is not ShapingLineShape");

                // & evaluates both operands but gives the same result as &&; in this method the
                // attribute copy comes before the geometry update.
                if (ParentViewModel.IsAttributesMirrored & hasAttributesForMirroringChanged)
                    shapeLineBusiness.ShapeLineBusiness.CopyAttributesToMirroredLine(ItemViewModel);
                // GetChangedInfos classes the fixed stepping factor flag as geometry, not as an
                // attribute, so the copy above skips it and it is mirrored here by direct
                // assignment, when a mirrored line exists.
                if (ItemViewModel.IsSubLine && changedProperty == TableItemShapeLineViewModelProperties.IsSteppingFactorFixedForSubLine)
                {
                    if (ItemViewModel.ShapeLineMirroredViewModel != null)
                        ItemViewModel.ShapeLineMirroredViewModel.IsSteppingFactorFixedForSubLine =
                            ItemViewModel.IsSteppingFactorFixedForSubLine;
                }


                if (hasCoordinatesChanged)
                {
                    // Group factor edits use UpdateGroupFactorLis and return, so neither
                    // UpdateShapeLineGeometry nor UpdateLineFunction runs for them; their
                    // coordinate type stays the default Line.
                    if (changedProperty == TableItemShapeLineViewModelProperties.GroupFactor)
                    {
                        shapeLineBusiness.ShapeLineBusiness.UpdateGroupFactorLis(ItemViewModel, coordinateType);
                        return;
                    }
                    
                    shapeLineBusiness.ShapeLineBusiness.UpdateShapeLineGeometry(ItemViewModel, coordinateType);
                }
                if (changedProperty == TableItemShapeLineViewModelProperties.ShapeLineFunctionType)
                {
                    shapeLineBusiness.ShapeLineBusiness.UpdateLineFunction(ItemViewModel);
                }


            }
        }

        /// <summary>
        /// Classifies an edited property. Hand-knitting values give HandKnitting coordinates,
        /// stepping values and factors give Geometry, and each linear measure gets its own axis and
        /// unit; all of these set hasCoordinatesChanged. Function, fade-out, stitch-length, group
        /// id and suppress-first-Y edits only set hasAttributesForMirroringChanged, and GroupFactor
        /// sets both. Anything else leaves both false and coordinateType at Line, so
        /// StartBusinessCalculation skips the mirror copy and the geometry update. Example:
        /// LineSizeYInStitches gives (true, false, LinearMeasureYInStitches).
        /// </summary>
        private static void GetChangedInfos(TableItemShapeLineViewModelProperties changedProperty,
            out bool hasCoordinatesChanged, out bool hasAttributesForMirroringChanged,
            out CoordinateType coordinateType)
        {
            hasCoordinatesChanged = false;
            hasAttributesForMirroringChanged = false;
            coordinateType = CoordinateType.Line;
            switch (changedProperty)
            {
                case TableItemShapeLineViewModelProperties.LineHandKnittingXInStitches:
                case TableItemShapeLineViewModelProperties.LineHandKnittingYInCourses:
                case TableItemShapeLineViewModelProperties.SteppingFactorHandKnitting:
                    coordinateType = CoordinateType.HandKnitting;
                    hasCoordinatesChanged = true;
                    break;
                case TableItemShapeLineViewModelProperties.LineSteppingXInStitches:
                case TableItemShapeLineViewModelProperties.LineSteppingYInStitches:
                case TableItemShapeLineViewModelProperties.SteppingFactor:
                case TableItemShapeLineViewModelProperties.IsSteppingFactorFixedForSubLine:
                case TableItemShapeLineViewModelProperties.LineSteppingRemainingXInStitches:
                case TableItemShapeLineViewModelProperties.LineSteppingRemainingYInStitches:
                    coordinateType = CoordinateType.Geometry;
                    hasCoordinatesChanged = true;
                    break;
                case TableItemShapeLineViewModelProperties.LineSizeXInCm:
                    coordinateType = CoordinateType.LinearMeasureXInCm;
                    hasCoordinatesChanged = true;
                    break;
                case TableItemShapeLineViewModelProperties.LineSizeYInCm:
                    coordinateType = CoordinateType.LinearMeasureYInCm;
                    hasCoordinatesChanged = true;
                    break;
                case TableItemShapeLineViewModelProperties.LineSizeXInStitches:
                    coordinateType = CoordinateType.LinearMeasureXInStitches;
                    hasCoordinatesChanged = true;
                    break;
                case TableItemShapeLineViewModelProperties.LineSizeYInStitches:
                    coordinateType = CoordinateType.LinearMeasureYInStitches;
                    hasCoordinatesChanged = true;
                    break;
                case TableItemShapeLineViewModelProperties.GroupFactor:
                    hasCoordinatesChanged = true;
                    hasAttributesForMirroringChanged = true;
                    break;

                // case TableItemShapeLineViewModelProperties.ShapeLineFunctionTypeFilling: (other version)
                case TableItemShapeLineViewModelProperties.GroupFactorId:
                // case TableItemShapeLineViewModelProperties.IsHandKnittingForSubLine: (other version)
                case TableItemShapeLineViewModelProperties.IsHandKnittingSuppressFirstYForSubLine:
                case TableItemShapeLineViewModelProperties.ShapeLineFunctionType:
                case TableItemShapeLineViewModelProperties.StitchLengthBorderWidthFront:
                case TableItemShapeLineViewModelProperties.StitchLengthBorderWidthRear:
                case TableItemShapeLineViewModelProperties.StitchLengthBorderKeyFront:
                case TableItemShapeLineViewModelProperties.StitchLengthBorderKeyRear:
                case TableItemShapeLineViewModelProperties.FadeOut:
                case TableItemShapeLineViewModelProperties.Narrowing:
                case TableItemShapeLineViewModelProperties.Widening:
                case TableItemShapeLineViewModelProperties.MultiStepNarrowing:
                case TableItemShapeLineViewModelProperties.MultiStepWidening:
                // case TableItemShapeLineViewModelProperties.ShapeNarrowingLookForZeroStageColumnStitchRepeats: (other version)

                    hasAttributesForMirroringChanged = true;
                    break;

                default:
                    break;
            }
        }

        internal void UnSelect()
        {
            // Each flag is cleared and raised only if it was set, so unselecting an unselected row
            // raises nothing.
            if (isSelected)
            {
                isSelected = false;
                OnPropertyChanged(() => IsSelected);
            }
            if (isSelectedInternal)
            {
                isSelectedInternal = false;
                OnPropertyChanged(() => IsSelectedInternal);
            }
        }


        /// <summary>
        /// Clears both flags without notifications; the counterpart of SetIsSelectedWithoutUpdate.
        /// </summary>
        internal void UnSelectWithoutUpdate()
        {
            isSelected = false;
            isSelectedInternal = false;
        }

        public bool IsSelected => isSelected;

        public bool IsSelectedInternal
        {
            get => isSelectedInternal;
            // No equality guard: every write raises PropertyChanged, and isSelected is left
            // untouched.
            set
            {
                isSelectedInternal = value;
                OnAutoPropertyChanged();
            }
        }

        public string ColorInHex
        {
            // Hex text form of ItemColor. The setter builds a new DataColor from the text and
            // skips the write only when the text equals the current hex text exactly, so a
            // difference in letter case still counts as a change.
            get => ItemViewModel.ItemColor.ToHex();
            set
            {
                if (ColorInHex == value)
                    return;

                var tempColor = new DataColor(value);
                ItemViewModel.ItemColor = tempColor;
            }
        }

        public void OnLanguageChanged()
        {
            // Forwards a language switch to every entry of
            // AutoShapeLineFunctionTypeItemViewModels, selected or not.
            AutoShapeLineFunctionTypeItemViewModels.ForEach(itm => itm.OnLanguageChanged());
        }
    }
}
