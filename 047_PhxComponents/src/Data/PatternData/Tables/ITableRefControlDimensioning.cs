using JetBrains.Annotations;

using Phx.Components.Data.PatternData.Grading;

using System;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	/// Interface zur Verwaltung von Kontrollmaßtabellen.
	/// </summary>
	public interface ITableRefControlDimensioning : ITableRefBase<ITableItemRefControlDimensioning>
	{
		/// <summary>
		/// Liefert Referenz das GradingData des ersten SinglePatterns
		/// </summary>
		[NotNull]
		IGradingData GradingData { get;}

		/// <summary>
		/// Ermittelt den nächsten freien Key für einen neuen ITableItemRefControlDimensioning
		/// </summary>
		/// <returns>frei KE-Index</returns>
		Key16 GetNextFreeMainKey();
	}
}
