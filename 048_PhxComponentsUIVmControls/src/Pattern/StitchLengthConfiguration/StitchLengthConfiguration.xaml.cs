/*
 * Hosts the stitch length setup tool window. StitchLengthConfigurationViewModel creates its own
 * view, binds the view to itself and builds view models for the stitch length table, the stitch
 * length group table and, when the project has a pattern collection, a correction panel.
 * StitchLengthCorrectionViewModel follows the current single pattern and the machine. After a
 * machine exchange it decides whether the NPR and NPSK defaults are shown and picks the matching
 * translated panel name. Cleanup on the tool window view model cascades to each child view model
 * it created and then releases the view.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Readonly;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.Tables.StitchLength;
using Phx.Components.UI.VmControls.Common.Tables.StitchLengthGroup;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Configuration;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.UI.VmControls.Pattern.StitchLengthConfiguration {
    /// <summary>
    /// Interaction logic for StitchLengthConfiguration.xaml
    /// </summary>
    public partial class StitchLengthConfiguration : UserControlBase {
        public StitchLengthConfiguration() {
            InitializeComponent();
        }
    }

    /// <summary>
    /// Each instance owns one view, created in the constructor; View returns null after Cleanup.
    /// </summary>
    public class StitchLengthConfigurationViewModel : ToolWindowContentViewModelBase {
        #region Fields

        StitchLengthConfiguration view;

        #endregion

        #region Properties

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public TableStitchLengthControlViewModel TableStitchLengthControlViewModel { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public TableStitchLengthGroupControlViewModel TableStitchLengthGroupControlViewModel { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public StitchLengthCorrectionViewModel StitchLengthCorrectionViewModel { get; set; }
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
        public StitchLengthConfigurationViewModel(IPatternProjectDataViewModel patternProjectDataViewModel) {
            // The view is created first, but DataContext is set only after all child view models
            // exist, so bindings first evaluate against finished properties.
            this.view = new StitchLengthConfiguration();

            this.PatternProjectDataViewModel = patternProjectDataViewModel;

            // The correction view model dereferences PatternCollectionViewModel in its
            // constructor, so it is created only when one exists and otherwise stays null.
            if(this.PatternProjectDataViewModel.PatternCollectionViewModel != null) {
                this.StitchLengthCorrectionViewModel = new StitchLengthCorrectionViewModel(this.PatternProjectDataViewModel);
            }

            this.TableStitchLengthControlViewModel = new TableStitchLengthControlViewModel(this.PatternProjectDataViewModel.TableStitchLengthViewModel);
            this.TableStitchLengthGroupControlViewModel = new TableStitchLengthGroupControlViewModel(this.PatternProjectDataViewModel.TableStitchLengthGroupViewModel);

            this.view.DataContext = this;
        }

        #endregion

        #region Overrides of ToolWindowContentViewModelBase

        public override bool HandleHotKey(KeyEventArgs e) {
            HotkeyActions action = HotkeyConfiguration.GetHotKeyAction(this, e);

            // Help is passed to the stitch length table's own hotkey handling and reported as
            // handled whatever that call returns. Every other action goes to the base class.
            if(action == HotkeyActions.Help) {
                this.TableStitchLengthControlViewModel.HandleHotKey(e);
                return true;
            }

            return base.HandleHotKey(e);
        }

        /// <summary>
        /// Children are cleaned up before the view reference is dropped and before base.Cleanup.
        /// The correction view model needs the null check because it exists only if a pattern
        /// collection was present at construction.
        /// </summary>
        public override void Cleanup() {

            this.TableStitchLengthControlViewModel.Cleanup();
            this.TableStitchLengthGroupControlViewModel.Cleanup();
            if (this.StitchLengthCorrectionViewModel != null) {
                this.StitchLengthCorrectionViewModel.Cleanup();
            }

            this.view = null;
            base.Cleanup();
        }

        #endregion

        #endregion

        #endregion
    }
    
    /// <summary>
    /// Backs the correction panel. DataContract is the collection-wide configuration data fixed at
    /// construction, while CurrentConfigurationDataViewModel follows whichever single pattern is
    /// current.
    /// </summary>
    public class StitchLengthCorrectionViewModel : BindingBase {
        #region Fields
        private bool isNprVisible;
        private bool isNpskVisible;
        #endregion

        #region Constructor

        /// <inheritdoc />
        public StitchLengthCorrectionViewModel(IPatternProjectDataViewModel patternProjectDataViewModel) {
            this.PatternProjectDataViewModel = patternProjectDataViewModel;

            // Both subscriptions are removed in Cleanup; until then the event sources hold a
            // reference to this object.
            this.PatternProjectDataViewModel.PatternCollectionViewModel.CurrentSinglePatternChanged += this.OnCurrentSinglePatternChanged;
            this.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineExchanged += this.OnMachineExchanged;
            this.DataContract = this.PatternProjectDataViewModel.PatternCollectionViewModel.ConfigurationDataViewModel.ConfigurationData;
        }

        private void OnMachineExchanged(object sender, EventArgs e) {
            this.UpdateVisibility();
        }

        #endregion

        #region Properties

        public IPatternProjectDataViewModel PatternProjectDataViewModel { get; set; }

        /// <summary>
        /// Computed on each read and null when there is no pattern collection or no current single
        /// pattern. Lacking a backing field, it relies on OnCurrentSinglePatternChanged for
        /// notification.
        /// </summary>
        public ISinglePatternDataViewModel CurrentSinglePatternDataViewModel => this.PatternProjectDataViewModel.PatternCollectionViewModel?.CurrentSinglePatternDataViewModel;

        public IConfigurationDataViewModel CurrentConfigurationDataViewModel => this.CurrentSinglePatternDataViewModel?.ConfigurationDataViewModel;

        /// <summary>
        /// Gets or sets a value indicating whether the default value for
        /// <see cref="Data.PatternData.Config.ConfigurationProperties.WmNpSk" /> should be shown.
        /// </summary>
        public bool IsNpskVisible {
            get {
                return this.isNpskVisible;
            }
            set {
                if (this.IsNpskVisible != value) {
                    this.isNpskVisible = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the default value for
        /// <see cref="Data.PatternData.Config.ConfigurationProperties.WmNpr" /> should be shown.
        /// </summary>
        public bool IsNprVisible {
            get {
                return this.isNprVisible;
            }
            set {
                if (this.IsNprVisible != value) {
                    this.isNprVisible = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Gets the <see cref="IDataContract" />.
        /// </summary>
        public IDataContract DataContract { get; }

        public string Name { get; set; }

        #endregion

        #region Member functions

        #region Event handling

        /// <summary>
        /// Raises notifications for both derived properties so bindings re-read them. The
        /// visibility flags are not recomputed here.
        /// </summary>
        private void OnCurrentSinglePatternChanged(object sender, System.EventArgs<ISinglePatternDataViewModel> e) {
            this.OnPropertyChanged(() => this.CurrentConfigurationDataViewModel);
            this.OnPropertyChanged(() => this.CurrentSinglePatternDataViewModel);
        }

        #endregion

        #region Public functions

        public void OnLanguageChange() {
            // Name depends on IsNprVisible, which is why UpdateVisibility calls this after setting
            // the flags.
            this.Name = this.IsNprVisible

                            ? this.Translation["SetupData_StitchLengthContainer_Correction_With_NPR"].ToString()

                            : this.Translation["SetupData_StitchLengthContainer_Correction"].ToString();
        }
        /// <summary>
        /// Assumes the pattern collection and machine view models are still the instances
        /// subscribed to in the constructor.
        /// </summary>
        public void Cleanup() {
            this.PatternProjectDataViewModel.PatternCollectionViewModel.CurrentSinglePatternChanged -= this.OnCurrentSinglePatternChanged;
            this.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineExchanged -= this.OnMachineExchanged;
        }

        #endregion

        #region Private functions

        /// <summary>
        /// Called only from OnMachineExchanged, so both flags keep their default false until the
        /// first machine exchange. Returns without changes when no current configuration exists.
        /// </summary>
        private void UpdateVisibility() {
            if (this.CurrentConfigurationDataViewModel == null) {
                return;
            }

            // Properties set on the current pattern's own configuration rather than inherited; any
            // listed NPR property found here forces NPR on.
            var usedProperties = this.CurrentConfigurationDataViewModel.ConfigurationData.GetNoneInheritProperties().ToList();
            // var npskProperties = Data.PatternData.Config.ConfigurationProperties.WmNpSk; (other version: no such property here)
            var nprProperties = new Data.PatternData.Config.ConfigurationProperties[] {
                                          // other version (no such properties here): Data.PatternData.Config.ConfigurationProperties.ConvNpOffset, Data.PatternData.Config.ConfigurationProperties.ConvNp, Data.PatternData.Config.ConfigurationProperties.TandemNpOffset,
                                          // Data.PatternData.Config.ConfigurationProperties.TandemNp
                                      };

            // NPSK follows the machine system's second stitch length setting.
            bool showNpsk = false;
            if (this.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineSystemViewModel.IsSecondStitchLength) {
                // StitchLength correction should load as second and NPR should as first as default
                showNpsk = true;
            }
            bool showNpr = false;
            // NPR needs the tandem unit both available and enabled. For example, available but
            // disabled leaves it false unless a listed property is set locally.
            if (this.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineTandemViewModel.IsAvailable && this.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineTandemViewModel.IsEnabled) {
                showNpr = true;
            }

            foreach (var nProp in nprProperties) {
                if (usedProperties.Contains(nProp)) {
                    showNpr = true;
                    break;
                }
            }

            if (false /* other version: usedProperties.Contains(npskProperties) (no such property here) */) {
                showNpsk = true;
            }

            // The setters raise notifications only on an actual change.
            this.IsNprVisible = showNpr;
            this.IsNpskVisible = showNpsk;

            // Update the translated name after the visibility changed
            this.OnLanguageChange();
        }
        #endregion

        #endregion
    }
}
