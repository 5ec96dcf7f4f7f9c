using JetBrains.Annotations;


namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	/// Interface zur Verwaltung von Formrandfarben-Tabellen.
	/// </summary>
	public interface ITableRefFormBorderColor : ITableRefBase<ITableItemRefFormBorderColor>
	{
		/// <summary>
		/// Ermittelt den nächsten freien Key für einen neuen ITableItemRefFormBorderColor
		/// </summary>
		/// <returns>frei Key[1..n]</returns>
		Key16 GetNextFreeKey();
	}
}
