
namespace Phx.Components.Data.PatternData.State {
   /// <summary>
   /// Extension methods that sort needle actions into groups. Each instance method forwards to a
   /// static helper with the same rule, so callers can use either form.
   /// </summary>
   public static class ExtensionClassNeedleActionId {
      public static bool IsStitch(this NeedleActionId id) {
         return IsAStitch(id);
      }

      public static bool IsOutsideForm(this NeedleActionId id) {
         return IsAOutsideForm(id);
      }

      public static bool IsTuck(this NeedleActionId id) {
         return IsATuck(id);
      }

      public static bool IsFloat(this NeedleActionId id) {
         return IsAFloat(id);
      }

      public static bool IsDeliver(this NeedleActionId id) {
         return IsADeliver(id);
      }

      /// <summary>
      /// The name is used as it stands. True for Delivery, DeliverTransferFrontHtToFt,
      /// DeliverMoveFrontHt and both DeliveryLiftUp kinds only, which is a subset of IsDeliver.
      /// </summary>
      public static bool IsDeliverFrontOrReadBed(this NeedleActionId id) {
         return IsADeliverFrontOrReadBed(id);
      }

      public static bool IsReceive(this NeedleActionId id) {
         return IsAReceive(id);
      }

      /// <summary>
      /// Draw, DrawProtect and the Settings combinations count as additional actions. This is the
      /// only check here with no static helper.
      /// </summary>
      public static bool IsAdditional(this NeedleActionId id) {
         switch (id) {
            // other version: case NeedleActionId.Draw: (no such kind here)
            // other version: case NeedleActionId.DrawProtect: (no such kind here)
            // other version: case NeedleActionId.SettingsNoCut: (no such kind here)
            // other version: case NeedleActionId.SettingsLiftUp: (no such kind here)
            // other version: case NeedleActionId.SettingsNoSelection: (no such kind here)
            // other version: case NeedleActionId.SettingsNoCutLiftUp: (no such kind here)
            // other version: case NeedleActionId.SettingsNoCutNoSelection: (no such kind here)
            // other version: case NeedleActionId.SettingsLiftUpNoSelection: (no such kind here)
               // return true;

            default:
               return false;
         }
      }

      public static bool IsCastOff(this NeedleActionId id) {
         return IsACastOff(id);
      }

      public static bool IsLoopSinking(this NeedleActionId id) {
         return IsALoopSinking(id);
      }

      public static bool IsNot(this NeedleActionId id) {
         return IsANot(id);
      }

      public static bool IsDontCare(this NeedleActionId id) {
         return IsADontCare(id);
      }

      /// <summary>
      /// Forwards to IsAAuto; the extension name and the helper name differ.
      /// </summary>
      public static bool IsAutoTransfer(this NeedleActionId id) {
         return IsAAuto(id);
      }

      /// <summary>
      /// True only for the five stitch kinds: high, medium, low and the two long ticking kinds.
      /// </summary>
      public static bool IsAStitch(NeedleActionId needleAction) {
         switch (needleAction) {
            // other version: case NeedleActionId.StitchHigh: (no such kind here)
            // other version: case NeedleActionId.StitchMedium: (no such kind here)
            // other version: case NeedleActionId.StitchLow: (no such kind here)
            // other version: case NeedleActionId.StitchLongTickingHigh: (no such kind here)
            // other version: case NeedleActionId.StitchLongTickingLow: (no such kind here)
               // return true;
            default:
               return false;
         }
      }

      /// <summary>
      /// NoStitch is grouped with Tuck here, so callers handle both the same way.
      /// </summary>
      public static bool IsATuck(NeedleActionId needleAction) {
         switch (needleAction) {
            case NeedleActionId.Tuck:
            // other version: case NeedleActionId.NoStitch: (no such kind here)
               return true;

            default:
               return false;
         }
      }

      /// <summary>
      /// NoTransfer, Blank, the three grouping heights and KnitIn all count as float.
      /// </summary>
      public static bool IsAFloat(NeedleActionId needleAction) {
         switch (needleAction) {
            // other version: case NeedleActionId.NoTransfer: (no such kind here)
            // other version: case NeedleActionId.Blank: (no such kind here)
            // other version: case NeedleActionId.GroupingHigh: (no such kind here)
            // other version: case NeedleActionId.GroupingLow: (no such kind here)
            // other version: case NeedleActionId.GroupingMedium: (no such kind here)
            // other version: case NeedleActionId.KnitIn: (no such kind here)
               // return true;

            default:
               return false;
         }
      }

      /// <summary>
      /// Every delivery kind, including the old, new, transfer, move and lift-up variants. A value
      /// added to the enum must be listed here or it counts as not delivering.
      /// </summary>
      public static bool IsADeliver(NeedleActionId needleAction) {
         switch (needleAction) {
            // other version: case NeedleActionId.Delivery: (no such kind here)
            // other version: case NeedleActionId.DeliveryOld: (no such kind here)
            // other version: case NeedleActionId.DeliveryNew: (no such kind here)
            // other version: case NeedleActionId.DeliveryTransfer: (no such kind here)
            // other version: case NeedleActionId.DeliverTransferFrontHtToFt: (no such kind here)
            // other version: case NeedleActionId.DeliverMoveFrontHt: (no such kind here)
            // other version: case NeedleActionId.DeliverTransferRearHtToRt: (no such kind here)
            // other version: case NeedleActionId.DeliverMoveRearHt: (no such kind here)
            // other version: case NeedleActionId.DeliverTransferFrontFtToHt: (no such kind here)
            // other version: case NeedleActionId.DeliverMoveFrontFt: (no such kind here)
            // other version: case NeedleActionId.DeliverTransferRearRtToHt: (no such kind here)
            // other version: case NeedleActionId.DeliverMoveRearRt: (no such kind here)
            // other version: case NeedleActionId.DeliveryLiftUp: (no such kind here)
            // other version: case NeedleActionId.DeliveryLiftUpOld: (no such kind here)
               // return true;
            default:
               return false;
         }
      }

      /// <summary>
      /// A narrower delivery set than IsADeliver; every value listed here is also listed there.
      /// </summary>
      public static bool IsADeliverFrontOrReadBed(NeedleActionId needleAction) {
         switch (needleAction) {
            // other version: case NeedleActionId.Delivery: (no such kind here)
            // other version: case NeedleActionId.DeliverTransferFrontHtToFt: (no such kind here)
            // other version: case NeedleActionId.DeliverMoveFrontHt: (no such kind here)
            // other version: case NeedleActionId.DeliveryLiftUp: (no such kind here)
            // other version: case NeedleActionId.DeliveryLiftUpOld: (no such kind here)
               // return true;
            default:
               return false;
         }
      }

      /// <summary>
      /// Every receive kind, including the new variant and the transfer and move variants.
      /// </summary>
      public static bool IsAReceive(NeedleActionId needleAction) {
         switch (needleAction) {
            // other version: case NeedleActionId.Receive: (no such kind here)
            // other version: case NeedleActionId.ReceiveNew: (no such kind here)
            // other version: case NeedleActionId.ReceiveTransferHtToFt: (no such kind here)
            // other version: case NeedleActionId.ReceiveTransferHtMoveFt: (no such kind here)
            // other version: case NeedleActionId.ReceiveTransferHtToRt: (no such kind here)
            // other version: case NeedleActionId.ReceiveTransferHtMoveRt: (no such kind here)
            // other version: case NeedleActionId.ReceiveTransferFtToHt: (no such kind here)
            // other version: case NeedleActionId.ReceiveTransferRtToHt: (no such kind here)
               // return true;

            default:
               return false;
         }
      }

      /// <summary>
      /// CastoffReceive is a cast-off and not a receive, and CastoffTuck is not a tuck, since
      /// neither appears in those other lists.
      /// </summary>
      public static bool IsACastOff(NeedleActionId needleAction) {
         switch (needleAction) {
            // other version: case NeedleActionId.CastoffReceive: (no such kind here)
            // other version: case NeedleActionId.CastoffTuck: (no such kind here)
            // other version: case NeedleActionId.CastOffLiftUp: (no such kind here)
               // return true;

            default:
               return false;
         }
      }

      /// <summary>
      /// Each of the four single-value checks below matches exactly one enum value.
      /// </summary>
      public static bool IsALoopSinking(NeedleActionId needleAction) {
         switch (needleAction) {
            case NeedleActionId.LoopSinking:
               return true;

            default:
               return false;
         }
      }

      public static bool IsANot(NeedleActionId needleAction) {
         switch (needleAction) {
            case NeedleActionId.Not:
               return true;

            default:
               return false;
         }
      }

      public static bool IsADontCare(NeedleActionId needleAction) {
         switch (needleAction) {
            case NeedleActionId.DontCare:
               return true;

            default:
               return false;
         }
      }

      public static bool IsAOutsideForm(NeedleActionId needleAction) {
         switch (needleAction) {
            case NeedleActionId.OutsideForm:
               return true;

            default:
               return false;
         }
      }

      /// <summary>
      /// Includes the two older AutoTransfer values, so patterns that use them are still treated as
      /// auto transfer.
      /// </summary>
      public static bool IsAAuto(NeedleActionId needleAction) {
         switch (needleAction) {
            // other version: case NeedleActionId.AutoTransfer: (no such kind here)
            // other version: case NeedleActionId.AutoTransferFrontRt: (no such kind here)
            // other version: case NeedleActionId.AutoTransferRearHt: (no such kind here)
            // other version: case NeedleActionId.AutoTransferFrontHt: (no such kind here)
            // other version: case NeedleActionId.AutoTransferRearRt: (no such kind here)
            // other version: case NeedleActionId.AutoTransferFrontRtOld: (no such kind here)
            // other version: case NeedleActionId.AutoTransferRearHtOld: (no such kind here)
               // return true;

            default:
               return false;
         }
      }
   }

   /// <summary>
   /// Extension methods that classify symbols.
   /// </summary>
   public static class ExtensionClassSymbolId {
      /// <summary>
      /// True for the listed symbols and false for every other value, including any added to
      /// SymbolId later. Empty counts as knitting, so a blank cell is treated like a knitting
      /// symbol.
      /// </summary>
      public static bool IsKnitting(this SymbolId id) {
         switch (id) {
            case SymbolId.Empty:
            case SymbolId.Knit:
            case SymbolId.KnitTransferBackHalf:
            case SymbolId.TransferBackHalf:
            case SymbolId.TransferBackHalfMedium:
            case SymbolId.TransferBackHalfLow:
            case SymbolId.NoTransfer:
            case SymbolId.NoTransferMedium:
            case SymbolId.NoTransferLow:
            case SymbolId.Tuck:
            case SymbolId.NeedleGroup:
            case SymbolId.Plating:
            case SymbolId.TransferFrontHalf:
            case SymbolId.TransferFrontHalfMedium:
            case SymbolId.TransferFrontHalfLow:
            case SymbolId.TransferLeftHalf:
            case SymbolId.TransferRightHalf:
            case SymbolId.TransferFrontAndBackHalf:
            // Every name in this list is used exactly as it is declared in SymbolId.
            case SymbolId.T2:
            case SymbolId.TransferRightHalf2:
            case SymbolId.Crossing:
            case SymbolId.PartiallyCutCrossing:
            case SymbolId.LoopSinking:
            case SymbolId.TransferRecieveRNeedlesRight:
            case SymbolId.TransferRecieveRNeedlesLeft:
            case SymbolId.TransferRecieveLNeedlesRight:
            case SymbolId.TransferRecieveLNeedlesLeft:
            case SymbolId.TransferLeftHalf2:
            case SymbolId.TransferRightHalf3:
            case SymbolId.NoTransferLeftHalf:
            case SymbolId.NoTransferRightHalf:
            case SymbolId.NoTransfer2:
            case SymbolId.TransferBothHalves:
            case SymbolId.TransferLeftHalf3:
            case SymbolId.TransferRightHalf4:
            case SymbolId.TransferLeftHalfMedium:
            case SymbolId.TransferRightHalfMedium:
            case SymbolId.TransferBothHalvesMedium:
            case SymbolId.TransferLeftHalfLow:
            case SymbolId.TransferRightHalfLow:
            case SymbolId.TransferBothHalvesLow:
            case SymbolId.LeftHalf:
            case SymbolId.RightHalf:
            case SymbolId.TransferLeftHalfRight:
            case SymbolId.NeedleGroupMedium:
            case SymbolId.NeedleGroupLow:
            case SymbolId.NeedleGroupLeft:
            case SymbolId.NeedleGroupRight:
            case SymbolId.PlatingMedium:
            case SymbolId.PlatingLow:
            case SymbolId.PlatingLeft:
            case SymbolId.PlatingRight:
            case SymbolId.PlatingMode:
            case SymbolId.PlatingModeMedium:
            case SymbolId.Mode:
            case SymbolId.ModeMedium:
            case SymbolId.ModeLow:
            case SymbolId.StitchTransferBackHalf:
            case SymbolId.StitchTransferBackHalfLow:
            case SymbolId.StitchTransferBackHalfMedium:
            case SymbolId.StitchNoTransfer:
            case SymbolId.StitchNoTransferMedium:
            case SymbolId.StitchNoTransferLow:
            case SymbolId.StitchTransferFrontHalf:
            case SymbolId.StitchTransferFrontHalfLow:
            case SymbolId.StitchTransferFrontHalfMedium:
            case SymbolId.StitchLeftHalf:
            case SymbolId.StitchRightHalf:
            case SymbolId.StitchTransferBothHalves:
            case SymbolId.StitchTransferBothHalvesLow:
            case SymbolId.StitchTransferBothHalvesMedium:
            case SymbolId.StitchTransferAllLeft:
            case SymbolId.StitchTransferAllRight:
            case SymbolId.StitchTransferAllLeftLow:
            case SymbolId.StitchTransferAllRightLow:
            case SymbolId.StitchTransferAllLeftMedium:
            case SymbolId.StitchTransferAllRightMedium:
            case SymbolId.StitchTransferFrontAndBackHalf:
            case SymbolId.StitchTransferAllFrontLeft:
            case SymbolId.StitchTransferAllFrontRight:
            case SymbolId.StitchTransferAllFrontLeftLow:
            case SymbolId.StitchTransferAllFrontRightLow:
            case SymbolId.StitchTransferAllFrontLeftMedium:
            case SymbolId.StitchTransferAllFrontRightMedium:
            case SymbolId.StitchNeedleGroup:
            case SymbolId.StitchNeedleGroupLow:
            case SymbolId.StitchNeedleGroupMedium:
            case SymbolId.StitchNeedleGroupLeft:
            case SymbolId.StitchNeedleGroupRight:
            case SymbolId.StitchLoopSinking:
            // Each of the numbered families 1 to 12 (Draw, ColorChange, Inlay, DrawWithRightYarn,
            // PlainCarriage) is listed in full, and each must stay in full when members are added.
            case SymbolId.Draw1:
            case SymbolId.Draw2:
            case SymbolId.Draw3:
            case SymbolId.Draw4:
            case SymbolId.Draw5:
            case SymbolId.Draw6:
            case SymbolId.Draw7:
            case SymbolId.Draw8:
            case SymbolId.Draw9:
            case SymbolId.Draw10:
            case SymbolId.Draw11:
            case SymbolId.Draw12:
            case SymbolId.ColorChange1:
            case SymbolId.ColorChange2:
            case SymbolId.ColorChange3:
            case SymbolId.ColorChange4:
            case SymbolId.ColorChange5:
            case SymbolId.ColorChange6:
            case SymbolId.ColorChange7:
            case SymbolId.ColorChange8:
            case SymbolId.ColorChange9:
            case SymbolId.ColorChange10:
            case SymbolId.ColorChange11:
            case SymbolId.ColorChange12:
            case SymbolId.Inlay1:
            case SymbolId.Inlay2:
            case SymbolId.Inlay3:
            case SymbolId.Inlay4:
            case SymbolId.Inlay5:
            case SymbolId.Inlay6:
            case SymbolId.Inlay7:
            case SymbolId.Inlay8:
            case SymbolId.Inlay9:
            case SymbolId.Inlay10:
            case SymbolId.Inlay11:
            case SymbolId.Inlay12:
            case SymbolId.DrawWithRightYarn1:
            case SymbolId.DrawWithRightYarn2:
            case SymbolId.DrawWithRightYarn3:
            case SymbolId.DrawWithRightYarn4:
            case SymbolId.DrawWithRightYarn5:
            case SymbolId.DrawWithRightYarn6:
            case SymbolId.DrawWithRightYarn7:
            case SymbolId.DrawWithRightYarn8:
            case SymbolId.DrawWithRightYarn9:
            case SymbolId.DrawWithRightYarn10:
            case SymbolId.DrawWithRightYarn11:
            case SymbolId.DrawWithRightYarn12:
            // Both directions of the carriage transfers are listed, from carriage 1 to carriages 2
            // through 12 and back from each of them to carriage 1.
            case SymbolId.TransferColorsLeatherSCarriage1ToCarriage2:
            case SymbolId.TransferColorsLeatherSCarriage1ToCarriage3:
            case SymbolId.TransferColorsLeatherSCarriage1ToCarriage4:
            case SymbolId.TransferColorsLeatherSCarriage1ToCarriage5:
            case SymbolId.TransferColorsLeatherSCarriage1ToCarriage6:
            case SymbolId.TransferColorsLeatherSCarriage1ToCarriage7:
            case SymbolId.TransferColorsLeatherSCarriage1ToCarriage8:
            case SymbolId.TransferColorsLeatherSCarriage1ToCarriage9:
            case SymbolId.TransferColorsLeatherSCarriage1ToCarriage10:
            case SymbolId.TransferColorsLeatherSCarriage1ToCarriage11:
            case SymbolId.TransferColorsLeatherSCarriage1ToCarriage12:
            case SymbolId.TransferColorsLeatherSCarriage2ToCarriage1:
            case SymbolId.TransferColorsLeatherSCarriage3ToCarriage1:
            case SymbolId.TransferColorsLeatherSCarriage4ToCarriage1:
            case SymbolId.TransferColorsLeatherSCarriage5ToCarriage1:
            case SymbolId.TransferColorsLeatherSCarriage6ToCarriage1:
            case SymbolId.TransferColorsLeatherSCarriage7ToCarriage1:
            case SymbolId.TransferColorsLeatherSCarriage8ToCarriage1:
            case SymbolId.TransferColorsLeatherSCarriage9ToCarriage1:
            case SymbolId.TransferColorsLeatherSCarriage10ToCarriage1:
            case SymbolId.TransferColorsLeatherSCarriage11ToCarriage1:
            case SymbolId.TransferColorsLeatherSCarriage12ToCarriage1:
            case SymbolId.UssdSetMachineAction:
            case SymbolId.TransferColorsFullScaleCarriage1ToCarriage2:
            case SymbolId.TransferColorsFullScaleCarriage1ToCarriage3:
            case SymbolId.TransferColorsFullScaleCarriage1ToCarriage4:
            case SymbolId.TransferColorsFullScaleCarriage1ToCarriage5:
            case SymbolId.TransferColorsFullScaleCarriage1ToCarriage6:
            case SymbolId.TransferColorsFullScaleCarriage1ToCarriage7:
            case SymbolId.TransferColorsFullScaleCarriage1ToCarriage8:
            case SymbolId.TransferColorsFullScaleCarriage1ToCarriage9:
            case SymbolId.TransferColorsFullScaleCarriage1ToCarriage10:
            case SymbolId.TransferColorsFullScaleCarriage1ToCarriage11:
            case SymbolId.TransferColorsFullScaleCarriage1ToCarriage12:
            case SymbolId.TransferColorsFullScaleCarriage2ToCarriage1:
            case SymbolId.TransferColorsFullScaleCarriage3ToCarriage1:
            case SymbolId.TransferColorsFullScaleCarriage4ToCarriage1:
            case SymbolId.TransferColorsFullScaleCarriage5ToCarriage1:
            case SymbolId.TransferColorsFullScaleCarriage6ToCarriage1:
            case SymbolId.TransferColorsFullScaleCarriage7ToCarriage1:
            case SymbolId.TransferColorsFullScaleCarriage8ToCarriage1:
            case SymbolId.TransferColorsFullScaleCarriage9ToCarriage1:
            case SymbolId.TransferColorsFullScaleCarriage10ToCarriage1:
            case SymbolId.TransferColorsFullScaleCarriage11ToCarriage1:
            case SymbolId.TransferColorsFullScaleCarriage12ToCarriage1:
            case SymbolId.PlainCarriage1:
            case SymbolId.PlainCarriage2:
            case SymbolId.PlainCarriage3:
            case SymbolId.PlainCarriage4:
            case SymbolId.PlainCarriage5:
            case SymbolId.PlainCarriage6:
            case SymbolId.PlainCarriage7:
            case SymbolId.PlainCarriage8:
            case SymbolId.PlainCarriage9:
            case SymbolId.PlainCarriage10:
            case SymbolId.PlainCarriage11:
            case SymbolId.PlainCarriage12:
            case SymbolId.Step:
            case SymbolId.StepMedium:
            case SymbolId.StepLow:
            case SymbolId.StitchStep:
            case SymbolId.StitchStepLow:
            case SymbolId.StitchStepMedium:
            case SymbolId.Float:
            case SymbolId.FloatMedium:
            case SymbolId.FloatLow:
            case SymbolId.StitchFloat:
            case SymbolId.StitchFloatLow:
            case SymbolId.StitchFloatMedium:
            case SymbolId.KnitFloat:
            case SymbolId.KnitStitchFloat:
            case SymbolId.KnitStep:
            case SymbolId.KnitStitchStep:
            case SymbolId.Bleep:
            case SymbolId.Notch:
            case SymbolId.Notch2:
            case SymbolId.Notch3:
            case SymbolId.Notch4:
            case SymbolId.Notch5:
            case SymbolId.ReceiveRnHt:
            case SymbolId.DeliverNtRn:
            case SymbolId.DeliverNtTransferRn:
            case SymbolId.ReceiveRnHtTransfer:
            case SymbolId.DeliverNtRnHt:
            case SymbolId.DeliverNtRnFt:
            case SymbolId.AutoTransferRnFt:
            case SymbolId.DeliverNtTransferRnHt:
            case SymbolId.DeliverNtTransferRnFt:
            case SymbolId.AutoTransferRnHt:
            case SymbolId.DeliverNtRtFt:
            case SymbolId.DeliverNtRtHt:
            case SymbolId.AutoTransferRtFt:
            case SymbolId.DeliverNtTransferRtFt:
            case SymbolId.AutotransferRtHt:
            case SymbolId.DeliverNtTransferRtHt:
            case SymbolId.ReceiveHtToRt:
            case SymbolId.ReceiveHtToRt1:
            case SymbolId.CastoffReceiveFtTransfer:
            case SymbolId.TransferDoubleRacking:
            case SymbolId.Liftup:
            case SymbolId.DeliverNtNp:
            case SymbolId.DeliverNtTransferNp:
            case SymbolId.ReceiveNpHt:
            case SymbolId.ReceiveNpHtTransfer:
            case SymbolId.DeliverNtNpHt:
            case SymbolId.DeliverNtNpFt:
            case SymbolId.AutotransferNpFt:
            case SymbolId.DeliverNtTransferNpHt:
            case SymbolId.DeliverNtTransferNpFt:
            case SymbolId.AutotransferNpHt:
            case SymbolId.WidthReducedCombHookUp:
            case SymbolId.WidthReducedCombHookDown:
            case SymbolId.CrossingWidthReducedCombHook:
            case SymbolId.RnHt:
            // The paired numbered symbols run from Rt1Np0 to Rt24Np23 and from Rn0Ht1 to Rn23Ht24,
            // and each number in the first name is one more than in the second.
            case SymbolId.Rt1Np0:
            case SymbolId.Rt2Np1:
            case SymbolId.Rt3Np2:
            case SymbolId.Rt4Np3:
            case SymbolId.Rt5Np4:
            case SymbolId.Rt6Np5:
            case SymbolId.Rt7Np6:
            case SymbolId.Rt8Np7:
            case SymbolId.Rt9Np8:
            case SymbolId.Rt10Np9:
            case SymbolId.Rt11Np10:
            case SymbolId.Rt12Np11:
            case SymbolId.Rt13Np12:
            case SymbolId.Rt14Np13:
            case SymbolId.Rt15Np14:
            case SymbolId.Rt16Np15:
            case SymbolId.Rt17Np16:
            case SymbolId.Rt18Np17:
            case SymbolId.Rt19Np18:
            case SymbolId.Rt20Np19:
            case SymbolId.Rt21Np20:
            case SymbolId.Rt22Np21:
            case SymbolId.Rt23Np22:
            case SymbolId.Rt24Np23:
            case SymbolId.Rn0Ht1:
            case SymbolId.Rn1Ht2:
            case SymbolId.Rn2Ht3:
            case SymbolId.Rn3Ht4:
            case SymbolId.Rn4Ht5:
            case SymbolId.Rn5Ht6:
            case SymbolId.Rn6Ht7:
            case SymbolId.Rn7Ht8:
            case SymbolId.Rn8Ht9:
            case SymbolId.Rn9Ht10:
            case SymbolId.Rn10Ht11:
            case SymbolId.Rn11Ht12:
            case SymbolId.Rn12Ht13:
            case SymbolId.Rn13Ht14:
            case SymbolId.Rn14Ht15:
            case SymbolId.Rn15Ht16:
            case SymbolId.Rn16Ht17:
            case SymbolId.Rn17Ht18:
            case SymbolId.Rn18Ht19:
            case SymbolId.Rn19Ht20:
            case SymbolId.Rn20Ht21:
            case SymbolId.Rn21Ht22:
            case SymbolId.Rn22Ht23:
            case SymbolId.Rn23Ht24:
            case SymbolId.DeliverNtRnRtTransferRn:
            case SymbolId.DeliverRnRtTransferNt:
            case SymbolId.ReceiveRnRtHt:
            case SymbolId.ReceiveHtRnRt:
            case SymbolId.ReceiveRtRnHt:
            case SymbolId.DeliverNtRnRtHt:
            case SymbolId.DeliverNtRnRtFt:
            case SymbolId.AutotransferRnRtFt:
            case SymbolId.DeliverNtTransferRnRtHt:
            case SymbolId.DeliverNtTransferRnRtFt:
            case SymbolId.AutoTransferRnRtHt:
            case SymbolId.DeliverNtNp1:
            case SymbolId.DeliverNtTransferNp1:
            case SymbolId.ReceiveNp1Np:
            case SymbolId.ReceiveNp1NpSameBed:
            case SymbolId.DeliverNtNpNp1:
            case SymbolId.DeliverNtNpNp1SameBed:
            case SymbolId.AutotransferNpNp1:
            case SymbolId.AutotransferNpNp1SameBed:
            case SymbolId.DeliverNtTransferNpNp1:
            case SymbolId.DeliverNtTransferNpNp1SameBed:
            case SymbolId.AutotransferNpNp1Transfer:
            case SymbolId.AutotransferNpNp1TransferSameBed:
            case SymbolId.Np1:
            // The cutting, cut-off yarn, activate, deactivate, print head, carrier and gauge
            // design symbols also count as knitting.
            case SymbolId.Cutting:
            case SymbolId.ElectronicCutting:
            case SymbolId.MechanicalCutting:
            case SymbolId.KnifeCutting:
            case SymbolId.CutOffYarn:
            case SymbolId.CutOffYarn1:
            case SymbolId.CutOffYarn2:
            case SymbolId.CutOffYarn3:
            case SymbolId.CutOffYarn4:
            case SymbolId.CutOffYarn5:
            case SymbolId.CutOffYarn6:
            case SymbolId.CutOffYarn7:
            case SymbolId.CutOffYarn8:
            case SymbolId.CutOffYarn9:
            case SymbolId.CutOffYarn10:
            case SymbolId.CutOffYarn11:
            case SymbolId.CutOffYarn12:
            case SymbolId.CutOffYarn13:
            case SymbolId.CutOffYarn14:
            case SymbolId.Activate1:
            case SymbolId.Activate2:
            case SymbolId.Activate3:
            case SymbolId.Activate4:
            case SymbolId.Activate5:
            case SymbolId.Activate6:
            case SymbolId.Activate7:
            case SymbolId.Activate8:
            case SymbolId.Deactivate1:
            case SymbolId.Deactivate2:
            case SymbolId.Deactivate3:
            case SymbolId.Deactivate4:
            case SymbolId.Deactivate5:
            case SymbolId.Deactivate6:
            case SymbolId.Deactivate7:
            case SymbolId.Deactivate8:
            case SymbolId.PrintHeadKnit:
            case SymbolId.VariableWidthCarrier:
            case SymbolId.Iso2GaugeDesign:
            case SymbolId.Iso6GaugeDesign:
            case SymbolId.Iso8GaugeDesign:
            case SymbolId.Iso10GaugeDesign:
               return true;

            default:
               return false;
         }
      }
   }
}
