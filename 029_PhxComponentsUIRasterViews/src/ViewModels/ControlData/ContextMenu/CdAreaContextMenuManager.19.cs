/*
 * Picks and runs the context-menu builder for one control-data area of the raster view, based on a
 * RasterImageControlDataKind value. A single switch maps each handled kind to one builder. Most
 * builders take no arguments. Front/rear pairs share a generic builder whose type argument is a
 * repository interface. Three repository-backed kinds share a builder that also receives a
 * ControlDataKind and a fresh set of editable items. Kinds without a case end the method without
 * building anything, and because the method returns void, whatever a builder produces is not
 * handed back through this call.
 */
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.LockBorderFixation;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.SeparateKnitAndTransfer;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.SystemFunction;

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu;

/// <summary>
/// The extended control data context menu manager
/// </summary>
public partial class CdAreaContextMenuManager : ICleanup
{
    /// <summary>
    /// Runs at most one builder per call. Calling it twice with the same kind runs that builder
    /// twice, since nothing here checks whether a menu for that kind already exists.
    /// </summary>
    private void CreateAndCacheContextMenu(RasterImageControlDataKind rasterImageControlDataKind)
    {
        // The group comments (fabric winder, carriage, transfer carriage and so on) only order the
        // list. Cases match by exact enum value, so their order has no effect on which builder
        // runs.
        switch (rasterImageControlDataKind)
        {
            // case RasterImageControlDataKind.CodingStroke: (other version)
                // CreateContextMenuStroke();
                // break;
            case RasterImageControlDataKind.CarriageDirection:
                // Each non-default case calls exactly one builder and then breaks. C# does not
                // allow falling through into the next case, so any new case needs its own break or
                // return.
                CreateContextMenuCarriageDirection();
                break;
            case RasterImageControlDataKind.KnittingSystem:
                CreateContextMenuKnittingSystem();
                break;
            // Fabric winder
            case RasterImageControlDataKind.TakeDownMain:
                // The take-down kinds (main, main open, auxiliary, fabric sensor), comb and
                // collection chamber monitoring each map one-to-one onto their own builder.
                CreateContextMenuTakeDownMain();
                break;
            case RasterImageControlDataKind.TakeDownMainOpen:
                CreateContextMenuTakeDownMainOpen();
                break;
            case RasterImageControlDataKind.TakeDownAuxiliary:
                CreateContextTakeDownAuxiliary();
                break;
            case RasterImageControlDataKind.TakeDownFabricSensor:
                CreateContextMenuTakeDownFabricSensor();
                break;
            case RasterImageControlDataKind.Comb:
                CreateContextMenuComb();
                break;
            case RasterImageControlDataKind.CollectionChamberMonitoring:
                CreateContextMenuCollectionChamberMonitoring();
                break;
            // Carriage
            case RasterImageControlDataKind.CarriageSpeed:
                // The carriage group has four kinds (speed, slow, stop, print), and each calls a
                // separate parameterless builder.
                CreateContextCarriageSpeed();
                break;
            case RasterImageControlDataKind.MachineSlow:
                CreateContextMenuMachineSlow();
                break;
            case RasterImageControlDataKind.MachineStop:
                CreateContextMenuMachineStop();
                break;
            case RasterImageControlDataKind.SintralPrint:
                CreateContextSintralPrint();
                break;
            // case RasterImageControlDataKind.SintralFunctionCall: (other version)
                // CreateContextRowSintralFunctionCall();
                // break;
            // Transfer carriage
            case RasterImageControlDataKind.TransferSurrounding:
                // Five transfer-carriage kinds follow, from surrounding to lock rearrange row,
                // each with its own builder.
                CreateContextMenuTransferSurrounding();
                break;
            case RasterImageControlDataKind.TransferMultiSystem:
                CreateContextMenuTransferMultiSystem();
                break;
            case RasterImageControlDataKind.TransferCastingOffCombine:
                CreateContextMenuTransferCastingOffCombine();
                break;
            case RasterImageControlDataKind.TransferSeparateKw:
                CreateContextMenuTransferSeparateKw();
                break;
            case RasterImageControlDataKind.LockRearrangeRow:
                CreateContextMenuLockRearrangeRow();
                break;
            // presser foot
            case RasterImageControlDataKind.PresserFootE:
                // Presser foot E, W and S and the presser foot correction are four distinct kinds
                // with four distinct builders; the correction is not folded into the E/W/S menus.
                CreateContextMenuPresserFootE();
                break;
            case RasterImageControlDataKind.PresserFootW:
                CreateContextMenuPresserFootW();
                break;
            case RasterImageControlDataKind.PresserFootS:
                CreateContextMenuPresserFootS();
                break;
            case RasterImageControlDataKind.PresserFootCorrection:
                CreateContextMenuPresserFootCorrection();
                break;
            // hold down
            case RasterImageControlDataKind.HoldDownFront:
                // Front and rear hold-down share one generic builder. The type argument is the
                // only thing that differs between the two sides, so a change to that builder
                // affects both.
                CreateContextMenuHoldDown<IControlDataHoldDownFrontRw>();
                break;
            case RasterImageControlDataKind.HoldDownRear:
                CreateContextMenuHoldDown<IControlDataHoldDownRearRw>();
                break;
            // stitch length
            case RasterImageControlDataKind.StitchLengthFront:
                // Follows the hold-down pattern: StitchLengthFront and StitchLengthRear differ
                // only in the interface passed as the type argument.
                CreateContextMenuStitchLength<IControlDataStitchLengthFrontRw>();
                break;
            case RasterImageControlDataKind.StitchLengthRear:
                CreateContextMenuStitchLength<IControlDataStitchLengthRearRw>();
                break;
            // stitch length second
            case RasterImageControlDataKind.StitchLengthSecondFront:
                // The second stitch length has its own generic builder, separate from the first,
                // and is again split into front and rear by the type argument.
                CreateContextMenuStitchLengthSecond<IControlDataStitchLengthSecondFrontRw>();
                break;
            case RasterImageControlDataKind.StitchLengthSecondRear:
                CreateContextMenuStitchLengthSecond<IControlDataStitchLengthSecondRearRw>();
                break;
            // reclaiming
            // case RasterImageControlDataKind.ReclaimFront: (other version)
                // CreateContextMenuReclaiming<IControlDataReclaimingFrontRw>();
                // break;
            // case RasterImageControlDataKind.ReclaimRear: (other version)
                // CreateContextMenuReclaiming<IControlDataReclaimingRearRw>();
                // break;
            // Cycle
            case RasterImageControlDataKind.Ydi:
                // Ydi, Cycles, ColumnCycles and RowRangeMarks each get a dedicated parameterless
                // builder.
                CreateContextMenuYdi();
                break;
            case RasterImageControlDataKind.Cycles:
                CreateContextMenuCycles();
                break;
            case RasterImageControlDataKind.ColumnCycles:
                CreateContextMenuColumnCycles();
                break;
            case RasterImageControlDataKind.RowRangeMarks:
                CreateContextMenuRowRangeMarks();
                break;
            // case RasterImageControlDataKind.Ma: (other version)
                // CreateContextMenuMa();
                // break;
            // case RasterImageControlDataKind.Ca: (other version)
                // CreateContextMenuCa();
                // break;
            // Racking
            case RasterImageControlDataKind.RackingCorrection:
                // Five racking kinds map onto five builders. Rear type and rear value are separate
                // kinds here, so each gets its own menu.
                CreateContextMenuRackingCorrection();
                break;
            case RasterImageControlDataKind.RackingRearType:
                CreateContextMenuRackingRearType();
                break;
            case RasterImageControlDataKind.RackingRearValue:
                CreateContextMenuRackingRearValue();
                break;
            case RasterImageControlDataKind.RackingAdditionalFrontValue:
                CreateContextMenuRackingAdditionalFrontValue();
                break;
            case RasterImageControlDataKind.RackingAdditionalRearValue:
                CreateContextMenuRackingAdditionalRearValue();
                break;
            // intarsia
            case RasterImageControlDataKind.KwLayer:
                // The intarsia group (layer, binding, knitting in racking) and the single
                // KnittingOut kind below it use one builder per kind.
                CreateContextMenuKwLayer();
                break;
            case RasterImageControlDataKind.IntarsiaBinding:
                CreateContextMenuIntarsiaBinding();
                break;
            case RasterImageControlDataKind.KnittingInRacking:
                CreateContextMenuKnittingInRacking();
                break;
            // KnittingOut
            case RasterImageControlDataKind.KnittingOut:
                CreateContextMenuKnittingOut();
                break;
            // YC
            case RasterImageControlDataKind.Ypi:
                // The YC group covers five kinds, each with its own builder. CheckAreaYcOffset,
                // further down, also has its own builder.
                CreateContextMenuYpi();
                break;
            case RasterImageControlDataKind.Yci:
                CreateContextMenuYci();
                break;
            case RasterImageControlDataKind.YcPreset:
                CreateContextMenuYcPreset();
                break;
            case RasterImageControlDataKind.Ycli:
                CreateContextMenuYcli();
                break;
            case RasterImageControlDataKind.Ylc:
                CreateContextMenuYlc();
                break;
            // Isolated coding dots deliberately create no menu. The case still ends with a break
            // rather than a return; this is equivalent here, because nothing follows the switch.
            // case RasterImageControlDataKind.IsolatedCodingDots: (other version)
                // break;
            case RasterImageControlDataKind.CheckAreaYcOffset:
                CreateContextMenuCheckAreaYcOffset();
                break;
            // SystemFunction
            case RasterImageControlDataKind.SystemFunction:
                // The system function, lock border fixation and separate knit and transfer kinds
                // reuse one generic builder. It receives the item view-model interface as the type
                // argument, the matching ControlDataKind, and the result of CreateNewEditableItems
                // on the corresponding view model, reached through
                // DrawingViewViewModelBase.PatternProjectDataViewModel. That call is evaluated
                // every time this case runs, so the builder gets items created at that moment.
                CreateContextMenuOfControlDataRepositoryItems<IControlDataItemSystemFunctionViewModel>(
                    ControlDataKind.SystemFunction,
                    DrawingViewViewModelBase.PatternProjectDataViewModel.ControlDataSystemFunctionViewModel.CreateNewEditableItems());
                break;
            // LockBorderFixation
            case RasterImageControlDataKind.LockBorderFixation:
                // This has the same call shape as SystemFunction. The type argument, the
                // ControlDataKind and the source view model all name lock border fixation, so keep
                // the three in step when editing any one of them.
                CreateContextMenuOfControlDataRepositoryItems<IControlDataItemLockBorderFixationViewModel>(
                    ControlDataKind.LockBorderFixation,
                    DrawingViewViewModelBase.PatternProjectDataViewModel.ControlDataLockBorderFixationViewModel.CreateNewEditableItems());
                break;
            // Collection clamp and the two warp cam element kinds return to the parameterless
            // pattern, with one builder per kind.
            case RasterImageControlDataKind.CollectionClamp:
                CreateContextMenuCollectionClamp();
                break;
            case RasterImageControlDataKind.WarpCamElementFront:
                CreateContextMenuWarpCamElementFront();
                break;
            case RasterImageControlDataKind.WarpCamElementRear:
                CreateContextMenuWarpCamElementRear();
                break;
            // SeparateKnitAndTransfer
            case RasterImageControlDataKind.SeparateKnitAndTransfer:
                // This is the third repository-backed kind, and its type argument, ControlDataKind
                // and view model form the same matching triple as the two above.
                CreateContextMenuOfControlDataRepositoryItems<IControlDataItemSeparateKnitAndTransferViewModel>(
                    ControlDataKind.SeparateKnitAndTransfer,
                    DrawingViewViewModelBase.PatternProjectDataViewModel.ControlDataSeparateKnitAndTransferViewModel.CreateNewEditableItems());
                break;
            // Fournisseur and NeedleBedDistance are the last mapped kinds, each calling its own
            // builder.
            case RasterImageControlDataKind.Fournisseur:
                CreateContextMenuFournisseur();
                break;
            case RasterImageControlDataKind.NeedleBedDistance:
                CreateContextMenuNeedleBedDistance();
                break;
            // Any kind without a case ends here, builds no menu and raises no error. That includes
            // enum members not listed above and integers cast to the enum that match no member.
            default:
                return; //command not found
        }
    }
}
