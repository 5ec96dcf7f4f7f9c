/*
 * Holds the view model of one single shape: collections of child view models for lines, points,
 * marks, dimensions, anchors and knitting ranges, plus one selected-part collection per kind,
 * which the selection logic swaps as a whole. The constructor stores its arguments and opens a
 * bulk change. It then creates the shape-mark table dependent parts, the main shape line dependent
 * parts and the static parts, and closes the bulk change. After that it builds five stepping info
 * view models, each holding a back-reference to this instance, refreshes them, and attaches events
 * last. Most setters raise a property change. The selection setters skip only a repeated
 * assignment of the same instance. Moving VisualOffsetOfDrawingVisuals repositions the stepping
 * infos before notifying.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using GongSolutions.Wpf.DragDrop;
using JetBrains.Annotations;
using Phx.Components.Business;
using Phx.Components.Business.KRS.Calculation;
using Phx.Components.Data.PatternData.Markings;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Infrastructure.Selectable;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.GksViews.Common.Engine;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.KeyBindingCommands;
using Phx.Components.UI.GksViews.Common.ViewModels.FabricPiece;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Components.UI.GksViews.Common.ViewModels.SteppingInfos;
using Phx.Components.UI.GksViews.Common.Visuals;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.Style;
using Phx.Components.Visuals.ControlPoints;
using Phx.Components.Visuals.ControlPoints.StartModule;

namespace Phx.Components.UI.GksViews.Common.ViewModels.SingleShape
{
    public partial class GksSingleShapeViewModel : ViewModelBase, ISelectable, IActionRibbonCommands
    {
        #region Fields

        /// <summary>
        /// Lazily filled cache for the ribbon commands. Both ActionRibbonCommands_NLS and
        /// ActionRibbonCommands_GKS read and fill this one field.
        /// </summary>
        private IReadOnlyCollection<ActionRibbonCommand> actionRibbonCommands;

        /// <summary>
        /// Starts as an empty array, so bindings can enumerate it before the first assignment. The
        /// other fields initialized with Array.Empty behave the same way.
        /// </summary>
        private IReadOnlyCollection<AdditionalShapeElementViewModel> additionalShapeElementViewModels = Array.Empty<AdditionalShapeElementViewModel>();

        private IReadOnlyCollection<AnchorViewModelBase> anchorViewModels = Array.Empty<AnchorViewModelBase>();

        private BackgroundImageViewModel backgroundImageViewModel;

        private IReadOnlyCollection<ControlDimensionViewModel> controlDimensionViewModels;

        /// <summary>
        /// Backing value for CurrentSize. Size compares width and height by value, so the setter
        /// only notifies when one of the two differs.
        /// </summary>
        private Size currentSize;

        private IReadOnlyCollection<FreeShapeMarkViewModel> freeShapeMarkViewModels;

        private IReadOnlyCollection<GradingDimensionViewModel> gradingDimensionViewModels;

        private IReadOnlyCollection<GradingPointsGroupViewModel> gradingPointsGroupViewModels;

        /// <summary>
        /// Defaults to false, and the constructor clears it again through BeginBulkChange. Only the
        /// property setter changes it, and it raises a change on each real transition.
        /// </summary>
        private bool isBulkChangeFinished;

        private bool isSelected;

        private IReadOnlyCollection<KnittingRangePlacementViewModel> knittingRangePlacementViewModels;

        private IReadOnlyCollection<LineDependentShapeMarkViewModel> lineDependentShapeMarkViewModels;

        private IReadOnlyCollection<MainShapeLinePointViewModel> mainShapeLinePointViewModelsOfAllShapeElements;

        private IReadOnlyCollection<MainShapeLineViewModel> mainShapeLineViewModelsOfAllShapeElements;

        private IReadOnlyCollection<MainShapeLineViewModel> mainShapeLineViewModelsOfBody;

        private IReadOnlyCollection<MainShapeLineViewModel> mainShapeLineViewModelsOfStartup;

        private OriginPointSymmetryAxisViewModel originPointSymmetryAxisViewModel;

        private IReadOnlyCollection<OriginShapeMarkViewModelBase> originShapeMarkViewModels = Array.Empty<OriginShapeMarkViewModelBase>();

        /// <summary>
        /// Selection state is kept per part kind. Each of these fields is replaced as a whole
        /// through its property setter rather than edited in place, so the reference check in the
        /// setters sees every new selection.
        /// </summary>
        private IReadOnlyCollection<SingleShapePartViewModel> selectedAdditionalShapeElementViewModels = Array.Empty<SingleShapePartViewModel>();

        private IReadOnlyCollection<SingleShapePartViewModel> selectedAnchorViewModels = Array.Empty<SingleShapePartViewModel>();

        private IReadOnlyCollection<SingleShapePartViewModel> selectedControlDimensionViewModels = Array.Empty<SingleShapePartViewModel>();

        private IReadOnlyCollection<SingleShapePartViewModel> selectedGradingDimensionViewModels = Array.Empty<SingleShapePartViewModel>();

        /// <summary>
        /// Declared as IEnumerable rather than a collection, so a deferred query assigned here is
        /// evaluated again on every enumeration.
        /// </summary>
        private IEnumerable<SingleShapePartViewModel> selectedGradingPointsGroupsViewModels = Array.Empty<SingleShapePartViewModel>();

        private IReadOnlyCollection<SingleShapePartViewModel> selectedKnittingRangeViewModels;

        private IReadOnlyCollection<SingleShapePartViewModel> selectedLineDependentShapeMarkViewModels;

        private IReadOnlyCollection<SingleShapePartViewModel> selectedMainLineViewModels;

        private IReadOnlyCollection<SingleShapePartViewModel> selectedOriginOrFreeShapeMarkViewModels = Array.Empty<SingleShapePartViewModel>();

        private IReadOnlyCollection<SingleShapePartViewModel> selectedShapeLinePointViewModels;

        private IReadOnlyCollection<SingleShapePartViewModel> selectedSteppingInfoViewModels = Array.Empty<SingleShapePartViewModel>();

        /// <summary>
        /// Defaults to a Thickness of zero on all four sides until the setter is first used.
        /// </summary>
        private Thickness singleShapeThickness;

        /// <summary>
        /// The tolerance (cm) within which a new thickness counts as the same position; the GKS
        /// views compare cm positions with 0.001 elsewhere (GradingDimension, the offset editors).
        /// </summary>
        private const double MinimalValue = 0.001;

        private StartModuleViewModel startModuleViewModel;

        private DrawingBrush startupContourBackgroundBrush;

        private SteppingInfoKnittingRangePlacementsViewModel steppingInfoKnittingRangePlacementsViewModel;

        private IReadOnlyCollection<StitchDensityTransitionViewModel> stitchDensityTransitionViewModels;

        /// <summary>
        /// Because the field is typed as an interface, the == comparison in its setter is a
        /// reference comparison.
        /// </summary>
        private IReadOnlyCollection<ContourGeometry> stitchRasterContours;

        private VerticalReferencePointViewModel verticalReferencePointViewModel;

        /// <summary>
        /// Offset applied to the drawing visuals. Changing it through its property also moves the
        /// stepping infos.
        /// </summary>
        private Point visualOffsetOfDrawingVisuals;

        /// <summary>
        /// Offset that aligns the current size with the active size. The default Point (0, 0) means
        /// no shift.
        /// </summary>
        private Point visualOffsetToActiveSize;

        #endregion

        /// <param name="gksViewViewModelBase"></param>
        /// <param name="gksFabricPieceViewModel">can be null (if not selected)</param>
        /// <param name="singleShapeDataViewModel"></param>
        /// <param name="isSingleShapeForActiveSize"></param>
        public GksSingleShapeViewModel([NotNull] GksViewViewModelBase gksViewViewModelBase, GksFabricPieceViewModel gksFabricPieceViewModel,
            ISingleShapeDataViewModel singleShapeDataViewModel, bool isSingleShapeForActiveSize)
        {
            // Resolved first, from the dependency injection container, so the property is already
            // set before any part view model is created below.
            GlobalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();

            // The arguments are stored before the Create and Init calls below, which run on this
            // instance after these assignments.
            GksViewViewModelBase = gksViewViewModelBase;
            GksFabricPieceViewModel = gksFabricPieceViewModel;
            SingleShapeDataViewModel = singleShapeDataViewModel;
            IsSingleShapeForActiveSize = isSingleShapeForActiveSize;

            // Clears IsBulkChangeFinished, so the three creation steps below run inside an open
            // bulk change that EndBulkChange closes afterwards.
            BeginBulkChange();

            // The three creation steps run in this fixed order: shape-mark table dependent parts,
            // then main shape line dependent parts, then the static parts.
            CreateShapeMarkTableDependantViewModels();

            CreateMainShapeLineDependentViewModels();

            InitStaticSingleShapePartViewModels();

            EndBulkChange();

            // The stepping info view models are created only after the bulk change is closed, and
            // each receives this instance as its owner.
            SteppingInfoContoursViewModel = new SteppingInfoContoursViewModel(this);
            SteppingInfoKnittingRangePlacementsViewModel = new SteppingInfoKnittingRangePlacementsViewModel(this);
            SteppingInfoShapeMarksViewModel = new SteppingInfoShapeMarksViewModel(this);
            SteppingInfoSummaryViewModel = new SteppingInfoSummaryViewModel(this);
            SteppingInfoStartViewModel = new SteppingInfoStartViewModel(this);

            // Runs once all five stepping info properties have been assigned.
            UpdateAllSteppingInfoViewModels();

            // Events are attached last, after every part and stepping info view model has been
            // created and refreshed.
            AttachEvents();
        }

        #region Properties

        /// <summary>
        /// This is only for selection and view-performance, but does not need to be threadsafe.
        /// </summary>
        public IGlobalStatus GlobalStatus { get; }

        /// <summary>
        /// Built on first read from CreateActionCommands_NLS and then cached. If the cached list is
        /// null or empty, it is rebuilt on the next read, so a creator returning no commands runs
        /// on every read. The cache field is shared with ActionRibbonCommands_GKS, so whichever
        /// getter fills it first decides the list both return.
        /// </summary>
        public IReadOnlyCollection<ActionRibbonCommand> ActionRibbonCommands_NLS
        {
            get
            {
                if (this.actionRibbonCommands == null || !this.actionRibbonCommands.Any())
                {
                    // ToList materializes the sequence once, so later reads get the same command
                    // objects instead of new ones.
                    this.actionRibbonCommands = CreateActionCommands_NLS().ToList();
                }
                return this.actionRibbonCommands;
            }
        }

        /// <summary>
        /// WPF Code Model only
        /// </summary>
        public IReadOnlyCollection<AdditionalShapeElementViewModel> AdditionalShapeElementViewModels
        {
            get { return this.additionalShapeElementViewModels; }
            set
            {
                // Only a reference check. Assigning a new collection with the same items still
                // raises a change, while changing the stored collection in place raises none.
                if (ReferenceEquals(this.additionalShapeElementViewModels, value))
                {
                    return;
                }

                this.additionalShapeElementViewModels = value;
                OnAutoPropertyChanged();
            }
        }

        public IReadOnlyCollection<AnchorViewModelBase> AnchorViewModels
        {
            get { return this.anchorViewModels; }
            set
            {
                if (ReferenceEquals(this.anchorViewModels, value))
                {
                    return;
                }

                this.anchorViewModels = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Either for active or selected Size, dependent on Settings.GksMainViewBackgroundImageKind
        /// </summary>
        public BackgroundImageViewModel BackgroundImageViewModel
        {
            get { return this.backgroundImageViewModel; }
            set
            {
                // Uses == on the class type. Unless that type overloads the operator, this is a
                // reference comparison, so a new instance always notifies.
                if (this.backgroundImageViewModel == value)
                {
                    return;
                }

                this.backgroundImageViewModel = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// The private setter raises no change notification, so a new geometry is only seen by code
        /// that reads the property again.
        /// </summary>
        public StreamGeometry BodyGeometry { get; private set; }

        public IReadOnlyCollection<ControlDimensionViewModel> ControlDimensionViewModels
        {
            get { return controlDimensionViewModels; }
            private set
            {
                // No equality check, as in the other collection setters without one below. Every
                // assignment raises a change, even when the same collection is passed again.
                controlDimensionViewModels = value;
                OnAutoPropertyChanged();
            }
        }

        public Size CurrentSize
        {
            get { return currentSize; }
            private set
            {
                // Compares through the getter. Size equality is by value, so replacing a 10 x 20
                // size with a new 10 x 20 size raises nothing.
                if (CurrentSize != value)
                {
                    currentSize = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public IReadOnlyCollection<FreeShapeMarkViewModel> FreeShapeMarkViewModels
        {
            get { return freeShapeMarkViewModels; }
            private set
            {
                freeShapeMarkViewModels = value;
                OnAutoPropertyChanged();
            }
        }

        [CanBeNull]
        public GksFabricPieceViewModel GksFabricPieceViewModel { get; }

        public GksViewViewModelBase GksViewViewModelBase { get; }

        public IReadOnlyCollection<GradingDimensionViewModel> GradingDimensionViewModels
        {
            get { return gradingDimensionViewModels; }
            private set
            {
                gradingDimensionViewModels = value;
                OnAutoPropertyChanged();
            }
        }

        public IReadOnlyCollection<GradingPointsGroupViewModel> GradingPointsGroupViewModels
        {
            get { return gradingPointsGroupViewModels; }
            private set
            {
                gradingPointsGroupViewModels = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Single Shape can also be added and change before bulk change is finished, but when set to true everything is a more recent.
        /// </summary>
        public bool IsBulkChangeFinished
        {
            get { return isBulkChangeFinished; }
            private set
            {
                // Only a real transition notifies, so calling BeginBulkChange while the flag is
                // already false raises no second change.
                if (isBulkChangeFinished == value)
                {
                    return;
                }

                isBulkChangeFinished = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Set once from the constructor argument and read-only afterwards.
        /// </summary>
        public bool IsSingleShapeForActiveSize { get; }

        public IReadOnlyCollection<KnittingRangePlacementViewModel> KnittingRangePlacementViewModels
        {
            get { return knittingRangePlacementViewModels; }
            private set
            {
                knittingRangePlacementViewModels = value;
                OnAutoPropertyChanged();
            }
        }

        public IReadOnlyCollection<LineDependentShapeMarkViewModel> LineDependentShapeMarkViewModels
        {
            get { return lineDependentShapeMarkViewModels; }
            set
            {
                // This public setter has no equality check, so every assignment raises a change.
                lineDependentShapeMarkViewModels = value;
                OnAutoPropertyChanged();
            }
        }

        public IReadOnlyCollection<MainShapeLinePointViewModel> MainShapeLinePointViewModelsOfAllShapeElements
        {
            get { return mainShapeLinePointViewModelsOfAllShapeElements; }
            private set
            {
                mainShapeLinePointViewModelsOfAllShapeElements = value;
                OnAutoPropertyChanged();
            }
        }

        public IReadOnlyCollection<MainShapeLineViewModel> MainShapeLineViewModelsOfAllShapeElements
        {
            get { return mainShapeLineViewModelsOfAllShapeElements; }
            set
            {
                // Like the line dependent marks, this public setter notifies on every assignment,
                // even with the same instance.
                mainShapeLineViewModelsOfAllShapeElements = value;
                OnAutoPropertyChanged();
            }
        }

        public IReadOnlyCollection<MainShapeLineViewModel> MainShapeLineViewModelsOfBody
        {
            get { return mainShapeLineViewModelsOfBody; }
            private set
            {
                mainShapeLineViewModelsOfBody = value;
                OnAutoPropertyChanged();
            }
        }

        public IReadOnlyCollection<MainShapeLineViewModel> MainShapeLineViewModelsOfStartup
        {
            get { return mainShapeLineViewModelsOfStartup; }
            private set
            {
                mainShapeLineViewModelsOfStartup = value;
                OnAutoPropertyChanged();
            }
        }

        public OriginPointSymmetryAxisViewModel OriginPointSymmetryAxisViewModel
        {
            get { return originPointSymmetryAxisViewModel; }
            set
            {
                // No equality check: assigning the same axis view model again still raises a
                // change.
                originPointSymmetryAxisViewModel = value;
                OnAutoPropertyChanged();
            }
        }

        public IReadOnlyCollection<OriginShapeMarkViewModelBase> OriginShapeMarkViewModels
        {
            get { return this.originShapeMarkViewModels; }
            set
            {
                // Calls Equals on the stored collection. Unless the runtime collection type
                // overrides Equals, this is reference equality, like the ReferenceEquals checks of
                // the neighbouring setters.
                if (this.originShapeMarkViewModels.Equals(value))
                {
                    return;
                }

                this.originShapeMarkViewModels = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Read through to the fabric piece view model on every access; the angle is not cached
        /// here.
        /// </summary>
        public int RotationAngle => SingleShapeDataViewModel.FabricPieceViewModel.RotationAngle;

        /// <summary>
        /// Additionally Selected ViewModels based on a click on noPick-Controlpoint 
        /// (not by RubberBandSelection)
        /// </summary>
        [NotNull]
        public IReadOnlyCollection<SingleShapePartViewModel> SelectedAdditionalShapeElementViewModels
        {
            get { return selectedAdditionalShapeElementViewModels; }
            set
            {
                if (ReferenceEquals(selectedAdditionalShapeElementViewModels, value))
                {
                    return;
                }

                selectedAdditionalShapeElementViewModels = value;
                OnAutoPropertyChanged();
            }
        }

        [NotNull]
        public IReadOnlyCollection<SingleShapePartViewModel> SelectedAnchorViewModels
        {
            get { return selectedAnchorViewModels; }
            set
            {
                if (ReferenceEquals(selectedAnchorViewModels, value))
                {
                    return;
                }

                selectedAnchorViewModels = value;
                OnAutoPropertyChanged();
            }
        }

        [NotNull]
        public IReadOnlyCollection<SingleShapePartViewModel> SelectedControlDimensionViewModels
        {
            get { return selectedControlDimensionViewModels; }
            set
            {
                if (ReferenceEquals(selectedControlDimensionViewModels, value))
                {
                    return;
                }

                selectedControlDimensionViewModels = value;
                OnAutoPropertyChanged();
            }
        }

        [NotNull]
        public IReadOnlyCollection<SingleShapePartViewModel> SelectedGradingDimensionViewModels
        {
            get { return selectedGradingDimensionViewModels; }
            set
            {
                if (ReferenceEquals(selectedGradingDimensionViewModels, value))
                {
                    return;
                }

                selectedGradingDimensionViewModels = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Always: it is automatically set together with SelectedGradingPointViewModels, 
        /// Additional (Markup) dimensions will be added (non directly, with own viewModels) 
        /// for violating point-pairings as a group, because two points in the same group 
        /// must not be switched during drag and drop.
        /// </summary>
        [NotNull]
        public IEnumerable<SingleShapePartViewModel> SelectedGradingPointsGroupsViewModels
        {
            get { return selectedGradingPointsGroupsViewModels; }
            set
            {
                // The same reference rule as the collection setters: a freshly built query over an
                // unchanged group selection still counts as a change.
                if (ReferenceEquals(selectedGradingPointsGroupsViewModels, value))
                {
                    return;
                }
                selectedGradingPointsGroupsViewModels = value;
                OnAutoPropertyChanged();
            }
        }

        [NotNull]
        public IReadOnlyCollection<SingleShapePartViewModel> SelectedKnittingRangeViewModels
        {
            get { return selectedKnittingRangeViewModels; }
            set
            {
                if (ReferenceEquals(selectedKnittingRangeViewModels, value))
                {
                    return;
                }

                selectedKnittingRangeViewModels = value;
                OnAutoPropertyChanged();
            }
        }

        [NotNull]
        public IReadOnlyCollection<SingleShapePartViewModel> SelectedLineDependentShapeMarkViewModels
        {
            get { return selectedLineDependentShapeMarkViewModels; }
            set
            {
                if (ReferenceEquals(selectedLineDependentShapeMarkViewModels, value))
                {
                    return;
                }

                selectedLineDependentShapeMarkViewModels = value;
                OnAutoPropertyChanged();
            }
        }

        [NotNull]
        public IReadOnlyCollection<SingleShapePartViewModel> SelectedMainLineViewModels
        {
            get { return selectedMainLineViewModels; }
            set
            {
                if (ReferenceEquals(selectedMainLineViewModels, value))
                {
                    return;
                }

                // The change is raised first and UpdateSelectedShapeLinesInfo runs afterwards.
                // Assigning the same instance again skips both.
                selectedMainLineViewModels = value;
                OnAutoPropertyChanged();

                // Only this selection setter triggers a follow-up update. The other selection
                // setters only store the value and notify.
                UpdateSelectedShapeLinesInfo();
            }
        }

        [NotNull]
        public IReadOnlyCollection<SingleShapePartViewModel> SelectedOriginOrFreeShapeMarkViewModels
        {
            get { return selectedOriginOrFreeShapeMarkViewModels; }
            set
            {
                if (ReferenceEquals(selectedOriginOrFreeShapeMarkViewModels, value))
                {
                    return;
                }

                selectedOriginOrFreeShapeMarkViewModels = value;
                OnAutoPropertyChanged();
            }
        }

        [NotNull]
        public IReadOnlyCollection<SingleShapePartViewModel> SelectedShapeLinePointViewModels
        {
            get { return selectedShapeLinePointViewModels; }
            set
            {
                if (ReferenceEquals(selectedShapeLinePointViewModels, value))
                {
                    return;
                }

                selectedShapeLinePointViewModels = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Selected SteppingInfo ViewModels based on a click on a Start, Summary or ShapeMark
        /// </summary>
        [NotNull]
        public IReadOnlyCollection<SingleShapePartViewModel> SelectedSteppingInfoViewModels
        {
            get { return selectedSteppingInfoViewModels; }
            set
            {
                if (ReferenceEquals(selectedSteppingInfoViewModels, value))
                {
                    return;
                }

                selectedSteppingInfoViewModels = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Forwards to the data view model on every read, so it always returns the shape that view
        /// model currently holds.
        /// </summary>
        public ISingleShapeData SingleShape => SingleShapeDataViewModel.SingleShape;

        public ISingleShapeDataViewModel SingleShapeDataViewModel { get; }

        public Thickness SingleShapeThickness
        {
            get { return singleShapeThickness; }
            set
            {
                // The new thickness is ignored when all four sides equal the stored thickness.
                // Any differing side is stored and raises a change.
                if (singleShapeThickness == value)
                {
                    return;
                }

                singleShapeThickness = value;
                OnAutoPropertyChanged();
            }
        }

        public StartModuleViewModel StartModuleViewModel
        {
            get { return startModuleViewModel; }
            set
            {
                if (ReferenceEquals(startModuleViewModel, value))
                {
                    return;
                }

                startModuleViewModel = value;
                OnAutoPropertyChanged();
            }
        }

        public DrawingBrush StartupContourBackgroundBrush
        {
            get { return startupContourBackgroundBrush; }
            private set
            {
                startupContourBackgroundBrush = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Get-only, so it is assigned once in the constructor and can't be replaced afterwards.
        /// </summary>
        public SteppingInfoContoursViewModel SteppingInfoContoursViewModel { get; }

        public SteppingInfoKnittingRangePlacementsViewModel SteppingInfoKnittingRangePlacementsViewModel
        {
            get { return steppingInfoKnittingRangePlacementsViewModel; }
            set
            {
                // Uses == on the view model type, so unless that type overloads the operator, only
                // a different instance raises a change.
                if (steppingInfoKnittingRangePlacementsViewModel == value)
                {
                    return;
                }

                steppingInfoKnittingRangePlacementsViewModel = value;
                OnAutoPropertyChanged();
            }
        }

        public SteppingInfoShapeMarksViewModel SteppingInfoShapeMarksViewModel { get; }

        /// <summary>
        /// Plain auto-properties: replacing either one raises no property change, unlike the
        /// knitting range placements property above.
        /// </summary>
        public SteppingInfoStartViewModel SteppingInfoStartViewModel { get; set; }

        /// <summary>
        /// Typed as the text base class, while the constructor assigns a
        /// SteppingInfoSummaryViewModel to it.
        /// </summary>
        public SteppingInfoTextViewModelBase SteppingInfoSummaryViewModel { get; set; }

        public IReadOnlyCollection<StitchDensityTransitionViewModel> StitchDensityTransitionViewModels
        {
            get { return stitchDensityTransitionViewModels; }
            private set
            {
                // No equality check, so every assignment of transitions notifies the view.
                stitchDensityTransitionViewModels = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// The node of contours are created by some needing some algorithms, but they do not really
        /// have to be a member of C#-Code-Behind-view-model (this is no MVVM). However as a class
        /// the member is more convenient than a property. Anyhow they need reset when default shape
        /// gets updated, so the best place is here.
        /// </summary>
        public IReadOnlyCollection<ContourGeometry> StitchRasterContours
        {
            get { return stitchRasterContours; }
            set
            {
                // The property type is an interface, so == is reference equality. A new contour
                // collection always notifies, even if its geometries match the old ones.
                if (stitchRasterContours == value)
                {
                    return;
                }

                stitchRasterContours = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Plain auto-property: setting it raises no property change and runs no other code in this
        /// class.
        /// </summary>
        public UpdateKindAfterTransaction UpdateKindAfterTransaction { get; set; }

        /// <summary>
        /// Dependent on Settings.GksMainViewVerticalReferencePointKind
        /// </summary>
        public VerticalReferencePointViewModel VerticalReferencePointViewModel
        {
            get { return verticalReferencePointViewModel; }
            set
            {
                // No equality check: assigning the same instance still raises a change.
                verticalReferencePointViewModel = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// for Bulk Change ShapeSizeCollection.Transaction -> 
        /// this visual offset can only be calculated after graph calculation has been done,
        /// because it is dependent on the shape and spacing of shape enlargement
        /// </summary>
        /// <remarks>
        /// If there are ShapeElements or deviating SpacingType for specific fabricPieces, 
        /// the visual offset is not constant. This case let one ChangedParameters from 
        /// ShapeSizeCollection.Transaction.CommitChangesNow for this purpose until the new
        /// GraphCalculationResults are available
        /// </remarks>
        public Point VisualOffsetOfDrawingVisuals
        {
            get { return visualOffsetOfDrawingVisuals; }
            internal set
            {
                if (visualOffsetOfDrawingVisuals == value)
                {
                    return;
                }

                // The field is stored before RecalculateSteppingInfosPosition runs, so the
                // recalculation happens with the new offset already in place. The property change
                // is raised only after the stepping infos have been moved.
                visualOffsetOfDrawingVisuals = value;
                RecalculateSteppingInfosPosition();

                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// visual offset to align current size to active size (if there are different)
        /// </summary>
        /// <remarks>
        /// Updating this offset is binded to CurrentSize und ActiveSize changed,
        /// so the DrawingVisuals can be updated at this early events
        /// </remarks>
        public Point VisualOffsetToActiveSize
        {
            get { return visualOffsetToActiveSize; }
            set
            {
                // Point equality compares X and Y by value, so setting a new (0, 5) over a stored
                // (0, 5) raises nothing.
                if (visualOffsetToActiveSize == value)
                {
                    return;
                }

                visualOffsetToActiveSize = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Can be set from anywhere in the assembly, while the minimum below can only be set from
        /// this class. Neither property raises a change.
        /// </summary>
        internal Point MaxShapeLinePointPositionInCm { get; set; }

        internal Point MinShapeLinePointPositionInCm { get; private set; }

        public IReadOnlyCollection<ActionRibbonCommand> ActionRibbonCommands_GKS
        {
            get
            {
                // Same lazy cache as ActionRibbonCommands_NLS. CreateActionCommands_GKS runs only
                // when the shared field is null or empty, so an already filled list is returned
                // unchanged.
                if (actionRibbonCommands == null || !actionRibbonCommands.Any())
                {
                    actionRibbonCommands = CreateActionCommands_GKS().ToList();
                }
                return actionRibbonCommands;
            }
        }

        /// <summary>
        /// SingleShape is marked/"copied" for create bulk-changes in other GridData, but without creating 
        /// undo/redo steps or displaying to main tab.
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                // Compares through the getter, so only a real change stores the new value and
                // notifies.
                if (IsSelected != value)
                {
                    isSelected = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Opens a bulk change by clearing IsBulkChangeFinished. A call while a bulk change is
        /// already open changes nothing and raises no notification, because the setter ignores a
        /// false-to-false change.
        /// </summary>
        public void BeginBulkChange()
        {
            IsBulkChangeFinished = false; //true is added on ShapeSizeCollection's BulkChange: EndBulkChange()
        }

        #endregion
    }
}
