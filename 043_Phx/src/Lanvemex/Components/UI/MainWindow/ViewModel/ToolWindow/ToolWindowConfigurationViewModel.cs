using System;
using System.Windows.Input;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Pattern.Configuration;
using Phx.Components.UI.VmControls.Pattern.Configuration.Sections;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow
{
    /// <summary>
    /// Unlike the generic tool windows, this one holds its configuration view model itself and
    /// creates it on first use through the factory function.
    /// </summary>
    public class ToolWindowConfigurationViewModel : ToolWindowViewModelBase, IToolWindowConfigurationViewModel, IDocumentChangedInterest
    {
        private readonly Func<ConfigurationViewModel> getViewModelFunction;

        /// <summary>
        /// The real view model
        /// </summary>
        private ConfigurationViewModel viewModel;

        /// <summary> Standard constructor </summary>
        /// <param name="mainWindowViewModel"> The main window view model. </param>
        /// <param name="configurationViewModel"> The configuration view model. </param>
        public ToolWindowConfigurationViewModel(MainWindowViewModelBase mainWindowViewModel, Func<ConfigurationViewModel> configurationViewModel)
            : base(mainWindowViewModel, ToolWindowType.Configuration)
        {
            this.getViewModelFunction = configurationViewModel;
        }

        /// <summary>
        /// Gets the view model.
        /// </summary>
        public ConfigurationViewModel ViewModel
        {
            get
            {
                // Lazy creation: the factory runs only once while the field stays null, and a null
                // factory leaves ViewModel null.
                if (this.viewModel == null && this.getViewModelFunction != null)
                {
                    this.viewModel = this.getViewModelFunction();
                }

                return this.viewModel;
            }
            // Setting null makes the next read build a new instance through the factory.
            set
            {
                this.viewModel = value;
            }
        }

        /// <summary>
        /// Documents the changed.
        /// </summary>
        /// <param name="newDocumentWindowBaseViewModel"> The new document window base view model. </param>
        public void DocumentChanged(IDocumentWindowViewModelBase newDocumentWindowBaseViewModel) { }

        /// <summary>
        /// Gets the the current configuration
        /// </summary>
        public IConfigurationData CurrentConfigurationData => ((SectionViewModelBase)this.ViewModel.CombClampPageViewModel).ConfigurationData;

        /// <summary>
        /// Updates the configuration.
        /// </summary>
        /// <param name="newConfig">The new config.</param>
        public void UpdateConfiguration(IConfigurationData newConfig)
        {
            this.ViewModel.UpdateConfiguration(newConfig, false);
        }

        /// <inheritdoc />
        public ViewModelBase GetViewModel()
        {
            return this.ViewModel;
        }

        /// <summary>
        /// The view model, the tool window is bound to
        /// </summary>
        public override BindingBase ContentViewModel => this.ViewModel;

        /// <summary>
        /// Change to the previously saved interface language.
        /// </summary>
        public override void ChangeLanguage()
        {
            // Uses the field, not the property, so a language change never creates the view model;
            // a view model that was never built has no texts to refresh.
            this.viewModel?.OnLanguageChanged();
            base.ChangeLanguage();
        }

        /// <summary>
        /// Handles the given hotkey event.
        /// Returns true, if the event was handled.
        /// </summary>
        /// <param name="e"> Event arguments. </param>
        public override bool HandleHotKey(KeyEventArgs e)
        {
            // forward hotkey to content view model 
            return this.viewModel.HandleHotKey(e);
        }

        /// <summary> Do something after the tool window is opened </summary>
        public override void OnOpened()
        {
            // With the pattern selection visible, the collection's current single pattern is
            // preselected; otherwise the selection is cleared so no stale pattern carries over.
            if (this.ViewModel.IsPatternSelectionControlVisible)
            {
                ISinglePatternDataViewModel preselectPattern = this.ViewModel.PatternCollectionViewModel.CurrentSinglePatternDataViewModel;
                this.ViewModel.SelectedSinglePatternDataViewModel = preselectPattern;
            }
            else
            {
                this.ViewModel.SelectedSinglePatternDataViewModel = null;
            }

            // The selection is set before the base open handling runs.
            base.OnOpened();
        }

        /// <summary>
        /// This function is called, if a snapshot is saved. This allows to
        /// save UI-settings like the view.
        /// Indirectly called by saving a snapshot or project.
        /// </summary>
        public override void SaveLayout()
        {
            // Uses the field so saving a layout never builds a view model only to save its
            // settings.
            this.viewModel?.SaveUiSettings();
            base.SaveLayout();
        }
    }
}
