/*
 * Wraps one comb control-data model for display and editing in a repository list. The constructor
 * and both setters run the same refresh chain: SetLanguageDependentProperties picks the translated
 * name from the instruction, SetFixedProperties picks the indicator text, color and value from the
 * instruction and top position, and SetDisplayTextWithValue builds the value text. Every read goes
 * straight to ControlData, so the view model keeps no copy of the values. A setter writes the
 * model first, then refreshes, then raises change notification.
 */
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using System.Collections.Generic;
using System.Windows.Media;

#nullable enable
namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Comb
{
    /// <summary>
    /// ViewModel to display whatever type of <see cref="Data.PatternData.State.IControlDataCombRw"/> is passed.
    /// </summary>
    public class ControlDataItemCombViewModel : ControlDataRepositoryItem<IControlDataCombRw>, IControlDataItemCombViewModel
    {
        public ControlDataItemCombViewModel(IControlDataCombRw controlData) : base(controlData)
        {
            // Each of the three steps reads only the model, never the output of another step.
            SetLanguageDependentProperties();
            SetFixedProperties();
            SetDisplayTextWithValue();
        }

        /// <summary>
        /// Property that represents the comb top position value of the item.
        /// </summary>
        public sbyte? TopPosition
        {
            get => ControlData.TopPosition;
            set
            {
                // A null value is ignored, so the top position cannot be cleared through this
                // property. The check also makes the sbyte cast below safe.
                if (value == null)
                    return;

                // The model is written only on a real change. For example, setting 2 when the
                // model already holds 2 does no write, no refresh and no notification.
                if (ControlData.TopPosition != value)
                {
                    ControlData.SetTopPosition((sbyte)value);
                    // The indicator and the value text both depend on the top position.
                    SetFixedProperties();
                    SetDisplayTextWithValue();
                    OnAutoPropertyChanged();
                }
            }
        }

        public sbyte ValueRangeMinimumTopPosition => ValueRanges.Cd_Comb_TopPosition_MinValue;
        public sbyte ValueRangeMaximumTopPosition => ValueRanges.Cd_Comb_TopPosition_MaxValue;

        public IEnumerable<sbyte> PossibleValues
        {
            get
            {
                // Yields every sbyte from the minimum to the maximum inclusive. It runs lazily and
                // is computed again on each enumeration.
                for (sbyte i = ValueRanges.Cd_Comb_TopPosition_MinValue; i <= ValueRanges.Cd_Comb_TopPosition_MaxValue; i++)
                    yield return i;
            }
        }

        public CombInstruction? CombInstruction
        {
            get => ControlData.CombInstruction;
            set
            {
                if (value == null)
                    return;

                if (ControlData.CombInstruction != value)
                {
                    ControlData.SetCombInstruction((CombInstruction)value);
                    // Changing the instruction rebuilds the display text, the indicator and the value text.
                    SetLanguageDependentProperties();
                    SetFixedProperties();
                    SetDisplayTextWithValue();
                    OnAutoPropertyChanged();
                }
            }
        }

        protected sealed override void SetFixedProperties()
        {
            // A null instruction, or any instruction not listed here, falls through to the neutral
            // "-" on white after the switch.
            switch (CombInstruction)
            {
                case Phx.Components.Data.PatternData.State.CombInstruction.Top:
                    IndicatorText = "=-=";
                    IndicatorColor = Color.FromRgb(0xF7, 0xFF, 0x0D);
                    IndicatorValue = string.Empty;
                    return;

                case Phx.Components.Data.PatternData.State.CombInstruction.WaitPosition:
                    IndicatorText = "=^=";
                    // The sign of the top position picks the symbol: 3 gives "=^+=", -2 gives
                    // "=^-=", and 0 or null keep "=^=". A comparison with a null nullable is
                    // always false.
                    if (TopPosition > 0)
                        IndicatorText = "=^+=";
                    else if (TopPosition < 0)
                        IndicatorText = "=^-=";
                    IndicatorColor = Color.FromArgb(0xFF, 0x98, 0xF4, 0x98);
                    // Nullable ToString gives an empty string when there is no value and "3" for
                    // 3.
                    IndicatorValue = TopPosition.ToString();
                    return;

                case Phx.Components.Data.PatternData.State.CombInstruction.Open:
                    IndicatorText = "=O=";
                    IndicatorColor = Color.FromRgb(0xFF, 0x96, 0x96);
                    IndicatorValue = string.Empty;
                    return;
            }
            IndicatorText = "-";
            IndicatorColor = Colors.White;
            IndicatorValue = string.Empty;
        }

        protected sealed override void SetLanguageDependentProperties()
        {
            string text = string.Empty;
            // Each listed instruction selects a translation key by its member name. Any other
            // value leaves the key as string.Empty before the lookup.
            switch (CombInstruction)
            {
                case Phx.Components.Data.PatternData.State.CombInstruction.Top:
                    text = nameof(Translation.ViewModelFactory_ControlDataComb_RepositoryItemDisplayTextPositionWait);
                    break;
                case Phx.Components.Data.PatternData.State.CombInstruction.WaitPosition:
                    text = nameof(Translation.ViewModelFactory_ControlDataComb_RepositoryItemDisplayTextPositionTop0);
                    break;
                case Phx.Components.Data.PatternData.State.CombInstruction.Open:
                    text = nameof(Translation.ViewModelFactory_ControlDataComb_RepositoryItemDisplayTextPositionOpen);
                    break;
            }
            DisplayText = Translation[text].ToString();
        }

        private void SetDisplayTextWithValue()
        {
            var text = string.Empty;

            // Only WaitPosition with a nonzero top position gets value text. For example, -2
            // selects the deeper key and passes -2 as the single format argument. Every other case
            // ends with an empty DisplayTextWithValue.
            if (CombInstruction == Phx.Components.Data.PatternData.State.CombInstruction.WaitPosition)
            {
                if (TopPosition > 0)
                    text = nameof(Translation.ViewModelFactory_ControlDataComb_RepositoryItemDisplayTextPositionTopHigher);
                else if (TopPosition < 0)
                    text = nameof(Translation.ViewModelFactory_ControlDataComb_RepositoryItemDisplayTextPositionTopDeeper);
            }

            DisplayTextWithValue = !string.IsNullOrEmpty(text)
                            ? string.Format(Translation[text].ToString(), TopPosition)
                            : text;
        }
    }
}
