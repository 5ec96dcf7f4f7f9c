/*
 * Orders stitch density wrappers for a sorted collection view: entries without a table item come
 * first, then default entries, then the rest by ascending MainIndex.
 */
using System.Collections;

namespace Phx.Components.UI.VmControls.Common.StitchDensitySelector
{
    public class StitchDensityCustomSorter : IComparer
    {
        /// <summary>
        /// Negative Compare result, so x sorts before y; LeftItemToLower is the positive opposite.
        /// </summary>
        const int LeftItemToUpper = -1;

        const int LeftItemToLower = 1;

        public int Compare(object x, object y)
        {
            var leftItem = x as StitchDensityItemWrapperViewModel;
            var rightItem = y as StitchDensityItemWrapperViewModel;

            // The as-casts give null for objects that are not wrappers, so those sort like
            // wrappers without a table item.
            if (leftItem?.TableItemStitchDensityViewModel == null)
            {
                return rightItem?.TableItemStitchDensityViewModel == null ? 0 : LeftItemToUpper;
            }
            if (rightItem?.TableItemStitchDensityViewModel == null)
            {
                return LeftItemToLower;
            }
            // A default item sorts first; a "create new" item on either side puts the left item
            // first, whichever side it is on.
            if (leftItem.IsDefaultValue || rightItem.IsDefaultValue) 
            {
                return leftItem.IsDefaultValue == rightItem.IsDefaultValue ? 0 : (leftItem.IsDefaultValue ? LeftItemToUpper : LeftItemToLower);
            }
            if (leftItem.IsCreateNewValue || rightItem.IsCreateNewValue)
            {
                return LeftItemToUpper;
            }
            // Ascending by MainIndex, e.g. 2 - 5 = -3 places the left item first.
            return leftItem.TableItemStitchDensityViewModel.MainIndex - rightItem.TableItemStitchDensityViewModel.MainIndex;
        }
    }
}
