using System;
using System.Globalization;
using System.Windows.Media;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Translation;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingRearValue
{
	/// <summary>Represents the view model for one item of the <see cref="IControlDataRackingRearValueViewModel"/> item.</summary>
	public class ControlDataItemRackingRearValueViewModel : ControlDataRepositoryItem<IControlDataRackingRearValueRw>, IControlDataItemRackingRearValueViewModel
	{
		#region Initialization

		/// <summary>Initializes a new instance of the <see cref="ControlDataItemRackingRearValueViewModel"/> <br/>
		/// class using the provided <see cref="IControlDataRackingRearValueRw"/> interface, <br/>
		/// and maps from the interface to the corresponding properties of the current class.</summary>
		/// <param name="controlData">The instance of the <see cref="IControlDataRackingRearValueRw"/> interface.</param>
		public ControlDataItemRackingRearValueViewModel(IControlDataRackingRearValueRw controlData)
			: base(controlData)
		{
			// IndicatorText is first cleared and set by SetLanguageDependentProperties;
			// SetFixedProperties must run after it so that its "?" for an unknown item is not
			// overwritten.
			SetLanguageDependentProperties();
			SetFixedProperties();
			SetDisplayTextWithValue();
		}

		#endregion

		#region Forwards To Model (Writable)

		/// <summary>Update or Get (IsUnknown) from the <see cref="ControlData"/> property.</summary>
		public bool IsUnknown
		{
			get
			{
				return ControlData.IsUnknown;
			}
			set
			{
				// Only a real change is written and raised, so re-selecting the same item neither
				// touches the model nor notifies bindings.
				if (ControlData.IsUnknown != value)
				{
					ControlData.IsUnknown = value;
					OnAutoPropertyChanged(nameof(IsUnknown));
				}
			}
		}

		/// <summary>Update or Get (Value) from the <see cref="ControlData"/> property.</summary>
		public sbyte? Value
		{
			get
			{
				return ControlData.Value;
			}
			set
			{
				// Null is ignored rather than written, so the model value can be replaced but
				// never cleared through this setter.
				if (value != null)
				{
					// Both sides are lifted to int? so that null and a number compare as unequal
					// and an unset model still takes the first value.
					if ((int?)ControlData.Value != (int?)value)
					{
						ControlData.SetValue((sbyte)value);
						OnAutoPropertyChanged(nameof(Value));

						// Here the fixed properties run before the language-dependent ones, which
						// clears IndicatorText again; the "?" for an unknown item is therefore not
						// restored by a value change.
						SetFixedProperties();
						SetLanguageDependentProperties();
						SetDisplayTextWithValue();
					}
				}
			}
		}

		/// <summary>Gets the minimum allowed numeric value.</summary>
		public sbyte ValueRangeMinimum => ValueRanges.Cd_RackingRearValue_MinValue;

		/// <summary>Gets the maximum allowed numeric value.</summary>
		public sbyte ValueRangeMaximum => ValueRanges.Cd_RackingRearValue_MaxValue;

		/// <summary>Update or Get (RackingMaxInstruction) from the <see cref="ControlData"/> property.</summary>
		public RackingMax? RackingMaxInstruction
		{
			get
			{
				return ControlData.RackingMaxInstruction;
			}
			set
			{
				if (value != null)
				{
					if (ControlData.RackingMaxInstruction != value)
					{
						ControlData.SetRackingMaxInstruction((RackingMax)value);
						OnAutoPropertyChanged(nameof(RackingMaxInstruction));
					}
				}
			}
		}

		/// <summary>Update or Get (RackingRelationInstruction) from the <see cref="ControlData"/> property.</summary>
		public RackingRelation? RackingRelationInstruction
		{
			get
			{
				return ControlData.RackingRelationInstruction;
			}
			set
			{
				if (value != null)
				{
					if (ControlData.RackingRelationInstruction != value)
					{
						ControlData.SetRackingRelationInstruction((RackingRelation)value);
						OnAutoPropertyChanged(nameof(RackingRelationInstruction));
					}
				}
			}
		}

		#endregion

		#region Internal

		/// <summary>Sets the non-translatable properties if the corresponding properties from the underlying data model has been changed.</summary>
		protected sealed override void SetFixedProperties()
		{
			// Reset first so an item that matches none of the branches below ends up transparent
			// instead of keeping an earlier colour.
			IndicatorColor = Colors.Transparent;

			if (RackingMaxInstruction == RackingMax.Off)
			{
				if (Value != null)
				{
					// The colour table is indexed by the signed value itself, so it must hold an
					// entry for every value from the minimum to the maximum, negative ones
					// included.
					IndicatorColor = ApplicationSettings.DefaultColors.Racking[(sbyte)Value];
					return;
				}
			}

			// Reached also when the instruction is NoInstruction but Value is null, so the unknown
			// marker wins over a missing value.
			if (IsUnknown)
			{
				IndicatorText = "?";
				IndicatorColor = Colors.WhiteSmoke;
				return;
			}

			if (RackingMaxInstruction != null)
			{
				IndicatorColor = Colors.White;
			}
		}

		/// <summary>Sets the translatable properties if the corresponding properties from the underlying data model has been changed.</summary>
		protected sealed override void SetLanguageDependentProperties()
		{
			// Cleared every time so that a max or unknown item does not keep a number text from
			// before; DisplayText is not cleared and keeps its old text when no branch sets it.
			IndicatorText = string.Empty;

			// Look for instructions for rack
			if (RackingMaxInstruction == RackingMax.Off)
			{
				// Display instruction
				if (Value != null)
				{
					// Absolute values show a side letter and no letter for zero, e.g. -3 gives
					// "L3" and 0 gives "0"; relative values show an arrow, e.g. 2 gives ">2" and 0
					// gives "<>0".
					var rearTrackLateralInstruction =
						RackingRelationInstruction == RackingRelation.Absolute
							? (Value < 0 ? "L" : (Value > 0 ? "R" : string.Empty))
							: (Value < 0 ? "<" : (Value > 0 ? ">" : "<>"));

					var rearTrackLateralValue =
						Math.Abs((int)Value)
							.ToString(CultureInfo.InvariantCulture);

					IndicatorText =
						rearTrackLateralInstruction + rearTrackLateralValue;

					DisplayText = IndicatorText;
				}
			}
			else
			{
				// Display row instructions
				if (IsUnknown)
				{
					DisplayText = $"{TranslationManager.Translation["View_ContextMenu_MenuItemRackingRearValueKeepValue"]}";
				}
				else
				{
					// Look for instructions to max
					if (RackingMaxInstruction != null)
					{
						// Any instruction other than RAddMost, LAddMost included, falls into the
						// left variant.
						this.IndicatorText = (RackingMaxInstruction == RackingMax.RMax ? ">>R" : "L<<");
						this.DisplayText = (RackingMaxInstruction == RackingMax.RMax ? "R max" : "L max");
					}
				}
			}
		}

		/// <summary>
		/// Sets the displayed value with text and value if the corresponding properties from the underlying data model has been changed.
		/// </summary>
		private void SetDisplayTextWithValue()
		{
			// Built the same way as the indicator text but without translation, so this text stays
			// the same when the language changes.
			DisplayTextWithValue = string.Empty;

			// Look for instructions for rack
			if (RackingMaxInstruction == RackingMax.Off)
			{
				// Display instruction
				if (Value != null)
				{
					var rearTrackLateralInstruction =
						RackingRelationInstruction == RackingRelation.Absolute
							? (Value < 0 ? "L" : (Value > 0 ? "R" : string.Empty))
							: (Value < 0 ? "<" : (Value > 0 ? ">" : "<>"));

					var rearTrackLateralValue = Math.Abs((int)Value);

					DisplayTextWithValue = $"{rearTrackLateralInstruction}{rearTrackLateralValue}";
					return;
				}
			}

			// Displays text
			if (IsUnknown)
			{
				// The appended "(?)" keeps the unknown item apart from a plain keep-value label in
				// lists that show this text.
				DisplayTextWithValue = $"{TranslationManager.Translation["View_ContextMenu_MenuItemRackingRearValueKeepValue"]} (?)";
			}
			else
			{
				// Seek instruction to max
				if (RackingMaxInstruction != null)
				{
					DisplayTextWithValue = (RackingMaxInstruction == RackingMax.RMax ? "R max" : "L max");
				}
			}
		}

		#endregion
	}
}
