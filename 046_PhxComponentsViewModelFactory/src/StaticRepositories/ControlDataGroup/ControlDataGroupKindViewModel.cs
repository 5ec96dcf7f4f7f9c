/*
 * Lists every control-data group kind as a selector item. It enumerates the enum at construction,
 * and each item picks its own colour and tooltip text.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ControlDataGroup
{
    public class ControlDataGroupKindViewModel : StaticRepository<IControlDataGroupKindItemViewModel, ViewModelFactory.Base.ControlDataGroupKind>, IControlDataGroupKindViewModel
    {
        public ControlDataGroupKindViewModel()
        {
            this.InternalItems = new AsyncObservableCollection<IControlDataGroupKindItemViewModel>();

            // One item per enum member, in Enum.GetValues order. Members with no case in the item
            // class get a transparent colour and no text.
            foreach (var item in System.Enum.GetValues(typeof(ViewModelFactory.Base.ControlDataGroupKind)))
                this.InternalItems.Add(CreateNewItem((ViewModelFactory.Base.ControlDataGroupKind)item));

            return;
        }

        protected override void SetBaseInformation()
        {
        }

        internal override sealed IControlDataGroupKindItemViewModel CreateNewItem(ViewModelFactory.Base.ControlDataGroupKind controlDataGroupKind)
            => new ControlDataGroupKindItemViewModel(controlDataGroupKind);
    }
}
