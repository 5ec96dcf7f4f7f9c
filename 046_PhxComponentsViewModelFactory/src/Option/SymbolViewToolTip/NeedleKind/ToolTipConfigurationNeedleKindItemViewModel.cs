/*
 * Builds the display data for one needle-kind option of the symbol-view tool tip configuration,
 * with the same two-step fill as the drawing-type items. Unlike them, the four stitch-length kinds
 * take a literal short text instead of a translated one. Every listed kind also gets an icon pair
 * rather than an indicator string. Both fill methods switch on Value, so it must be set before
 * they run.
 */
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Option.SymbolViewToolTip.DrawingType;

namespace Phx.Components.ViewModelFactory.Option.SymbolViewToolTip.NeedleKind
{
	public class ToolTipConfigurationNeedleKindItemViewModel : ToolTipRepositoryItem<ToolTipConfigurationNeedleKind>, IToolTipConfigurationNeedleKindItemViewModel
	{
		/// <summary>
		/// Value comes first because both fill methods read it.
		/// </summary>
		public ToolTipConfigurationNeedleKindItemViewModel(ToolTipConfigurationNeedleKind toolTipConfigurationNeedleKind)
		{
			Value = toolTipConfigurationNeedleKind;

			SetLanguageDependentProperties();
			SetFixedProperties();
		}

		/// <summary>
		/// Chooses a translation key for DisplayText and, for most kinds, a key for
		/// ShortDisplayText. The keys are resolved through Translation each time the method runs.
		/// </summary>
		protected override sealed void SetLanguageDependentProperties()
		{
			string text = string.Empty;
			string textIndicator = string.Empty;

			switch (Value)
			{
				case ToolTipConfigurationNeedleKind.Color:
					text = "PatternColor_NeedleDataFindReplaceDialog";
					textIndicator = "ColorDiaNewKEComboBox";
					break;
				// The four stitch-length kinds leave textIndicator empty and assign
				// ShortDisplayText a fixed literal such as "NPv" directly. The empty-key guard
				// below then skips the lookup, so these literals are kept and never translated.
				case ToolTipConfigurationNeedleKind.StitchLengthFront:
					text = "ShowStitchlengthFrontCdSubContextRowBar";
					ShortDisplayText = "NPv";
					break;
				case ToolTipConfigurationNeedleKind.StitchLengthRear:
					text = "ShowStitchlengthRearCdSubContextRowBar";
					ShortDisplayText = "NP^";
					break;
				case ToolTipConfigurationNeedleKind.StitchLengthSecondRear:
					text = "ShowNpsRearCdSubContextRowBar";
					ShortDisplayText = "NPS^";
					break;
				case ToolTipConfigurationNeedleKind.StitchLengthSecondFront:
					text = "ShowNpsFrontCdSubContextRowBar";
					ShortDisplayText = "NPSv";
					break;
				// The remaining kinds take their short text either from a separate key (Color,
				// KnittingElementName) or from the same key as the long text, in which case the
				// short and long texts are identical.
				case ToolTipConfigurationNeedleKind.KnittingElementName:
					text = "ToolTipConfigurationNeedleKind_KnittingElementName";
					textIndicator = "StartConfigControl_Combthread_Module";
					break;
				case ToolTipConfigurationNeedleKind.ShapeName:
					text = "ToolTipConfigurationNeedleKind_ShapeName";
					textIndicator = "ToolTipConfigurationNeedleKind_ShapeName";
					break;
				case ToolTipConfigurationNeedleKind.Jacquard:
					text = "JacquardTable_ToolWindow_Title";
					textIndicator = "JacquardTable_ToolWindow_Title";
					break;
				case ToolTipConfigurationNeedleKind.NeedleAction:
					text = "NeedleAction_NeedleDataFindReplaceDialog";
					textIndicator = "NeedleAction_NeedleDataFindReplaceDialog";
					break;
				case ToolTipConfigurationNeedleKind.Symbol:
					text = "DesignSymbol_NeedleDataFindReplaceDialog";
					textIndicator = "DesignSymbol_NeedleDataFindReplaceDialog";
					break;
				case ToolTipConfigurationNeedleKind.NeedleRangeMark:
					text = "NeedleRangeMarks_ControlDataFindReplaceDialog";
					textIndicator = "NeedleRangeMarks_ControlDataFindReplaceDialog";
					break;
				case ToolTipConfigurationNeedleKind.WarpRotation:
                    text = "ToolTipConfigurationNeedleKind_WarpRotation";
					textIndicator = "ToolTipConfigurationNeedleKind_WarpRotation";
					break;
				case ToolTipConfigurationNeedleKind.WarpYcColorKey:
                    text = "ToolTipConfigurationNeedleKind_WarpYcColorKey";
					textIndicator = "ToolTipConfigurationNeedleKind_WarpYcColorKey";
					break;
			}

			// The long text is looked up in every case, including the stitch-length kinds.
			DisplayText = Translation[text].ToString();

			// This guard is what preserves the literal short texts set in the stitch-length cases.
			if (!string.IsNullOrEmpty(textIndicator))
			{
				ShortDisplayText = Translation[textIndicator].ToString();
			}
		}

		/// <summary>
		/// Every listed kind gets an icon resource and a white partner formed by appending
		/// "_White". No kind here sets IndicatorText.
		/// </summary>
		protected override sealed void SetFixedProperties()
		{
			switch (Value)
			{
				case ToolTipConfigurationNeedleKind.Color:
					IndicatorIconResource = "YarnColor16";
					IndicatorWhiteIconResource = IndicatorIconResource + "_White";
					break;
				case ToolTipConfigurationNeedleKind.StitchLengthFront:
					IndicatorIconResource = "StitchLengthFront16";
					IndicatorWhiteIconResource = IndicatorIconResource + "_White";
					break;
				case ToolTipConfigurationNeedleKind.StitchLengthRear:
					IndicatorIconResource = "StitchLengthRear16";
					IndicatorWhiteIconResource = IndicatorIconResource + "_White";
					break;
				case ToolTipConfigurationNeedleKind.StitchLengthSecondRear:
					IndicatorIconResource = "StitchLengthSecondRear16";
					IndicatorWhiteIconResource = IndicatorIconResource + "_White";
					break;
				case ToolTipConfigurationNeedleKind.StitchLengthSecondFront:
					IndicatorIconResource = "StitchLengthSecondFront16";
					IndicatorWhiteIconResource = IndicatorIconResource + "_White";
					break;
				case ToolTipConfigurationNeedleKind.KnittingElementName:
					IndicatorIconResource = "DrawingModule16";
					IndicatorWhiteIconResource = IndicatorIconResource + "_White";
					break;
				case ToolTipConfigurationNeedleKind.ShapeName:
					IndicatorIconResource = "ShapeCollection16";
					IndicatorWhiteIconResource = IndicatorIconResource + "_White";
					break;
				case ToolTipConfigurationNeedleKind.Jacquard:
					IndicatorIconResource = "Jacquard16";
					IndicatorWhiteIconResource = IndicatorIconResource + "_White";
					break;
				case ToolTipConfigurationNeedleKind.NeedleAction:
					IndicatorIconResource = "NeedleActionStitch";
					IndicatorWhiteIconResource = IndicatorIconResource + "_White";
					break;
				// Symbol and NeedleRangeMark share "AuxilarySymbols16", and WarpRotation and
				// WarpYcColorKey share "Dummy16", so these pairs are told apart only by their
				// texts.
				case ToolTipConfigurationNeedleKind.Symbol:
					IndicatorIconResource = "AuxilarySymbols16";
					IndicatorWhiteIconResource = IndicatorIconResource + "_White";
					break;
				case ToolTipConfigurationNeedleKind.NeedleRangeMark:
					IndicatorIconResource = "AuxilarySymbols16";
					IndicatorWhiteIconResource = IndicatorIconResource + "_White";
					break;
				case ToolTipConfigurationNeedleKind.WarpRotation:
					IndicatorIconResource = "Dummy16";
					IndicatorWhiteIconResource = IndicatorIconResource + "_White";
					break;
				case ToolTipConfigurationNeedleKind.WarpYcColorKey:
					IndicatorIconResource = "Dummy16";
					IndicatorWhiteIconResource = IndicatorIconResource + "_White";
					break;
            }
		}
	}
}
