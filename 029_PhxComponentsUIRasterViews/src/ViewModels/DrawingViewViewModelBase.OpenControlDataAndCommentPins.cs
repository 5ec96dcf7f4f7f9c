/*
 * Responds to user actions on the raster drawing. It can open the tool window or editor for the
 * control data under the mouse, copy a pattern element to the clipboard and the global drawing
 * attributes, and place comment pins at the actioned cell. It also exposes lazily built ribbon
 * commands for go-to-line, statistics and selection. Opening control data reads the state row at
 * the validated mouse row index, then dispatches on the control data kind under the mouse and
 * passes that row's key or keys to the matching window. All four comment pin commands share one
 * can-execute check on the raw column index, then convert the validated indexes to position ids
 * before creating the pin. The last two methods refresh values derived from StateData: the
 * protected-ranges flag and the needle pin reference mark position.
 */
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.Data.PatternData.KnittingElements;
using ActiproSoftware.Windows.Input;
using Phx.Components.Business;
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.Helpers;
using System.Windows;
using Phx.Extensions.UI;

namespace Phx.Components.UI.RasterViews.ViewModels;

public abstract partial class DrawingViewViewModelBase :
    RasterViewViewModel,
    VmControls.Common.MouseOverStateData.IMouseOverStateDataDataSource
{
    #region ApplicationService

    /// <summary>
    /// Opens the tool window or editor for the control data kind under the mouse, seeded with the
    /// keys stored in the state row at the mouse's row. If no row exists at that index, or the
    /// mouse is over no control data kind, nothing happens. Kinds without a case in the switch also
    /// fall through without any action.
    /// </summary>
    private void OpenControlDataItemUnderMouse()
    {
        // Read before the row lookup. A null value means the mouse is not over any control data
        // column, so the switch below is skipped entirely.
        RasterImageControlDataKind? controlDataKindUnderMouse = CurrentRasterImageControlDataKindUnderMouse;

        // Pattern state row at mouse position.
        IRowData? stateRowAtMousePosition = StateData.GetRowByIndex(CurrentMousePositionInStateRowIndex_Validated);
        
        // With no row there is nothing to read keys from, so the method exits before resolving any
        // service.
        if (stateRowAtMousePosition == null)
        {
            return;
        }

        // Resolved once for every case. If the application service or its manager is null, each
        // tool-window case quietly skips showing its window, while the MA and CA cases still open
        // their editors because they never use this service.
        IToolWindowManagerService? toolWindowManagerService = DependencyInjectionFactory.GetInstance<IApplicationService>()?.ToolWindowManagerService;

        if (controlDataKindUnderMouse != null)
        {
            // Most cases follow one pattern: read the row's control data of the matching kind,
            // turn a missing single key into Key16.Empty, then pass the key as a one-element array
            // so the window can locate that item.
            switch (controlDataKindUnderMouse.Value)
            {
                // other version (no such kinds here): these kinds have no editor to open from the drawing
                // view, so a double action on them is ignored on purpose.
                // case RasterImageControlDataKind.DebugStateRowInfo:
                // case RasterImageControlDataKind.DebugStateColumnInfo:
                // case RasterImageControlDataKind.DebugBackground:
                // case RasterImageControlDataKind.Knot:
                // case RasterImageControlDataKind.Floated:
                // case RasterImageControlDataKind.Interflo:
                // case RasterImageControlDataKind.Intarsia:
                // case RasterImageControlDataKind.Flotte:
                // case RasterImageControlDataKind.Intarsie:
                // case RasterImageControlDataKind.Draped:
                // case RasterImageControlDataKind.Racking:
                // case RasterImageControlDataKind.YarnBreak:
                // case RasterImageControlDataKind.UntersetzungNadeldruck:
                // case RasterImageControlDataKind.StrickschlossReibung:
                // case RasterImageControlDataKind.Zwischenplatinenbetrieb:
                // case RasterImageControlDataKind.StrickschlossNadelauswahl:
                // case RasterImageControlDataKind.ÜberleitplatinenNadelauswahlVorne:
                // case RasterImageControlDataKind.ÜberleitplatinenNadelauswahlHinten:
                // case RasterImageControlDataKind.SinkerInvBack:
                // case RasterImageControlDataKind.WendeplatinenbetriebVorne:
                // case RasterImageControlDataKind.WendeplatinenbetriebHinten:
                // case RasterImageControlDataKind.Stehsystemsplatinen:
                // case RasterImageControlDataKind.Schiebesystemsplatinen:
                // case RasterImageControlDataKind.NadelauswahlVorne:
                // case RasterImageControlDataKind.NadelauswahlHinten:
                // case RasterImageControlDataKind.NadeldruckvariierungVorne:
                // case RasterImageControlDataKind.NadeldruckvariierungHinten:
                // case RasterImageControlDataKind.Stillegung:
                // case RasterImageControlDataKind.Laufweg:
                // case RasterImageControlDataKind.TransferUp:
                // case RasterImageControlDataKind.TransferDown:
                // case RasterImageControlDataKind.TransferTransfer:
                // case RasterImageControlDataKind.TransferNone:
                // case RasterImageControlDataKind.DrumCenterNotWork:
                // case RasterImageControlDataKind.IndividualProgramming:
                // case RasterImageControlDataKind.Freileiterungsvorspannung:
                    // break;

                case RasterImageControlDataKind.TakeDownMain:

                    // GetOrDefault is asked for the row's take-down main data. A null Key becomes
                    // Key16.Empty, so the window is still shown, with a one-element array holding
                    // that empty key rather than an empty array.
                    Key16? mainTakedown = stateRowAtMousePosition.GetOrDefault<IControlDataTakeDownMain>(ControlDataKind.TakeDownMain).Key;
                    Key16 mainTakedownKey = mainTakedown.HasValue ? mainTakedown.Value : Key16.Empty;

                    // Guard against a missing tool window manager; without it the case simply
                    // ends.
                    if (toolWindowManagerService != null)
                    {
                        // Open tool window and locate corresponding item.
                        toolWindowManagerService.ShowTakeDownMain([mainTakedownKey]);
                    }

                    break;

                case RasterImageControlDataKind.TakeDownAuxiliary:

                    Key16? auxiliaryTakedown = stateRowAtMousePosition.GetOrDefault<IControlDataTakeDownAuxiliary>(ControlDataKind.TakeDownAuxiliary).Key;
                    Key16 auxiliaryTakedownKey = auxiliaryTakedown.HasValue ? auxiliaryTakedown.Value : Key16.Empty;

                    if (toolWindowManagerService != null)
                    {
                        // Open tool window and locate corresponding item.
                        toolWindowManagerService.ShowTakeDownAuxiliary([auxiliaryTakedownKey]);
                    }

                    break;

                case RasterImageControlDataKind.CarriageSpeed:

                    Key16? carriageSpeed = stateRowAtMousePosition.GetOrDefault<IControlDataCarriageSpeed>(ControlDataKind.CarriageSpeed).Key;
                    Key16 carriageSpeedKey = carriageSpeed.HasValue ? carriageSpeed.Value : Key16.Empty;

                    if (toolWindowManagerService != null)
                    {
                        // Open tool window and locate corresponding item.
                        toolWindowManagerService.ShowCarriageSpeed([carriageSpeedKey]);
                    }

                    break;

                case RasterImageControlDataKind.SintralPrint:

                    // Sintral print carries several keys per row, so its Keys array is passed
                    // through unchanged instead of being wrapped in a new one-element array.
                    Key16[] sintralPrint = stateRowAtMousePosition.GetOrDefault<IControlDataSintralPrint>(ControlDataKind.SintralPrint).Keys;

                    if (toolWindowManagerService != null)
                    {
                        // Open tool window and locate corresponding item.
                        toolWindowManagerService.ShowSintralPrint(sintralPrint);
                    }

                    break;

                case RasterImageControlDataKind.SintralFunction:

                    // The row's Sintral function data is opened in the row-level function call
                    // window, not the Sintral print window.
                    Key16? sintralFunctionCall = stateRowAtMousePosition.GetOrDefault<IControlDataSintralFunction>(ControlDataKind.SintralFunction).Key;
                    Key16 sintralFunctionCallKey = sintralFunctionCall.HasValue ? sintralFunctionCall.Value : Key16.Empty;

                    if (toolWindowManagerService != null)
                    {
                        // Open tool window and locate corresponding item.
                        toolWindowManagerService.ShowRowSintralFunctionCall([sintralFunctionCallKey]);
                    }

                    break;

                case RasterImageControlDataKind.PresserFootCorrection:

                    Key16? presserFootCorrection = stateRowAtMousePosition.GetOrDefault<IControlDataPresserFootCorrection>(ControlDataKind.PresserFootCorrection).Key;
                    Key16 presserFootCorrectionKey = presserFootCorrection.HasValue ? presserFootCorrection.Value : Key16.Empty;

                    if (toolWindowManagerService != null)
                    {
                        // Open tool window and locate corresponding item.
                        toolWindowManagerService.ShowPresserFootCorrection([presserFootCorrectionKey]);
                    }

                    break;

                case RasterImageControlDataKind.StitchLengthFront:

                    // Front and rear stitch lengths both open the same ShowStitchLength window.
                    // Only the key read from the row differs.
                    Key16? stitchLengthFront = stateRowAtMousePosition.GetOrDefault<IControlDataStitchLengthFront>(ControlDataKind.StitchLengthFront).Key;
                    Key16 stitchLengthFrontKey = stitchLengthFront.HasValue ? stitchLengthFront.Value : Key16.Empty;

                    if (toolWindowManagerService != null)
                    {
                        // Open tool window and locate corresponding item.
                        toolWindowManagerService.ShowStitchLength([stitchLengthFrontKey]);
                    }

                    break;

                case RasterImageControlDataKind.StitchLengthRear:

                    Key16? stitchLengthRear = stateRowAtMousePosition.GetOrDefault<IControlDataStitchLengthRear>(ControlDataKind.StitchLengthRear).Key;
                    Key16 stitchLengthRearKey = stitchLengthRear.HasValue ? stitchLengthRear.Value : Key16.Empty;

                    if (toolWindowManagerService != null)
                    {
                        // Open tool window and locate corresponding item.
                        toolWindowManagerService.ShowStitchLength([stitchLengthRearKey]);
                    }

                    break;

                case RasterImageControlDataKind.StitchLengthSecondFront:

                    // The second stitch length for front and rear likewise shares one window,
                    // ShowStitchLengthSecond, selected by the key of the respective side.
                    Key16? additionalStitchLengthFront = stateRowAtMousePosition.GetOrDefault<IControlDataStitchLengthSecondFront>(ControlDataKind.StitchLengthSecondFront).Key;
                    Key16 additionalStitchLengthFrontKey = additionalStitchLengthFront.HasValue ? additionalStitchLengthFront.Value : Key16.Empty;

                    if (toolWindowManagerService != null)
                    {
                        // Open tool window and locate corresponding item.
                        toolWindowManagerService.ShowStitchLengthSecond([additionalStitchLengthFrontKey]);
                    }

                    break;

                case RasterImageControlDataKind.StitchLengthSecondRear:

                    Key16? additionalStitchLengthRear = stateRowAtMousePosition.GetOrDefault<IControlDataStitchLengthSecondRear>(ControlDataKind.StitchLengthSecondRear).Key;
                    Key16 additionalStitchLengthRearKey = additionalStitchLengthRear.HasValue ? additionalStitchLengthRear.Value : Key16.Empty;

                    if (toolWindowManagerService != null)
                    {
                        // Open tool window and locate corresponding item.
                        toolWindowManagerService.ShowStitchLengthSecond([additionalStitchLengthRearKey]);
                    }

                    break;

                case RasterImageControlDataKind.ReclaimingFront:

                    // Reclaiming front and rear both open ShowReclaiming, each with its own side's
                    // key.
                    Key16? reclaimFront = stateRowAtMousePosition.GetOrDefault<IControlDataReclaimingFront>(ControlDataKind.ReclaimingFront).Key;
                    Key16 reclaimFrontKey = reclaimFront.HasValue ? reclaimFront.Value : Key16.Empty;

                    if (toolWindowManagerService != null)
                    {
                        // Open tool window and locate corresponding item.
                        toolWindowManagerService.ShowReclaiming([reclaimFrontKey]);
                    }

                    break;

                case RasterImageControlDataKind.ReclaimingRear:

                    Key16? reclaimRear = stateRowAtMousePosition.GetOrDefault<IControlDataReclaimingRear>(ControlDataKind.ReclaimingRear).Key;
                    Key16 reclaimRearKey = reclaimRear.HasValue ? reclaimRear.Value : Key16.Empty;

                    if (toolWindowManagerService != null)
                    {
                        // Open tool window and locate corresponding item.
                        toolWindowManagerService.ShowReclaiming([reclaimRearKey]);
                    }

                    break;

                case RasterImageControlDataKind.Ydi:

                    Key16? ydi = stateRowAtMousePosition.GetOrDefault<IControlDataYdi>(ControlDataKind.Ydi).Key;
                    Key16 ydiKey = ydi.HasValue ? ydi.Value : Key16.Empty;

                    if (toolWindowManagerService != null)
                    {
                        // Open tool window and locate corresponding item.
                        toolWindowManagerService.ShowYdi([ydiKey]);
                    }

                    break;

                case RasterImageControlDataKind.Cycles:

                    // Cycles, like Sintral print, hold a key array that is passed as is.
                    Key16[] cyclesKeys = stateRowAtMousePosition.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).Keys;

                    if (toolWindowManagerService != null)
                    {
                        // Open tool window and locate corresponding item.
                        toolWindowManagerService.ShowCycle(cyclesKeys);
                    }

                    break;

                case RasterImageControlDataKind.RowRangeMarks:

                    // The row range mark window is created per module, so this case needs module
                    // state data. For any other kind of state data it ends without opening
                    // anything.
                    if (StateData is not IModuleStateData moduleStateData)
                        break;

                    Key16[] rowRangeMarkKeys = stateRowAtMousePosition.GetOrDefault<IControlDataRowRangeMarks>(ControlDataKind.RowRangeMarks).Keys;

                    if (toolWindowManagerService != null)
                    {
                        // Open tool window and locate corresponding item.
                        toolWindowManagerService.GetOrCreateToolWindowRowRangeMarkViewModel(moduleStateData.Module).Show();
                    }

                    break;

                case RasterImageControlDataKind.MA:

                    Key16? maKey = stateRowAtMousePosition.GetOrDefault<IControlDataMa>(ControlDataKind.MA).Key;
                    Key16 ma = maKey.HasValue ? maKey.Value : Key16.Empty;

                    // Only an arrangement that is actually referenced is opened. The Key field is
                    // compared against Key16.Empty's Key, and when they match nothing happens.
                    // This case opens a local editor directly instead of a tool window.
                    if (ma.Key != Key16.Empty.Key)
                    {
                        OpenLocalModuleArrangementForEditing(ma);
                    }

                    break;

                case RasterImageControlDataKind.CA:

                    Key16? caKey = stateRowAtMousePosition.GetOrDefault<IControlDataCA>(ControlDataKind.CA).Key;
                    Key16 ca = caKey.HasValue ? caKey.Value : Key16.Empty;

                    if (ca.Key != Key16.Empty.Key)
                    {
                        // Same check as the module arrangement case. The two extra arguments are
                        // passed as null.
                        OpenLocalColorArrangementForEditing(ca, null, null);
                    }

                    break;

                case RasterImageControlDataKind.RackingCorrection:

                    Key16? rackingCorrection = stateRowAtMousePosition.GetOrDefault<IControlDataRackingCorrection>(ControlDataKind.RackingCorrection).Key;
                    Key16 rackingCorrectionKey = rackingCorrection.HasValue ? rackingCorrection.Value : Key16.Empty;

                    if (toolWindowManagerService != null)
                    {
                        // Open tool window and locate corresponding item.
                        toolWindowManagerService.ShowRackingCorrection([rackingCorrectionKey]);
                    }

                    break;

                case RasterImageControlDataKind.Ypi:

                    Key16? ypi = stateRowAtMousePosition.GetOrDefault<IControlDataYpi>(ControlDataKind.Ypi).Key;
                    Key16 ypiKey = ypi.HasValue ? ypi.Value : Key16.Empty;

                    if (toolWindowManagerService != null)
                    {
                        // Open tool window and locate corresponding item.
                        toolWindowManagerService.ShowYpi([ypiKey]);
                    }

                    break;

                case RasterImageControlDataKind.Yci:

                    Key16? yci = stateRowAtMousePosition.GetOrDefault<IControlDataYci>(ControlDataKind.Yci).Key;
                    Key16 yciKey = yci.HasValue ? yci.Value : Key16.Empty;

                    if (toolWindowManagerService != null)
                    {
                        // Open tool window and locate corresponding item.
                        toolWindowManagerService.ShowYci([yciKey]);
                    }

                    break;

                case RasterImageControlDataKind.Ycli:

                    Key16? ycli = stateRowAtMousePosition.GetOrDefault<IControlDataYcli>(ControlDataKind.Ycli).Key;
                    Key16 yckiKey = ycli.HasValue ? ycli.Value : Key16.Empty;

                    if (toolWindowManagerService != null)
                    {
                        // Open tool window and locate corresponding item.
                        toolWindowManagerService.ShowYcli([yckiKey]);
                    }

                    break;
                // The row's Fournisseur key is shown in its tool window following the same
                // single-key pattern.
                case RasterImageControlDataKind.Fournisseur:

                    // Get referenced Fournisseurs.
                    Key16? fournisseur = stateRowAtMousePosition.GetOrDefault<IControlDataFournisseur>(ControlDataKind.Fournisseur).Key;
                    Key16 fournisseurKey = fournisseur.HasValue ? fournisseur.Value : Key16.Empty;

                    if (toolWindowManagerService != null)
                    {
                        // Open tool window and locate corresponding item.
                        toolWindowManagerService.ShowFournisseur([fournisseurKey]);
                    }

                    break;

                case RasterImageControlDataKind.NeedleBedDistance:

                    // Needle bed distance opens ShowNeedleBedDistanceItem with the row's key, or
                    // with Key16.Empty when the row has none.
                    Key16? needleBedDistance = stateRowAtMousePosition.GetOrDefault<IControlDataNeedleBedDistance>(ControlDataKind.NeedleBedDistance).Key;
                    Key16 needleBedDistanceKey = needleBedDistance.HasValue ? needleBedDistance.Value : Key16.Empty;

                    if (toolWindowManagerService != null)
                    {
                        // Open tool window and locate corresponding item.
                        toolWindowManagerService.ShowNeedleBedDistanceItem([needleBedDistanceKey]);
                    }

                    break;

            }
        }
    }

    #endregion ApplicationService


    #region CopyCommand

    /// <summary>
    /// Get-only auto-property. The language allows it to be assigned only in a constructor of this
    /// class.
    /// </summary>
    public ActionRibbonCommand? CopyCommand { get; }

    /// <summary>
    /// Serialises the element's pattern project with the latest storage schema and puts the text on
    /// the clipboard under the "PatternElement" format. It then registers a drawing attribute
    /// wrapping the same element in GlobalStatus. Step order matters here: the source is marked as
    /// a copy operation before the project is saved and before the attribute is created.
    /// </summary>
    private void SetPatternElementToClipboardAndGlobalStatus(IPatternElementData newPatternElement)
    {
        IStorageSchema patternStorageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
        // Loads the newest schema before Save, so the project is written with that schema and not
        // with whatever was loaded before.
        patternStorageSchema.LoadLatestSchema();

        // The element's metadata is changed in place. The drawing attribute created below
        // therefore sees an element already marked as coming from a copy.
        newPatternElement.MetaData.Source = PatternElementSource.CopyOperation;

        // The project is saved into a fresh root element named "PatternElement". A null result
        // leaves the clipboard untouched, but the drawing attribute is still registered below.
        YElement? newPatternElementYElement = newPatternElement.PatternProject.Save(patternStorageSchema, new YElement("PatternElement"));

        // Add PatternElement to clipboard.
        if (newPatternElementYElement != null)
        {
            // Stored under a custom format name. A reader must ask the clipboard for exactly
            // "PatternElement" to get this text back.
            Clipboard.SetData("PatternElement", newPatternElementYElement.ToString());
        }

        // Create DrawingAttribute for pattern element and set it onto GlobalStatus.
        IDrawingAttributePatternElement drawingAttributePatternElement = DependencyInjectionFactory.GetInstance<IDrawingAttributePatternElement>();
        // The attribute holds the same element instance that was serialised, not a copy of the
        // saved text.
        drawingAttributePatternElement.SourcePatternElementData = newPatternElement;

        // Add DrawingAttribute for pattern element to GlobalStatus.
        GlobalStatus.DrawingAttributes.Add(DrawingAttributeKind.PatternElement, drawingAttributePatternElement);
    }

    #endregion CopyCommand


    #region PasteCommand

    /// <summary>
    /// Get-only auto-property, assignable only in a constructor of this class.
    /// </summary>
    public ActionRibbonCommand? PasteCommand { get; }

    #endregion PasteCommand


    #region AddCommentPin1Command

    /// <summary>
    /// Built on first access and cached in addCommentPin1, so later reads return the same command.
    /// The four pin commands differ only in their execute method, label key and icon, and all share
    /// OnAddCommentCanExecute.
    /// </summary>
    public ActionRibbonCommand? AddCommentPin1
    {
        get
        {
            addCommentPin1 ??= new ActionRibbonCommand(OnAddCommentPin1CommandExecute, OnAddCommentCanExecute)
            {
                LabelTranslationKey = "SymbolView_ContextMenu_AddCommentPin1",
                ImageSourceSmallKey = "Pin1_16",
            };

            return addCommentPin1;
        }
    }

    /// <summary>
    /// Enabled only when state data exists and the raw column index X lies in the range 0 to
    /// NrOfNeedles minus one. With 200 needles, for example, X = -1 or X = 200 disables the
    /// commands, and any value from 0 to 199 enables them. The row index is not checked here.
    /// </summary>
    private bool OnAddCommentCanExecute(object? obj)
    {
        // Uses the not-validated position, so the range test below sees the column index exactly
        // as actioned by the mouse.
        int actionedMousePositionX = CurrentActionedMousePositionInStateRowColumIndex_NotValidated.X;

        // StateData is null-checked first, so the short-circuit keeps NrOfNeedles from being read
        // when there is no state data.
        return !(StateData == null ||
                  actionedMousePositionX < 0 ||
                  actionedMousePositionX >= StateData.NrOfNeedles);
    }

    private void OnAddCommentPin1CommandExecute()
    {
        // Converts the validated column and row indexes into position ids (X for the column, Y for
        // the row). The pin is created with these ids, not with the raw indexes.
        Position<uint> pinPosition = StateDataBaseViewModel.State.GetPositionIdsAtIndex(CurrentActionedMousePositionInStateRowColumIndex_Validated.X, CurrentActionedMousePositionInStateRowColumIndex_Validated.Y);

        StateDataBaseViewModel.CreateAndAddPin1Comment(pinPosition.X, pinPosition.Y);
        // Comments are switched to visible after the pin is added, so the new pin is displayed
        // even if comments were hidden.
        StateDataBaseViewModel.IsCommentsVisible = true;
    }

    #endregion AddCommentPin1Command


    #region AddCommentPin2Command

    public ActionRibbonCommand? AddCommentPin2
    {
        get
        {
            // Same lazy creation and shared can-execute as pin 1, differing only in the Pin2 label
            // and icon.
            addCommentPin2 ??= new ActionRibbonCommand(OnAddCommentPin2CommandExecute, OnAddCommentCanExecute)
            {
                LabelTranslationKey = "SymbolView_ContextMenu_AddCommentPin2",
                ImageSourceSmallKey = "Pin2_16",
            };

            return addCommentPin2;
        }
    }

    private void OnAddCommentPin2CommandExecute()
    {
        // Same index-to-id conversion as pin 1, followed by the pin 2 factory method.
        Position<uint> pinPosition = StateDataBaseViewModel.State.GetPositionIdsAtIndex(CurrentActionedMousePositionInStateRowColumIndex_Validated.X, CurrentActionedMousePositionInStateRowColumIndex_Validated.Y);

        StateDataBaseViewModel.CreateAndAddPin2Comment(pinPosition.X, pinPosition.Y);
        StateDataBaseViewModel.IsCommentsVisible = true;
    }

    #endregion AddCommentPin2Command


    #region AddCommentPin3Command

    public ActionRibbonCommand? AddCommentPin3
    {
        get
        {
            // Lazily created like the other pin commands, with the Pin3 label and icon.
            addCommentPin3 ??= new ActionRibbonCommand(OnAddCommentPin3CommandExecute, OnAddCommentCanExecute)
            {
                LabelTranslationKey = "SymbolView_ContextMenu_AddCommentPin3",
                ImageSourceSmallKey = "Pin3_16",
            };

            return addCommentPin3;
        }
    }

    private void OnAddCommentPin3CommandExecute()
    {
        // Same index-to-id conversion, then a pin 3 comment is created and comments are made
        // visible.
        Position<uint> pinPosition = StateDataBaseViewModel.State.GetPositionIdsAtIndex(CurrentActionedMousePositionInStateRowColumIndex_Validated.X, CurrentActionedMousePositionInStateRowColumIndex_Validated.Y);

        StateDataBaseViewModel.CreateAndAddPin3Comment(pinPosition.X, pinPosition.Y);
        StateDataBaseViewModel.IsCommentsVisible = true;
    }

    #endregion AddCommentPin3Command


    #region AddCommentPin4Command

    public ActionRibbonCommand? AddCommentPin4
    {
        get
        {
            // Lazily created like the other pin commands, with the Pin4 label and icon.
            addCommentPin4 ??= new ActionRibbonCommand(OnAddCommentPin4CommandExecute, OnAddCommentCanExecute)
            {
                LabelTranslationKey = "SymbolView_ContextMenu_AddCommentPin4",
                ImageSourceSmallKey = "Pin4_16",
            };

            return addCommentPin4;
        }
    }

    private void OnAddCommentPin4CommandExecute()
    {
        // Same index-to-id conversion, then a pin 4 comment is created and comments are made
        // visible.
        Position<uint> pinPosition = StateDataBaseViewModel.State.GetPositionIdsAtIndex(CurrentActionedMousePositionInStateRowColumIndex_Validated.X, CurrentActionedMousePositionInStateRowColumIndex_Validated.Y);

        StateDataBaseViewModel.CreateAndAddPin4Comment(pinPosition.X, pinPosition.Y);
        StateDataBaseViewModel.IsCommentsVisible = true;
    }

    #endregion AddCommentPin4Command

    #region GoToLineCommand

    public ActionRibbonCommand? GoToLineCommand
    {
        get
        {
            // No can-execute is given. The hot key is looked up from the drawing view's hot key
            // configuration for the go-to-line action.
            goToLineCommand ??= new ActionRibbonCommand(OnGoToLineCommandExecute)
            {
                LabelTranslationKey = "SymbolView_ContextMenu_GoToLine",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.PatternDrawingGoToLine, typeof(IHotkeyConfigurationDrawingView)),
            };

            return goToLineCommand;
        }
    }

    #endregion GoToLineCommand


    #region OpenStatisticCommand

    public ActionRibbonCommand? OpenStatisticCommand
    {
        get
        {
            // Created on first access without a can-execute or hot key, only a label.
            openStatisticCommand ??= new ActionRibbonCommand(OnOpenStatisticCommandExecute)
            {
                LabelTranslationKey = "SymbolView_ContextMenu_OpenStatistic",
            };

            return openStatisticCommand;
        }
    }

    private void OnOpenStatisticCommandExecute()
    {
        // Opens the statistics dialog for the current state data.
        ApplicationService.DialogContainerService.StatisticsToolDialogService.OpenDialog(StateData);
    }

    #endregion OpenStatisticCommand


    #region GoToLineCommand

    private void OnGoToLineCommandExecute()
    {
        // Opens the go-to-line dialog without arguments.
        ApplicationService.DialogContainerService.GoToLineDialogService.OpenDialog();
    }

    #endregion GoToLineCommand


    #region SelectSomethingCommand

    /// <summary>
    /// The selection commands are built lazily the same way: create the command, then let
    /// ActionRibbonCommandInitializer apply its shared settings once. Select all has no
    /// can-execute, so it is always enabled.
    /// </summary>
    public ActionRibbonCommand? SelectAllCommand
    {
        get
        {
            if (selectAllCommand == null)
            {
                selectAllCommand = new ActionRibbonCommand(SelectAll);
                ActionRibbonCommandInitializer.InitSelectAllCommand(selectAllCommand);
            }

            return selectAllCommand;
        }
    }

    public ActionRibbonCommand? DeselectAllCommand
    {
        get
        {
            if (deselectAllCommand == null)
            {
                // Can execute only while IsStateDataSelected is true, so deselecting needs an
                // existing selection.
                deselectAllCommand = new ActionRibbonCommand(DeselectAll, _ => IsStateDataSelected, true);
                ActionRibbonCommandInitializer.InitDeselectAllCommand(deselectAllCommand);
            }

            return deselectAllCommand;
        }
    }

    public ActionRibbonCommand? InvertSelectionCommand
    {
        get
        {
            if (invertSelectionCommand == null)
            {
                // Inverting has no can-execute; it is offered even when nothing is selected.
                invertSelectionCommand = new ActionRibbonCommand(InvertSelection);
                ActionRibbonCommandInitializer.InitInvertSelectionCommand(invertSelectionCommand);
            }

            return invertSelectionCommand;
        }
    }

    public ActionRibbonCommand? GoToSelectionCommand
    {
        get
        {
            if (goToSelectionCommand == null)
            {
                // Jumping to the selection is enabled only while something is selected.
                goToSelectionCommand = new ActionRibbonCommand(GoToSelection, _ => IsStateDataSelected, true);
                ActionRibbonCommandInitializer.InitGoToSelectionCommand(goToSelectionCommand);
            }

            return goToSelectionCommand;
        }
    }

    public ActionRibbonCommand? SelectPartlySelectedModulesCommand
    {
        get
        {
            if (selectPartlySelectedModulesCommand == null)
            {
                // Also enabled only while state data is selected.
                selectPartlySelectedModulesCommand = new ActionRibbonCommand(SelectPartlySelectedModules, _ => IsStateDataSelected, true);
                ActionRibbonCommandInitializer.InitSelectPartlySelectedModulesCommand(selectPartlySelectedModulesCommand);
            }

            return selectPartlySelectedModulesCommand;
        }
    }

    #endregion SelectSomethingCommand

    /// <summary>
    /// Stores a snapshot of whether the current StateData has any protected ranges, as reported by
    /// the protection flag handler. The flag reflects StateData only as of the last call.
    /// </summary>
    private void UpdateHasStateProtectedRanges()
    {
        HasStateProtectedRanges = DependencyInjectionFactory.GetInstance<IProtectionFlagHandler>().HasProtectedRanges(StateData);
    }

    /// <summary>
    /// Re-resolves the reference mark's stored column and row ids against the current StateData. If
    /// both still exist, the mark is rebuilt at their current virtual position with the same ids.
    /// If either is gone, for example after the row with that id was deleted, the mark is cleared.
    /// A null mark is left as it is.
    /// </summary>
    private void UpdateNeedlePinReferenceMarkModel()
    {
        if (NeedlePinReferenceMarkModel != null)
        {
            // The lookup is by uid, not index, so the mark follows its column and row even after
            // their indexes change.
            IColumnData? column = StateData.GetColumnByUid(NeedlePinReferenceMarkModel.StateNeedlePositionById.X);
            IRowData? row = StateData.GetRowByUid(NeedlePinReferenceMarkModel.StateNeedlePositionById.Y);
            if (column != null && row != null)
            {
                // Maps the current state indexes to a virtual raster position. With no RasterImage
                // this yields null.
                Position<int>? newPosition = RasterImage?.GetVirtualPositionByStateIndexes(column.ColumnIndex, row.RowIndex);
                // The same id position is passed again, so the rebuilt mark keeps tracking the
                // same column and row.
                CreateNeedlePinReferenceMarkModel(newPosition.ToPoint(), NeedlePinReferenceMarkModel.StateNeedlePositionById);
            }
            else
            {
                NeedlePinReferenceMarkModel = null;
            }
        }
    }
}
