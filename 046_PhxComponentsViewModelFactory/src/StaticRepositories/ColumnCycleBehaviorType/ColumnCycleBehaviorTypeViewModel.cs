/*
 * Lists every column cycle behaviour as a selectable item. It enumerates the enum once at
 * construction and creates each item through CreateNewItem.
 */
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ColumnCycleBehaviorType
{
    public class ColumnCycleBehaviorTypeViewModel : StaticRepository<IColumnCycleBehaviorTypeItemViewModel, Phx.Components.Data.PatternData.Tables.ColumnCycleBehaviorType>, IColumnCycleBehaviorTypeViewModel
    {
        public ColumnCycleBehaviorTypeViewModel()
        {
            InternalItems = new AsyncObservableCollection<IColumnCycleBehaviorTypeItemViewModel>();

            // Adds one item per enum member, in the order Enum.GetValues gives them. A member
            // added later also needs a case in the item's switch to get its own text.
            foreach (var columnCycleBehavior in System.Enum.GetValues(typeof(Phx.Components.Data.PatternData.Tables.ColumnCycleBehaviorType)))
                InternalItems.Add(this.CreateNewItem((Phx.Components.Data.PatternData.Tables.ColumnCycleBehaviorType)columnCycleBehavior));

            return;
        }

        internal override sealed IColumnCycleBehaviorTypeItemViewModel CreateNewItem(Phx.Components.Data.PatternData.Tables.ColumnCycleBehaviorType value)
            => new ColumnCycleBehaviorTypeItemViewModel(value);

        protected override void SetBaseInformation()
        {
        }
    }
}
