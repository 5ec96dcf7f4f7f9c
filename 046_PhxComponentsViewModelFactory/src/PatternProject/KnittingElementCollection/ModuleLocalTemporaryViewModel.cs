/*
 * Wraps one module held in edit mode as a module view model, supplying its data through the
 * ModuleData override.
 */
using Phx.Components.Data.PatternData.KnittingElements;

namespace Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection
{
    /// <summary>
    /// On Demand Wrapper for ModuleData
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{DebuggerDisplay}")]
    public class ModuleLocalTemporaryViewModel : ModuleLocalViewModel, IModuleLocalTemporaryViewModel
    {
        public override IModuleData ModuleData { get; }

        public ModuleLocalTemporaryViewModel(ModuleCollectionViewModel parentViewModel, IModuleData editableModuleData) : base(parentViewModel)
        {
            ModuleData = editableModuleData;
            // Runs after ModuleData is assigned, because the base constructor executes before this
            // body, when the data is not yet set.
            this.InitInternal();
        }

        public string DebuggerDisplay => $"{nameof(ModuleLocalTemporaryViewModel)} {Name} \t {nameof(Key)} : {Key.Key}";
    }
}
