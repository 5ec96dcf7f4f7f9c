/*
 * Gives WPF code-behind and a controller for a configuration view. The two user controls only
 * expose their DataContext as a ConfigurationViewModel. ConfigurationController creates one
 * ConfigurationControl up front and, in Init, builds the view model from the pattern project's
 * pattern collection and binds it to that view. Init must run before Cleanup, which calls into the
 * view model without a null check.
 */
using System.Windows;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Controls;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.PatternProject;
using static Phx.Components.ViewModelFactory.ViewModel;

namespace Phx.Components.UI.VmControls.Pattern.Configuration
{
    public partial class ConfigurationControl : UserControlBase
    {
        public ConfigurationControl() => this.InitializeComponent();

        public ConfigurationViewModel ViewModel
        {
            // Yields null when DataContext is unset or of another type, since `as` does not throw.
            get => DataContext as ConfigurationViewModel;
        }
    }

    public partial class ConfigurationControlForTemplateEditor : UserControlBase
    {
        public ConfigurationControlForTemplateEditor() => this.InitializeComponent();

        public ConfigurationViewModel ViewModel
        {
            get => this.DataContext as ConfigurationViewModel;
        }
    }

    public class ConfigurationController
    {
        /// <summary>
        /// Created once in the constructor, so every Init call rebinds this same control instance.
        /// </summary>
        private readonly ConfigurationControl view = null;
        private ConfigurationViewModel viewModel = null;

        public ConfigurationController() => this.view = new ConfigurationControl();

        public ConfigurationViewModel ViewModel => viewModel;

        /// <summary>
        /// Stays null until Init has assigned a view model.
        /// </summary>
        public IConfigurationData CurrentConfigurationData => viewModel?.CurrentConfigData;

        public FrameworkElement View => this.view;

        public void Cleanup() => viewModel.Cleanup();

        public void Init(IPatternProjectData patternProjectData)
        {
            // The factory maps the project data to its view model, and only that view model's
            // pattern collection is passed on.
            var patternCollectionVm = Phx.Components.ViewModelFactory.ViewModel.Factory.GetPatternProjectDataViewModel(patternProjectData);
            viewModel = new ConfigurationViewModel(patternCollectionVm.PatternCollectionViewModel);
            // After this, ConfigurationControl.ViewModel returns the new view model; a repeated
            // Init replaces it.
            this.view.DataContext = this.viewModel;
        }
    }
}
