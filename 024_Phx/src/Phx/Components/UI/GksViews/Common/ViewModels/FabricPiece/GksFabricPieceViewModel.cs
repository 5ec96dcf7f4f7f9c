using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Infrastructure.Selectable;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.Dialogs.Shape.CompoundFabricPieces;
using Phx.Components.UI.Dialogs.Shape.FabricPieceProperties;
using Phx.Components.UI.GksViews.Common.Extensions;
using Phx.Components.UI.GksViews.Common.Selection;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
using Phx.Extensions;
using Phx.Extensions.UI;

namespace Phx.Components.UI.GksViews.Common.ViewModels.FabricPiece
{
    /// <inheritdoc cref="BaseClasses.ViewModelBase" />
    /// <inheritdoc cref="ISelectable" />
    public sealed class GksFabricPieceViewModel : ResizeRotateViewModelBase, ISelectable
    {
        /// <summary>
        /// Handlers of RepositionRequestHandler are kept in this WeakEvent rather than in a
        /// delegate field. The add and remove accessors go through it.
        /// </summary>
        private readonly WeakEvent repositionRequestWeakEvent = new WeakEvent($"{nameof(GksFabricPieceViewModel)}.{nameof(repositionRequestWeakEvent)}");

        #region Fields

        private ActionRibbonCommand combineFabricPieceCommand;
        private string debugOutput;
        private Point fabricPieceContainerOffset;
        private IReadOnlyCollection<GksSingleShapeViewModel> gksSingleShapeViewModels;
        private bool isRenamingTextBlockInEditMode;
        private bool isSelected;
        private ActionRibbonCommand minimizeFabricPieceCommand;
        private ActionRibbonCommand renameFabricPieceCommand;
        private ActionRibbonCommand showFabricPiecePropertiesDialogCommand;
        private Size size;
        private double zoom;

        #endregion Fields


        #region Constructor

        /// <inheritdoc />
        public GksFabricPieceViewModel(ITableItemFabricPieceViewModel tableItemFabricPieceViewModel, double zoom, SelectionService mixedItemSelectionService, bool isDebugShowDebugOutput)
        {
            // The metadata DataChanged handler is not attached here because no single shapes exist
            // yet. RepositionFabricPiece attaches it once GksSingleShapeViewModels is set.
            TableItemFabricPieceViewModel = tableItemFabricPieceViewModel;
            // Zoom ignores values within 0.1 of the current one, and the field starts at 0. So a
            // constructor value below 0.1 leaves Zoom at 0.
            Zoom = zoom;
            // NegatedAngle starts as the stored rotation angle and is refreshed from it whenever
            // RotationAngle changes.
            NegatedAngle = TableItemFabricPieceViewModel.RotationAngle;
            MixedItemSelectionService = mixedItemSelectionService;
            IsDebugShowDebugOutput = isDebugShowDebugOutput;
            GksFabricPieceViewSettings = new GksFabricPieceViewSettingsViewModel();
            AttachEvents();
        }

        #endregion Constructor


        #region Properties

        /// <summary>
        /// Gets the singleShape which is always defined by the current button of the <see cref="GksViews.Common.ViewModels.SingleShape.GksSingleShapeViewModel.GksViewViewModelBase"/>
        /// in <see cref="GksViews.Common.ViewModels.SingleShape.GksSingleShapeViewModel"/>
        /// </summary>
        /// <returns></returns>
        public GksSingleShapeViewModel ActiveGksSingleShapeViewModel => GksSingleShapeViewModels?.First(item => item.IsSingleShapeForActiveSize);

        /// <summary>
        /// Gets the actiPro ribbon command for <see cref="Side.SideNeededHelper.CombineFabricPieceCommand"/>
        /// </summary>
        /// <returns>Gets the command or sets the command</returns>
        public ActionRibbonCommand CombineFabricPieceCommand =>
            combineFabricPieceCommand ?? (combineFabricPieceCommand = new ActionRibbonCommand(CombineFabricPieceCommand_Executed, CombineFabricPieceCommand_CanExecute).Set(ActionRibbonCommandInitializer.InitAsCombineFabricPieceCommand));

        /// <summary>
        /// Gets or sets the output data for debugging
        /// </summary>
        /// <returns>Gets the text information or sets the text information</returns>
        public string DebugOutput
        {
            get => debugOutput;
            set
            {
                // While debug output is off, assignments are dropped and the previous text stays.
                if (!IsDebugShowDebugOutput)
                    return;

                debugOutput = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the offset to begin with <see cref="Actipro.Wpf.Controls.Diagramming.DiagramControl"/> x- and y-coordinates.
        /// </summary>
        /// <remarks>
        /// It distinguishes the size of all considered <see cref="GksViews.Common.ViewModels.SingleShape.GksSingleShapeViewModel"/>
        /// which were added to <see cref="GksSingleShapeViewModels"/>.
        /// </remarks>
        /// <returns>Gets the offset or sets the offset</returns>
        public Point FabricPieceContainerOffset
        {
            get => fabricPieceContainerOffset;
            private set
            {
                if (FabricPieceContainerOffset == value)
                    return;

                fabricPieceContainerOffset = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the title of the active <see cref="TableItemFabricPieceViewModel"/> instance
        /// </summary>
        /// <returns>Gets the title or sets the title</returns>
        public string FabricPieceTitle
        {
            get => TableItemFabricPieceViewModel.Name;
            set
            {
                // Equal names return early. For any other value the change is still raised even
                // when validation rejects it, so the bound editor rereads the unchanged name.
                if (value == TableItemFabricPieceViewModel.Name)
                    return;

                // First set domain model
                if (TableItemFabricPieceViewModel.NameValidation.Validate(value) == ErrorState.None)
                {
                    // The domain name is written before the transaction opens, so
                    // UpdateFabricPieceProperty sees the new name. A rejected name skips both
                    // steps.
                    TableItemFabricPieceViewModel.Name = value;

                    // Second: apply title changes to GksViewModel.
                    using (var transactionUnit = new TransactionUnit(TransactionId.FabricPieceRename))
                    {
                        // Without a ShapingBusiness the transaction opens and closes with no
                        // update.
                        ActiveGksSingleShapeViewModel.GksViewViewModelBase.ShapingBusiness?.FabricPieceBusiness.UpdateFabricPieceProperty(TableItemFabricPieceViewModel, TableItemRefFabricPieceProperties.Name);
                    }
                }

                // Force sync UI.
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the expander info settings for an active <see cref="GksFabricPieceViewModel"/>
        /// </summary>
        /// <returns>Gets the view settings or sets the view settings</returns>
        public GksFabricPieceViewSettingsViewModel GksFabricPieceViewSettings { get; set; }

        /// <summary>
        /// Gets or sets <see cref="ViewModels.SingleShape.GksSingleShapeViewModel"/>
        /// instance which defines current <see cref="ITableItemFabricPieceViewModel"/> of <see cref="GksFabricPieceViewModel"/>
        /// </summary>
        /// <remarks>
        /// This is everytime a collection with a count of one. That's because
        /// <see cref="GksViews.Common.ViewModels.SingleShape.GksSingleShapeViewModel.GksViewViewModelBase"/>.<see cref="GksViewViewModelBase.SelectedItem"/>.<see cref="GksViewViewModelBase.IsFabricPieceItemButtonSelected"/> is turned off or on.
        /// </remarks>
        /// <returns>Gets a collection or sets a collection of type <see cref="ViewModels.SingleShape.GksSingleShapeViewModel"/></returns>
        public IReadOnlyCollection<GksSingleShapeViewModel> GksSingleShapeViewModels
        {
            get => gksSingleShapeViewModels;
            set
            {
                // Only a different collection instance triggers the reposition. Changes inside the
                // same instance are not seen here.
                if (ReferenceEquals(gksSingleShapeViewModels, value))
                    return;

                // The new collection must hold an item with IsSingleShapeForActiveSize.
                // RepositionFabricPiece reads ActiveGksSingleShapeViewModel, whose First throws
                // when nothing matches.
                gksSingleShapeViewModels = value;
                OnAutoPropertyChanged();
                // Runs after the assignment because it reads the active shape of the new
                // collection.
                RepositionFabricPiece();
            }
        }

        /// <summary>
        /// Gets or sets whether <see cref="DebugOutput"/> accepts and shows debug output
        /// </summary>
        /// <returns>Gets true or false. Sets true or false</returns>
        public bool IsDebugShowDebugOutput { get; set; }

        /// <summary>
        /// Gets or sets this <see cref="TextBlock"/> is in edit mode.
        /// </summary>
        public bool IsRenamingTextBlockInEditMode
        {
            get => isRenamingTextBlockInEditMode;
            set
            {
                if (isRenamingTextBlockInEditMode == value)
                    return;

                isRenamingTextBlockInEditMode = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the actiPro ribbon command for <see cref="Side.SideNeededHelper.MinizeFabricPieceCommand"/>
        /// </summary>
        /// <returns>Gets the command or sets the command</returns>
        public ActionRibbonCommand MinimizeFabricPieceCommand =>
            minimizeFabricPieceCommand ?? (minimizeFabricPieceCommand = new ActionRibbonCommand(MinimizeFabricPieceCommand_Executed).Set(ActionRibbonCommandInitializer.InitAsHideFabricPieceCommand));

        /// <summary>
        /// Gets the actiPro ribbon command for <see cref="Side.SideNeededHelper.RenameFabricPieceCommand"/>
        /// </summary>
        /// <returns>Gets the command or sets the command</returns>
        public ActionRibbonCommand RenameFabricPieceCommand =>
            renameFabricPieceCommand ?? (renameFabricPieceCommand = new ActionRibbonCommand(() => { IsRenamingTextBlockInEditMode = true; }).Set(ActionRibbonCommandInitializer.InitAsRenameFabricPieceCommand));

        /// <summary>
        /// Gets the actiPro ribbon command for <see cref="Side.SideNeededHelper.ShowFabricPiecePropertiesDialogCommand"/>
        /// </summary>
        /// <returns>Gets the command or sets the command</returns>
        public ActionRibbonCommand ShowFabricPiecePropertiesDialogCommand =>
            showFabricPiecePropertiesDialogCommand ?? (showFabricPiecePropertiesDialogCommand = new ActionRibbonCommand(ShowFabricPiecePropertiesDialogCommand_Executed).Set(ActionRibbonCommandInitializer.InitAsShowFabricPiecePropertiesDialogCommand));

        /// <summary>
        /// Gets the size of <see cref="FabricPieceContainerOffset"/>
        /// </summary>
        /// <remarks>
        /// The size will be fed from <see cref="FabricPieceContainerOffset"/>
        /// </remarks>
        /// <returns>Gets the size or sets the size</returns>
        public Size Size
        {
            get => size;
            set
            {
                if (Size == value)
                    return;

                size = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets <see cref="ITableItemFabricPieceViewModel"/> of <see cref="GksFabricPieceViewModel"/>
        /// </summary>
        /// <returns>Gets a view model instance</returns>
        public ITableItemFabricPieceViewModel TableItemFabricPieceViewModel { get; }

        /// <summary>
        /// Gets or sets zoom factor for using by grading.
        /// The zoom property is used from <see cref="ViewModelFactory.PatternProject.TableRepositories.GradingView.IGradingViewRepository"/>
        /// </summary>
        /// <returns>Gets the current zoom factor or sets the current zoom factor.</returns>
        public double Zoom
        {
            get => zoom;
            set
            {
                // Changes smaller than 0.1 are ignored. Going from 1.0 to 1.05 neither notifies
                // nor recalculates stepping infos, while 1.0 to 1.2 does both.
                if (Math.Abs(zoom - value) < 0.1)
                    return;

                zoom = value;
                OnAutoPropertyChanged();

                // Null-conditional because the constructor sets Zoom before any single shapes
                // exist.
                ActiveGksSingleShapeViewModel?.RecalculateSteppingInfosPosition();
            }
        }

        SelectionService MixedItemSelectionService { get; }

        #endregion Properties


        #region ISelectable Implementation

        /// <summary>
        /// Gets or sets <see cref="TableItemFabricPieceViewModel.IsShowAndUseShape"/> =>
        /// <see cref="TableItemFabricPieceViewModel"/> instace is shown in <see cref="Actipro.Windows.Diagramming.DrawingView"/>
        /// </summary>
        /// <returns>Gets true or false. Sets true or false</returns>
        public bool IsSelected
        {
            // A hidden piece (IsShowAndUseShape false) always reads as unselected, though the
            // field keeps its value.
            get => TableItemFabricPieceViewModel.IsShowAndUseShape && isSelected;
            set
            {
                // Compares the stored field, not the getter, which also depends on visibility.
                if (isSelected == value)
                    return;

                isSelected = value;

                // Selecting this piece clears the selection of shape objects through the global
                // selection service. Deselecting publishes nothing.
                if (isSelected)
                    // Very very hard to find, powerful and effective solution to clear all selections.
                    DependencyInjectionFactory.GetInstance<IGlobalStatus>().SelectionService.PublishClearSelectionOfShapeObjects();

                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Disposes all resources.
        /// </summary>
        /// <inheritdoc />
        public override void Cleanup()
        {
            // DetachEvents reads ActiveGksSingleShapeViewModel, so Cleanup needs
            // GksSingleShapeViewModels set with an active item.
            DetachEvents();
            // Nulling these lazily built commands makes the next access build new instances. The
            // rename and properties commands are kept.
            combineFabricPieceCommand = null;
            minimizeFabricPieceCommand = null;
            MixedItemSelectionService.RemoveFromSelection(this);
            // Cleanup cascades to every single shape, not only the active one.
            GksSingleShapeViewModels.ForEach(item => item.Cleanup());
            base.Cleanup();
        }

        /// <inheritdoc />
        public override void MoveCompleted(Point point) =>
            ActiveGksSingleShapeViewModel.SingleShapeDataViewModel.MetaDataViewModel.GradingViewPosition = point.ToPosition();

        #endregion ISelectable Implementation


        #region MetaData Interface Implementation

        /// <summary>
        /// Occurrs when <see cref="SingleShapeMetaDataHelper.SmallViewPosition"/> or <see cref="GradingViewPosition"/> has been changed
        /// </summary>
        public event EventHandler RepositionRequestHandler
        {
            add => repositionRequestWeakEvent.Add(value);
            remove => repositionRequestWeakEvent.Remove(value);
        }

        /// <inheritdoc />
        public override void RotationCompleted(double angle)
        {
            var curRotationAngle = TableItemFabricPieceViewModel.RotationAngle;
            // Convert.ToInt16 rounds the double to the nearest whole number, with ties going to
            // even, and throws OverflowException outside the Int16 range. The result is
            // subtracted, so a drag of 45.6 on a stored angle of 30 gives 30 - 46 = -16.
            var newRotationAngle = curRotationAngle + -Convert.ToInt16(angle);

            // The business update runs in a rotation transaction only when the angle changed and
            // the shaping business is IShapingGrading.
            if (curRotationAngle != newRotationAngle)
            {
                using (var tracsactionUnit = new TransactionUnit(TransactionId.FabricPieceRotation))
                    if (ActiveGksSingleShapeViewModel.GksViewViewModelBase.ShapingBusiness is IShapingGrading gradingShapingBusiness)
                        gradingShapingBusiness.FabricPieceBusiness.UpdateFabricPieceRotationAngle(TableItemFabricPieceViewModel, newRotationAngle);
            }

            // The table item is assigned in every case, after the transaction unit has been
            // disposed.
            TableItemFabricPieceViewModel.RotationAngle = newRotationAngle;
        }

        #endregion MetaData Interface Implementation


        #region Internal Methods

        /// <summary>
        /// Calculates the offsets for each <see cref="ShapeObjectsViewModelBase.DrawingVisualOffsetPrivate"/> and the sizes for each <see cref="GksViews.Common.ViewModels.SingleShape.GksSingleShapeViewModel"/>
        /// </summary>
        internal void CalculateOffsetsAndSizes()
        {
            // The order matters. Each shape first computes its own offset and size, then the
            // shapes are aligned to the active one. Next the container offset is computed, which
            // normalizes the alignment offsets. Last comes the size, which reads those normalized
            // offsets.
            GksSingleShapeViewModels.ForEach(item => item.CalculateOffsetAndSize());
            AlignSingleShapesDependOnVerticalCenterPoint();
            FabricPieceContainerOffset = CalculateFabricPieceContainerOffset();
            Size = CalculateFabricPieceSize();
        }

        /// <summary>
        /// Calculates offset of <see cref="GksViews.Common.ViewModels.SingleShape.GksSingleShapeViewModel"/> instances depending on the vertical center points
        /// </summary>
        void AlignSingleShapesDependOnVerticalCenterPoint()
        {
            // With zero or one shape there is nothing to align, and the offsets stay as they are.
            if (GksSingleShapeViewModels.Count <= 1)
                return;

            // Only the active shape's reference point is checked. Every other shape must have a
            // VerticalReferencePointViewModel, or the loop below throws.
            if (ActiveGksSingleShapeViewModel.VerticalReferencePointViewModel == null)
                return;

            // Determine active vv center point
            var verticalCenterPointActiveSize = ActiveGksSingleShapeViewModel.VerticalReferencePointViewModel.AbsolutePositionInCmOrStitches.Y;

            // Determine offset fpr active fp container
            ActiveGksSingleShapeViewModel.VisualOffsetToActiveSize = new Point();

            // Define left & top offset to align offset to left and top of active shape
            var firstTilePoint = new Point(ActiveGksSingleShapeViewModel.SingleShapeThickness.Left, ActiveGksSingleShapeViewModel.SingleShapeThickness.Top);

            // Align all other button shapes depending on vertical
            GksSingleShapeViewModels
                .Where(item => !item.IsSingleShapeForActiveSize)
                .ForEach(item =>
                {
                    // The difference between this item's left/top thickness and the active
                    // shape's.
                    var offsetBecauseOfTilesLeftAndTop = new Point(item.SingleShapeThickness.Left, item.SingleShapeThickness.Top).Subtract(firstTilePoint);
                    // Example: an active reference Y of 40 and an item reference Y of 30 give 10.
                    var offsetToVerticalActiveSize = verticalCenterPointActiveSize - item.VerticalReferencePointViewModel.AbsolutePositionInCmOrStitches.Y;
                    item.VisualOffsetToActiveSize = offsetBecauseOfTilesLeftAndTop.AdditionY(offsetToVerticalActiveSize).InvertY();
                });
        }

        #endregion Internal Methods


        #region Private Methods

        void AttachEvents()
        {
            TableItemFabricPieceViewModel.ItemChanged += TableItemFabricPieceViewModelOnItemChanged;
            TableItemFabricPieceViewModel.StartDataRefViewModel.ItemChanged += StartDataRefViewModelOnItemChanged;
        }

        /// <summary>
        /// Calculates offset for <see cref="FabricPieceContainerOffset"/>
        /// </summary>
        /// <remarks>
        /// If <see cref="GksSingleShapeViewModels"/>.<see cref="ICollection{T}.Count"/> is equal to one then the standard two points will be returned.
        /// Standard two points is <see cref="GksSingleShapeViewModel.VisualOffsetOfDrawingVisuals"/> and <see cref="GksSingleShapeViewModel.VisualOffsetOfDrawingVisuals"/>
        /// </remarks>
        /// <returns>
        /// Return two points: Point for use by <see cref="System.Windows.Controls.Grid.Canvas.LeftProperty"/> and fp <see cref="System.Windows.Controls.Grid.Canvas.TopProperty"/>
        /// </returns>
        Point CalculateFabricPieceContainerOffset()
        {
            // With one shape the container offset is the inverted drawing-visual offset, and
            // VisualOffsetToActiveSize is left untouched.
            if (GksSingleShapeViewModels.Count.Equals(1))
                return ActiveGksSingleShapeViewModel.VisualOffsetOfDrawingVisuals.Invert();

            // If there are 2 or more GksSingleShapeViewModel instances as items then:
            // Determine min xy
            var offsetNegated = GksSingleShapeViewModels.Select(item => item.VisualOffsetToActiveSize).ToList().MinXY();

            // Correct x and y; maintain the min x and min y by X or Y.
            foreach (var item in GksSingleShapeViewModels)
            {
                // Shifting every offset by the minimum makes the smallest X and the smallest Y
                // zero. For example, (0,0) and (3,-15) with minimum (0,-15) become (0,15) and
                // (3,0).
                item.VisualOffsetToActiveSize = item.VisualOffsetToActiveSize.Subtract(offsetNegated);
            }

            // The container moves by the same minimum that the shapes moved back, so the shapes
            // keep their place in the view.
            var additionMinXY = ActiveGksSingleShapeViewModel.VisualOffsetOfDrawingVisuals.Invert().Addition(offsetNegated);

            return additionMinXY;
        }

        /// <summary>
        /// Calculates size for <see cref="Size"/>
        /// </summary>
        /// <remarks>
        /// If <see cref="GksSingleShapeViewModels"/>.<see cref="ICollection{T}.Count"/> is equal to one then the standard size
        /// will be returned and is <see cref="ShapeObjectsViewModelBase.CurrentSize"/>.<br/>
        /// <br/>
        /// If it's meore than one then the maximum size will be calculated from <see cref="GksSingleShapeViewModels"/>.
        /// The maximum size depend on x- and y-coordinates.
        /// </remarks>
        /// <returns>The size of <see cref="ContentControl"/></returns>
        Size CalculateFabricPieceSize()
        {
            if (GksSingleShapeViewModels.Count.Equals(1))
                return ActiveGksSingleShapeViewModel.CurrentSize;

            // Each shape's far edge is its size plus its offset. Sizes 100x80 at (0,15) and 90x100
            // at (3,0) give 100x95 and 93x100, so the result is 100x100.
            var biggestSize = GksSingleShapeViewModels.Select(item => item.CurrentSize.Addition(item.VisualOffsetToActiveSize)).ToList().MaxWidthHeight();
            return biggestSize;
        }

        /// <summary>
        /// Checks Left and Top of the active singleshape
        /// </summary>
        /// <remarks>
        /// There is no check for the x - value because it can be too large.
        /// </remarks>
        void CheckPosition()
        {
            ISingleShapeMetaDataViewModel singleShapeMetaData = ActiveGksSingleShapeViewModel.SingleShapeDataViewModel.MetaDataViewModel;

            // A negative X is clamped to 0.
            if (singleShapeMetaData.GradingViewPosition.X < 0)
                singleShapeMetaData.GradingViewPosition = new Position<double>(0, singleShapeMetaData.GradingViewPosition.Y);

            if (singleShapeMetaData.GradingViewPosition.Y < 0)
                singleShapeMetaData.GradingViewPosition = new Position<double>(singleShapeMetaData.GradingViewPosition.X, 10);
        }

        /// <summary>
        /// Callback method for <see cref="CombineFabricPieceCommand"/>
        /// is used to show <see cref="CompoundFabricPiecesDialog"/>
        /// </summary>
        void CombineFabricPieceCommand_Executed()
        {
            // A new dialog is resolved on each run and cleaned up after the modal call returns.
            var dialog = DependencyInjectionFactory.GetInstance<ICompoundFabricPiecesDialog>();
            dialog.Init(TableItemFabricPieceViewModel);
            dialog.DoModal(Application.Current.MainWindow);
            dialog.Cleanup();
        }

        /// <summary>
        /// Callback method for <see cref="CombineFabricPieceCommand"/>
        /// is used to check whether <see cref="CombineFabricPieceCommand"/> can be executed
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        bool CombineFabricPieceCommand_CanExecute(object obj) => IsSelected;

        void DetachEvents()
        {
            TableItemFabricPieceViewModel.ItemChanged -= TableItemFabricPieceViewModelOnItemChanged;
            TableItemFabricPieceViewModel.StartDataRefViewModel.ItemChanged -= StartDataRefViewModelOnItemChanged;
            ActiveGksSingleShapeViewModel.SingleShapeDataViewModel.MetaDataViewModel.DataChanged -= SingleShapeMetaDataViewModelOnDataChanged;
        }

        /// <summary>
        /// Callback method for <see cref="MinimizeFabricPieceCommand"/>
        /// is used to hide this <see cref="TableItemFabricPieceViewModel"/>
        /// </summary>
        void MinimizeFabricPieceCommand_Executed()
        {
            // Hiding also makes IsSelected read false, and the piece leaves the mixed selection.
            TableItemFabricPieceViewModel.IsShowAndUseShape = false;
            MixedItemSelectionService.RemoveFromSelection(this);
        }

        void RepositionFabricPiece()
        {
            // Left and Top follow the active shape's stored grading-view position.
            Left = ActiveGksSingleShapeViewModel.SingleShapeDataViewModel.MetaDataViewModel.GradingViewPosition.X;
            Top = ActiveGksSingleShapeViewModel.SingleShapeDataViewModel.MetaDataViewModel.GradingViewPosition.Y;

            // Removing before adding keeps exactly one subscription on this metadata object when
            // the method runs more than once.
            ActiveGksSingleShapeViewModel.SingleShapeDataViewModel.MetaDataViewModel.DataChanged -= SingleShapeMetaDataViewModelOnDataChanged;
            ActiveGksSingleShapeViewModel.SingleShapeDataViewModel.MetaDataViewModel.DataChanged += SingleShapeMetaDataViewModelOnDataChanged;

            // Runs after subscribing, so a corrected position written back to the metadata can
            // reach Left and Top through the handler just attached.
            CheckPosition();
        }

        /// <summary>
        /// Callback method for <see cref="ShowFabricPiecePropertiesDialogCommand"/>
        /// is used to show <see cref="FabricPiecePropertieDialog"/> for active fp
        /// </summary>
        void ShowFabricPiecePropertiesDialogCommand_Executed() => DependencyInjectionFactory.GetInstance<IApplicationService>().DialogContainerService.FabricPiecePropertiesDialogService.OpenDialog(TableItemFabricPieceViewModel);

        void SingleShapeMetaDataViewModelOnDataChanged(object sender, EventArgs<SingleShapeMetaDataProperties> eventArgs)
        {
            // Only GradingViewPosition changes move the piece. Other metadata properties are
            // ignored.
            switch (eventArgs.Argument)
            {
                case SingleShapeMetaDataProperties.GradingViewPosition:
                    if (sender is ISingleShapeMetaDataViewModel metaDataViewModel)
                    {
                        Top = metaDataViewModel.GradingViewPosition.Y;
                        Left = metaDataViewModel.GradingViewPosition.X;
                    }

                    break;
            }
        }

        void StartDataRefViewModelOnItemChanged(object sender, EventArgs<StartDataProperties> eventArgs)
        {
            switch (eventArgs.Argument)
            {
                // These start-data changes flag the active shape for a StartData update. Flags are
                // OR'd, so earlier pending kinds stay set.
                // case StartDataProperties.All: (other version: StartDataProperties holds no All, FirstStitch1OfSelectedFabricPiece, NumberFabricPiecesPerLength, NumberFabricPiecesPerWidth, WidthOfSelectedFabricPiece)
                // case StartDataProperties.FirstStitch1OfSelectedFabricPiece:
                // case StartDataProperties.NumberFabricPiecesPerLength:
                // case StartDataProperties.NumberFabricPiecesPerWidth:
                // case StartDataProperties.WidthOfSelectedFabricPiece:
                    // ActiveGksSingleShapeViewModel.UpdateKindAfterTransaction |= UpdateKindAfterTransaction.StartData;
                    // break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Gets invoked if the <see cref="TableItemFabricPieceViewModel"/> was changed
        /// </summary>
        /// <remarks>
        /// For example: attribute style was changed
        /// </remarks>
        /// <returns></returns>
        void TableItemFabricPieceViewModelOnItemChanged(object sender, EventArgs<TableItemRefFabricPieceProperties> eventArgs)
        {
            switch (eventArgs.Argument)
            {
                case TableItemRefFabricPieceProperties.Name:
                    // Raised so bindings reread the title from the table item.
                    OnPropertyChanged(() => FabricPieceTitle);
                    break;

                // case TableItemRefFabricPieceProperties.SteppingInfo: (other version: TableItemRefFabricPieceProperties holds no SteppingInfo)
                    // ActiveGksSingleShapeViewModel.UpdateKindAfterTransaction |= UpdateKindAfterTransaction.SteppingInfoSummary;
                    // break;

                // case TableItemRefFabricPieceProperties.TrueshapeData: (other version: TableItemRefFabricPieceProperties holds no TrueshapeData)
                    // // Subscribers of RepositionRequestHandler receive this view model as sender
                    // // and null event args.
                    // repositionRequestWeakEvent?.FireEvent(this, null);
                    // break;

                case TableItemRefFabricPieceProperties.RotationAngle:
                    // The whole view (GksViewViewModelBase) is flagged here, unlike the
                    // shape-level flags above.
                    NegatedAngle = TableItemFabricPieceViewModel.RotationAngle;
                    ActiveGksSingleShapeViewModel.GksViewViewModelBase.UpdateKindAfterTransaction |= UpdateKindAfterTransaction.FabricPieces;
                    break;
            }
        }

        #endregion Private Methods
    }
}
