using Phx.Components.Data;

namespace Phx.Components.Technic
{
	/// <summary>
	/// This interface allows to find a color from other color.
	/// All colors should be part of the color set.
	/// </summary>
	public interface IColorLut
	{
		/// <summary>
		/// The color set that both colors belong to.
		/// </summary>
		Key16 ColorSet { get; set; }

		/// <summary>
		/// The color that a color from the set maps to.
		/// </summary>
		Key16 ColoNew { get; set; }
	}
}
