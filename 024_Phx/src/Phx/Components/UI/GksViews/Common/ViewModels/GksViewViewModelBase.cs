/*
 * Backing state and ribbon commands for a shape-drawing view model that the concrete views derive
 * from; it also receives template-change and transaction-change messages and keyboard and hotkey
 * input. Each command property builds its command the first time it is read and returns that same
 * instance afterwards. Most are wired to an Executed handler and a CanExecute handler and then
 * styled by a shared initializer. The debug commands instead flip a boolean property and set their
 * label and icon inline. Derived classes must supply UpdateMixedItems.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.Resources.ShapeElementsControl;
using Phx.Components.UI.GksViews.Common.ViewModels.ReferenceImage;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;

namespace Phx.Components.UI.GksViews.Common.ViewModels;

public abstract partial class GksViewViewModelBase :
    ViewModelBase,
    IEventAggregatorConsumer<GksTemplateChangeMessage>,
    IEventAggregatorConsumer<TransactionChangedMessage>,
    IFocuslessKeyboardEventReceiver,
    IHotkeyConfigurationGksViewViewModel,
    IHotKeyMouseOverClient
{
        #region Fields
        /// <summary>
        /// Every command field stays null until its property getter runs for the first time, so the
        /// null check in the getter is what triggers creation.
        /// </summary>
        private ActionRibbonCommand addGradingPointsToGroupDrawingToolCommand;
        private ActionRibbonCommand<ReferenceImageViewModel> createVectorizedFabricPieceCommand;
        private ActionRibbonCommand<ReferenceImageViewModel> createVectorizedMirroredFabricPieceCommand;
        /// <summary>
        /// The debug command fields use the null-coalescing assignment in their getters, so they
        /// follow the same create-once rule with shorter code.
        /// </summary>
        private ActionRibbonCommand debugClearDebugOutputCommand;
        private ActionRibbonCommand debugShowDebugOutputCommand;
        private ActionRibbonCommand debugShowGradingPointInfoCommand;
        private ActionRibbonCommand debugShowLineInfoCommand;
        private ActionRibbonCommand debugShowLineSteppingInfoCommand;
        private ActionRibbonCommand debugShowPatternElementRasterImage;
        private ActionRibbonCommand debugShowZLayerInfoCommand;
        private ActionRibbonCommand deleteFabricPieceCommand;
        private ActionRibbonCommand deleteReferenceImageCommand;
        private ActionRibbonCommand<IShapeSizeDataViewModel> deleteShapeSizeCommand;
        private ActionRibbonCommand<IShapeSizeDataViewModel> deleteShapeSizesCommand;
        private ActionRibbonCommand divideFabricPieceCommand;
        private ActionRibbonCommand duplicateFabricPieceCommand;
        private ActionRibbonCommand groupGradingPointsDrawingToolCommand;
        private ActionRibbonCommand hideFabricPieceCommand;
        private ActionRibbonCommand showMainLineInSubColors;
        private ActionRibbonCommand showMarkPointImages;
        private ActionRibbonCommand showMixedItemBorderCommand;
        private ActionRibbonCommand showPictureModeCommand;
        private ActionRibbonCommand showRasterViewCommand;
        private ActionRibbonCommand showShapeLineEditorCommand;
        private ActionRibbonCommand showSteppingInfoCommand;
        private ActionRibbonCommand showStitchRasterCommand;
        private ActionRibbonCommand showSymmetryAxisCommand;
        private ActionRibbonCommand showToolTipCommand;
        private ActionRibbonCommand showYarnColorCommand;
        private ActionRibbonCommand viewInStitchUnit;
        /// <summary>
        /// Holds the shape-size entry that size-related commands act on, kept next to the
        /// collection references below.
        /// </summary>
        private IShapeSizeDataViewModel currentSelectedShapeSizeDataViewModel;
        private string debugOutput;
        private Cursor drawingToolCursor;
        /// <summary>
        /// These flags are protected rather than private, so derived view models can read and set
        /// the visibility options directly.
        /// </summary>
        protected bool isAllSizesVisible;
        protected bool isBackgroundImageVisible;
        protected bool isControlDimensionVisible;
        /// <summary>
        /// Unlike the neighbouring visibility flags, this one is private and stays hidden from
        /// derived classes.
        /// </summary>
        private bool isDiagramAxisVisible;
        protected bool isGradingDimensionCorrectionValueVisible;
        protected bool isGradingDimensionMastersVisible;
        protected bool isGradingDimensionVisible;
        protected bool isMainLinesInSubColorsVisible;
        protected bool isMarkPointImagesVisible;
        protected bool isMixedItemBorderAlwaysVisible;
        protected bool isMixedItemHeaderAlwaysVisible;
        protected bool isSteppingInfoVisible;
        protected bool isStitchRasterVisible;
        protected bool isSymmetryAxisVisible;
        protected bool isToolTipVisible;
        protected bool isViewInStitchUnit;
        private bool isViewPanningRequest;
        /// <summary>
        /// Mouse, scroll and status positions are stored as WPF Point values: one in scale units,
        /// one in screen coordinates and one relative to the active shape's origin, so each must be
        /// read in its own coordinate space.
        /// </summary>
        private Point mouseButtonActionPositionInScaleUnit;
        private Point mouseButtonActionPositionInScreenCoordinates;
        private Point mousePositionRelatedToActiveSingleShapeOriginPoint;
        private string notificationDescriptionMessage;
        private string notificationHeaderMessage;
        private Point scrollViewerCurrentOffset;
        private Point scrollViewerInitialOffset;
        private double selectedShapeLineLengthSummary;
        private IShapeCollectionViewModel shapeCollectionViewModel;
        private IShapeCollection shapeCollection;
        private IReadOnlyCollection<SingleShapePartViewModel> singleShapePartDrawingRelations;
        private IReadOnlyCollection<SingleShapePartViewModel> singleShapePartDrawingTargets;
        private SingleShapePartViewModel singleShapePartUnderMouse;
        private Point statusInfoDeltaMovement;
        private double zoom;
        private ISingleShapeDataViewModel currentActiveSingleShapeDataViewModel;
        private ShapeElementDataWrapperViewModel currentSelectedShapeElementDataWrapperViewModel;
        private ListCollectionView shapeElementItemsView;

    #endregion
    #region Properties
    /// <summary>
    /// Exposes the command that adds grading points to a group, built on first access.
    /// </summary>
    public ActionRibbonCommand AddGradingPointsToGroupDrawingToolCommand
    {
        get
        {
            // The check runs on each read, but the constructor and initializer run only while the
            // field is still null, so the bound UI always gets the same command object.
            if (addGradingPointsToGroupDrawingToolCommand == null)
            {
                // The command is given both an execute delegate and a can-execute delegate, so the
                // UI can enable or disable it from the current state.
                addGradingPointsToGroupDrawingToolCommand = new ActionRibbonCommand(AddGradingPointsToGroupDrawingToolCommand_Executed, AddGradingPointsToGroupDrawingToolCommand_CanExecute);
                // Construction and presentation are kept apart here: the initializer configures
                // the command after it exists, using the field that was just assigned.
                ActionRibbonCommandInitializer.InitAsAddGradingPointsToGroupDrawingToolCommand(addGradingPointsToGroupDrawingToolCommand);
            }

            // Later reads skip the block above and return the cached instance.
            return addGradingPointsToGroupDrawingToolCommand;
        }
    }

    /// <summary>
    /// The generic form passes a ReferenceImageViewModel argument to both handlers, so the command
    /// works on a specific reference image supplied by the binding.
    /// </summary>
    public ActionRibbonCommand<ReferenceImageViewModel> CreateVectorizedFabricPieceCommand
    {
        get
        {
            if (createVectorizedFabricPieceCommand == null)
            {
                createVectorizedFabricPieceCommand = new ActionRibbonCommand<ReferenceImageViewModel>(CreateVectorizedFabricPieceCommand_Executed, CreateVectorizedFabricPieceCommand_CanExecute);
                // Passing the property instead of the field is harmless here: the field was
                // assigned on the line above, so the getter's null check fails and it just returns
                // that instance without building a second command.
                ActionRibbonCommandInitializer.InitAsCreateVectorizedFabricPieceCommand(CreateVectorizedFabricPieceCommand);
            }

            return createVectorizedFabricPieceCommand;
        }
    }

    public ActionRibbonCommand<ReferenceImageViewModel> CreateVectorizedMirroredFabricPieceCommand
    {
        get
        {
            if (createVectorizedMirroredFabricPieceCommand == null)
            {
                createVectorizedMirroredFabricPieceCommand = new ActionRibbonCommand<ReferenceImageViewModel>(CreateVectorizedMirroredFabricPieceCommand_Executed, CreateVectorizedMirroredFabricPieceCommand_CanExecute);
                // As in the command above, reading the property here returns the newly assigned
                // field rather than creating another command.
                ActionRibbonCommandInitializer.InitAsCreateVectorizedMirroredFabricPieceCommand(CreateVectorizedMirroredFabricPieceCommand);
            }

            return createVectorizedMirroredFabricPieceCommand;
        }
    }

    public ActionRibbonCommand DebugClearDebugOutputCommand
    {
        // This getter builds the command and sets its label and small icon key in one object
        // initializer, with no shared initializer call. It has no can-execute delegate, so nothing
        // here disables it.
        get => debugClearDebugOutputCommand ??= new ActionRibbonCommand(ClearDebugOutputCommand_Executed)
        {
            Label = "Clear Debug Output",
            ImageSourceSmallKey = "Delete16",
        };
    }

    public ActionRibbonCommand DebugShowDebugOutputCommand
    {
        // The execute lambda negates the current IsDebugShowDebugOutput value. Each run therefore
        // toggles the flag: false becomes true, and a second run sets it back to false.
        get => debugShowDebugOutputCommand ??= new ActionRibbonCommand(() => IsDebugShowDebugOutput = !IsDebugShowDebugOutput, IsDebugShowDebugOutput_CanExecute)
        {
            Label = "D",
        };
    }

    /// <summary>
    /// Toggles grading-point debug info in the same read-negate-write way, and its can-execute
    /// delegate decides when the toggle is offered.
    /// </summary>
    public ActionRibbonCommand DebugShowGradingPointInfoCommand
    {
        get => debugShowGradingPointInfoCommand ??= new ActionRibbonCommand(() => IsDebugShowGradingPointInfo = !IsDebugShowGradingPointInfo, IsDebugShowGradingPointInfo_CanExecute)
        {
            Label = "GradingPoint Info",
            ImageSourceSmallKey = "DrawingToolShapePoint16",
        };
    }

    /// <summary>
    /// Same toggle pattern, applied to the line info debug flag.
    /// </summary>
    public ActionRibbonCommand DebugShowLineInfoCommand
    {
        get => debugShowLineInfoCommand ??= new ActionRibbonCommand(() => IsDebugShowLineInfo = !IsDebugShowLineInfo, IsDebugShowLineInfo_CanExecute)
        {
            Label = "Line Info",
            ImageSourceSmallKey = "Line16",
        };
    }

    /// <summary>
    /// Same toggle pattern, applied to the line-stepping debug flag.
    /// </summary>
    public ActionRibbonCommand DebugShowLineSteppingInfoCommand
    {
        get => debugShowLineSteppingInfoCommand ??= new ActionRibbonCommand(() => IsDebugShowLineSteppingInfo = !IsDebugShowLineSteppingInfo, IsDebugShowLineSteppingInfo_CanExecute)
        {
            Label = "LineStepping Info",
            ImageSourceSmallKey = "Polyline16",
        };
    }

    /// <summary>
    /// The backing field name has no Command suffix, but the property still caches the command in
    /// it like the others.
    /// </summary>
    public ActionRibbonCommand DebugShowPatternElementRasterImageCommand
    {
        // The icon is not given as a resource key. It is rendered from a drawing brush into a 16
        // by 16 bitmap, once, when the command is first created.
        get => debugShowPatternElementRasterImage ??= new ActionRibbonCommand(() => IsDebugShowPatternElementRasterImage = !IsDebugShowPatternElementRasterImage, IsDebugShowPatternElementRasterImage_CanExecute)
        {
            Label = "Real Raster Image",
            ImageSourceSmall = ImageLibrary.LoadDrawingBrush("PolygonEmptyToolOption16", false).CreateBitmap(16, 16),
        };
    }

    /// <summary>
    /// Toggles the z-layer debug flag. The can-execute delegate has a different name from the flag,
    /// IsDebugShowZInfo_CanExecute, so both names have to be found when editing this command.
    /// </summary>
    public ActionRibbonCommand DebugShowZLayerInfoCommand
    {
        get => debugShowZLayerInfoCommand ??= new ActionRibbonCommand(() => IsDebugShowZLayerInfo = !IsDebugShowZLayerInfo, IsDebugShowZInfo_CanExecute)
        {
            Label = "Z-Index Info",
            ImageSourceSmall = ImageLibrary.LoadDrawingBrush("LayerSelectForeground16", true).CreateBitmap(16, 16),
        };
    }

    /// <summary>
    /// This command is built without a can-execute delegate, so its enabled state is not tied to a
    /// handler here.
    /// </summary>
    public ActionRibbonCommand DeleteFabricPieceCommand
    {
        get
        {
            if (deleteFabricPieceCommand == null)
            {
                // Only the execute handler is passed; compare DivideFabricPieceCommand, which also
                // supplies a can-execute check.
                deleteFabricPieceCommand = new ActionRibbonCommand(DeleteFabricPieceCommand_Executed);
                ActionRibbonCommandInitializer.InitAsDeleteFabricPieceCommand(deleteFabricPieceCommand);
            }

            return deleteFabricPieceCommand;
        }
    }

    public ActionRibbonCommand DeleteReferenceImageCommand
    {
        get
        {
            if (deleteReferenceImageCommand == null)
            {
                deleteReferenceImageCommand = new ActionRibbonCommand(DeleteReferenceImageCommand_Executed);
                // The initializer reads the property, which returns the field assigned on the line
                // above.
                ActionRibbonCommandInitializer.InitAsDeleteReferenceImageCommand(DeleteReferenceImageCommand);
            }

            return deleteReferenceImageCommand;
        }
    }

    /// <summary>
    /// Deletes one shape size. The IShapeSizeDataViewModel argument reaches both handlers, so the
    /// can-execute check can judge each size on its own.
    /// </summary>
    public ActionRibbonCommand<IShapeSizeDataViewModel> DeleteShapeSizeCommand
    {
        get
        {
            if (deleteShapeSizeCommand == null)
            {
                deleteShapeSizeCommand = new ActionRibbonCommand<IShapeSizeDataViewModel>(DeleteShapeSizeCommand_Executed, DeleteShapeSizeCommand_CanExecute);
                ActionRibbonCommandInitializer.InitAsDeleteShapeSizeCommand(deleteShapeSizeCommand);
            }

            return deleteShapeSizeCommand;
        }
    }

    /// <summary>
    /// The plural variant takes the same argument type but has no can-execute delegate, unlike
    /// DeleteShapeSizeCommand above.
    /// </summary>
    public ActionRibbonCommand<IShapeSizeDataViewModel> DeleteShapeSizesCommand
    {
        get
        {
            if (deleteShapeSizesCommand == null)
            {
                deleteShapeSizesCommand = new ActionRibbonCommand<IShapeSizeDataViewModel>(DeleteShapeSizesCommand_Executed);
                ActionRibbonCommandInitializer.InitAsDeleteShapeSizesCommand(deleteShapeSizesCommand);
            }

            return deleteShapeSizesCommand;
        }
    }

    /// <summary>
    /// Divide is gated by a can-execute handler, while the duplicate, hide and delete commands next
    /// to it are not.
    /// </summary>
    public ActionRibbonCommand DivideFabricPieceCommand
    {
        get
        {
            if (divideFabricPieceCommand == null)
            {
                divideFabricPieceCommand = new ActionRibbonCommand(DivideFabricPieceCommand_Executed, DivideFabricPieceCommand_CanExecute);
                ActionRibbonCommandInitializer.InitAsDivideFabricPieceCommand(divideFabricPieceCommand);
            }

            return divideFabricPieceCommand;
        }
    }

    /// <summary>
    /// Built with an execute handler only and styled by the shared initializer.
    /// </summary>
    public ActionRibbonCommand DuplicateFabricPieceCommand
    {
        get
        {
            if (duplicateFabricPieceCommand == null)
            {
                duplicateFabricPieceCommand = new ActionRibbonCommand(DuplicateFabricPieceCommand_Executed);
                ActionRibbonCommandInitializer.InitAsDuplicateFabricPieceCommand(duplicateFabricPieceCommand);
            }

            return duplicateFabricPieceCommand;
        }
    }

    /// <summary>
    /// Tool command for grouping grading points, gated by its own can-execute handler.
    /// </summary>
    public ActionRibbonCommand GroupGradingPointsDrawingToolCommand
    {
        get
        {
            if (groupGradingPointsDrawingToolCommand == null)
            {
                groupGradingPointsDrawingToolCommand = new ActionRibbonCommand(GroupGradingPointsDrawingToolCommand_Executed, GroupGradingPointsDrawingToolCommand_CanExecute);
                // The initializer method name drops the DrawingTool part of the property name, so
                // search for InitAsGroupGradingPointsCommand when changing its appearance.
                ActionRibbonCommandInitializer.InitAsGroupGradingPointsCommand(groupGradingPointsDrawingToolCommand);
            }

            return groupGradingPointsDrawingToolCommand;
        }
    }

    /// <summary>
    /// Built with an execute handler only, and created on first read like the others.
    /// </summary>
    public ActionRibbonCommand HideFabricPieceCommand
    {
        get
        {
            if (hideFabricPieceCommand == null)
            {
                hideFabricPieceCommand = new ActionRibbonCommand(HideFabricPieceCommand_Executed);
                ActionRibbonCommandInitializer.InitAsHideFabricPieceCommand(hideFabricPieceCommand);
            }

            return hideFabricPieceCommand;
        }
    }

    #endregion

    #region Public Methods
        /// <summary>
        /// Each derived view model must implement how its mixed items are rebuilt.
        /// </summary>
        public abstract void UpdateMixedItems();

    #endregion
    #region Protected Methods
    #endregion
}
