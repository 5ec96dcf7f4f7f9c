using System.Collections;
using System.Collections.ObjectModel;
using System.Windows.Media;
using ActiproSoftware.Windows.Extensions;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.ComboBox;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.DefaultItems;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;
using Phx.Components.ViewModelFactory.StaticRepositories.RibType;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeNarrowingLook;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeOverlapWidthNarrowing;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeOverlapWidthWidening;

namespace Phx.Components.UI.VmControls.Shape.ShapeGradingDefaults;

/// <summary>
/// View model implementation of <see cref="ShapeGradingDefaultsView"/>
/// and base of <see cref="VmControls.Shape.ShapeDefaults"/>.
/// </summary>
/// <seealso cref="BaseClasses.ViewModelBase" />
[HelpTopic(HelpTopicId.Control_ShapeGradingDefaults)]
public abstract class ShapeGradingDefaultsBaseViewModel : ViewModelBase
{
    public ReadOnlyObservableCollection<IRibTypeItemViewModel> RibTypeItems { get; } =
        ViewModelFactory.ViewModel.Factory.GetRibTypeViewModel().Items;
    public ReadOnlyObservableCollection<IShapeOverlapWidthWideningItemViewModel> ShapeOverlapWidthWideningItems { get; } =
        ViewModelFactory.ViewModel.Factory.GetShapeOverlapWidthWideningViewModel().Items;

    #region Members
    private Collection<ITableItemStitchLengthViewModel>? stitchLengthCollection;
    #endregion Members

    #region Constructors, Destructors
    /// <summary>
    /// Initializes a new instance of the <see cref="ShapeGradingDefaultsBaseViewModel" /> class.
    /// </summary>
    protected ShapeGradingDefaultsBaseViewModel(
        IGradingPropertiesDataViewModel gradingPropertiesDataViewModel,
        bool isUsedInProject)
    {
        IsUsedInProject = isUsedInProject;
        // Checked once at construction; a later change of the shaping base does not update IsGks.
        IsGks = DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase is IShapingGrading;
        GradingPropertiesDataViewModel = gradingPropertiesDataViewModel;

        DefaultShapeLineValuesViewModel = GradingPropertiesDataViewModel.DefaultShapeLineValuesViewModel;
        // Unsubscribed in Cleanup; without that call this instance stays attached to the shared
        // defaults view model.
        DefaultShapeLineValuesViewModel.ItemChanged += OnDefaultShapeLineValuesViewModelChanged;
    }
    #endregion Constructors, Destructors

    #region Properties
    /// <summary>
    /// Gets a value indicating whether this instance is used in a project.
    /// </summary>
    /// <value><c>true</c> if this instance is used in project; otherwise, <c>false</c>.</value>
    public bool IsUsedInProject { get; }

    /// <summary>
    /// Gets the StitchLength items source.
    /// </summary>
    public IEnumerable StitchLengthItemsSource
    {
        get
        {
            if (IsUsedInProject)
            {
                // In a project the table's own view is used, which already carries an empty item,
                // so the local list below is never built.
                return TableStitchLengthViewModel.DynamicListCollectionViewWithEmptyItem;
            }

            // The local list is built once on first read and cached; later changes to
            // TableStitchLengthViewModel.Items are not picked up by it.
            if (stitchLengthCollection == null)
            {
                // The first entry has an empty key and transparent colours so a border key of
                // Key16.Empty can be shown and selected as "no stitch length".
                stitchLengthCollection = new Collection<ITableItemStitchLengthViewModel>
                {
                    // Add empty item at the beginning and order by display order
                    new DefaultTableItemStitchLengthViewModel
                    {
                        Key = Key16.Empty,
                        IndicatorText = string.Empty,
                        ItemColor = new DataColor(Colors.Transparent),
                        IndicatorColor = Colors.Transparent,
                        IsUsed = true,
                    }
                };

                // Table items follow the empty entry, ordered by SortIndex rather than by their
                // order in Items.
                stitchLengthCollection.AddRange(TableStitchLengthViewModel.Items.OrderBy(itm => itm.SortIndex));
            }

            return stitchLengthCollection;
        }
    }

    /// <summary>
    /// Gets a value indicating whether this is a GKS.
    /// </summary>
    /// <value><c>true</c> if this instance is GKS; otherwise, <c>false</c>.</value>
    public bool IsGks { get; }

    /// <summary>
    /// Gets or sets the binding off from step width.
    /// </summary>
    public ushort BindingOffFromStepWidth
    {
        get => DefaultShapeLineValuesViewModel.BindingOffFromStepWidth;

        set
        {
            // Setting the current value again returns early, so no empty transaction is written to
            // the undo history.
            if (BindingOffFromStepWidth == value)
            {
                return;
            }

            // Unlike the other setters, this one also pushes the grading properties to every
            // single shape inside the same transaction, so one undo reverts the default and all
            // shapes together.
            TransactionManagerHelper.UseTransaction(TransactionId.ChangeDefaultShapeLineValues, () =>
            {
                DefaultShapeLineValuesViewModel.BindingOffFromStepWidth = value;
                var app = DependencyInjectionFactory.GetInstance<IApplicationService>();
                // Both ShapeService and ShapingBase are assumed to be set here; if either is null,
                // this line throws inside the transaction.
                app.ShapeService!.ShapingBase!.GradingPropertiesBusiness.UpdatePropertiesToAllSingleShapes(GradingPropertiesDataViewModel);
            });
        }
    }

    /// <summary>
    /// Gets or sets the width of the back wall left and right on start and end round.
    /// </summary>
    public ushort StitchLengthBorderWidthRear
    {
        get => DefaultShapeLineValuesViewModel.StitchLengthBorderWidthRear;
        set
        {
            if (StitchLengthBorderWidthRear == value)
            {
                return;
            }

            TransactionManagerHelper.UseTransaction(TransactionId.ChangeDefaultShapeLineValues, () =>
            {
                DefaultShapeLineValuesViewModel.StitchLengthBorderWidthRear = value;
            });
        }
    }

    /// <summary>
    /// Gets or sets the width of the front wall left and right on start and end round.
    /// </summary>
    public ushort StitchLengthBorderWidthFront
    {
        get => DefaultShapeLineValuesViewModel.StitchLengthBorderWidthFront;
        set
        {
            if (StitchLengthBorderWidthFront == value)
            {
                return;
            }

            TransactionManagerHelper.UseTransaction(TransactionId.ChangeDefaultShapeLineValues, () =>
            {
                DefaultShapeLineValuesViewModel.StitchLengthBorderWidthFront = value;
            });
        }
    }

    /// <summary>
    /// Gets or sets the key of the Table Item Stitch Length for the front side of the garment
    /// </summary>
    public Key16 StitchLengthBorderKeyFront
    {
        get => DefaultShapeLineValuesViewModel.StitchLengthBorderKeyFront;
        set
        {
            if (StitchLengthBorderKeyFront.Equals(value))
            {
                return;
            }

            TransactionManagerHelper.UseTransaction(TransactionId.ChangeDefaultShapeLineValues, () =>
            {
                DefaultShapeLineValuesViewModel.StitchLengthBorderKeyFront = value;
            });
        }
    }

    /// <summary>
    /// Gets or sets the key of the Table Item Stitch Length for the back side of the garment
    /// </summary>
    public Key16 StitchLengthBorderKeyRear
    {
        get => DefaultShapeLineValuesViewModel.StitchLengthBorderKeyRear;
        set
        {
            if (StitchLengthBorderKeyRear.Equals(value))
            {
                return;
            }

            TransactionManagerHelper.UseTransaction(TransactionId.ChangeDefaultShapeLineValues, () =>
            {
                DefaultShapeLineValuesViewModel.StitchLengthBorderKeyRear = value;
            });
        }
    }

    /// <summary>
    /// Gets the default ShapeLineValue ViewModel.
    /// </summary>
    public IDefaultShapeLineValuesViewModel DefaultShapeLineValuesViewModel { get; }

    /// <summary>
    /// Gets or sets the fade out width.
    /// </summary>
    public ushort FadeOutWidth
    {
        get => DefaultShapeLineValuesViewModel.FadeOutWidth;
        set
        {
            if (FadeOutWidth == value)
            {
                return;
            }

            TransactionManagerHelper.UseTransaction(TransactionId.ChangeDefaultShapeLineValues, () =>
            {
                DefaultShapeLineValuesViewModel.FadeOutWidth = value;
            });
        }
    }

    /// <summary>
    /// Gets or sets the fade out width of jacquard.
    /// </summary>
    public ushort FadeOutJacquardWidth
    {
        get => DefaultShapeLineValuesViewModel.FadeOutJacquardWidth;
        set
        {
            if (FadeOutJacquardWidth == value)
            {
                return;
            }

            TransactionManagerHelper.UseTransaction(TransactionId.ChangeDefaultShapeLineValues, () =>
            {
                DefaultShapeLineValuesViewModel.FadeOutJacquardWidth = value;
            });
        }
    }

    public IGradingPropertiesDataViewModel GradingPropertiesDataViewModel { get; }

    /// <summary>
    /// Gets the KE combo box view model for the fade out filling
    /// </summary>
    public KnittingActionComboBoxViewModel KnittingActionComboBoxFadeOutViewModel { get; set; }

    /// <summary>
    /// Gets the KE combo box view model for the jacquard fade out filling
    /// </summary>
    public KnittingActionComboBoxViewModel KnittingActionComboBoxFadeOutJacquardViewModel { get; set; }

    /// <summary>
    /// Gets the KE combo box view model for the bind off
    /// </summary>
    public KnittingActionComboBoxViewModel KnittingActionComboBoxBindOffViewModel { get; set; }

    /// <summary>
    /// Gets the KE combo box view model for multi step narrowing
    /// </summary>
    public KnittingActionComboBoxViewModel KnittingActionComboBoxMultiStepNarrowingViewModel { get; set; }

    /// <summary>
    /// Gets the KE combo box view model for narrowing
    /// </summary>
    public KnittingActionComboBoxViewModel KnittingActionComboBoxNarrowingViewModel { get; set; }

    /// <summary>
    /// Gets the KE combo box view model for widening
    /// </summary>
    public KnittingActionComboBoxViewModel KnittingActionComboBoxWideningViewModel { get; set; }

    /// <summary>
    /// Gets the KE combo box view model multi step widening
    /// </summary>
    public KnittingActionComboBoxViewModel KnittingActionComboBoxMultiStepWideningViewModel { get; set; }

    /// <summary>
    /// Gets or sets the narrowing shape narrowing look.
    /// </summary>
    public ShapeNarrowingLook NarrowingShapeNarrowingLook
    {
        get => DefaultShapeLineValuesViewModel.NarrowingShapeNarrowingLook;
        set
        {
            if (NarrowingShapeNarrowingLook == value)
            {
                return;
            }

            // The narrowing look has its own transaction id, unlike the widths, which share
            // ChangeDefaultShapeLineValues.
            TransactionManagerHelper.UseTransaction(TransactionId.ChangeNarrowingShapeNarrowingLook, () =>
            {
                DefaultShapeLineValuesViewModel.NarrowingShapeNarrowingLook = value;
            });
        }
    }

    /// <summary>
    /// Gets or sets the multi step narrowing shape narrowing look.
    /// </summary>
    public ShapeNarrowingLook MultiStepNarrowingShapeNarrowingLook
    {
        get => DefaultShapeLineValuesViewModel.MultiStepNarrowingShapeNarrowingLook;
        set
        {
            if (MultiStepNarrowingShapeNarrowingLook == value)
            {
                return;
            }

            TransactionManagerHelper.UseTransaction(TransactionId.ChangeMultiStepNarrowingShapeNarrowingLook, () =>
            {
                DefaultShapeLineValuesViewModel.MultiStepNarrowingShapeNarrowingLook = value;
            });
        }
    }

    /// <summary>
    /// Gets a list of shape overlap widths, generated based on the multi step narrowing knitting action.
    /// </summary>
    public IList<IShapeOverlapWidthNarrowingItemViewModel> ShapeOverlapWidthNarrowingItems
    {
        get
        {
            // The overlap widths come from the first regionized module of the multi step narrowing
            // action; if the action is not a module or has no regionized module, an empty list is
            // returned.
            return DefaultShapeLineValuesViewModel.MultiStepNarrowingKnittingElementIdentifierViewModel.KnittingActionViewModel is IModuleViewModelBase multiStepNarrowingKnittingActionViewModel
                   && multiStepNarrowingKnittingActionViewModel.RegionizedModuleViewModels.FirstOrDefault() is { } rmodel
                ? rmodel.ModuleNarrowingInfoViewModel.PossibleShapeOverlapWidthNarrowingItemViewModels
                : new List<IShapeOverlapWidthNarrowingItemViewModel>();
        }
    }

    /// <summary>
    /// Gets or sets the multi step narrowing shape overlap width narrowing.
    /// </summary>
    public ShapeOverlapWidthNarrowing MultiStepNarrowingShapeOverlapWidthNarrowing
    {
        get => DefaultShapeLineValuesViewModel.MultiStepNarrowingShapeOverlapWidthNarrowing;
        set
        {
            if (MultiStepNarrowingShapeOverlapWidthNarrowing == value)
            {
                return;
            }

            TransactionManagerHelper.UseTransaction(TransactionId.ChangeMultiStepNarrowingShapeOverlapWidthNarrowing, () =>
            {
                DefaultShapeLineValuesViewModel.MultiStepNarrowingShapeOverlapWidthNarrowing = value;
            });
        }
    }

    /// <summary>
    /// Gets or sets the narrowing width.
    /// </summary>
    public ushort NarrowingWidth
    {
        get => DefaultShapeLineValuesViewModel.NarrowingWidth;
        set
        {
            if (NarrowingWidth == value)
            {
                return;
            }

            TransactionManagerHelper.UseTransaction(TransactionId.ChangeDefaultShapeLineValues, () =>
            {
                DefaultShapeLineValuesViewModel.NarrowingWidth = value;
            });
        }
    }

    /// <summary>
    /// A new filtered collection is built on every read (the two knee looks it left out are another
    /// version's; none is left out here); the multi step list below keeps all looks.
    /// </summary>
    public ReadOnlyObservableCollection<IShapeNarrowingLookItemViewModel> ShapeNarrowingLookItems =>
    new ReadOnlyObservableCollection<IShapeNarrowingLookItemViewModel>(
    new ObservableCollection<IShapeNarrowingLookItemViewModel>(
        ViewModelFactory.ViewModel.Factory
            .GetShapeNarrowingLookViewModel()
            .Items
            .Where(x => true /* other version: x.Value != ShapeNarrowingLook.Knee3Stripes
                     && x.Value != ShapeNarrowingLook.Knee2Stripes (no knee looks here) */)));

    public ReadOnlyObservableCollection<IShapeNarrowingLookItemViewModel> ShapeMultiStepNarrowingLookItems => ViewModelFactory.ViewModel.Factory.GetShapeNarrowingLookViewModel().Items;

    /// <summary>
    /// Gets or sets the widening width.
    /// </summary>
    public ushort WideningWidth
    {
        get => DefaultShapeLineValuesViewModel.WideningWidth;
        set
        {
            if (WideningWidth == value)
            {
                return;
            }

            TransactionManagerHelper.UseTransaction(TransactionId.ChangeDefaultShapeLineValues, () =>
            {
                DefaultShapeLineValuesViewModel.WideningWidth = value;
            });
        }
    }
    #endregion Properties

    #region Methods

    /// <summary>
    /// Cleanup, unregisters all subscriptions.
    /// </summary>
    public override void Cleanup()
    {
        base.Cleanup();
        DefaultShapeLineValuesViewModel.ItemChanged -= OnDefaultShapeLineValuesViewModelChanged;
    }

    public ITableStitchLengthViewModel TableStitchLengthViewModel { get; set; }

    /// <summary>
    /// Called when an item of the default shape values view model has been changed.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EventArgs{DefaultShapeLineValuesProperties}"/> instance containing the event data.</param>
    private void OnDefaultShapeLineValuesViewModelChanged(object? sender, EventArgs<DefaultShapeLineValueProperties> e)
    {
        // Raised by the defaults view model, including after undo and redo, so bound controls and
        // combo boxes follow changes not made through these setters.
        switch (e.Argument)
        {
            // The bind off case is skipped while its combo box is still null; the other combo box
            // cases assume theirs are already set.
            case DefaultShapeLineValueProperties.BindOffKnittingElement when KnittingActionComboBoxBindOffViewModel is not null:
                UpdateKeHelper(KnittingActionComboBoxBindOffViewModel, DefaultShapeLineValuesViewModel.BindOffKnittingElement);
                break;

            case DefaultShapeLineValueProperties.FadeOutWidth:
                OnPropertyChanged(() => FadeOutWidth);
                break;

            case DefaultShapeLineValueProperties.FadeOutJacquardWidth:
                OnPropertyChanged(() => FadeOutJacquardWidth);
                break;

            case DefaultShapeLineValueProperties.FadeOutFillingKnittingElementKeyOrId:
                UpdateKeHelper(KnittingActionComboBoxFadeOutViewModel, DefaultShapeLineValuesViewModel.FadeOutFillingUnionKeyOrId);
                break;

            case DefaultShapeLineValueProperties.FadeOutJacquardFillingKnittingElementKeyOrId:
                UpdateKeHelper(KnittingActionComboBoxFadeOutJacquardViewModel, DefaultShapeLineValuesViewModel.JacquardFillingUnionKeyOrId);
                break;

            case DefaultShapeLineValueProperties.NarrowingShapeNarrowingLook:
                OnPropertyChanged(() => NarrowingShapeNarrowingLook);
                break;

            case DefaultShapeLineValueProperties.NarrowingWidth:
                OnPropertyChanged(() => NarrowingWidth);
                break;

            case DefaultShapeLineValueProperties.NarrowingFillingUnionKeyOrId:
                UpdateKeHelper(KnittingActionComboBoxNarrowingViewModel, DefaultShapeLineValuesViewModel.NarrowingFillingUnionKeyOrId);
                break;

            case DefaultShapeLineValueProperties.WideningWidth:
                OnPropertyChanged(() => WideningWidth);
                break;

            case DefaultShapeLineValueProperties.WideningFillingUnionKeyOrId:
                UpdateKeHelper(KnittingActionComboBoxWideningViewModel, DefaultShapeLineValuesViewModel.WideningFillingUnionKeyOrId);
                break;

            case DefaultShapeLineValueProperties.MultiStepNarrowingFillingUnionKeyOrId:
                UpdateKeHelper(KnittingActionComboBoxMultiStepNarrowingViewModel, DefaultShapeLineValuesViewModel.MultiStepNarrowingFillingUnionKeyOrId);
                // The overlap width choices depend on the multi step narrowing action, so the list
                // is re-read whenever that action changes.
                OnPropertyChanged(() => ShapeOverlapWidthNarrowingItems);
                break;

            case DefaultShapeLineValueProperties.MultiStepWideningFillingUnionKeyOrId:
                UpdateKeHelper(KnittingActionComboBoxMultiStepWideningViewModel, DefaultShapeLineValuesViewModel.MultiStepWideningFillingUnionKeyOrId);
                break;

            case DefaultShapeLineValueProperties.BindingOffFromStepWidth:
                OnPropertyChanged(() => BindingOffFromStepWidth);
                break;

            case DefaultShapeLineValueProperties.StitchLengthBorderKeyFront:
                OnPropertyChanged(() => StitchLengthBorderKeyFront);
                break;

            case DefaultShapeLineValueProperties.StitchLengthBorderKeyRear:
                OnPropertyChanged(() => StitchLengthBorderKeyRear);
                break;

            case DefaultShapeLineValueProperties.StitchLengthBorderWidthFront:
                OnPropertyChanged(() => StitchLengthBorderWidthFront);
                break;

            case DefaultShapeLineValueProperties.StitchLengthBorderWidthRear:
                OnPropertyChanged(() => StitchLengthBorderWidthRear);
                break;

            case DefaultShapeLineValueProperties.MultiStepNarrowingShapeNarrowingLook:
                OnPropertyChanged(() => MultiStepNarrowingShapeNarrowingLook);
                break;

            case DefaultShapeLineValueProperties.MultiStepNarrowingShapeOverlapWidthNarrowing:
                OnPropertyChanged(() => MultiStepNarrowingShapeOverlapWidthNarrowing);
                break;

            case DefaultShapeLineValueProperties.FadeOutFillingPatternElementKeyOrId:
                // Pattern element keys are converted first and passed with the extra flag, unlike
                // the plain filling keys.
                UpdateKeHelperPatternElement(KnittingActionComboBoxFadeOutViewModel, DefaultShapeLineValuesViewModel.FadeOutFillingPatternElementKeyOrId.ConvertPatternElementKeyOrId());
                break;

            default:
                // Nothing to do.
                break;
        }
    }

    /// <summary>
    /// A null assignment leaves the combo box selection unchanged instead of clearing it.
    /// </summary>
    private static void UpdateKeHelper(KnittingActionComboBoxViewModel keComboBoxHelper, UnionKeKeyOrId? keAssignment)
    {
        if (keAssignment.HasValue)
        {
            keComboBoxHelper.KnittingActionSelectorHelper.SetKeyOrId(keAssignment.Value);
        }
    }

    private static void UpdateKeHelperPatternElement(KnittingActionComboBoxViewModel keComboBoxHelper, UnionKeKeyOrId? keAssignment)
    {
        if (keAssignment.HasValue)
        {
            keComboBoxHelper.KnittingActionSelectorHelper.SetKeyOrId(keAssignment.Value, true);
        }
    }
    #endregion Methods
}
