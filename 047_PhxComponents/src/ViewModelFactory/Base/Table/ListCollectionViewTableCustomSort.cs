/*
 * Orders table item view models so that every firmware item comes before every non-firmware item.
 * Items within each of the two sets are ordered by SortIndex, ascending. As a non-generic
 * IComparer, it receives plain objects.
 */
using System.Collections;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;

namespace Phx.Components.ViewModelFactory.Base.Table
{
    /// <summary>
    /// Custom <see cref="IComparer"/> for items of type <typeparamref name="TItemViewModel"/>
    /// </summary>
    public class ListCollectionViewTableCustomSort<TItemViewModel> : IComparer where TItemViewModel : ITableItemRefParameterBaseViewModel
    {
        private const int LeftItemToUpper = 1;
        private const int LeftItemToLower = -1;

        /// <summary>
        /// Compares two items of type <typeparamref name="TItemViewModel"/>
        /// </summary>
        public int Compare(object? x, object? y)
        {
            // If either argument is null or not a TItemViewModel, the pair counts as equal.
            if (x is TItemViewModel && y is TItemViewModel dataY)
            {
                var dataX = (TItemViewModel) x;

                int sortX = dataX.SortIndex;
                int sortY = dataY.SortIndex;

                if (dataX.IsFirmware)
                {
                    if (!dataY.IsFirmware)
                    {
                        // Firmware x against non-firmware y gives a negative result, so x goes
                        // first whatever the SortIndex values are.
                        return LeftItemToLower;
                    }

                    // Within the same set the difference decides; for example SortIndex 3 against
                    // 7 gives -4, so x goes first.
                    return sortX - sortY;
                }


                if (dataY.IsFirmware)
                {
                    return LeftItemToUpper;
                }

                return sortX - sortY;
            }

            return 0;
        }
    }
}
