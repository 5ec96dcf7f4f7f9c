using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.Helper;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.ViewModel;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;

namespace Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.YarnCarrierProperties
{
    /// <summary>
    /// The properties panel of the yarn carrier definition: the carrier of the selected slot, the
    /// data mode it is shown in and whether its technic colour presets are shown.
    /// </summary>
    public class YarnCarrierPropertiesViewModel : BindingBase, ICleanup
    {
        private ITableItemYcViewModel tableItemYcViewModel;
        private YarnCarriersDataMode yarnCarriersDataMode;
        private bool showTechnicColorPreset;

        public YarnCarrierPropertiesViewModel(YarnCarriersDataViewModel parentViewModel)
        {
            ParentViewModel = parentViewModel;
        }

        public YarnCarriersDataViewModel ParentViewModel { get; }

        /// <summary>
        /// The carrier whose properties are shown; null while no slot is selected.
        /// </summary>
        public ITableItemYcViewModel TableItemYcViewModel
        {
            get => tableItemYcViewModel;
            set
            {
                if (!ReferenceEquals(tableItemYcViewModel, value))
                {
                    tableItemYcViewModel = value;
                    OnAutoPropertyChanged();
                    OnPropertyChanged(() => ShowProperties);
                }
            }
        }

        /// <summary>
        /// The panel shows properties while a carrier is selected.
        /// </summary>
        public bool ShowProperties => TableItemYcViewModel != null;

        public YarnCarriersDataMode YarnCarriersDataMode
        {
            get => yarnCarriersDataMode;
            set
            {
                if (yarnCarriersDataMode != value)
                {
                    yarnCarriersDataMode = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool ShowTechnicColorPreset
        {
            get => showTechnicColorPreset;
            set
            {
                if (showTechnicColorPreset != value)
                {
                    showTechnicColorPreset = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public void Cleanup()
        {
            TableItemYcViewModel = null;
        }
    }
}
