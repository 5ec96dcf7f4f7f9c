using JetBrains.Annotations;

using System;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	/// Interface zur Verwaltung von Nadelanordnung-Tabellen.
	/// </summary>
	public interface ITableRefColumnCycle : ITableRefParameterBase<ITableItemRefColumnCycle>
	{
		/// <summary>
		/// Ermittelt den nächsten freien Key für einen neuen ITableItemRefColumnCycle
		/// </summary>
		/// <returns>frei KE-Index</returns>
		ushort? GetNextFreeRSIndex();

		/// <summary>
		/// Läd einen XML-Knoten in die Mustertabelle.
		/// </summary>
		/// <param name="node">XML-Knoten mit Einträgen zur Mustertabelle</param>
		/// <param name="doOverwriteExisting">Überschreibt vorhandene Techniken</param>
		/// <returns>Daten geladen</returns>
		bool LoadTemplate([NotNull] YElement node, bool doOverwriteExisting = false);
	}
}
