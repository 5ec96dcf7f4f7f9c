/*
 * Picks up the colour in slot 4, 5 or 6 of a plating-colour table row and copies it, with an
 * attached additive, into the shared GlobalStatus drawing attributes. Each method first checks
 * GlobalStatusHelper.CanPickColor and that the picked object is a row wrapper whose slot colour
 * view model exists. It then clears the table-specific drawing attribute and sets the colour. The
 * additive comes from the slot's Ypi key when that key is set. Otherwise it comes from the slot's
 * weft-yarn flags, mapped to a YpiInstructionKind and looked up among the control data Ypi
 * additional items. The three methods differ only in which numbered slot properties they read, so
 * a change to one normally needs the same change in the other two.
 */
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.VmControls.Common.Helpers;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.YpiAdditional;
using System;
using System.Collections.Generic;
using System.Linq;
using TableSpecificDrawingAttribute = Phx.Components.Business.IDrawingAttribute.TableSpecificDrawingAttribute;

namespace Phx.Components.UI.VmControls.Common.Tables.PlatingColor;
public partial class TablePlatingColorControlViewModel : TableBaseControlViewModel<ITableItemRefColor>
{
  /// <summary>
  /// Applies slot 4 of the picked row to GlobalStatus. It returns without any change when picking
  /// is not allowed for pickUpType, when obj is not a TableItemPlatingColorWrapperViewModel, or
  /// when the row has no Color4ViewModel. In those cases the table-specific attribute and the
  /// current colour keep their previous values.
  /// </summary>
  private void PickColor4(PickUpType pickUpType, object obj)
  {
    if (GlobalStatusHelper.CanPickColor(pickUpType) && obj is TableItemPlatingColorWrapperViewModel tableItemPlatingColorWrapperViewModel && (object)tableItemPlatingColorWrapperViewModel.ItemViewModel.Color4ViewModel != null)
    {
      // Set to Invalid on every accepted pick and before any additive is added, so a
      // table-specific attribute chosen earlier is cleared whichever branch follows.
      GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute = TableSpecificDrawingAttribute.Invalid;
      GlobalStatusHelper.SetColorToGlobalStatus(tableItemPlatingColorWrapperViewModel.ItemViewModel.Color4ViewModel.DataItem);
      // A Ypi key whose Key differs from Key16.Empty's takes priority: its Ypi view model's data
      // item becomes the CarriageHookOod additive and the weft-yarn flags are not examined. When
      // neither a key nor a non-empty flag is present, only the colour is set.
      if (tableItemPlatingColorWrapperViewModel.ItemViewModel.Ypi4Key.Key != Key16.Empty.Key)
        GlobalStatusHelper.SetTableItemToGlobalStatusAdditive(tableItemPlatingColorWrapperViewModel.ItemViewModel.Ypi4ViewModel.DataItem, new DrawingAttributeKind?(DrawingAttributeKind.CarriageHookOod));
      else if (tableItemPlatingColorWrapperViewModel.ItemViewModel.WeftYarnFlags4 != WeftYarnFlags.Empty)
      {
        // Fetched only on the flag path. Each case below searches this sequence for the one
        // instruction kind its flag maps to.
        IEnumerable<IControlDataItemYpiAdditionalViewModel> editableItems = PatternProjectDataViewModel.ControlDataYpiAdditionalViewModel.CreateNewEditableItems();
        IControlDataItemYpiAdditionalViewModel dataItemOfAdditive;
        // Mapping: FrontLockOpenInsert gives AddIndividualLock, FrontLockOpen gives
        // TurnOffIndividualLock, SensorDisableBack gives DisableSensor and SensorEnableBack gives
        // EnableSensor. HbAssistFrontActiveMoveOnSwing is handled without a lookup. Because Empty
        // was excluded above, the default case only sees other non-empty values.
        switch (tableItemPlatingColorWrapperViewModel.ItemViewModel.WeftYarnFlags4)
        {
          case WeftYarnFlags.FrontLockOpenInsert:
            // First throws InvalidOperationException when no editable item has the wanted kind, so
            // the sequence must contain an item for every kind used here. When several items
            // match, the earliest one wins.
            dataItemOfAdditive = editableItems.First<IControlDataItemYpiAdditionalViewModel>((Func<IControlDataItemYpiAdditionalViewModel, bool>) (x =>
            {
              YpiInstructionKind? ypiInstructionKind = x.YpiInstructionKind;
              YpiInstructionKind ypiInstructionKind1 = YpiInstructionKind.YpiInstructionAddIndividualLock;
              // GetValueOrDefault alone would let an item with a null kind match whenever the
              // wanted kind is the enum's zero value. The HasValue test keeps items with no kind
              // from ever matching.
              return ypiInstructionKind.GetValueOrDefault() == ypiInstructionKind1 & ypiInstructionKind.HasValue;
            }));
            break;
          case WeftYarnFlags.FrontLockOpen:
            dataItemOfAdditive = editableItems.First<IControlDataItemYpiAdditionalViewModel>((Func<IControlDataItemYpiAdditionalViewModel, bool>) (x =>
            {
              YpiInstructionKind? ypiInstructionKind = x.YpiInstructionKind;
              YpiInstructionKind instructionKind = YpiInstructionKind.YpiInstructionTurnOffIndividualLock;
              return ypiInstructionKind.GetValueOrDefault() == instructionKind & ypiInstructionKind.HasValue;
            }));
            break;
          case WeftYarnFlags.SensorDisableBack:
            dataItemOfAdditive = editableItems.First<IControlDataItemYpiAdditionalViewModel>((Func<IControlDataItemYpiAdditionalViewModel, bool>) (x =>
            {
              YpiInstructionKind? ypiInstructionKind = x.YpiInstructionKind;
              YpiInstructionKind ypiInstructionKind2 = YpiInstructionKind.YpiInstructionDisableSensor;
              return ypiInstructionKind.GetValueOrDefault() == ypiInstructionKind2 & ypiInstructionKind.HasValue;
            }));
            break;
          case WeftYarnFlags.SensorEnableBack:
            dataItemOfAdditive = editableItems.First<IControlDataItemYpiAdditionalViewModel>((Func<IControlDataItemYpiAdditionalViewModel, bool>) (x =>
            {
              YpiInstructionKind? ypiInstructionKind = x.YpiInstructionKind;
              YpiInstructionKind instructionKind = YpiInstructionKind.YpiInstructionEnableSensor;
              return ypiInstructionKind.GetValueOrDefault() == instructionKind & ypiInstructionKind.HasValue;
            }));
            break;
          // This flag is not looked up. The flag value itself becomes a CarriageHookType additive,
          // and the return skips the CarriageHookOod additive that follows the switch.
          case WeftYarnFlags.HbAssistFrontActiveMoveOnSwing:
            GlobalStatus.TableDrawingAttributes.AddAdditive(DrawingAttributeKind.CarriageHookType, (object) tableItemPlatingColorWrapperViewModel.ItemViewModel.WeftYarnFlags4);
            return;
          default:
            // Any non-empty flag value not matched by a case above ends here and takes the
            // YpiInstructionNormal item.
            dataItemOfAdditive = editableItems.First<IControlDataItemYpiAdditionalViewModel>((Func<IControlDataItemYpiAdditionalViewModel, bool>) (x =>
            {
              YpiInstructionKind? ypiInstructionKind = x.YpiInstructionKind;
              YpiInstructionKind ypiInstructionKind3 = YpiInstructionKind.YpiInstructionNormal;
              return ypiInstructionKind.GetValueOrDefault() == ypiInstructionKind3 & ypiInstructionKind.HasValue;
            }));
            break;
        }
        // Adds the matched item's ControlData, not the item view model, under CarriageHookOod, the
        // same attribute kind the Ypi key branch uses.
        GlobalStatus.TableDrawingAttributes.AddAdditive(DrawingAttributeKind.CarriageHookOod, (object) dataItemOfAdditive.ControlData);
      }
    }
  }

  /// <summary>
  /// Same steps as PickColor4, but reads Color5ViewModel, Ypi5Key, Ypi5ViewModel and
  /// WeftYarnFlags5. A pick that fails any of the three guards leaves GlobalStatus unchanged.
  /// </summary>
  private void PickColor5(PickUpType pickUpType, object obj)
  {
    if (GlobalStatusHelper.CanPickColor(pickUpType) && obj is TableItemPlatingColorWrapperViewModel tableItemPlatingColorWrapperViewModel && (object)tableItemPlatingColorWrapperViewModel.ItemViewModel.Color5ViewModel != null)
    {
      // Cleared before the colour and additive are set, exactly as in slot 4.
      GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute = TableSpecificDrawingAttribute.Invalid;
      GlobalStatusHelper.SetColorToGlobalStatus(tableItemPlatingColorWrapperViewModel.ItemViewModel.Color5ViewModel.DataItem);
      // When Ypi5Key is set, WeftYarnFlags5 is ignored even if it is non-empty.
      if (tableItemPlatingColorWrapperViewModel.ItemViewModel.Ypi5Key.Key != Key16.Empty.Key)
        GlobalStatusHelper.SetTableItemToGlobalStatusAdditive(tableItemPlatingColorWrapperViewModel.ItemViewModel.Ypi5ViewModel.DataItem, new DrawingAttributeKind?(DrawingAttributeKind.CarriageHookOod));
      else if (tableItemPlatingColorWrapperViewModel.ItemViewModel.WeftYarnFlags5 != WeftYarnFlags.Empty)
      {
        // Reached only when Ypi5Key equals the empty key and WeftYarnFlags5 is not Empty.
        IEnumerable<IControlDataItemYpiAdditionalViewModel> editableItems = PatternProjectDataViewModel.ControlDataYpiAdditionalViewModel.CreateNewEditableItems();
        IControlDataItemYpiAdditionalViewModel dataItemOfAdditive;
        switch (tableItemPlatingColorWrapperViewModel.ItemViewModel.WeftYarnFlags5)
        {
          case WeftYarnFlags.FrontLockOpenInsert:
            // Example: WeftYarnFlags5 of FrontLockOpenInsert selects the first item whose
            // YpiInstructionKind is YpiInstructionAddIndividualLock. If no item has that kind,
            // First throws and no additive is added, although the colour has already been set.
            dataItemOfAdditive = editableItems.First<IControlDataItemYpiAdditionalViewModel>((Func<IControlDataItemYpiAdditionalViewModel, bool>) (x =>
            {
              YpiInstructionKind? ypiInstructionKind = x.YpiInstructionKind;
              YpiInstructionKind ypiInstructionKind1 = YpiInstructionKind.YpiInstructionAddIndividualLock;
              return ypiInstructionKind.GetValueOrDefault() == ypiInstructionKind1 & ypiInstructionKind.HasValue;
            }));
            break;
          case WeftYarnFlags.FrontLockOpen:
            dataItemOfAdditive = editableItems.First<IControlDataItemYpiAdditionalViewModel>((Func<IControlDataItemYpiAdditionalViewModel, bool>) (x =>
            {
              YpiInstructionKind? ypiInstructionKind = x.YpiInstructionKind;
              YpiInstructionKind instructionKind = YpiInstructionKind.YpiInstructionTurnOffIndividualLock;
              return ypiInstructionKind.GetValueOrDefault() == instructionKind & ypiInstructionKind.HasValue;
            }));
            break;
          case WeftYarnFlags.SensorDisableBack:
            dataItemOfAdditive = editableItems.First<IControlDataItemYpiAdditionalViewModel>((Func<IControlDataItemYpiAdditionalViewModel, bool>) (x =>
            {
              YpiInstructionKind? ypiInstructionKind = x.YpiInstructionKind;
              YpiInstructionKind ypiInstructionKind2 = YpiInstructionKind.YpiInstructionDisableSensor;
              return ypiInstructionKind.GetValueOrDefault() == ypiInstructionKind2 & ypiInstructionKind.HasValue;
            }));
            break;
          case WeftYarnFlags.SensorEnableBack:
            dataItemOfAdditive = editableItems.First<IControlDataItemYpiAdditionalViewModel>((Func<IControlDataItemYpiAdditionalViewModel, bool>) (x =>
            {
              YpiInstructionKind? ypiInstructionKind = x.YpiInstructionKind;
              YpiInstructionKind instructionKind = YpiInstructionKind.YpiInstructionEnableSensor;
              return ypiInstructionKind.GetValueOrDefault() == instructionKind & ypiInstructionKind.HasValue;
            }));
            break;
          // Stored under CarriageHookType rather than CarriageHookOod, and the method returns
          // before the shared AddAdditive call after the switch.
          case WeftYarnFlags.HbAssistFrontActiveMoveOnSwing:
            GlobalStatus.TableDrawingAttributes.AddAdditive(DrawingAttributeKind.CarriageHookType, (object) tableItemPlatingColorWrapperViewModel.ItemViewModel.WeftYarnFlags5);
            return;
          default:
            // Fallback lookup for any other non-empty WeftYarnFlags5 value, which uses the
            // YpiInstructionNormal item.
            dataItemOfAdditive = editableItems.First<IControlDataItemYpiAdditionalViewModel>((Func<IControlDataItemYpiAdditionalViewModel, bool>) (x =>
            {
              YpiInstructionKind? ypiInstructionKind = x.YpiInstructionKind;
              YpiInstructionKind ypiInstructionKind3 = YpiInstructionKind.YpiInstructionNormal;
              return ypiInstructionKind.GetValueOrDefault() == ypiInstructionKind3 & ypiInstructionKind.HasValue;
            }));
            break;
        }
        // Runs for every case except HbAssistFrontActiveMoveOnSwing, which has already returned.
        GlobalStatus.TableDrawingAttributes.AddAdditive(DrawingAttributeKind.CarriageHookOod, (object) dataItemOfAdditive.ControlData);
      }
    }
  }

  /// <summary>
  /// Same steps as PickColor4 and PickColor5 for slot 6, reading Color6ViewModel, Ypi6Key,
  /// Ypi6ViewModel and WeftYarnFlags6.
  /// </summary>
  private void PickColor6(PickUpType pickUpType, object obj)
  {
    if (GlobalStatusHelper.CanPickColor(pickUpType) && obj is TableItemPlatingColorWrapperViewModel tableItemPlatingColorWrapperViewModel && (object)tableItemPlatingColorWrapperViewModel.ItemViewModel.Color6ViewModel != null)
    {
      // As in the other slots, the reset happens only after all three guards pass.
      GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute = TableSpecificDrawingAttribute.Invalid;
      GlobalStatusHelper.SetColorToGlobalStatus(tableItemPlatingColorWrapperViewModel.ItemViewModel.Color6ViewModel.DataItem);
      // A set Ypi6Key wins over any WeftYarnFlags6 value. Its data item goes in as the
      // CarriageHookOod additive through GlobalStatusHelper, not through AddAdditive directly.
      if (tableItemPlatingColorWrapperViewModel.ItemViewModel.Ypi6Key.Key != Key16.Empty.Key)
        GlobalStatusHelper.SetTableItemToGlobalStatusAdditive(tableItemPlatingColorWrapperViewModel.ItemViewModel.Ypi6ViewModel.DataItem, new DrawingAttributeKind?(DrawingAttributeKind.CarriageHookOod));
      else if (tableItemPlatingColorWrapperViewModel.ItemViewModel.WeftYarnFlags6 != WeftYarnFlags.Empty)
      {
        // Only the flag path needs this sequence, so the key path never fetches it.
        IEnumerable<IControlDataItemYpiAdditionalViewModel> editableItems = PatternProjectDataViewModel.ControlDataYpiAdditionalViewModel.CreateNewEditableItems();
        IControlDataItemYpiAdditionalViewModel dataItemOfAdditive;
        // The case list matches the one in slots 4 and 5. A new WeftYarnFlags value would fall to
        // the default here until a case is added to all three switches.
        switch (tableItemPlatingColorWrapperViewModel.ItemViewModel.WeftYarnFlags6)
        {
          case WeftYarnFlags.FrontLockOpenInsert:
            dataItemOfAdditive = editableItems.First<IControlDataItemYpiAdditionalViewModel>((Func<IControlDataItemYpiAdditionalViewModel, bool>) (x =>
            {
              YpiInstructionKind? ypiInstructionKind = x.YpiInstructionKind;
              YpiInstructionKind ypiInstructionKind1 = YpiInstructionKind.YpiInstructionAddIndividualLock;
              return ypiInstructionKind.GetValueOrDefault() == ypiInstructionKind1 & ypiInstructionKind.HasValue;
            }));
            break;
          case WeftYarnFlags.FrontLockOpen:
            dataItemOfAdditive = editableItems.First<IControlDataItemYpiAdditionalViewModel>((Func<IControlDataItemYpiAdditionalViewModel, bool>) (x =>
            {
              YpiInstructionKind? ypiInstructionKind = x.YpiInstructionKind;
              YpiInstructionKind instructionKind = YpiInstructionKind.YpiInstructionTurnOffIndividualLock;
              return ypiInstructionKind.GetValueOrDefault() == instructionKind & ypiInstructionKind.HasValue;
            }));
            break;
          case WeftYarnFlags.SensorDisableBack:
            dataItemOfAdditive = editableItems.First<IControlDataItemYpiAdditionalViewModel>((Func<IControlDataItemYpiAdditionalViewModel, bool>) (x =>
            {
              YpiInstructionKind? ypiInstructionKind = x.YpiInstructionKind;
              YpiInstructionKind ypiInstructionKind2 = YpiInstructionKind.YpiInstructionDisableSensor;
              return ypiInstructionKind.GetValueOrDefault() == ypiInstructionKind2 & ypiInstructionKind.HasValue;
            }));
            break;
          case WeftYarnFlags.SensorEnableBack:
            dataItemOfAdditive = editableItems.First<IControlDataItemYpiAdditionalViewModel>((Func<IControlDataItemYpiAdditionalViewModel, bool>) (x =>
            {
              YpiInstructionKind? ypiInstructionKind = x.YpiInstructionKind;
              YpiInstructionKind instructionKind = YpiInstructionKind.YpiInstructionEnableSensor;
              return ypiInstructionKind.GetValueOrDefault() == instructionKind & ypiInstructionKind.HasValue;
            }));
            break;
          // The flag itself is the additive value here, stored as CarriageHookType.
          case WeftYarnFlags.HbAssistFrontActiveMoveOnSwing:
            GlobalStatus.TableDrawingAttributes.AddAdditive(DrawingAttributeKind.CarriageHookType, (object) tableItemPlatingColorWrapperViewModel.ItemViewModel.WeftYarnFlags6);
            return;
          // Example: any non-empty WeftYarnFlags6 value without its own case, which reaches this
          // default, looks up the YpiInstructionNormal item.
          default:
            dataItemOfAdditive = editableItems.First<IControlDataItemYpiAdditionalViewModel>((Func<IControlDataItemYpiAdditionalViewModel, bool>) (x =>
            {
              YpiInstructionKind? ypiInstructionKind = x.YpiInstructionKind;
              YpiInstructionKind ypiInstructionKind3 = YpiInstructionKind.YpiInstructionNormal;
              return ypiInstructionKind.GetValueOrDefault() == ypiInstructionKind3 & ypiInstructionKind.HasValue;
            }));
            break;
        }
        // Adds the lookup result's ControlData as the slot 6 CarriageHookOod additive.
        GlobalStatus.TableDrawingAttributes.AddAdditive(DrawingAttributeKind.CarriageHookOod, (object) dataItemOfAdditive.ControlData);
      }
    }
  }
}
