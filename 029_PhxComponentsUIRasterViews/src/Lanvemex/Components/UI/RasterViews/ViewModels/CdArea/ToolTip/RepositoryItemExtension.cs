/*
 * Builds the tooltip content and header text for the control-data item under the mouse in a raster
 * drawing view. GetControlDataToolTipViewModel switches on the item's Kind and passes the item to
 * one kind-specific extension method. That method reads the drawing view's
 * PatternProjectDataViewModel and StateData. The result takes one of three shapes: a repository
 * item created from item.GetWriteable() by the kind's control-data view model; a table row found
 * by Key and wrapped in a region node bound to the current pattern key; or a view model built
 * directly from the row or the item. A null result with an empty header means no tooltip is shown.
 * Two predicates at the end compare YC preset and collection clamp data against repository items.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Pattern.PlatingPattern;
using Phx.Components.Data.PatternData.PatternProject.WorkArea;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.ViewModels.CdArea.ToolTip.RepositoryViewModelWrappers;
using Phx.Components.UI.RasterViews.ViewModels.CdArea.ToolTip.RepositoryViewModelWrappers.ContextMenu;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.TableItems;
using Phx.Components.UI.RasterViews.Common.CdAreaToolTip;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CarriageDirection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CollectionClamp;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Comb;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CollectionChamberMonitoring;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.FournisseurAdditional;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.HoldDownFront;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.HoldDownRear;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.IntarsiaBinding;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.KnittingInRacking;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.KnittingOut;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.KnittingSystem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.KwLayer;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.LockBorderFixation;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.LockRearrangeRow;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.MachineSlow;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.MachineStop;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.PresserFoot;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingAdditionalFrontValue;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingAdditionalRearValue;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingRearType;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingRearValue;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Stroke;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.SeparateKnitAndTransfer;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.SystemFunction;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TakeDownAuxiliary;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TakeDownFabricSensor;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TakeDownMain;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TakeDownMainAdditional;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TakeDownMainOpen;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferCastingOffCombine;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferMultiSystem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferSeparateKw;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferSurrounding;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.WarpCamElement;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.YcPreset;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Ylc;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.YpiAdditional;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CarriageSpeedRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.NeedleBedDistanceRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PresserFootCorrection;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RackingCorrectionRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ReclaimingRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RowSintralFunctionCallRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthSecondRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownAuxiliaryRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownMainRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YpiRef;
using Phx.Translation;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.UI.RasterViews.ViewModels.CdArea.ToolTip;

/// <summary>
/// Contains all extended methods to create toolTip viewModels from repository items.
/// </summary>
internal static class RepositoryItemExtension
{
    /// <summary>
    /// Dispatches on Kind and casts the item to the interface that belongs to that kind. A cast
    /// throws InvalidCastException if the runtime object does not implement that interface, so Kind
    /// and the object's type must agree. Every branch returns, so the out header is assigned on
    /// every path. rowOrColumnIndex is passed only to the overloads whose signature takes an index.
    /// Any kind without a case falls through to default.
    /// </summary>
    internal static IRepositoryItem? GetControlDataToolTipViewModel(this IControlDataBase item, DrawingViewViewModelBase drawingViewViewModelBase, int rowOrColumnIndex, out string? screenTipHeader)
    {
        switch (item.Kind)
        {
            // The three row-numbering kinds do not use the item itself. Their tooltip describes
            // the row under the mouse, so only the drawing view is passed on.
            case ControlDataKind.JacquardNumber:
            case ControlDataKind.StrokeNumber:
            case ControlDataKind.SintralRowNo:
                return GetSpecificNumberToolTipViewModel(drawingViewViewModelBase, rowOrColumnIndex, out screenTipHeader);

            // case ControlDataKind.ColDecreaseCarrier: (other version)
            // case ControlDataKind.MultiSystemDivision: (other version)
            // case ControlDataKind.SystemHardBorder: (other version)
            case ControlDataKind.YcPreset:
            // case ControlDataKind.YcOpenLength: (other version)
            // case ControlDataKind.YcCloseLength: (other version)
            // case ControlDataKind.MultiSystemPatternNo: (other version)
            // case ControlDataKind.SpiPriority: (other version)
            // case ControlDataKind.ColCenter: (other version)
            // case ControlDataKind.CollectionChamberClamp: (other version)
            // case ControlDataKind.ColCamElementNo: (other version)
                // These kinds are shown in the generic table-style tooltip.
                return item.GetSpecificToolTipInTableStyleItemsViewModel(drawingViewViewModelBase, rowOrColumnIndex, out screenTipHeader);

            // case ControlDataKind.ColCycles: (other version)
                // // Column cycles use the same table-style view model. Only the column index
                // // parameter differs.
                // return item.GetSpecificColumCyclesToolTipInTableStyleItemsViewModel(drawingViewViewModelBase, rowOrColumnIndex, out screenTipHeader);
            
            // case ControlDataKind.WorkArea: (other version)
                // return ((IControlDataCA)item).GetSpecificCaToolTipViewModel(drawingViewViewModelBase, out screenTipHeader);

            // case ControlDataKind.ManualMarker: (other version)
                // return ((IControlDataMa)item).GetSpecificMaToolTipViewModel(drawingViewViewModelBase, out screenTipHeader);
            
            case ControlDataKind.Stroke:
                // Stroke gets the index in its signature, but its overload finds the row through
                // the validated mouse position, just like the row-numbering kinds.
                return ((IControlDataStroke)item).GetSpecificToolTipViewModel(drawingViewViewModelBase, rowOrColumnIndex, out screenTipHeader);

            case ControlDataKind.CarriageDirection:
                // From here on, most kinds follow one pattern: the matching control-data view
                // model names the header and creates the tooltip item from the item's writeable
                // form.
                return ((IControlDataCarriageDirection)item).GetSpecificToolTipViewModel(drawingViewViewModelBase, out screenTipHeader);

            case ControlDataKind.KnittingSystem:
                return ((IControlDataKnittingSystem)item).GetSpecificToolTipViewModel(drawingViewViewModelBase, out screenTipHeader);

            // Main take-down is looked up as a table row, not created from a control-data view
            // model, so its overload needs the table keyed by the item's Key.
            case ControlDataKind.TakeDownMain:
                return ((IControlDataTakeDownMain)item).GetSpecificToolTipViewModel(drawingViewViewModelBase, rowOrColumnIndex, out screenTipHeader);

            case ControlDataKind.TakeDownMainOpen:
                return ((IControlDataTakeDownMainOpen)item).GetSpecificToolTipViewModel(drawingViewViewModelBase, out screenTipHeader);

            case ControlDataKind.TakeDownAuxiliary:
                // Auxiliary take-down is table-backed too. The table supplies both the header and
                // the row.
                return ((IControlDataTakeDownAuxiliary)item).GetSpecificToolTipViewModel(drawingViewViewModelBase, rowOrColumnIndex, out screenTipHeader);

            case ControlDataKind.TakeDownFabricSensor:
                return ((IControlDataTakeDownFabricSensor)item).GetSpecificToolTipViewModel(drawingViewViewModelBase, out screenTipHeader);

            case ControlDataKind.Comb:
                return ((IControlDataComb)item).GetSpecificToolTipViewModel(drawingViewViewModelBase, out screenTipHeader);

            case ControlDataKind.CollectionChamberMonitoring:
                return ((IControlDataCollectionChamberMonitoring)item).GetSpecificToolTipViewModel(drawingViewViewModelBase, out screenTipHeader);

            case ControlDataKind.CarriageSpeed:
                // Carriage speed is resolved through TableCarriageSpeedViewModel and wrapped in a
                // region node.
                return ((IControlDataCarriageSpeed)item).GetSpecificToolTipViewModel(drawingViewViewModelBase, rowOrColumnIndex, out screenTipHeader);

            case ControlDataKind.MachineSlow:
                return ((IControlDataMachineSlow)item).GetSpecificToolTipViewModel(drawingViewViewModelBase, out screenTipHeader);

            case ControlDataKind.MachineStop:
                return ((IControlDataMachineStop)item).GetSpecificToolTipViewModel(drawingViewViewModelBase, out screenTipHeader);

            case ControlDataKind.SintralFunction:
                // Sintral functions come back as the raw table row, without a region node.
                return ((IControlDataSintralFunction)item).GetSpecificToolTipViewModel(drawingViewViewModelBase, out screenTipHeader);

            case ControlDataKind.TransferSurrounding:
                return ((IControlDataTransferSurrounding)item).GetSpecificToolTipViewModel(drawingViewViewModelBase, out screenTipHeader);

            case ControlDataKind.TransferMultiSystem:
                return ((IControlDataTransferMultiSystem)item).GetSpecificToolTipViewModel(drawingViewViewModelBase, out screenTipHeader);

            case ControlDataKind.TransferCastingOffCombine:
                // This kind selects among all editable items by instruction instead of creating
                // one from the item.
                return ((IControlDataTransferCastingOffCombine)item).GetSpecificToolTipViewModel(drawingViewViewModelBase, out screenTipHeader);

            case ControlDataKind.TransferSeparateKw:
                return ((IControlDataTransferSeparateKw)item).GetSpecificToolTipViewModel(drawingViewViewModelBase, out screenTipHeader);

            case ControlDataKind.LockRearrangeRow:
                return ((IControlDataLockRearrangeRow)item).GetSpecificToolTipViewModel(drawingViewViewModelBase, out screenTipHeader);

            case ControlDataKind.PresserFootE:
                return ((IControlDataPresserFootE)item).GetSpecificToolTipViewModel(drawingViewViewModelBase, out screenTipHeader);

            case ControlDataKind.PresserFootW:
                return ((IControlDataPresserFootW)item).GetSpecificToolTipViewModel(drawingViewViewModelBase, out screenTipHeader);

            case ControlDataKind.PresserFootS:
                return ((IControlDataPresserFootS)item).GetSpecificToolTipViewModel(drawingViewViewModelBase, out screenTipHeader);

            case ControlDataKind.HoldDownFront:
                return ((IControlDataHoldDownFront)item).GetSpecificToolTipViewModel(drawingViewViewModelBase, out screenTipHeader);

            case ControlDataKind.HoldDownRear:
                return ((IControlDataHoldDownRear)item).GetSpecificToolTipViewModel(drawingViewViewModelBase, out screenTipHeader);

            case ControlDataKind.PresserFootCorrection:
                // Presser-foot correction, both stitch-length-second kinds, both reclaiming kinds
                // and racking correction all resolve to rows of their tables by Key.
                return ((IControlDataPresserFootCorrection)item).GetSpecificToolTipViewModel(drawingViewViewModelBase, rowOrColumnIndex, out screenTipHeader);

            case ControlDataKind.StitchLengthSecondFront:
                // Front and rear second stitch length share one table. Only the interface that the
                // key is read through differs.
                return ((IControlDataStitchLengthSecondFront)item).GetSpecificToolTipViewModel(drawingViewViewModelBase, rowOrColumnIndex, out screenTipHeader);

            case ControlDataKind.StitchLengthSecondRear:
                return ((IControlDataStitchLengthSecondRear)item).GetSpecificToolTipViewModel(drawingViewViewModelBase, rowOrColumnIndex, out screenTipHeader);

            case ControlDataKind.ReclaimingFront:
                // Reclaiming front and rear also share one table, TableReclaimingViewModel.
                return ((IControlDataReclaimingFront)item).GetSpecificToolTipViewModel(drawingViewViewModelBase, rowOrColumnIndex, out screenTipHeader);

            case ControlDataKind.ReclaimingRear:
                return ((IControlDataReclaimingRear)item).GetSpecificToolTipViewModel(drawingViewViewModelBase, rowOrColumnIndex, out screenTipHeader);

            case ControlDataKind.RackingCorrection:
                return ((IControlDataRackingCorrection)item).GetSpecificToolTipViewModel(drawingViewViewModelBase, rowOrColumnIndex, out screenTipHeader);

            case ControlDataKind.RackingRearType:
                // The four racking value kinds use the plain create-from-writeable pattern.
                return ((IControlDataRackingRearType)item).GetSpecificToolTipViewModel(drawingViewViewModelBase, out screenTipHeader);

            case ControlDataKind.RackingRearValue:
                return ((IControlDataRackingRearValue)item).GetSpecificToolTipViewModel(drawingViewViewModelBase, out screenTipHeader);

            case ControlDataKind.RackingAdditionalFrontValue:
                return ((IControlDataRackingAdditionalFrontValue)item).GetSpecificToolTipViewModel(drawingViewViewModelBase, out screenTipHeader);

            case ControlDataKind.RackingAdditionalRearValue:
                return ((IControlDataRackingAdditionalRearValue)item).GetSpecificToolTipViewModel(drawingViewViewModelBase, out screenTipHeader);

            // SeparateKwGe has no tooltip. It returns the same empty result as unknown kinds.
            // case ControlDataKind.SeparateKwGe: (other version)
                // screenTipHeader = string.Empty;
                // return null;

            case ControlDataKind.KwLayer:
                return ((IControlDataKwLayer)item).GetSpecificToolTipViewModel(drawingViewViewModelBase, out screenTipHeader);

            case ControlDataKind.IntarsiaBinding:
                return ((IControlDataIntarsiaBinding)item).GetSpecificToolTipViewModel(drawingViewViewModelBase, out screenTipHeader);

            case ControlDataKind.KnittingInRacking:
                return ((IControlDataKnittingInRacking)item).GetSpecificToolTipViewModel(drawingViewViewModelBase, out screenTipHeader);

            case ControlDataKind.KnittingOut:
                return ((IControlDataKnittingOut)item).GetSpecificToolTipViewModel(drawingViewViewModelBase, out screenTipHeader);

            // Both KW sequence kinds reach overloads that return null with an empty header, so the
            // caller sees the same result as for an unlisted kind.
            case ControlDataKind.KwNarrowingSequence:
                return ((IControlDataKwNarrowingSequence)item).GetSpecificToolTipViewModel(drawingViewViewModelBase, out screenTipHeader);

            case ControlDataKind.KwStructureTransferSequence:
                return ((IControlDataKwStructureTransferSequence)item).GetSpecificToolTipViewModel(drawingViewViewModelBase, out screenTipHeader);

            case ControlDataKind.Ypi:
                // Ypi resolves to a row of TableYpiViewModel in its overload, wrapped with the
                // pattern key.
                return ((IControlDataYpi)item).GetSpecificToolTipViewModel(drawingViewViewModelBase, out screenTipHeader);

            case ControlDataKind.SystemFunction:
                return ((IControlDataSystemFunction)item).GetSpecificToolTipViewModel(drawingViewViewModelBase, out screenTipHeader);

            case ControlDataKind.LockBorderFixation:
                return ((IControlDataLockBorderFixation)item).GetSpecificToolTipViewModel(drawingViewViewModelBase, out screenTipHeader);

            case ControlDataKind.WarpCamElementFront:
                return ((IControlDataWarpCamElementFront)item).GetSpecificToolTipViewModel(drawingViewViewModelBase, out screenTipHeader);

            case ControlDataKind.WarpCamElementRear:
                return ((IControlDataWarpCamElementRear)item).GetSpecificToolTipViewModel(drawingViewViewModelBase, out screenTipHeader);

            case ControlDataKind.SeparateKnitAndTransfer:
                return ((IControlDataSeparateKnitAndTransfer)item).GetSpecificToolTipViewModel(drawingViewViewModelBase, out screenTipHeader);

            case ControlDataKind.Fournisseur:
                // Fournisseur items are created by ControlDataFournisseurAdditionalViewModel,
                // which also names the header.
                return ((IControlDataFournisseur)item).GetSpecificToolTipViewModel(drawingViewViewModelBase, out screenTipHeader);

            case ControlDataKind.Ylc:
                return ((IControlDataYlc)item).GetSpecificToolTipViewModel(drawingViewViewModelBase, out screenTipHeader);

            case ControlDataKind.NeedleBedDistance:
                // Needle bed distance returns the raw table row, like Sintral functions.
                return ((IControlDataNeedleBedDistance)item).GetSpecificToolTipViewModel(drawingViewViewModelBase, out screenTipHeader);
            
            default:
                // Unlisted kinds produce no tooltip: the caller gets null and an empty header.
                screenTipHeader = string.Empty;
                return null;
        }
    }

    /// <summary>
    /// Builds the CA tooltip from the item and the view's StateData. The header is taken from that
    /// view model's HeaderDescription, so header and body always come from the same object.
    /// </summary>
    internal static IRepositoryItem GetSpecificCaToolTipViewModel(this IControlDataCA item, DrawingViewViewModelBase drawingViewViewModelBase, out string screenTipHeader)
    {
        var viewModel = new ControlDataCaToolTipItemViewModel(item, drawingViewViewModelBase.StateData);
        screenTipHeader = viewModel.HeaderDescription;

        return viewModel;
    }

    /// <summary>
    /// Works like the CA builder, but for IControlDataMa items: the view model is created from the
    /// item plus StateData, and its HeaderDescription becomes the header.
    /// </summary>
    internal static IRepositoryItem GetSpecificMaToolTipViewModel(this IControlDataMa item, DrawingViewViewModelBase drawingViewViewModelBase, out string screenTipHeader)
    {
        var viewModel = new ControlDataMaToolTipItemViewModel(item, drawingViewViewModelBase.StateData);
        screenTipHeader = viewModel.HeaderDescription;

        return viewModel;
    }

    /// <summary>
    /// Describes the row under the mouse. The row is fetched from the topmost state at
    /// CurrentMousePositionInStateRowIndex_Validated, not looked up by the rowIndex argument. The
    /// header is null on every path, so callers must accept a missing header here.
    /// </summary>
    internal static IRepositoryItem GetSpecificNumberToolTipViewModel(DrawingViewViewModelBase drawingViewViewModelBase, int rowIndex, out string? screenTipHeader)
    {
        screenTipHeader = null;
        // No row at the mouse position means no tooltip.
        var rowDataBase = StateDataBusinessHelper.GetRowByIndexOfTopmostState(drawingViewViewModelBase, drawingViewViewModelBase.CurrentMousePositionInStateRowIndex_Validated);

        if (rowDataBase is null)
        {
            return null;
        }

        // The design view shows no row number, so rowNumber is null there. The corrections below
        // keep it null, because arithmetic on a null int? yields null.
        var rowNumber = drawingViewViewModelBase is DesignViewViewModel ? null : (int?)rowDataBase.RowNumber;
        var visualRowNumber = rowDataBase.VisualRowNumber;
        var rowId = rowDataBase.RowId;
        // Each of these three numbers is replaced by null in the result when its IsAuto flag is
        // set, so only values that were set by hand appear.
        var controlDataStrokeNumber = rowDataBase.GetOrDefault<IControlDataStrokeNumber>(ControlDataKind.StrokeNumber);
        var controlDataJacquardNumber = rowDataBase.GetOrDefault<IControlDataJacquardNumber>(ControlDataKind.JacquardNumber);
        var controlDataSintralRowNo = rowDataBase.GetOrDefault<IControlDataSintralRowNo>(ControlDataKind.SintralRowNo);

        // correction in case of LN22 and LnaSpace
        if (drawingViewViewModelBase is CaViewViewModel caViewViewModel)
        { 
            // The CA view shifts numbers back. Example: row number 10 shows as 7 when
            // HasAlternativeExcessWidthRowInSearchArea is set and as 8 otherwise. Visual row
            // number 10 shows as 8 in both cases.
            rowNumber = caViewViewModel.HasAlternativeExcessWidthRowInSearchArea ? rowNumber - 3 : rowNumber - 2;
            visualRowNumber= visualRowNumber - 2;
        }

        // correction in case of ManualStyling ColJacquard
        if (drawingViewViewModelBase is MaViewViewModel)
        {
            // In the MA view, row number 10 becomes 7 and visual row number 10 becomes 9, which is
            // one less than the row-number shift.
            rowNumber = rowNumber - 3;
            visualRowNumber--;
        }

        // The Jacquard view gets a reduced description: row number, row id and the Jacquard
        // number, which is null when auto. Every other view gets the full description, which adds
        // the visual row, stroke number and Sintral row number, each also nulled when auto.
        return drawingViewViewModelBase is JacquardViewViewModel
            ? new ControlDataTooltipMcJacquardRowDescription(rowNumber, rowId, controlDataJacquardNumber.IsAuto ? null : controlDataJacquardNumber.Number)
            : new ControlDataTooltipRowDescription(rowNumber, rowId, visualRowNumber, controlDataStrokeNumber.IsAuto ? null : (int?)controlDataStrokeNumber.Number, controlDataJacquardNumber.IsAuto ? null : controlDataJacquardNumber.Number, controlDataSintralRowNo.IsAuto ? null : controlDataSintralRowNo.Number);
    }

    /// <summary>
    /// Pairs the stroke item with the stroke number of the row under the mouse. The row comes from
    /// the validated mouse position, like the row description above. The header is the stroke
    /// control-data view model's DisplayName.
    /// </summary>
    internal static IRepositoryItem GetSpecificToolTipViewModel(this IControlDataStroke item, DrawingViewViewModelBase drawingViewViewModelBase, int rowIndex, out string? screenTipHeader)
    {
        var controlDataStroke = drawingViewViewModelBase.PatternProjectDataViewModel.ControlDataStrokeViewModel;

        screenTipHeader = controlDataStroke.DisplayName;
        // The null-conditional leaves strokeNumber null when no row exists under the mouse,
        // instead of throwing.
        var strokeNumber = StateDataBusinessHelper.GetRowByIndexOfTopmostState(drawingViewViewModelBase, drawingViewViewModelBase.CurrentMousePositionInStateRowIndex_Validated)?.GetOrDefault<IControlDataStrokeNumber>(ControlDataKind.StrokeNumber);
        // The displayed item is created from the item's writeable form by the stroke view model.
        var itemViewModel = controlDataStroke.CreateNewItem(item.GetWriteable());
        // A stroke number of 0 counts as not set. Example: a row with stroke number 5 passes 5 to
        // the tooltip; a row with 0, or no row at all, passes null.
        var associatedStrokeNumber = strokeNumber is not null
            ? strokeNumber.Number != default(ushort)
                ? strokeNumber.Number
                : null
            : null;

        return new ControlDataStrokeToolTipItemViewModel(itemViewModel, associatedStrokeNumber);
    }

    /// <summary>
    /// The carriage-direction tooltip is the repository item that
    /// ControlDataCarriageDirectionViewModel creates from item.GetWriteable(), headed by that view
    /// model's DisplayName. The same create-and-name pattern repeats for most control-data kinds
    /// below.
    /// </summary>
    internal static IRepositoryItem GetSpecificToolTipViewModel(this IControlDataCarriageDirection item, DrawingViewViewModelBase drawingViewViewModelBase, out string? screenTipHeader)
    {
        var controlDataCarriageDirection = drawingViewViewModelBase.PatternProjectDataViewModel.ControlDataCarriageDirectionViewModel;
        screenTipHeader = controlDataCarriageDirection.DisplayName;

        return controlDataCarriageDirection.CreateNewItem(item.GetWriteable());
    }

    /// <summary>
    /// Knitting-system data follows the create-and-name pattern with
    /// ControlDataKnittingSystemViewModel.
    /// </summary>
    internal static IRepositoryItem GetSpecificToolTipViewModel(this IControlDataKnittingSystem item, DrawingViewViewModelBase drawingViewViewModelBase, out string? screenTipHeader)
    {
        var controlDataKnittingSystem = drawingViewViewModelBase.PatternProjectDataViewModel.ControlDataKnittingSystemViewModel;
        screenTipHeader = controlDataKnittingSystem.DisplayName;

        return controlDataKnittingSystem.CreateNewItem(item.GetWriteable());
    }

    /// <summary>
    /// Looks up the take-down row whose Key equals the item's Key in TableTakeDownMainViewModel and
    /// wraps it in a region node together with the current pattern key. The header is not the
    /// table's DisplayName but the text stored under the translation key
    /// SymbolView_Tooltip_TitleWazTypeUndefined. Without a PatternProjectDataViewModel, both the
    /// header and the result are empty.
    /// </summary>
    internal static IRepositoryItem GetSpecificToolTipViewModel(this IControlDataTakeDownMain item, DrawingViewViewModelBase drawingViewViewModelBase, int rowIndex, out string screenTipHeader)
    {
        if (false /* item.TakeDownMainInstruction == Phx.Components.Data.PatternData.State.IControlDataEnums.TakeDownMain.ATorArb (other version) */)
        {
            var additionalTakeDown = drawingViewViewModelBase.PatternProjectDataViewModel.ControlDataTakeDownMainAdditionalViewModel;
            screenTipHeader = additionalTakeDown.DisplayName;

            return additionalTakeDown.CreateNewItem(item.GetWriteable());
        }

        if (drawingViewViewModelBase.PatternProjectDataViewModel is not null)
        {
            var takeDownViewModel = drawingViewViewModelBase.PatternProjectDataViewModel;
            // A single-pattern state supplies its pattern's key. Any other state yields
            // Key16.Empty, and the region node is built with that key.
            var patternKey = drawingViewViewModelBase.StateData is ISinglePatternStateDataBase stateDatasingle ? stateDatasingle.SinglePattern.Key : Key16.Empty;
            var tableViewModel = takeDownViewModel.TableTakeDownMainViewModel;
            screenTipHeader = TranslationManager.Translation["SymbolView_Tooltip_TitleWazTypeUndefined"].ToString();
            // FirstOrDefault returns the first row with an equal Key. If several rows share a key,
            // only the first is shown; if none matches, the result is null.
            var tableItem = tableViewModel.Items.FirstOrDefault(_ => _.Key.Equals(item.Key));

            if (false /* drawingViewViewModelBase.PatternProjectData.ProjectKind == PatternProjectKind.Jacquard (other version) */
             || false /* drawingViewViewModelBase.PatternProjectData.ProjectKind == PatternProjectKind.HighTack (other version) */)
            {
                // In Jacquard and HighTack projects, band take-down availability picks both the
                // header and the visible data: the belt data when a band take-down is available, the roller data
                // otherwise.
                screenTipHeader = TranslationManager.Translation[drawingViewViewModelBase.PatternProjectData.PatternCollection.MachineData.Attrib.BandTakeDown.IsAvailable ? "SymbolView_Tooltip_TitleWazTypeWBF" : "SymbolView_Tooltip_TitleWazTypeWMF"].ToString();
                return tableItem is null ? null : new TableItemTakeDownMainViewModelRegionNode(tableItem, patternKey, drawingViewViewModelBase.PatternProjectData.PatternCollection.MachineData.Attrib.BandTakeDown.IsAvailable ? UiTakeDownDataVisibility.BeltTakeDown : UiTakeDownDataVisibility.RollerTakeDown);
            }

            // Outside the branch above, the region node is told to show all take-down data. When
            // no row matches, the header has already been set, so the caller can receive a header
            // with a null item.
            return tableItem is null ? null : new TableItemTakeDownMainViewModelRegionNode(tableItem, patternKey, UiTakeDownDataVisibility.All);
        }

        // Reached only when no project view model exists. An empty header tells the caller there
        // is nothing to show.
        screenTipHeader = string.Empty;
        return null;
    }

    /// <summary>
    /// Open main take-down uses the plain create-and-name pattern rather than the take-down table.
    /// </summary>
    internal static IRepositoryItem GetSpecificToolTipViewModel(this IControlDataTakeDownMainOpen item, DrawingViewViewModelBase drawingViewViewModelBase, out string? screenTipHeader)
    {
        var takeDownOpen = drawingViewViewModelBase.PatternProjectDataViewModel.ControlDataTakeDownMainOpenViewModel;
        screenTipHeader = takeDownOpen.DisplayName;

        return takeDownOpen.CreateNewItem(item.GetWriteable());
    }

    /// <summary>
    /// Uses the same row lookup as main take-down, but against TableTakeDownAuxiliaryViewModel.
    /// Here the header is the table's DisplayName, and the region node takes no visibility
    /// argument.
    /// </summary>
    internal static IRepositoryItem GetSpecificToolTipViewModel(this IControlDataTakeDownAuxiliary item, DrawingViewViewModelBase drawingViewViewModelBase, int rowIndex, out string screenTipHeader)
    {
        if (drawingViewViewModelBase.PatternProjectDataViewModel is not null)
        {
            var patternKey = drawingViewViewModelBase.StateData is ISinglePatternStateDataBase stateDatasingle ? stateDatasingle.SinglePattern.Key : Key16.Empty;
            var takeDownAuxViewModel = drawingViewViewModelBase.PatternProjectDataViewModel.TableTakeDownAuxiliaryViewModel;
            screenTipHeader = takeDownAuxViewModel.DisplayName;

            // The match is by Key. A missing row gives null while the header stays set to the
            // table name.
            var takeDownDataByTypeItem = takeDownAuxViewModel.Items.FirstOrDefault(_ => _.Key.Equals(item.Key));

            return takeDownDataByTypeItem is null ? null : new TableItemTakeDownAuxiliaryViewModelRegionNode(takeDownDataByTypeItem, patternKey);
        }

        screenTipHeader = string.Empty;
        return null;
    }

    /// <summary>
    /// Fabric-sensor take-down uses the create-and-name pattern with its own control-data view
    /// model.
    /// </summary>
    internal static IRepositoryItem GetSpecificToolTipViewModel(this IControlDataTakeDownFabricSensor item, DrawingViewViewModelBase drawingViewViewModelBase, out string? screenTipHeader)
    {
        var takeDownFabricSensor = drawingViewViewModelBase.PatternProjectDataViewModel.ControlDataTakeDownFabricSensorViewModel;
        screenTipHeader = takeDownFabricSensor.DisplayName;

        return takeDownFabricSensor.CreateNewItem(item.GetWriteable());
    }

    /// <summary>
    /// Comb data is created and named by ControlDataCombViewModel.
    /// </summary>
    internal static IRepositoryItem GetSpecificToolTipViewModel(this IControlDataComb item, DrawingViewViewModelBase drawingViewViewModelBase, out string? screenTipHeader)
    {
        var tilt = drawingViewViewModelBase.PatternProjectDataViewModel.ControlDataCombViewModel;
        screenTipHeader = tilt.DisplayName;

        return tilt.CreateNewItem(item.GetWriteable());
    }

    /// <summary>
    /// Collection-chamber monitoring follows the same create-and-name pattern.
    /// </summary>
    internal static IRepositoryItem GetSpecificToolTipViewModel(this IControlDataCollectionChamberMonitoring item, DrawingViewViewModelBase drawingViewViewModelBase, out string? screenTipHeader)
    {
        var collectionChamberMonitoring = drawingViewViewModelBase.PatternProjectDataViewModel.ControlDataCollectionChamberMonitoringViewModel;
        screenTipHeader = collectionChamberMonitoring.DisplayName;

        return collectionChamberMonitoring.CreateNewItem(item.GetWriteable());
    }

    /// <summary>
    /// Finds the row of TableCarriageSpeedViewModel whose Key equals the item's Key and wraps it in
    /// a region node with the current pattern key. The header is the table's DisplayName once the
    /// project view model exists, even if no row matches.
    /// </summary>
    internal static IRepositoryItem GetSpecificToolTipViewModel(this IControlDataCarriageSpeed item, DrawingViewViewModelBase drawingViewViewModelBase, int rowIndex, out string? screenTipHeader)
    {
        if (drawingViewViewModelBase.PatternProjectDataViewModel is not null)
        {
            var transferViewModel = drawingViewViewModelBase.PatternProjectDataViewModel;
            var patternKey = drawingViewViewModelBase.StateData is ISinglePatternStateDataBase stateDatasingle ? stateDatasingle.SinglePattern.Key : Key16.Empty;
            var tableViewModel = transferViewModel.TableCarriageSpeedViewModel;
            screenTipHeader = tableViewModel.DisplayName;

            var tableItem = tableViewModel.Items.FirstOrDefault(_ => _.Key.Equals(item.Key));

            return tableItem is null ? null : new TableItemCarriageSpeedViewModelRegionNode(tableItem, patternKey);
        }

        screenTipHeader = string.Empty;
        return null;
    }

    /// <summary>
    /// Machine slow and machine stop below each use their own control-data view model to name and
    /// create the tooltip item.
    /// </summary>
    internal static IRepositoryItem GetSpecificToolTipViewModel(this IControlDataMachineSlow item, DrawingViewViewModelBase drawingViewViewModelBase, out string? screenTipHeader)
    {
        var machineSlow = drawingViewViewModelBase.PatternProjectDataViewModel.ControlDataMachineSlowViewModel;
        screenTipHeader = machineSlow.DisplayName;

        return machineSlow.CreateNewItem(item.GetWriteable());
    }

    internal static IRepositoryItem GetSpecificToolTipViewModel(this IControlDataMachineStop item, DrawingViewViewModelBase drawingViewViewModelBase, out string? screenTipHeader)
    {
        var machinStop = drawingViewViewModelBase.PatternProjectDataViewModel.ControlDataMachineStopViewModel;
        screenTipHeader = machinStop.DisplayName;

        return machinStop.CreateNewItem(item.GetWriteable());
    }

    /// <summary>
    /// Returns the matching row of TableRowSintralFunctionCallViewModel directly, without wrapping
    /// it in a region node, so no pattern key is involved. The header is the table's DisplayName
    /// whenever the project view model exists.
    /// </summary>
    internal static IRepositoryItem GetSpecificToolTipViewModel(this IControlDataSintralFunction item, DrawingViewViewModelBase drawingViewViewModelBase, out string? screenTipHeader)
    {
        if (drawingViewViewModelBase.PatternProjectDataViewModel is not null)
        {
            var patternProjectDataViewModel = drawingViewViewModelBase.PatternProjectDataViewModel;
            var tableViewModel = patternProjectDataViewModel.TableRowSintralFunctionCallViewModel;
            screenTipHeader = tableViewModel.DisplayName;

            return tableViewModel.Items.FirstOrDefault(_ => _.Key.Equals(item.Key));
        }

        screenTipHeader = string.Empty;
        return null;
    }

    /// <summary>
    /// Transfer surrounding and transfer multi-system both use the create-and-name pattern.
    /// </summary>
    internal static IRepositoryItem GetSpecificToolTipViewModel(this IControlDataTransferSurrounding item, DrawingViewViewModelBase drawingViewViewModelBase, out string? screenTipHeader)
    {
        var transferSurrounding = drawingViewViewModelBase.PatternProjectDataViewModel.ControlDataTransferSurroundingViewModel;
        screenTipHeader = transferSurrounding.DisplayName;

        return transferSurrounding.CreateNewItem(item.GetWriteable());
    }

    internal static IRepositoryItem GetSpecificToolTipViewModel(this IControlDataTransferMultiSystem item, DrawingViewViewModelBase drawingViewViewModelBase, out string? screenTipHeader)
    {
        var transferMultiSystem = drawingViewViewModelBase.PatternProjectDataViewModel.ControlDataTransferMultiSystemViewModel;
        screenTipHeader = transferMultiSystem.DisplayName;

        return transferMultiSystem.CreateNewItem(item.GetWriteable());
    }

    /// <summary>
    /// Unlike the other create-based overloads, this one creates the full set of editable items and
    /// returns the first whose TransferCastingOffCombineInstruction equals the item's. If none
    /// matches, the header is still set and the result is null.
    /// </summary>
    internal static IRepositoryItem GetSpecificToolTipViewModel(this IControlDataTransferCastingOffCombine item, DrawingViewViewModelBase drawingViewViewModelBase, out string? screenTipHeader)
    {
        var transferCastOff = drawingViewViewModelBase.PatternProjectDataViewModel.ControlDataTransferCastingOffCombineViewModel;
        screenTipHeader = transferCastOff.DisplayName;

        return transferCastOff.CreateNewEditableItems().FirstOrDefault(_ => _.TransferCastingOffCombineInstruction == item.TransferCastingOffCombineInstruction);
    }

    /// <summary>
    /// Separate-KW transfer and lock-rearrange-row data are named and created by their own view
    /// models.
    /// </summary>
    internal static IRepositoryItem GetSpecificToolTipViewModel(this IControlDataTransferSeparateKw item, DrawingViewViewModelBase drawingViewViewModelBase, out string? screenTipHeader)
    {
        var transferSeparateKw = drawingViewViewModelBase.PatternProjectDataViewModel.ControlDataTransferSeparateKwViewModel;
        screenTipHeader = transferSeparateKw.DisplayName;

        return transferSeparateKw.CreateNewItem(item.GetWriteable());
    }

    internal static IRepositoryItem GetSpecificToolTipViewModel(this IControlDataLockRearrangeRow item, DrawingViewViewModelBase drawingViewViewModelBase, out string? screenTipHeader)
    {
        var lockRearrangeRow = drawingViewViewModelBase.PatternProjectDataViewModel.ControlDataLockRearrangeRowViewModel;
        screenTipHeader = lockRearrangeRow.DisplayName;

        return lockRearrangeRow.CreateNewItem(item.GetWriteable());
    }

    /// <summary>
    /// The three presser-foot kinds, E, W and S, each have a separate control-data view model, so
    /// each kind gets its own header.
    /// </summary>
    internal static IRepositoryItem GetSpecificToolTipViewModel(this IControlDataPresserFootE item, DrawingViewViewModelBase drawingViewViewModelBase, out string? screenTipHeader)
    {
        var presserFoot = drawingViewViewModelBase.PatternProjectDataViewModel.ControlDataPresserFootEViewModel;
        screenTipHeader = presserFoot.DisplayName;

        return presserFoot.CreateNewItem(item.GetWriteable());
    }

    internal static IRepositoryItem GetSpecificToolTipViewModel(this IControlDataPresserFootW item, DrawingViewViewModelBase drawingViewViewModelBase, out string? screenTipHeader)
    {
        var presserFoot = drawingViewViewModelBase.PatternProjectDataViewModel.ControlDataPresserFootWViewModel;
        screenTipHeader = presserFoot.DisplayName;

        return presserFoot.CreateNewItem(item.GetWriteable());
    }

    internal static IRepositoryItem GetSpecificToolTipViewModel(this IControlDataPresserFootS item, DrawingViewViewModelBase drawingViewViewModelBase, out string? screenTipHeader)
    {
        var stitchLength = drawingViewViewModelBase.PatternProjectDataViewModel.ControlDataPresserFootSViewModel;
        screenTipHeader = stitchLength.DisplayName;

        return stitchLength.CreateNewItem(item.GetWriteable());
    }

    /// <summary>
    /// Front and rear hold-down are handled by separate view models with the same create-and-name
    /// steps.
    /// </summary>
    internal static IRepositoryItem GetSpecificToolTipViewModel(this IControlDataHoldDownFront item, DrawingViewViewModelBase drawingViewViewModelBase, out string? screenTipHeader)
    {
        var holdDownFront = drawingViewViewModelBase.PatternProjectDataViewModel.ControlDataHoldDownFrontViewModel;
        screenTipHeader = holdDownFront.DisplayName;

        return holdDownFront.CreateNewItem(item.GetWriteable());
    }

    internal static IRepositoryItem GetSpecificToolTipViewModel(this IControlDataHoldDownRear item, DrawingViewViewModelBase drawingViewViewModelBase, out string? screenTipHeader)
    {
        var holdDownRear = drawingViewViewModelBase.PatternProjectDataViewModel.ControlDataHoldDownRearViewModel;
        screenTipHeader = holdDownRear.DisplayName;

        return holdDownRear.CreateNewItem(item.GetWriteable());
    }

    /// <summary>
    /// Finds the matching row in TableStitchLengthSecondViewModel and wraps it with the pattern
    /// key. The key is read through IControlDataStitchLengthFront, so the object must implement
    /// that interface as well, or the cast throws.
    /// </summary>
    internal static IRepositoryItem GetSpecificToolTipViewModel(this IControlDataStitchLengthSecondFront item, DrawingViewViewModelBase drawingViewViewModelBase, int rowIndex, out string? screenTipHeader)
    {
        if (drawingViewViewModelBase.PatternProjectDataViewModel is not null)
        {
            var transferViewModel = drawingViewViewModelBase.PatternProjectDataViewModel;
            var patternKey = drawingViewViewModelBase.StateData is ISinglePatternStateDataBase stateDatasingle ? stateDatasingle.SinglePattern.Key : Key16.Empty;
            var tableViewModel = transferViewModel.TableStitchLengthSecondViewModel;
            screenTipHeader = tableViewModel.DisplayName;
            var tableItem = tableViewModel.Items.FirstOrDefault(_ => _.Key.Equals(((IControlDataStitchLengthFront)item).Key));

            return tableItem is null ? null : new TableItemStitchLengthSecondViewModelRegionNode(tableItem, patternKey);
        }

        screenTipHeader = string.Empty;
        return null;
    }

    /// <summary>
    /// Rear counterpart of the front overload. It uses the same table and node type, and reads the
    /// key through IControlDataStitchLengthRear, which the object must also implement.
    /// </summary>
    internal static IRepositoryItem GetSpecificToolTipViewModel(this IControlDataStitchLengthSecondRear item, DrawingViewViewModelBase drawingViewViewModelBase, int rowIndex, out string? screenTipHeader)
    {
        if (drawingViewViewModelBase.PatternProjectDataViewModel is not null)
        {
            var transferViewModel = drawingViewViewModelBase.PatternProjectDataViewModel;
            var patternKey = drawingViewViewModelBase.StateData is ISinglePatternStateDataBase stateDatasingle ? stateDatasingle.SinglePattern.Key : Key16.Empty;
            var tableViewModel = transferViewModel.TableStitchLengthSecondViewModel;
            screenTipHeader = tableViewModel.DisplayName;
            var tableItem = tableViewModel.Items.FirstOrDefault(_ => _.Key.Equals(((IControlDataStitchLengthRear)item).Key));

            return tableItem is null ? null : new TableItemStitchLengthSecondViewModelRegionNode(tableItem, patternKey);
        }

        screenTipHeader = string.Empty;
        return null;
    }

    /// <summary>
    /// Reclaiming front and rear both search TableReclaimingViewModel, so a front item and a rear
    /// item with equal keys resolve to the same row and node type.
    /// </summary>
    internal static IRepositoryItem GetSpecificToolTipViewModel(this IControlDataReclaimingFront item, DrawingViewViewModelBase drawingViewViewModelBase, int rowIndex, out string? screenTipHeader)
    {
        if (drawingViewViewModelBase.PatternProjectDataViewModel is not null)
        {
            var transferViewModel = drawingViewViewModelBase.PatternProjectDataViewModel;
            var patternKey = drawingViewViewModelBase.StateData is ISinglePatternStateDataBase stateDatasingle ? stateDatasingle.SinglePattern.Key : Key16.Empty;
            var tableViewModel = transferViewModel.TableReclaimingViewModel;
            screenTipHeader = tableViewModel.DisplayName;

            var tableItem = tableViewModel.Items.FirstOrDefault(_ => _.Key.Equals(item.Key));

            return tableItem is null ? null : new TableItemReclaimingViewModelRegionNode(tableItem, patternKey);
        }

        screenTipHeader = string.Empty;
        return null;
    }

    /// <summary>
    /// Identical lookup for the rear side. A missing project view model gives an empty header and
    /// null.
    /// </summary>
    internal static IRepositoryItem GetSpecificToolTipViewModel(this IControlDataReclaimingRear item, DrawingViewViewModelBase drawingViewViewModelBase, int rowIndex, out string? screenTipHeader)
    {
        if (drawingViewViewModelBase.PatternProjectDataViewModel is not null)
        {
            var transferViewModel = drawingViewViewModelBase.PatternProjectDataViewModel;
            var patternKey = drawingViewViewModelBase.StateData is ISinglePatternStateDataBase stateDatasingle ? stateDatasingle.SinglePattern.Key : Key16.Empty;
            var tableViewModel = transferViewModel.TableReclaimingViewModel;
            screenTipHeader = tableViewModel.DisplayName;

            var tableItem = tableViewModel.Items.FirstOrDefault(_ => _.Key.Equals(item.Key));

            return tableItem is null ? null : new TableItemReclaimingViewModelRegionNode(tableItem, patternKey);
        }

        screenTipHeader = string.Empty;
        return null;
    }

    /// <summary>
    /// Assigns the empty header first so that the out parameter is set on every path. Once the
    /// project view model exists, the header becomes the correction table's DisplayName even if no
    /// row matches and null is returned.
    /// </summary>
    internal static IRepositoryItem GetSpecificToolTipViewModel(this IControlDataPresserFootCorrection item, DrawingViewViewModelBase drawingViewViewModelBase, int rowIndex, out string? screenTipHeader)
    {
        screenTipHeader = string.Empty;
        if (drawingViewViewModelBase.PatternProjectDataViewModel is not null)
        {
            var transferViewModel = drawingViewViewModelBase.PatternProjectDataViewModel;
            var patternKey = drawingViewViewModelBase.StateData is ISinglePatternStateDataBase stateDatasingle ? stateDatasingle.SinglePattern.Key : Key16.Empty;
            var tableViewModel = transferViewModel.TablePresserFootCorrectionViewModel;
            screenTipHeader = tableViewModel.DisplayName;

            var tableItem = tableViewModel.Items.FirstOrDefault(_ => _.Key.Equals(item.Key));

            if (tableItem is not null)
            {
                return new TableItemPresserFootCorrectionViewModelRegionNode(tableItem, patternKey);
            }
        }

        return null;
    }

    /// <summary>
    /// Builds the racking-correction node from the row with the same Key, then sets its
    /// additional-value visibility flags before returning it. The header is set up front, as in the
    /// presser-foot correction overload.
    /// </summary>
    internal static IRepositoryItem GetSpecificToolTipViewModel(this IControlDataRackingCorrection item, DrawingViewViewModelBase drawingViewViewModelBase, int rowIndex, out string? screenTipHeader)
    {
        screenTipHeader = string.Empty;
        if (drawingViewViewModelBase.PatternProjectDataViewModel is not null)
        {
            var transferViewModel = drawingViewViewModelBase.PatternProjectDataViewModel;
            var patternKey = drawingViewViewModelBase.StateData is ISinglePatternStateDataBase stateDatasingle ? stateDatasingle.SinglePattern.Key : Key16.Empty;
            var tableViewModel = transferViewModel.TableRackingCorrectionViewModel;
            screenTipHeader = tableViewModel.DisplayName;
            var tableItem = tableViewModel.Items.FirstOrDefault(_ => _.Key.Equals(item.Key));

            if (tableItem is not null)
            {
                // The node is created before returning so that its visibility properties can be
                // adjusted on the same instance.
                var viewModel = new TableItemRackingCorrectionViewModelRegionNode(tableItem, patternKey);

                if (true /* drawingViewViewModelBase.PatternProjectData.ProjectKind != PatternProjectKind.Jacquard (other version) */
                 && true /* drawingViewViewModelBase.PatternProjectData.ProjectKind != PatternProjectKind.Jacquard (other version) */)
                {
                    viewModel.IsAdditionalFrontRearVisible = true;
                    viewModel.IsAdditionalLeftRightVisible = true;
                }

                else if (drawingViewViewModelBase.PatternProjectData.PatternCollection.MachineData.Attrib.NeedleBed.Count > 2)
                {
                    viewModel.IsAdditionalFrontRearVisible = !drawingViewViewModelBase.PatternProjectData.PatternCollection.MachineData.Attrib.NeedleBed.IsAdditionalBedDivisible;
                    viewModel.IsAdditionalLeftRightVisible = drawingViewViewModelBase.PatternProjectData.PatternCollection.MachineData.Attrib.NeedleBed.IsAdditionalBedDivisible;
                }

                return viewModel;
            }
        }

        return null;
    }

    /// <summary>
    /// Racking rear type, rear value and both additional values use the create-and-name pattern,
    /// each with its own view model.
    /// </summary>
    internal static IRepositoryItem GetSpecificToolTipViewModel(this IControlDataRackingRearType item, DrawingViewViewModelBase drawingViewViewModelBase, out string? screenTipHeader)
    {
        var rearType = drawingViewViewModelBase.PatternProjectDataViewModel.ControlDataRackingRearTypeViewModel;
        screenTipHeader = rearType.DisplayName;

        return rearType.CreateNewItem(item.GetWriteable());
    }

    internal static IRepositoryItem GetSpecificToolTipViewModel(this IControlDataRackingRearValue item, DrawingViewViewModelBase drawingViewViewModelBase, out string? screenTipHeader)
    {
        var rearValue = drawingViewViewModelBase.PatternProjectDataViewModel.ControlDataRackingRearValueViewModel;
        screenTipHeader = rearValue.DisplayName;

        return rearValue.CreateNewItem(item.GetWriteable());
    }

    internal static IRepositoryItem GetSpecificToolTipViewModel(this IControlDataRackingAdditionalFrontValue item, DrawingViewViewModelBase drawingViewViewModelBase, out string? screenTipHeader)
    {
        var rearFrontValue = drawingViewViewModelBase.PatternProjectDataViewModel.ControlDataRackingAdditionalFrontValueViewModel;
        screenTipHeader = rearFrontValue.DisplayName;

        return rearFrontValue.CreateNewItem(item.GetWriteable());
    }

    internal static IRepositoryItem GetSpecificToolTipViewModel(this IControlDataRackingAdditionalRearValue item, DrawingViewViewModelBase drawingViewViewModelBase, out string? screenTipHeader)
    {
        var rearRearValue = drawingViewViewModelBase.PatternProjectDataViewModel.ControlDataRackingAdditionalRearValueViewModel;
        screenTipHeader = rearRearValue.DisplayName;

        return rearRearValue.CreateNewItem(item.GetWriteable());
    }

    /// <summary>
    /// KW layer data is created and named by ControlDataKwLayerViewModel.
    /// </summary>
    internal static IRepositoryItem GetSpecificToolTipViewModel(this IControlDataKwLayer item, DrawingViewViewModelBase drawingViewViewModelBase, out string? screenTipHeader)
    {
        var kwLayer = drawingViewViewModelBase.PatternProjectDataViewModel.ControlDataKwLayerViewModel;
        screenTipHeader = kwLayer.DisplayName;

        return kwLayer.CreateNewItem(item.GetWriteable());
    }

    /// <summary>
    /// Intarsia binding, knitting-in racking and knitting-out below repeat the create-and-name
    /// steps with their own view models.
    /// </summary>
    internal static IRepositoryItem GetSpecificToolTipViewModel(this IControlDataIntarsiaBinding item, DrawingViewViewModelBase drawingViewViewModelBase, out string? screenTipHeader)
    {
        var interJersey = drawingViewViewModelBase.PatternProjectDataViewModel.ControlDataIntarsiaBindingViewModel;
        screenTipHeader = interJersey.DisplayName;

        return interJersey.CreateNewItem(item.GetWriteable());
    }

    internal static IRepositoryItem GetSpecificToolTipViewModel(this IControlDataKnittingInRacking item, DrawingViewViewModelBase drawingViewViewModelBase, out string? screenTipHeader)
    {
        var knittingInRacking = drawingViewViewModelBase.PatternProjectDataViewModel.ControlDataKnittingInRackingViewModel;
        screenTipHeader = knittingInRacking.DisplayName;

        return knittingInRacking.CreateNewItem(item.GetWriteable());
    }

    internal static IRepositoryItem GetSpecificToolTipViewModel(this IControlDataKnittingOut item, DrawingViewViewModelBase drawingViewViewModelBase, out string? screenTipHeader)
    {
        var knittingOut = drawingViewViewModelBase.PatternProjectDataViewModel.ControlDataKnittingOutViewModel;
        screenTipHeader = knittingOut.DisplayName;

        return knittingOut.CreateNewItem(item.GetWriteable());
    }

    /// <summary>
    /// Returns null with an empty header, the same result the dispatcher's default case gives.
    /// </summary>
    internal static IRepositoryItem GetSpecificToolTipViewModel(this IControlDataKwNarrowingSequence item, DrawingViewViewModelBase drawingViewViewModelBase, out string? screenTipHeader)
    {
        screenTipHeader = string.Empty;
        return null;
    }

    /// <summary>
    /// Gives the same empty result as the narrowing-sequence overload.
    /// </summary>
    internal static IRepositoryItem GetSpecificToolTipViewModel(this IControlDataKwStructureTransferSequence item, DrawingViewViewModelBase drawingViewViewModelBase, out string? screenTipHeader)
    {
        screenTipHeader = string.Empty;
        return null;
    }

    internal static IRepositoryItem GetSpecificToolTipViewModel(this IControlDataYpi item, DrawingViewViewModelBase drawingViewViewModelBase, out string? screenTipHeader)
    {
        if (false /* item.YpiInstruction is YpiInstructionKind.SetPin or YpiInstructionKind.SetReclaim or YpiInstructionKind.SetTakedown or YpiInstructionKind.SetTppKnitterTakedown or YpiInstructionKind.SetJacq (other version) */)
        {
            var ypiAdditionalrepo = drawingViewViewModelBase.PatternProjectDataViewModel.ControlDataYpiAdditionalViewModel;
            screenTipHeader = ypiAdditionalrepo.DisplayName;

            return ypiAdditionalrepo.CreateNewItem(item.GetWriteable());
        }
        else
        {
            if (false /* item.YpiInstruction == YpiInstructionKind.JumpMarker (other version) */)
            {
                var ypiAdditionalrepo = drawingViewViewModelBase.PatternProjectDataViewModel.ControlDataYpiAdditionalViewModel;
                screenTipHeader = ypiAdditionalrepo.DisplayName;

                return ypiAdditionalrepo.CreateNewItem(item.GetWriteable());
            }

            // The Ypi tooltip is the row of TableYpiViewModel whose Key equals the item's Key,
            // wrapped in a region node with the current pattern key. A missing row gives null with
            // the table name as header.
            if (drawingViewViewModelBase.PatternProjectDataViewModel is not null)
            {
                var ypiViewModel = drawingViewViewModelBase.PatternProjectDataViewModel;
                var patternKey = drawingViewViewModelBase.StateData is ISinglePatternStateDataBase stateDatasingle ? stateDatasingle.SinglePattern.Key : Key16.Empty;
                var tableViewModel = ypiViewModel.TableYpiViewModel;
                screenTipHeader = tableViewModel.DisplayName;

                var tableItem = tableViewModel.Items.FirstOrDefault(_ => _.Key.Equals(item.Key));

                return tableItem is null ? null : new TableItemYpiViewModelRegionNode(tableItem, patternKey);
            }

            // Without a project view model, there is neither a header nor an item.
            screenTipHeader = string.Empty;
            return null;
        }
    }

    /// <summary>
    /// System functions, lock border fixation and both warp cam element kinds below use the
    /// create-and-name pattern.
    /// </summary>
    internal static IRepositoryItem GetSpecificToolTipViewModel(this IControlDataSystemFunction item, DrawingViewViewModelBase drawingViewViewModelBase, out string? screenTipHeader)
    {
        var systemFunction = drawingViewViewModelBase.PatternProjectDataViewModel.ControlDataSystemFunctionViewModel;
        screenTipHeader = systemFunction.DisplayName;

        return systemFunction.CreateNewItem(item.GetWriteable());
    }

    internal static IRepositoryItem GetSpecificToolTipViewModel(this IControlDataLockBorderFixation item, DrawingViewViewModelBase drawingViewViewModelBase, out string? screenTipHeader)
    {
        var lockBorderFixation = drawingViewViewModelBase.PatternProjectDataViewModel.ControlDataLockBorderFixationViewModel;
        screenTipHeader = lockBorderFixation.DisplayName;

        return lockBorderFixation.CreateNewItem(item.GetWriteable());
    }

    internal static IRepositoryItem GetSpecificToolTipViewModel(this IControlDataWarpCamElementFront item, DrawingViewViewModelBase drawingViewViewModelBase, out string? screenTipHeader)
    {
        var warpCamElementFrontHd = drawingViewViewModelBase.PatternProjectDataViewModel.ControlDataWarpCamElementFrontViewModel;
        screenTipHeader = warpCamElementFrontHd.DisplayName;

        return warpCamElementFrontHd.CreateNewItem(item.GetWriteable());
    }

    internal static IRepositoryItem GetSpecificToolTipViewModel(this IControlDataWarpCamElementRear item, DrawingViewViewModelBase drawingViewViewModelBase, out string? screenTipHeader)
    {
        var warpCamElementRearHd = drawingViewViewModelBase.PatternProjectDataViewModel.ControlDataWarpCamElementRearViewModel;
        screenTipHeader = warpCamElementRearHd.DisplayName;

        return warpCamElementRearHd.CreateNewItem(item.GetWriteable());
    }

    /// <summary>
    /// Takes a table dictionary instead of a drawing view, and returns null with an empty header.
    /// The dispatcher sends YcPreset items to the table-style builder instead.
    /// </summary>
    internal static IRepositoryItem GetSpecificToolTipViewModel(this IControlDataYcPreset item, IDictionary<TableKind, ITableRefBase>? tables, out string? screenTipHeader)
    {
        screenTipHeader = string.Empty;
        return null;
    }

    /// <summary>
    /// Separate knit-and-transfer data follows the create-and-name pattern.
    /// </summary>
    internal static IRepositoryItem GetSpecificToolTipViewModel(this IControlDataSeparateKnitAndTransfer item, DrawingViewViewModelBase drawingViewViewModelBase, out string? screenTipHeader)
    {
        var seperatedKnittingTransfer = drawingViewViewModelBase.PatternProjectDataViewModel.ControlDataSeparateKnitAndTransferViewModel;
        screenTipHeader = seperatedKnittingTransfer.DisplayName;

        return seperatedKnittingTransfer.CreateNewItem(item.GetWriteable());
    }

    /// <summary>
    /// Fournisseur items are created by the additional fournisseur view model, and that model's
    /// DisplayName is the header.
    /// </summary>
    internal static IRepositoryItem GetSpecificToolTipViewModel(this IControlDataFournisseur item, DrawingViewViewModelBase drawingViewViewModelBase, out string? screenTipHeader)
    {
        var fornisseurHd = drawingViewViewModelBase.PatternProjectDataViewModel.ControlDataFournisseurAdditionalViewModel;
        screenTipHeader = fornisseurHd.DisplayName;

        return fornisseurHd.CreateNewItem(item.GetWriteable());
    }

    /// <summary>
    /// Ylc data follows the create-and-name pattern.
    /// </summary>
    internal static IRepositoryItem GetSpecificToolTipViewModel(this IControlDataYlc item, DrawingViewViewModelBase drawingViewViewModelBase, out string? screenTipHeader)
    {
        var ylc = drawingViewViewModelBase.PatternProjectDataViewModel.ControlDataYlcViewModel;
        screenTipHeader = ylc.DisplayName;

        return ylc.CreateNewItem(item.GetWriteable());
    }

    /// <summary>
    /// Returns the needle-bed-distance table row with the item's Key directly, without a region
    /// node or pattern key, as for Sintral functions.
    /// </summary>
    internal static IRepositoryItem GetSpecificToolTipViewModel(this IControlDataNeedleBedDistance item, DrawingViewViewModelBase drawingViewViewModelBase, out string? screenTipHeader)
    {
        if (drawingViewViewModelBase.PatternProjectDataViewModel is not null)
        {
            var transferViewModel = drawingViewViewModelBase.PatternProjectDataViewModel;
            var tableViewModel = transferViewModel.TableNeedleBedDistanceViewModel;
            screenTipHeader = tableViewModel.DisplayName;

            return tableViewModel.Items.FirstOrDefault(_ => _.Key.Equals(item.Key));
        }

        screenTipHeader = string.Empty;
        return null;
    }

    /// <summary>
    /// Builds the generic table-style tooltip for any control-data kind from the item, the drawing
    /// view and the current pattern key. The view model's HeaderDescription becomes the header, so
    /// the header text is chosen inside that view model.
    /// </summary>
    internal static IRepositoryItem GetSpecificToolTipInTableStyleItemsViewModel(this IControlDataBase item, DrawingViewViewModelBase drawingViewViewModelBase, int rowIndex, out string? screenTipHeader)
    {
        // A single-pattern state gives its key; otherwise Key16.Empty is passed on.
        var patternKey = drawingViewViewModelBase.StateData is ISinglePatternStateDataBase stateDatasingle ? stateDatasingle.SinglePattern.Key : Key16.Empty;
        var viewModel = new ControlDataToolTipInTableStyleViewModel(item, drawingViewViewModelBase, patternKey);
        screenTipHeader = viewModel.HeaderDescription;

        return viewModel;
    }

    internal static IRepositoryItem GetSpecificColumCyclesToolTipInTableStyleItemsViewModel(this IControlDataBase item, DrawingViewViewModelBase drawingViewViewModelBase, int columnIndex, out string? screenTipHeader)
    {
        // Builds the same ControlDataToolTipInTableStyleViewModel as the row-based builder, keyed
        // by the current pattern in the same way.
        var patternKey = drawingViewViewModelBase.StateData is ISinglePatternStateDataBase stateDatasingle ? stateDatasingle.SinglePattern.Key : Key16.Empty;

        // in the TakedownHandling view we need to display headers: "Clamp_Ra", "Clamp_Ro", "Clamp_La", "Clamp_Lo" for cycle repository item control data kind, but as we currently have no new viewmodel for this case, we use the viewModel from common view aka the designView.
        var viewModel = new ControlDataToolTipInTableStyleViewModel(item, drawingViewViewModelBase, patternKey);
        // The header comes from the shared view model, so it matches whatever that model derives
        // for the item's kind.
        screenTipHeader = viewModel.HeaderDescription;

        return viewModel;
    }

    /// <summary>
    /// Checks whether collection clamp control data is available for the repository item.
    /// </summary>
    /// <param name="controlDataItemCollectionClampViewModel">The repository item.</param>
    /// <param name="collectionClampControlData">The m collection clamp control data.</param>
    /// <returns>False if the collection clamp control data is null. Otherwise True.</returns>
    internal static bool HasSameCollectionClampValue(
        this IControlDataItemCollectionClampViewModel controlDataItemCollectionClampViewModel,
        IControlDataCollectionClamp collectionClampControlData)
    {
        // Only nullness decides the result: any non-null collection clamp data returns true,
        // whatever values the view model holds.
        if (collectionClampControlData is null)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Checks whether the repository item has same YC Preset values.
    /// </summary>
    /// <param name="controlDataItemYcPresetRepository">The repository item.</param>
    /// <param name="ycPresetControlData">The m yc preset control data.</param>
    /// <returns>True if the yc preset and repository item items have same control data values. Otherwise False.</returns>
    internal static bool HasSameYcPresetValue(
        this IControlDataItemYcPresetViewModel controlDataItemYcPresetRepository,
        IControlDataYcPreset ycPresetControlData)
    {
        // Null control data never matches, whatever the repository item holds.
        if (ycPresetControlData is null)
        {
            return false;
        }

        // Each check below returns true on its own, so one matching group is enough. Example:
        // IsSwing true on both sides returns true even if every clamp value differs. The two flag
        // checks count only when the control data's flag is set; a null flag moves on to the next
        // check.
        if (ycPresetControlData.IsSwing is not null && ycPresetControlData.IsSwing == controlDataItemYcPresetRepository.IsSwing)
        {
            return true;
        }

        // Works like the swing check. A null IsExcludeFromCombining never counts as a match, even
        // if the repository item's value is also null.
        if (ycPresetControlData.IsExcludeFromCombining is not null && ycPresetControlData.IsExcludeFromCombining == controlDataItemYcPresetRepository.IsExcludeFromCombining)
        {
            return true;
        }

        // The clamp instruction and its offset rows must both match. Example: equal instructions
        // with offset rows 2 versus 3 do not count, and the search moves on to the open-clamp
        // pair.
        if (true /* ycPresetControlData.ClampInstruction != ClampInstruction.NoChange (other version) */ && ycPresetControlData.ClampInstruction == controlDataItemYcPresetRepository.ClampInstruction &&
                 ycPresetControlData.ClampOffsetRows == controlDataItemYcPresetRepository.ClampOffsetRows)
        {
            return true;
        }

        // Uses the same pairing as above: the open-clamp instruction counts only together with an
        // equal open-clamp offset.
        if (true /* ycPresetControlData.ClampOpenInstruction != ClampInstruction.NoChange (other version) */ && ycPresetControlData.ClampOpenInstruction == controlDataItemYcPresetRepository.ClampOpenInstruction &&
            ycPresetControlData.ClampOpenOffsetRows == controlDataItemYcPresetRepository.ClampOpenOffsetRows)
        {
            return true;
        }

        // The border position counts only together with an equal needle offset. For example, the
        // same position with needle offsets 0 and 1 does not match.
        if (true /* ycPresetControlData.YcBorderPos != Phx.Components.Data.PatternData.State.IControlDataEnums.YCBorderPos.AllDefect2P (other version) */ && ycPresetControlData.YcBorderPos == controlDataItemYcPresetRepository.YcBorderPos &&
            ycPresetControlData.YcBorderPosOffsetNeedle == controlDataItemYcPresetRepository.YcBorderPosOffsetNeedle)
        {
            return true;
        }

        // Reached only when none of the five groups matched.
        return false;
    }
}
