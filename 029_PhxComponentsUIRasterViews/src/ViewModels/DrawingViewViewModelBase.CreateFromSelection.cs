/*
 * Builds the drawing view's commands for opening local arrangements, writes the active drawing
 * tool's echo into the raster state, and turns the current selection or echo into pattern
 * elements, color arrangements or module arrangements. For an echo,
 * ExternalDrawingComponentsManagementViewModel supplies an echo business for the active tool. The
 * echo it computes is handed to IHitPointApply, either to write into the state or to build a
 * pattern element that is then delocalized. Arrangement creation first shows
 * IChangeNameBeforeCreationDialog modally and continues only on Success, while Cancel still
 * returns true. StateData selection, GlobalStatus and TransactionGroupId are shared by all of
 * these paths.
 */
using Phx.Components.Business;
using Phx.Components.Business.AttributeManagement;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.Native.Drawing;
using Phx.Components.Native.Measure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Commands.CreationJobs;
using Phx.Components.ViewModelFactory.UIManagement;
using Phx.Components.ViewModelFactory.UIManagement.Technic;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Enums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Phx.Components.Technic;
using Phx.Components.UI.Broadcasting.ViewModels;
using Phx.Components.UI.RasterViews.Abstraction.Interfaces;
using Phx.Components.UI.RasterViews.Common.DrawingTools;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.ViewModels.CursorEcho;
using Phx.Components.UI.RasterViews.ViewModels.DrawingBusinessManagement;
using Phx.Components.UI.RasterViews.ViewModels.EvidenceMessages;
using Phx.Components.UI.RasterViews.ViewModels.Options;
using Phx.Components.UI.RasterViews.Views;
using Phx.Components.UI.VmControls.Common;
using Phx.Components.UI.VmControls.Common.MouseOverStateData;
using Phx.Components.UI.VmControls.VisionToggleControl;
using Phx.Components.UI.VmControls.PatternBrowserWidget;
using Phx.Components.UI.VmControls.ProcessingState;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.Needle.CreateRacking;
using Phx.Components.UI.Dialogs.Pattern.Arrangements;
using Phx.Components.UI.Dialogs.Pattern.ChangeNameBeforeCreation;
using Phx.Components.UI.Dialogs.Pattern.ElementBrowser;
using Phx.Translation;
using EventAggregator = Phx.Components.Infrastructure.EventAggregator;
using Timer = System.Timers.Timer;
using UserControl = System.Windows.Controls.UserControl;
using Phx.Components.Business.Localizing;
using Phx.Components.UI.RasterViews.Behaviors.DragAndDrop;

namespace Phx.Components.UI.RasterViews.ViewModels
{
    public abstract partial class DrawingViewViewModelBase : RasterViewViewModel, IMouseOverStateDataDataSource
    {
        #region Properties

        /// <summary>
        /// Each read of this property builds a new ActionRibbonCommand with its label, hotkey and
        /// help topic, so two reads never return the same instance. It resolves the same
        /// OpenArrangement hotkey action as OpenLocalModuleArrangementCommand.
        /// </summary>
        public ActionRibbonCommand OpenLocalColorArrangementCommand =>
            new(() => OnOpenLocalColorArrangementExecute(), OnOpenLocalColorArrangementCanExecute,
                true)
            {
                LabelTranslationKey = "SymbolView_ContextMenuItem_NdOpenCaInKeEditor",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(
                    HotkeyActions.OpenArrangement, typeof(IHotkeyConfigurationDrawingView)),
                HelpTopic = HelpTopicId.CaEditor
            };

        /// <summary>
        /// Only a label is set on this command; unlike the two arrangement commands it has no
        /// hotkey and no help topic.
        /// </summary>
        public ActionRibbonCommand OpenLocalFormModuleCommand => 
            new (() => OnOpenLocalFormModuleExecute(), OnOpenLocalFormModuleCanExecute, true)
            {
                LabelTranslationKey = "SymbolView_ContextMenu_FormModuleEdit",
            };

        public ActionRibbonCommand OpenLocalModuleArrangementCommand =>
            new(() => OnOpenLocalModuleArrangementExecute(), OnOpenLocalModuleArrangementCanExecute,
                true)
            {
                LabelTranslationKey = "SymbolView_ContextMenuItem_NdOpenMaInKeEditor",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(
                    HotkeyActions.OpenArrangement, typeof(IHotkeyConfigurationDrawingView)),
                HelpTopic = HelpTopicId.CaEditor
            };

        public RasterViewOptionsViewModelBase RasterViewOptionsViewModelBase { get; protected set; }

        public override double VerticalOffsetNdArea
        {
            get => verticalOffsetNdArea;
            // The base stores the offset and the change is announced before the last mouse
            // position is re-synced, so the sync sees the new offset.
            set
            {
                base.VerticalOffsetNdArea = value;
                OnAutoPropertyChanged("VerticalOffsetNdArea");
                SyncLastMousePosition();
            }
        }

        public override double ViewportHeightNdArea
        {
            get => base.ViewportHeightNdArea;
            set
            {
                // double.Epsilon is the smallest positive double, so only values that are exactly
                // equal are skipped; 300.0 against 300.0000001 still reaches the base setter.
                if (Math.Abs(ViewportHeightNdArea - value) < double.Epsilon)
                {
                    return;
                }

                base.ViewportHeightNdArea = value;
            }
        }

        public override double ViewportWidthNdArea
        {
            get => base.ViewportWidthNdArea;
            set
            {
                // Same exact-equality guard as the height: only a value that actually differs is
                // passed to the base setter.
                if (Math.Abs(ViewportWidthNdArea - value) < double.Epsilon)
                {
                    return;
                }

                base.ViewportWidthNdArea = value;
            }
        }

        public bool GetShowRacking()
        {
            // Reads ShowRacking from VmfRasterViewOptionsBaseViewModel, while the hit point paths
            // below read it through
            // RasterViewOptionsViewModelBase.VmfRasterViewBaseOptionsViewModel.
            return VmfRasterViewOptionsBaseViewModel.ShowRacking;
        }

        public IStateDataBase DrawingWorkingState
        {
            get => drawingWorkingState;
            set
            {
                // Compares references, not contents: assigning the same instance raises no
                // notification, but a different instance with equal data does.
                if (!ReferenceEquals(drawingWorkingState, value))
                {
                    drawingWorkingState = value;
                    OnAutoPropertyChanged("DrawingWorkingState");
                }
            }
        }

        public IStateDataBase VisualWorkingState
        {
            get=> visualWorkingState;
            set
            {
                if (!ReferenceEquals(visualWorkingState, value))
                {
                    visualWorkingState = value;
                    OnAutoPropertyChanged("VisualWorkingState");
                }
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Returns silently when there is no raster image, no echo business for the tool, or no
        /// echo. Otherwise the echo is applied inside a transaction and any non-successful result
        /// becomes an error message; the echo is disposed when the method returns.
        /// </summary>
        public virtual void CallHitPointApply(DrawingToolBase drawingToolBase)
        {
            if (RasterImage is not { } rasterImage)
            {
                return;
            }

            // The insert extension mode is read once and given to both the echo calculation and
            // Apply, so both work from the same mode.
            var insertExtensionMode = ExternalDrawingComponentsManagementViewModel.Get3rdPartyInsertExtensionMode();

            var rasterImageEchoBusiness =
                ExternalDrawingComponentsManagementViewModel
                    .GetDrawingToolDependentRasterImageEchoBusiness(drawingToolBase);
            if (rasterImageEchoBusiness == null)
            {
                return;
            }

            using var echo = rasterImageEchoBusiness.CalculateEchoForRasterImage(
                insertExtensionMode,
                GlobalStatus.DrawingAttributeInsertMode,
                rasterImage.HorizontalStateOffset
            );

            if (echo == null)
            {
                return;
            }

            HitPointApplyResult result;

            // Both flags are read before the transaction opens and are passed unchanged to Apply.
            var showRacking = RasterViewOptionsViewModelBase.VmfRasterViewBaseOptionsViewModel.ShowRacking;
            var shapeDrawActive = DependencyInjectionFactory.GetInstance<IGlobalStatus>().IsDrawingWithSelectionModeActive;

            // The transaction is keyed by the tool's transaction id and the view's group, and it
            // is disposed right after Apply, before any error handling.
            using (new TransactionUnit(GetTransactionIdForDrawing(drawingToolBase), true, TransactionGroupId))
            {
                result = DependencyInjectionFactory.GetInstance<IHitPointApply>().Apply(
                    echo,
                    insertExtensionMode,
                    rasterImage.HorizontalStateOffset,
                    showRacking,
                    null,
                    shapeDrawActive
                );
            }

            // A failed apply throws nothing; the result is only turned into an error message
            // through SetErrorMessage.
            if (result != HitPointApplyResult.Sucessfull)
            {
                SetErrorMessage(result);
            }
        }

        public bool CanCreateAndLocalizePatternElementFromSelection()
        {
            // Pattern element creation depends on the kind of selection in StateDataBaseViewModel,
            // not only on whether something is selected.
            return CheckForDesignStateSelectionToAllowPatternElementCreation(StateDataBaseViewModel);
        }

        public bool CanCreateColorArrangementFromSelection()
        {
            // Color and module arrangement creation both need a selected row; a null StateData
            // yields false.
            return StateData?.IsRowSelected ?? false;
        }

        public bool CanCreateModuleArrangementFromSelection()
        {
            return StateData?.IsRowSelected ?? false;
        }

        public bool CanProtectSelection()
        {
            if (false /* StateData?.StateKind == StateKind.Standard (other version) */)
                return false;
            return StateData?.IsSelected ?? false;
        }

        public bool CanRemoveProtectionAtPattern()
        {
            if (StateData != null)
            {
                if (false /* StateData.StateKind == StateKind.Standard (other version) */)
                    return false;

                // Removing protection from the whole pattern needs only existing protected ranges;
                // the selection variant below also needs a selection.
                return HasStateProtectedRanges;
            }
            return false;
        }

        public bool CanRemoveProtectionAtSelection()
        {
            if (StateData != null)
            {
                if (false /* StateData.StateKind == StateKind.Standard (other version) */)
                    return false;

                return HasStateProtectedRanges && StateData.IsSelected;
            }
            return false;
        }

        public override void Cleanup()
        {
            // Events are detached first so that no handler reaches the child view models while
            // they are being torn down.
            DetachEvents();

            ExternalDrawingComponentsManagementViewModel.Cleanup();
            CursorEchoViewModel.Cleanup();

            CdAreaContextMenuViewModel?.Cleanup();
            // The context menu and tooltip view models are cleaned and then released; the other
            // children are cleaned but stay referenced.
            CdAreaContextMenuViewModel = null;

            CdAreaTooltipViewModel?.Cleanup();
            CdAreaTooltipViewModel = null;

            DrawingToolsControllerViewModel.Cleanup();

            RasterViewOptionsViewModelBase?.Cleanup();
            MouseOverStateDataViewModel?.Cleanup();
            NeedleDataToolTipViewModel?.Cleanup();
            EvidenceMessagesViewModel?.Cleanup();

            // The base cleanup runs last, after every child owned by this partial class.
            base.Cleanup();
        }

        public virtual void ClearStateDataSelection()
        {
            // Virtual hook whose base behaviour only clears the selection inside the execution
            // area.
            ClearStateDataSelectionInExecutionArea();
        }

        public void ClearStateDataSelectionInExecutionArea()
        {
            // With a raster filter present, only the filtered area is cleared; otherwise every row
            // of StateData is cleared. That branch uses StateData without a null check.
            if (RasterImage?.Filter != null)
            {
                DependencyInjectionFactory.GetInstance<IStateSelection>()
                    .ClearSelection(RasterImage.Filter, true, TransactionGroupId, true);
            }
            else
            {
                DependencyInjectionFactory.GetInstance<IStateSelection>()
                    .ClearSelection(StateData.Rows, true, TransactionGroupId, true);
            }
        }

        public (bool success, Position<int> lowerLeftPosition) CopyDrawingEchoToClipboard()
        {
            // The echo comes from the tool that is active in the Nd area; with no such tool
            // nothing is copied.
            var drawingToolBase =
                DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdArea;
            if (drawingToolBase == null)
            {
                return (false, Position<int>.Empty);
            }

            var patternElement = CreateNewPatternElementFromDrawingEcho(drawingToolBase);

            if (patternElement != null)
            {
                // The position is taken from the active drawing view model's hit point bounding
                // rectangle: for a rectangle at X=12, Y=40 the result is (12, 40).
                var bottomLeftPosition = GlobalStatus.CurrentActiveDrawingNdAreaViewModel.HitPointsBoundingRectangle
                    .Y;
                var lowerLeftPosition =
                    new Position<int>(
                        GlobalStatus.CurrentActiveDrawingNdAreaViewModel.HitPointsBoundingRectangle.X,
                        bottomLeftPosition);

                // The pattern element is placed on the clipboard and in global status only when
                // the echo produced one.
                SetPatternElementToClipboardAndGlobalStatus(patternElement);
                return (true, lowerLeftPosition);
            }

            return (false, Position<int>.Empty);
        }

        public (bool success, Position<int> lowerLeftPosition) CopySelectionToClipboard()
        {
            // Any temporary echo application and selection restoring happens inside
            // CreatePatternElementFromSelection before the element comes back here.
            var (patternElement, originalKeRelativePosition) = CreatePatternElementFromSelection();

            if (patternElement != null)
            {
                SetPatternElementToClipboardAndGlobalStatus(patternElement);
                // On success the cursor echo hotspot is moved to the mouse position within the
                // selected area, and the header's global status item is made visible.
                SetCursorEchoHotspotToMousePositionInSelectedArea();
                CdHeaderManagementViewModel.SetGlobalStatusItemVisible();
                return (true, originalKeRelativePosition);
            }

            return (false, Position<int>.Empty);
        }

        public void CreateAndLocalizePatternElementFromSelection()
        {
            // The kind check runs before the name dialog, so an unsupported selection only shows a
            // message and no dialog opens.
            if (!CanCreateAndLocalizePatternElementFromSelection())
            {
                PhxMessageBox.Show("This type is not supported for creation of Pattern Element");
                return;
            }

            var dialog =
                ChangeNameBeforeCreationDialog(out var newName, out var dialogExitState);

            // Only a Success exit continues; any other exit creates nothing.
            if (dialog.ExitState != DialogExitState.Success)
            {
                return;
            }

            var patternElement = CreatePatternElementFromSelection().PatternElement;

            if (patternElement != null)
            {
                if (false /* patternElement.MetaData.Source == PatternElementSource.PhxSymbolBrowser (other version) */)
                {
                    // patternElement.MetaData.Source = PatternElementSource.FromSelection; (other version: no such source here)
                }

                // Without a project pattern element collection the element is created but neither
                // localized nor opened.
                if (PatternProjectData?.PatternElementCollection != null)
                {
                    // Localizing into the project's collection yields a separate localized
                    // element. The form data tables are then localized from the original element
                    // onto it, and the dialog name is set on that localized copy, which is also
                    // the one opened.
                    DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizePatternElement(
                        patternElement,
                        PatternProjectData.PatternElementCollection,
                        out var localized,
                        true);

                    DependencyInjectionFactory.GetInstance<ILocalizer>()
                        .LocalizeFormDataTablesToPatternElement(localized, patternElement, localized);

                    localized.MetaData.Name = dialog.NameForCreation;

                    OpenPatternElement(localized);
                }
            }
        }

        public bool CreateColorArrangementFromSelection(bool doApplyCaToControlColumn, bool doOpenCaInEditor)
        {
            // Only design state or pattern element state is supported; for any other state the
            // method returns false before showing a dialog.
            var designState = StateData as IDesignStateData;
            var patternElementState = StateData as IPatternElementStateData;
            if (designState == null && patternElementState == null)
            {
                return false;
            }

            var nameMask = "CA";
            // The suggested name counts existing color arrangements: with 3 already present the
            // dialog starts with "CA4".
            nameMask += (PatternProjectDataViewModel.ColorArrangementCollectionViewModel.Collection.Count + 1).ToString();

            var changeNameInCreationDialog = DependencyInjectionFactory
                    .GetInstance< IChangeNameBeforeCreationDialog>();

            changeNameInCreationDialog.DialogHeader = Translation["CaSelectCreateViewsContextMenuTooltipHeader"].ToString();
            changeNameInCreationDialog.NameForCreation = nameMask;
            changeNameInCreationDialog.Topmost = true;
            changeNameInCreationDialog.DoModal(null, true);

            if (changeNameInCreationDialog.ExitState == DialogExitState.Success)
            {
                var caFromSelection = DependencyInjectionFactory.GetInstance<ICAFromSelection>();

                // A using declaration keeps this transaction open until the method returns, so
                // creation, applying to control columns and opening editors all run inside it.
                using var unit = new TransactionUnit(TransactionId.CreateCaFromSelection, true, TransactionGroupId);

                (IColorArrangementData CA, int[] SelectedIndecies)[]? createdCAs = null;
                if (designState != null)
                {
                    createdCAs = caFromSelection.Create(designState);
                }

                // If StateData implements both interfaces, this result replaces the one created
                // from the design state.
                if (patternElementState != null)
                {
                    createdCAs = caFromSelection.Create(patternElementState);
                }

                var startRows = new HashSet<IRowData>();
                // Start rows are only looked for when the design has pending forms and a non-zero
                // start element key. Rows come from VisualWorkingState, and a row counts when any
                // of its KeKey occurrences has an unflagged key equal to the start key.
                if (designState != null && designState.SinglePattern.PendingForms.Count > 0)
                {
                    var neededKey = designState.SinglePattern.StartData.StartElementKeyOrId.Key.Key;
                    if (neededKey != 0)
                    {
                        foreach (var row in VisualWorkingState.Rows)
                        {
                            var keKeys = row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).Occurrences.ToArray();
                            for (int i = 0; i < keKeys.Length; i++)
                            {
                                if (keKeys[i].UnFlaggedKey.Key == neededKey)
                                {
                                    startRows.Add(row);
                                    // The inner loop stops at the first match, and the HashSet
                                    // keeps each row once.
                                    break;
                                }
                            }
                        }
                    }
                }
                // These row indices mark the start area, which no created arrangement may be
                // applied over.
                var startRowIndecies = startRows
                    .Select(row => row.RowIndex)
                    .ToArray();

                if (createdCAs != null)
                {
                    if (doApplyCaToControlColumn)
                    {
                        var caCheck = DependencyInjectionFactory.GetInstance<ICACheck>();
                        var i = 1;
                        foreach (var (ca, caRowIndecies) in createdCAs)
                        {
                            // An arrangement touching a start row is skipped with an error
                            // message, and the loop continues with the rest. Skipped ones do not
                            // advance the counter: with three arrangements and the second skipped,
                            // the names are "CA4-1" and "CA4-2".
                            if (caRowIndecies.Intersect(startRowIndecies).Any())
                            {
                                ErrorMessage = Phx.Translation.TranslationManager.Translation["RasterView_ErrorMessage_HitPointApplyResult_CannotDrawInStartArea"].ToString();
                                continue;
                            }

                            caCheck.ColorArrangement = ca;
                            // A single arrangement takes the dialog name as it stands; several get
                            // a numbered suffix starting at 1.
                            if (createdCAs.Length == 1)
                            {
                                ca.MetaData.Name = changeNameInCreationDialog.NameForCreation;
                            }
                            else
                            {
                                ca.MetaData.Name = changeNameInCreationDialog.NameForCreation + "-" + i.ToString();
                                ++i;
                            }
                            // The check stamps the arrangement's validity and messages before it
                            // is written to the control columns.
                            caCheck.Check(/* applyFix: true - other version: no fix mode here */);
                            ApplyCaToControlColumns(ca, caRowIndecies);
                        }
                    }

                    if (doOpenCaInEditor)
                    {
                        // ToHashSet removes duplicates by default equality, so an arrangement
                        // listed in more than one tuple opens once. Skipped arrangements are
                        // opened too, and they keep their names unchanged.
                        foreach (var ca in createdCAs.Select(d => d.CA).ToHashSet())
                        {
                            OpenCaEditor(ca);
                        }
                    }

                    // True is returned even when every arrangement was skipped for touching the
                    // start area. False comes only from other dialog exits or when no arrangements
                    // were created.
                    return true;
                }
            }
            else if (changeNameInCreationDialog.ExitState == DialogExitState.Cancel)
            {
                return true;
            }

            return false;
        }

        public virtual bool CreateModuleArrangementFromSelection(bool doApplyMaToControlColumn, bool doOpenMaInEditor, bool createWithColors)
        {
            var nameMask = "MA";
            // The suggestion counts existing module arrangements: with 1 present the dialog starts
            // with "MA2".
            nameMask += (PatternProjectDataViewModel.ModuleArrangementCollectionViewModel.Collection.Count + 1).ToString();

            var changeNameInCreationDialog =
                DependencyInjectionFactory.GetInstance< IChangeNameBeforeCreationDialog>();

            changeNameInCreationDialog.DialogHeader = Translation["MaSelectCreateViewsContextMenuTooltipHeader"].ToString();
            changeNameInCreationDialog.NameForCreation = nameMask;
            changeNameInCreationDialog.Topmost = true;
            changeNameInCreationDialog.DoModal(null, true);

            if (changeNameInCreationDialog.ExitState == DialogExitState.Success)
            {
                // createWithColors is passed straight to the creator; a null result ends with
                // false.
                var modArr = DependencyInjectionFactory.GetInstance< IKAFromSelection>().Create(StateData, createWithColors);

                if (modArr != null)
                {
                    // The arrangement collection is looked up before the check, and the code does
                    // not test it for null.
                    var modArrCollection = StateData.FindModuleArrangementDataPresenter();

                    var maCheck = DependencyInjectionFactory.GetInstance< IMACheck>();
                    maCheck.ModuleArrangement = modArr;

                    var maCheckResult = maCheck.Check(true);
                    // A failed check returns false, and the arrangement is neither named nor added
                    // to the collection.
                    if (maCheckResult)
                    {
                        modArr.MetaData.Name = changeNameInCreationDialog.NameForCreation;

                        // Adding the arrangement and applying it to the control columns share one
                        // transaction; the editor opens after that transaction has closed.
                        using (new TransactionUnit(TransactionId.CreateKaFromSelection, true, TransactionGroupId))
                        {
                            modArrCollection.AddModuleArrangement(modArr);
                            if (doApplyMaToControlColumn)
                            {
                                ApplyKAtoControlColumns(modArr);
                            }
                        }

                        if (doOpenMaInEditor)
                        {
                            OpenKeEditor(modArr);
                        }

                        return true;
                    }
                }
            }
            else if (changeNameInCreationDialog.ExitState == DialogExitState.Cancel)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Извлечение эхо из векторного рисунка.
        /// </summary>
        public IPatternElementData? CreateNewPatternElementFromDrawingEcho(
            DrawingToolBase drawingToolBusinessRespondingBase)
        {
            // Each of these four guards returns null: no raster image, no drawing attributes, echo
            // mode inactive, or an active drawing area that is not in Symbol mode. Unlike
            // CallHitPointApply, this path opens no transaction.
            if (RasterImage is not { } rasterImage)
            {
                return null;
            }

            if (!GlobalStatus.DrawingAttributes.Any())
            {
                return null;
            }

            if (!GlobalStatus.IsDrawingToolEchoModeActive)
            {
                return null;
            }

            if (GlobalStatus.CurrentActiveDrawingNdAreaViewModel.WorkingMode !=
            WorkingModeKind.Symbol)
            {
                return null;
            }

            var rasterImageEchoBusiness =
                ExternalDrawingComponentsManagementViewModel
                    .GetDrawingToolDependentRasterImageEchoBusiness(drawingToolBusinessRespondingBase);
            if (rasterImageEchoBusiness != null)
            {
                var insertExtensionMode = ExternalDrawingComponentsManagementViewModel.Get3rdPartyInsertExtensionMode();

                using var echo =
                    rasterImageEchoBusiness.CalculateEchoForRasterImage(
                        insertExtensionMode,
                        GlobalStatus.DrawingAttributeInsertMode,
                        rasterImage.HorizontalStateOffset);
                if (echo != null)
                {
                    var hitPointApply = DependencyInjectionFactory.GetInstance<IHitPointApply>();
                    var newPatternElement = hitPointApply.CreatePatternElementFromEcho(
                        echo,
                        insertExtensionMode,
                        rasterImage.HorizontalStateOffset);
                    if (newPatternElement != null)
                    {
                        // The element built from the echo is exported through IDelocalizer, and
                        // only the delocalized copy leaves the method.
                        DependencyInjectionFactory.GetInstance<IDelocalizer>()
                            .ExportPatternElement(newPatternElement, out var delocalizedPatternElement);
                        // The intermediate element is cleaned up once it has been exported,
                        // because the caller receives the delocalized copy instead.
                        newPatternElement.Cleanup();
                        return delocalizedPatternElement;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Extraction of Pattern Element from selected area of rasterImage.StateDataBaseViewModel.StateData
        /// </summary>
        public virtual (IPatternElementData? PatternElement, Position<int> originalKeRelativePosition)
            CreatePatternElementFromSelection(bool usePatternElementForRotateSelection = false)
        {
            if (RasterImage == null)
            {
                return (null, Position<int>.Empty);
            }

            // Visible control data is converted to control data kinds; entries that convert to the
            // default value are dropped before the copy.
            var controlData = RasterImage.VisibleControlData
                .Select(d => d.ToControlDataKind())
                .Where(d => d != default)
                .ToArray();

            var showRacking = false;
            Stream? prevSelection = null;
            // The temporary apply path is taken only when there are no drawing attributes. Here
            // showRacking marks that this path ran, not a display option, and it is set even when
            // no echo is applied.
            if (!GlobalStatus.DrawingAttributes.Any())
            {
                //Если есть активный векторный рисунок - применить его параметры для формирования дополнительного 
                //состояния для копирования, а затем вернуть выделение. 
                if (GlobalStatus.CurrentActiveDrawingNdAreaViewModel.WorkingMode == WorkingModeKind.Symbol
                    || GlobalStatus.CurrentActiveDrawingNdAreaViewModel.WorkingMode == WorkingModeKind.Shape)
                {
                    showRacking = true;

                    //сохранить выделение
                    if (StateData.IsSelected)
                    {
                        // SaveSelection is called only when something is selected; otherwise
                        // prevSelection stays null and the selection is cleared afterwards.
                        prevSelection = StateData.SaveSelection();
                    }

                    var drawingToolBase =
                        DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdArea;
                    if (drawingToolBase != null)
                    {
                        var toolKind = DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdArea.DrawingBusinessViewModel
                            .ToolKind;
                        // Only tool kinds whose integer value is at most 7, or equal to 16 or 19,
                        // have their echo applied before copying.
                        if ((int)toolKind <= 7 || (int)toolKind == 16 || (int)toolKind == 19)
                        {
                            var insertExtensionMode = ExternalDrawingComponentsManagementViewModel.Get3rdPartyInsertExtensionMode();

                            var rasterImageEchoBusiness =
                                ExternalDrawingComponentsManagementViewModel
                                    .GetDrawingToolDependentRasterImageEchoBusiness(drawingToolBase);
                            if (rasterImageEchoBusiness != null)
                            {
                                // When the echo is null, Apply does not run and result keeps its
                                // default, which is still compared against Sucessfull below.
                                HitPointApplyResult result = default;
                                using (var echo =
                                       rasterImageEchoBusiness.CalculateEchoForRasterImage(
                                           insertExtensionMode,
                                           GlobalStatus.DrawingAttributeInsertMode,
                                           RasterImage.HorizontalStateOffset))
                                {
                                    if (echo != null)
                                    {
                                        var drawShowRacking = RasterViewOptionsViewModelBase.VmfRasterViewBaseOptionsViewModel.ShowRacking;
                                        var isShapeDrawActive =
                                            DependencyInjectionFactory.GetInstance<IGlobalStatus>().IsDrawingWithSelectionModeActive;

                                        // Unlike CallHitPointApply, this Apply call is not wrapped
                                        // in a TransactionUnit.
                                        result = DependencyInjectionFactory.GetInstance<IHitPointApply>().Apply(
                                            echo,
                                            insertExtensionMode,
                                            RasterImage.HorizontalStateOffset,
                                            drawShowRacking,
                                            null,
                                            isShapeDrawActive
                                            );
                                    }
                                }

                                if (result != HitPointApplyResult.Sucessfull)
                                {
                                    SetErrorMessage(result);
                                }
                            }
                        }
                    }
                }
            }

            // noSelection is computed from the IsShowRacking property, not the local flag: racking
            // is shown and no row is selected.
            var noSelection = IsShowRacking && !StateData.Rows.Any(row => row.IsRowSelected);

            // All rows are handed to CopySelection along with the filtered control data kinds; a
            // result that is not an IPatternElementData becomes null.
            var patternElement = StateData.CopySelection(StateData.Rows.ToArray(), controlData, noSelection) 
                                      as IPatternElementData;

            // The position is read while the temporary selection still exists; after the restore
            // or clear below, the selection's bounding rectangle could differ.
            var originalKeRelativePosition = DrawingToolsHelper.GetBottomLeftPositionOfBoundedRectOfStateSelection(this).Item2;

            if (showRacking)
            {
                // After the temporary apply path, the earlier selection is restored from the saved
                // stream, or cleared when nothing had been selected.
                if (prevSelection != null)
                {
                    StateData.RestoreSelection(prevSelection);
                }
                else
                {
                    StateData.ClearSelection();
                }
            }

            // The position is returned even when the element is null, so callers must check the
            // element first.
            return (patternElement, originalKeRelativePosition);
        }

        #endregion
    }
}
