/*
 * Hosts the take-down setup tool window. TakeDownConfigurationViewModel creates and binds its own
 * view and builds view models for the main and auxiliary take-down tables and, when the project
 * has a pattern collection, a correction panel. The Help hotkey prepares local help and falls back
 * to the help index if opening a topic throws. TakeDownCorrectionViewModel tracks the current
 * single pattern, exposes the allowed WmKp and WmP limits for binding and sets a fixed translated
 * name. Cleanup cascades to each child view model it created, then releases the view.
 */
using System.Windows;
using System.Windows.Input;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Readonly;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Configuration;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.UI.VmControls.Pattern.TakeDownConfiguration {
    /// <summary>
    /// Interaction logic for TakeDownConfiguration.xaml
    /// </summary>
    public partial class TakeDownConfiguration : UserControlBase {
        public TakeDownConfiguration() {
            InitializeComponent();
        }
    }
    
    /// <summary>
    /// Owns one view created in the constructor; View returns null after Cleanup.
    /// </summary>
    public class TakeDownConfigurationViewModel : ToolWindowContentViewModelBase {
        #region Fields

        TakeDownConfiguration view;

        #endregion

        #region Properties

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public Common.Tables.TakeDownMain.TableTakeDownMainControlViewModel TableTakeDownMainControlViewModel { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public Common.Tables.TakeDownAuxiliary.TableTakeDownAuxiliaryControlViewModel TableTakeDownAuxiliaryControlViewModel { get; set; }
        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public TakeDownCorrectionViewModel TakeDownCorrectionViewModel { get; set; }
        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public IPatternProjectDataViewModel PatternProjectDataViewModel { get; set; }
        public FrameworkElement View {
            get { return this.view; }
        }

        #endregion

        #region Member functions

        #region Public functions

        #region Constructor

        /// <inheritdoc />
        public TakeDownConfigurationViewModel(IPatternProjectDataViewModel patternProjectDataViewModel) {
            this.view = new TakeDownConfiguration();

            this.PatternProjectDataViewModel = patternProjectDataViewModel;

            // TakeDownCorrectionViewModel reads PatternCollectionViewModel in its constructor, so
            // it is created only when one exists.
            if (this.PatternProjectDataViewModel.PatternCollectionViewModel != null) {
                this.TakeDownCorrectionViewModel = new TakeDownCorrectionViewModel(this.PatternProjectDataViewModel);
            }

            this.TableTakeDownMainControlViewModel = new Common.Tables.TakeDownMain.TableTakeDownMainControlViewModel(this.PatternProjectDataViewModel.TableTakeDownMainViewModel);
            this.TableTakeDownAuxiliaryControlViewModel = new Common.Tables.TakeDownAuxiliary.TableTakeDownAuxiliaryControlViewModel(this.PatternProjectDataViewModel.TableTakeDownAuxiliaryViewModel);

            // DataContext is set last so bindings first evaluate against the finished child view
            // models.
            this.view.DataContext = this;
        }

        #endregion

        #region Overrides of ToolWindowContentViewModelBase

        public override bool HandleHotKey(KeyEventArgs e) {
            HotkeyActions action = HotkeyConfiguration.GetHotKeyAction(this, e);

            // Help is handled here and reported as consumed. All other actions fall through to the
            // base class.
            switch (action) {
                case HotkeyActions.Help:
                    this.OnShowToolWindowHelpCommandExecute();

                    return true;
            }

            return base.HandleHotKey(e);
        }

        /// <summary>
        /// Cleans children first, the correction view model only if it was created, then drops the
        /// view reference before base cleanup.
        /// </summary>
        public override void Cleanup() {

            this.TableTakeDownMainControlViewModel.Cleanup();
            this.TableTakeDownAuxiliaryControlViewModel.Cleanup();
            if (this.TakeDownCorrectionViewModel != null) {
                this.TakeDownCorrectionViewModel.Cleanup();
            }

            this.view = null;
            base.Cleanup();
        }

        #endregion

        #endregion

        #region Private functions

        /// <summary>
        /// Local help is prepared before any topic is requested. Any exception while opening a
        /// topic is caught, and the help index is opened instead.
        /// </summary>
        private void OnShowToolWindowHelpCommandExecute() {
            var helpSystem = DependencyInjectionFactory.GetInstance<IHelpSystem>();
            helpSystem.PrepareLocalHelp();
            try {
                if (false /* other version: this.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.FlatProject (no such project kind here) */) {
                    ProcessStarter.StartBrowser(HelpUriBuilder.ToTopic(HelpTopicId.FlatTableTakeDown));
                }
                else if (false /* other version: this.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.CircularProject || this.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.RouteProject (no such project kinds here) */) {
                    ProcessStarter.StartBrowser(HelpUriBuilder.ToTopic(HelpTopicId.CircularTableTakeDown));
                }
            }
            catch {
                ProcessStarter.StartBrowser(HelpUriBuilder.ToTopic(HelpTopicId.Index));
            }
        }
        #endregion

        #endregion
    }

    
    public class TakeDownCorrectionViewModel : BindingBase {
        #region Constructor

        /// <inheritdoc />
        public TakeDownCorrectionViewModel(IPatternProjectDataViewModel patternProjectDataViewModel) {
            this.PatternProjectDataViewModel = patternProjectDataViewModel;

            this.PatternProjectDataViewModel.PatternCollectionViewModel.CurrentSinglePatternChanged += this.OnCurrentSinglePatternChanged;

            // Collection-wide configuration fixed at construction, unlike
            // CurrentConfigurationDataViewModel, which follows the current single pattern.
            this.DataContract = this.PatternProjectDataViewModel.PatternCollectionViewModel.ConfigurationDataViewModel.ConfigurationData;
        }

        #endregion

        #region Properties

        public IPatternProjectDataViewModel PatternProjectDataViewModel { get; set; }

        /// <summary>
        /// Null when there is no pattern collection or no current pattern; recomputed on every
        /// read.
        /// </summary>
        public ISinglePatternDataViewModel CurrentSinglePatternDataViewModel => this.PatternProjectDataViewModel.PatternCollectionViewModel?.CurrentSinglePatternDataViewModel;

        public IConfigurationDataViewModel CurrentConfigurationDataViewModel => this.CurrentSinglePatternDataViewModel?.ConfigurationDataViewModel;

        /// <summary>
        /// Gets the <see cref="IDataContract" />.
        /// </summary>
        public IDataContract DataContract { get; }

        /// <summary>
        /// These expose ValueRanges limits so views can bind the allowed range for the WmKp and WmP
        /// inputs directly.
        /// </summary>
        public short MaximumWmKp => ValueRanges.ConfigurationData_WmKP_MaxValue;

        public short MinimumWmKp => ValueRanges.ConfigurationData_WmKP_MinValue;

        public short MinimumWmP => ValueRanges.ConfigurationData_WmP_MinValue;

        public short MaximumWmP => ValueRanges.ConfigurationData_WmP_MaxValue;

        public string Name { get; set; }

        #endregion

        #region Member functions

        #region Event handling

        /// <summary>
        /// The derived properties have no backing field, so their notifications are raised here
        /// when the current pattern changes.
        /// </summary>
        private void OnCurrentSinglePatternChanged(object sender, System.EventArgs<ISinglePatternDataViewModel> e) {
            this.OnPropertyChanged(() => this.CurrentConfigurationDataViewModel);
            this.OnPropertyChanged(() => this.CurrentSinglePatternDataViewModel);
        }

        #endregion

        #region Public functions

        public void OnLanguageChange() {
            // The name uses one translation key and does not depend on any visibility flag.
            this.Name = this.Translation["SetupData_TakeDownContainer_Correction"].ToString();
        }

        public void Cleanup() {
            // Detaches from the same pattern collection view model subscribed to in the
            // constructor; until then the handler keeps this object referenced.
            this.PatternProjectDataViewModel.PatternCollectionViewModel.CurrentSinglePatternChanged -= this.OnCurrentSinglePatternChanged;
        }

        #endregion

        #endregion
    }
}
