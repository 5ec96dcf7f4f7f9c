using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Phx.Components.Technic
{
	/// <summary>
	/// Contract for recoloring yarn carriers across all regions of an order. Implementations are
	/// disposable, so callers release them when recoloring ends.
	/// </summary>
	[Guid("0A644CCA-3AA7-4E3D-973B-E0D9888270A3")]
	public interface IAllRegionsRecolor : IDisposable
	{
		void SetViewMode(ViewMode mode);
		ViewMode GetViewMode();

		IOrderData Order { get; } // reference pattern of the order

		/// <summary>
		/// forceInit requests a fresh calculation even when yc-view data already exists. The
		/// returned status tells whether the view data can be used.
		/// </summary>
		RecolorStatus CalculateYcViewData(IOrderData order, bool forceInit); // calculate old yc-view datas from order
		/// <summary>
		/// Works only from yc-view data that already exists, so CalculateYcViewData or
		/// ReassignYarnCarriers must have run first.
		/// </summary>
		RecolorStatus ReInit(); // reinit from existing yc-view datas

		/// <summary>
		/// Discards the current assignment and rebuilds the defaults from the original knitting
		/// design pattern.
		/// </summary>
		RecolorStatus ReassignYarnCarriers(); // recreate the default yc-view datas from the original order knitting design pattern

		void CreateYcStatesForAllRegionsOfOrder();
		IEnumerable<EvidenceMessage> Messages();
		void DestroyRecolorState();
		/// <summary>
		/// Combines the yc calculation with the generation of the yc state for the given order in
		/// one call.
		/// </summary>
		RecolorStatus CalculateYcAndGenerateYcState(IOrderData order);
		/// <summary>
		/// Implementations that change knit-in or knit-out data are expected to raise
		/// KnitInAndOutChanged.
		/// </summary>
		void UpdateKnitInAndOut();

		IEnumerable<EvidenceMessage> CheckYcAssignment();

		/// <summary>
		/// Every yarn area number in the list is set to the given yc definition color.
		/// </summary>
		void SetYcDefinitionColorToYarnAreas(Key16 ycDefinitionColor, IList<uint> yarnAreasToSet);
		/// <summary>
		/// Yarn areas that used the moved Technikcolor item are redirected to the destination item.
		/// </summary>
		void UpdateYarnAreasForMovedTechnikcColor(Key16 movedYcTableItem, Key16 destinationYcTableItem);

		/// <summary>
		///  Replace all yarn carriers of type 'Technikcolor' by yc type 'Yarn carrier'
		///  This is necessary before using Yenka because it looks for colors in the style Fb001-Mk3
		/// </summary>
		/// <param name="ycOrMagazinMainNumbersToChange">Old-New with YC..- or MG..-TypeKey </param>
		void ReplaceYarnCarriers(Dictionary<Key16, Key16> ycOrMagazinMainNumbersToChange);

		/// <summary>
		/// Replace all yarn carriers in state by yarn carriers from magazine if a type is found.
		/// This means that the color text remains unchanged and the yarn carrier is marked as MY. 
		/// MG is also used if no corresponding type of yarn carrier is in the file.
		/// All colors assigned for this yarn carrier or yarn carriers will be replaced with individual colors.
		/// </summary>
		void RecolorYarnCarriersToMagazine();

		/// <summary>
		/// Load and execute the preset based on the current Preset-Key.
		/// If no preset is found the current Preset-Key ends on ".Erori"
		/// </summary>
		void ApplyTechnicPreset();

		/// <summary>
		/// Reread data from designpattern YC/ST
		/// creates new Table Import Yarn carrier.   
		/// </summary>
		bool RefreshDataFromDesign(); // reread data from design-pattern YC/ST

		/// <summary>
		/// Raised when knit-in or knit-out data changes, so that views bound to it can refresh.
		/// </summary>
		event EventHandler KnitInAndOutChanged;
		void UpdateYcItemProperty(ITableItemRefYc changedItem, TableItemRefYcProperties changedProperty);
		/// <summary>
		/// This method gets the number of yarn carriers of the order (collapsed/expanded mode).
		/// </summary>
		int GetNrOfYarnCarriers();
		/// <summary>
		/// Returns the current yarn carrier assignment, which is the same data CheckYcAssignment
		/// validates.
		/// </summary>
		IYcAssignment GetYcAssigment();

		/// <summary>
		/// Selects whether yarn carriers are counted and shown collapsed or expanded, which also
		/// changes the result of GetNrOfYarnCarriers.
		/// </summary>
		enum ViewMode
		{
			Expanded,
			Collapsed
		}
	}
}
