/*
 * Builds the ribbon commands and the debug switches for the shared GKS view view model. Each
 * single-command property creates its command on first read, configures it once and stores it in a
 * private field, so later reads return that same object. Configuration comes either from
 * ActionRibbonCommandInitializer or from inline translation and image keys. Most display commands
 * only invert a bool visibility property when run, while the knitting-range command assigns a
 * fixed mode on ShapeViewOptionViewModel. The debug flags share one setter shape: ignore an
 * unchanged value, store it, raise the change notification, then either rebuild the mixed canvas
 * items or push the flag into the fabric piece view models already present.
 */
using Phx.Algorithms;
using Phx.Common;
using Phx.Components;
using Phx.Components.Classic.GksText.EditorInfoString;
using Phx.Components.Classic.PatternData.EditTransaction;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Converters;
using Phx.Components.UI.BasicControls.Converters.Values;
using Phx.Components.UI.BasicControls.Dialogs;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.Model;
using Phx.Components.UI.GksViews.Common.ViewModels.FabricPiece;
using Phx.Components.UI.GksViews.ThreeDView.ViewModels;
using Phx.Components.ViewModelFactory.Option;
using Phx.Components.ViewModelFactory.Option.ViewOption;
using Phx.Components.ViewModelFactory.Option.ViewOption.Shape;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.AbstractShapePiece;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Windows;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;

namespace Phx.Components.UI.GksViews.Common.ViewModels
{
    /// <summary>
    /// Bevor das eigene IHotkeyConfigurationGksViewViewModel benutzt wird ist zu prüfen ob dieses in dieser View korrekt funktioniert.
    /// Mit jeder neuen View muss dies neu geprüft werden, See IHotkeyConfigurationGksViewViewModel for further informationen. 
    /// </summary>
    public abstract partial class GksViewViewModelBase : ViewModelBase,
        IEventAggregatorConsumer<GksTemplateChangeMessage>,
        IEventAggregatorConsumer<TransactionChangedMessage>,
        IFocuslessKeyboardEventReceiver,
        IHotkeyConfigurationGksViewViewModel,
        IHotKeyMouseOverClient
    {
        #region field

        /// <summary>
        /// Backing field for MoveShapeLinePointsViaCursorKeysCommand. It stays null until that
        /// property is first read.
        /// </summary>
        private ActionRibbonCommand debugMoveShapeLinePointsViaCursorKeysCommand;

        /// <summary>
        /// Backing field for ShowAllSizesCommand. Its getter fills it on first access.
        /// </summary>
        private ActionRibbonCommand showAllSizesCommand;

        /// <summary>
        /// Backing field for ShowDimensioningMasterSlaveCommand. Its getter fills it on first
        /// access.
        /// </summary>
        private ActionRibbonCommand showDimensioningMasterSlaveCommand;

        /// <summary>
        /// Backing field for ShowDimensioningValueCommand. Its getter fills it on first access.
        /// </summary>
        private ActionRibbonCommand showDimensioningValueCommand;

        /// <summary>
        /// Backing field for ShowDimensioningWithCorrectionCommand, even though the field name
        /// differs from the property name.
        /// </summary>
        private ActionRibbonCommand showCorrectionValuesCommand;

        /// <summary>
        /// Backing field for ShowControlDimensioningCommand. Its getter fills it on first access.
        /// </summary>
        private ActionRibbonCommand showControlDimensioningCommand;

        /// <summary>
        /// Backing field for ShowFabricPieceHeaderCommand. Its getter fills it on first access.
        /// </summary>
        private ActionRibbonCommand showFabricPieceHeaderCommand;

        /// <summary>
        /// Backing field for HideKnittingRanges. The command stored here assigns
        /// KnittingRangeShowMode.Hide when it runs.
        /// </summary>
        private ActionRibbonCommand showKnittingAreas;

        #endregion
        #region Commands

        #region NewFabricPieceCommand

        /// <summary>
        /// Cached instance behind NewFabricPieceCommand. It is null until the first read of the
        /// property.
        /// </summary>
        private ActionRibbonCommand newFabricPieceCommand;

        public ActionRibbonCommand NewFabricPieceCommand
        {
            get
            {
                // The first read builds the command and configures it. Every later read skips this
                // block and returns the stored instance, so a binding that reads the property
                // again gets the same command object.
                if (newFabricPieceCommand == null)
                {
                    // Execution goes to NewFabricPieceCommand_Executed. No can-execute predicate
                    // is passed here.
                    newFabricPieceCommand = new ActionRibbonCommand(NewFabricPieceCommand_Executed);
                    // Configuration runs right after construction and only once, because later
                    // reads find the field already set.
                    ActionRibbonCommandInitializer.InitAsNewFabricPieceCommand(newFabricPieceCommand);
                }

                return newFabricPieceCommand;
            }
        }

        #endregion NewFabricPieceCommand

        #region LoadReferenceImageCommand

        /// <summary>
        /// Cached instance that is reachable only through LoadReferenceImageActionRibbonCommand.
        /// </summary>
        private ActionRibbonCommand loadReferenceImageCommand;

        /// <summary>
        /// The public name ends in ActionRibbonCommand, unlike the field and the initializer
        /// method, so bindings have to use this exact name.
        /// </summary>
        public ActionRibbonCommand LoadReferenceImageActionRibbonCommand
        {
            get
            {
                if (loadReferenceImageCommand == null)
                {
                    // Execution goes to LoadReferenceImageCommand_Executed, with no can-execute
                    // predicate.
                    loadReferenceImageCommand = new ActionRibbonCommand(LoadReferenceImageCommand_Executed);
                    ActionRibbonCommandInitializer.InitAsLoadReferenceImageCommand(loadReferenceImageCommand);
                }

                return loadReferenceImageCommand;
            }
        }

        #endregion LoadReferenceImageCommand

        #region RepositionFabricPiecesCommand

        /// <summary>
        /// Cached instance behind RepositionFabricPiecesCommand. It is null until the first read.
        /// </summary>
        private ActionRibbonCommand repositionFabricPiecesCommand;

        /// <summary>
        /// Repositions the fabric pieces.
        /// </summary>
        public ActionRibbonCommand RepositionFabricPiecesCommand
        {
            get
            {
                if (repositionFabricPiecesCommand == null)
                {
                    // The field is assigned here, before the initializer call below.
                    repositionFabricPiecesCommand = new ActionRibbonCommand(RepositionFabricPiecesCommand_Executed);
                    // The initializer receives the public property rather than the field. Because
                    // the field was set on the line above, this nested read finds it non-null and
                    // returns the same instance, so the property getter is not entered
                    // recursively.
                    ActionRibbonCommandInitializer.InitAsRepositionFabricPiecesCommand(RepositionFabricPiecesCommand);
                }

                return repositionFabricPiecesCommand;
            }
        }

        #endregion RepositionFabricPiecesCommand

        #region MirrorFabricPieceVerticalCommand

        /// <summary>
        /// Cached instance behind MirrorFabricPieceVerticalCommand.
        /// </summary>
        private ActionRibbonCommand mirrorFabricPieceVerticalCommand;

        public ActionRibbonCommand MirrorFabricPieceVerticalCommand
        {
            get
            {
                if (mirrorFabricPieceVerticalCommand == null)
                {
                    // The vertical mirror command runs MirrorFabricPieceCommand_Executed, a
                    // handler whose name carries no direction.
                    mirrorFabricPieceVerticalCommand = new ActionRibbonCommand(MirrorFabricPieceCommand_Executed);
                    ActionRibbonCommandInitializer.InitAsMirrorFabricPieceVerticalCommand(mirrorFabricPieceVerticalCommand);
                }

                return mirrorFabricPieceVerticalCommand;
            }
        }

        #endregion MirrorFabricPieceVerticalCommand

        #region SetAsBaseShapeSizeCommand

        /// <summary>
        /// Cached generic command whose handlers take an IShapeSizeDataViewModel parameter.
        /// </summary>
        private ActionRibbonCommand<IShapeSizeDataViewModel> setAsBaseShapeSizeCommand;

        public ActionRibbonCommand<IShapeSizeDataViewModel> SetAsBaseShapeSizeCommand
        {
            get
            {
                if (setAsBaseShapeSizeCommand == null)
                {
                    // Both the execute handler and the can-execute handler receive the
                    // IShapeSizeDataViewModel given as command parameter. The predicate therefore
                    // controls availability for each parameter value.
                    setAsBaseShapeSizeCommand = new ActionRibbonCommand<IShapeSizeDataViewModel>(SetAsBaseShapeSizeCommand_Executed, SetAsBaseShapeSizeCommand_CanExecute);
                    ActionRibbonCommandInitializer.InitAsSetAsBaseShapeSizeCommand(setAsBaseShapeSizeCommand);
                }

                return setAsBaseShapeSizeCommand;
            }
        }

        #endregion SetAsBaseShapeSizeCommand

        #region RemoveGradingPointsFromGroupsDrawingToolCommand

        /// <summary>
        /// Cached parameterless command with its own can-execute predicate.
        /// </summary>
        private ActionRibbonCommand removeGradingPointsFromGroupsDrawingToolCommand;

        public ActionRibbonCommand RemoveGradingPointsFromGroupsDrawingToolCommand
        {
            get
            {
                if (removeGradingPointsFromGroupsDrawingToolCommand == null)
                {
                    // Execution and availability come from the paired _Executed and _CanExecute
                    // handlers. The initializer then sets the presentation.
                    removeGradingPointsFromGroupsDrawingToolCommand = new ActionRibbonCommand(RemoveGradingPointsFromGroupsDrawingToolCommand_Executed, RemoveGradingPointsFromGroupsDrawingToolCommand_CanExecute);
                    ActionRibbonCommandInitializer.InitAsRemoveGradingPointsFromGroupsDrawingToolCommand(removeGradingPointsFromGroupsDrawingToolCommand);
                }

                return removeGradingPointsFromGroupsDrawingToolCommand;
            }
        }

        #endregion RemoveGradingPointsFromGroupsDrawingToolCommand

        #region InsertNewShapeSizeAfterCommand

        /// <summary>
        /// Cached generic command that takes the IShapeSizeDataViewModel to insert after.
        /// </summary>
        private ActionRibbonCommand<IShapeSizeDataViewModel> insertNewShapeSizeAfterCommand;

        public ActionRibbonCommand<IShapeSizeDataViewModel> InsertNewShapeSizeAfterCommand
        {
            get
            {
                if (insertNewShapeSizeAfterCommand == null)
                {
                    // The can-execute argument is explicitly null, unlike the move and base-size
                    // commands, which pass a predicate.
                    insertNewShapeSizeAfterCommand = new ActionRibbonCommand<IShapeSizeDataViewModel>(InsertNewShapeSizeAfterCommand_Executed, null);
                    ActionRibbonCommandInitializer.InitAsInsertNewShapeSizeAfterCommand(insertNewShapeSizeAfterCommand);
                }

                return insertNewShapeSizeAfterCommand;
            }
        }

        #endregion InsertNewShapeSizeAfterCommand 

        #region InsertNewShapeSizeBeforeCommand

        /// <summary>
        /// Cached generic command that takes the IShapeSizeDataViewModel to insert before.
        /// </summary>
        private ActionRibbonCommand<IShapeSizeDataViewModel> insertNewShapeSizeBeforeCommand;

        public ActionRibbonCommand<IShapeSizeDataViewModel> InsertNewShapeSizeBeforeCommand
        {
            get
            {
                if (insertNewShapeSizeBeforeCommand == null)
                {
                    // The handler and the initializer method are spelled with "Befores". They are
                    // distinct from the "After" pair above, and null is again passed as the
                    // can-execute argument.
                    insertNewShapeSizeBeforeCommand = new ActionRibbonCommand<IShapeSizeDataViewModel>(InsertNewShapeSizeBeforesCommand_Executed, null);
                    ActionRibbonCommandInitializer.InitAsInsertNewShapeSizeBeforesCommand(insertNewShapeSizeBeforeCommand);
                }

                return insertNewShapeSizeBeforeCommand;
            }
        }

        #endregion InsertNewShapeSizeBeforeCommand

        #region InsertShapeSizesCommand

        /// <summary>
        /// Cached parameterless command, unlike the neighbouring size commands that take a size
        /// parameter.
        /// </summary>
        private ActionRibbonCommand insertShapeSizesCommand;

        public ActionRibbonCommand InsertShapeSizesCommand
        {
            get
            {
                if (insertShapeSizesCommand == null)
                {
                    // Only an execute handler is supplied here.
                    insertShapeSizesCommand = new ActionRibbonCommand(InsertShapeSizesCommand_Executed);
                    ActionRibbonCommandInitializer.InitAsInsertShapeSizesCommand(insertShapeSizesCommand);
                }

                return insertShapeSizesCommand;
            }
        }

        #endregion InsertShapeSizesCommand

        #region MoveShapeSizeDownCommand

        /// <summary>
        /// Cached generic command for moving a size downward.
        /// </summary>
        private ActionRibbonCommand<IShapeSizeDataViewModel> moveShapeSizeDownCommand;

        public ActionRibbonCommand<IShapeSizeDataViewModel> MoveShapeSizeDownCommand
        {
            get
            {
                if (moveShapeSizeDownCommand == null)
                {
                    // Down and up each pass their own can-execute handler, so availability is
                    // evaluated separately for each direction and each parameter.
                    moveShapeSizeDownCommand = new ActionRibbonCommand<IShapeSizeDataViewModel>(MoveShapeSizeDownCommand_Executed, MoveShapeSizeDownCommand_CanExecute);
                    // The initializer method names for the move commands include "SetAs".
                    ActionRibbonCommandInitializer.InitAsSetAsMoveShapeSizeDownCommand(moveShapeSizeDownCommand);
                }

                return moveShapeSizeDownCommand;
            }
        }

        #endregion MoveShapeSizeDownCommand

        #region MoveShapeSizeUpCommand

        /// <summary>
        /// Cached generic command for moving a size upward.
        /// </summary>
        private ActionRibbonCommand<IShapeSizeDataViewModel> moveShapeSizeUpCommand;

        public ActionRibbonCommand<IShapeSizeDataViewModel> MoveShapeSizeUpCommand
        {
            get
            {
                if (moveShapeSizeUpCommand == null)
                {
                    // Wired to MoveShapeSizeUpCommand_Executed and
                    // MoveShapeSizeUpCommand_CanExecute.
                    moveShapeSizeUpCommand = new ActionRibbonCommand<IShapeSizeDataViewModel>(MoveShapeSizeUpCommand_Executed, MoveShapeSizeUpCommand_CanExecute);
                    ActionRibbonCommandInitializer.InitAsSetAsMoveShapeSizeUpCommand(moveShapeSizeUpCommand);
                }

                return moveShapeSizeUpCommand;
            }
        }

        #endregion MoveShapeSizeUpCommand

        #region OpenRegradingShapeSizeDialogCommand

        /// <summary>
        /// Cached generic command that opens the regrading dialog for a given size.
        /// </summary>
        private ActionRibbonCommand<IShapeSizeDataViewModel> openRegradingShapeSizeDialogCommand;

        public ActionRibbonCommand<IShapeSizeDataViewModel> OpenRegradingShapeSizeDialogCommand
        {
            get
            {
                if (openRegradingShapeSizeDialogCommand == null)
                {
                    // The can-execute argument is null, as with the insert commands.
                    openRegradingShapeSizeDialogCommand = new ActionRibbonCommand<IShapeSizeDataViewModel>(OpenRegradingShapeSizeDialogCommand_Executed, null);
                    ActionRibbonCommandInitializer.InitAsOpenRegradingShapeSizeDialogCommand(openRegradingShapeSizeDialogCommand);
                }

                return openRegradingShapeSizeDialogCommand;
            }
        }

        #endregion OpenRegradingShapeSizeDialogCommand

        #region MultiRefreshCommand

        /// <summary>
        /// Cached parameterless command behind MultiRefreshCommand.
        /// </summary>
        private ActionRibbonCommand multiRefreshCommand;

        public ActionRibbonCommand MultiRefreshCommand
        {
            get
            {
                if (multiRefreshCommand == null)
                {
                    // Execution goes to MultiRefreshCommand_Executed. The presentation comes from
                    // InitAsMultiRefreshCommand.
                    multiRefreshCommand = new ActionRibbonCommand(MultiRefreshCommand_Executed);
                    ActionRibbonCommandInitializer.InitAsMultiRefreshCommand(multiRefreshCommand);
                }

                return multiRefreshCommand;
            }
        }

        #endregion MultiRefreshCommand

        #region RefreshCommand

        /// <summary>
        /// Cached parameterless command behind RefreshCommand.
        /// </summary>
        private ActionRibbonCommand refreshCommand;

        public ActionRibbonCommand RefreshCommand
        {
            get
            {
                if (refreshCommand == null)
                {
                    // Execution goes to RefreshCommand_Executed. It is kept separate from the
                    // multi refresh command above.
                    refreshCommand = new ActionRibbonCommand(RefreshCommand_Executed);
                    ActionRibbonCommandInitializer.InitAsRefreshCommand(refreshCommand);
                }

                return refreshCommand;
            }
        }

        #endregion RefreshCommand

        #region ShowFabricPieceHeaderCommand

        public ActionRibbonCommand ShowFabricPieceHeaderCommand
        {
            get
            {
                if (showFabricPieceHeaderCommand == null)
                {
                    // Running the command flips IsMixedItemHeaderAlwaysVisible, so false becomes
                    // true and true becomes false. The label key is set inline here instead of
                    // through ActionRibbonCommandInitializer.
                    showFabricPieceHeaderCommand = new ActionRibbonCommand(() => IsMixedItemHeaderAlwaysVisible = !IsMixedItemHeaderAlwaysVisible, ShowFabricPieceHeaderCommand_CanExecute)
                    {
                        LabelTranslationKey = "ShowFabricPieceHeader_ScreenTipLabel"
                    };
                }
                return showFabricPieceHeaderCommand;
            }
        }

        #endregion ShowFabricPieceHeaderCommand

        #region ShowAllSizesCommand

        public ActionRibbonCommand ShowAllSizesCommand
        {
            get
            {
                if (showAllSizesCommand == null)
                {
                    // Same toggle shape, applied to IsAllSizesVisible. CanShowAllSizes decides
                    // availability, and the small image and screen-tip header come from the object
                    // initializer.
                    showAllSizesCommand = new ActionRibbonCommand(() => IsAllSizesVisible = !IsAllSizesVisible, CanShowAllSizes)
                    {
                        ImageSourceSmallKey = "ShowAllSize16",
                        ScreenTipHeaderTranslationKey = "ShowAllSizeShapeView"
                    };
                }
                return showAllSizesCommand;
            }
        }

        #endregion ShowAllSizesCommand 

        #region ShowDimensioningMasterSlaveCommand

        public ActionRibbonCommand ShowDimensioningMasterSlaveCommand
        {
            get
            {
                if (showDimensioningMasterSlaveCommand == null)
                {
                    // Inverts IsGradingDimensionMastersVisible on each run.
                    // CanShowDimensioningMasterSlave controls availability.
                    showDimensioningMasterSlaveCommand = new ActionRibbonCommand(() => IsGradingDimensionMastersVisible = !IsGradingDimensionMastersVisible, CanShowDimensioningMasterSlave)
                    {
                        ImageSourceSmallKey = "MainDimensionShapeView16",
                        ScreenTipHeaderTranslationKey = "ShapeGradingView_ShowMasterDimension"
                    };
                }
                return showDimensioningMasterSlaveCommand;
            }
        }
        #endregion ShowDimensioningMasterSlaveCommand

        #region ShowDimensioningValueCommand

        public ActionRibbonCommand ShowDimensioningValueCommand
        {
            get
            {
                if (showDimensioningValueCommand == null)
                {
                    // Inverts IsGradingDimensionVisible on each run. CanShowDimensioningValues
                    // controls availability.
                    showDimensioningValueCommand = new ActionRibbonCommand(() => IsGradingDimensionVisible = !IsGradingDimensionVisible, CanShowDimensioningValues)
                    {
                        ImageSourceSmallKey = "MainAndSubDimensionShapeView16",
                        ScreenTipHeaderTranslationKey = "ShowDimensionShapeViewOption"
                    };
                }
                return showDimensioningValueCommand;
            }
        }

        #endregion ShowDimensioningValueCommand

        #region ShowDimensioningWithCorrectionCommand

        public ActionRibbonCommand ShowDimensioningWithCorrectionCommand
        {
            get
            {
                if (showCorrectionValuesCommand == null)
                {
                    // Inverts IsGradingDimensionCorrectionValueVisible, and the result is stored
                    // in showCorrectionValuesCommand. CanShowDimensioningCorrectionValues controls
                    // availability.
                    showCorrectionValuesCommand = new ActionRibbonCommand(() => IsGradingDimensionCorrectionValueVisible = !IsGradingDimensionCorrectionValueVisible, CanShowDimensioningCorrectionValues)
                    {
                        ImageSourceSmallKey = "CorrectionDimensionShapeView16",
                        ScreenTipHeaderTranslationKey = "ShowDimensionCorrectionShapeView"
                    };
                }
                return showCorrectionValuesCommand;
            }
        }

        #endregion ShowDimensioningWithCorrectionCommand

        #region ShowControlDimensioningCommand

        public ActionRibbonCommand ShowControlDimensioningCommand
        {
            get
            {
                if (showControlDimensioningCommand == null)
                {
                    // Inverts IsControlDimensionVisible on each run. CanShowControlDimensionings
                    // controls availability.
                    showControlDimensioningCommand = new ActionRibbonCommand(() => IsControlDimensionVisible = !IsControlDimensionVisible, CanShowControlDimensionings)
                    {
                        ImageSourceSmallKey = "ControlDimensionShapeView16",
                        ScreenTipHeaderTranslationKey = "ShapeGradingView_ShowControlDimensions"
                    };
                }
                return showControlDimensioningCommand;
            }
        }

        #endregion ShowControlDimensioningCommand

        /// <summary>
        /// Backed by the showKnittingAreas field. Apart from IsInvolvedUser and
        /// ShapeGoesRegionCommands, it is the only command member here outside its own region
        /// block.
        /// </summary>
        public ActionRibbonCommand HideKnittingRanges
        {
            get
            {
                if (showKnittingAreas == null)
                {
                    // This is not a toggle. Every run assigns KnittingRangeShowMode.Hide, so
                    // running it twice leaves the mode at Hide, and CanHideKnittingRange decides
                    // availability.
                    showKnittingAreas = new ActionRibbonCommand(() => { ShapeViewOptionViewModel.KnittingRangeShowMode = KnittingRangeShowMode.Hide; }, CanHideKnittingRange)
                    {
                        // The small and large images are rendered separately from the same drawing
                        // brush, at 16 by 16 and at 32 by 32. The brush is therefore loaded twice
                        // on first creation.
                        LabelTranslationKey = "GksView2_StatusBar_ShowKnittingAreas",
                        ImageSourceSmall = ImageLibrary.LoadDrawingBrush("KnittingRangeType16", false).CreateBitmap(16, 16),
                        ImageSourceLarge = ImageLibrary.LoadDrawingBrush("KnittingRangeType16", false).CreateBitmap(32, 32)
                    };
                }
                return showKnittingAreas;
            }
        }

        #endregion
        #region ShapeGoesRegionCommands
        /// <summary>
        /// Exposes a sequence of ribbon commands for binding. Unlike the single-command properties,
        /// it keeps no backing field, so each read builds its result again.
        /// </summary>
        public IEnumerable<ActionRibbonCommand> ShapeGoesRegionCommands
        {
            get
            {
                if (false /* other version: ShapeCollectionViewModel.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.StartProjectKnitting || ShapeCollectionViewModel.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.StartProjectWeft (PatternProjectKind holds no start projects) */)
                {
                    var collection = ShapeCollectionViewModel.PatternProjectDataViewModel.PatternCollectionViewModel;

                    if (collection != null)
                    {
                        return collection.AllSinglePatternCollection.Select(item =>
                        {
                            var cmd = new ActionRibbonCommand(() =>
                            {
                                ShapeGoesSinglePattern_Executed(item);
                            }) { Label = item.Name, ImageSourceSmall = item.DesignThumbnail.ThumbnailStream16X16.ToImageSource() };

                            return cmd;
                        });
                    }
                }

                // Reaching this line returns a new, empty list for the caller, rather than a
                // shared or cached collection.
                return new List<ActionRibbonCommand>();
            }
        }
        #endregion
        #region IsInputModeStitches
        /// <summary>
        /// Computed on every read and backed by no field, so no change notification is raised from
        /// here when the active shape or its input type changes.
        /// </summary>
        public bool IsInputModeStitches
        {
            get
            {
                // Without an active single shape the answer is false, so a null shape never
                // reaches the comparison below.
                if (CurrentActiveSingleShapeDataViewModel != null)
                {
                    // Equals on the enum value compares values after boxing the argument. The
                    // result is true only for ShapeInputType.Stitches.
                    return CurrentActiveSingleShapeDataViewModel.ShapeInputType.Equals(ShapeInputType.Stitches);
                }

                return false;
            }
        }
        #endregion IsInputModeStitches
        #region Interface "IGksViewViewModel"

        #region Debug

        #region IsDebugShowLineInfo

        /// <summary>
        /// Debug flag, false by default. When it changes, the mixed items are rebuilt.
        /// </summary>
        private bool isDebugShowLineInfo = false;

        /// <summary>
        /// Es wird wenn wahr in jeder Linie der DebugText gedruckt welches er aus der letzten Berechnung
        /// der Editor2ViewModelHelper in der Property DebugInfo gespeicht wurde.
        /// </summary>
        public bool IsDebugShowLineInfo
        {
            get { return this.isDebugShowLineInfo; }
            set
            {
                // The early return keeps a repeated assignment of the same value from raising a
                // notification and from rebuilding every canvas item.
                if (this.isDebugShowLineInfo == value) { return; }
                this.isDebugShowLineInfo = value;
                OnAutoPropertyChanged();

                // The rebuild runs after the field is stored and the notification has fired, so
                // the regenerated items see the new flag.
                UpdateMixedItems();
            }
        }
        #endregion IsDebugShowLineInfo

        #region IsDebugShowLineSteppingInfo

        /// <summary>
        /// Debug flag, false by default, paired with a rebuild of the mixed items.
        /// </summary>
        private bool isDebugShowLineSteppingInfo = false;

        /// <summary>
        /// Es werden wenn wahr für jede Linie die Namen der Schrittpunkte formatiert im Canvas angezeigt.
        /// </summary>
        public bool IsDebugShowLineSteppingInfo
        {
            get { return this.isDebugShowLineSteppingInfo; }
            set
            {
                // The unchanged-value guard avoids a needless UpdateMixedItems call.
                if (this.isDebugShowLineSteppingInfo == value) { return; }
                this.isDebugShowLineSteppingInfo = value;
                OnAutoPropertyChanged();

                // The mixed items are regenerated so that the stepping point names appear or
                // disappear.
                UpdateMixedItems();
            }
        }
        #endregion IsDebugShowLineSteppingInfo

        #region IsDebugShowZLayerInfo

        /// <summary>
        /// Debug flag, false by default, for showing the ZLayer value.
        /// </summary>
        private bool isDebugShowZLayerInfo = false;

        /// <summary>
        /// Zeigt den <see cref="GksBrandLogoViewModel.ZLayer"/> Wert an.
        /// </summary>
        public bool IsDebugShowZLayerInfo
        {
            get { return this.isDebugShowZLayerInfo; }
            set
            {
                // The same guard: an equal value neither notifies nor rebuilds.
                if (this.isDebugShowZLayerInfo == value) { return; }
                this.isDebugShowZLayerInfo = value;
                OnAutoPropertyChanged();

                // The rebuild applies the flag to the items that are regenerated.
                UpdateMixedItems();
            }
        }
        #endregion IsDebugShowZLayerInfo

        #region IsDebugShowDebugOutput

        /// <summary>
        /// Debug flag, false by default. Unlike the other flags, it is pushed into the existing
        /// items rather than triggering a rebuild.
        /// </summary>
        private bool isDebugShowDebugOutput = false;

        public bool IsDebugShowDebugOutput
        {
            get { return this.isDebugShowDebugOutput; }
            set
            {
                // An equal value returns before the notification and before the fan-out below.
                if (this.isDebugShowDebugOutput == value) { return; }
                this.isDebugShowDebugOutput = value;
                OnAutoPropertyChanged();
                // Copies the value into each GksFabricPieceViewModel currently in MixedItems, and
                // MixedItems is not rebuilt. Fabric pieces added after this assignment do not
                // receive the value from this setter.
                MixedItems.OfType<GksFabricPieceViewModel>().ForEach(m => m.IsDebugShowDebugOutput = value);
            }
        }
        #endregion IsDebugShowDebugOutput

        #region IsDebugShowGradingPointInfo

        /// <summary>
        /// Debug flag, false by default, for showing grading point keys.
        /// </summary>
        private bool isDebugShowGradingPointInfo = false;

        /// <summary>
        /// Es wird wenn wahr für jeden Schrittpunkt im debug der Schlüssel im Canvas angezeigt.
        /// </summary>
        public bool IsDebugShowGradingPointInfo
        {
            get { return this.isDebugShowGradingPointInfo; }
            set
            {
                // The guard keeps a repeated value from reaching UpdateMixedItems.
                if (this.isDebugShowGradingPointInfo == value) { return; }
                this.isDebugShowGradingPointInfo = value;
                OnAutoPropertyChanged();
                // UpdateMixedItems runs last, after the notification, so it reads the stored flag.
                UpdateMixedItems();
            }
        }
        #endregion IsDebugShowGradingPointInfo

        #region IsDebugShowPatternElementRasterImage

        /// <summary>
        /// Debug flag, false by default, for rendering pattern element components as raster images.
        /// </summary>
        private bool isDebugShowPatternElementRasterImage = false;

        /// <summary>
        /// Wenn gesetzt, werden alle PaternElementKomponenten als RasterImage gerändert die gerändert werden wollen.
        /// </summary>
        public bool IsDebugShowPatternElementRasterImage
        {
            get { return this.isDebugShowPatternElementRasterImage; }
            set
            {
                // An equal value leaves the mixed items untouched.
                if (this.isDebugShowPatternElementRasterImage == value) { return; }
                this.isDebugShowPatternElementRasterImage = value;
                OnAutoPropertyChanged();
                // Regenerating the items is what applies the raster mode to them.
                UpdateMixedItems();
            }
        }
        #endregion IsDebugShowPatternElementRasterImage

        #region IsMoveableGradingPointsSetToRelativeMovements

        /// <summary>
        /// Flag, false by default, exposed only through notification. Its setter triggers no
        /// rebuild.
        /// </summary>
        private bool isMoveableGradingPointsSetToRelativeMovements = false;

        /// <summary>
        /// True, wenn die <see cref="GradingPointViewModel.MoveTranslationGeometry"/> auf relative Verschiebungen gesetzt ist.
        /// </summary>
        public bool IsMoveableGradingPointsSetToRelativeMovements
        {
            get { return this.isMoveableGradingPointsSetToRelativeMovements; }
            set
            {
                if (this.isMoveableGradingPointsSetToRelativeMovements == value) { return; }
                this.isMoveableGradingPointsSetToRelativeMovements = value;
                // Only the change notification is raised. Anything that depends on this value must
                // observe the notification or read the property itself.
                OnAutoPropertyChanged();
            }
        }
        #endregion IsMoveableGradingPointsSetToRelativeMovements

        #region IsMoveShapeLinePointsViaCursorKeys

        /// <summary>
        /// Flag, false by default, switched by MoveShapeLinePointsViaCursorKeysCommand.
        /// </summary>
        private bool isMoveShapeLinePointsViaCursorKeys = false;

        /// <summary>
        /// True, if the LinePoints in current Shape can be moved per cursorkeys.
        /// </summary>
        public bool IsMoveShapeLinePointsViaCursorKeys
        {
            get { return this.isMoveShapeLinePointsViaCursorKeys; }
            set
            {
                if (this.isMoveShapeLinePointsViaCursorKeys == value) { return; }
                this.isMoveShapeLinePointsViaCursorKeys = value;
                // Only notifies, with no UpdateMixedItems call. The effect depends on the code
                // that reads the flag when a key is handled.
                OnAutoPropertyChanged();
            }
        }
        #endregion IsMoveShapeLinePointsViaCursorKeys

        #region IsInvolvedUser
        /// <summary>
        /// Gets whether the current user is the developer working on the app.
        /// </summary>
        public static bool IsInvolvedUser
        {
            // Equals performs an ordinal, case-sensitive comparison of the logon name against a
            // fixed literal, so a name that differs only in letter case yields false. Being
            // static, the result does not depend on any view model instance.
            get { return Environment.UserName.Equals("dev_user"); }
        }
        #endregion IsInvolvedUser

        #region MoveShapeLinePointsViaCursorKeysCommand

        /// <summary>
        /// Lazily built command that switches the cursor-key move flag.
        /// </summary>
        public ActionRibbonCommand MoveShapeLinePointsViaCursorKeysCommand
        {
            get
            {
                if (debugMoveShapeLinePointsViaCursorKeysCommand == null)
                {
                    // Each run inverts IsMoveShapeLinePointsViaCursorKeys.
                    // IsDebugMoveShapeLinePointsViaCursorKeys_CanExecute controls availability.
                    debugMoveShapeLinePointsViaCursorKeysCommand = new ActionRibbonCommand(
                        () => { IsMoveShapeLinePointsViaCursorKeys = !IsMoveShapeLinePointsViaCursorKeys; }
                        , IsDebugMoveShapeLinePointsViaCursorKeys_CanExecute)
                    {
                        // The presentation is set inline: a screen-tip description key and a small
                        // image rendered at 16 by 16 from a drawing brush.
                        ScreenTipDescriptionTranslationKey = "ShapeGradingViewModel_MoveShapePointsWithKeyboard_Tooltip",
                        ImageSourceSmall = ImageLibrary.LoadDrawingBrush("MoveWithKeyboardKeys16", false).CreateBitmap(16, 16, true),
                    };
                }

                // Later reads return this stored instance, so the toggle stays bound to the one
                // command object.
                return debugMoveShapeLinePointsViaCursorKeysCommand;
            }
        }

        #endregion MoveShapeLinePointsViaCursorKeysCommand

        #endregion Debug

        #endregion Interface "IGksViewViewModel"
    }
}
