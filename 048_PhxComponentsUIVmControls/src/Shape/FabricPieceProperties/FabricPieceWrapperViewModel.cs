using Phx.Components.Business;
using Phx.Components.Business.Stitches.FullPatternElementStitches;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Grading;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.Stitches;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.DataTransferObjects;
using Phx.Components.UI.BasicControls.Media;
using Phx.Components.UI.Dialogs.Pattern.ReplaceStart;
using Phx.Components.UI.Utilities;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.ComboBox;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper;
using Phx.Components.UI.VmControls.Common.NewColorSelection;
using Phx.Components.UI.VmControls.Common.StartConfig;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection.RowRangeMarkRef;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;
using Phx.Components.ViewModelFactory.StaticRepositories.LinkingRowPositionKind;
using Phx.Components.ViewModelFactory.StaticRepositories.SingleShapeKind;
using Phx.Components.ViewModelFactory.StaticRepositories.SingleShapePositionAtBody;
using static Phx.Components.ViewModelFactory.ViewModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Microsoft.Win32;

namespace Phx.Components.UI.VmControls.Shape.FabricPieceProperties
{
    /// <summary>
    /// Contains the list element view model.
    /// </summary>
    public class FabricPieceWrapperViewModel : ViewModelBase
    {
        /// <summary>
        /// The color types.
        /// </summary>
        private List<ColorSelectionViewModel> colorTypes;

        /// <summary>
        /// The current single shape view model.
        /// </summary>
        private ISingleShapeDataViewModel currentSingleShapeDataViewModel;

        /// <summary>
        /// The yarn calculation color selector helper.
        /// </summary>
        private IList<ColorSelectionViewModel> yarnCalculationColorSelectorHelper;

        /// <summary>
        /// The template range mark table.
        /// </summary>
        private static readonly ITableRefRowRangeMark TemplateRangeMarkTable;

        /// <summary>
        /// The row range grouper.
        /// </summary>
        private IRowRangeGrouper rowRangeGrouper;

        /// <summary>
        /// The row range mark table.
        /// </summary>
        private ITableRefRowRangeMark rowRangeMarkTable;

        /// <summary>
        /// The table row range mark view model.
        /// </summary>
        private ITableRowRangeMarkViewModel tableRowRangeMarkViewModel;

        /// <summary>
        /// Initializes static members of the <see cref="FabricPieceWrapperViewModel"/> class.
        /// </summary>
        static FabricPieceWrapperViewModel()
        {
            // The template mark table is loaded once per process and shared by all instances. It
            // is assigned as the mark table when the start is a firmware castoff module.
            var templateManager = DependencyInjectionFactory.GetInstance<ITemplateManager>();
            var moduleData = DependencyInjectionFactory.GetInstance<IModuleData>();
            templateManager.LoadSpezificTemplate(moduleData.TableRowRangeMark);
            TemplateRangeMarkTable = moduleData.TableRowRangeMark;
        }

        /// <summary>
        /// Gets the start row range marks.
        /// </summary>
        /// <value>The start row range marks.</value>
        public ObservableCollection<RowRangeMarkGroupViewModel> StartRowRangeMarks { get; } = new ObservableCollection<RowRangeMarkGroupViewModel>();

        /// <summary>
        /// Initializes a new instance of the <see cref="FabricPieceWrapperViewModel"/> class.
        /// </summary>
        /// <param name="fabricPieceViewModel">The fabric piece view model.</param>
        /// <param name="isGks">if set to <c>true</c> [is GKS].</param>
        public FabricPieceWrapperViewModel(ITableItemFabricPieceViewModel fabricPieceViewModel, bool isGks)
        {
            this.IsGks = isGks;
            this.ItemViewModel = fabricPieceViewModel;
            this.ShapeCollectionViewModel = this.ItemViewModel.ShapeCollectionViewModel;
            this.ShapeCollectionViewModel.GradingDataViewModel.ItemChanged += this.OnGradingDataChanged;
            // The shape shown follows the size selected in grading. OnGradingDataChanged keeps it
            // in step when the selection changes.
            this.CurrentSingleShapeDataViewModel = this.ItemViewModel.GetSingleShapeViewModel(this.ShapeCollectionViewModel.GradingDataViewModel.SelectedShapeSizeDataViewModel);
            // The sort description uses an empty property name, so items are ordered by their own
            // comparison.
            this.StitchDensityItems = new ListCollectionView(this.ShapeCollectionViewModel.GradingDataViewModel.TableStitchDensityViewModel.Items)
            {
                SortDescriptions = { new SortDescription(string.Empty, ListSortDirection.Ascending) }
            };
            this.ImageBrowseCommand = new ActionCommand<string>(this.OnImageBrowse);
            this.ItemViewModel.ItemChanged += this.OnItemChanged;
            this.ItemViewModel.ProtectionRowsRef.Changed += this.OnProtectionRowsChanged;
            this.ItemViewModel.StartDataRefViewModel.ItemChanged += this.OnStartDataViewModelChanged;
            this.ProtectionRowsWithoutCombKeComboBoxHelper = new KnittingActionComboBoxViewModel(this.ShapeCollectionViewModel.PatternProjectDataViewModel)
            {
                KnittingActionSelectorHelper = { ShowChangeDirectoryEntry = false, FolderId = ConstantId.ProtectionRowsWithoutCombFolderId }
            };
            this.ProtectionRowsWithoutCombKeComboBoxHelper.KnittingActionSelectorHelper.SetKeyOrId(this.ItemViewModel.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction, false, false);
            this.ProtectionRowsWithoutCombKeComboBoxHelper.SelectedKnittingElementChanged += this.ProtectionRowsModuleWithoutCombKeHelperSelectedElementChanged;
            this.ProtectionRowsWithCombKeComboBoxHelper = new KnittingActionComboBoxViewModel(this.ShapeCollectionViewModel.PatternProjectDataViewModel)
            {
                KnittingActionSelectorHelper = { ShowChangeDirectoryEntry = false, FolderId = ConstantId.ProtectionRowsWithCombFolderId }
            };
            this.ProtectionRowsWithCombKeComboBoxHelper.KnittingActionSelectorHelper.SetKeyOrId(this.ItemViewModel.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction, false, false);
            this.ProtectionRowsWithCombKeComboBoxHelper.SelectedKnittingElementChanged += this.ProtectionRowsModuleWithCombKeHelperSelectedElementChanged;
            this.FillingKnittingActionComboBoxViewModel = new KnittingActionComboBoxViewModel(this.ShapeCollectionViewModel.PatternProjectDataViewModel)
            {
                KnittingActionSelectorHelper = { ShowChangeDirectoryEntry = true, ShowEmptyEntry = false, ShowPatternElements = true, AllowedKnittingElementTypes = [ /* other version: ModuleTypes.KnittingElements, ModuleTypes.Firmware (no such module types here) */ ] }
            };

            // Machine and Communi projects take filling elements from the Kw folder. All other
            // project kinds use the general filling folder.
            if (true /* other version: this.ShapeCollectionViewModel.PatternProjectDataViewModel.ProjectKind != PatternProjectKind.Machine &&
                this.ShapeCollectionViewModel.PatternProjectDataViewModel.ProjectKind != PatternProjectKind.Communi (no such project kinds here) */)
            {
                this.FillingKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.FolderId = ConstantId.FillingElementFolderId;
            }
            else
            {
                this.FillingKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.FolderId = ConstantId.FillingElementKwFolderId;
            }

            this.UpdateFillingKnittingAction();

            this.FillingKnittingActionComboBoxViewModel.SelectedKnittingElementChanged += this.FillingElementKeHelperSelectedElementChanged;
            this.UpdateFillingKnittingAction();

            // IsDesign is always false, so the command always opens the grading start replacement
            // dialog, never the design one.
            this.ChangeStartCommand = IsDesign ? new ActionCommand(this.OnChangeDesignStartCommandExecute) : new ActionCommand(this.OnChangeStartCommandExecute);

            // Marks are built once at construction. After that, only start data changes rebuild
            // them.
            this.UpdateRowRangeMarks();
        }

        /// <summary>
        /// Updates the filling knitting action.
        /// </summary>
        private void UpdateFillingKnittingAction()
        {
            var fillKnittingElementOrNeedleAction = this.ItemViewModel.FillKnittingElementOrNeedleAction;
            var convertFromPatternElement = false;
            // When no fill knitting element or needle action is set, the fill pattern element is
            // shown instead. The flag tells the selector that the key came from a pattern element.
            if (fillKnittingElementOrNeedleAction.IsEmpty)
            {
                fillKnittingElementOrNeedleAction = UnionKeyOrIdConverter.ConvertPatternElementKeyOrId(this.ItemViewModel.FillPatternElement);
                convertFromPatternElement = true;
            }

            this.FillingKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.SetKeyOrId(fillKnittingElementOrNeedleAction, convertFromPatternElement, false);
        }

        /// <summary>
        /// Called when [change start command execute].
        /// </summary>
        private void OnChangeStartCommandExecute()
        {
            var replaceGraduationStartDialog = DependencyInjectionFactory.GetInstance<IReplaceGradingShapeStartDialog>();
            replaceGraduationStartDialog.Init(this.ItemViewModel);
            // The dialog is modal and blocks until closed. Cleanup runs only after it returns.
            replaceGraduationStartDialog.DoModal(System.Windows.Application.Current.MainWindow, true);
            replaceGraduationStartDialog.Cleanup();
        }

        /// <summary>
        /// Called when [change design start command execute].
        /// </summary>
        private void OnChangeDesignStartCommandExecute()
        {
            var replaceGraduationStartDialog = DependencyInjectionFactory.GetInstance<IReplaceGradingShapeDesignStartDialog>();
            replaceGraduationStartDialog.Init(this.ItemViewModel);
            replaceGraduationStartDialog.DoModal(System.Windows.Application.Current.MainWindow, true);
            replaceGraduationStartDialog.Cleanup();
        }

        /// <summary>
        /// Gets the change start command.
        /// </summary>
        public ActionCommand ChangeStartCommand { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is GKS.
        /// </summary>
        public bool IsGks { get; }

        /// <summary>
        /// Gets or sets the color selection view model.
        /// </summary>
        public ColorSelectionViewModel ColorSelectionViewModel { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is design.
        /// </summary>
        /// <value><c>true</c> if this instance is design; otherwise, <c>false</c>.</value>
        public static bool IsDesign => false;

        /// <summary>
        /// Gets the color types.
        /// </summary>
        /// <value>The color types.</value>
        public IList<ColorSelectionViewModel> ColorTypes
        {
            get
            {
                // The selector is created lazily on the first binding read.
                // ColorSelectionViewModel stays null until then, which is why Cleanup checks it
                // for null.
                if (this.colorTypes == null)
                {
                    this.ColorSelectionViewModel = new ColorSelectionViewModel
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

                    this.ColorSelectionViewModel.Init(this.ShapeCollectionViewModel.PatternProjectDataViewModel);
                    // The initial key is assigned before the change handler is attached, so
                    // setting it does not write the colour back as a new transaction.
                    this.ColorSelectionViewModel.SelectedKey = this.ItemViewModel.PatternColorKey;
                    this.ColorSelectionViewModel.SelectedColorChanged += this.OnSelectedColorChanged;
                    // ColorSelectionViewModel is set inside a getter, so the change is raised for
                    // bindings that read it directly.
                    this.OnPropertyChanged(() => this.ColorSelectionViewModel);
                    this.colorTypes = [this.ColorSelectionViewModel];
                }

                return this.colorTypes;
            }
        }

        /// <summary>
        /// Gets or sets the count of pieces to knit.
        /// </summary>
        public ushort CountOfPiecesToKnit
        {
            get => this.ItemViewModel.CountOfPiecesToKnit;
            set
            {
                // The equality check avoids opening an empty undo step when a binding writes back
                // an unchanged value.
                if (this.CountOfPiecesToKnit != value)
                {
                    // The transaction is disposed only at the end of the block, so the value
                    // change and the business update that follows form one undoable step.
                    using var transaction = new TransactionUnit(TransactionId.ChangeShapeCountOfPiecesToKnit, true);
                    this.ItemViewModel.CountOfPiecesToKnit = value;
                    this.StartBusiness(TableItemRefFabricPieceProperties.CountOfPiecesToKnit);
                }
            }
        }

        /// <summary>
        /// Gets or sets the current single shape view model.
        /// </summary>
        /// <value>The current single shape view model.</value>
        public ISingleShapeDataViewModel CurrentSingleShapeDataViewModel
        {
            get => this.currentSingleShapeDataViewModel;
            set
            {
                this.currentSingleShapeDataViewModel = value;
                this.OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name
        {
            get => this.ItemViewModel.Name;
            set
            {
                if (this.Name != value)
                {
                    using var transaction = new TransactionUnit(TransactionId.ChangeShapeName, true);
                    this.ItemViewModel.Name = value;
                    this.StartBusiness(TableItemRefFabricPieceProperties.Name);
                }
            }
        }

        /// <summary>
        /// Gets or sets the distance.
        /// </summary>
        public short Distance
        {
            get
            {
                // A piece with an uneven numbered width always reports a distance of 1. The setter
                // ignores writes while that flag is set.
                if (this.ItemViewModel.IsUnevenNumberedWidth)
                {
                    return 1;
                }

                return (short)this.ItemViewModel.DistanceLeftRight;
            }

            set
            {
                if (this.Distance != value && !this.IsUnevenNumberedWidth)
                {
                    using var transaction = new TransactionUnit(TransactionId.ChangeShapeDistance, true);
                    // The short entered in the view is stored as an unsigned value on the item.
                    this.ItemViewModel.DistanceLeftRight = (ushort)value;
                    this.StartBusiness(TableItemRefFabricPieceProperties.DistanceOfShapePartsInNeedles);
                }
            }
        }

        /// <summary>
        /// Gets the gauge elements.
        /// </summary>
        public IList<GaugeElement> GaugeElements
        {
            get
            {
                // A new list is built on every read. Its first entry, with id 0 and an empty name,
                // lets the gauge be left unset.
                var gaugeElements = new List<GaugeElement> { new GaugeElement(0, string.Empty, 0) };
                gaugeElements.AddRange(GaugeDefinitionForOwnModulesAndTemplates.GetGaugeElements().ToList());
                return gaugeElements;
            }
        }

        /// <summary>
        /// Gets or sets the gauge id.
        /// </summary>
        public byte GaugeId
        {
            get => this.ItemViewModel.GaugeId;
            set
            {
                if (this.GaugeId != value)
                {
                    using var transaction = new TransactionUnit(TransactionId.ChangeShapeGauge, true);
                    this.ItemViewModel.GaugeId = value;
                    this.StartBusiness(TableItemRefFabricPieceProperties.GaugeId);
                }
            }
        }

        /// <summary>
        /// Gets the image browse command.
        /// </summary>
        public ActionCommand<string> ImageBrowseCommand { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is hand knitting method.
        /// </summary>
        public bool IsHandKnittingMode => this.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.IsHandKnittingMethod;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is test knitting technology all needles.
        /// </summary>
        public bool IsKnittingTechnologyAllNeedles
        {
            get => this.ItemViewModel.KnittingTechnology == KnittingTechnology.AllNeedles;
            set
            {
                if (this.IsKnittingTechnologyAllNeedles != value)
                {
                    using var transaction = new TransactionUnit(TransactionId.ChangeShapeKnittingTechnology, true);
                    // True maps to both beds and false maps to one bed. No other technology can be
                    // chosen through this property.
                    this.ItemViewModel.KnittingTechnology = value ? KnittingTechnology.AllNeedles : this.ItemViewModel.KnittingTechnology /* other version: KnittingTechnology.OnlyOneBed (no such technology here) */;
                    this.StartBusiness(TableItemRefFabricPieceProperties.KnittingTechnology);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is uneven numbered width.
        /// </summary>
        public bool IsUnevenNumberedWidth
        {
            get => this.ItemViewModel.IsUnevenNumberedWidth;
            set
            {
                if (this.IsUnevenNumberedWidth != value)
                {
                    using var transaction = new TransactionUnit(TransactionId.ChangeShapeDistance, true);
                    this.ItemViewModel.IsUnevenNumberedWidth = value;
                    this.StartBusiness(TableItemRefFabricPieceProperties.IsUnevenNumberedWidth);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is uneven width available.
        /// </summary>
        public bool IsUnevenWidthAvailable
        {
            get => this.ItemViewModel.IsUnevenWidthAvailable;
            set
            {
                if (this.IsUnevenWidthAvailable != value)
                {
                    using var transaction = new TransactionUnit(TransactionId.ChangeShapeIsUnevenWidthAvailable, true);
                    this.ItemViewModel.IsUnevenWidthAvailable = value;
                    this.StartBusiness(TableItemRefFabricPieceProperties.IsUnevenWidthAvailable);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is uneven for 1x1.
        /// </summary>
        public bool IsUnevenFor1x1
        {
            get => this.ItemViewModel.IsUnevenFor1x1;
            set
            {
                if (this.IsUnevenFor1x1 != value)
                {
                    using var transaction = new TransactionUnit(TransactionId.ChangeShapeIsUnevenFor1x1Change, true);
                    this.ItemViewModel.IsUnevenFor1x1 = value;
                    this.StartBusiness(TableItemRefFabricPieceProperties.IsUnevenFor1x1);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is a print shape
        /// </summary>
        public bool IsPrintShape
        {
            get => this.ItemViewModel.IsPrintShape;
            set
            {
                if (this.IsPrintShape != value)
                {
                    using var transaction = new TransactionUnit(TransactionId.ChangeShapeIsUnevenFor1x1Change, true);
                    this.ItemViewModel.IsPrintShape = value;
                    this.StartBusiness(TableItemRefFabricPieceProperties.IsPrintShape);
                }
            }
        }

        /// <summary>
        /// Gets the item view model.
        /// </summary>
        public ITableItemFabricPieceViewModel ItemViewModel { get; }

        /// <summary>
        /// Gets the filling action key combo box view model.
        /// </summary>
        public KnittingActionComboBoxViewModel FillingKnittingActionComboBoxViewModel { get; }

        /// <summary>
        /// Gets or sets the linking row position.
        /// </summary>
        /// <value>The linking row position.</value>
        public LinkingRowPositionKind LinkingRowPosition
        {
            get => this.ItemViewModel.LinkingRowPosition;
            set
            {
                if (this.LinkingRowPosition != value)
                {
                    using var transaction = new TransactionUnit(TransactionId.ChangeShapeLinkingRowPosition, true);
                    this.ItemViewModel.LinkingRowPosition = value;
                    this.StartBusiness(TableItemRefFabricPieceProperties.LinkingRowPosition);
                }
            }
        }

        /// <summary>
        /// Gets the linking row position kind view model.
        /// </summary>
        /// <value>The linking row position kind view model.</value>
        public ILinkingRowPositionKindViewModel LinkingRowPositionKindViewModel => ViewModel.Factory.GetLinkingRowPositionKindViewModel();

        /// <summary>
        /// Gets or sets the linking row stitch length key.
        /// </summary>
        /// <value>The linking row stitch length key.</value>
        public Key16 LinkingRowStitchLengthKey
        {
            get => this.ItemViewModel.LinkingRowStitchLengthKey;
            set
            {
                // Key16 values are compared with Equals rather than by reference.
                if (!this.LinkingRowStitchLengthKey.Equals(value))
                {
                    using var transaction = new TransactionUnit(TransactionId.ChangeShapeLinkingRowStitchLengthChange, true);
                    this.ItemViewModel.LinkingRowStitchLengthKey = value;
                    this.StartBusiness(TableItemRefFabricPieceProperties.LinkingRowStitchLengthKey);
                }
            }
        }

        /// <summary>
        /// The protection rows key combo box helper.
        /// </summary>
        public KnittingActionComboBoxViewModel ProtectionRowsWithCombKeComboBoxHelper { get; }

        /// <summary>
        /// The protection rows without comb key combo box helper.
        /// </summary>
        public KnittingActionComboBoxViewModel ProtectionRowsWithoutCombKeComboBoxHelper { get; }

        /// <summary>
        /// Gets the shape collection view model.
        /// </summary>
        public IShapeCollectionViewModel ShapeCollectionViewModel { get; }

        /// <summary>
        /// Gets or sets the fabric piece kind.
        /// </summary>
        /// <value>The fabric piece kind.</value>
        public SingleShapeKind ShapeKind
        {
            get => this.ItemViewModel.ShapeKind;
            set
            {
                if (this.ShapeKind != value)
                {
                    using var transaction = new TransactionUnit(TransactionId.ChangeShapeKind, true);
                    this.ItemViewModel.ShapeKind = value;
                    this.StartBusiness(TableItemRefFabricPieceProperties.ShapeKind);
                }
            }
        }

        /// <summary>
        /// Gets the single fabric piece.
        /// </summary>
        /// <value>The wrapper view model.</value>
        public ISingleShapeKindViewModel SingleShapeKindViewModel => ViewModel.Factory.GetSingleShapeKindViewModel();

        /// <summary>
        /// Gets the single fabric piece position at body.
        /// </summary>
        public ISingleShapePositionAtBodyViewModel SingleShapePositionAtBodyViewModel => ViewModel.Factory.GetSingleShapePositionAtBodyViewModel();

        /// <summary>
        /// Gets or sets the single fabric piece position at body.
        /// </summary>
        /// <value>The single fabric piece position at body.</value>
        public SingleShapePositionAtBody PositionAtBody
        {
            get => this.ItemViewModel.PositionAtBody;
            set
            {
                if (this.PositionAtBody != value)
                {
                    using var transaction = new TransactionUnit(TransactionId.ChangeShapeKind, true);
                    this.ItemViewModel.PositionAtBody = value;
                    this.StartBusiness(TableItemRefFabricPieceProperties.PositionAtBody);
                }
            }
        }

        /// <summary>
        /// Gets the stitch density items.
        /// </summary>
        public ListCollectionView StitchDensityItems { get; }

        /// <summary>
        /// Gets or sets the stitch density pattern key.
        /// </summary>
        public Key16 StitchDensityPatternKey
        {
            get => this.ItemViewModel.StitchDensityPatternKey;
            set
            {
                if (!this.StitchDensityPatternKey.Equals(value))
                {
                    using var transaction = new TransactionUnit(TransactionId.ChangeShapeStitchDensityPatternKey, true);
                    this.ItemViewModel.StitchDensityPatternKey = value;
                    this.StartBusiness(TableItemRefFabricPieceProperties.StitchDensityPatternKey);
                }
            }
        }

        /// <summary>
        /// Gets or sets the fabric piece stitch density start key.
        /// </summary>
        public Key16 StitchDensityStartKey
        {
            get => this.ItemViewModel.StitchDensityStartKey;
            set
            {
                if (!this.StitchDensityStartKey.Equals(value))
                {
                    using var transaction = new TransactionUnit(TransactionId.ChangeShapeStitchDensityPatternKey, true);
                    this.ItemViewModel.StitchDensityStartKey = value;
                    this.StartBusiness(TableItemRefFabricPieceProperties.StitchDensityStartKey);
                }
            }
        }

        /// <summary>
        /// Cleanups this instance.
        /// </summary>
        public override void Cleanup()
        {
            if (this.ProtectionRowsWithCombKeComboBoxHelper != null)
            {
                this.ProtectionRowsWithCombKeComboBoxHelper.SelectedKnittingElementChanged -= this.ProtectionRowsModuleWithCombKeHelperSelectedElementChanged;
                this.ProtectionRowsWithCombKeComboBoxHelper.Cleanup();
            }

            if (this.ProtectionRowsWithCombKeComboBoxHelper != null)
            {
                this.ProtectionRowsWithoutCombKeComboBoxHelper.SelectedKnittingElementChanged -= this.ProtectionRowsModuleWithoutCombKeHelperSelectedElementChanged;
                this.ProtectionRowsWithoutCombKeComboBoxHelper.Cleanup();
            }

            if (this.FillingKnittingActionComboBoxViewModel != null)
            {
                this.FillingKnittingActionComboBoxViewModel.SelectedKnittingElementChanged -= this.FillingElementKeHelperSelectedElementChanged;
                this.FillingKnittingActionComboBoxViewModel.Cleanup();
            }

            if (this.ColorSelectionViewModel != null)
            {
                this.ColorSelectionViewModel.SelectedColorChanged -= this.OnSelectedColorChanged;
                this.ColorSelectionViewModel.Cleanup();
            }

            if (this.YarnCalculationColorSelector != null)
            {
                this.YarnCalculationColorSelector.SelectedColorChanged -= this.OnSelectedYarnCalculationColorChanged;
                this.YarnCalculationColorSelector.Cleanup();
            }

            // The group view models are dropped here. The handlers removed below stop further
            // rebuilds from item or start changes.
            this.StartRowRangeMarks.Clear();

            this.ShapeCollectionViewModel.GradingDataViewModel.ItemChanged -= this.OnGradingDataChanged;
            this.ItemViewModel.ItemChanged -= this.OnItemChanged;
            this.ItemViewModel.StartDataRefViewModel.ItemChanged -= this.OnStartDataViewModelChanged;
            this.ItemViewModel.ProtectionRowsRef.Changed -= this.OnProtectionRowsChanged;
            base.Cleanup();
        }

        /// <summary>
        /// Filling element ke helper selected element changed.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="eventArgs">
        /// The event args.
        /// </param>
        private void FillingElementKeHelperSelectedElementChanged(object sender, EventArgs eventArgs)
        {
            // A selection without a key or id is ignored, so the fill element is not cleared by an
            // empty pick.
            if (!this.FillingKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.KeyOrId.HasValue)
            {
                return;
            }

            // A pattern element pick must be converted to a pattern element key or id before it is
            // stored as the fill pattern element. Any other pick is stored as the fill knitting
            // element.
            var isPatternElement = this.FillingKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.SelectedKnittingAction?.Type == KnittingActionSelectionItemType.PatternElement;
            var keyOrId = this.FillingKnittingActionComboBoxViewModel.KnittingActionSelectorHelper.KeyOrId.Value;

            if (isPatternElement)
            {
                var unionPatternElementKeyOrId = UnionKeyOrIdConverter.ConvertKeKeyOrIdToPatternElementKeyOrId(keyOrId);
                ShapeKnittingElementChangeHelper.HandleFabricPieceFillPatternElementChange(this.ItemViewModel, unionPatternElementKeyOrId);
            }
            else
            {
                ShapeKnittingElementChangeHelper.HandleFabricPieceFillKnittingElementChange(this.ItemViewModel, keyOrId);
            }
        }

        /// <summary>
        /// Called when [grading data changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs{GradingDataProperties}"/> instance containing the event data.</param>
        private void OnGradingDataChanged(object sender, EventArgs<GradingDataProperties> e)
        {
            if (e.Argument == GradingDataProperties.SelectedShapeSizeId)
            {
                this.CurrentSingleShapeDataViewModel = this.ItemViewModel.GetSingleShapeViewModel(this.ShapeCollectionViewModel.GradingDataViewModel.SelectedShapeSizeDataViewModel);
            }
        }

        /// <summary>Called when [image browse].</summary>
        /// <param name="imagePosition">The image position.</param>
        private void OnImageBrowse(string imagePosition)
        {
            var openFileDialog = new OpenFileDialog
            {
                Filter = this.Translation[RM.Properties_Pictures] + @" (*.*)|*.*||"
            };

            var dialogResult = openFileDialog.ShowDialog();
            // ShowDialog returns a nullable bool. Only an explicit true counts as a chosen file.
            if (dialogResult.HasValue && dialogResult.Value)
            {
                try
                {
                    var bmp = new BitmapImage();
                    bmp.BeginInit();
                    bmp.UriSource = new Uri(openFileDialog.FileName, UriKind.Absolute);
                    bmp.CreateOptions = BitmapCreateOptions.None;
                    bmp.CacheOption = BitmapCacheOption.None;
                    bmp.EndInit();
                }
                catch (NotSupportedException exception)
                {
                    System.Diagnostics.Trace.TraceError(@"Could not load file: " + openFileDialog.FileName);
                    System.Diagnostics.Trace.TraceError(exception.Message);
                }
            }
        }

        /// <summary>
        /// Called when [item changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs{TableItemRefFabricPieceProperties}"/> instance containing the event data.</param>
        private void OnItemChanged(object sender, EventArgs<TableItemRefFabricPieceProperties> e)
        {
            switch (e.Argument)
            {
                case TableItemRefFabricPieceProperties.Name:
                    this.OnPropertyChanged(() => this.Name);
                    break;
                case TableItemRefFabricPieceProperties.ShapeKind:
                    this.OnPropertyChanged(() => this.ShapeKind);
                    break;
                case TableItemRefFabricPieceProperties.PositionAtBody:
                    this.OnPropertyChanged(() => this.PositionAtBody);
                    break;
                // A change to either the fill knitting action or the fill pattern element can
                // change what the fill selector shows, so both refresh it.
                case TableItemRefFabricPieceProperties.FillKnittingElementOrNeedleAction:
                case TableItemRefFabricPieceProperties.FillPatternElement:
                    this.UpdateFillingKnittingAction();
                    break;
                case TableItemRefFabricPieceProperties.ItemColor:
                    this.ColorSelectionViewModel?.SetSelectedKey(this.ItemViewModel.PatternColorKey);
                    break;
                case TableItemRefFabricPieceProperties.StitchDensityPatternKey:
                    this.OnPropertyChanged(() => this.StitchDensityPatternKey);
                    break;
                case TableItemRefFabricPieceProperties.StitchDensityStartKey:
                    this.OnPropertyChanged(() => this.StitchDensityStartKey);
                    break;
                case TableItemRefFabricPieceProperties.KnittingTechnology:
                    this.OnPropertyChanged(() => this.IsKnittingTechnologyAllNeedles);
                    break;
                case TableItemRefFabricPieceProperties.GaugeId:
                    this.OnPropertyChanged(() => this.GaugeId);
                    break;
                case TableItemRefFabricPieceProperties.CountOfPiecesToKnit:
                    this.OnPropertyChanged(() => this.CountOfPiecesToKnit);
                    break;
                // Distance depends on IsUnevenNumberedWidth, so a change to either one raises
                // both.
                case TableItemRefFabricPieceProperties.DistanceOfShapePartsInNeedles:
                    this.OnPropertyChanged(() => this.Distance);
                    this.OnPropertyChanged(() => this.IsUnevenNumberedWidth);
                    break;
                case TableItemRefFabricPieceProperties.IsPrintShape:
                    this.OnPropertyChanged(() => this.IsPrintShape);
                    break;
                case TableItemRefFabricPieceProperties.IsUnevenNumberedWidth:
                    this.OnPropertyChanged(() => this.Distance);
                    this.OnPropertyChanged(() => this.IsUnevenNumberedWidth);
                    break;
                case TableItemRefFabricPieceProperties.IsUnevenWidthAvailable:
                    this.OnPropertyChanged(() => this.IsUnevenWidthAvailable);
                    break;
                case TableItemRefFabricPieceProperties.IsUnevenFor1x1:
                    this.OnPropertyChanged(() => this.IsUnevenFor1x1);
                    break;
                case TableItemRefFabricPieceProperties.LinkingRowStitchLengthKey:
                    this.OnPropertyChanged(() => this.LinkingRowStitchLengthKey);
                    break;
                case TableItemRefFabricPieceProperties.LinkingRowPosition:
                    this.OnPropertyChanged(() => this.LinkingRowPosition);
                    break;
            }
        }

        /// <summary>
        /// Called when [protection rows changed].
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The event args.
        /// </param>
        private void OnProtectionRowsChanged(object sender, EventArgs<ProtectionRowsRefProperties> e)
        {
            switch (e.Argument)
            {
                case ProtectionRowsRefProperties.WithCombKnittingElementOrNeedleAction:
                    // The selector is updated without conversion, so changes made elsewhere, such
                    // as an undo, show up in the combo box.
                    this.ProtectionRowsWithCombKeComboBoxHelper.KnittingActionSelectorHelper.SetKeyOrId(this.ItemViewModel.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction, false, false);
                    break;
                case ProtectionRowsRefProperties.WithoutCombKnittingElementOrNeedleAction:
                    this.ProtectionRowsWithoutCombKeComboBoxHelper.KnittingActionSelectorHelper.SetKeyOrId(this.ItemViewModel.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction, false, false);
                    break;
            }
        }

        private void ProtectionRowsModuleWithCombKeHelperSelectedElementChanged(object sender, EventArgs eventArgs)
        {
            // A selection without a key or id leaves the protection rows element unchanged.
            if (this.ProtectionRowsWithCombKeComboBoxHelper.KnittingActionSelectorHelper.KeyOrId.HasValue)
            {
                var keyOrId = this.ProtectionRowsWithCombKeComboBoxHelper.KnittingActionSelectorHelper.KeyOrId.Value;
                ShapeKnittingElementChangeHelper.HandleFabricPieceProtectionRowsWithCombKnittingElementChange(this.ItemViewModel, keyOrId);
            }
        }

        private void ProtectionRowsModuleWithoutCombKeHelperSelectedElementChanged(object sender, EventArgs eventArgs)
        {
            if (this.ProtectionRowsWithoutCombKeComboBoxHelper.KnittingActionSelectorHelper.KeyOrId.HasValue)
            {
                var keyOrId = this.ProtectionRowsWithoutCombKeComboBoxHelper.KnittingActionSelectorHelper.KeyOrId.Value;
                ShapeKnittingElementChangeHelper.HandleFabricPieceProtectionRowsWithoutCombKnittingElementChange(this.ItemViewModel, keyOrId);
            }
        }

        private void StartBusiness()
        {
            // This overload updates the fabric piece's start data as a whole. It is used for
            // changes that belong to the start data rather than to a single piece property.
            DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase.FabricPieceBusiness.UpdateFabricPieceStartData(this.ItemViewModel);
        }

        /// <param name="changedValue">
        /// The changed value.
        /// </param>
        private void StartBusiness(TableItemRefFabricPieceProperties changedValue)
        {
            // The changed property is passed so that the business layer can limit its update to
            // that value.
            DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase.FabricPieceBusiness.UpdateFabricPieceProperty(this.ItemViewModel, changedValue);
        }

        /// <summary>
        /// Gets a value indicating whether this instance is yarn calculation color is visible.
        /// </summary>
        /// <value><c>true</c> if this instance is yarn calculation color is visible; otherwise, <c>false</c>.</value>
        public bool IsYarnCalculationColorIsVisible => true;

        /// <summary>
        /// Gets or sets the row range mark table.
        /// </summary>
        /// <value>The row range mark table.</value>
        public ITableRefRowRangeMark RowRangeMarkTable
        {
            get => this.rowRangeMarkTable;
            set
            {
                // The comparison is by reference, so assigning the same table again does not
                // rebuild the mark view model.
                if (!ReferenceEquals(this.RowRangeMarkTable, value))
                {
                    this.rowRangeMarkTable = value;

                    // A null table keeps the previous mark view model. The grouper check in
                    // UpdateRowRangeMarks stops it from being used in that case.
                    if (value != null)
                    {
                        this.tableRowRangeMarkViewModel = ViewModel.Factory.GetTableRowRangeMarkViewModel(value);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the yarn calculation color selector.
        /// </summary>
        /// <value>The yarn calculation color selector.</value>
        public ColorSelectionViewModel YarnCalculationColorSelector { get; set; }

        /// <summary>
        /// Gets the yarn calculation color selector helper.
        /// </summary>
        /// <value>The yarn calculation color selector helper.</value>
        public IList<ColorSelectionViewModel> YarnCalculationColorSelectorHelper
        {
            get
            {
                // This is created lazily in the same way as ColorTypes.
                // YarnCalculationColorSelector stays null until this getter is first read.
                if (this.yarnCalculationColorSelectorHelper == null)
                {
                    this.YarnCalculationColorSelector = new ColorSelectionViewModel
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

                    this.YarnCalculationColorSelector.Init(this.ShapeCollectionViewModel.PatternProjectDataViewModel);
                    // The yarn calculation colour is read from the start data, not from the
                    // piece's pattern colour.
                    this.YarnCalculationColorSelector.SelectedKey = this.ItemViewModel.StartDataRefViewModel.ColorKey;
                    this.YarnCalculationColorSelector.SelectedColorChanged += this.OnSelectedYarnCalculationColorChanged;
                    this.OnPropertyChanged(() => this.YarnCalculationColorSelector);
                    this.yarnCalculationColorSelectorHelper = [this.YarnCalculationColorSelector];
                }

                return this.yarnCalculationColorSelectorHelper;
            }
        }

        /// <summary>
        /// Creates the row range items.
        /// </summary>
        private void CreateRowRangeItems()
        {
            // The list is cleared first. A grouper without entries therefore leaves it empty
            // rather than stale.
            this.StartRowRangeMarks.Clear();

            if (this.rowRangeGrouper.HasEntries)
            {
                // Marks are grouped by their main index. A group is shown only when it has a head
                // mark and at least one item mark. For example, a main index with only a head is
                // skipped.
                foreach (var rowRangeGroups in this.tableRowRangeMarkViewModel.Items.GroupBy(itm => itm.MainIndex))
                {
                    var headItem = rowRangeGroups.FirstOrDefault(itm => itm.IsGroupHeadValue);
                    var otherItems = rowRangeGroups.Where(itm => itm.IsGroupItemValue);
                    if (headItem != null && otherItems.Any())
                    {
                        var rowRangeMarkGroupViewModel = new RowRangeMarkGroupViewModel(this.rowRangeGrouper, rowRangeGroups.ToList());
                        this.StartRowRangeMarks.Add(rowRangeMarkGroupViewModel);
                    }
                }
            }
        }

        /// <summary>
        /// Called when [selected color changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs{Key16}"/> instance containing the event data.</param>
        private void OnSelectedColorChanged(object sender, EventArgs<Key16> e)
        {
            // The check avoids a transaction when the selector reports back the key the item
            // already holds, for example after SetSelectedKey in OnItemChanged.
            if (!this.ItemViewModel.PatternColorKey.Equals(e.Argument))
            {
                using var transaction = new TransactionUnit(TransactionId.ChangeShapePatternColorKey, true);
                this.ItemViewModel.PatternColorKey = e.Argument;
                this.StartBusiness(TableItemRefFabricPieceProperties.ItemColor);
            }
        }

        /// <summary>
        /// Called when [selected yarn calculation color changed].
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void OnSelectedYarnCalculationColorChanged(object sender, EventArgs<Key16> e)
        {
            // The check avoids a transaction when the selector reports back the key the start data
            // already holds.
            if (!this.ItemViewModel.StartDataRefViewModel.ColorKey.Equals(e.Argument))
            {
                using var transaction = new TransactionUnit(TransactionId.ChangeShapeYarnCalculationColorKey, true);
                this.ItemViewModel.StartDataRefViewModel.ColorKey = e.Argument;
                // The yarn colour is stored on the start data, so the start data update runs
                // instead of a property update.
                this.StartBusiness();
            }
        }

        /// <summary>
        /// Called when [start data view model changed].
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void OnStartDataViewModelChanged(object sender, EventArgs<StartDataProperties> e)
        {
            switch (e.Argument)
            {
                // Marks depend on the start element and on its technology, so a change to either
                // rebuilds them.
                case StartDataProperties.StartElementKeyOrId:
                // other version: case StartDataProperties.KnittingTechnology: (no such property here)
                    this.UpdateRowRangeMarks();
                    break;
                case StartDataProperties.ColorKey:
                    this.YarnCalculationColorSelector?.SetSelectedKey(this.ItemViewModel.StartDataRefViewModel.ColorKey);
                    break;
            }
        }

        /// <summary>
        /// Updates the row range marks.
        /// </summary>
        private void UpdateRowRangeMarks()
        {
            var startKeOrId = this.ItemViewModel.StartDataRefViewModel.StartElementKeyOrId;
            if (!startKeOrId.IsEmpty)
            {
                IModuleData moduleData = null;
                var isKey = startKeOrId.IsKey;

                // The grouper is reset before every lookup so that one built for the previous
                // start element is never paired with the new start's mark table.
                this.rowRangeGrouper = null;

                if (isKey)
                {
                    var keyOrId = (UnionKeyOrId)startKeOrId.Key;
                    // Only module local view models carry module data. Any other result leaves
                    // moduleData null, and the id lookup below is tried instead.
                    if (this.ShapeCollectionViewModel.PatternProjectDataViewModel.RepositoryCollectionViewModel.GetKnittingActionItemViewModel(keyOrId) is IModuleLocalViewModel selectedKnittingItem)
                    {
                        moduleData = selectedKnittingItem.ModuleData;
                        // other version (no castoff module type, no knitting-both/one-bed regions here):
                        // if (moduleData.ModuleType == ModuleTypes.CastoffModule)
                        // {
                        //     // For a key start, the region follows the knitting technology stored
                        //     // on the start element itself. The id branch below uses the fabric
                        //     // piece's own technology instead.
                        //     var regionKind = startKeOrId.KnittingTechnology == KnittingTechnology.BothBeds ? ModuleRegionKind.KnittingBoth : ModuleRegionKind.KnittingOneBed;
                        //     // If the module has no region for that technology, no grouper is
                        //     // created and the mark list ends up empty.
                        //     var selectedKnittingRegionViewModel = selectedKnittingItem.RegionizedModuleViewModels.FirstOrDefault(itm => itm.RegionKind == regionKind);
                        //     if (selectedKnittingRegionViewModel != null)
                        //     {
                        //         this.rowRangeGrouper = DependencyInjectionFactory.GetInstance<IRowRangeGrouper>();
                        //         this.rowRangeGrouper.CreateRowRangeGroups(selectedKnittingRegionViewModel.RegionizedModule);
                        //     }
                        // }

                        // The table is taken for any module local start, castoff or not. Whether
                        // marks appear depends only on whether a grouper was built above.
                        this.RowRangeMarkTable = moduleData.TableRowRangeMark;
                    }
                }

                // This branch runs when the start is given as an id, or when a key did not resolve
                // to a module local view model. In that case the start is looked up again through
                // its id.
                if (moduleData == null)
                {
                    //// Filling projects or firmware element
                    var keyOrId = (UnionKeyOrId)startKeOrId.Id;
                    // Only repository module view models are handled here. Any other kind leaves
                    // the grouper null, so the list is cleared.
                    if (this.ShapeCollectionViewModel.PatternProjectDataViewModel.RepositoryCollectionViewModel.GetKnittingActionItemViewModel(keyOrId) is IModuleRepositoryViewModel fillingModuleViewModel)
                    {
                        // other version (no castoff module type, no knitting-both/one-bed regions here):
                        // if (fillingModuleViewModel.ModuleType == ModuleTypes.CastoffModule)
                        // {
                        //     // Firmware modules use groupers prebuilt in their cache rather than
                        //     // building new ones.
                        //     if (fillingModuleViewModel.IsFirmware)
                        //     {
                        //         var fillingModuleRowRangeGrouperCache = fillingModuleViewModel.RowRangeGrouperCache;
                        //         if (fillingModuleRowRangeGrouperCache != null)
                        //         {
                        //             // The piece's technology is used when the firmware module
                        //             // supports it. Otherwise the module's first listed technology
                        //             // picks the cached region.
                        //             if (fillingModuleViewModel.KnittingTechnologies.Contains(this.ItemViewModel.KnittingTechnology))
                        //             {
                        //                 var regionKind = this.ItemViewModel.KnittingTechnology == KnittingTechnology.BothBeds ? ModuleRegionKind.KnittingBoth : ModuleRegionKind.KnittingOneBed;
                        //                 this.rowRangeGrouper = fillingModuleRowRangeGrouperCache[regionKind];
                        //             }
                        //             else
                        //             {
                        //                 var regionKind = fillingModuleViewModel.KnittingTechnologies.FirstOrDefault() == KnittingTechnology.BothBeds ? ModuleRegionKind.KnittingBoth : ModuleRegionKind.KnittingOneBed;
                        //                 this.rowRangeGrouper = fillingModuleRowRangeGrouperCache[regionKind];
                        //             }
// 
                        //             // The cache may hold no grouper for the chosen region. The
                        //             // first region that does exist is then used, so a module with
                        //             // only one region still shows its marks.
                        //             if (this.rowRangeGrouper == null)
                        //             {
                        //                 var existingRegions = fillingModuleRowRangeGrouperCache.GetExistingRegions().ToList();
                        //                 if (existingRegions.Any())
                        //                 {
                        //                     this.rowRangeGrouper = fillingModuleRowRangeGrouperCache[existingRegions.First()];
                        //                 }
                        //             }
                        //         }
// 
                        //         //// Special handling for filling/firmware elements. Because of the firmware elements could be knittingBoth, but the fabric piece 
                        //         //// could be knittingOne only. In this case if only knittingBoth elements exists, no row range marks are available.
                        //         this.RowRangeMarkTable = TemplateRangeMarkTable;
                        //     }
                        //     else
                        //     {
                        //         // A non-firmware filling module has no grouper cache. Its
                        //         // regionized module is built here for the piece's technology, and
                        //         // a new grouper is made from it each time.
                        //         var moduleRegionHost = DependencyInjectionFactory.GetInstance<IModuleRegionHost>();
                        //         moduleRegionHost.Module = fillingModuleViewModel.ModuleData;
                        //         var regionZiedModuleRegion = moduleRegionHost.GetRegionizedModule(this.ItemViewModel.KnittingTechnology == KnittingTechnology.BothBeds ? ModuleRegionKind.KnittingBoth : ModuleRegionKind.KnittingOneBed);
                        //         this.rowRangeGrouper = DependencyInjectionFactory.GetInstance<IRowRangeGrouper>();
                        //         this.rowRangeGrouper.CreateRowRangeGroups(regionZiedModuleRegion);
                        //         // The mark table comes from the filling module's own data, not
                        //         // from the template used for firmware.
                        //         this.RowRangeMarkTable = moduleRegionHost.Module.TableRowRangeMark;
                        //     }
                        // }
                    }
                }
            }
            else
            {
                // An empty start element clears both the grouper and the table, so the list below
                // is emptied.
                this.rowRangeGrouper = null;
                this.RowRangeMarkTable = null;
            }

            // Marks are rebuilt only when both a grouper and a mark table exist. A table alone,
            // such as one set for a start module that is not a castoff module, still leaves the
            // list empty.
            if (this.rowRangeGrouper != null && this.RowRangeMarkTable != null)
            {
                // The list is cleared and refilled as a whole. Any group view models shown before
                // are replaced.
                this.CreateRowRangeItems();
            }
            else
            {
                this.StartRowRangeMarks.Clear();
            }
        }
    }
}
