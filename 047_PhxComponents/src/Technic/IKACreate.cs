using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using System.Collections.Generic;

namespace Phx.Components.Technic
{
	/// <summary>
	/// Creates knitting arrangements from state data.
	/// </summary>
	public interface IKACreate
	{
		/// <summary>
		/// Generates a set of segments (see II) which reflect the exact needle action coloration
		/// of the given range of visual rows of the given state. N.B. Modules outside the given range
		/// those reference rows do have a corresponding needle action within the state are processed
		/// as well. The generation algorithm assigns colors to the needle actions of the state
		/// according to the orders given with module segments.
		/// Afterwards it compacts as simple segments as possible and filters all DA segments
		/// (which can be calculated automatically anyway) from the result.
		/// </summary>
		IModuleArrangementData Create(IStateDataBase sourceState, IList<IRowData> iRowlist, bool isWithNaColor);
		/// <summary>
		/// Creates an arrangement with no segments inside the given collection.
		/// </summary>
		IModuleArrangementData CreateEmptyKnittingArrangement(IModuleArrangementCollection kaCollection);

		/// <summary>
		/// Add the missing NA colors so that no NA without color exists in the pattern.
		/// </summary>
		bool CompleteMissingNaColors(IModuleArrangementData moduleArrangementElementData, IList<ISinglePatternData> patternList);
	}
}
