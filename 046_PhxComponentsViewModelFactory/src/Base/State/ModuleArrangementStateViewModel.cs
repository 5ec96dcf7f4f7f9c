/*
 * Holds a module arrangement's state for the UI and keeps a reference to the arrangement that owns
 * it, from which the document title takes its name.
 */
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.PatternProject.KnittingArrangeElementCollection;
using Phx.Components.Infrastructure;

namespace Phx.Components.ViewModelFactory.Base.State;

public class ModuleArrangementStateViewModel : StateBaseViewModel, IModuleArrangementStateViewModel
{
    public ModuleArrangementStateViewModel(
        ModuleArrangementLocalViewModel parentViewModel,
        IModuleArrangementStateData stateData) : base(stateData)
    {
        // Set once in the constructor; the title reads it on every access.
        ParentViewModel = parentViewModel;
    }
    public ModuleArrangementLocalViewModel ParentViewModel { get; }
    public string DocumentTitle => $"{ParentViewModel.Name} [{Needles} x {Rows}]";

}
