using JetBrains.Annotations;

using Phx.Components.Data.PatternData.PatternProject;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	/// Schnittstelle zu einer Technikfarbenschema-Tabelle.
	/// </summary>
	public interface ITableRefColorSchema : ITableRefBase<ITableItemRefColorSchema>
	{
		/// <summary>
		/// Liefert Referenz das PatternProject ersten SinglePatterns
		/// </summary>
		[NotNull]
		IPatternProjectData PatternProject { get; }

		/// <summary>
		/// Ermittelt den nächsten freien Key für einen neuen ITableItemRefColorSchema
		/// </summary>
		/// <returns>frei Key[1..n]</returns>
		Key16 GetNextFreeKey();

		/// <summary>
		/// Speichert die Farbmappe
		/// </summary>
		/// <param name="filename">Datei welcher auf Festplatte abzuspeichern ist</param>
		/// <param name="schema">Definition des Speicherformates</param>
		/// <returns>Speicherung erfolgreich oder nicht</returns>
		bool ExportColorSchema(string filename, IStorageSchema schema);

		/// <summary>
		/// Läd die Farbmappe, ohne externe Definitionen von External Color Tables zu verändern
		/// </summary>
		/// <param name="filename">Datei welcher auf Festplatte abzuspeichern ist</param>
		/// <returns>Ladevorgang erfolgreich oder nicht</returns>
		bool ImportColorSchema(string filename);
	}
}
