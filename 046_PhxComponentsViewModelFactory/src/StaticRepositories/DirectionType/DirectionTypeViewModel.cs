/*
 * Offers the three directions as items and also a filtered view that leaves out Undefined. Both
 * share the same item objects.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using System.ComponentModel;
using System.Windows.Data;

namespace Phx.Components.ViewModelFactory.StaticRepositories.DirectionType
{
    public class DirectionTypeViewModel : StaticRepository<IDirectionTypeItemViewModel, Phx.Components.Data.PatternData.Tables.DirectionType?>, IDirectionTypeViewModel
    {
        public DirectionTypeViewModel()
        {
            // The order of this list, Left, Right, Undefined, is the order shown in both the full
            // list and the filtered view.
            var items = new AsyncObservableCollection<IDirectionTypeItemViewModel>()
            {
                this.CreateNewItem(Phx.Components.Data.PatternData.Tables.DirectionType.Left),
                this.CreateNewItem(Phx.Components.Data.PatternData.Tables.DirectionType.Right),
                this.CreateNewItem(Phx.Components.Data.PatternData.Tables.DirectionType.Undefined),
            };

            this.InternalItems = items;

            // A separate view is used, so its filter does not hide Undefined from other bindings
            // to InternalItems.
            this.ItemsWithoutUndefined = new CollectionViewSource { Source = this.InternalItems }.View;
            this.ItemsWithoutUndefined.Filter = ItemsFilter;
        }

        /// <summary>
        /// Holds Left and Right only. Binding here shows no Undefined choice.
        /// </summary>
        public ICollectionView ItemsWithoutUndefined { get; }

        protected override void SetBaseInformation()
        {
        }

        /// <summary>
        /// value.Value throws InvalidOperationException if a null direction is passed.
        /// </summary>
        internal override sealed IDirectionTypeItemViewModel CreateNewItem(Phx.Components.Data.PatternData.Tables.DirectionType? value)
            => new DirectionTypeItemViewModel(value.Value);

        /// <summary>
        /// Keeps an object only if it is a direction item whose value isn't Undefined. Any other
        /// object is filtered out.
        /// </summary>
        private bool ItemsFilter(object item)
        {
            if (item is IDirectionTypeItemViewModel directionTypeItem)
            {
                return directionTypeItem.Value != Phx.Components.Data.PatternData.Tables.DirectionType.Undefined;
            }

            return false;
        }
    }
}
