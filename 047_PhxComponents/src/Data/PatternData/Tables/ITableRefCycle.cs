using JetBrains.Annotations;

using System;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	/// Provides method to manage cams commands speeds
	/// </summary>
	public interface ITableRefCycle : ITableRefParameterBase<ITableItemRefCycle>
	{
		/// <summary>
		/// Ermittelt den nächsten freien Key für einen neuen ITableItemRefCycle
		/// </summary>
		/// <returns>frei KE-Index</returns>
		ushort? GetNextFreeRSIndex();

		/// <summary>
		/// Läd einen XML-Knoten in die Mustertabelle.
		/// </summary>
		/// <param name="node">XML-Knoten mit Einträgen zur Mustertabelle</param>
		/// <param name="doOverwriteExisting">Überschreibt vorhandene Techniken</param>
		/// <returns>Daten geladen</returns>
		bool LoadTemplate([NotNull]YElement node, bool doOverwriteExisting = false);
	}
}
