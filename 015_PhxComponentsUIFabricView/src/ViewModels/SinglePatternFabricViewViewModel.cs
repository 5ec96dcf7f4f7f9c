/*
 * Abstract base for fabric views that show one pattern. It stores the pattern's state data and its
 * data view model, and reaches the pattern project view model through the order and
 * pattern-collection view models, so all of these must be set when the constructor runs.
 * FabricViewCpp is retyped to the single-pattern native interface.
 */
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.UI.FabricView.ViewModels
{
    public abstract class SinglePatternFabricViewViewModel : FabricViewViewModelBase
    {
        protected SinglePatternFabricViewViewModel(ISinglePatternStateDataBase stateData,   ISinglePatternDataViewModel singlePatternDataViewModel)
        {
            this.StateData = stateData;
            this.PatternProjectDataViewModel = singlePatternDataViewModel.OrderDataViewModel.PatternCollectionViewModel.PatternProjectDataViewModel;
            this.SinglePatternDataViewModel = singlePatternDataViewModel;
        }

        public new ISinglePatternFabricViewCppBase FabricViewCpp
        {
            // The getter casts, so subclasses must assign an ISinglePatternFabricViewCppBase.
            get => (ISinglePatternFabricViewCppBase)base.FabricViewCpp;
            set => base.FabricViewCpp = value;
        }

        public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }
        public ISinglePatternDataViewModel SinglePatternDataViewModel { get; }

        public ISinglePatternStateDataBase StateData { get; }
    }
}
