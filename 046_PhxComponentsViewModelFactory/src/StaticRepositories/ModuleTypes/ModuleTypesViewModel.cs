/*
 * Builds the full list of module-type items once, in the constructor, so a list bound to it offers
 * every ModuleTypes member.
 */
namespace Phx.Components.ViewModelFactory.StaticRepositories.ModuleTypes
{
    using Phx.Components.Data.PatternData.KnittingElements;
    using Phx.Components.UI.BasicControls.BaseClasses;
    using Phx.Components.ViewModelFactory.Base;

    public class ModuleTypesViewModel : StaticRepository<IModuleTypesItemViewModel, Phx.Components.Data.PatternData.KnittingElements.ModuleTypes>, IModuleTypesViewModel
    {
        public ModuleTypesViewModel()
        {
            this.InternalItems = new AsyncObservableCollection<IModuleTypesItemViewModel>();

            // Enum.GetValues returns the members ordered by their underlying values, so the list
            // follows the enum's numeric order rather than its declaration order.
            foreach (Phx.Components.Data.PatternData.KnittingElements.ModuleTypes type in
                     System.Enum.GetValues(typeof(Phx.Components.Data.PatternData.KnittingElements.ModuleTypes)))
            {
                this.InternalItems.Add(this.CreateNewItem(type));
            }
        }

        internal sealed override IModuleTypesItemViewModel CreateNewItem(Phx.Components.Data.PatternData.KnittingElements.ModuleTypes value)
        {
            return new ModuleTypesItemViewModel(value);
        }

        /// <summary>
        /// Nothing extra is set up here; the item list is complete once the constructor ends.
        /// </summary>
        protected override void SetBaseInformation()
        {
            return;
        }
    }
}
