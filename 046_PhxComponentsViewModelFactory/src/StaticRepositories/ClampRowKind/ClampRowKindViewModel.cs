/*
 * Holds the clamp-row choices offered in a selector, one item per choice, each built through
 * CreateNewItem.
 */
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ClampRowKind
{
    public class ClampRowKindViewModel : StaticRepository<IClampRowKindItemViewModel, Phx.Components.Data.PatternData.Tables.ClampRowKind>, IClampRowKindViewModel
    {
        public ClampRowKindViewModel()
        {
            // Only NoAction and ClampAfterDesignRows are listed. ClampAfterTechnicRows is handled
            // by the item class but has no entry here.
            var items = new AsyncObservableCollection<IClampRowKindItemViewModel>()
            {
                this.CreateNewItem(Phx.Components.Data.PatternData.Tables.ClampRowKind.NoAction),
                this.CreateNewItem(Phx.Components.Data.PatternData.Tables.ClampRowKind.ClampAfterDesignRows)
            };

            this.InternalItems = items;
        }

        /// <summary>
        /// Each call returns a new item. Two calls with the same value give two separate objects.
        /// </summary>
        internal override sealed IClampRowKindItemViewModel CreateNewItem(Phx.Components.Data.PatternData.Tables.ClampRowKind value)
                    => new ClampRowKindItemViewModel(value);

        protected override void SetBaseInformation()
        {
        }
    }
}
