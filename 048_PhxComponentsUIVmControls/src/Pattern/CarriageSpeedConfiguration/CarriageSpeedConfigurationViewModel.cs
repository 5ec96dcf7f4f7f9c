/*
 * Builds the carriage-speed tool window: the view model creates its own view, builds child view
 * models from the shared pattern project data, and then makes itself the view's data context. The
 * correction child is created only when the project has a pattern collection, which is why Cleanup
 * checks it for null. The table child is created in every case and is cleaned up first.
 */
using System.Windows;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.Tables.CarriageSpeed;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.VmControls.Pattern.CarriageSpeedConfiguration
{
    /// <summary>
    /// CarriageSpeedConfigurationViewModel
    /// </summary>
    public class CarriageSpeedConfigurationViewModel : ToolWindowContentViewModelBase
    {
        private CarriageSpeedConfiguration? view;

        public FrameworkElement View
        {
            get { return this.view!; }
        }

        public CarriageSpeedConfigurationViewModel(IPatternProjectDataViewModel patternProjectDataViewModel)
        {
            this.view = new CarriageSpeedConfiguration();

            this.PatternProjectDataViewModel = patternProjectDataViewModel;

            if (this.PatternProjectDataViewModel.PatternCollectionViewModel != null)
            {
                this.CarriageSpeedCorrectionViewModel = new CarriageSpeedCorrectionViewModel(this.PatternProjectDataViewModel);
            }
            this.TableCarriageSpeedControlViewModel = new TableCarriageSpeedControlViewModel(this.PatternProjectDataViewModel.TableCarriageSpeedViewModel);

            // This runs last so bindings first read the child view models after they are assigned.
            // The properties are plain auto-properties and raise no change notification.
            this.view.DataContext = this;
        }

        public override void Cleanup()
        {
            this.TableCarriageSpeedControlViewModel.Cleanup();
            if (this.CarriageSpeedCorrectionViewModel != null)
                this.CarriageSpeedCorrectionViewModel.Cleanup();
            view = null;
            base.Cleanup();
        }

        public TableCarriageSpeedControlViewModel TableCarriageSpeedControlViewModel { get; set; }

        public CarriageSpeedCorrectionViewModel CarriageSpeedCorrectionViewModel { get; set; }

        public IPatternProjectDataViewModel PatternProjectDataViewModel { get; set; }
    }
}
