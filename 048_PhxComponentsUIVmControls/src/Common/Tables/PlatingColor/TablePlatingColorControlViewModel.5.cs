/*
 * Handles picking up a colour from one of three colour slots of a plating colour table row, and
 * writes the picked values into the shared global drawing state. PickColor1, PickColor2 and
 * PickColor3 follow the same steps, each reading only its own slot's colour, Ypi key, Ypi view
 * model and weft yarn flags. Each one first switches the table drawing attribute to pick-up mode
 * and stores the slot's colour. It then adds at most one additive attribute: the slot's Ypi table
 * item when its key is set, otherwise a Ypi additional control-data entry chosen from the weft
 * yarn flags, or the flags themselves for plain weft yarn. Nothing happens when the pick-up type
 * is rejected, the object is not a plating colour wrapper, or the slot has no colour.
 */
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.VmControls.Common.Helpers;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.YpiAdditional;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YpiRef;

namespace Phx.Components.UI.VmControls.Common.Tables.PlatingColor
{
    public partial class TablePlatingColorControlViewModel : TableBaseControlViewModel<ITableItemRefColor>
    {
        /// <summary>
        /// Picks up slot 1. The object arrives untyped, so the pattern match both filters and casts
        /// it, and an object of any other type makes the call do nothing.
        /// </summary>
        private void PickColor1(PickUpType pickUpType, object obj)
        {
            // All three conditions must hold before global state is touched, so a rejected pick-up
            // or an empty colour slot leaves the earlier pick-up state as it was.
            if (GlobalStatusHelper.CanPickColor(pickUpType) && 
                obj is TableItemPlatingColorWrapperViewModel model && model.ItemViewModel.Color1ViewModel != null)
            {
                // The mode is set and the colour stored before any additive is added, so the
                // colour is recorded even when neither a Ypi key nor weft yarn flags are present.
                GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute = Business.IDrawingAttribute.TableSpecificDrawingAttribute.PickUpColor;
                GlobalStatusHelper.SetColorToGlobalStatus(model.ItemViewModel.Color1ViewModel.DataItem);

                // A set Ypi key takes precedence, so the weft yarn flags are not consulted. The
                // comparison is on the Key value against Key16.Empty's Key, not on the key
                // objects.
                if (model.ItemViewModel.Ypi1Key.Key != Key16.Empty.Key)
                {
                    GlobalStatusHelper.SetTableItemToGlobalStatusAdditive(model.ItemViewModel.Ypi1ViewModel.DataItem,
                        Business.DrawingAttributeKind.Table_Ypi);
                }
                else if (model.ItemViewModel.WeftYarnFlags1 != WeftYarnFlags.Empty)
                {
                    // Supplies the Ypi additional entries to search. Each First call below throws
                    // InvalidOperationException if no entry has the wanted instruction kind.
                    var ypiAdditional = PatternProjectDataViewModel.ControlDataYpiAdditionalViewModel.CreateNewEditableItems();
                    IControlDataItemYpiAdditionalViewModel item;

                    // Flags are compared with ==, so a branch matches only one exact value. Any
                    // non-empty value that equals none of the listed ones, whatever it contains,
                    // falls through to the NormalKnot default.
                    if (model.ItemViewModel.WeftYarnFlags1 == WeftYarnFlags.Element_S)
                    {
                        item = ypiAdditional.First(x => x.YpiInstructionKind == YpiInstructionKind.JoinerLoopS);
                    }
                    else if (model.ItemViewModel.WeftYarnFlags1 == WeftYarnFlags.Element_Z)
                    {
                        item = ypiAdditional.First(x => x.YpiInstructionKind == YpiInstructionKind.JoinerLoopZ);
                    }
                    else if (model.ItemViewModel.WeftYarnFlags1 == WeftYarnFlags.Element_PraiseLoop)
                    {
                        item = ypiAdditional.First(x => x.YpiInstructionKind == YpiInstructionKind.AppraisalLoop);
                    }
                    else if (model.ItemViewModel.WeftYarnFlags1 == WeftYarnFlags.Element_VStitch)
                    {
                        item = ypiAdditional.First(x => x.YpiInstructionKind == YpiInstructionKind.VStichLoop);
                    }
                    else if (model.ItemViewModel.WeftYarnFlags1 == WeftYarnFlags.WeftYarn)
                    {
                        // Plain weft yarn adds the flags themselves under Table_WeftYarnFlags
                        // instead of a Ypi entry. The early return skips the Table_Ypi additive at
                        // the end of the block.
                        GlobalStatus.TableDrawingAttributes.AddAdditive(
                            Business.DrawingAttributeKind.Table_WeftYarnFlags,
                            model.ItemViewModel.WeftYarnFlags1);
                        return; // Bindestrich nicht anzeigen
                    }
                    else
                    {
                        // Default for every other non-empty flag value.
                        item = ypiAdditional.First(x => x.YpiInstructionKind == YpiInstructionKind.NormalKnot);
                    }

                    // Only the chosen entry's ControlData is stored, under the same Table_Ypi kind
                    // used for a keyed Ypi item, so both paths yield the same kind of additive.
                    GlobalStatus.TableDrawingAttributes.AddAdditive(Business.DrawingAttributeKind.Table_Ypi, item.ControlData);
                }
            }
        }

        /// <summary>
        /// Same flow as PickColor1 for slot 2, reading Color2ViewModel, Ypi2Key, Ypi2ViewModel and
        /// WeftYarnFlags2. A change to the flag mapping has to be repeated in all three methods to
        /// keep the slots alike.
        /// </summary>
        private void PickColor2(PickUpType pickUpType, object obj)
        {
            if (GlobalStatusHelper.CanPickColor(pickUpType) &&
                obj is TableItemPlatingColorWrapperViewModel model && model.ItemViewModel.Color2ViewModel != null)
            {
                GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute = Business.IDrawingAttribute.TableSpecificDrawingAttribute.PickUpColor;
                GlobalStatusHelper.SetColorToGlobalStatus(model.ItemViewModel.Color2ViewModel.DataItem);

                // Slot 2's keyed Ypi item wins over its flags, as in slot 1.
                if (model.ItemViewModel.Ypi2Key.Key != Key16.Empty.Key)
                {
                    GlobalStatusHelper.SetTableItemToGlobalStatusAdditive(model.ItemViewModel.Ypi2ViewModel.DataItem,
                        Business.DrawingAttributeKind.Table_Ypi);
                }
                else if (model.ItemViewModel.WeftYarnFlags2 != WeftYarnFlags.Empty)
                {
                    var ypiAdditional = PatternProjectDataViewModel.ControlDataYpiAdditionalViewModel.CreateNewEditableItems();
                    IControlDataItemYpiAdditionalViewModel item;

                    // Same flag-to-instruction-kind mapping as slot 1, and an unmatched kind
                    // throws in the same way.
                    if (model.ItemViewModel.WeftYarnFlags2 == WeftYarnFlags.Element_S)
                    {
                        item = ypiAdditional.First(x => x.YpiInstructionKind == YpiInstructionKind.JoinerLoopS);
                    }
                    else if (model.ItemViewModel.WeftYarnFlags2 == WeftYarnFlags.Element_Z)
                    {
                        item = ypiAdditional.First(x => x.YpiInstructionKind == YpiInstructionKind.JoinerLoopZ);
                    }
                    else if (model.ItemViewModel.WeftYarnFlags2 == WeftYarnFlags.Element_PraiseLoop)
                    {
                        item = ypiAdditional.First(x => x.YpiInstructionKind == YpiInstructionKind.AppraisalLoop);
                    }
                    else if (model.ItemViewModel.WeftYarnFlags2 == WeftYarnFlags.Element_VStitch)
                    {
                        item = ypiAdditional.First(x => x.YpiInstructionKind == YpiInstructionKind.VStichLoop);
                    }
                    else if (model.ItemViewModel.WeftYarnFlags2 == WeftYarnFlags.WeftYarn)
                    {
                        // Plain weft yarn on slot 2 stores the flags and returns before the
                        // Table_Ypi additive.
                        GlobalStatus.TableDrawingAttributes.AddAdditive(
                            Business.DrawingAttributeKind.Table_WeftYarnFlags,
                            model.ItemViewModel.WeftYarnFlags2);
                        return; // Bindestrich nicht anzeigen
                    }
                    else
                    {
                        item = ypiAdditional.First(x => x.YpiInstructionKind == YpiInstructionKind.NormalKnot);
                    }

                    GlobalStatus.TableDrawingAttributes.AddAdditive(Business.DrawingAttributeKind.Table_Ypi, item.ControlData);
                }
            }
        }

        /// <summary>
        /// Slot 3 variant, with the identical flow reading Color3ViewModel, Ypi3Key, Ypi3ViewModel
        /// and WeftYarnFlags3.
        /// </summary>
        private void PickColor3(PickUpType pickUpType, object obj)
        {
            if (GlobalStatusHelper.CanPickColor(pickUpType) &&
                obj is TableItemPlatingColorWrapperViewModel model && model.ItemViewModel.Color3ViewModel != null)
            {
                GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute = Business.IDrawingAttribute.TableSpecificDrawingAttribute.PickUpColor;
                GlobalStatusHelper.SetColorToGlobalStatus(model.ItemViewModel.Color3ViewModel.DataItem);

                // A Ypi key on slot 3 suppresses the flag lookup entirely.
                if (model.ItemViewModel.Ypi3Key.Key != Key16.Empty.Key)
                {
                    GlobalStatusHelper.SetTableItemToGlobalStatusAdditive(model.ItemViewModel.Ypi3ViewModel.DataItem,
                        Business.DrawingAttributeKind.Table_Ypi);
                }
                else if (model.ItemViewModel.WeftYarnFlags3 != WeftYarnFlags.Empty)
                {
                    var ypiAdditional = PatternProjectDataViewModel.ControlDataYpiAdditionalViewModel.CreateNewEditableItems();
                    IControlDataItemYpiAdditionalViewModel item;

                    if (model.ItemViewModel.WeftYarnFlags3 == WeftYarnFlags.Element_S)
                    {
                        item = ypiAdditional.First(x => x.YpiInstructionKind == YpiInstructionKind.JoinerLoopS);
                    }
                    else if (model.ItemViewModel.WeftYarnFlags3 == WeftYarnFlags.Element_Z)
                    {
                        item = ypiAdditional.First(x => x.YpiInstructionKind == YpiInstructionKind.JoinerLoopZ);
                    }
                    else if (model.ItemViewModel.WeftYarnFlags3 == WeftYarnFlags.Element_PraiseLoop)
                    {
                        item = ypiAdditional.First(x => x.YpiInstructionKind == YpiInstructionKind.AppraisalLoop);
                    }
                    else if (model.ItemViewModel.WeftYarnFlags3 == WeftYarnFlags.Element_VStitch)
                    {
                        item = ypiAdditional.First(x => x.YpiInstructionKind == YpiInstructionKind.VStichLoop);
                    }
                    else if (model.ItemViewModel.WeftYarnFlags3 == WeftYarnFlags.WeftYarn)
                    {
                        GlobalStatus.TableDrawingAttributes.AddAdditive(
                            Business.DrawingAttributeKind.Table_WeftYarnFlags,
                            model.ItemViewModel.WeftYarnFlags3);
                        return; // Bindestrich nicht anzeigen
                    }
                    else
                    {
                        // Fallback for any other non-empty flag value on slot 3.
                        item = ypiAdditional.First(x => x.YpiInstructionKind == YpiInstructionKind.NormalKnot);
                    }

                    // Reached for every matched instruction kind except plain weft yarn, which has
                    // already returned.
                    GlobalStatus.TableDrawingAttributes.AddAdditive(Business.DrawingAttributeKind.Table_Ypi, item.ControlData);
                }
            }
        }
    }
}
