using Phx.Components.Data;

namespace Phx.Components.Technic
{
	/// <summary>
	/// This interface allows repsentaiotn of colors and numbers. This is useful for magazines read from XML.
	/// </summary>
	public interface IColorNumber
	{
		/// <summary>
		/// A color paired with a number, as read from a magazine definition.
		/// </summary>
		Key16 Color { get; set; }

		/// <summary>
		/// The number that belongs to Color.
		/// </summary>
		int Number { get; set; }
	}
}
