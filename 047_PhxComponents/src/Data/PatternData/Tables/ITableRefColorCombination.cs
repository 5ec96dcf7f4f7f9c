using JetBrains.Annotations;

using Phx.Components.Data.PatternData.Pattern;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	/// Schnittstelle zu einer Farbkombination-Tabelle
	/// </summary>
	public interface ITableRefColorCombination : ITableRefBase<ITableItemRefColorCombination>
	{
		/// <summary>
		/// Liefert Referenz das SinglePattern dieser Tabelle
		/// </summary>
		[NotNull]
		ISinglePatternData SinglePattern { get; }

		/// <summary>
		/// Ermittelt den nächsten freien Key für einen neuen ITableItemRefColorCombination
		/// </summary>
		/// <returns>frei Key[1..n]</returns>
		Key16 GetNextFreeKey();
	}
}
