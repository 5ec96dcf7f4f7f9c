internal partial class Module1 {

	/// <summary>
	/// Only modes 9 through 38 have a mapping, and the resulting field ids follow no ordering of
	/// the modes. Any other value, including modes below 9, falls to the default case and yields
	/// the zero FieldId.
	/// </summary>
	internal static FieldId TranslateBackgroundModeToFieldId(Phx.Components.Native.RasterImageBackgroundMode mode) {
		switch ((int)mode) {
		case 9:
			return (FieldId)3;
		case 10:
			return (FieldId)11;
		case 11:
			return (FieldId)9;
		case 12:
			return (FieldId)46;
		case 13:
			return (FieldId)47;
		case 14:
			return (FieldId)4;
		case 15:
			return (FieldId)57;
		case 16:
			return (FieldId)20;
		case 17:
			return (FieldId)62;
		case 18:
			return (FieldId)63;
		case 19:
			return (FieldId)12;
		case 20:
			return (FieldId)13;
		case 21:
			return (FieldId)38;
		case 22:
			return (FieldId)39;
		case 23:
			return (FieldId)40;
		case 24:
			return (FieldId)252;
		case 25:
			return (FieldId)15;
		case 26:
			return (FieldId)2;
		case 27:
			return (FieldId)56;
		case 28:
			return (FieldId)7;
		case 29:
			return (FieldId)5;
		case 30:
			return (FieldId)6;
		case 31:
			return (FieldId)18;
		case 32:
			return (FieldId)16;
		case 33:
			return (FieldId)51;
		case 34:
			return (FieldId)65;
		case 35:
			return (FieldId)64;
		case 36:
			return (FieldId)33;
		case 37:
			return (FieldId)61;
		case 38:
			return (FieldId)50;
		default:
			return default(FieldId);
		}
	}

	/// <summary>
	/// Returns the zero FieldId for every mode, which is the same value the background translator
	/// returns for unmapped modes.
	/// </summary>
	internal static FieldId TranslateForegroundModeToFieldId(Phx.Components.Native.RasterImageForegroundMode mode) {
		return default(FieldId);
	}

	/// <summary>
	/// Writes exactly one packed colour to pColors[0], so pColors must point to at least one
	/// writable int. Symbols without a case of their own take the colour DefaultActionColor holds
	/// at call time.
	/// </summary>
	internal static unsafe void CalculateNeedleActionColor(CSMSymbolId symbolId, int* pColors) {
		switch (symbolId) {
		// Each colour is a signed packed ARGB int like those PackArgb produces, so its channels
		// can be read back with ArgbRed, ArgbGreen and ArgbBlue.
		case CSMSymbolId.TationAndWithholdingInward:
			*pColors = -16739169;
			break;
		case CSMSymbolId.TationAndWithholdingOutward:
			*pColors = -5336658;
			break;
		case CSMSymbolId.TensioningInward:
			*pColors = -8323073;
			break;
		case CSMSymbolId.TensioningOutward:
			*pColors = -111;
			break;
		case CSMSymbolId.OpenInward:
			*pColors = -10879143;
			break;
		case (CSMSymbolId)10:
			*pColors = -3714019;
			break;
		case CSMSymbolId.EyeSensor:
			*pColors = -65281;
			break;
		case CSMSymbolId.PinSensor:
			*pColors = -8512567;
			break;
		case (CSMSymbolId)15:
			*pColors = -4738889;
			break;
		case CSMSymbolId.Open:
			*pColors = -4700768;
			break;
		case CSMSymbolId.SymbolPositiveSegmentInward:
			*pColors = -1;
			break;
		case (CSMSymbolId)28:
			*pColors = -10197916;
			break;
		case CSMSymbolId.LayingInward:
			*pColors = -1250304;
			break;
		case CSMSymbolId.LayingOutward:
			*pColors = -1973791;
			break;
		case (CSMSymbolId)35:
			*pColors = -16711744;
			break;
		case CSMSymbolId.SymbolSpring:
			*pColors = -16192;
			break;
		case (CSMSymbolId)37:
			*pColors = -7173998;
			break;
		case CSMSymbolId.Off:
			*pColors = -8355776;
			break;
		case CSMSymbolId.Delay:
			*pColors = -4145024;
			break;
		case (CSMSymbolId)41:
			*pColors = -8388353;
			break;
		case (CSMSymbolId)42:
			*pColors = -12517440;
			break;
		case (CSMSymbolId)43:
			*pColors = -12566273;
			break;
		case (CSMSymbolId)44:
			*pColors = -6226016;
			break;
		case (CSMSymbolId)45:
			*pColors = -3618616;
			break;
		case (CSMSymbolId)49:
			*pColors = -16760640;
			break;
		case (CSMSymbolId)50:
			*pColors = -8355712;
			break;
		case (CSMSymbolId)51:
			*pColors = -6669689;
			break;
		case (CSMSymbolId)52:
		// Symbols 52 and 53 fall through to share one colour.
		case (CSMSymbolId)53:
			*pColors = -4194049;
			break;
		default:
			*pColors = *DefaultActionColor;
			break;
		}
	}
}
