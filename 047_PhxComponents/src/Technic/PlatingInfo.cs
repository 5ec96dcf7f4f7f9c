/*
 * Plating data for one key and index: yarn color, an optional YPI (null when absent) and weft yarn
 * carrier flags.
 */
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Technic
{
	public struct PlatingInfo
	{
		public ushort platingKey;
		public ushort index;
		public ushort yarnColor;
		public ushort? YPI;
		public WeftYarnFlags weftYarnCarrierType;
	}
}
