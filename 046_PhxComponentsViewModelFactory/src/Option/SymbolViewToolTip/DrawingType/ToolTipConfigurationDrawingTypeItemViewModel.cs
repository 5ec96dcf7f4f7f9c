/*
 * Builds the display data for one drawing-type option of the symbol-view tool tip configuration.
 * The constructor stores the enum value and then fills two groups of properties from it. One group
 * holds the translated long and short texts. The other holds fixed indicator data, which is either
 * an icon resource pair or a literal indicator string. Both fill methods switch on Value, and a
 * value with no matching case leaves everything untouched except the long-text lookup.
 */
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.Option.SymbolViewToolTip.DrawingType
{
	public class ToolTipConfigurationDrawingTypeItemViewModel :  ToolTipRepositoryItem<ToolTipConfigurationDrawingType>, IToolTipConfigurationDrawingTypeItemViewModel
	{
		/// <summary>
		/// Value is assigned first because both fill methods switch on it. The two fill calls do
		/// not read each other's results, so their order does not change the outcome.
		/// </summary>
		public ToolTipConfigurationDrawingTypeItemViewModel(ToolTipConfigurationDrawingType toolTipConfigurationDrawingType)
		{
			Value = toolTipConfigurationDrawingType;

			SetLanguageDependentProperties();
			SetFixedProperties();
		}

		/// <summary>
		/// Both overrides are sealed, so no further subclass can replace what this constructor
		/// calls. Maps Value to two translation keys, one for DisplayText and one for
		/// ShortDisplayText. Because the keys are looked up through Translation on every run,
		/// calling the method again rereads both texts in the current language.
		/// </summary>
		protected override sealed void SetLanguageDependentProperties()
		{
			string text = string.Empty;
			string textIndicator = string.Empty;
			
			switch (Value)
			{
				// DrawingTool is the only case here whose short key equals its long key. Every
				// other case uses the long key followed by "_ShortText", so ThresholdNumeric, for
				// example, reads "ToolTipDrawingType_ThresholdNumeric_ShortText".
				case ToolTipConfigurationDrawingType.DrawingTool:
					text = "ToolTipDrawingType_DrawingTool";
					textIndicator = "ToolTipDrawingType_DrawingTool";
					break;
				case ToolTipConfigurationDrawingType.CurserPositionPatternRow:
					text = "ToolTipDrawingType_CurserPositionPatternRow";
					textIndicator = "ToolTipDrawingType_CurserPositionPatternRow_ShortText";
					break;
				case ToolTipConfigurationDrawingType.CurserPositionTechnicRow:
					text = "ToolTipDrawingType_CurserPositionTechnicRow";
					textIndicator = "ToolTipDrawingType_CurserPositionTechnicRow_ShortText";
					break;
				case ToolTipConfigurationDrawingType.CurserPositionNumeric:
					text = "ToolTipDrawingType_CurserPositionNumeric";
					textIndicator = "ToolTipDrawingType_CurserPositionNumeric_ShortText";
					break;
				case ToolTipConfigurationDrawingType.CurserPositionKnittingElementPatternRow:
					text = "ToolTipDrawingType_CurserPositionKnittingElementPatternRow";
					textIndicator = "ToolTipDrawingType_CurserPositionKnittingElementPatternRow_ShortText";
					break;
				case ToolTipConfigurationDrawingType.CurserPositionKnittingElementTechnicRow:
					text = "ToolTipDrawingType_CurserPositionKnittingElementTechnicRow";
					textIndicator = "ToolTipDrawingType_CurserPositionKnittingElementTechnicRow_ShortText";
					break;
				case ToolTipConfigurationDrawingType.NeedleBedCenterDistance:
					text = "ToolTipDrawingType_NeedleBedCenterDistance";
					textIndicator = "ToolTipDrawingType_NeedleBedCenterDistance_ShortText";
					break;
				case ToolTipConfigurationDrawingType.DrawingToolStartEndPositionStitch:
					text = "ToolTipDrawingType_DrawingToolStartEndPositionStitch";
					textIndicator = "ToolTipDrawingType_DrawingToolStartEndPositionStitch_ShortText";
					break;
				case ToolTipConfigurationDrawingType.DrawingToolStartEndPositionNumeric:
					text = "ToolTipDrawingType_DrawingToolStartEndPositionNumeric";
					textIndicator = "ToolTipDrawingType_DrawingToolStartEndPositionNumeric_ShortText";
					break;
				case ToolTipConfigurationDrawingType.DrawingToolLineLengthNumeric:
					text = "ToolTipDrawingType_DrawingToolLineLengthNumeric";
					textIndicator = "ToolTipDrawingType_DrawingToolLineLengthNumeric_ShortText";
					break;
				case ToolTipConfigurationDrawingType.DrawingToolSizeStitch:
					text = "ToolTipDrawingType_DrawingToolSizeStitch";
					textIndicator = "ToolTipDrawingType_DrawingToolSizeStitch_ShortText";
					break;
				case ToolTipConfigurationDrawingType.DrawingToolSizeNumeric:
					text = "ToolTipDrawingType_DrawingToolSizeNumeric";
					textIndicator = "ToolTipDrawingType_DrawingToolSizeNumeric_ShortText";
					break;
				case ToolTipConfigurationDrawingType.DrawingToolSizeKnittingElementCount:
					text = "ToolTipDrawingType_DrawingToolSizeKnittingElementCount";
					textIndicator = "ToolTipDrawingType_DrawingToolSizeKnittingElementCount_ShortText";
					break;
				case ToolTipConfigurationDrawingType.EchoDistanceStitch:
					text = "ToolTipDrawingType_EchoDistanceStitch";
					textIndicator = "ToolTipDrawingType_EchoDistanceStitch_ShortText";
					break;
				case ToolTipConfigurationDrawingType.EchoDistanceNumeric:
					text = "ToolTipDrawingType_EchoDistanceNumeric";
					textIndicator = "ToolTipDrawingType_EchoDistanceNumeric_ShortText";
					break;
				case ToolTipConfigurationDrawingType.SelectionDistanceStitch:
					text = "ToolTipDrawingType_SelectionDistanceStitch";
					textIndicator = "ToolTipDrawingType_SelectionDistanceStitch_ShortText";
					break;
				case ToolTipConfigurationDrawingType.SelectionDistanceNumeric:
					text = "ToolTipDrawingType_SelectionDistanceNumeric";
					textIndicator = "ToolTipDrawingType_SelectionDistanceNumeric_ShortText";
					break;
				case ToolTipConfigurationDrawingType.ThresholdStitch:
					text = "ToolTipDrawingType_ThresholdStitch";
					textIndicator = "ToolTipDrawingType_ThresholdStitch_ShortText";
					break;
				case ToolTipConfigurationDrawingType.ThresholdNumeric:
					text = "ToolTipDrawingType_ThresholdNumeric";
					textIndicator = "ToolTipDrawingType_ThresholdNumeric_ShortText";
					break;
			}

			// The long text is looked up unconditionally, whether or not a case matched.
			DisplayText = Translation[text].ToString();

			// The guard keeps ShortDisplayText at its previous value when no short key was chosen.
			// Every case in this switch sets one, so the guard only takes effect for a value that
			// has no case.
			if (!string.IsNullOrEmpty(textIndicator))
			{
				ShortDisplayText = Translation[textIndicator].ToString();
			}
		}

		/// <summary>
		/// Sets language-independent indicator data: either an icon resource name with its white
		/// partner, or a literal IndicatorText. Neither goes through Translation, so strings such
		/// as "mm/Zoll" stay the same in every language. A value with no case sets nothing.
		/// </summary>
		protected override sealed void SetFixedProperties()
		{
			switch (Value)
			{
				case ToolTipConfigurationDrawingType.DrawingTool:
					IndicatorIconResource = "Pencil16";
					// The white variant is derived by appending "_White", so "Pencil16" becomes
					// "Pencil16_White".
					IndicatorWhiteIconResource = IndicatorIconResource + "_White";
					break;
				case ToolTipConfigurationDrawingType.CurserPositionPatternRow:
					IndicatorText = "D";
					break;
				case ToolTipConfigurationDrawingType.CurserPositionTechnicRow:
					IndicatorText = "T";
					break;
				case ToolTipConfigurationDrawingType.CurserPositionNumeric:
					IndicatorText = "mm/Zoll";
					break;
				// Both knitting-element cursor positions fall through to one shared icon pair, so
				// only their texts tell them apart.
				case ToolTipConfigurationDrawingType.CurserPositionKnittingElementPatternRow:
				case ToolTipConfigurationDrawingType.CurserPositionKnittingElementTechnicRow:
					IndicatorIconResource = "KnittingElement16";
					IndicatorWhiteIconResource = IndicatorIconResource + "_White";
					break;
				case ToolTipConfigurationDrawingType.NeedleBedCenterDistance:
					IndicatorText = "IIIxIII";
					break;
				// From here on the indicator texts pair up by measurement. A shared leading symbol
				// marks the measurement, Stitch variants end in "(X/Y)" or "(X)", and Numeric
				// variants end in "(mm)".
				case ToolTipConfigurationDrawingType.DrawingToolStartEndPositionStitch:
					IndicatorText = "I> (X/Y)";
					break;
				case ToolTipConfigurationDrawingType.DrawingToolStartEndPositionNumeric:
					IndicatorText = "I> (mm)";
					break;
				case ToolTipConfigurationDrawingType.DrawingToolLineLengthNumeric:
					IndicatorText = "+-+ (mm)";
					break;
				case ToolTipConfigurationDrawingType.DrawingToolSizeStitch:
					IndicatorText = ">^ (X/Y)";
					break;
				case ToolTipConfigurationDrawingType.DrawingToolSizeNumeric:
					IndicatorText = ">^ (mm)";
					break;
				case ToolTipConfigurationDrawingType.DrawingToolSizeKnittingElementCount:
					IndicatorText = "#";
					break;
				case ToolTipConfigurationDrawingType.EchoDistanceStitch:
					IndicatorText = "Δ (X/Y)";
					break;
				case ToolTipConfigurationDrawingType.EchoDistanceNumeric:
					IndicatorText = "Δ (mm)";
					break;
				case ToolTipConfigurationDrawingType.SelectionDistanceStitch:
					IndicatorText = "---| (X/Y)";
					break;
				case ToolTipConfigurationDrawingType.SelectionDistanceNumeric:
					IndicatorText = "---| (mm)";
					break;
				case ToolTipConfigurationDrawingType.ThresholdStitch:
					IndicatorText = "+- (X)";
					break;
				case ToolTipConfigurationDrawingType.ThresholdNumeric:
					IndicatorText = "+- (mm)";
					break;
			}
		}
	}
}
