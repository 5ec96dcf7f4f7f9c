/*
 * A display item for the machine-slow indicator. The constructor sets a default colour from the
 * application's default colours, a translated label looked up by resource key, and a fixed short
 * indicator text, and IsSlow starts false. Each setter stores a new value only when it differs
 * from the current one and then raises a property-changed notification, so bindings refresh only
 * on real changes.
 */
using System.Windows.Media;
using static Phx.Components.Infrastructure.ApplicationSettings;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Common.Tables.KnittingRange
{
    public class MachineSlowControlDataItemWrapperViewModel : BindingBase
    {
        private bool isSlow;
        private string indicatorText;
        private string displayText;
        private Color indicatorColor;

        public MachineSlowControlDataItemWrapperViewModel()
        {
            IndicatorColor = DefaultColors.ColorMachineSlow;
            // The translation is read and converted to a string once, at construction, so the
            // label keeps that text until DisplayText is set again.
            DisplayText = Translation["SymbolView_MenuItem_CdMachineSlow"].ToString();
            IndicatorText = "ML";
        }

        public bool IsSlow
        {
            get => isSlow;
            set
            {
                if (value == isSlow) return;
                isSlow = value;
                OnPropertyChanged(() => IsSlow);
            }
        }

        public string DisplayText
        {
            get => displayText;
            set
            {
                if (DisplayText != value)
                {
                    displayText = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public string IndicatorText
        {
            get => indicatorText;
            set
            {
                if (IndicatorText != value)
                {
                    indicatorText = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public Color IndicatorColor
        {
            get => indicatorColor;
            set
            {
                // Colours are compared by value with Equals, so assigning an identical colour
                // raises no notification.
                if (value.Equals(indicatorColor)) return;
                indicatorColor = value;
                OnPropertyChanged(() => IndicatorColor);
            }
        }
    }
}
