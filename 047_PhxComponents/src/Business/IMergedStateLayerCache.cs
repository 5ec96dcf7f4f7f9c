using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using System;
using System.Runtime.InteropServices;

namespace Phx.Components.Business
{
	/// <summary>
	/// Caches state data of a single pattern with all layers merged.
	/// </summary>
	[Guid("AB6762D2-4BE8-4B08-BC6B-6C4F8907A999")]
	public interface IMergedStateLayerCache : ICleanup
	{
		/// <summary>
		/// Occurs when the cache has been changed and merged state must be updated.
		/// </summary>
		event EventHandler CacheChanged;

		/// <summary>
		/// Fires, when DesignState has changed.
		/// </summary>
		event EventHandler<EventArgs<StateDataChangedMessage>> DesignStateDataChanged;

		/// <summary>
		/// Initializes cache with data of single pattern data.
		/// </summary>
		/// <param name="singlePatternData"></param>
		void Init(ISinglePatternData singlePatternData);

		/// <summary>
		/// Gets merged state view
		/// </summary>
		/// <param name="designViewMode"></param>
		/// <param name="showFormSymbols"></param>
		/// <returns></returns>
		IPatternElementStateData GetMergedState(RasterImageDesignViewMode designViewMode, bool showFormSymbols = false);

		/// <summary>
		/// Same as GetMergedState with the given view mode, but form symbols are never shown.
		/// </summary>
		IPatternElementStateData GetMergedStateWithIgnoringFormSymbols(RasterImageDesignViewMode designViewMode);

		/// <summary>
		/// Gets merged state of cached data.
		/// </summary>
		/// <param name="withBaseLayer"></param>
		/// <param name="withPendingForm"></param>
		/// <param name="withFinishingLayer"></param>
		/// <param name="showFormSymbols"></param>
		/// <returns></returns>
		IPatternElementStateData GetMergedState(bool withBaseLayer = true, bool withPendingForm = true,
			bool withFinishingLayer = true, bool showFormSymbols = false);
	}
}
