using JetBrains.Annotations;

using System;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	/// Schnittstelle zu einer Garngeschwindigkeit-Tabelle
	/// </summary>
	public interface ITableRefCarriageSpeed : ITableRefParameterBase<ITableItemRefCarriageSpeed>
	{
		/// <summary>
		/// Ermittelt den nächsten freien Key für einen neuen TableItemRefCarriageSpeed
		/// </summary>
		/// <returns>frei KE-Index</returns>
		ushort? GetNextFreeMSECIndex();

		/// <summary>
		/// Haupteintrag der Geschwindigkeiten ("0" in Garngeschwindigkeiten).
		/// </summary>
		[NotNull]
		ITableItemRefCarriageSpeed MSEC0 { get; }

		/// <summary>
		/// Separate Geschwindigkeiten für die rechte Seite bei Tandem("1" in Garngeschwindigkeiten.).
		/// </summary>
		[NotNull]
		ITableItemRefCarriageSpeed MSEC1 { get; }

		/// <summary>
		/// Läd einen XML-Knoten in die Mustertabelle.
		/// </summary>
		/// <param name="node">XML-Knoten mit Einträgen zur Mustertabelle</param>
		/// <param name="doOverwriteExisting">Überschreibt vorhandene Techniken</param>
		/// <returns>Daten geladen</returns>
		bool LoadTemplate([NotNull]YElement node, bool doOverwriteExisting = false);
	}
}
