using System.Runtime.InteropServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
	/// <remarks>same Interface</remarks>
	[Guid("F4563429-9DA5-4A8A-853A-BB9D15706943")]
	public interface IKADetermineFormModul
	{
// Exported methods

		/// <summary>
		/// Calculate the visual row and tile.
		/// </summary>
		/// <returns>The visual row and tile position (X > 0). Warning: the old versions of this method reported the Key16.Invalid Y tile position.</returns>
		Position<int> GetTilePositionOfFormModulAllRegionsBased(IStateDataBase state, IRowData iRow, int column, out KeKey16 keFKey);
	}
}
