using Phx;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels
{
   public partial class SearchOrReplaceOptionViewModel : BindingBase, ICleanup
   {
      /// <summary>
      /// Builds the default control setting for one kind, used as the starting value of a
      /// search-or-replace option. Every handled kind gets an instance from
      /// DependencyInjectionFactory with IsAuto set to true. The one exception is
      /// RackingRearWithTransparent, which gets IsTransparent set to true. Kinds without a case
      /// return null, so callers must handle a null result. The method is static and reads no state
      /// of the view model, so the same kind always goes through the same branch.
      /// </summary>
      static IControlDataBase GetDefaultControlData(ControlDataKind controlDataKind)
      {
         switch (controlDataKind)
         {
            // This kind and RackingRear below both concern rear racking but resolve different
            // interfaces. This one asks for the value interface and marks it transparent.
            // RackingRear asks for the type interface and marks it automatic. Swapping the two
            // would give each kind a setting of the wrong shape.
            // other version: case ControlDataKind.RackingRearWithTransparent:
            //    {
            //       // The object comes from the dependency injection container. Which concrete class
            //       // and lifetime it has is decided by the container registration, not here.
            //       IControlDataRackingRearValueRw controlDataTransparent = DependencyInjectionFactory.GetInstance<IControlDataRackingRearValueRw>();
            //       // IsTransparent, not IsAuto, is the default for this kind. It is the only branch
            //       // that sets a flag other than IsAuto.
            //       controlDataTransparent.IsTransparent = true;
            //       // The "as" cast yields null instead of throwing if the resolved object does not
            //       // also implement IControlDataBase. In that case a caller sees the same null as
            //       // for an unhandled kind.
            //       return controlDataTransparent as IControlDataBase;
            //    }
            // Each remaining case follows one pattern. It resolves the read-write interface that
            // matches the kind, sets IsAuto, and returns the result as IControlDataBase. A new
            // case should keep all three steps, because a missing IsAuto leaves the default in
            // whatever state the container hands out.
            case ControlDataKind.RackingRearValue:
               {
                  // The type interface is resolved here, not the value interface used for
                  // RackingRearWithTransparent, so this kind's default carries the automatic
                  // racking type.
                  IControlDataRackingRearTypeRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataRackingRearTypeRw>();
                  // The default is automatic, so a replace with this option hands the choice of
                  // value back to automatic behaviour instead of a fixed value.
                  controlDataAuto.IsAuto = true;
                  return controlDataAuto as IControlDataBase;
               }
            case ControlDataKind.RackingAdditionalFrontValue:
               {
                  IControlDataRackingAdditionalFrontValueRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataRackingAdditionalFrontValueRw>();
                  controlDataAuto.IsAuto = true;
                  return controlDataAuto as IControlDataBase;
               }
            case ControlDataKind.RackingAdditionalRearValue:
               {
                  IControlDataRackingAdditionalRearValueRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataRackingAdditionalRearValueRw>();
                  controlDataAuto.IsAuto = true;
                  return controlDataAuto as IControlDataBase;
               }
            case ControlDataKind.KnittingSystem:
               {
                  IControlDataKnittingSystemRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataKnittingSystemRw>();
                  controlDataAuto.IsAuto = true;
                  return controlDataAuto as IControlDataBase;
               }
            case ControlDataKind.Stroke:
               {
                  IControlDataStrokeRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataStrokeRw>();
                  controlDataAuto.IsAuto = true;
                  return controlDataAuto as IControlDataBase;
               }
            case ControlDataKind.KwStructureTransferSequence:
               {
                  IControlDataKwStructureTransferSequenceRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataKwStructureTransferSequenceRw>();
                  controlDataAuto.IsAuto = true;
                  return controlDataAuto as IControlDataBase;
               }
            // The kind name and the resolved interface name differ here (Yio maps to the
            // knitting-out interface). The mapping is set by this switch alone.
            // other version: case ControlDataKind.Yio:
            //    {
            //       IControlDataKnittingOutRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataKnittingOutRw>();
            //       controlDataAuto.IsAuto = true;
            //       return controlDataAuto as IControlDataBase;
            //    }
            case ControlDataKind.KwNarrowingSequence:
               {
                  IControlDataKwNarrowingSequenceRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataKwNarrowingSequenceRw>();
                  controlDataAuto.IsAuto = true;
                  return controlDataAuto as IControlDataBase;
               }
            case ControlDataKind.KnittingInRacking:
               {
                  IControlDataKnittingInRackingRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataKnittingInRackingRw>();
                  controlDataAuto.IsAuto = true;
                  return controlDataAuto as IControlDataBase;
               }
            // YiaFunction maps to the intarsia binding interface. The enum name does not match the
            // interface name, so the pairing has to be kept by hand.
            // other version: case ControlDataKind.YiaFunction:
            //    {
            //       IControlDataIntarsiaBindingRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataIntarsiaBindingRw>();
            //       controlDataAuto.IsAuto = true;
            //       return controlDataAuto as IControlDataBase;
            //    }
            case ControlDataKind.KwLayer:
               {
                  IControlDataKwLayerRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataKwLayerRw>();
                  controlDataAuto.IsAuto = true;
                  return controlDataAuto as IControlDataBase;
               }
            case ControlDataKind.Ycs:
               {
                  IControlDataYcsRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataYcsRw>();
                  controlDataAuto.IsAuto = true;
                  return controlDataAuto as IControlDataBase;
               }
            case ControlDataKind.MachineStop:
               {
                  IControlDataMachineStopRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataMachineStopRw>();
                  controlDataAuto.IsAuto = true;
                  return controlDataAuto as IControlDataBase;
               }
            // other version: case ControlDataKind.MultiSystemTransferBorder:
            //    {
            //       IControlDataTransferMultiSystemRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataTransferMultiSystemRw>();
            //       controlDataAuto.IsAuto = true;
            //       return controlDataAuto as IControlDataBase;
            //    }
            case ControlDataKind.PresserFootW:
               {
                  IControlDataPresserFootWRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataPresserFootWRw>();
                  controlDataAuto.IsAuto = true;
                  return controlDataAuto as IControlDataBase;
               }
            case ControlDataKind.CollectionChamberMonitoring:
               {
                  IControlDataCollectionChamberMonitoringRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataCollectionChamberMonitoringRw>();
                  controlDataAuto.IsAuto = true;
                  return controlDataAuto as IControlDataBase;
               }
            case ControlDataKind.MachineSlow:
               {
                  IControlDataMachineSlowRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataMachineSlowRw>();
                  controlDataAuto.IsAuto = true;
                  return controlDataAuto as IControlDataBase;
               }
            case ControlDataKind.SeparateKnitAndTransfer:
               {
                  IControlDataSeparateKnitAndTransferRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataSeparateKnitAndTransferRw>();
                  controlDataAuto.IsAuto = true;
                  return controlDataAuto as IControlDataBase;
               }
            case ControlDataKind.TransferCastingOffCombine:
               {
                  IControlDataTransferCastingOffCombineRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataTransferCastingOffCombineRw>();
                  controlDataAuto.IsAuto = true;
                  return controlDataAuto as IControlDataBase;
               }
            case ControlDataKind.TransferSeparateKw:
               {
                  IControlDataTransferSeparateKwRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataTransferSeparateKwRw>();
                  controlDataAuto.IsAuto = true;
                  return controlDataAuto as IControlDataBase;
               }
            case ControlDataKind.LockRearrangeRow:
               {
                  IControlDataLockRearrangeRowRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataLockRearrangeRowRw>();
                  controlDataAuto.IsAuto = true;
                  return controlDataAuto as IControlDataBase;
               }
            // Front and rear hold-down are separate kinds with separate interfaces. Each gets its
            // own automatic default.
            case ControlDataKind.HoldDownFront:
               {
                  IControlDataHoldDownFrontRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataHoldDownFrontRw>();
                  controlDataAuto.IsAuto = true;
                  return controlDataAuto as IControlDataBase;
               }
            case ControlDataKind.HoldDownRear:
               {
                  IControlDataHoldDownRearRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataHoldDownRearRw>();
                  controlDataAuto.IsAuto = true;
                  return controlDataAuto as IControlDataBase;
               }
            case ControlDataKind.LockBorderFixation:
               {
                  IControlDataLockBorderFixationRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataLockBorderFixationRw>();
                  controlDataAuto.IsAuto = true;
                  return controlDataAuto as IControlDataBase;
               }
            // YpsFunction maps to the system function interface. The differently named YsFunction
            // further down maps to the Sintral function interface, so these two cases must not be
            // merged.
            // other version: case ControlDataKind.YpsFunction:
            //    {
            //       IControlDataSystemFunctionRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataSystemFunctionRw>();
            //       controlDataAuto.IsAuto = true;
            //       return controlDataAuto as IControlDataBase;
            //    }
            case ControlDataKind.Comb:
               {
                  IControlDataCombRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataCombRw>();
                  controlDataAuto.IsAuto = true;
                  return controlDataAuto as IControlDataBase;
               }
            // TriggerOpen resolves the take-down main open interface, which is separate from the
            // take-down main interface used for MainTakeDown.
            // other version: case ControlDataKind.TriggerOpen:
            //    {
            //       IControlDataTakeDownMainOpenRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataTakeDownMainOpenRw>();
            //       controlDataAuto.IsAuto = true;
            //       return controlDataAuto as IControlDataBase;
            //    }
            // other version: case ControlDataKind.FabricSensor:
            //    {
            //       IControlDataTakeDownFabricSensorRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataTakeDownFabricSensorRw>();
            //       controlDataAuto.IsAuto = true;
            //       return controlDataAuto as IControlDataBase;
            //    }
            case ControlDataKind.TransferSurrounding:
               {
                  IControlDataTransferSurroundingRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataTransferSurroundingRw>();
                  controlDataAuto.IsAuto = true;
                  return controlDataAuto as IControlDataBase;
               }
            // PresserFootEF maps to the E presser foot interface and PresserFootSF to the S
            // interface. PresserFootW and PresserFootCorrection each have their own interface as
            // well.
            // other version: case ControlDataKind.PresserFootEF:
            //    {
            //       IControlDataPresserFootERw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataPresserFootERw>();
            //       controlDataAuto.IsAuto = true;
            //       return controlDataAuto as IControlDataBase;
            //    }
            // other version: case ControlDataKind.PresserFootSF:
            //    {
            //       IControlDataPresserFootSRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataPresserFootSRw>();
            //       controlDataAuto.IsAuto = true;
            //       return controlDataAuto as IControlDataBase;
            //    }
            case ControlDataKind.Ylc:
               {
                  IControlDataYlcRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataYlcRw>();
                  controlDataAuto.IsAuto = true;
                  return controlDataAuto as IControlDataBase;
               }
            case ControlDataKind.CarriageDirection:
               {
                  IControlDataCarriageDirectionRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataCarriageDirectionRw>();
                  controlDataAuto.IsAuto = true;
                  return controlDataAuto as IControlDataBase;
               }
            case ControlDataKind.RackingCorrection:
               {
                  IControlDataRackingCorrectionRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataRackingCorrectionRw>();
                  controlDataAuto.IsAuto = true;
                  return controlDataAuto as IControlDataBase;
               }
            case ControlDataKind.PresserFootCorrection:
               {
                  IControlDataPresserFootCorrectionRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataPresserFootCorrectionRw>();
                  controlDataAuto.IsAuto = true;
                  return controlDataAuto as IControlDataBase;
               }
            case ControlDataKind.CollectionClamp:
               {
                  IControlDataCollectionClampRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataCollectionClampRw>();
                  controlDataAuto.IsAuto = true;
                  return controlDataAuto as IControlDataBase;
               }
            case ControlDataKind.StitchLengthFront:
               {
                  IControlDataStitchLengthFrontRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataStitchLengthFrontRw>();
                  controlDataAuto.IsAuto = true;
                  return controlDataAuto as IControlDataBase;
               }
            case ControlDataKind.StitchLengthRear:
               {
                  IControlDataStitchLengthRearRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataStitchLengthRearRw>();
                  controlDataAuto.IsAuto = true;
                  return controlDataAuto as IControlDataBase;
               }
            // The second stitch length kinds use their own interfaces. Their defaults are
            // independent of the first stitch length front and rear defaults.
            case ControlDataKind.StitchLengthSecondFront:
               {
                  IControlDataStitchLengthSecondFrontRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataStitchLengthSecondFrontRw>();
                  controlDataAuto.IsAuto = true;
                  return controlDataAuto as IControlDataBase;
               }
            case ControlDataKind.StitchLengthSecondRear:
               {
                  IControlDataStitchLengthSecondRearRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataStitchLengthSecondRearRw>();
                  controlDataAuto.IsAuto = true;
                  return controlDataAuto as IControlDataBase;
               }
            case ControlDataKind.CarriageSpeed:
               {
                  IControlDataCarriageSpeedRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataCarriageSpeedRw>();
                  controlDataAuto.IsAuto = true;
                  return controlDataAuto as IControlDataBase;
               }
            case ControlDataKind.TakeDownMain:
               {
                  IControlDataTakeDownMainRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataTakeDownMainRw>();
                  controlDataAuto.IsAuto = true;
                  return controlDataAuto as IControlDataBase;
               }
            case ControlDataKind.TakeDownAuxiliary:
               {
                  IControlDataTakeDownAuxiliaryRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataTakeDownAuxiliaryRw>();
                  controlDataAuto.IsAuto = true;
                  return controlDataAuto as IControlDataBase;
               }
            case ControlDataKind.Yci:
               {
                  IControlDataYciRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataYciRw>();
                  controlDataAuto.IsAuto = true;
                  return controlDataAuto as IControlDataBase;
               }
            case ControlDataKind.Ydi:
               {
                  IControlDataYdiRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataYdiRw>();
                  controlDataAuto.IsAuto = true;
                  return controlDataAuto as IControlDataBase;
               }
            case ControlDataKind.Ypi:
               {
                  IControlDataYpiRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataYpiRw>();
                  controlDataAuto.IsAuto = true;
                  return controlDataAuto as IControlDataBase;
               }
            // Front and rear reclaiming are likewise separate kinds, each resolved and set to
            // automatic on its own.
            case ControlDataKind.ReclaimingFront:
               {
                  IControlDataReclaimingFrontRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataReclaimingFrontRw>();
                  controlDataAuto.IsAuto = true;
                  return controlDataAuto as IControlDataBase;
               }
            case ControlDataKind.ReclaimingRear:
               {
                  IControlDataReclaimingRearRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataReclaimingRearRw>();
                  controlDataAuto.IsAuto = true;
                  return controlDataAuto as IControlDataBase;
               }
            // YsFunction and YsPrint both map to Sintral interfaces, one for functions and one for
            // print. Each is a separate setting with its own default.
            // other version: case ControlDataKind.YsFunction:
            //    {
            //       IControlDataSintralFunctionRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataSintralFunctionRw>();
            //       controlDataAuto.IsAuto = true;
            //       return controlDataAuto as IControlDataBase;
            //    }
            case ControlDataKind.CA:
               {
                  IControlDataCARw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataCARw>();
                  controlDataAuto.IsAuto = true;
                  return controlDataAuto as IControlDataBase;
               }
            case ControlDataKind.MA:
               {
                  IControlDataMaRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataMaRw>();
                  controlDataAuto.IsAuto = true;
                  return controlDataAuto as IControlDataBase;
               }
            // NumberOfCycles maps to the cycles interface. Even a count-like setting defaults to
            // automatic rather than to a number.
            // other version: case ControlDataKind.NumberOfCycles:
            //    {
            //       IControlDataCyclesRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataCyclesRw>();
            //       controlDataAuto.IsAuto = true;
            //       return controlDataAuto as IControlDataBase;
            //    }
            case ControlDataKind.RowRangeMarks:
               {
                  IControlDataRowRangeMarksRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataRowRangeMarksRw>();
                  controlDataAuto.IsAuto = true;
                  return controlDataAuto as IControlDataBase;
               }
            // other version: case ControlDataKind.YsPrint:
            //    {
            //       IControlDataSintralPrintRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataSintralPrintRw>();
            //       controlDataAuto.IsAuto = true;
            //       return controlDataAuto as IControlDataBase;
            //    }
            case ControlDataKind.Fournisseur:
               {
                  IControlDataFournisseurRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataFournisseurRw>();
                  controlDataAuto.IsAuto = true;
                  return controlDataAuto as IControlDataBase;
               }
            case ControlDataKind.CheckAreaYcOffset:
               {
                  IControlDataCheckAreaYcOffsetRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataCheckAreaYcOffsetRw>();
                  controlDataAuto.IsAuto = true;
                  return controlDataAuto as IControlDataBase;
               }
            case ControlDataKind.YcPreset:
               {
                  IControlDataYcPresetRw controlDataAuto = DependencyInjectionFactory.GetInstance<IControlDataYcPresetRw>();
                  controlDataAuto.IsAuto = true;
                  return controlDataAuto as IControlDataBase;
               }
            default:
               // Any kind not listed above, including a newly added ControlDataKind, ends here and
               // yields null rather than throwing. A new kind therefore gets no default until a
               // case is added for it.
               return null;
         }
      }
   }
}
