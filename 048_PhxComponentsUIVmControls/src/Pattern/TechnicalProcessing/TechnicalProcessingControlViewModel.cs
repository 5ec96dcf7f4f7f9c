using Phx.Components.Technic;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.VmControls.Pattern.TechnicalProcessing
{
    /// <summary>
    /// Content of the technical processing tool window: the workflow engine of the pattern project
    /// the main window shows, whose process units the control lists.
    /// </summary>
    public class TechnicalProcessingControlViewModel : ToolWindowContentViewModelBase
    {
        public TechnicalProcessingControlViewModel(IPatternProjectDataViewModel patternProjectDataViewModel)
        {
            // The engine is taken from the factory, as every other workflow run takes it.
            this.TechnicalProcessingEngine = DependencyInjectionFactory.GetInstance<ITechnicalProcessing>();
            this.TechnicalProcessingEngine.PatternData = patternProjectDataViewModel.PatternProjectData;
        }

        public ITechnicalProcessing TechnicalProcessingEngine { get; }

        /// <summary>
        /// Removes the selected process unit (the engine's current one) from the workflow.
        /// </summary>
        public void DeleteProcessUnit()
        {
            IProcessUnitItemWrapper unit = this.TechnicalProcessingEngine.CurrentProcessUnit;
            if (unit != null)
            {
                this.TechnicalProcessingEngine.RemoveProcessUnit(unit);
            }
        }
    }
}
