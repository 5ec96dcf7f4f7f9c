/*
 * Backs the properties tab for a single shape by exposing fabric piece settings to bindings and
 * writing user edits back: gauge, shape kind, body position, linking row, stitch densities,
 * colours, distance, and the filling and protection-row knitting actions. Most setters that change
 * the model open a TransactionUnit, write the fabric piece and pass the changed property to the
 * fabric piece business. Changes raised by the fabric piece, its start data, its protection rows
 * and the grading properties come back as property notifications or selector updates. The two
 * colour selectors are built lazily on first read. The start-replacement command is enabled only
 * while no pending form has a start element, and Cleanup detaches what the constructor and the
 * colour getters attached.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Grading;
using Phx.Components.Data.PatternData.Knitting;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using BindingBase = Phx.Components.UI.BasicControls.BaseClasses.BindingBase;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.Dialogs.Pattern.ReplaceStart;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.ComboBox;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper;
using Phx.Components.UI.VmControls.Common.NewColorSelection;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.PendingForm;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ProtectionRows.Enum;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;
using Phx.Components.ViewModelFactory.StaticRepositories.LinkingRowPositionKind;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeInputType;
using Phx.Components.ViewModelFactory.StaticRepositories.SingleShapeKind;
using Phx.Components.ViewModelFactory.StaticRepositories.SingleShapePositionAtBody;

namespace Phx.Components.UI.VmControls.Shape.SingleShapeProperties;

/// <summary>
/// Wraps an ISingleShapeDataViewModel for binding and reads every fabric piece value through
/// TableItemFabricPieceViewModel, so it holds no copy of that data except the lazily built colour
/// selectors and the CanChangeStart flag.
/// </summary>
[HelpTopic(HelpTopicId.GarmentData_ShapeDialog_PropertiesTab)]
public class SingleShapeWrapperViewModel : BindingBase, ICleanup
{
    /// <summary>
    /// Stays null until ColorTypes is first read, and ColorSelectionViewModel stays null with it;
    /// the null checks in Cleanup and OnFabricPieceViewModelChanged depend on this.
    /// </summary>
    private List<ColorSelectionViewModel> colorTypes;

    /// <summary>
    /// Stays null until YarnCalculationColorSelectorHelper is first read, and
    /// YarnCalculationColorSelector stays null with it.
    /// </summary>
    private IList<ColorSelectionViewModel> yarnCalculationColorSelectorHelper;

    /// <summary>
    /// Backing field for CanChangeStart; the constructor sets it through CheckCanChangeStart, and
    /// pending form collection changes recompute it.
    /// </summary>
    private bool canChangeStart;

    public SingleShapeWrapperViewModel(ISingleShapeDataViewModel singleShapeDataViewModel)
    {
        // Assigned first because every subscription and helper built below reads through this
        // property.
        SingleShapeDataViewModel = singleShapeDataViewModel;
        SingleShapeDataViewModel.FabricPieceViewModel.ItemChanged += OnFabricPieceViewModelChanged;
        SingleShapeDataViewModel.FabricPieceViewModel.StartDataRefViewModel.ItemChanged += OnFabricPieceStartDataViewModelChanged;
        SingleShapeDataViewModel.FabricPieceViewModel.ProtectionRowsRef.Changed += OnFabricPieceProtectionRowsChanged;
        SingleShapeDataViewModel.ItemChanged += OnSingleShapeDataViewModelItemChanged;

        // Wraps the grading stitch density table items so the combo box can sort them without
        // reordering the source list.
        StitchDensityItems = new ListCollectionView(SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableStitchDensityViewModel.Items);
        // An empty property name in a SortDescription sorts by the items themselves, not by one of
        // their properties.
        StitchDensityItems.SortDescriptions.Add(new SortDescription(string.Empty, ListSortDirection.Ascending));

        FillingKnittingActionComboBoxViewModel = new KnittingActionComboBoxViewModel(singleShapeDataViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel)
        {
            KnittingActionSelectorHelper =
            {
                ShowPatternElements = true,
                ShowEmptyEntry = false,
                AllowedKnittingElementTypes = new List<ModuleTypes> { /* other version: ModuleTypes.Double, ModuleTypes.Special (no such module types here) */ },
                ShowChangeDirectoryEntry = true,
                FolderId = IsKw ? ConstantId.FillingElementKwFolderId : ConstantId.FillingElementFolderId
            }
        };
        // Seeds the filling selector before its change handler is attached, so a change event
        // raised while seeding does not reach OnSelectedKnittingElementChanged and write the value
        // back.
        var fillingValue = singleShapeDataViewModel.FillKnittingElementOrNeedleAction;
        UpdateFillingKnittingAction(fillingValue);
        FillingKnittingActionComboBoxViewModel.SelectedKnittingElementChanged += OnSelectedKnittingElementChanged;

        ProtectionRowsWithoutCombKeComboBoxHelper = new KnittingActionComboBoxViewModel(singleShapeDataViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel)
        {
            KnittingActionSelectorHelper =
            {
                ShowChangeDirectoryEntry = false, AllowedKnittingElementTypes = new List<ModuleTypes> { /* other version: ModuleTypes.MarkerTracker, ModuleTypes.Special (no such module types here) */ },
                AllowedKnittingElementSubTypes = new List<ModuleSubTypes> { ModuleSubTypes.ProtectionRowsWithoutComb },
                FolderId = ConstantId.ProtectionRowsWithoutCombFolderId
            }
        };

        // As with the filling selector, the current without-comb value is set before the change
        // handler is attached.
        ProtectionRowsWithoutCombKeComboBoxHelper.KnittingActionSelectorHelper.SetKeyOrId(
            TableItemFabricPieceViewModel.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction,
            false,
            false);
        ProtectionRowsWithoutCombKeComboBoxHelper.SelectedKnittingElementChanged += ProtectionRowsModuleWithoutCombKeHelperSelectedElementChanged;

        ProtectionRowsWithCombKeComboBoxHelper = new KnittingActionComboBoxViewModel(singleShapeDataViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel)
        {
            KnittingActionSelectorHelper =
            {
                ShowChangeDirectoryEntry = false, AllowedKnittingElementTypes = new List<ModuleTypes> { /* other version: ModuleTypes.MarkerTracker, ModuleTypes.Special (no such module types here) */ },
                AllowedKnittingElementSubTypes = new List<ModuleSubTypes> { ModuleSubTypes.ProtectionRowsWithComb },
                FolderId = ConstantId.ProtectionRowsWithCombFolderId
            }
        };

        // Seeds the with-comb selector from the fabric piece before its handler is attached.
        ProtectionRowsWithCombKeComboBoxHelper.KnittingActionSelectorHelper.SetKeyOrId(
            TableItemFabricPieceViewModel.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction,
            false,
            false);
        ProtectionRowsWithCombKeComboBoxHelper.SelectedKnittingElementChanged += ProtectionRowsModuleWithCombKeHelperSelectedElementChanged;

        // The regular start dialog is used unless IsDesign is set; both variants share
        // OnChangeStartCommandCanExecute, so the pending form rule applies to each.
        if (true /* other version: SingleShapeDataViewModel.ShapeData.PatternProject.ProjectKind != PatternProjectKind.DesignPatternProject (no such project kind here) */ && !IsDesign)
        {
            ChangeStartCommand = new ActionCommand(OnChangeStartCommandExecute, OnChangeStartCommandCanExecute);
        }
        else
        {
            ChangeStartCommand = new ActionCommand(OnChangeDesignStartCommandExecute, OnChangeStartCommandCanExecute);
        }

        // Any add or removal of pending forms can change whether the start may be replaced, so
        // CheckCanChangeStart is rerun on every collection change.
        SingleShapeDataViewModel.PendingFormCollection.AddCollectionChanged(OnPendingFormCollectionChanged);

        GradingPropertiesDataViewModel = SingleShapeDataViewModel.FabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel;
        GradingPropertiesDataViewModel.ItemChanged += OnGradingPropertiesDataViewModelChanged;

        // Runs last, once the pending form handler is attached, so the initial CanChangeStart
        // value is set.
        CheckCanChangeStart();
    }

    /// <summary>
    /// Only a UserInputUnit change is handled; other grading properties do not affect this view
    /// model.
    /// </summary>
    private void OnGradingPropertiesDataViewModelChanged(object sender, EventArgs<GradingPropertiesDataProperties> e)
    {
        var propertyChanged = e.Argument;

        switch (propertyChanged)
        {
            case GradingPropertiesDataProperties.UserInputUnit:
            // other version: case GradingPropertiesDataProperties.UserInputGaugeUnit: (no such property here)
                // Both sizes are formatted by the input unit, so a unit change must refresh them.
                OnPropertyChanged(() => HeightInShapeInputUnits);
                OnPropertyChanged(() => WidthInShapeInputUnits);
                break;
        }
    }

    private void OnSingleShapeDataViewModelItemChanged(object sender, EventArgs<Data.PatternData.Shape.SingleShapeProperties> e)
    {
        var propertyChanged = e.Argument;

        switch (propertyChanged)
        {
            // Start, stepping and size curve changes can move shape lines, which changes the
            // computed width and height.
            // other version (no such single shape properties here):
            // case SingleShapeProperties.StartElementKeyOrId:
            // case SingleShapeProperties.StartElementOffset:
            // case SingleShapeProperties.StepSteppingWidthAtBase:
            // case SingleShapeProperties.StepSteppingHeightAtBase:
            // case SingleShapeProperties.SizeCurves:
            //     OnPropertyChanged(() => HeightInShapeInputUnits);
            //     OnPropertyChanged(() => WidthInShapeInputUnits);
            //     break;
        }
    }

    /// <summary>
    /// Raises a notification only when the value actually changes.
    /// </summary>
    public bool CanChangeStart
    {
        get => canChangeStart;
        set
        {
            if (CanChangeStart != value)
            {
                canChangeStart = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public static bool IsDesign => false;

    public bool IsKw => false /* other version: SingleShapeDataViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.MachineProject || SingleShapeDataViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.PatternProject (no such project kinds here) */;

    public ActionCommand ChangeStartCommand { get; }

    /// <summary>
    /// On first read this builds the pattern colour selector, seeds it with the fabric piece
    /// PatternColorKey and subscribes to its selection, then returns a one-element list; later
    /// reads return that same list.
    /// </summary>
    public IList<ColorSelectionViewModel> ColorTypes
    {
        get
        {
            if (colorTypes == null)
            {
                ColorSelectionViewModel = new ColorSelectionViewModel
                {
                    CanCreateSubColors = false,
                    ShowEmptyColor = true,
                    ShowYarnColor = true,
                    ShowPlatingColor = true,
                    ShowMagazineColor = true,
                    ShowYarnCarrierColor = true,
                    ShowMultiSystemColor = true,
                    ShowTechnicalColor = true,
                    CanSelectSubColors = false,
                    ShowColorPaletteCommands = false
                };
                // Init is called before SelectedKey is set so that the key is set on a selector
                // already initialised with the pattern project.
                ColorSelectionViewModel.Init(SingleShapeDataViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel);
                ColorSelectionViewModel.SelectedKey = TableItemFabricPieceViewModel.PatternColorKey;
                ColorSelectionViewModel.SelectedColorChanged += OnSelectedColorChanged;
                // Raised because ColorSelectionViewModel changes from null to the new instance
                // inside this getter.
                OnPropertyChanged(() => ColorSelectionViewModel);

                colorTypes = new List<ColorSelectionViewModel>
                {
                    ColorSelectionViewModel
                };
            }

            return colorTypes;
        }
    }

    public ColorSelectionViewModel ColorSelectionViewModel { get; set; }

    public IGradingPropertiesDataViewModel GradingPropertiesDataViewModel { get; }
    
    public KnittingActionComboBoxViewModel ProtectionRowsWithCombKeComboBoxHelper { get; }

    public KnittingActionComboBoxViewModel ProtectionRowsWithoutCombKeComboBoxHelper { get; }

    /// <summary>
    /// Writes the gauge to the fabric piece and starts the business update inside the same
    /// transaction; an unchanged value does nothing.
    /// </summary>
    public byte GaugeId
    {
        get => TableItemFabricPieceViewModel.GaugeId;
        set
        {
            if (GaugeId != value)
            {
                using (var transActionUnit = new TransactionUnit(TransactionId.FabricPieceGaugeIdPropertyChanged))
                {
                    TableItemFabricPieceViewModel.GaugeId = value;
                    StartBusiness(TableItemRefFabricPieceProperties.GaugeId);
                }
            }
        }
    }

    /// <summary>
    ///     The length which is used for KW FlatLinking 
    /// </summary>
    public Key16 LinkingRowStitchLengthKey
    {
        // The fabric piece raises LinkingRowStitchLengthKey on change, and
        // OnFabricPieceViewModelChanged turns that into the notification for this property.
        get => TableItemFabricPieceViewModel.LinkingRowStitchLengthKey;
        set
        {
            if (!LinkingRowStitchLengthKey.Equals(value))
            {
                // The write and the business update share one transaction, and an equal Key16
                // skips both.
                using (var transActionUnit = new TransactionUnit(TransactionId.TroutStitchLengthKeyShapePropertyChanged))
                {
                    TableItemFabricPieceViewModel.LinkingRowStitchLengthKey = value;
                    StartBusiness(TableItemRefFabricPieceProperties.LinkingRowStitchLengthKey);
                }
            }
        }
    }

    /// <summary>
    /// Items source for the stitch density combo boxes behind StitchDensityPatternKey and
    /// StitchDensityStartKey.
    /// </summary>
    public ListCollectionView StitchDensityItems { get; }

    /// <summary>
    /// Uses the same StitchDensityStitchPropertyChanged transaction id as StitchDensityStartKey;
    /// only the changed property passed to StartBusiness tells them apart.
    /// </summary>
    public Key16 StitchDensityPatternKey
    {
        get => TableItemFabricPieceViewModel.StitchDensityPatternKey;
        set
        {
            if (!StitchDensityPatternKey.Equals(value))
            {
                using (var transActionUnit = new TransactionUnit(TransactionId.StitchDensityStitchPropertyChanged))
                {
                    TableItemFabricPieceViewModel.StitchDensityPatternKey = value;
                    StartBusiness(TableItemRefFabricPieceProperties.StitchDensityPatternKey);
                }
            }
        }
    }

    /// <summary>
    /// Same write pattern as StitchDensityPatternKey, applied to the start stitch density key.
    /// </summary>
    public Key16 StitchDensityStartKey
    {
        get => TableItemFabricPieceViewModel.StitchDensityStartKey;
        set
        {
            if (!StitchDensityStartKey.Equals(value))
            {
                using (var transActionUnit = new TransactionUnit(TransactionId.StitchDensityStitchPropertyChanged))
                {
                    TableItemFabricPieceViewModel.StitchDensityStartKey = value;
                    StartBusiness(TableItemRefFabricPieceProperties.StitchDensityStartKey);
                }
            }
        }
    }

    public ColorSelectionViewModel YarnCalculationColorSelector { get; set; }

    /// <summary>
    /// Built lazily like ColorTypes, but this selector may create sub colours and is seeded from
    /// the start data ColorKey rather than the pattern colour.
    /// </summary>
    public IList<ColorSelectionViewModel> YarnCalculationColorSelectorHelper
    {
        get
        {
            if (yarnCalculationColorSelectorHelper == null)
            {
                YarnCalculationColorSelector = new ColorSelectionViewModel
                {
                    CanCreateSubColors = true,
                    ShowEmptyColor = true,
                    ShowYarnColor = true,
                    ShowPlatingColor = true,
                    ShowMagazineColor = true,
                    ShowYarnCarrierColor = true,
                    ShowMultiSystemColor = true,
                    ShowTechnicalColor = true,
                    ShowColorPaletteCommands = false
                };
                YarnCalculationColorSelector.Init(SingleShapeDataViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel);
                // Seeded from the start data so that the first display matches the stored yarn
                // calculation colour; later start data changes arrive through
                // OnFabricPieceStartDataViewModelChanged.
                YarnCalculationColorSelector.SelectedKey = TableItemFabricPieceViewModel.StartDataRefViewModel.ColorKey;
                YarnCalculationColorSelector.SelectedColorChanged += OnSelectedYarnCalculationColorChanged;
                OnPropertyChanged(() => YarnCalculationColorSelector);

                yarnCalculationColorSelectorHelper = new List<ColorSelectionViewModel>
                {
                    YarnCalculationColorSelector
                };
            }
            return yarnCalculationColorSelectorHelper;
        }
    }

    public KnittingActionComboBoxViewModel FillingKnittingActionComboBoxViewModel { get; }

    /// <summary>
    /// Resolved through ViewModel.Factory on each read; this class keeps no reference to it.
    /// </summary>
    public IShapeInputTypeViewModel ShapeInputTypeViewModel => ViewModel.Factory.GetShapeInputTypeViewModel();

    /// <summary>
    /// Computes the horizontal span of the base shape lines from their absolute centimetre
    /// positions. With an empty line collection Min throws InvalidOperationException, so at least
    /// one shape line is expected.
    /// </summary>
    public double WidthInShapeInputUnits
    {
        get
        {
            // Minimum and maximum are taken over all lines, so the span covers the outermost lines
            // whatever their order.
            var minX = SingleShapeDataViewModel.BaseShapeElementDataViewModel.TableItemShapeLineCollection.Min(itm => itm.AbsolutePositionInCm.X);
            var maxX = SingleShapeDataViewModel.BaseShapeElementDataViewModel.TableItemShapeLineCollection.Max(itm => itm.AbsolutePositionInCm.X);
            var width = maxX - minX;

            if(GradingPropertiesDataViewModel.UserInputUnit == ShapeInputUnit.cm)
                return Math.Round(width, 1);
            // Converts centimetres to inches at 2.54 cm per inch and rounds to two decimals, e.g.
            // 25.4 cm becomes 10.00 and 30 cm becomes 11.81. For the cm input unit the
            // centimetre span is returned as is, rounded to one decimal.
            return Math.Round(width / 2.54, 2);
        }
    }

    /// <summary>
    /// Mirrors WidthInShapeInputUnits on the Y axis, e.g. a span from 2 cm to 14.7 cm gives 12.7 in
    /// cm units, or 5.00 in inches.
    /// </summary>
    public double HeightInShapeInputUnits
    {
        get
        {
            var minY = SingleShapeDataViewModel.BaseShapeElementDataViewModel.TableItemShapeLineCollection.Min(itm => itm.AbsolutePositionInCm.Y);
            var maxY = SingleShapeDataViewModel.BaseShapeElementDataViewModel.TableItemShapeLineCollection.Max(itm => itm.AbsolutePositionInCm.Y);
            var height = maxY - minY;

            if(GradingPropertiesDataViewModel.UserInputUnit == ShapeInputUnit.cm)
                return Math.Round(height, 1);
            // Any unit other than cm is treated as inches.
            return Math.Round(height / 2.54, 2);
        }
    }
    /// <summary>
    /// The wrapped shape data; nearly every member reads or subscribes through it.
    /// </summary>
    public ISingleShapeDataViewModel SingleShapeDataViewModel { get; set; }

    /// <summary>
    /// Writes the shape kind and starts the business update in one transaction, skipping both when
    /// the value is unchanged.
    /// </summary>
    public SingleShapeKind ShapeKind
    {
        get => TableItemFabricPieceViewModel.ShapeKind;
        set
        {
            if (ShapeKind != value)
            {
                using (var transActionUnit = new TransactionUnit(TransactionId.FabricPieceShapeKindPropertyChanged))
                {
                    TableItemFabricPieceViewModel.ShapeKind = value;
                    StartBusiness(TableItemRefFabricPieceProperties.ShapeKind);
                }
            }
        }
    }

    public ISingleShapeKindViewModel SingleShapeKindViewModel => ViewModel.Factory.GetSingleShapeKindViewModel();

    public ISingleShapePositionAtBodyViewModel SingleShapePositionAtBodyViewModel => ViewModel.Factory.GetSingleShapePositionAtBodyViewModel();

    /// <summary>
    /// Same pattern as ShapeKind, and it opens the same FabricPieceShapeKindPropertyChanged
    /// transaction id; the business update is told PositionAtBody.
    /// </summary>
    public SingleShapePositionAtBody PositionAtBody
    {
        get => TableItemFabricPieceViewModel.PositionAtBody;
        set
        {
            if (PositionAtBody != value)
            {
                using (var transActionUnit = new TransactionUnit(TransactionId.FabricPieceShapeKindPropertyChanged))
                {
                    TableItemFabricPieceViewModel.PositionAtBody = value;
                    StartBusiness(TableItemRefFabricPieceProperties.PositionAtBody);
                }
            }
        }
    }

    public ILinkingRowPositionKindViewModel LinkingRowPositionKindViewModel => ViewModel.Factory.GetLinkingRowPositionKindViewModel();

    /// <summary>
    ///  Position of close TransferRow (KW) / Linking Row (SH)
    /// </summary>
    public LinkingRowPositionKind LinkingRowPosition
    {
        // The fabric piece raises LinkingRowPosition on change, and OnFabricPieceViewModelChanged
        // forwards it as a notification for this property.
        get => TableItemFabricPieceViewModel.LinkingRowPosition;
        set
        {
            if (LinkingRowPosition != value)
            {
                using (var transActionUnit = new TransactionUnit(TransactionId.FabricPieceCloseTransferRowAtEndPropertyChanged))
                {
                    TableItemFabricPieceViewModel.LinkingRowPosition = value;
                    StartBusiness(TableItemRefFabricPieceProperties.LinkingRowPosition);
                }
            }
        }
    }

    #region ICleanup implementation

    /// <summary>
    /// Must be called when the view model is discarded, because the constructor and the colour
    /// getters attach handlers to models that can outlive this instance.
    /// </summary>
    public void Cleanup()
    {
        SingleShapeDataViewModel.PendingFormCollection.RemoveCollectionChanged(OnPendingFormCollectionChanged);
        FillingKnittingActionComboBoxViewModel.SelectedKnittingElementChanged -= OnSelectedKnittingElementChanged;
        FillingKnittingActionComboBoxViewModel.Cleanup();

        // The colour selectors exist only if their getters were read, so each is detached and
        // cleaned up only when it is not null.
        if (ColorSelectionViewModel != null)
        {
            ColorSelectionViewModel.SelectedColorChanged -= OnSelectedColorChanged;
            ColorSelectionViewModel.Cleanup();
        }

        if (YarnCalculationColorSelector != null)
        {
            YarnCalculationColorSelector.SelectedColorChanged -= OnSelectedYarnCalculationColorChanged;
            YarnCalculationColorSelector.Cleanup();
        }
        SingleShapeDataViewModel.FabricPieceViewModel.ItemChanged -= OnFabricPieceViewModelChanged;
        SingleShapeDataViewModel.FabricPieceViewModel.StartDataRefViewModel.ItemChanged -= OnFabricPieceStartDataViewModelChanged;
        SingleShapeDataViewModel.FabricPieceViewModel.ProtectionRowsRef.Changed -= OnFabricPieceProtectionRowsChanged;
        if (GradingPropertiesDataViewModel != null) 
        { 
            GradingPropertiesDataViewModel.ItemChanged -= OnGradingPropertiesDataViewModelChanged;
        }

        if (SingleShapeDataViewModel != null)
        {
            SingleShapeDataViewModel.ItemChanged -= OnSingleShapeDataViewModelItemChanged;
        }
    }

    #endregion

    #region CanChangeStart

    private void OnPendingFormCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        CheckCanChangeStart();
    }

    private void CheckCanChangeStart()
    {
        var result = true;
        // Uses &= without breaking out of the loop, so every pending form is visited. An empty
        // collection leaves the result true; with two forms where only one has a start element,
        // the result is false.
        foreach (var pendingFormDataViewModel in SingleShapeDataViewModel.PendingFormCollection)
        {
            result &= pendingFormDataViewModel.SinglePattern.StartData.StartElementKeyOrId.IsEmpty;
        }

        // Assigning through the property raises a notification only when the value flips.
        CanChangeStart = result;
    }

    private bool OnChangeStartCommandCanExecute(object obj)
    {
        return CanChangeStart;
    }

    /// <summary>
    /// Shows the replace-start dialog modally over the main window, cleans it up once it closes,
    /// then publishes a ShapeEditorChangeInfoMessage for the shape on every run, whatever was done
    /// in the dialog.
    /// </summary>
    private void OnChangeStartCommandExecute()
    {
        var dialog = DependencyInjectionFactory.GetInstance<IReplaceLineShapeStartDialog>();
        dialog.Init(SingleShapeDataViewModel);
        dialog.DoModal(Application.Current.MainWindow);
        dialog.Cleanup();
        
        EventAggregator.Publish(new ShapeEditorChangeInfoMessage(SingleShapeDataViewModel.SingleShape));
    }

    /// <summary>
    /// Same sequence as OnChangeStartCommandExecute, but it resolves the design start dialog.
    /// </summary>
    private void OnChangeDesignStartCommandExecute()
    {
        var dialog = DependencyInjectionFactory.GetInstance<IReplaceLineShapeDesignStartDialog>();
        dialog.Init(SingleShapeDataViewModel);
        dialog.DoModal(Application.Current.MainWindow);
        dialog.Cleanup();

        EventAggregator.Publish(new ShapeEditorChangeInfoMessage(SingleShapeDataViewModel.SingleShape));
    }

    #endregion

    #region ProtectionRows

    /// <summary>
    /// A null KeyOrId is ignored, so clearing the selection never overwrites the stored with-comb
    /// element.
    /// </summary>
    private void ProtectionRowsModuleWithCombKeHelperSelectedElementChanged(object sender, EventArgs eventArgs)
    {
        if (ProtectionRowsWithCombKeComboBoxHelper.KnittingActionSelectorHelper.KeyOrId != null)
        {
            //We need to be sure about what we save
            var value = ProtectionRowsWithCombKeComboBoxHelper.KnittingActionSelectorHelper.KeyOrId.Value;
            // Storing goes through the shared change helper with the fabric piece, not through a
            // direct property write.
            ShapeKnittingElementChangeHelper.HandleFabricPieceProtectionRowsWithCombKnittingElementChange(TableItemFabricPieceViewModel, value);
        }
    }

    /// <summary>
    /// Counterpart of the with-comb handler for the without-comb element; a null KeyOrId is
    /// likewise ignored.
    /// </summary>
    private void ProtectionRowsModuleWithoutCombKeHelperSelectedElementChanged(object sender, EventArgs eventArgs)
    {
        if (ProtectionRowsWithoutCombKeComboBoxHelper.KnittingActionSelectorHelper.KeyOrId != null)
        {
            //We need to be sure about what we save
            var value = ProtectionRowsWithoutCombKeComboBoxHelper.KnittingActionSelectorHelper.KeyOrId.Value;
            ShapeKnittingElementChangeHelper.HandleFabricPieceProtectionRowsWithoutCombKnittingElementChange(TableItemFabricPieceViewModel, value);
        }
    }

    #endregion

    /// <summary>
    /// Refreshes the filling selector texts and then raises notifications for all properties, so
    /// every bound label and converted value is read again in the new language.
    /// </summary>
    public void OnLanguageChanged()
    {
        FillingKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.OnLanguageChanged();

        OnPropertyChanged(() => LinkingRowStitchLengthKey);

        OnAllPropertiesChanged();
    }

    /// <summary>
    /// Writes only the start data ColorKey inside a transaction and starts no business update. The
    /// equality check makes a selector echo of the stored key a no-op.
    /// </summary>
    private void OnSelectedYarnCalculationColorChanged(object sender, EventArgs<Key16> e)
    {
        if (!TableItemFabricPieceViewModel.StartDataRefViewModel.ColorKey.Equals(e.Argument))
        {
            using (var transActionUnit = new TransactionUnit(TransactionId.FabricPieceStartDataColorKeyPropertyChanged))
            {
                TableItemFabricPieceViewModel.StartDataRefViewModel.ColorKey = e.Argument;
                // other version: StartBusiness(TableItemRefFabricPieceProperties.StartRelevantData); (no such
                // property here; the business has no start colour rule)
            }
        }
    }

    /// <summary>
    /// Writes the pattern colour and starts the business update. When the fabric piece reports the
    /// change back, OnFabricPieceViewModelChanged sets the selector to the same key, and this
    /// equality check stops that from being written again.
    /// </summary>
    private void OnSelectedColorChanged(object sender, EventArgs<Key16> e)
    {
        if (!TableItemFabricPieceViewModel.PatternColorKey.Equals(e.Argument))
        {
            using (var transActionUnit = new TransactionUnit(TransactionId.FabricPieceColorKeyPropertyChanged))
            {
                TableItemFabricPieceViewModel.PatternColorKey = e.Argument;
                StartBusiness(TableItemRefFabricPieceProperties.PatternColorKey);
            }
        }
    }

    /// <summary>
    /// A null KeyOrId is ignored. A pattern element selection is converted to a pattern element key
    /// and stored as the fill pattern element; any other selection is stored as the fill knitting
    /// element key.
    /// </summary>
    private void OnSelectedKnittingElementChanged(object sender, EventArgs e)
    {
        if (FillingKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.KeyOrId != null)
        {
            var actionSelection = FillingKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.SelectedKnittingAction;
            // The null-conditional guards a missing SelectedKnittingAction, which counts as not a
            // pattern element and takes the knitting element branch.
            var isPatternElementType = actionSelection?.Type == KnittingActionSelectionItemType.PatternElement;
            var keKeyOrId = FillingKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.KeyOrId.Value;

            if (isPatternElementType)
            {
                var keyOrId = UnionKeyOrIdConverter.ConvertKeKeyOrIdToPatternElementKeyOrId(keKeyOrId);
                ShapeKnittingElementChangeHelper.HandleFabricPieceFillPatternElementChange(TableItemFabricPieceViewModel, keyOrId);
            }
            else
            {
                ShapeKnittingElementChangeHelper.HandleFabricPieceFillKnittingElementChange(TableItemFabricPieceViewModel, keKeyOrId);
            }
        }
    }

    /// <summary>
    /// Copies a changed protection-row element from the model into the matching selector. Any other
    /// ProtectionRowsRefProperties value throws, so a new member added to that enum needs a case
    /// here.
    /// </summary>
    private void OnFabricPieceProtectionRowsChanged(object sender, EventArgs<ProtectionRowsRefProperties> e)
    {
        switch (e.Argument)
        {
            case ProtectionRowsRefProperties.WithCombKnittingElementOrNeedleAction:
                ProtectionRowsWithCombKeComboBoxHelper.KnittingActionSelectorHelper.SetKeyOrId(TableItemFabricPieceViewModel.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction, false, false);
                break;
            case ProtectionRowsRefProperties.WithoutCombKnittingElementOrNeedleAction:
                ProtectionRowsWithoutCombKeComboBoxHelper.KnittingActionSelectorHelper.SetKeyOrId(TableItemFabricPieceViewModel.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction, false,
                    false);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Only ColorKey is mirrored, and only if the yarn calculation selector has already been
    /// created; before that its getter reads the current key on creation.
    /// </summary>
    private void OnFabricPieceStartDataViewModelChanged(object sender, EventArgs<StartDataProperties> e)
    {
        if (e.Argument == StartDataProperties.ColorKey)
        {
            if (YarnCalculationColorSelector != null)
            {
                YarnCalculationColorSelector.SelectedKey = TableItemFabricPieceViewModel.StartDataRefViewModel.ColorKey;
            }
        }
    }

    /// <summary>
    /// Maps fabric piece property changes to notifications or selector updates for this view model;
    /// properties without a case are ignored.
    /// </summary>
    private void OnFabricPieceViewModelChanged(object sender, EventArgs<TableItemRefFabricPieceProperties> e)
    {
        switch (e.Argument)
        {
            // Distance, its inch value and IsUnevenNumberedWidth all depend on both model
            // properties, so either change refreshes all three.
            case TableItemRefFabricPieceProperties.DistanceOfShapePartsInNeedles:
            case TableItemRefFabricPieceProperties.IsUnevenNumberedWidth:
                OnPropertyChanged(() => Distance);
                OnPropertyChanged(() => DistanceOfShapePartsInInch);
                OnPropertyChanged(() => IsUnevenNumberedWidth);
                break;
            case TableItemRefFabricPieceProperties.LinkingRowStitchLengthKey:
                OnPropertyChanged(() => LinkingRowStitchLengthKey);
                break;
            case TableItemRefFabricPieceProperties.LinkingRowPosition:
                OnPropertyChanged(() => LinkingRowPosition);
                break;
            // Goes through UpdateFillingKnittingAction so that an empty fill value is replaced, as
            // it is in the constructor.
            case TableItemRefFabricPieceProperties.FillKnittingElementOrNeedleAction:
                var fillingValue = TableItemFabricPieceViewModel.FillKnittingElementOrNeedleAction;
                UpdateFillingKnittingAction(fillingValue);
                break;
            case TableItemRefFabricPieceProperties.PatternColorKey:
                if (ColorSelectionViewModel != null)
                {
                    ColorSelectionViewModel.SelectedKey = TableItemFabricPieceViewModel.PatternColorKey;
                }
                // Raised even when the selector is still null, after its key has been updated if
                // it exists.
                OnPropertyChanged(() => ColorSelectionViewModel);
                break;
            case TableItemRefFabricPieceProperties.CountOfPiecesToKnit:
                OnPropertyChanged(() => SingleShapeDataViewModel.FabricPieceViewModel.CountOfPiecesToKnit);
                break;
            case TableItemRefFabricPieceProperties.StitchDensityStartKey:
                OnPropertyChanged(() => StitchDensityStartKey);
                break;
            case TableItemRefFabricPieceProperties.StitchDensityPatternKey:
                OnPropertyChanged(() => StitchDensityPatternKey);
                break;
            case TableItemRefFabricPieceProperties.IsUnevenWidthAvailable:
                OnPropertyChanged(() => IsUnevenWidthAvailable);
                break;
        }
    }
    
    /// <summary>
    /// Feeds the filling selector from the model. An empty value is replaced with the shape's
    /// FillPatternElement converted to a union key, and only in that case is true passed as the
    /// second SetKeyOrId argument.
    /// </summary>
    private void UpdateFillingKnittingAction(UnionKeKeyOrId fillingValue)
    {
        bool needsPeUpdate = false;
        if (fillingValue.IsEmpty)
        {
            //replace the empty entry with an useable element (solid stitches 1x1)
            fillingValue = UnionKeyOrIdConverter.ConvertPatternElementKeyOrId(SingleShapeDataViewModel.FillPatternElement);
            needsPeUpdate = true;
        }

        FillingKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.SetKeyOrId(fillingValue, needsPeUpdate);
    }

    /// <summary>
    /// Shortcut to the wrapped shape's fabric piece, which most getters and setters read and write.
    /// </summary>
    public ITableItemFabricPieceViewModel TableItemFabricPieceViewModel => SingleShapeDataViewModel.FabricPieceViewModel;

    /// <summary>
    /// Reads as 1 while IsUnevenNumberedWidth is set, otherwise as DistanceLeftRight cast to short.
    /// The setter is ignored while the width is uneven, and the ushort cast turns a negative value
    /// such as -1 into 65535.
    /// </summary>
    public short Distance
    {
        get => TableItemFabricPieceViewModel.IsUnevenNumberedWidth ? (short)1 : (short)TableItemFabricPieceViewModel.DistanceLeftRight;

        set
        {
            if (Distance != value && !IsUnevenNumberedWidth)
            {

                using (var transActionUnit = new TransactionUnit(TransactionId.FabricPieceDistanceLeftRightPropertyChanged))
                {
                    SingleShapeDataViewModel.FabricPieceViewModel.DistanceLeftRight = (ushort)value;
                    // The distance is reported to the business logic as a DistanceOfShapePartsInNeedles
                    // change. That is the same notification that refreshes Distance and its inch
                    // value in OnFabricPieceViewModelChanged.
                    StartBusiness(TableItemRefFabricPieceProperties.DistanceOfShapePartsInNeedles);
                }
            }
        }
    }

    /// <summary>
    /// Multiplies Distance by the reciprocal of the machine gauge density and formats it with two
    /// decimals using the invariant culture, so the decimal separator is always a dot. Returns an
    /// empty string when the pattern project has no pattern collection.
    /// </summary>
    public string DistanceOfShapePartsInInch
    {
        get
        {
            if (SingleShapeDataViewModel.ShapeSizeDataViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel.PatternCollectionViewModel != null)
            {
                var machine = SingleShapeDataViewModel.ShapeSizeDataViewModel.ShapeCollectionViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel;
                var distanceOfShapePartsInInch = 1 / machine.MachineGaugesViewModel.Density * Distance;

                return distanceOfShapePartsInInch.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// Writes and starts the business update only on a real change, but raises the notification on
    /// every set, so the binding re-reads the value even when it is unchanged.
    /// </summary>
    public bool IsUnevenNumberedWidth
    {
        get => TableItemFabricPieceViewModel.IsUnevenNumberedWidth;
        set
        {
            if (IsUnevenNumberedWidth != value)
            {
                // Shares the transaction id with Distance, because both values feed the same
                // distance shown to the user.
                using (var transActionUnit = new TransactionUnit(TransactionId.FabricPieceDistanceLeftRightPropertyChanged))
                {
                    TableItemFabricPieceViewModel.IsUnevenNumberedWidth = value;
                    StartBusiness(TableItemRefFabricPieceProperties.IsUnevenNumberedWidth);
                }
            }

            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Writes straight to the fabric piece without a transaction or business update and raises its
    /// own notification; model-side changes arrive through OnFabricPieceViewModelChanged.
    /// </summary>
    public bool IsUnevenWidthAvailable
    {
        get => TableItemFabricPieceViewModel.IsUnevenWidthAvailable;
        set
        {
            if (IsUnevenWidthAvailable != value)
            {
                TableItemFabricPieceViewModel.IsUnevenWidthAvailable = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Like IsUnevenWidthAvailable, a plain write-through with no transaction or business update.
    /// </summary>
    public bool IsUnevenFor1x1
    {
        get => TableItemFabricPieceViewModel.IsUnevenFor1x1;
        set
        {
            if (IsUnevenFor1x1 != value)
            {
                TableItemFabricPieceViewModel.IsUnevenFor1x1 = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Reads and writes the single shape, not the fabric piece. The write runs inside a
    /// transaction, but starts no business update and raises no notification here.
    /// </summary>
    public FirstWideningAfterStartSteppingLogic FirstWideningAfterStartSteppingLogic
    {
        get => SingleShapeDataViewModel.FirstWideningAfterStartSteppingLogic;
        set
        {
            if (FirstWideningAfterStartSteppingLogic != value)
            {
                using (var transActionUnit = new TransactionUnit(TransactionId.SingleShapeFirstWideningAfterStartPropertyChanged))
                {
                    SingleShapeDataViewModel.FirstWideningAfterStartSteppingLogic = value;
                }
            }
        }
    }
    
    #region StartBusiness

    /// <summary>
    /// Resolves the application service on each call and passes a protection-rows property change
    /// to the fabric piece business.
    /// </summary>
    private void StartBusiness(ProtectionRowsRefProperties changedValue)
    {
        DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase.FabricPieceBusiness.UpdateFabricPieceProperty(TableItemFabricPieceViewModel, changedValue);
    }

    /// <summary>
    /// Resolves the application service on each call and passes the fabric piece with the changed
    /// property to the fabric piece business. When ShapingBase is null the null-conditional skips
    /// the update without error.
    /// </summary>
    private void StartBusiness(TableItemRefFabricPieceProperties changedValue)
    {
        DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase?.FabricPieceBusiness.UpdateFabricPieceProperty(TableItemFabricPieceViewModel, changedValue);
    }

    #endregion
}
