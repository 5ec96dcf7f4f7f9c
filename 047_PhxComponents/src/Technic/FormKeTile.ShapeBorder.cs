using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
	/// <summary>
	/// The piece of FormKeTile that reads a shape border (cover) symbol; it was not shipped and is
	/// written from its callers.
	/// </summary>
	public partial class FormKeTile
	{
		/// <summary>
		/// Gives what a cover symbol's name carries, nothing more: the cover width is the digit in
		/// the name (Cover9 covers 9 needles, Cover1R 1); the Kw layer cover symbols (CoverLeftLayer*,
		/// CoverRightLayer*) carry no width and cover 1, the width CalculateMultiSteppings takes by
		/// default; any other symbol (0: none found) covers none. No symbol of this version says
		/// "below" or names a module, so isBelow is false and the module type Undefined.
		/// </summary>
		private void GetShapeBorderParameter(SymbolId symbolId, out ModuleTypes moduleType, out byte coverWidth, out bool isBelow)
		{
			moduleType = ModuleTypes.Undefined;
			isBelow = false;
			coverWidth = symbolId switch
			{
				SymbolId.Cover9 => 9,
				SymbolId.Cover1R => 1,
				SymbolId.CoverLeftLayerFirst or SymbolId.CoverLeftLayerExtraFirst or SymbolId.CoverLeftLayerExtraLast or SymbolId.CoverLeftLayerLast
					or SymbolId.CoverRightLayerFirst or SymbolId.CoverRightLayerExtraFirst or SymbolId.CoverRightLayerExtraLast or SymbolId.CoverRightLayerLast => 1,
				_ => 0,
			};
		}
	}
}
