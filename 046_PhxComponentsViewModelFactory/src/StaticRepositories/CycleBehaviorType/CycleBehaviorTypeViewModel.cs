/*
 * Lists every cycle behaviour type as a selectable item, including Empty. The enum is enumerated
 * once at construction, and CreateNewItem builds each item.
 */
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.ViewModelFactory.StaticRepositories.CycleBehaviorType
{
    public class CycleBehaviorTypeViewModel : StaticRepository<ICycleBehaviorTypeItemViewModel, Phx.Components.Data.PatternData.Tables.CycleBehaviorType>, ICycleBehaviorTypeViewModel
    {
        public CycleBehaviorTypeViewModel()
        {
            InternalItems = new AsyncObservableCollection<ICycleBehaviorTypeItemViewModel>();

            // Adds one item per member, in Enum.GetValues order, so Empty is offered like any
            // other choice.
            foreach (var CycleBehaviorType in System.Enum.GetValues(typeof(Phx.Components.Data.PatternData.Tables.CycleBehaviorType)))
                InternalItems.Add(CreateNewItem((Phx.Components.Data.PatternData.Tables.CycleBehaviorType)CycleBehaviorType));

            return;
        }

        internal override sealed ICycleBehaviorTypeItemViewModel CreateNewItem(Phx.Components.Data.PatternData.Tables.CycleBehaviorType value)
            => new CycleBehaviorTypeItemViewModel(value);

        protected override void SetBaseInformation()
        {
        }
    }
}
