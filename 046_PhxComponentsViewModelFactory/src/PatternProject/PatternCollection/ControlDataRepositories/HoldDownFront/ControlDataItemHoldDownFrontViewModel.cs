/*
 * Shows one hold-down control-data value as "PSV" text, a number indicator and a color from the
 * application's default hold-down palette. All three are refreshed whenever the value changes.
 */
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;

#nullable enable
namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.HoldDownFront
{
    /// <summary>
    /// ViewModel to display whatever type of <see cref="Data.PatternData.State.IControlDataHoldDownFrontRw"/> is passed.
    /// </summary>
    public class ControlDataItemHoldDownFrontViewModel : ControlDataRepositoryItem<Data.PatternData.State.IControlDataHoldDownFrontRw>,
        IControlDataItemHoldDownFrontViewModel

    {
        public ControlDataItemHoldDownFrontViewModel(Data.PatternData.State.IControlDataHoldDownFrontRw controlData) : base(controlData)
        {
            SetDisplayTextWithValue();
        }

        protected sealed override void SetLanguageDependentProperties()
        {
            SetDisplayTextWithValue();
        }

        /// <summary>
        /// Empty, because the indicator text and color are set by SetDisplayTextWithValue.
        /// </summary>
        protected sealed override void SetFixedProperties()
        {
        }

        /// <summary>
        /// Property that represents the hold-down value of the item.
        /// </summary>
        public sbyte? Value
        {
            get => ControlData.Value;
            set
            {
                // A null value is ignored, and an unchanged value skips the write, the refresh and
                // the notification.
                if (value == null)
                    return;

                if (ControlData.Value != value)
                {
                    ControlData.SetValue((sbyte)value);
                    SetDisplayTextWithValue();
                    OnAutoPropertyChanged();
                }
            }
        }

        private void SetDisplayTextWithValue()
        {
            // Each of the three outputs is reset first, so a null value leaves empty text and a
            // transparent color. For example, -2 gives "PSV -2", indicator "-2" and the palette
            // entry for -2.
            DisplayTextWithValue = string.Empty;
            if (Value != null)
            {
                DisplayTextWithValue = $"PSV {Value}";
            }

            IndicatorText = string.Empty;
            if (Value != null)
            {
                // Invariant culture keeps the minus sign and digits independent of the UI culture.
                IndicatorText = Value.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }

            IndicatorColor = System.Windows.Media.Colors.Transparent;
            if (Value != null)
            {
                IndicatorColor = ApplicationSettings.DefaultColors.HoldDown[Value.Value];
            }
        }
    }
}
