using System.Windows;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.NeedleAction
{
   /// <summary>
   /// This is a fixed repository of INeedleActionItemViewModel entries keyed by NeedleActionIds,
   /// used by the find-and-replace tool. Users pick from the list and can't add to it.
   /// </summary>
   public class NeedleActionViewModel : StaticRepository<INeedleActionItemViewModel, NeedleActionIds>, INeedleActionViewModel
   {
      /// <summary>
      /// The constructor sets the display name and icons, then builds the full item list once.
      /// </summary>
      public NeedleActionViewModel()
      {
         // The dialog label is the translated text for "NeedleAction_NeedleDataFindReplaceDialog".
         // ToString() turns the lookup result into the display string.
         DisplayName = Translation["NeedleAction_NeedleDataFindReplaceDialog"].ToString();
         // The repository's own icon uses the same resource name as the "InsertStitchNot" entry.
         IconResource = "FrontStitchToolwinButton21";
         // The white variant is named from IconResource, so set IconResource first. If the order
         // is swapped, the white name is built from the old value.
         IconWhiteResource = IconResource + "_White";

         // The entries stay in the order written, and that order is the order of the collection.
         // Each entry holds a translation key for its label, an icon resource name, and the
         // front/rear NeedleActionIds pair to insert. Icon names are not unique:
         // TransferToRearToolwinButton21 and TransferToFrontToolwinButton21 each appear on two
         // entries with different pairs. An item therefore can't be identified by its icon, and
         // each pair is defined only by the third argument.
         var items = new AsyncObservableCollection<INeedleActionItemViewModel>
         {
          new NeedleActionItemViewModel("InsertStitchWithTransferToThisSideNot", "FrontStitchTransferToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.StitchWithTransferToThisSide, Rear = NeedleActionId.Stitch }),
		  new NeedleActionItemViewModel("InsertNotStitchWithTransferToThisSide", "RearStitchTransferToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.Stitch, Rear = NeedleActionId.StitchWithTransferToThisSide }),
		  new NeedleActionItemViewModel("InsertTuckWithTransferToThisSideNot", "FrontTuckTransferToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.TuckWithTransferToThisSide, Rear = NeedleActionId.Stitch }),
		  new NeedleActionItemViewModel("InsertNotTuckWithTransferToThisSide", "RearTuckTransferToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.Stitch, Rear = NeedleActionId.TuckWithTransferToThisSide }),
		  new NeedleActionItemViewModel("InsertNotFloatWithTransferFront", "FloatTransferToFrontToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.Stitch, Rear = NeedleActionId.FloatWithTransferFront }),
		  new NeedleActionItemViewModel("InsertFloatWithTransferRearNot", "FloatTransferToRearToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.FloatWithTransferRear, Rear = NeedleActionId.Stitch }),
		  new NeedleActionItemViewModel("InsertFloatNot", "FloatToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.Stitch, Rear = NeedleActionId.Stitch }),
		  // new NeedleActionItemViewModel("InsertStitchNot", "FrontStitchToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.StitchFromFront, Rear = NeedleActionId.Stitch }), (other version: Stitch stands for another action in this list)
		  // new NeedleActionItemViewModel("InsertNotStitch", "RearStitchToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.Stitch, Rear = NeedleActionId.StitchFromFront }), (other version: Stitch stands for another action in this list)
		  new NeedleActionItemViewModel("InsertTuckNot", "FrontTuckToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.Tuck, Rear = NeedleActionId.Stitch }),
		  new NeedleActionItemViewModel("InsertNotTuck", "RearTuckToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.Stitch, Rear = NeedleActionId.Tuck }),
		  // new NeedleActionItemViewModel("InsertStitchStitch", "FrontRearStitchToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.StitchFromFront, Rear = NeedleActionId.StitchFromFront }), (other version: Stitch stands for another action in this list)
		  // new NeedleActionItemViewModel("InsertStitchTuck", "FrontStitchRearTuckToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.StitchFromFront, Rear = NeedleActionId.Tuck }), (other version: Stitch stands for another action in this list)
		  // new NeedleActionItemViewModel("InsertTuckStitch", "FrontTuckRearStitchToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.Tuck, Rear = NeedleActionId.StitchFromFront }), (other version: Stitch stands for another action in this list)
		  new NeedleActionItemViewModel("InsertTuckTuck", "FrontRearTuckToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.Tuck, Rear = NeedleActionId.Tuck }),
		  new NeedleActionItemViewModel("InsertCastOffNot", "FrontCastoffToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.CastOff, Rear = NeedleActionId.Not }),
		  new NeedleActionItemViewModel("InsertNotCastOff", "RearCastoffToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.Not, Rear = NeedleActionId.CastOff }),
		  new NeedleActionItemViewModel("InsertCastOffCastOff", "FrontRearCastoffToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.CastOff, Rear = NeedleActionId.CastOff }),
		  new NeedleActionItemViewModel("InsertCastOffLoopSinking", "FrontCastoffRearSinkToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.CastOff, Rear = NeedleActionId.LoopSinking }),
		  new NeedleActionItemViewModel("InsertLoopSinkingCastOff", "FrontSinkRearCastoffToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.LoopSinking, Rear = NeedleActionId.CastOff }),
		  new NeedleActionItemViewModel("InsertLoopSinkingNot", "FrontSinkToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.LoopSinking, Rear = NeedleActionId.Not }),
		  new NeedleActionItemViewModel("InsertNotLoopSinking", "RearSinkToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.Not, Rear = NeedleActionId.LoopSinking }),
		  new NeedleActionItemViewModel("InsertLoopSinkingLoopSinking", "FrontRearSinkToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.LoopSinking, Rear = NeedleActionId.LoopSinking }),
		  new NeedleActionItemViewModel("InsertSplitStitchWithTransferToThisSideNot", "FrontStitchRearTuckTransToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.SplitStitchWithTransferToThisSide, Rear = NeedleActionId.Not }),
		  new NeedleActionItemViewModel("InsertNotSplitStitchWithTransferToThisSide", "FrontTuckRearStitchTransToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.Not, Rear = NeedleActionId.SplitStitchWithTransferToThisSide }),
		  new NeedleActionItemViewModel("InsertSplitStitchNot", "FrontSplitStitchToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.SplitStitch, Rear = NeedleActionId.Not }),
		  new NeedleActionItemViewModel("InsertNotSplitStitch", "RearSplitStitchToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.Not, Rear = NeedleActionId.SplitStitch }),
		  new NeedleActionItemViewModel("InsertDeliverNot", "TransferToRearToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.Deliver, Rear = NeedleActionId.Not }),
		  // new NeedleActionItemViewModel("InsertDeliverAutoNot", "TransferToRearOptionToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.AutoDeliver, Rear = NeedleActionId.Not }), (other version: AutoDeliver and CastOnAutoTransfer would both be DeliverAuto)
		  new NeedleActionItemViewModel("InsertNotDeliver", "TransferToFrontToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.Not, Rear = NeedleActionId.Deliver }),
		  // new NeedleActionItemViewModel("InsertNotDeliverAuto", "TransferToFrontOptionToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.Not, Rear = NeedleActionId.AutoDeliver }), (other version: AutoDeliver and CastOnAutoTransfer would both be DeliverAuto)
		  new NeedleActionItemViewModel("InsertOutOfShape", "OutsideForm21_Gray", new NeedleActionIds() { Front = NeedleActionId.OutsideForm, Rear = NeedleActionId.OutsideForm }),
		  // new NeedleActionItemViewModel("InsertTransparent", "TransparentToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.WrongEntry, Rear = NeedleActionId.WrongEntry }), (other version: NeedleActionId holds no WrongEntry)
		  new NeedleActionItemViewModel("InsertNotNot", "DeleteNeedleAction21", new NeedleActionIds() { Front = NeedleActionId.Not, Rear = NeedleActionId.Not }),
		  new NeedleActionItemViewModel("InsertStitchWithTransferToOtherSideNot", "StitchWithTransferToRearToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.StitchWithTransferToOtherSide, Rear = NeedleActionId.Stitch }),
		  new NeedleActionItemViewModel("InsertNotStitchWithTransferToOtherSide", "StitchWithTransferToFrontToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.Stitch, Rear = NeedleActionId.StitchWithTransferToOtherSide }),
		  // new NeedleActionItemViewModel("InsertStitchWithTransferToOtherSideStitch", "StitchStitchWithTransferToRearToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.StitchWithTransferToOtherSide, Rear = NeedleActionId.StitchFromFront }), (other version: Stitch stands for another action in this list)
		  // new NeedleActionItemViewModel("InsertStitchWithTransferToThisSideStitch", "StitchStitchWithTransferToFrontToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.StitchWithTransferToThisSide, Rear = NeedleActionId.StitchFromFront }), (other version: Stitch stands for another action in this list)
		  new NeedleActionItemViewModel("InsertStitchWithTransferToOtherSideTuck", "StitchTuckWithTransferToRearToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.StitchWithTransferToOtherSide, Rear = NeedleActionId.Tuck }),
		  // new NeedleActionItemViewModel("InsertTuckWithTransferToThisSideStitch", "TuckStitchWithTransferToFrontToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.TuckWithTransferToThisSide, Rear = NeedleActionId.StitchFromFront }), (other version: Stitch stands for another action in this list)
		  new NeedleActionItemViewModel("InsertDeliverFloatNot", "InlayTransferToRearWithFloatToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.DeliverFloat, Rear = NeedleActionId.Stitch }),
		  new NeedleActionItemViewModel("InsertNotDeliverFloat", "InlayTransferToFrontWithFloatToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.Stitch, Rear = NeedleActionId.DeliverFloat }),
		  new NeedleActionItemViewModel("InsertCastOffFloatNot", "InlayCastoffFrontWithFloatToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.CastOffFloat, Rear = NeedleActionId.Stitch }),
		  new NeedleActionItemViewModel("InsertNotCastOffFloat", "InlayCastoffRearWithFloatToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.Stitch, Rear = NeedleActionId.CastOffFloat }),
		  new NeedleActionItemViewModel("InsertReceiveAdditionalCrossNot", "TransferFromRearAddToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.ReceiveAdditionalCross, Rear = NeedleActionId.Not }),
		  new NeedleActionItemViewModel("InsertReceiveAutoAdditionalCrossNot", "TransferFromRearAddOptionToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.ReceiveAutoAdditionalCross, Rear = NeedleActionId.Not }),
		  new NeedleActionItemViewModel("InsertNotReceiveAdditionalCross", "TransferFromFrontAddToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.Not, Rear = NeedleActionId.ReceiveAdditionalCross }),
		  new NeedleActionItemViewModel("InsertNotReceiveAutoAdditionalCross", "TransferFromFrontAddOptionToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.Not, Rear = NeedleActionId.ReceiveAutoAdditionalCross }),
		  new NeedleActionItemViewModel("InsertDeliverAdditionalCrossNot", "TransferToRearAddToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.DeliverAdditionalCross, Rear = NeedleActionId.Not }),
		  new NeedleActionItemViewModel("InsertDeliverAutoAdditionalCrossNot", "TransferToRearAddOptionToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.DeliverAutoAdditionalCross, Rear = NeedleActionId.Not }),
		  new NeedleActionItemViewModel("InsertNotDeliverAdditionalCross", "TransferToFrontAddToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.Not, Rear = NeedleActionId.DeliverAdditionalCross }),
		  new NeedleActionItemViewModel("InsertNotDeliverAutoAdditionalCross", "TransferToFrontAddOptionToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.Not, Rear = NeedleActionId.DeliverAutoAdditionalCross }),
          new NeedleActionItemViewModel("InsertOptionalCollectingTransferNot", "CollectLayerOptionToolwinButton16", new NeedleActionIds() { Front = NeedleActionId.OptionalCollectingTransfer, Rear = NeedleActionId.Not }),
		  new NeedleActionItemViewModel("NeedleAction_CastOffWithoutStitchDissolving_Not", "NeedleAction_CastOffWithoutStitchDissolving_Not16", new NeedleActionIds() { Front = NeedleActionId.CastOffWithoutStitchDissolving, Rear = NeedleActionId.Not }),
		  new NeedleActionItemViewModel("NeedleAction_Not_CastOffWithoutStitchDissolving", "NeedleAction_Not_CastOffWithoutStitchDissolving16", new NeedleActionIds() { Front = NeedleActionId.Not, Rear = NeedleActionId.CastOffWithoutStitchDissolving }),
		  new NeedleActionItemViewModel("NeedleAction_CastOffWithoutStitchDissolving_CastOffWithoutStitchDissolving", "NeedleAction_CastOffWithoutStitchDissolving_CastOffWithoutStitchDissolving16", new NeedleActionIds() { Front = NeedleActionId.CastOffWithoutStitchDissolving, Rear = NeedleActionId.CastOffWithoutStitchDissolving }),
          // new NeedleActionItemViewModel("SymbolId_WeftYarnWithTransferToTheRearAutoTransfer", "WeftYarnWithTransferToTheRearAutoTransfer21", new NeedleActionIds() { Front = NeedleActionId.WeftYarnWithTransferToTheRearAutoTransfer, Rear = NeedleActionId.Stitch }), (other version: NeedleActionId holds no WeftYarnWithTransferToTheRearAutoTransfer)
          // new NeedleActionItemViewModel("SymbolId_WeftYarnWithTransferToTheFrontAutoTransfer", "WeftYarnWithTransferToTheFrontAutoTransfer21", new NeedleActionIds() { Front = NeedleActionId.Stitch, Rear = NeedleActionId.WeftYarnWithTransferToTheRearAutoTransfer }), (other version: NeedleActionId holds no WeftYarnWithTransferToTheRearAutoTransfer)
		  // new NeedleActionItemViewModel("NeedleAction_AutoDeliverNot", "TransferToRearToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.CastOnAutoTransfer, Rear = NeedleActionId.Not }), (other version: AutoDeliver and CastOnAutoTransfer would both be DeliverAuto)
          // new NeedleActionItemViewModel("NeedleAction_AutoNotDeliver", "TransferToFrontToolwinButton21", new NeedleActionIds() { Front = NeedleActionId.Not, Rear = NeedleActionId.CastOnAutoTransfer }) (other version: AutoDeliver and CastOnAutoTransfer would both be DeliverAuto)
         };

         // The collection is assigned only after it is fully filled, so InternalItems is never
         // seen holding part of the list.
         InternalItems = items;
      }

      /// <summary>
      /// Returning null means this repository never creates items from a value. The list built in
      /// the constructor is the whole set, and callers that ask for a new item get null back, so
      /// they must check for it.
      /// </summary>
      internal override INeedleActionItemViewModel CreateNewItem(NeedleActionIds value)
      {
         // No NeedleActionItemViewModel is built here, even when the value matches an existing
         // pair. To find one, search InternalItems by its NeedleActionIds.
         return null;
      }
      /// <summary>
      /// This sets the same label and icons as the constructor. If either place changes, change the
      /// other too, or the values will differ depending on which one ran last.
      /// </summary>
      protected override void SetBaseInformation()
      {
         // The label comes from the Translation lookup, so it follows the current language, not a
         // fixed string.
         DisplayName = Translation["NeedleAction_NeedleDataFindReplaceDialog"].ToString();
         // Keep this the same as the constructor's IconResource, because the white variant on the
         // next line is built from it.
         IconResource = "FrontStitchToolwinButton21";
         // The white icon name is built by adding a suffix, so a resource with that exact name
         // must exist. For example, "FrontStitchToolwinButton21" + "_White" gives
         // "FrontStitchToolwinButton21_White".
         IconWhiteResource = IconResource + "_White";
      }

   }
}
