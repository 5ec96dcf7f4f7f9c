/*
 * Lists every colour definition mode as a selectable item. It walks the enum at construction and
 * builds each item through CreateNewItem.
 */
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ColorDefinitionMode
{
    public class ColorDefinitionModeViewModel : StaticRepository<IColorDefinitionModeItemViewModel, Phx.Components.Data.PatternData.Yarn.ColorDefinitionMode>, IColorDefinitionModeViewModel
    {
        public ColorDefinitionModeViewModel()
        {
            InternalItems = new AsyncObservableCollection<IColorDefinitionModeItemViewModel>();

            // Adds one item per enum member, in the order Enum.GetValues returns them, which is by
            // underlying value. New enum members are added without changes here.
            foreach (var ColorDefinitionMode in System.Enum.GetValues(typeof(Phx.Components.Data.PatternData.Yarn.ColorDefinitionMode)))
                InternalItems.Add(CreateNewItem((Phx.Components.Data.PatternData.Yarn.ColorDefinitionMode)ColorDefinitionMode));

            return;
        }

        /// <summary>
        /// Every call returns a new item for the given mode.
        /// </summary>
        internal override sealed IColorDefinitionModeItemViewModel CreateNewItem(Phx.Components.Data.PatternData.Yarn.ColorDefinitionMode value)
            => new ColorDefinitionModeItemViewModel(value);

        protected override void SetBaseInformation()
        {
            DisplayName = this.Translation[string.Empty].ToString();
        }
    }
}
