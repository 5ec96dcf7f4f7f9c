/*
 * A WPF view model that shows the curve and stepping parameters of one shape line for editing.
 * Most properties read straight through to the line's curve-parameter, narrowing, multi-step and
 * stepping-preset sub-view-models. Their setters write the sub-model inside a transaction call and
 * then restart the shape calculation: the grading business handles it in GKS mode and the
 * line-shape business otherwise. In the other direction, the TableItemShapeLineViewModel setter
 * subscribes to ItemChanged on the line and its sub-models, and the handlers turn those events
 * into change notifications and recompute which panels are visible. The three wrapper lists for
 * narrowing looks, multi-step looks and overlap widths each begin with a default entry whose Value
 * is null and whose shown item follows the line's current default.
 */
using JetBrains.Annotations;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.Dialogs.Shape.CurveProposals;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.DefaultItems;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.StaticRepositories.HeightCalculationKind;
using Phx.Components.ViewModelFactory.StaticRepositories.RibType;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeCurveType;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeMultiStepJagType;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeNarrowingLook;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeOverlapWidthNarrowing;
using Phx.Components.ViewModelFactory.StaticRepositories.SteppingHeight;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using static Phx.Components.ViewModelFactory.ViewModel;

namespace Phx.Components.UI.VmControls.Shape.CurveParameter;

/// <summary>
/// Holds no model data of its own apart from visibility flags, labels, wrapper lists and the GKS
/// flag; every editable value is read from and written to the table item shape line and its
/// sub-models.
/// </summary>
public class CurveParameterControlViewModel : ViewModelBase
{
    /// <summary>
    /// Lowest bind-off width exposed for binding; UpdateVisibleParts resets it to 2 each time it
    /// runs.
    /// </summary>
    private int bindOffWidthInStitchesMinimum;
    
    /// <summary>
    /// When true, calculations go to the grading business, the Undefined curve type is left out of
    /// the choices and the height calculation panel is shown.
    /// </summary>
    private bool isGks;

    /// <summary>
    /// All isVisible fields below are recomputed together by UpdateVisibleParts, which first clears
    /// most of them and then sets those the current curve type needs.
    /// </summary>
    private bool isVisibleBindOff;

    private bool isVisibleBindOffAndNarrowingInOneRow;

    private bool isVisibleHeightCalculation;

    private bool isVisibleMinStepHeight;

    private bool isVisibleMinStepHeightAtEnd;

    /// <summary>
    /// True only for FairIsle curves; the variant selection and the FairIsle stepping group boxes
    /// are derived from it.
    /// </summary>
    private bool isVisiblePartFairIsle;

    private bool isVisiblePartFairIsleVariantSelection;

    private bool isVisiblePartGroupBoxModifySteppingFairIslePleat;

    private bool isVisiblePartGroupBoxModifySteppingFairIsleSawTeeth;

    private bool isVisiblePartGroupBoxModifySteppingFairIsleStandard;

    private bool isVisiblePartGroupBoxModifySteppingFairIsleTrapeze;

    private bool isVisiblePartGroupBoxModifySteppingStandard;

    private bool isVisiblePartGroupBoxModifySteppingUserDefined;

    private bool isVisiblePartStandard;

    private bool isVisiblePartUserDefined;

    private bool isVisibleRibWidth;

    private bool isVisibleSeparatorInPartStandard;

    private bool isVisibleSteppingHeight;

    private bool isVisibleStepWidth;

    /// <summary>
    /// Label and tooltip texts are reloaded from Translation in UpdateVisibleParts, so
    /// OnLanguageChanged refreshes them by calling it.
    /// </summary>
    private string labelAllowBindOffAtBegin;

    private string labelBindOffWidthInStitches;

    /// <summary>
    /// Backing list for ShapeOverlapWidthNarrowingItems; it is built on the first read and not
    /// rebuilt afterwards, only its flags and default entry change.
    /// </summary>
    private ObservableCollection<ShapeOverlapWidthNarrowingItemWrapperViewModel> shapeOverlapWidthNarrowingItemWrapperViewModels;

    private ISingleShapeDataViewModel singleShapeDataViewModel;

    /// <summary>
    /// The line being edited; only the property setter writes it, so it stays null until the
    /// constructor assigns the property and the event subscriptions are made there.
    /// </summary>
    private ITableItemShapeLineViewModel tableItemShapeLineViewModel;

    private string toolTipAllowBindOffAtBegin;

    /// <summary>
    /// Starts as an empty sequence so a binding that reads before the first
    /// UpdateSteppingHeightViewModels call gets no items instead of null.
    /// </summary>
    private IEnumerable<ISteppingHeightItemViewModel> steppingHeightViewModelItems = Enumerable.Empty<ISteppingHeightItemViewModel>();

    /// <summary>
    /// Resolved once at construction from the dependency injection container; used here only to
    /// forward the apply-in-other-sizes command.
    /// </summary>
    public IGlobalStatus GlobalStatus { get; } = DependencyInjectionFactory.GetInstance<IGlobalStatus>();

    /// <summary>
    /// Filled once by UpdateMultiStepNarrowingLookItems; entry 0 is the default wrapper and the
    /// rest mirror the look repository.
    /// </summary>
    public ObservableCollection<ShapeNarrowingLookItemWrapperViewModel> MultiStepNarrowingLookItems { get; } = new ObservableCollection<ShapeNarrowingLookItemWrapperViewModel>();

    /// <summary>
    /// Filled once by InitShapeCurveTypes from the constructor; a later IsGks change does not
    /// rebuild it.
    /// </summary>
    public List<IShapeCurveTypeItemViewModel> ShapeCurveTypeItems { get; } = new List<IShapeCurveTypeItemViewModel>();

    /// <summary>
    /// Look choices for the single narrowing, filled once by UpdateShapeNarrowingLookItems; entry 0
    /// is the default wrapper.
    /// </summary>
    public ObservableCollection<ShapeNarrowingLookItemWrapperViewModel> ShapeNarrowingLookItems { get; } = new ObservableCollection<ShapeNarrowingLookItemWrapperViewModel>();

    /// <summary>
    /// isGks must be stored before the TableItemShapeLineViewModel assignment, because that setter
    /// runs UpdateVisibleParts and UpdateSteppingHeightViewModels, which both read IsGks.
    /// </summary>
    public CurveParameterControlViewModel(bool isGks, [NotNull] ITableItemShapeLineViewModel tableItemShapeLineViewModel, ISingleShapeDataViewModel singleShapeDataViewModel)
    {
        this.isGks = isGks;
        // The TableItemShapeLineViewModel setter on the next line reassigns this property from the
        // line's own SingleShapeDataViewModel, so the argument's value only lasts until then.
        SingleShapeDataViewModel = singleShapeDataViewModel;
        // Subscribes to the line's events, builds the look lists and the overlap width list, and
        // raises every bound property; the factory view models below are assigned after it.
        TableItemShapeLineViewModel = tableItemShapeLineViewModel;
        ShapeNarrowingLookViewModel = ViewModel.Factory.GetShapeNarrowingLookViewModel();
        HeightCalculationKindViewModel = ViewModel.Factory.GetHeightCalculationKindViewModel();
        ShapeCurveTypeViewModel = ViewModel.Factory.GetShapeCurveTypeViewModel();
        ShapeMultiStepJagTypeViewModel = ViewModel.Factory.GetShapeMultiStepJagTypeViewModel();
        ProposalsPresetSteppingCommand = new ActionCommand(OnProposalsPresetSteppingCommandExecute);
        CalculatePresetSteppingsManuallyCommand = new ActionCommand(OnCalculatePresetSteppingsManuallyCommandExecute);
        RecalculateMultiStepNarrowingCommand = new ActionCommand(OnRecalculateMultiStepNarrowingCommandExecute);
        // Reading ShapeOverlapWidthNarrowingItems returns the list that the setter above already
        // built through UpdateMultiStepOverlapWidthNarrowing, so the view wraps that same
        // instance.
        ShapeOverlapWidthNarrowingViewCollection = new ListCollectionView(ShapeOverlapWidthNarrowingItems);
        ShapeOverlapWidthNarrowingItemWrapperViewModel dummyItem = null;
        // Live filtering makes the view re-evaluate the filter when a wrapper's IsAvailable
        // changes; where the view cannot do that, the filter only takes effect when the view
        // refreshes.
        if (ShapeOverlapWidthNarrowingViewCollection.CanChangeLiveFiltering)
        {
            // dummyItem is never read; it only gives the lambda a typed target so the IsAvailable
            // name can be taken from the expression.
            ShapeOverlapWidthNarrowingViewCollection.LiveFilteringProperties.Add(Property.NameOf(() => dummyItem.IsAvailable));
            ShapeOverlapWidthNarrowingViewCollection.IsLiveFiltering = true;
        }

        // Hides every entry whose IsAvailable is false; UpdateMultiStepOverlapWidthNarrowing sets
        // that flag on the non-default entries.
        ShapeOverlapWidthNarrowingViewCollection.Filter = ShapeOverlapWithNarrowingCollectionViewFilter;
        // No filter or sort is set on this view, so every multi-step look stays listed.
        MultiStepNarrowingLookViewCollection = new ListCollectionView(MultiStepNarrowingLookItems);
        // Runs last because it reads IsGks and ShapeCurveTypeViewModel, both assigned above.
        InitShapeCurveTypes();
    }

    /// <summary>
    /// Not owned here: each read returns the selection service's command, so it follows whatever
    /// that service exposes at the time.
    /// </summary>
    public ICommand ApplyShapeLineCurvePropertiesInOtherSizesCommand
    {
        get
        {
            return GlobalStatus.SelectionService.ApplyShapeLineCurvePropertiesInOtherSizesCommand;
        }
    }

    public int BindOffWidthInStitches
    {
        get
        {
            return TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.BindOffWidthInStitches;
        }
        set
        {
            // Like the other model-backed setters, an unchanged value is ignored, so a binding
            // that writes back the same number opens no transaction; otherwise the write and the
            // recalculation are passed together to UseTransaction under the single-property id.
            if (BindOffWidthInStitches != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ShapeLine_Seamshape_SinglePropertyСhangedOnLine, delegate
                {
                    TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.BindOffWidthInStitches = value;
                    IShapingBase shapingBase = DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase;
                    // The percentage is recomputed from the new stitch width after the write.
                    // Assigning it goes through the PercentualBindOffWidth setter, which, when the
                    // value differs, makes its own UseTransaction call and recalculation inside
                    // this one before the final StartBusinessCalculation runs.
                    PercentualBindOffWidth = shapingBase.SingleShapeBusiness.CalcPercentualBindOffWidth(TableItemShapeLineViewModel);
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.CurveParameterForMainLine);
                });
            }
        }
    }

    /// <summary>
    /// Set only by UpdateVisibleParts; it raises a notification just when the value changes.
    /// </summary>
    public int BindOffWidthInStitchesMinimum
    {
        get
        {
            return bindOffWidthInStitchesMinimum;
        }
        set
        {
            if (BindOffWidthInStitchesMinimum != value)
            {
                bindOffWidthInStitchesMinimum = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Settable, but the constructor assigns a command that runs
    /// OnCalculatePresetSteppingsManuallyCommandExecute.
    /// </summary>
    public ActionCommand CalculatePresetSteppingsManuallyCommand { get; set; }

    public int CountStepMarksFairIsle
    {
        get
        {
            return TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.CountStepMarksFairIsle;
        }
        set
        {
            if (CountStepMarksFairIsle != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ShapeLine_Seamshape_SinglePropertyСhangedOnLine, delegate
                {
                    TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.CountStepMarksFairIsle = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.CurveParameterForMainLine);
                });
            }
        }
    }

    public int CountStepsFairIsle
    {
        get
        {
            return TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.CountStepsFairIsle;
        }
        set
        {
            if (CountStepsFairIsle != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ShapeLine_Seamshape_SinglePropertyСhangedOnLine, delegate
                {
                    TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.CountStepsFairIsle = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.CurveParameterForMainLine);
                });
            }
        }
    }

    public ShapeMultiStepCountType CountTypeFairIsle
    {
        get
        {
            return TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.CountTypeFairIsle;
        }
        set
        {
            if (CountTypeFairIsle != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ShapeLine_Seamshape_SinglePropertyСhangedOnLine, delegate
                {
                    TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.CountTypeFairIsle = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.CurveParameterForMainLine);
                });
            }
        }
    }

    public HeightCalculationKind HeightCalculationKind
    {
        get
        {
            return TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.HeightCalculationKind;
        }
        set
        {
            if (HeightCalculationKind != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ShapeLine_Seamshape_SinglePropertyСhangedOnLine, delegate
                {
                    TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.HeightCalculationKind = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.CurveParameterForMainLine);
                });
            }
        }
    }

    /// <summary>
    /// Repository of height calculation kinds for the selector, fetched once from the factory in
    /// the constructor.
    /// </summary>
    public IHeightCalculationKindViewModel HeightCalculationKindViewModel { get; }

    /// <summary>
    /// Byte-typed, so the value range is 0 to 255; a bound value must be converted before it
    /// reaches this setter.
    /// </summary>
    public byte HeightFactor
    {
        get
        {
            return TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.HeightFactor;
        }
        set
        {
            if (HeightFactor != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ShapeLine_Seamshape_SinglePropertyСhangedOnLine, delegate
                {
                    TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.HeightFactor = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.CurveParameterForMainLine);
                });
            }
        }
    }

    public byte HeightOffset
    {
        get
        {
            return TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.HeightOffset;
        }
        set
        {
            if (HeightOffset != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ShapeLine_Seamshape_SinglePropertyСhangedOnLine, delegate
                {
                    TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.HeightOffset = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.CurveParameterForMainLine);
                });
            }
        }
    }

    public bool IsBindOffAndNarrowingInOneRow
    {
        get
        {
            return TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.IsBindOffAndNarrowingInOneRow;
        }
        set
        {
            if (IsBindOffAndNarrowingInOneRow != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ShapeLine_Seamshape_SinglePropertyСhangedOnLine, delegate
                {
                    TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.IsBindOffAndNarrowingInOneRow = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.CurveParameterForMainLine);
                });
            }
        }
    }

    /// <summary>
    /// Reads the turning direction stored on the shape element for the half the line lies in; a
    /// line in any other location counts as not clockwise.
    /// </summary>
    private bool IsClockWiseTurning
    {
        get
        {
            switch (TableItemShapeLineViewModel.LineLocationForMainLine)
            {
                case LineLocation.LeftHalf:
                    return TableItemShapeLineViewModel.ShapeElementDataViewModel.ShapeElementData.IsClockwiseTurningForLeftLines;
                case LineLocation.RightHalf:
                    return TableItemShapeLineViewModel.ShapeElementDataViewModel.ShapeElementData.IsClockwiseTurningForRightLines;
                default:
                    return false;
            }
        }
    }

    public bool IsCurveBindOffAllowed
    {
        get
        {
            return TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.IsCurveBindOffAllowed;
        }
        set
        {
            if (IsCurveBindOffAllowed != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ShapeLine_Seamshape_SinglePropertyСhangedOnLine, delegate
                {
                    TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.IsCurveBindOffAllowed = value;
                    // The percentage is computed only when bind-off is switched on, after the flag
                    // is written; switching it off leaves the stored percentage as it is.
                    if (value)
                    {
                        IShapingBase shapingBase = DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase;
                        PercentualBindOffWidth = shapingBase.SingleShapeBusiness.CalcPercentualBindOffWidth(TableItemShapeLineViewModel);
                    }

                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.CurveParameterForMainLine);
                });
            }
        }
    }

    public bool IsFixedBindOffWidthInStitches
    {
        get
        {
            return TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.IsFixedBindOffWidthInStitches;
        }
        set
        {
            if (IsFixedBindOffWidthInStitches != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ShapeLine_Seamshape_SinglePropertyСhangedOnLine, delegate
                {
                    // When the fixed stitch width is switched off, the percentage is taken before
                    // the flag changes, so CalcPercentualBindOffWidth sees the line with the flag
                    // still set; switching it on leaves the percentage untouched.
                    if (!value)
                    {
                        IShapingBase shapingBase = DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase;
                        PercentualBindOffWidth = shapingBase.SingleShapeBusiness.CalcPercentualBindOffWidth(TableItemShapeLineViewModel);
                    }

                    TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.IsFixedBindOffWidthInStitches = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.CurveParameterForMainLine);
                });
            }
        }
    }

    /// <summary>
    /// Writes and notifies on every assignment, even with the same value; InitShapeCurveTypes is
    /// not rerun and no dependent property is raised.
    /// </summary>
    public bool IsGks
    {
        get
        {
            return isGks;
        }
        set
        {
            isGks = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// For GKS always true; otherwise true exactly when the curve type is not Undefined. It is
    /// therefore always the negation of IsNotGksAndIsCurveUndefined, and the code raises both
    /// together.
    /// </summary>
    public bool IsGksOrIsNotCurveUndefinedOrIsNotCurveUserDefined
    {
        get
        {
            if (!IsGks)
            {
                if (TableItemShapeLineViewModel.ShapeCurveTypeForMainLine != ShapeCurveType.Undefined)
                {
                    return true /* TableItemShapeLineViewModel.ShapeCurveTypeForMainLine != ShapeCurveType.DefinedCurve (other version) */;
                }

                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Compares the width in centimetres, whereas the NarrowOrWiden properties test the width in
    /// stitches.
    /// </summary>
    private bool IsLineSizeHigherThan0
    {
        get
        {
            return TableItemShapeLineViewModel.LineSizeXInCm > 0.0;
        }
    }

    /// <summary>
    /// True only outside GKS with an Undefined curve type.
    /// </summary>
    public bool IsNotGksAndIsCurveUndefined
    {
        get
        {
            if (!IsGks)
            {
                return TableItemShapeLineViewModel.ShapeCurveTypeForMainLine == ShapeCurveType.Undefined;
            }

            return false;
        }
    }

    /// <summary>
    /// XOR of three flags, so each one that is true flips the result. Example: a right-half line
    /// turning clockwise with a width above 0 gives true ^ true ^ false = false, and the same line
    /// with width 0 gives true. A line in neither half has the turning and left-half terms both
    /// false, so the result equals the width test alone.
    /// </summary>
    public bool IsStepWideningEnabled
    {
        get
        {
            return IsClockWiseTurning ^ IsLineSizeHigherThan0 ^ (TableItemShapeLineViewModel.LineLocationForMainLine == LineLocation.LeftHalf);
        }
    }

    public bool IsUsingRibWidth
    {
        get
        {
            // Any rib type other than RibNone counts as using rib width.
            return TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.RibType != RibType.RibNone;
        }
        set
        {
            // This setter writes the model directly, without a transaction or a recalculation.
            // TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.RibType = (value ? RibType.RibWidth : RibType.None); (other version: RibType holds no rib width kind)
        }
    }

    /// <summary>
    /// Each visibility flag below raises its change notification only when its value actually
    /// changes; UpdateVisibleParts is their writer.
    /// </summary>
    public bool IsVisibleBindOff
    {
        get
        {
            return isVisibleBindOff;
        }
        set
        {
            if (IsVisibleBindOff != value)
            {
                isVisibleBindOff = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsVisibleBindOffAndNarrowingInOneRow
    {
        get
        {
            return isVisibleBindOffAndNarrowingInOneRow;
        }
        set
        {
            if (IsVisibleBindOffAndNarrowingInOneRow != value)
            {
                isVisibleBindOffAndNarrowingInOneRow = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsVisibleHeightCalculation
    {
        get
        {
            return isVisibleHeightCalculation;
        }
        set
        {
            if (IsVisibleHeightCalculation != value)
            {
                isVisibleHeightCalculation = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsVisibleMinStepHeight
    {
        get
        {
            return isVisibleMinStepHeight;
        }
        set
        {
            if (IsVisibleMinStepHeight != value)
            {
                isVisibleMinStepHeight = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsVisibleMinStepHeightAtEnd
    {
        get
        {
            return isVisibleMinStepHeightAtEnd;
        }
        set
        {
            if (IsVisibleMinStepHeightAtEnd != value)
            {
                isVisibleMinStepHeightAtEnd = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsVisiblePartFairIsle
    {
        get
        {
            return isVisiblePartFairIsle;
        }
        set
        {
            if (IsVisiblePartFairIsle != value)
            {
                isVisiblePartFairIsle = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsVisiblePartFairIsleVariantSelection
    {
        get
        {
            return isVisiblePartFairIsleVariantSelection;
        }
        set
        {
            if (IsVisiblePartFairIsleVariantSelection != value)
            {
                isVisiblePartFairIsleVariantSelection = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsVisiblePartGroupBoxModifySteppingFairIslePleat
    {
        get
        {
            return isVisiblePartGroupBoxModifySteppingFairIslePleat;
        }
        set
        {
            if (IsVisiblePartGroupBoxModifySteppingFairIslePleat != value)
            {
                isVisiblePartGroupBoxModifySteppingFairIslePleat = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsVisiblePartGroupBoxModifySteppingFairIsleSawTeeth
    {
        get
        {
            return isVisiblePartGroupBoxModifySteppingFairIsleSawTeeth;
        }
        set
        {
            if (IsVisiblePartGroupBoxModifySteppingFairIsleSawTeeth != value)
            {
                isVisiblePartGroupBoxModifySteppingFairIsleSawTeeth = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsVisiblePartGroupBoxModifySteppingFairIsleStandard
    {
        get
        {
            return isVisiblePartGroupBoxModifySteppingFairIsleStandard;
        }
        set
        {
            if (IsVisiblePartGroupBoxModifySteppingFairIsleStandard != value)
            {
                isVisiblePartGroupBoxModifySteppingFairIsleStandard = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsVisiblePartGroupBoxModifySteppingFairIsleTrapeze
    {
        get
        {
            return isVisiblePartGroupBoxModifySteppingFairIsleTrapeze;
        }
        set
        {
            if (IsVisiblePartGroupBoxModifySteppingFairIsleTrapeze != value)
            {
                isVisiblePartGroupBoxModifySteppingFairIsleTrapeze = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsVisiblePartGroupBoxModifySteppingStandard
    {
        get
        {
            return isVisiblePartGroupBoxModifySteppingStandard;
        }
        set
        {
            if (IsVisiblePartGroupBoxModifySteppingStandard != value)
            {
                isVisiblePartGroupBoxModifySteppingStandard = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsVisiblePartGroupBoxModifySteppingUserDefined
    {
        get
        {
            return isVisiblePartGroupBoxModifySteppingUserDefined;
        }
        set
        {
            if (IsVisiblePartGroupBoxModifySteppingUserDefined != value)
            {
                isVisiblePartGroupBoxModifySteppingUserDefined = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsVisiblePartStandard
    {
        get
        {
            return isVisiblePartStandard;
        }
        set
        {
            if (IsVisiblePartStandard != value)
            {
                isVisiblePartStandard = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsVisiblePartUserDefined
    {
        get
        {
            return isVisiblePartUserDefined;
        }
        set
        {
            if (IsVisiblePartUserDefined != value)
            {
                isVisiblePartUserDefined = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsVisibleRibWidth
    {
        get
        {
            return isVisibleRibWidth;
        }
        set
        {
            if (IsVisibleRibWidth != value)
            {
                isVisibleRibWidth = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsVisibleSeparatorInPartStandard
    {
        get
        {
            return isVisibleSeparatorInPartStandard;
        }
        set
        {
            if (IsVisibleSeparatorInPartStandard != value)
            {
                isVisibleSeparatorInPartStandard = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsVisibleSteppingHeight
    {
        get
        {
            return isVisibleSteppingHeight;
        }
        set
        {
            if (IsVisibleSteppingHeight != value)
            {
                isVisibleSteppingHeight = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsVisibleStepWidth
    {
        get
        {
            return isVisibleStepWidth;
        }
        set
        {
            if (IsVisibleStepWidth != value)
            {
                isVisibleStepWidth = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public string LabelAllowBindOffAtBegin
    {
        get
        {
            return labelAllowBindOffAtBegin;
        }
        set
        {
            if (LabelAllowBindOffAtBegin != value)
            {
                labelAllowBindOffAtBegin = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public string LabelBindOffWidthInStitches
    {
        get
        {
            return labelBindOffWidthInStitches;
        }
        set
        {
            if (LabelBindOffWidthInStitches != value)
            {
                labelBindOffWidthInStitches = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public int MinStepHeightAtEnd
    {
        get
        {
            return TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.MinStepHeightAtEnd;
        }
        set
        {
            if (MinStepHeightAtEnd != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ShapeLine_Seamshape_SinglePropertyСhangedOnLine, delegate
                {
                    TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.MinStepHeightAtEnd = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.CurveParameterForMainLine);
                });
            }
        }
    }

    public int MinStepHeightNarrowing
    {
        get
        {
            return TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.MinStepHeightNarrowing;
        }
        set
        {
            if (MinStepHeightNarrowing != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ShapeLine_Seamshape_SinglePropertyСhangedOnLine, delegate
                {
                    TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.MinStepHeightNarrowing = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.CurveParameterForMainLine);
                });
            }
        }
    }

    /// <summary>
    /// Picks the value by the sign of the stitch width: above 0 the widening value, 0 or below the
    /// narrowing one. Example: width 5 reads MinStepHeightWidening, widths 0 and -3 read
    /// MinStepHeightNarrowing.
    /// </summary>
    public int MinStepHeightNarrowOrWiden
    {
        get
        {
            if (TableItemShapeLineViewModel.LineSizeXInStitches <= 0)
            {
                return TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.MinStepHeightNarrowing;
            }

            return TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.MinStepHeightWidening;
        }
        set
        {
            // Routes with the same test as the getter, so a write always lands in the value the
            // getter shows for the current width.
            if (TableItemShapeLineViewModel.LineSizeXInStitches > 0)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ShapeLine_Seamshape_SinglePropertyСhangedOnLine, delegate
                {
                    TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.MinStepHeightWidening = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.CurveParameterForMainLine);
                });
            }
            else
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ShapeLine_Seamshape_SinglePropertyСhangedOnLine, delegate
                {
                    TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.MinStepHeightNarrowing = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.CurveParameterForMainLine);
                });
            }
        }
    }

    public int MinStepHeightWidening
    {
        get
        {
            return TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.MinStepHeightWidening;
        }
        set
        {
            if (MinStepHeightWidening != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ShapeLine_Seamshape_SinglePropertyСhangedOnLine, delegate
                {
                    TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.MinStepHeightWidening = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.CurveParameterForMainLine);
                });
            }
        }
    }

    /// <summary>
    /// The multi-step values below are stored on MultiStepNarrowingViewModel but still recalculate
    /// with the CurveParameterForMainLine property.
    /// </summary>
    public ushort MultiStepNarrowingDartCount
    {
        get
        {
            return TableItemShapeLineViewModel.MultiStepNarrowingViewModel.DartCount;
        }
        set
        {
            if (MultiStepNarrowingDartCount != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ShapeLine_Seamshape_SinglePropertyСhangedOnLine, delegate
                {
                    TableItemShapeLineViewModel.MultiStepNarrowingViewModel.DartCount = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.CurveParameterForMainLine);
                });
            }
        }
    }

    public bool MultiStepNarrowingIsAutomatic
    {
        get
        {
            return TableItemShapeLineViewModel.MultiStepNarrowingViewModel.IsAutomatic;
        }
        set
        {
            if (MultiStepNarrowingIsAutomatic != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ShapeLine_Seamshape_SinglePropertyСhangedOnLine, delegate
                {
                    TableItemShapeLineViewModel.MultiStepNarrowingViewModel.IsAutomatic = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.CurveParameterForMainLine);
                });
            }
        }
    }

    public bool MultiStepNarrowingIsHitTargetPointExactly
    {
        get
        {
            return TableItemShapeLineViewModel.MultiStepNarrowingViewModel.IsHitTargetPointExactly;
        }
        set
        {
            if (MultiStepNarrowingIsHitTargetPointExactly != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ShapeLine_Seamshape_SinglePropertyСhangedOnLine, delegate
                {
                    TableItemShapeLineViewModel.MultiStepNarrowingViewModel.IsHitTargetPointExactly = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.CurveParameterForMainLine);
                });
            }
        }
    }

    public bool MultiStepNarrowingIsJagNarrowingsAtTheOutside
    {
        get
        {
            return TableItemShapeLineViewModel.MultiStepNarrowingViewModel.IsJagNarrowingsAtTheOutside;
        }
        set
        {
            if (MultiStepNarrowingIsJagNarrowingsAtTheOutside != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ShapeLine_Seamshape_SinglePropertyСhangedOnLine, delegate
                {
                    TableItemShapeLineViewModel.MultiStepNarrowingViewModel.IsJagNarrowingsAtTheOutside = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.CurveParameterForMainLine);
                });
            }
        }
    }

    public ushort MultiStepNarrowingJagDistanceToCenter
    {
        get
        {
            return TableItemShapeLineViewModel.MultiStepNarrowingViewModel.JagDistanceToCenter;
        }
        set
        {
            if (MultiStepNarrowingJagDistanceToCenter != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ShapeLine_Seamshape_SinglePropertyСhangedOnLine, delegate
                {
                    TableItemShapeLineViewModel.MultiStepNarrowingViewModel.JagDistanceToCenter = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.CurveParameterForMainLine);
                });
            }
        }
    }

    public ShapeMultiStepJagType MultiStepNarrowingJagType
    {
        get
        {
            return TableItemShapeLineViewModel.MultiStepNarrowingViewModel.JagType;
        }
        set
        {
            if (MultiStepNarrowingJagType != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ShapeLine_Seamshape_SinglePropertyСhangedOnLine, delegate
                {
                    TableItemShapeLineViewModel.MultiStepNarrowingViewModel.JagType = value;
                    // A Pleat jag forces counting by steps; assigning through CountTypeFairIsle
                    // makes its own transaction call and recalculation inside this one when the
                    // count type differs.
                    if (value == ShapeMultiStepJagType.Pleat)
                    {
                        CountTypeFairIsle = ShapeMultiStepCountType.CountSteps;
                    }

                    // Any jag other than Default stops steps from auto-moving, again through the
                    // property setter with its own nested transaction call.
                    if (value != ShapeMultiStepJagType.Default)
                    {
                        StepAutoMoveMode = StepAutoMoveMode.NotMove;
                    }

                    // The final recalculation comes after the jag type and any forced count type
                    // or move mode have been written.
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.CurveParameterForMainLine);
                });
            }
        }
    }

    /// <summary>
    /// View over MultiStepNarrowingLookItems for binding, created in the constructor.
    /// </summary>
    public ListCollectionView MultiStepNarrowingLookViewCollection { get; }

    public ushort MultiStepNarrowingNeedlesWithoutSlope
    {
        get
        {
            return TableItemShapeLineViewModel.MultiStepNarrowingViewModel.JagNeedlesWithoutSlope;
        }
        set
        {
            if (MultiStepNarrowingNeedlesWithoutSlope != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ShapeLine_Seamshape_SinglePropertyСhangedOnLine, delegate
                {
                    TableItemShapeLineViewModel.MultiStepNarrowingViewModel.JagNeedlesWithoutSlope = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.CurveParameterForMainLine);
                });
            }
        }
    }

    public ushort MultiStepNarrowingPleatCount
    {
        get
        {
            return TableItemShapeLineViewModel.MultiStepNarrowingViewModel.PleatCount;
        }
        set
        {
            if (MultiStepNarrowingPleatCount != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ShapeLine_Seamshape_SinglePropertyСhangedOnLine, delegate
                {
                    TableItemShapeLineViewModel.MultiStepNarrowingViewModel.PleatCount = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.CurveParameterForMainLine);
                });
            }
        }
    }

    public ushort MultiStepNarrowingPleatWidth
    {
        get
        {
            return TableItemShapeLineViewModel.MultiStepNarrowingViewModel.PleatWidth;
        }
        set
        {
            if (MultiStepNarrowingPleatWidth != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ShapeLine_Seamshape_SinglePropertyСhangedOnLine, delegate
                {
                    TableItemShapeLineViewModel.MultiStepNarrowingViewModel.PleatWidth = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.CurveParameterForMainLine);
                });
            }
        }
    }

    /// <summary>
    /// Null means the default look. The lifted == treats two nulls as equal and null against any
    /// value as different, so choosing the default entry after an explicit look writes null.
    /// </summary>
    public ShapeNarrowingLook? MultiStepNarrowingShapeNarrowingLook
    {
        get
        {
            return TableItemShapeLineViewModel.MultiStepNarrowingViewModel.ShapeNarrowingLook;
        }
        set
        {
            ShapeNarrowingLook? multiStepNarrowingShapeNarrowingLook = MultiStepNarrowingShapeNarrowingLook;
            ShapeNarrowingLook? shapeNarrowingLook = value;
            if (!(multiStepNarrowingShapeNarrowingLook == shapeNarrowingLook))
            {
                // Uses its own transaction id for the multi-step look instead of the
                // single-property one.
                TransactionManagerHelper.UseTransaction(TransactionId.ShapeLine_Seamshape_SinglePropertyСhangedOnLine_MultiStepNarrowingLook, delegate
                {
                    TableItemShapeLineViewModel.MultiStepNarrowingViewModel.ShapeNarrowingLook = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.CurveParameterForMainLine);
                });
            }
        }
    }

    /// <summary>
    /// Same null-as-default rule as the multi-step look, with its own transaction id.
    /// </summary>
    public ShapeOverlapWidthNarrowing? MultiStepNarrowingShapeOverlapWidthNarrowing
    {
        get
        {
            return TableItemShapeLineViewModel.MultiStepNarrowingViewModel.ShapeOverlapWidthNarrowing;
        }
        set
        {
            ShapeOverlapWidthNarrowing? multiStepNarrowingShapeOverlapWidthNarrowing = MultiStepNarrowingShapeOverlapWidthNarrowing;
            ShapeOverlapWidthNarrowing? shapeOverlapWidthNarrowing = value;
            if (!(multiStepNarrowingShapeOverlapWidthNarrowing == shapeOverlapWidthNarrowing))
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ShapeLine_Seamshape_SinglePropertyСhangedOnLine_MultiStepTooLittleNarrowingKind, delegate
                {
                    TableItemShapeLineViewModel.MultiStepNarrowingViewModel.ShapeOverlapWidthNarrowing = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.CurveParameterForMainLine);
                });
            }
        }
    }

    /// <summary>
    /// The only multi-step widening setting exposed here; OnMultiStepWideningViewModelChanged
    /// raises it back.
    /// </summary>
    public bool MultiStepWideningIsAutomatic
    {
        get
        {
            return TableItemShapeLineViewModel.MultiStepWideningViewModel.IsAutomatic;
        }
        set
        {
            if (MultiStepWideningIsAutomatic != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ShapeLine_Seamshape_SinglePropertyСhangedOnLine, delegate
                {
                    TableItemShapeLineViewModel.MultiStepWideningViewModel.IsAutomatic = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.CurveParameterForMainLine);
                });
            }
        }
    }

    /// <summary>
    /// double.Equals compares exactly, so any tiny difference counts as a change and recalculates;
    /// it also treats NaN as equal to NaN.
    /// </summary>
    public double PercentualBindOffWidth
    {
        get
        {
            return TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.PercentualBindOffWidth;
        }
        set
        {
            if (!PercentualBindOffWidth.Equals(value))
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ShapeLine_Seamshape_SinglePropertyСhangedOnLine, delegate
                {
                    TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.PercentualBindOffWidth = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.CurveParameterForMainLine);
                });
            }
        }
    }

    /// <summary>
    /// Arrays compare by reference, so a new array holding the same points still counts as a change
    /// and triggers a recalculation.
    /// </summary>
    public Position<int>[] PredefinedStepsBasePoints
    {
        get
        {
            return TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.PredefinedStepsBasePoints;
        }
        set
        {
            if (PredefinedStepsBasePoints != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ShapeLine_Seamshape_SinglePropertyСhangedOnLine, delegate
                {
                    TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.PredefinedStepsBasePoints = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.CurveParameterForMainLine);
                });
            }
        }
    }

    public ActionCommand ProposalsPresetSteppingCommand { get; set; }

    /// <summary>
    /// Get-only; the constructor binds it to OnRecalculateMultiStepNarrowingCommandExecute.
    /// </summary>
    public ActionCommand RecalculateMultiStepNarrowingCommand { get; }

    public RibType RibType
    {
        get
        {
            return TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.RibType;
        }
        set
        {
            if (RibType != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ShapeLine_Seamshape_SinglePropertyСhangedOnLine, delegate
                {
                    TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.RibType = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.CurveParameterForMainLine);
                });
            }
        }
    }

    /// <summary>
    /// Builds a new query over the factory repository on every read and leaves RibNone out.
    /// </summary>
    public IEnumerable<IRibTypeItemViewModel> RibTypeItems
    {
        get
        {
            return from itm in ViewModel.Factory.GetRibTypeViewModel().Items
                   where itm.Value != RibType.RibNone
                   select itm;
        }
    }

    public ShapeCurveType ShapeCurveTypeForMainLine
    {
        get
        {
            return TableItemShapeLineViewModel.ShapeCurveTypeForMainLine;
        }
        set
        {
            if (ShapeCurveTypeForMainLine != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ShapeLine_Seamshape_SinglePropertyСhangedOnLine, delegate
                {
                    // In GKS the curve type is written on the line and recalculated for that
                    // property; otherwise the line is not written here and the new type is passed
                    // straight to the line-shape CalculateCurve.
                    if (IsGks)
                    {
                        TableItemShapeLineViewModel.ShapeCurveTypeForMainLine = value;
                        StartBusinessCalculation(TableItemShapeLineViewModelProperties.ShapeCurveTypeForMainLine);
                    }
                    else
                    {
                        StartLineShapeBusinessCalculation(value);
                    }
                });
                // Raised after the transaction call because both derived flags depend on the curve
                // type.
                OnPropertyChanged(() => IsNotGksAndIsCurveUndefined);
                OnPropertyChanged(() => IsGksOrIsNotCurveUndefinedOrIsNotCurveUserDefined);
            }
        }
    }

    public IShapeCurveTypeViewModel ShapeCurveTypeViewModel { get; }

    public IShapeMultiStepJagTypeViewModel ShapeMultiStepJagTypeViewModel { get; }

    /// <summary>
    /// Look of the single narrowing, where null is the default. Unlike the multi-step properties it
    /// recalculates with the Narrowing property.
    /// </summary>
    public ShapeNarrowingLook? ShapeNarrowingLook
    {
        get
        {
            return TableItemShapeLineViewModel.NarrowingViewModel.ShapeNarrowingLook;
        }
        set
        {
            ShapeNarrowingLook? currentLook = ShapeNarrowingLook;
            ShapeNarrowingLook? newLook = value;
            if (!(currentLook == newLook))
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ShapeLine_Seamshape_SinglePropertyСhangedOnLine, delegate
                {
                    TableItemShapeLineViewModel.NarrowingViewModel.ShapeNarrowingLook = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.Narrowing);
                });
            }
        }
    }

    public IShapeNarrowingLookViewModel ShapeNarrowingLookViewModel { get; }

    /// <summary>
    /// Built on first read. Entry 0 is the default wrapper: made around the first repository item,
    /// its Value set to null and its shown item set to the repository item matching the line's
    /// DefaultShapeOverlapWidthNarrowing. One explicit wrapper per repository item follows, so n
    /// repository items give n + 1 entries. First throws if the repository is empty or has no item
    /// with the default value.
    /// </summary>
    public ObservableCollection<ShapeOverlapWidthNarrowingItemWrapperViewModel> ShapeOverlapWidthNarrowingItems
    {
        get
        {
            if (shapeOverlapWidthNarrowingItemWrapperViewModels == null)
            {
                shapeOverlapWidthNarrowingItemWrapperViewModels = new ObservableCollection<ShapeOverlapWidthNarrowingItemWrapperViewModel>();
                IShapeOverlapWidthNarrowingViewModel shapeOverlapWidthNarrowingViewModel = ViewModel.Factory.GetShapeOverlapWidthNarrowingViewModel();
                // The lambda reads TableItemShapeLineViewModel, so the first read must come after
                // that property is set; the constructor's setter call does it in that order.
                ShapeOverlapWidthNarrowingItemWrapperViewModel defaultItem = new ShapeOverlapWidthNarrowingItemWrapperViewModel(shapeOverlapWidthNarrowingViewModel.Items.First())
                {
                    IsDefaultValue = true,
                    Value = null,
                    ShapeOverlapWidthNarrowingItemViewModel = shapeOverlapWidthNarrowingViewModel.Items.First((IShapeOverlapWidthNarrowingItemViewModel itm) => itm.Value == TableItemShapeLineViewModel.MultiStepNarrowingViewModel.DefaultShapeOverlapWidthNarrowing)
                };
                shapeOverlapWidthNarrowingItemWrapperViewModels.Add(defaultItem);
                foreach (IShapeOverlapWidthNarrowingItemViewModel repositoryItem in shapeOverlapWidthNarrowingViewModel.Items)
                {
                    ShapeOverlapWidthNarrowingItemWrapperViewModel explicitItem = new ShapeOverlapWidthNarrowingItemWrapperViewModel(repositoryItem)
                    {
                        Value = repositoryItem.Value,
                        IsDefaultValue = false
                    };
                    shapeOverlapWidthNarrowingItemWrapperViewModels.Add(explicitItem);
                }
            }

            return shapeOverlapWidthNarrowingItemWrapperViewModels;
        }
    }

    /// <summary>
    /// Filtered view over ShapeOverlapWidthNarrowingItems, set up in the constructor with the
    /// IsAvailable filter.
    /// </summary>
    public ListCollectionView ShapeOverlapWidthNarrowingViewCollection { get; }

    public ISingleShapeDataViewModel SingleShapeDataViewModel
    {
        get
        {
            return singleShapeDataViewModel;
        }
        set
        {
            if (SingleShapeDataViewModel != value)
            {
                singleShapeDataViewModel = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Stored on MultiStepNarrowingViewModel; MultiStepNarrowingJagType also writes NotMove here
    /// for every jag other than Default.
    /// </summary>
    public StepAutoMoveMode StepAutoMoveMode
    {
        get
        {
            return TableItemShapeLineViewModel.MultiStepNarrowingViewModel.StepAutoMoveMode;
        }
        set
        {
            if (StepAutoMoveMode != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ShapeLine_Seamshape_SinglePropertyСhangedOnLine, delegate
                {
                    TableItemShapeLineViewModel.MultiStepNarrowingViewModel.StepAutoMoveMode = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.CurveParameterForMainLine);
                });
            }
        }
    }

    public SteppingHeight SteppingHeightOption
    {
        get
        {
            return TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.SteppingHeightOption;
        }
        set
        {
            if (SteppingHeightOption != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ShapeLine_Seamshape_SinglePropertyСhangedOnLine, delegate
                {
                    TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.SteppingHeightOption = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.CurveParameterForMainLine);
                });
            }
        }
    }

    /// <summary>
    /// UpdateSteppingHeightViewModels assigns a new List each time, and object.Equals compares
    /// lists by reference, so each update raises the notification.
    /// </summary>
    public IEnumerable<ISteppingHeightItemViewModel> SteppingHeightViewModelItems
    {
        get
        {
            return steppingHeightViewModelItems;
        }
        set
        {
            if (!object.Equals(SteppingHeightViewModelItems, value))
            {
                steppingHeightViewModelItems = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// The preset setters differ from the rest: they open a TransactionUnit with the
    /// stepping-preset id, raise their own notification by name, and run the manual preset
    /// calculation, all before the unit is disposed.
    /// </summary>
    public int SteppingPresetStepHeightNarrowing
    {
        get
        {
            return TableItemShapeLineViewModel.SteppingPresetViewModel.StepHeightNarrowing;
        }
        set
        {
            if (SteppingPresetStepHeightNarrowing == value)
            {
                return;
            }

            using (new TransactionUnit(TransactionId.ShapeLine_Seamshape_SteppingPreset))
            {
                TableItemShapeLineViewModel.SteppingPresetViewModel.StepHeightNarrowing = value;
                OnAutoPropertyChanged("SteppingPresetStepHeightNarrowing");
                // Copies the presets to the mirrored line and recalculates this line, still inside
                // the unit opened above.
                OnCalculatePresetSteppingsManuallyCommandExecute();
            }
        }
    }

    public int SteppingPresetStepHeightWidening
    {
        get
        {
            return TableItemShapeLineViewModel.SteppingPresetViewModel.StepHeightWidening;
        }
        set
        {
            if (SteppingPresetStepHeightWidening == value)
            {
                return;
            }

            using (new TransactionUnit(TransactionId.ShapeLine_Seamshape_SteppingPreset))
            {
                TableItemShapeLineViewModel.SteppingPresetViewModel.StepHeightWidening = value;
                OnAutoPropertyChanged("SteppingPresetStepHeightWidening");
                OnCalculatePresetSteppingsManuallyCommandExecute();
            }
        }
    }

    public int SteppingPresetStepWidthNarrowing
    {
        get
        {
            return TableItemShapeLineViewModel.SteppingPresetViewModel.StepWidthNarrowing;
        }
        set
        {
            if (SteppingPresetStepWidthNarrowing == value)
            {
                return;
            }

            using (new TransactionUnit(TransactionId.ShapeLine_Seamshape_SteppingPreset))
            {
                TableItemShapeLineViewModel.SteppingPresetViewModel.StepWidthNarrowing = value;
                OnAutoPropertyChanged("SteppingPresetStepWidthNarrowing");
                OnCalculatePresetSteppingsManuallyCommandExecute();
            }
        }
    }

    public int SteppingPresetStepWidthWidening
    {
        get
        {
            return TableItemShapeLineViewModel.SteppingPresetViewModel.StepWidthWidening;
        }
        set
        {
            if (SteppingPresetStepWidthWidening == value)
            {
                return;
            }

            using (new TransactionUnit(TransactionId.ShapeLine_Seamshape_SteppingPreset))
            {
                TableItemShapeLineViewModel.SteppingPresetViewModel.StepWidthWidening = value;
                OnAutoPropertyChanged("SteppingPresetStepWidthWidening");
                OnCalculatePresetSteppingsManuallyCommandExecute();
            }
        }
    }

    public int StepWidthNarrowing
    {
        get
        {
            return TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.StepWidthNarrowing;
        }
        set
        {
            if (StepWidthNarrowing != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ShapeLine_Seamshape_SinglePropertyСhangedOnLine, delegate
                {
                    TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.StepWidthNarrowing = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.CurveParameterForMainLine);
                });
                // Only this setter raises its own notification after the transaction call; the
                // other model-backed setters rely on OnCurveParameterChanged.
                OnAutoPropertyChanged();
            }
        }
    }

    public int StepWidthNarrowingMax
    {
        get
        {
            return TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.StepWidthNarrowingMax;
        }
        set
        {
            if (StepWidthNarrowingMax != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ShapeLine_Seamshape_SinglePropertyСhangedOnLine, delegate
                {
                    TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.StepWidthNarrowingMax = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.CurveParameterForMainLine);
                });
            }
        }
    }

    public int StepWidthNarrowingUpperLimit
    {
        get
        {
            return TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.StepWidthNarrowingUpperLimit;
        }
        set
        {
            if (StepWidthNarrowingUpperLimit != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ShapeLine_Seamshape_SinglePropertyСhangedOnLine, delegate
                {
                    TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.StepWidthNarrowingUpperLimit = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.CurveParameterForMainLine);
                });
            }
        }
    }

    /// <summary>
    /// Same sign rule as MinStepHeightNarrowOrWiden: a width above 0 reads StepWidthWidening, 0 or
    /// below reads StepWidthNarrowing.
    /// </summary>
    public int StepWidthNarrowOrWiden
    {
        get
        {
            if (TableItemShapeLineViewModel.LineSizeXInStitches <= 0)
            {
                return TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.StepWidthNarrowing;
            }

            return TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.StepWidthWidening;
        }
        set
        {
            if (TableItemShapeLineViewModel.LineSizeXInStitches > 0)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ShapeLine_Seamshape_SinglePropertyСhangedOnLine, delegate
                {
                    TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.StepWidthWidening = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.CurveParameterForMainLine);
                });
            }
            else
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ShapeLine_Seamshape_SinglePropertyСhangedOnLine, delegate
                {
                    TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.StepWidthNarrowing = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.CurveParameterForMainLine);
                });
            }
        }
    }

    public int StepWidthWidening
    {
        get
        {
            return TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.StepWidthWidening;
        }
        set
        {
            if (StepWidthWidening != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ShapeLine_Seamshape_SinglePropertyСhangedOnLine, delegate
                {
                    TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.StepWidthWidening = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.CurveParameterForMainLine);
                });
            }
        }
    }

    public int StepWidthWideningMax
    {
        get
        {
            return TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.StepWidthWideningMax;
        }
        set
        {
            if (StepWidthWideningMax != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ShapeLine_Seamshape_SinglePropertyСhangedOnLine, delegate
                {
                    TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.StepWidthWideningMax = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.CurveParameterForMainLine);
                });
            }
        }
    }

    public int StepWidthWideningUpperLimit
    {
        get
        {
            return TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.StepWidthWideningUpperLimit;
        }
        set
        {
            if (StepWidthWideningUpperLimit != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ShapeLine_Seamshape_SinglePropertyСhangedOnLine, delegate
                {
                    TableItemShapeLineViewModel.CurveParameterForMainLineViewModel.StepWidthWideningUpperLimit = value;
                    StartBusinessCalculation(TableItemShapeLineViewModelProperties.CurveParameterForMainLine);
                });
            }
        }
    }

    /// <summary>
    /// Switching lines moves all seven ItemChanged subscriptions to the new line and its sub-models
    /// and refreshes everything that depends on the line.
    /// </summary>
    [NotNull]
    public ITableItemShapeLineViewModel TableItemShapeLineViewModel
    {
        get
        {
            return tableItemShapeLineViewModel;
        }
        set
        {
            // Assigning the same line again is ignored, so its handlers are never subscribed
            // twice.
            if (TableItemShapeLineViewModel == value)
            {
                return;
            }

            // Handlers are removed from the previous line first so its events stop updating this
            // control; on the constructor's call the field is still null, so nothing is removed.
            if (tableItemShapeLineViewModel != null)
            {
                tableItemShapeLineViewModel.ItemChanged -= OnTableItemShapeLineChanged;
                tableItemShapeLineViewModel.CurveParameterForMainLineViewModel.ItemChanged -= OnCurveParameterChanged;
                tableItemShapeLineViewModel.NarrowingViewModel.ItemChanged -= OnNarrowingViewModelChanged;
                tableItemShapeLineViewModel.MultiStepNarrowingViewModel.ItemChanged -= OnMultiStepNarrowingViewModelChanged;
                tableItemShapeLineViewModel.MultiStepWideningViewModel.ItemChanged -= OnMultiStepWideningViewModelChanged;
                tableItemShapeLineViewModel.ShapeElementDataViewModel.ItemChanged -= OnTableItemShapeElementChanged;
                tableItemShapeLineViewModel.SteppingPresetViewModel.ItemChanged -= OnTableItemSteppingPresetItemChanged;
            }

            tableItemShapeLineViewModel = value;
            if (tableItemShapeLineViewModel != null)
            {
                tableItemShapeLineViewModel.ItemChanged += OnTableItemShapeLineChanged;
                tableItemShapeLineViewModel.CurveParameterForMainLineViewModel.ItemChanged += OnCurveParameterChanged;
                tableItemShapeLineViewModel.NarrowingViewModel.ItemChanged += OnNarrowingViewModelChanged;
                tableItemShapeLineViewModel.MultiStepNarrowingViewModel.ItemChanged += OnMultiStepNarrowingViewModelChanged;
                tableItemShapeLineViewModel.MultiStepWideningViewModel.ItemChanged += OnMultiStepWideningViewModelChanged;
                tableItemShapeLineViewModel.ShapeElementDataViewModel.ItemChanged += OnTableItemShapeElementChanged;
                tableItemShapeLineViewModel.SteppingPresetViewModel.ItemChanged += OnTableItemSteppingPresetItemChanged;
            }

            SingleShapeDataViewModel = tableItemShapeLineViewModel.SingleShapeDataViewModel;
            // The lists and visibility are rebuilt before the notifications below, so bindings
            // that re-read on those events see data for the new line.
            UpdateSteppingHeightViewModels();
            UpdateVisibleParts();
            UpdateShapeNarrowingLookItems();
            UpdateMultiStepNarrowingLookItems();
            UpdateMultiStepOverlapWidthNarrowing();
            // The model-backed properties are raised because their getters now read a different
            // line.
            OnPropertyChanged(() => HeightCalculationKind);
            OnPropertyChanged(() => HeightFactor);
            OnPropertyChanged(() => HeightOffset);
            OnPropertyChanged(() => CountStepMarksFairIsle);
            OnPropertyChanged(() => CountStepsFairIsle);
            OnPropertyChanged(() => IsBindOffAndNarrowingInOneRow);
            OnPropertyChanged(() => IsCurveBindOffAllowed);
            OnPropertyChanged(() => MinStepHeightAtEnd);
            OnPropertyChanged(() => MinStepHeightNarrowOrWiden);
            OnPropertyChanged(() => MinStepHeightWidening);
            OnPropertyChanged(() => PercentualBindOffWidth);
            OnPropertyChanged(() => BindOffWidthInStitches);
            OnPropertyChanged(() => IsFixedBindOffWidthInStitches);
            OnPropertyChanged(() => PredefinedStepsBasePoints);
            OnPropertyChanged(() => RibType);
            OnPropertyChanged(() => StepWidthNarrowing);
            OnPropertyChanged(() => StepWidthNarrowOrWiden);
            OnPropertyChanged(() => StepWidthNarrowingMax);
            OnPropertyChanged(() => StepWidthNarrowingUpperLimit);
            OnPropertyChanged(() => StepWidthWidening);
            OnPropertyChanged(() => StepWidthNarrowOrWiden);
            OnPropertyChanged(() => StepWidthWideningMax);
            OnPropertyChanged(() => StepWidthWideningUpperLimit);
            OnPropertyChanged(() => SteppingHeightOption);
            OnPropertyChanged(() => CountTypeFairIsle);
            OnPropertyChanged(() => ShapeNarrowingLook);
            OnPropertyChanged(() => ShapeCurveTypeForMainLine);
            OnPropertyChanged(() => IsStepWideningEnabled);
            OnPropertyChanged(() => IsNotGksAndIsCurveUndefined);
            OnPropertyChanged(() => IsGksOrIsNotCurveUndefinedOrIsNotCurveUserDefined);
            OnPropertyChanged(() => ShapeOverlapWidthNarrowingItems);
            OnPropertyChanged(() => MultiStepNarrowingShapeOverlapWidthNarrowing);
            OnPropertyChanged(() => MultiStepNarrowingShapeNarrowingLook);
            OnPropertyChanged(() => MultiStepNarrowingJagDistanceToCenter);
            OnPropertyChanged(() => MultiStepNarrowingJagType);
            OnPropertyChanged(() => MultiStepNarrowingDartCount);
            OnPropertyChanged(() => MultiStepNarrowingIsJagNarrowingsAtTheOutside);
            OnPropertyChanged(() => MultiStepNarrowingIsHitTargetPointExactly);
            OnPropertyChanged(() => MultiStepNarrowingNeedlesWithoutSlope);
            OnPropertyChanged(() => MultiStepNarrowingIsAutomatic);
            OnPropertyChanged(() => MultiStepWideningIsAutomatic);
            OnAutoPropertyChanged();
        }
    }

    public string ToolTipAllowBindOffAtBegin
    {
        get
        {
            return toolTipAllowBindOffAtBegin;
        }
        set
        {
            if (ToolTipAllowBindOffAtBegin != value)
            {
                toolTipAllowBindOffAtBegin = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// After a language change UpdateVisibleParts re-reads the labels and tooltip from Translation,
    /// then every property is raised.
    /// </summary>
    public override void OnLanguageChanged()
    {
        base.OnLanguageChanged();
        UpdateVisibleParts();
        OnAllPropertiesChanged();
    }

    /// <summary>
    /// Only raises notifications for all properties; nothing is recalculated or rebuilt.
    /// </summary>
    public void UpdateEverything()
    {
        OnAllPropertiesChanged();
    }

    /// <summary>
    /// Keeps two of the repository's curve types, in repository order: Undefined, outside GKS only,
    /// and FairIsle in both modes; every other type stays out of ShapeCurveTypeItems.
    /// </summary>
    private void InitShapeCurveTypes()
    {
        var items = ShapeCurveTypeViewModel.Items;
        foreach (IShapeCurveTypeItemViewModel item in items)
        {
            switch (item.Value)
            {
                case ShapeCurveType.Undefined:
                    if (!IsGks)
                    {
                        ShapeCurveTypeItems.Add(item);
                    }
                    break;
                // case ShapeCurveType.HalfParabola: (other version)
                    // ShapeCurveTypeItems.Add(item);
                    // break;
                // case ShapeCurveType.FallingArc60: (other version)
                    // ShapeCurveTypeItems.Add(item);
                    // break;
                // case ShapeCurveType.Parabola: (other version)
                    // ShapeCurveTypeItems.Add(item);
                    // break;
                // case ShapeCurveType.S_Curve: (other version)
                    // ShapeCurveTypeItems.Add(item);
                    // break;
                case ShapeCurveType.FairIsle:
                    ShapeCurveTypeItems.Add(item);
                    break;
                // case ShapeCurveType.FallingArc30: (other version)
                    // ShapeCurveTypeItems.Add(item);
                    // break;
                // case ShapeCurveType.RisingArc15: (other version)
                    // ShapeCurveTypeItems.Add(item);
                    // break;
                // case ShapeCurveType.Elliptical: (other version)
                    // ShapeCurveTypeItems.Add(item);
                    // break;
                // case ShapeCurveType.DefinedCurve: (other version)
                    // ShapeCurveTypeItems.Add(item);
                    // break;
            }
        }
    }

    /// <summary>
    /// Copies the four preset values to the mirrored line when there is one, then recalculates this
    /// line. The local variable shadows the field, so the field is reached through this.
    /// </summary>
    private void OnCalculatePresetSteppingsManuallyCommandExecute()
    {
        ITableItemShapeLineViewModel tableItemShapeLineViewModel = this.tableItemShapeLineViewModel.ShapeLineMirroredViewModel;
        // Without a mirrored line both copies are skipped and only the recalculation runs.
        if (tableItemShapeLineViewModel != null)
        {
            tableItemShapeLineViewModel.SteppingPresetViewModel.StepHeightNarrowing = SteppingPresetStepHeightNarrowing;
            tableItemShapeLineViewModel.SteppingPresetViewModel.StepWidthNarrowing = SteppingPresetStepWidthNarrowing;
        }

        if (tableItemShapeLineViewModel != null)
        {
            tableItemShapeLineViewModel.SteppingPresetViewModel.StepHeightWidening = SteppingPresetStepHeightWidening;
            tableItemShapeLineViewModel.SteppingPresetViewModel.StepWidthWidening = SteppingPresetStepWidthWidening;
        }

        // Recalculates with the ShapeCurveTypeForMainLine property rather than
        // CurveParameterForMainLine.
        StartBusinessCalculation(TableItemShapeLineViewModelProperties.ShapeCurveTypeForMainLine);
    }

    /// <summary>
    /// Refreshes visibility on every curve-parameter event, then raises the property that matches
    /// the argument; an argument without a case only causes the visibility refresh.
    /// </summary>
    private void OnCurveParameterChanged(object sender, EventArgs<CurveParameterRefProperties> e)
    {
        UpdateVisibleParts();
        switch (e.Argument)
        {
            case CurveParameterRefProperties.HeightCalculationKind:
                OnPropertyChanged(() => HeightCalculationKind);
                break;
            case CurveParameterRefProperties.HeightFactor:
                OnPropertyChanged(() => HeightFactor);
                break;
            case CurveParameterRefProperties.HeightOffset:
                OnPropertyChanged(() => HeightOffset);
                break;
            case CurveParameterRefProperties.CountStepMarksFairIsle:
                OnPropertyChanged(() => CountStepMarksFairIsle);
                break;
            case CurveParameterRefProperties.CountStepsFairIsle:
                OnPropertyChanged(() => CountStepsFairIsle);
                break;
            case CurveParameterRefProperties.IsBindOffAndNarrowingInOneRow:
                OnPropertyChanged(() => IsBindOffAndNarrowingInOneRow);
                break;
            case CurveParameterRefProperties.IsCurveBindOffAllowed:
                OnPropertyChanged(() => IsCurveBindOffAllowed);
                break;
            case CurveParameterRefProperties.MinStepHeightAtEnd:
                OnPropertyChanged(() => MinStepHeightAtEnd);
                break;
            // A narrowing change raises MinStepHeightNarrowOrWiden, whose getter returns
            // MinStepHeightNarrowing for widths of 0 or below.
            case CurveParameterRefProperties.MinStepHeightNarrowing:
                OnPropertyChanged(() => MinStepHeightNarrowOrWiden);
                break;
            case CurveParameterRefProperties.MinStepHeightWidening:
                OnPropertyChanged(() => MinStepHeightWidening);
                break;
            case CurveParameterRefProperties.PercentualBindOffWidth:
                OnPropertyChanged(() => PercentualBindOffWidth);
                break;
            case CurveParameterRefProperties.BindOffWidthInStitches:
                OnPropertyChanged(() => BindOffWidthInStitches);
                break;
            case CurveParameterRefProperties.IsFixedBindOffWidthInStitches:
                OnPropertyChanged(() => IsFixedBindOffWidthInStitches);
                break;
            case CurveParameterRefProperties.PredefinedStepsBasePoints:
                OnPropertyChanged(() => PredefinedStepsBasePoints);
                break;
            case CurveParameterRefProperties.RibType:
                OnPropertyChanged(() => RibType);
                break;
            // Step width changes also raise StepWidthNarrowOrWiden, whose getter returns one of
            // the two values depending on the stitch width.
            case CurveParameterRefProperties.StepWidthNarrowing:
                OnPropertyChanged(() => StepWidthNarrowing);
                OnPropertyChanged(() => StepWidthNarrowOrWiden);
                break;
            case CurveParameterRefProperties.StepWidthNarrowingMax:
                OnPropertyChanged(() => StepWidthNarrowingMax);
                break;
            case CurveParameterRefProperties.StepWidthNarrowingUpperLimit:
                OnPropertyChanged(() => StepWidthNarrowingUpperLimit);
                break;
            case CurveParameterRefProperties.StepWidthWidening:
                OnPropertyChanged(() => StepWidthWidening);
                OnPropertyChanged(() => StepWidthNarrowOrWiden);
                break;
            case CurveParameterRefProperties.StepWidthWideningMax:
                OnPropertyChanged(() => StepWidthWideningMax);
                break;
            case CurveParameterRefProperties.StepWidthWideningUpperLimit:
                OnPropertyChanged(() => StepWidthWideningUpperLimit);
                break;
            case CurveParameterRefProperties.SteppingHeightOption:
                OnPropertyChanged(() => SteppingHeightOption);
                break;
            case CurveParameterRefProperties.CountTypeFairIsle:
                OnPropertyChanged(() => CountTypeFairIsle);
                break;
        }
    }

    /// <summary>
    /// Maps each multi-step narrowing argument to the property that reads it; arguments without a
    /// case are ignored.
    /// </summary>
    private void OnMultiStepNarrowingViewModelChanged(object sender, EventArgs<MultiStepNarrowingRefProperties> e)
    {
        switch (e.Argument)
        {
            // These arguments can change which looks and overlap widths apply, so both lists are
            // refreshed before their selections are raised.
            // case MultiStepNarrowingRefProperties.Shape:
            // case MultiStepNarrowingRefProperties.NarrowingAndWideningAt:
            // case MultiStepNarrowingRefProperties.AvailableNarrowingLook: (other version)
                // UpdateMultiStepNarrowingLookItems();
                // UpdateMultiStepOverlapWidthNarrowing();
                // OnPropertyChanged(() => ShapeOverlapWidthNarrowingItems);
                // OnPropertyChanged(() => MultiStepNarrowingShapeOverlapWidthNarrowing);
                // OnPropertyChanged(() => MultiStepNarrowingShapeNarrowingLook);
                // break;
            case MultiStepNarrowingRefProperties.JagType:
                // A jag type change also raises CountTypeFairIsle, which the
                // MultiStepNarrowingJagType setter may have forced to CountSteps.
                OnPropertyChanged(() => MultiStepNarrowingJagType);
                OnPropertyChanged(() => CountTypeFairIsle);
                OnPropertyChanged(() => IsNotGksAndIsCurveUndefined);
                OnPropertyChanged(() => IsGksOrIsNotCurveUndefinedOrIsNotCurveUserDefined);
                break;
            case MultiStepNarrowingRefProperties.JagDistanceToCenter:
                OnPropertyChanged(() => MultiStepNarrowingJagDistanceToCenter);
                break;
            case MultiStepNarrowingRefProperties.JagNeedlesWithoutSlope:
                OnPropertyChanged(() => MultiStepNarrowingNeedlesWithoutSlope);
                break;
            case MultiStepNarrowingRefProperties.PleatWidth:
                OnPropertyChanged(() => MultiStepNarrowingPleatWidth);
                break;
            case MultiStepNarrowingRefProperties.PleatCount:
                OnPropertyChanged(() => MultiStepNarrowingPleatCount);
                break;
            case MultiStepNarrowingRefProperties.DartCount:
                OnPropertyChanged(() => MultiStepNarrowingDartCount);
                break;
            case MultiStepNarrowingRefProperties.StepAutoMoveMode:
                OnPropertyChanged(() => StepAutoMoveMode);
                break;
            case MultiStepNarrowingRefProperties.IsHitTargetPointExactly:
                OnPropertyChanged(() => MultiStepNarrowingIsHitTargetPointExactly);
                break;
            case MultiStepNarrowingRefProperties.IsJagNarrowingsAtTheOutside:
                OnPropertyChanged(() => MultiStepNarrowingIsJagNarrowingsAtTheOutside);
                break;
            case MultiStepNarrowingRefProperties.IsAutomatic:
                OnPropertyChanged(() => MultiStepNarrowingIsAutomatic);
                break;
        }
    }

    private void OnMultiStepWideningViewModelChanged(object sender, EventArgs<MultiStepWideningRefProperties> e)
    {
        if (e.Argument == MultiStepWideningRefProperties.IsAutomatic)
        {
            OnPropertyChanged(() => MultiStepWideningIsAutomatic);
        }
    }

    /// <summary>
    /// The default wrapper's shown item is pointed at the line's current default look before
    /// ShapeNarrowingLook is raised.
    /// </summary>
    private void OnNarrowingViewModelChanged(object sender, EventArgs<NarrowingRefProperties> e)
    {
        if (e.Argument == NarrowingRefProperties.ShapeNarrowingLook)
        {
            UpdateShapeNarrowingLookItems();
            OnPropertyChanged(() => ShapeNarrowingLook);
        }
    }

    /// <summary>
    /// Gathers the line's stitch size and bind-off width, asks ILineObject for candidate curves and
    /// shows them in a modal dialog; on OK the chosen curve is applied as predefined steps under
    /// the step-position transaction id.
    /// </summary>
    private void OnProposalsPresetSteppingCommandExecute()
    {
        int lineSizeXInStitches = TableItemShapeLineViewModel.LineSizeXInStitches;
        int lineSizeYInStitches = TableItemShapeLineViewModel.LineSizeYInStitches;
        var curveParameterForMainLineViewModel = TableItemShapeLineViewModel.CurveParameterForMainLineViewModel;
        // Bind-off counts only when allowed. Example: allowed with a width of 4 passes 4; not
        // allowed passes 0 whatever width is stored.
        int bindOffWidthInStitches = ((!curveParameterForMainLineViewModel.IsCurveBindOffAllowed) ? 0 : curveParameterForMainLineViewModel.BindOffWidthInStitches);
        IList<KeyValuePair<IList<ILineObject>, IList<Position<int>>>> proposals = DependencyInjectionFactory.GetInstance<ILineObject>().CalculateCurveProposals(lineSizeXInStitches, lineSizeYInStitches, bindOffWidthInStitches);
        ICurveProposalsDialog instance = DependencyInjectionFactory.GetInstance<ICurveProposalsDialog>();
        IShapeCollectionViewModel shapeCollection = SingleShapeDataViewModel.ShapeCollectionViewModel;
        // Outside GKS the dialog always gets false; in GKS the grading properties decide.
        bool isHandKnittingMethod = false;
        if (IsGks)
        {
            isHandKnittingMethod = shapeCollection.GradingDataViewModel.GradingPropertiesDataViewModel.IsHandKnittingMethod;
        }

        instance.Init(proposals, TableItemShapeLineViewModel.LineLocationForMainLine, isHandKnittingMethod);
        instance.DoModal(Application.Current.MainWindow);
        // Any exit state other than Ok leaves the line untouched and opens no transaction.
        if (instance.ExitState != DialogExitState.Ok)
        {
            return;
        }

        using (new TransactionUnit(TransactionId.ShapeLine_Seamshape_StepPositionEdited))
        {
            // Applying needs the grading shaping base; for any other base the unit is disposed
            // without a change.
            if (!(DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase is IShapingGrading shapingGrading))
            {
                return;
            }

            shapingGrading.SingleShapeBusiness.SetPredefinedStepSublinesAndBasePoints(tableItemShapeLineViewModel, instance.SelectedCurve);
        }
    }

    private void OnRecalculateMultiStepNarrowingCommandExecute()
    {
        using (new TransactionUnit(TransactionId.Segment_ViewSingleShape_NarrowingAndWideningLineShape))
        {
            var singleShape = TableItemShapeLineViewModel.SingleShapeDataViewModel.SingleShape;
            DependencyInjectionFactory.GetInstance<IShapeToForm>().CalculateMultiStepsOfNarrowingAndWideningInFormForShapeLineData(singleShape, false, TableItemShapeLineViewModel, true); // as the single shape businesses call it (forceNarrowingWidening: false, useTransaction: true in another version)
        }
    }

    /// <summary>
    /// An element type change re-evaluates step widening; a geometry mirror change rebuilds the
    /// stepping height choices, which UpdateSteppingHeightViewModels derives from
    /// GeometryMirrorType.
    /// </summary>
    private void OnTableItemShapeElementChanged(object sender, EventArgs<Data.PatternData.Shape.ShapeElementProperties> e)
    {
        switch (e.Argument)
        {
            case Data.PatternData.Shape.ShapeElementProperties.ShapeElementType:
            // case ShapeElementProperties.MirrorType: (other version)
                OnPropertyChanged(() => IsStepWideningEnabled);
                break;
            case Data.PatternData.Shape.ShapeElementProperties.GeometryMirrorType:
                UpdateSteppingHeightViewModels();
                break;
        }
    }

    /// <summary>
    /// Visibility is refreshed first for every argument. The curve type case also raises the
    /// derived flags, a stitch height change re-evaluates IsStepWideningEnabled, and a multi-step
    /// narrowing change re-raises the preset values.
    /// </summary>
    private void OnTableItemShapeLineChanged(object sender, EventArgs<TableItemShapeLineViewModelProperties> e)
    {
        UpdateVisibleParts();
        switch (e.Argument)
        {
            case TableItemShapeLineViewModelProperties.ShapeCurveTypeForMainLine:
                OnPropertyChanged(() => ShapeCurveTypeForMainLine);
                OnPropertyChanged(() => IsNotGksAndIsCurveUndefined);
                OnPropertyChanged(() => IsGksOrIsNotCurveUndefinedOrIsNotCurveUserDefined);
                break;
            // case TableItemShapeLineViewModelProperties.DividingBits: (other version)
            case TableItemShapeLineViewModelProperties.LineSizeYInStitches:
                OnPropertyChanged(() => IsStepWideningEnabled);
                break;
            case TableItemShapeLineViewModelProperties.MultiStepNarrowing:
                SetStepHeightNarrowingOrWidening();
                break;
        }
    }

    /// <summary>
    /// Raises all four preset values for any argument, since each getter just reads the preset.
    /// </summary>
    private void OnTableItemSteppingPresetItemChanged(object sender, EventArgs<SteppingPresetRefProperties> e)
    {
        OnPropertyChanged(() => SteppingPresetStepHeightNarrowing);
        OnPropertyChanged(() => SteppingPresetStepHeightWidening);
        OnPropertyChanged(() => SteppingPresetStepWidthNarrowing);
        OnPropertyChanged(() => SteppingPresetStepWidthWidening);
    }

    /// <summary>
    /// Variant selection shows only for FairIsle lines with a negative stitch width; a width of 0
    /// counts as not narrowing.
    /// </summary>
    private void SetIsVisiblePartFairIsleVariantSelection()
    {
        IsVisiblePartFairIsleVariantSelection = IsVisiblePartFairIsle && TableItemShapeLineViewModel.LineSizeXInStitches < 0;
    }

    /// <summary>
    /// Must run after the part flags are set. The standard and user-defined boxes copy their part
    /// flags. For FairIsle, a width of 0 or more, or a Default jag, shows the standard box; a
    /// negative width shows the Trapeze, SawTeeth or Pleat box matching the jag. Example: width -4
    /// with Pleat shows only the Pleat box, width 6 with Pleat only the standard one.
    /// </summary>
    private void SetIsVisiblePartGroupBoxModifyStepping()
    {
        IsVisiblePartGroupBoxModifySteppingStandard = IsVisiblePartStandard;
        IsVisiblePartGroupBoxModifySteppingUserDefined = IsVisiblePartUserDefined;
        IsVisiblePartGroupBoxModifySteppingFairIsleStandard = IsVisiblePartFairIsle && (TableItemShapeLineViewModel.LineSizeXInStitches >= 0 || MultiStepNarrowingJagType == ShapeMultiStepJagType.Default);
        IsVisiblePartGroupBoxModifySteppingFairIsleTrapeze = IsVisiblePartFairIsle && TableItemShapeLineViewModel.LineSizeXInStitches < 0 && MultiStepNarrowingJagType == ShapeMultiStepJagType.Trapeze;
        IsVisiblePartGroupBoxModifySteppingFairIsleSawTeeth = IsVisiblePartFairIsle && TableItemShapeLineViewModel.LineSizeXInStitches < 0 && MultiStepNarrowingJagType == ShapeMultiStepJagType.SawTeeth;
        IsVisiblePartGroupBoxModifySteppingFairIslePleat = IsVisiblePartFairIsle && TableItemShapeLineViewModel.LineSizeXInStitches < 0 && MultiStepNarrowingJagType == ShapeMultiStepJagType.Pleat;
    }

    /// <summary>
    /// Re-raises the four stepping preset values; OnTableItemShapeLineChanged calls it for a
    /// multi-step narrowing change.
    /// </summary>
    private void SetStepHeightNarrowingOrWidening()
    {
        OnPropertyChanged(() => SteppingPresetStepHeightNarrowing);
        OnPropertyChanged(() => SteppingPresetStepHeightWidening);
        OnPropertyChanged(() => SteppingPresetStepWidthNarrowing);
        OnPropertyChanged(() => SteppingPresetStepWidthWidening);
    }

    /// <summary>
    /// Static, so it needs no instance; anything that is not a wrapper is hidden as well.
    /// </summary>
    private static bool ShapeOverlapWithNarrowingCollectionViewFilter(object itm)
    {
        ShapeOverlapWidthNarrowingItemWrapperViewModel shapeOverlapWidthNarrowingItemWrapperViewModel = itm as ShapeOverlapWidthNarrowingItemWrapperViewModel;
        return shapeOverlapWidthNarrowingItemWrapperViewModel != null && shapeOverlapWidthNarrowingItemWrapperViewModel.IsAvailable;
    }

    /// <summary>
    /// Single entry point after a property write. In GKS the grading business updates the line
    /// geometry for the changed property, and if the shaping base is not grading nothing is
    /// calculated. Outside GKS changedProperty is not used and the whole line curve is
    /// recalculated.
    /// </summary>
    private void StartBusinessCalculation(TableItemShapeLineViewModelProperties changedProperty)
    {
        if (IsGks)
        {
            if (DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase is IShapingGrading shapingGrading)
            {
                shapingGrading.SingleShapeBusiness.UpdateShapeLineGeometry(TableItemShapeLineViewModel, false /* useTransaction: false - the geometry update opens no transaction */, changedProperty);
            }
        }
        else
        {
            StartShapeLinesBusinessCalculation();
        }
    }

    private void StartLineShapeBusinessCalculation(ShapeCurveType shapeCurveType)
    {
        // Calculates the curve for the given type, which can differ from the type currently stored
        // on the line.
        DependencyInjectionFactory.GetInstance<IShapingLineShape>().ShapeLineBusiness.CalculateCurve(TableItemShapeLineViewModel, shapeCurveType);
    }

    /// <summary>
    /// Attributes are copied to the mirrored line before the curve is recalculated, and only when
    /// the attributes are mirrored; the curve type passed is the one currently on the line.
    /// </summary>
    private void StartShapeLinesBusinessCalculation()
    {
        IShapingLineShape instance = DependencyInjectionFactory.GetInstance<IShapingLineShape>();
        if (TableItemShapeLineViewModel.ShapeElementDataViewModel.AttributesMirrorType == MirrorKind.Mirrored)
        {
            instance.ShapeLineBusiness.CopyAttributesToMirroredLine(TableItemShapeLineViewModel);
        }

        instance.ShapeLineBusiness.CalculateCurve(TableItemShapeLineViewModel, ShapeCurveTypeForMainLine);
    }

    /// <summary>
    /// The list is built on the first call only: a default wrapper with Value null around the first
    /// repository item, then one wrapper per repository item. Every call then points the default
    /// wrapper at the repository item equal to DefaultShapeNarrowingLook, so the default entry
    /// follows the line. First throws if the repository is empty or lacks that value.
    /// </summary>
    private void UpdateMultiStepNarrowingLookItems()
    {
        IShapeNarrowingLookViewModel shapeNarrowingLookViewModel = ViewModel.Factory.GetShapeNarrowingLookViewModel();
        if (!MultiStepNarrowingLookItems.Any())
        {
            ShapeNarrowingLookItemWrapperViewModel defaultItem = new ShapeNarrowingLookItemWrapperViewModel(shapeNarrowingLookViewModel.Items.First())
            {
                IsDefaultValue = true,
                Value = null
            };
            MultiStepNarrowingLookItems.Add(defaultItem);
            foreach (var lookItem in shapeNarrowingLookViewModel.Items)
            {
                ShapeNarrowingLookItemWrapperViewModel explicitItem = new ShapeNarrowingLookItemWrapperViewModel(lookItem)
                {
                    Value = lookItem.Value,
                    IsDefaultValue = false
                };
                MultiStepNarrowingLookItems.Add(explicitItem);
            }
        }

        ShapeNarrowingLookItemWrapperViewModel shapeNarrowingLookItemWrapperViewModel = MultiStepNarrowingLookItems.First((ShapeNarrowingLookItemWrapperViewModel itm) => itm.IsDefaultValue);
        ShapeNarrowingLook shapeNarrowingDefaultValue = TableItemShapeLineViewModel.MultiStepNarrowingViewModel.DefaultShapeNarrowingLook;
        shapeNarrowingLookItemWrapperViewModel.ShapeNarrowingLookItemViewModel = shapeNarrowingLookViewModel.Items.First((IShapeNarrowingLookItemViewModel itm) => itm.Value == shapeNarrowingDefaultValue);
    }

    private void UpdateMultiStepOverlapWidthNarrowing()
    {
        // The filling knitting action falls back to its default when none is set.
        IKnittingActionViewModelBase knittingActionViewModelBase = TableItemShapeLineViewModel.MultiStepNarrowingViewModel.FillingKnittingActionIdentifierWithInheritanceViewModel.KnittingActionViewModel;
        if (knittingActionViewModelBase == null)
        {
            knittingActionViewModelBase = TableItemShapeLineViewModel.MultiStepNarrowingViewModel.FillingKnittingActionIdentifierWithInheritanceViewModel.DefaultKnittingActionViewModel;
        }

        // FirstOrDefault tolerates a list without a default entry, though the lazy builder always
        // puts one at index 0.
        ShapeOverlapWidthNarrowingItemWrapperViewModel shapeOverlapWidthNarrowingItemWrapperViewModel = ShapeOverlapWidthNarrowingItems.FirstOrDefault((ShapeOverlapWidthNarrowingItemWrapperViewModel itm) => itm.IsDefaultValue);
        if (shapeOverlapWidthNarrowingItemWrapperViewModel != null)
        {
            IShapeOverlapWidthNarrowingViewModel shapeOverlapWidthNarrowingViewModel = ViewModel.Factory.GetShapeOverlapWidthNarrowingViewModel();
            shapeOverlapWidthNarrowingItemWrapperViewModel.ShapeOverlapWidthNarrowingItemViewModel = shapeOverlapWidthNarrowingViewModel.Items.First((IShapeOverlapWidthNarrowingItemViewModel itm) => itm.Value == TableItemShapeLineViewModel.MultiStepNarrowingViewModel.DefaultShapeOverlapWidthNarrowing);
        }

        // If the action is not a module, the availability flags keep the values they had before.
        if (!(knittingActionViewModelBase is IModuleViewModelBase moduleViewModelBase))
        {
            return;
        }

        // Only the first regionized module is consulted. With one, each explicit wrapper is
        // available when the module's possible overlap widths contain its repository item; without
        // one, every explicit wrapper becomes unavailable and the filter hides it. The default
        // wrapper's IsAvailable is never touched here.
        IRegionizedModuleViewModel regionizedModuleViewModel = moduleViewModelBase.RegionizedModuleViewModels.FirstOrDefault();
        foreach (ShapeOverlapWidthNarrowingItemWrapperViewModel shapeOverlapWidthNarrowingItem in ShapeOverlapWidthNarrowingItems)
        {
            if (!shapeOverlapWidthNarrowingItem.IsDefaultValue)
            {
                if (regionizedModuleViewModel != null)
                {
                    IList<IShapeOverlapWidthNarrowingItemViewModel> possibleShapeOverlapWidthNarrowingItemViewModels = regionizedModuleViewModel.ModuleNarrowingInfoViewModel.PossibleShapeOverlapWidthNarrowingItemViewModels;
                    shapeOverlapWidthNarrowingItem.IsAvailable = possibleShapeOverlapWidthNarrowingItemViewModels.Contains(shapeOverlapWidthNarrowingItem.ShapeOverlapWidthNarrowingItemViewModel);
                }
                else
                {
                    shapeOverlapWidthNarrowingItem.IsAvailable = false;
                }
            }
        }
    }

    /// <summary>
    /// Same scheme as UpdateMultiStepNarrowingLookItems, but for the single narrowing look and
    /// NarrowingViewModel.DefaultShapeNarrowingLook.
    /// </summary>
    private void UpdateShapeNarrowingLookItems()
    {
        IShapeNarrowingLookViewModel shapeNarrowingLookViewModel = ViewModel.Factory.GetShapeNarrowingLookViewModel();
        if (!ShapeNarrowingLookItems.Any())
        {
            ShapeNarrowingLookItemWrapperViewModel defaultItem = new ShapeNarrowingLookItemWrapperViewModel(shapeNarrowingLookViewModel.Items.First())
            {
                IsDefaultValue = true,
                Value = null
            };
            ShapeNarrowingLookItems.Add(defaultItem);
            foreach (IShapeNarrowingLookItemViewModel item in shapeNarrowingLookViewModel.Items)
            {
                // Only the default branch is reachable, so each repository item gets an explicit
                // wrapper.
                switch (item.Value)
                {
                    default:
                        {
                            ShapeNarrowingLookItemWrapperViewModel explicitItem = new ShapeNarrowingLookItemWrapperViewModel(item)
                            {
                                Value = item.Value,
                                IsDefaultValue = false
                            };
                            ShapeNarrowingLookItems.Add(explicitItem);
                            break;
                        }
                    // Bar tack and stitch spring are not offered as the single narrowing look.
                    // case ShapeNarrowingLook.BarTack:
                    // case ShapeNarrowingLook.StichSpring: (other version)
                        // break;
                }
            }
        }

        ShapeNarrowingLookItemWrapperViewModel shapeNarrowingLookItemWrapperViewModel = ShapeNarrowingLookItems.First((ShapeNarrowingLookItemWrapperViewModel itm) => itm.IsDefaultValue);
        ShapeNarrowingLook shapeNarrowingDefaultValue = TableItemShapeLineViewModel.NarrowingViewModel.DefaultShapeNarrowingLook;
        shapeNarrowingLookItemWrapperViewModel.ShapeNarrowingLookItemViewModel = shapeNarrowingLookViewModel.Items.First((IShapeNarrowingLookItemViewModel itm) => itm.Value == shapeNarrowingDefaultValue);
    }

    /// <summary>
    /// Rebuilds the stepping height choices as a fresh copy of the repository. Outside GKS with an
    /// unmirrored geometry it removes two looked-up entries, but both predicates return false, so
    /// both lookups yield null and the list keeps its entries unless it holds a null item.
    /// </summary>
    private void UpdateSteppingHeightViewModels()
    {
        List<ISteppingHeightItemViewModel> steppingHeights = ViewModel.Factory.GetSteppingHeightViewModel().Items.ToList();
        if (!IsGks && TableItemShapeLineViewModel.ShapeElementDataViewModel.GeometryMirrorType == MirrorKind.NotMirrored)
        {
            ISteppingHeightItemViewModel straightPathItem = steppingHeights.FirstOrDefault((ISteppingHeightItemViewModel itm) => false /* itm.Value == SteppingHeight.StraightPathDifference (other version) */);
            ISteppingHeightItemViewModel variableItem = steppingHeights.FirstOrDefault((ISteppingHeightItemViewModel itm) => false /* itm.Value == SteppingHeight.Variable (other version) */);
            steppingHeights.Remove(straightPathItem);
            steppingHeights.Remove(variableItem);
        }

        SteppingHeightViewModelItems = steppingHeights;
    }

    /// <summary>
    /// Clears the part flags, reloads the translated texts and the minimum, then enables what the
    /// curve type needs and derives the group box flags. A flag that ends true after being cleared
    /// raises two notifications, false then true. IsVisibleHeightCalculation is not cleared, but
    /// both branches set it to IsGks.
    /// </summary>
    private void UpdateVisibleParts()
    {
        IsVisiblePartStandard = false;
        IsVisiblePartUserDefined = false;
        IsVisiblePartFairIsle = false;
        IsVisiblePartFairIsleVariantSelection = false;
        IsVisibleSeparatorInPartStandard = false;
        IsVisibleSteppingHeight = false;
        IsVisibleStepWidth = false;
        IsVisibleMinStepHeight = false;
        IsVisibleMinStepHeightAtEnd = false;
        IsVisibleBindOff = false;
        IsVisibleBindOffAndNarrowingInOneRow = false;
        IsVisibleRibWidth = false;
        LabelAllowBindOffAtBegin = base.Translation["CurveParameterControl_CheckBox_AllowBindOffAtBegin"].ToString();
        ToolTipAllowBindOffAtBegin = base.Translation["CurveParameterControl_Tooltip_AllowBindOffAtBegin"].ToString();
        LabelBindOffWidthInStitches = base.Translation["CurveParameterControl_Label_BindOffWidthInStitches"].ToString();
        BindOffWidthInStitchesMinimum = 2;
        // Bind-off shows for every curve type except Undefined.
        IsVisibleBindOff = TableItemShapeLineViewModel.ShapeCurveTypeForMainLine != ShapeCurveType.Undefined;
        switch (TableItemShapeLineViewModel.ShapeCurveTypeForMainLine)
        {
            // case ShapeCurveType.DefinedCurve: (other version)
            //     IsVisiblePartUserDefined = true;
            //     break;
            case ShapeCurveType.FairIsle:
                // FairIsle shows its own part with step heights and stepping height; any other
                // type, Undefined included, falls to the standard part.
                IsVisiblePartFairIsle = true;
                IsVisibleMinStepHeight = true;
                IsVisibleMinStepHeightAtEnd = true;
                IsVisibleSteppingHeight = true;
                IsVisibleHeightCalculation = IsGks;
                // Called after IsVisiblePartFairIsle is set, since it reads that flag.
                SetIsVisiblePartFairIsleVariantSelection();
                break;
            // case ShapeCurveType.Elliptical: (other version)
            //     IsVisiblePartStandard = true;
            //     break;
            default:
                IsVisiblePartStandard = true;
                IsVisibleHeightCalculation = IsGks;
                break;
        }

        // Runs after the switch because it derives the group box flags from the part flags set
        // there.
        SetIsVisiblePartGroupBoxModifyStepping();
        // With no case labels, this switch changes nothing, so the flags set above stand.
        switch (TableItemShapeLineViewModel.ShapeLineFunctionType)
        {
            // case ShapeLineFunctionType.RibWidth: (other version)
            // case ShapeLineFunctionType.DivisionalEdge: (other version)
            // case ShapeLineFunctionType.RightSideCrenellation: (other version)
                // switch (TableItemShapeLineViewModel.ShapeCurveTypeForMainLine)
            // {
                    // case ShapeCurveType.HalfParabola:
                    // case ShapeCurveType.FallingArc60:
                    // case ShapeCurveType.Parabola:
                    // case ShapeCurveType.S_Curve:
                    // IsVisibleSteppingHeight = true;
                    // IsVisibleStepWidth = true;
                    // IsVisibleMinStepHeight = true;
                    // IsVisibleMinStepHeightAtEnd = true;
                    // IsVisibleBindOff = true;
                    // IsVisibleSeparatorInPartStandard = true;
                    // break;
                    // case ShapeCurveType.FallingArc30:
                    // case ShapeCurveType.RisingArc15:
                    // IsVisibleSteppingHeight = true;
                    // IsVisibleStepWidth = true;
                    // IsVisibleMinStepHeightAtEnd = true;
                    // IsVisibleBindOff = true;
                    // IsVisibleSeparatorInPartStandard = true;
                    // break;
                    // case ShapeCurveType.Elliptical:
                    // IsVisibleBindOff = true;
                    // IsVisibleSeparatorInPartStandard = true;
                    // break;
                // }
                // break;
            // case ShapeLineFunctionType.SingleStitchEdge: (other version)
            // case ShapeLineFunctionType.Border1Sts: (other version)
                // LabelAllowBindOffAtBegin = base.Translation["CurveParameterControl_Label_BindOffStartWidth"].ToString();
                // ToolTipAllowBindOffAtBegin = base.Translation["CurveParameterControl_Tooltip_BindOffStartWidth"].ToString();
                // LabelBindOffWidthInStitches = base.Translation["CurveParameterControl_Label_Stitches"].ToString();
                // IsVisibleSeparatorInPartStandard = true;
                // BindOffWidthInStitchesMinimum = 1;
                // switch (TableItemShapeLineViewModel.ShapeCurveTypeForMainLine)
            // {
                    // case ShapeCurveType.HalfParabola:
                    // case ShapeCurveType.FallingArc60:
                    // case ShapeCurveType.Parabola:
                    // case ShapeCurveType.S_Curve:
                    // IsVisibleSteppingHeight = true;
                    // IsVisibleStepWidth = true;
                    // IsVisibleMinStepHeight = true;
                    // IsVisibleMinStepHeightAtEnd = true;
                    // break;
                    // case ShapeCurveType.Undefined:
                    // // Writes the field directly, so no change notification is raised for this
                    // // value.
                    // isVisibleBindOff = false;
                    // IsVisibleSeparatorInPartStandard = false;
                    // break;
                    // case ShapeCurveType.FallingArc30:
                    // case ShapeCurveType.RisingArc15:
                    // IsVisibleSteppingHeight = true;
                    // IsVisibleStepWidth = true;
                    // IsVisibleMinStepHeightAtEnd = true;
                    // break;
                // }
                // break;
            // // Standard lines show every stepping section whatever the curve type, including
            // // Undefined.
            // case ShapeLineFunctionType.Standard: (other version)
                // LabelAllowBindOffAtBegin = base.Translation["CurveParameterControl_Label_BindOffStartWidth"].ToString();
                // ToolTipAllowBindOffAtBegin = base.Translation["CurveParameterControl_Tooltip_BindOffStartWidth"].ToString();
                // LabelBindOffWidthInStitches = base.Translation["CurveParameterControl_Label_Stitches"].ToString();
                // IsVisibleSeparatorInPartStandard = true;
                // BindOffWidthInStitchesMinimum = 1;
                // IsVisibleSteppingHeight = true;
                // IsVisibleStepWidth = true;
                // IsVisibleMinStepHeight = true;
                // IsVisibleMinStepHeightAtEnd = true;
                // break;
        }
    }
}
