/*
 * Serves the stitch length correction sub-tab, which has no table and only chooses its title from
 * machine and pattern state. At construction it subscribes to the machine data's MachineExchanged
 * event and computes two flags, IsNprVisible and IsNpskVisible; each later exchange computes them
 * again. The flags choose one of three translation keys for Name. Cleanup must be called to remove
 * the subscription, because the event handler keeps this view model reachable from the machine
 * data view model.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.SubContainer
{
    public class StitchLengthCorrectionSubContainerViewModel : ContainerViewModelBase<StitchLengthSubTab>
    {
        /// <summary>
        /// Backing fields for the two visibility flags; both stay false until UpdateVisibility
        /// assigns them.
        /// </summary>
        private Boolean isNprVisible;
        private Boolean isNpskVisible;
        public override Int32 SortIndex => (Int32)ContainerValue;

        public StitchLengthCorrectionSubContainerViewModel(StitchLengthContainerViewModel stitchLengthContainerViewModel)
            : base(StitchLengthSubTab.Correction)
        {
            StitchLengthContainerViewModel = stitchLengthContainerViewModel;
            // This goes through PatternProjectDataViewModel, which reads
            // StitchLengthContainerViewModel, so the assignment above must come first or this line
            // throws.
            PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineExchanged += OnMachineExchanged;
            DataContract = null;
            // Sets the first flags and title; UpdateVisibility returns without setting Name when
            // there is no current pattern, when the editor is the template editor, or when the
            // pattern has no configuration data.
            UpdateVisibility();
        }

        /// <summary>
        /// Read through the parent chain on each access, not cached, so it always reflects the
        /// project the setup editor currently holds.
        /// </summary>
        public IPatternProjectDataViewModel PatternProjectDataViewModel =>
            StitchLengthContainerViewModel.SetupEditorViewModel.PatternProjectDataViewModel;

        public Boolean IsNpskVisible
        {
            get => isNpskVisible;
            set
            {
                // Skips the notification when the value is unchanged, so reassigning an equal flag
                // in UpdateVisibility raises no property change.
                if (IsNpskVisible == value)
                {
                    return;
                }

                isNpskVisible = value;
                OnAutoPropertyChanged();
            }
        }

        public Boolean IsNprVisible
        {
            get => isNprVisible;
            set
            {
                if (IsNprVisible == value)
                {
                    return;
                }

                isNprVisible = value;
                OnAutoPropertyChanged();
            }
        }

        public StitchLengthContainerViewModel StitchLengthContainerViewModel { get; }
        public override IDataContract DataContract { get; }

        /// <summary>
        /// Npr takes priority: with both flags true the title uses the NPR key, so the NPS key is
        /// shown only when IsNprVisible is false and IsNpskVisible is true.
        /// </summary>
        public override void ChangeLanguage()
        {
            if (IsNprVisible)
            {
                Name = Translation["SetupData_StitchLengthContainer_Correction_With_NPR"].ToString();
            }
            else if (IsNpskVisible)
            {
                Name = Translation["SetupData_StitchLengthContainer_Correction_NPS"].ToString();
            }
            else
            {
                Name = Translation["SetupData_StitchLengthContainer_Correction"].ToString();
            }
        }

        /// <summary>
        /// With no table on this tab, no hot key is handled and the preview key events are ignored.
        /// </summary>
        public override Boolean HandleHotKey(KeyEventArgs e) => false;

        public override void HandlePreviewKeyUp(KeyEventArgs e)
        {
        }

        public override void HandlePreviewKeyDown(KeyEventArgs e)
        {
        }

        /// <summary>
        /// Detaches the handler added in the constructor; after this, machine exchanges no longer
        /// change the flags or the title.
        /// </summary>
        public override void Cleanup() => PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineExchanged -= OnMachineExchanged;

        /// <summary>
        /// Nothing to commit because this tab shows no grid.
        /// </summary>
        internal override void CommitTableEditBeforeClose()
        {
        }

        /// <summary>
        /// Any machine exchange recomputes the flags, whatever the sender or arguments.
        /// </summary>
        private void OnMachineExchanged(Object sender, EventArgs e) => UpdateVisibility();

        /// <summary>
        /// Recomputes both flags from the current machine, then calls ChangeLanguage so that Name
        /// matches them. Example: second stitch length on, tandem available but not enabled, gives
        /// IsNprVisible false, IsNpskVisible true, and the NPS correction title.
        /// </summary>
        private void UpdateVisibility()
        {
            // Each of the three guards leaves the flags and the title unchanged: no current
            // pattern, use inside the template editor, or a pattern without configuration data.
            if (StitchLengthContainerViewModel.SetupEditorViewModel.CurrentSinglePatternDataViewModel == null)
            {
                return;
            }

            if (StitchLengthContainerViewModel.SetupEditorViewModel.IsUsedInTemplateEditor)
            {
                return;
            }

            if (StitchLengthContainerViewModel.SetupEditorViewModel.CurrentSinglePatternDataViewModel.ConfigurationDataViewModel == null)
            {
                return;
            }

            // Gathers the pattern's non-inherited configuration properties into a list once, ready
            // for the Contains checks below.
            var properties = StitchLengthContainerViewModel.SetupEditorViewModel.CurrentSinglePatternDataViewModel.ConfigurationDataViewModel.ConfigurationData.GetNoneInheritProperties().ToList();
            var npProperties = new ConfigurationProperties[] { /* other version: ConfigurationProperties.StitchLengthNpStVector, ConfigurationProperties.StitchLengthNpStCorrectionMax, ConfigurationProperties.StitchLengthNpStHoldPointMultiplicatorStL2, ConfigurationProperties.StitchLengthNpStHoldPointMultiplicatorStL3 */ };
            // var npsk = ConfigurationProperties.StitchLengthNpsStFutureUsage20; (other version)
            var isNprVisible = false;
            var isNpSkVisible = false;

            // A machine system with a second stitch length turns on the Npsk flag.
            if (PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineSystemViewModel.IsSecondStitchLength)
            {
                isNpSkVisible = true;
            }

            // The tandem must be both available and enabled to turn on the Npr flag; being
            // available alone is not enough.
            if (PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineTandemViewModel.IsAvailable &&
                PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineTandemViewModel.IsEnabled)
            {
                isNprVisible = true;
            }

            foreach (var property in npProperties)
            {
                if (properties.Contains(property))
                {
                    isNprVisible = true;
                    break;
                }
            }

            if (false /* other version: properties.Contains(npsk) */)
            {
                isNpSkVisible = true;
            }

            // Assigned through the properties so that bindings are notified only for flags whose
            // value actually changed.
            IsNprVisible = isNprVisible;
            IsNpskVisible = isNpSkVisible;

            // The title is refreshed last, after both flags hold their new values, because
            // ChangeLanguage reads them.
            ChangeLanguage();
        }
    }
}
