/*
 * Wraps one S presser-foot control data item for display and editing, deriving both its indicator
 * and its translated display text from the instruction stored in the control data. The constructor
 * fills the display text first and then the indicator text and color. Later edits go through
 * PresserFootSInstruction, which writes the new instruction into the control data and raises a
 * change notification.
 */
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.PresserFoot
{
	/// <inheritdoc cref="IControlDataItemPresserFootSViewModel"/>
	public class ControlDataItemPresserFootSViewModel : ControlDataRepositoryItem<IControlDataPresserFootSRw>, IControlDataItemPresserFootSViewModel
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ControlDataItemPresserFootSViewModel"/> class.
		/// </summary>
		public ControlDataItemPresserFootSViewModel(IControlDataPresserFootSRw controlData)
			: base(controlData)
		{
			// Both calls read only ControlData.PresserFootInstruction, so an item built around
			// control data with any instruction is fully labelled once construction ends.
			SetLanguageDependentProperties();
			SetFixedProperties();
		}

		/// <inheritdoc/>
		public PresserFootS? PresserFootSInstruction
		{
			get => ControlData.PresserFootInstruction;
			set
			{
				// A null value is ignored, so this property can never clear an instruction that is
				// already stored.
				if (value is null)
				{
					return;
				}

				// Assigning the instruction that is already stored writes nothing and raises no
				// notification.
				if (ControlData.PresserFootInstruction != value)
				{
					ControlData.SetPresserFootInstruction((PresserFootS)value);
					OnAutoPropertyChanged(nameof(PresserFootSInstruction));
				}
			}
		}

		/// <inheritdoc/>
		protected sealed override void SetFixedProperties()
		{
			// Each known instruction gets its own one-character indicator and color: TypeSOn shows
			// "1", the knitting-row variant "S", and the transfer-row variant "U".
			switch (ControlData.PresserFootInstruction)
			{
				case PresserFootS.TypeSOn:
					IndicatorText = "1";
					IndicatorColor = ApplicationSettings.DefaultColors.ColorPresserFootTypeSOn;
					break;

				case PresserFootS.TypeSOnInKnittingRow:
					IndicatorText = "S";
					IndicatorColor = ApplicationSettings.DefaultColors.ColorPresserFootTypeSOnWhenKnittingRow;
					break;

				case PresserFootS.TypeSOnInTransferRow:
					IndicatorText = "U";
					IndicatorColor = ApplicationSettings.DefaultColors.ColorPresserFootTypeSOnWhenTransferRow;
					break;

				// Any other value, including no instruction at all, falls back to "-" with the
				// default presser-foot color.
				default:
					IndicatorText = "-";
					IndicatorColor = ApplicationSettings.DefaultColors.ColorPresserFootDefault;
					break;
			}
		}

		/// <inheritdoc/>
		protected sealed override void SetLanguageDependentProperties()
		{
			var presserFootSTranslationId = string.Empty;

			// Only these three instructions choose a translation id; any other instruction leaves
			// the id unchanged.
			switch (ControlData.PresserFootInstruction)
			{
				case PresserFootS.TypeSOn:
					presserFootSTranslationId = "SymbolView_MenuItem_CdPresserFootOn";
					break;

				case PresserFootS.TypeSOnInKnittingRow:
					presserFootSTranslationId = "SymbolView_MenuItem_CdPresserFootOnWithKnitting";
					break;

				case PresserFootS.TypeSOnInTransferRow:
					presserFootSTranslationId = "SymbolView_MenuItem_CdPresserFootOnWithTransfer";
					break;
			}

			DisplayText = Translation[presserFootSTranslationId].ToString();
		}
	}
}
