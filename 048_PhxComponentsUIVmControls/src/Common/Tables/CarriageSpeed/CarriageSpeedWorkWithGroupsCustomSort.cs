using System.Collections;
using System.Collections.Generic;
using Phx.Components.UI.VmControls.Common.Tables.Base;

namespace Phx.Components.UI.VmControls.Common.Tables.CarriageSpeed
{
    /// <summary>
    /// Сортировщик для отображения таблицы в режиме почти как тулбар с группами
    /// </summary>
    class CarriageSpeedWorkWithGroupsCustomSort : IComparer
    {
        /// <summary>
        /// Positive result places the left item after the right one; negative places it before.
        /// </summary>
        private const int LeftItemToUpper = 1; 
        private const int LeftItemToLower = -1;

        /// <inheritdoc cref="IComparer"/>
        public int Compare(object x, object y)
        {
            // Anything that is not a speed wrapper compares as equal, so its position relative to
            // others is left to the sort.
            var leftItem = x as TableItemCarriageSpeedsWrapperViewModel;
            var rightItem = y as TableItemCarriageSpeedsWrapperViewModel;
            if (leftItem == null || rightItem == null)
                return 0;

            switch (leftItem.ItemViewModel.ItemType)
            {
                // Other version (group item types this version does not have):
                // case Data.PatternData.Tables.TableItemCarriageSpeedType.Group:
                //     switch (rightItem.ItemViewModel.ItemType)
                //     {
                //         case Data.PatternData.Tables.TableItemCarriageSpeedType.Group:
                //             // Sort indexes are scaled before truncating to int, so fractional
                //             // index steps still give a nonzero difference; e.g. indexes 1.5 and
                //             // 1.25 differ by a quarter of the power.
                //             return (int)((leftItem.SortIndexForWorkWithGroup * (decimal)TableCustomSort.SubSubPower) -
                //                    (rightItem.SortIndexForWorkWithGroup * (decimal)TableCustomSort.SubSubPower));
                //         default:
                //             // Groups always come before every non-group entry.
                //             return LeftItemToLower;
                //     }
                // case Data.PatternData.Tables.TableItemCarriageSpeedType.GroupSpeed:
                //     switch (rightItem.ItemViewModel.ItemType)
                //     {
                //         case Data.PatternData.Tables.TableItemCarriageSpeedType.Group:
                //             // Group speeds always follow groups and are ordered among all
                //             // remaining types by index alone.
                //             return LeftItemToUpper;
                //         default:
                //             return (int)((leftItem.SortIndexForWorkWithGroup * (decimal)TableCustomSort.SubSubPower) -
                //                    (rightItem.SortIndexForWorkWithGroup * (decimal)TableCustomSort.SubSubPower));
                //     }
                // case Data.PatternData.Tables.TableItemCarriageSpeedType.GroupSpeedVite:
                // case Data.PatternData.Tables.TableItemCarriageSpeedType.GroupSpeedSlidRegulator:
                //     // Remaining speed entries always sit below groups and group speeds.
                //     if ((rightItem.ItemViewModel.ItemType == Data.PatternData.Tables.TableItemCarriageSpeedType.Group ||
                //          rightItem.ItemViewModel.ItemType == Data.PatternData.Tables.TableItemCarriageSpeedType.GroupSpeed))
                //         return LeftItemToUpper;
                //
                //     // Built-in entries go ahead of user entries; within the same kind, order is by
                //     // index.
                //     if (leftItem.ItemViewModel.IsFirmware)
                //     {
                //         if (!rightItem.ItemViewModel.IsFirmware)
                //             return LeftItemToLower;
                //
                //         return (int)((leftItem.SortIndexForWorkWithGroup * (decimal)TableCustomSort.SubSubPower) -
                //                 (rightItem.SortIndexForWorkWithGroup * (decimal)TableCustomSort.SubSubPower));
                //     }
                //
                //     if (rightItem.ItemViewModel.IsFirmware)
                //         return LeftItemToUpper;
                //
                //     return (int)((leftItem.SortIndexForWorkWithGroup * (decimal)TableCustomSort.SubSubPower) -
                //                     (rightItem.SortIndexForWorkWithGroup * (decimal)TableCustomSort.SubSubPower));
                // Unlisted item types compare as equal to everything.
                default:
                    return 0;
            }
        }
    }

}
