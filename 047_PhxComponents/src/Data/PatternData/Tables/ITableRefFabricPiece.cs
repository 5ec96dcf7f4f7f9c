using JetBrains.Annotations;

using Phx.Components.Data.PatternData.Grading;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	/// Schnittstelle zu einer Dimensionierungs-Tabelle.
	/// </summary>
	public interface ITableRefFabricPiece : ITableRefBase<ITableItemRefFabricPiece>
	{
		/// <summary>
		/// Liefert Referenz das GradingData des ersten SinglePatterns
		/// </summary>
		[NotNull]
		IGradingData GradingData { get;}

		/// <summary>
		/// Ermittelt den nächsten freien Key
		/// </summary>
		/// <returns>frei KE-Index</returns>
		Key16 GetNextFreeMainKey();
	}
}
