using System;
using System.Globalization;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingAdditionalRearValue
{
	/// <summary>Represents the view model for one item of the <see cref="IControlDataItemRackingAdditionalRearValueViewModel"/> item.</summary>
	public class ControlDataItemRackingAdditionalRearValueViewModel : ControlDataRepositoryItem<IControlDataRackingAdditionalRearValueRw>, IControlDataItemRackingAdditionalRearValueViewModel
	{
		#region Initialization

		/// <summary>Initializes a new instance of the <see cref="ControlDataItemRackingAdditionalRearValueViewModel"/> <br/>
		/// class using the provided <see cref="IControlDataRackingAdditionalRearValueRw"/> interface, <br/>
		/// and maps from the interface to the corresponding properties of the current class.</summary>
		/// <param name="controlData">The instance of the <see cref="IControlDataRackingAdditionalRearValueRw"/> interface.</param>
		public ControlDataItemRackingAdditionalRearValueViewModel(IControlDataRackingAdditionalRearValueRw controlData)
			: base(controlData)
		{
			// The three text and colour setters each ignore a null Value and then leave the base
			// class defaults in place.
			SetLanguageDependentProperties();
			SetFixedProperties();
			SetDisplayTextWithValue();
		}

		#endregion

		#region Forwards To Model (Writable)

		/// <summary>Update or Get (Value) from the <see cref="ControlData"/> property.</summary>
		public sbyte? Value
		{
			get
			{
				return ControlData.Value;
			}
			set
			{
				if (value != null)
				{
					if (ControlData.Value != value)
					{
						// Only the display text with value is refreshed here; IndicatorText and
						// IndicatorColor keep the value the item was built with.
						ControlData.SetValue((sbyte)value);
						SetDisplayTextWithValue();
						OnAutoPropertyChanged(nameof(Value));
					}
				}
			}
		}

		/// <summary>Gets the minimum allowed numeric value.</summary>
		public sbyte ValueRangeMinimum => ValueRanges.Cd_RackingAdditionalRearValue_MinValue;

		/// <summary>Gets the maximum allowed numeric value.</summary>
		public sbyte ValueRangeMaximum => ValueRanges.Cd_RackingAdditionalRearValue_MaxValue;
		#endregion

		#region Internal

		/// <summary>
		/// Sets the translatable properties if the corresponding properties from the underlying data model has been changed.
		/// </summary>
		protected sealed override void SetLanguageDependentProperties()
		{
			if (Value != null)
			{
				// A negative value gets "L", a positive one "R" and zero no letter, e.g. -2 gives
				// "L2" and 0 gives "0".
				IndicatorText = string.Format("{0}{1}",
					(Value < 0 ? "L" : (Value > 0 ? "R" : string.Empty)),
					(Math.Abs((int)Value).ToString(CultureInfo.InvariantCulture)));
			}
		}

		/// <summary>
		/// Sets the non-translatable properties if the corresponding properties from the underlying data model has been changed.
		/// </summary>
		protected sealed override void SetFixedProperties()
		{
			if (Value != null)
			{
				// Uses the same colour table as the rear racking value, indexed by the signed
				// value, so that table must cover this range as well.
				IndicatorColor = ApplicationSettings.DefaultColors.Racking[(sbyte)Value];
			}
		}

		/// <summary>
		/// Sets the displayed value with text and value if the corresponding properties from the underlying data model has been changed.
		/// </summary>
		private void SetDisplayTextWithValue()
		{
			if (Value != null)
			{
				// The translated racking label comes first, then a space and the side and amount,
				// e.g. 3 gives the label followed by " R3".
				DisplayTextWithValue =
					string.Format("{0} {1}{2}",
						Translation["ViewModelFactory_ControlDataRacking_RepositoryItemDisplayTextRacking"],
						(Value < 0 ? "L" : (Value > 0 ? "R" : string.Empty)),
						(Math.Abs((int)Value)));
			}
		}

		#endregion
	}
}
