using JetBrains.Annotations;

using Phx.Components.Data.PatternData.Shape;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	/// Schnittstelle zu einer Hintergrundbild-Tabelle.
	/// </summary>
	public interface ITableRefBackgroundImage : ITableRefBase<ITableItemRefBackgroundImage>
	{
		/// <summary>
		/// Liefert Referenz auf die Formgröße
		/// </summary>
		[NotNull]
		IShapeSizeData ShapeSize { get; }

		/// <summary>
		/// Ermittelt den nächsten freien Key für einen neuen ITableItemRefBackgroundImage
		/// </summary>
		/// <returns>frei Key[1..n]</returns>
		Key16 GetNextFreeMainKey();
	}
}
