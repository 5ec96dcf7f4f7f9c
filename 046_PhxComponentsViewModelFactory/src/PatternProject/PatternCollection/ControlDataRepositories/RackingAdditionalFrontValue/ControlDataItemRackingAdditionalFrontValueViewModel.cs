using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using System;
using System.Globalization;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingAdditionalFrontValue
{
	/// <inheritdoc cref="IControlDataItemRackingAdditionalFrontValueViewModel"/>
	public class ControlDataItemRackingAdditionalFrontValueViewModel : ControlDataRepositoryItem<IControlDataRackingAdditionalFrontValueRw>, IControlDataItemRackingAdditionalFrontValueViewModel
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ControlDataItemRackingAdditionalFrontValueViewModel"/> class.
		/// </summary>
		public ControlDataItemRackingAdditionalFrontValueViewModel(IControlDataRackingAdditionalFrontValueRw controlData)
			: base(controlData)
		{
			// The indicator text and colour are set before the display text, and the display text
			// is built from the same value.
			SetLanguageDependentProperties();
			SetFixedProperties();
			SetDisplayTextWithValue();
		}

		/// <inheritdoc/>
		public sbyte ValueRangeMinimum => ValueRanges.Cd_RackingAdditionalFrontValue_MinValue;

		/// <inheritdoc/>
		public sbyte ValueRangeMaximum => ValueRanges.Cd_RackingAdditionalFrontValue_MaxValue;

		/// <inheritdoc/>
		public sbyte? Value
		{
			get => ControlData.Value;
			set
			{
				// A null value is ignored, so the stored value and the display stay as they are.
				if (value is null)
				{
					return;
				}

				// Convert to int to circumvent problems with (>sbyte.MaxValue) result of interpolation
				if ((int?)Value != value)
				{
					// The cast cannot fail here because a null value has already returned. Only
					// the display text is refreshed at this point.
					ControlData.SetValue((sbyte)value);
					SetDisplayTextWithValue();
					OnAutoPropertyChanged(nameof(Value));
				}
			}
		}

		/// <inheritdoc/>
		protected sealed override void SetLanguageDependentProperties()
		{
			if (Value != null)
			{
				// A negative offset shows as "L" plus its size, a positive one as "R", and zero as
				// just the digit. For example -3 gives "L3", 2 gives "R2" and 0 gives "0". The
				// invariant culture keeps the digits the same in every UI language.
				IndicatorText = $"{(Value < 0 ? "L" : Value > 0 ? "R" : string.Empty)}{Math.Abs((sbyte)Value).ToString(CultureInfo.InvariantCulture)}";
			}
		}

		/// <inheritdoc/>
		protected sealed override void SetFixedProperties()
		{
			if (Value != null)
			{
				// The colour table is looked up with the signed value itself, so it needs an entry
				// for every value from the minimum to the maximum, including negative ones.
				IndicatorColor = ApplicationSettings.DefaultColors.Racking[(sbyte)Value];
			}
		}

		/// <summary>
		/// Sets the display text where the value is included to reflect the displayed indicator text.
		/// </summary>
		private void SetDisplayTextWithValue()
		{
			if (Value != null)
			{
				// This uses the same L/R sign convention as the indicator text, so the display
				// text matches the indicator.
				DisplayTextWithValue = $"{Translation["ViewModelFactory_ControlDataRacking_RepositoryItemDisplayTextRacking"]} {(Value < 0 ? "L" : Value > 0 ? "R" : string.Empty)}{Math.Abs((sbyte)Value)}";
			}
		}
	}
}
