/*
 * Rebuilds the carrier assignment of a recolor state's technic colours from the machine's technic
 * colour presets. SetStateData must supply the state before Run is called. Run keeps a per-key
 * snapshot of the colours, clears every assignment and refills them by priority: machine presets
 * first, then each used colour's previous carrier, then a free carrier at the same base position,
 * then remaining presets that no colour holds. Finally it moves the yarn area data of used colours
 * to their new carriers and has the YC view business refresh the table's fixed types.
 */
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Technic;

public class ApplyTechnicPreset : IApplyTechnicPreset
{
  #region Fields...
  private IRecolorSlimStateData recolorSlimState;
  private List<EvidenceMessage> messages;
  #endregion

  void IApplyTechnicPreset.SetStateData(IRecolorSlimStateData stateData)
  {
    recolorSlimState = stateData;
  }

  /// <summary>
  /// Assigns the yarn carriers of the machine preset to the technic colors of the recolor state,
  /// keeps the previous assignment of used technic colors without a preset, gives the remaining used
  /// technic colors a free yarn carrier of the same base position and updates the yarn area data
  /// of changed assignments.
  /// </summary>
  public bool Run(bool withoutTransaction = false)
  {
    messages = new List<EvidenceMessage>();
    var yarnCarriersOrder = recolorSlimState.TableYcRecolor;
    var technicColorItemsOrder = recolorSlimState.TableTechnicColorRecolor;

    // Keyed by technic colour key, this holds the PhxClone of each item taken before clearing, and
    // is read afterwards as the previous assignment.
    var mappingFromTcItemsOrder_ToYcItemsOrder = new Dictionary<Key16, ITableItemRefTechnicColor>();
    foreach (var tcItemOrder in technicColorItemsOrder)
    {
      mappingFromTcItemsOrder_ToYcItemsOrder.Add(tcItemOrder.Key, tcItemOrder.PhxClone());
    }
    var technicColorsMachine = recolorSlimState.Order.PatternProject.PatternCollection?.MachineData.Attrib.BaseData.TableTechnicColor;
    // Without a pattern collection Run returns false before any assignment is cleared.
    if (technicColorsMachine == null)
    {
      return false;
    }

    foreach (var tcItem in technicColorItemsOrder)
    {
      // Clearing first means the later checks for a free carrier see only assignments made in this
      // run.
      tcItem.AssignedYarnCarrierKey = Key16.Empty;
    }

    // Used areas are the most relevant.
    var unusedAreasOld_ToBeUpdated = new List<Key16>();
    foreach (var tcItem in mappingFromTcItemsOrder_ToYcItemsOrder)
    {
      // The list collects used colours, and the check below removes those that receive a machine
      // preset. Presets apply to used and unused colours alike.
      if (tcItem.Value.IsUsed)
      {
        unusedAreasOld_ToBeUpdated.Add(tcItem.Key);
      }

      if (technicColorsMachine[tcItem.Key].AssignedYarnCarrierKey.Key != Key16.Empty.Key)
      {
        //                                                                             (A) Machine Preset → (B) Pattern Config
        technicColorItemsOrder[tcItem.Key].AssignedYarnCarrierKey = technicColorsMachine[tcItem.Key].AssignedYarnCarrierKey;
        unusedAreasOld_ToBeUpdated.Remove(tcItem.Key);
      }
    }

    // Used colours without a machine preset get their old carrier back, unless another colour holds it now.
    foreach (var oldTcItemKey in unusedAreasOld_ToBeUpdated.ToArray())
    {
      var oldYcKey = mappingFromTcItemsOrder_ToYcItemsOrder[oldTcItemKey].AssignedYarnCarrierKey;
      // Example: used colour A had carrier 3 and no preset. If the preset pass gave carrier 3 to
      // colour B, A stays in the list for the next pass; otherwise A gets 3 back. A previous empty
      // key is restored as empty.
      if (technicColorsMachine[oldTcItemKey].AssignedYarnCarrierKey.Key == Key16.Empty.Key
        && (oldYcKey.Key == Key16.Empty.Key || technicColorItemsOrder.FirstOrDefault(item => item.AssignedYarnCarrierKey.Key == oldYcKey.Key) == null))
      {
        technicColorItemsOrder[oldTcItemKey].AssignedYarnCarrierKey = mappingFromTcItemsOrder_ToYcItemsOrder[oldTcItemKey].AssignedYarnCarrierKey;
        unusedAreasOld_ToBeUpdated.Remove(oldTcItemKey);
      }
    }

    foreach (var oldTcItemKey in unusedAreasOld_ToBeUpdated.ToArray())
    {
      // Keys still listed had a non-empty previous carrier that another colour now holds, so this
      // lookup always uses a real carrier key.
      var originalYcItem = yarnCarriersOrder[mappingFromTcItemsOrder_ToYcItemsOrder[oldTcItemKey].AssignedYarnCarrierKey];
      // The first free carrier in table order that has the same base position and is valid for the
      // machine wins. If none is free, the colour stays without a carrier.
      foreach (var ycItem in yarnCarriersOrder.Where(item => item.BasePosition == originalYcItem.BasePosition && item.IsValidForCurrentMachine))
      {
        if (technicColorItemsOrder.FirstOrDefault(item => item.AssignedYarnCarrierKey.Key == ycItem.Key.Key) == null)
        {
          technicColorItemsOrder[oldTcItemKey].AssignedYarnCarrierKey = ycItem.Key;
          unusedAreasOld_ToBeUpdated.Remove(oldTcItemKey);
          break;
        }
      }
    }

    foreach (var tcItemMc in technicColorsMachine)
    {
      // Presets not yet applied go to colours that are still empty, but only while no other colour
      // holds that carrier.
      if (tcItemMc.AssignedYarnCarrierKey.Key != Key16.Empty.Key && technicColorItemsOrder[tcItemMc.Key].AssignedYarnCarrierKey.Key == Key16.Empty.Key)
      {
        if (technicColorItemsOrder.FirstOrDefault(item => item.AssignedYarnCarrierKey.Key == tcItemMc.AssignedYarnCarrierKey.Key) == null)
        {
          technicColorItemsOrder[tcItemMc.Key].AssignedYarnCarrierKey = tcItemMc.AssignedYarnCarrierKey;
        }
      }
    }

    //  Preset and Order Yarn Carriers where different:
    if (recolorSlimState != null && recolorSlimState.GetAllYarnAreaData().Any())
    {
      // Update also the YarnAreaData for the new assigned Yc
      foreach (var tcItemOrder in technicColorItemsOrder.Where(item => item.IsUsed))
      {
        // Runs only when the state has yarn area data. For each used colour whose carrier changed,
        // yarn areas of the old carrier whose design colour key equals this technic colour key
        // switch to the new carrier, while other colours' areas on that carrier stay.
        if (tcItemOrder.AssignedYarnCarrierKey.Key != mappingFromTcItemsOrder_ToYcItemsOrder[tcItemOrder.Key].AssignedYarnCarrierKey.Key)
        {
          var oldYarnCarrier = mappingFromTcItemsOrder_ToYcItemsOrder[tcItemOrder.Key].AssignedYarnCarrierKey;
          var newYarnCarrier = tcItemOrder.AssignedYarnCarrierKey;
          var yaAreaList = recolorSlimState.GetYcYarnAreaData(oldYarnCarrier).ToList();
          foreach (var yaData in yaAreaList)
          {
            if (yaData.DesignColorKey.Key != Key16.Empty.Key && yaData.DesignColorKey.Key == tcItemOrder.Key.Key)
            {
              yaData.RemoveYcOrMagazinKey(oldYarnCarrier);
              yaData.AddYcOrMagazinKey(newYarnCarrier);
            }
          }
        }
      }
    }
    // Fixed types are refreshed whether or not any yarn areas were moved.
    var business = DependencyInjectionFactory.GetInstance<IYcViewBusiness>();
    business.UpdateYcTableFixedType(recolorSlimState);

    return true;
  }

  IEnumerable<EvidenceMessage> IApplyTechnicPreset.GetMessages()
  {
    return messages;
  }
}
