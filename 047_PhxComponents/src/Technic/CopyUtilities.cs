/*
 * Copies one yarn-carrier table entry onto another and makes the table follow the move.
 * CopyYCEntryNormal passes the entry data to the view business object, then re-points the technic
 * colors that referenced the source key to the target key. Last,
 * TransferBasePositionWhileMovingToMagazin adjusts the target's base position when a yarn-carrier
 * entry lands in a magazine slot.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Business.Helpers;
using Phx.Components.Business;
using System.Linq;

namespace Phx.Components.Technic
{
    internal static class CopyUtilities
    {
        internal static void CopyYCEntryNormal(ITableItemRefYc sourceItem, ITableItemRefYc targetItem
        , IYcViewBusiness ycViewBusiness, bool initialisieren)
        {
            // A null source, or one not attached to a table, makes the whole call a no-op,
            // including the key reassignment.
            if (sourceItem == null || sourceItem.Table == null)
            {
                return;
            }
            ycViewBusiness.CopyYcItemWithoutStaticData(sourceItem, targetItem, initialisieren);
            // Colors are matched on Key.Key, so every color bound to the source carrier is moved
            // to the target carrier.
            foreach (var item in sourceItem.Table.TableTechnicColor.Where(item => item.AssignedYarnCarrierKey.Key == sourceItem.Key.Key))
            {
                item.AssignedYarnCarrierKey = targetItem.Key;
            }
            TransferBasePositionWhileMovingToMagazin(sourceItem, targetItem);
        }

        private static void TransferBasePositionWhileMovingToMagazin(ITableItemRefYc source, ITableItemRefYc destination)
        {
            // Only a yarn-carrier-to-magazine move changes anything. There a Left source becomes
            // Right on the destination, and any other source position leaves
            // destination.BasePosition unchanged.
            if (destination.Key.GetTableColorType() == TableColorTypes.MagazinColor && source.Key.GetTableColorType() == TableColorTypes.YarnCarrierColor)
            {
                switch (source.BasePosition)
                {
                    // case BasePosition.Off: (other version)
                    // case BasePosition.CloseToMiddle: (other version)
                    // case BasePosition.Intermediate: (other version)
                    // case BasePosition.Outside: (other version)
                    //     destination.BasePosition = BasePosition.Left;
                    //     break;

                    case BasePosition.Left:
                    // case BasePosition.FarToMiddle: (other version)
                    // case BasePosition.OpenedLeft: (other version)
                    // case BasePosition.OpenedOutside: (other version)
                        destination.BasePosition = BasePosition.Right;
                        break;
                }
            }
        }
    }
}
