using JetBrains.Annotations;

using Phx.Components.Data.PatternData.PatternProject;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	/// Schnittstelle zu einer Farbanordnung-Tabelle.
	/// </summary>
	public interface ITableRefColor : ITableRefBase<ITableItemRefColor>
	{
		/// <summary>
		/// Liefert Referenz das PatternProject ersten SinglePatterns
		/// </summary>
		[NotNull]
		IPatternProjectData PatternProject { get; }

		/// <summary>
		/// Ermittelt den nächsten freien Key für einen neuen Main TableItemRefColor
		/// </summary>
		/// <returns>gültiger MainKey</returns>
		Key16 GetNextFreeMainKey();

		/// <summary>
		/// Ermittelt den nächsten freien Key für einen neuen Sub TableItemRefColor
		/// </summary>
		/// <param name="mainKey">Übergeordneter MainTechnique-Key</param>
		/// <returns>gültiger SubKey</returns>
		Key16 GetNextFreeSubKey(Key16 mainKey);

		/// <summary>
		/// Ermittelt den nächsten freien Key für eine Plattierungsfarbe
		/// </summary>
		/// <returns>frei Key[1..realMaxColorIndex]</returns>
		Key16 GetNextFreePlatingColorKey();

		/// <summary>
		/// Ermittelt den nächsten freien Key für einen neuen Plattierung-Eintrag der TableItemRefColor
		/// </summary>
		/// <returns>frei Key[1..realMaxColorIndex]</returns>
		Key16 GetNextFreePlatingYcKey();

		/// <summary>
		/// Ermittelt den nächsten freien Key für eine MultiSystem Farbe
		/// </summary>
		/// <returns>frei Key[1..realMaxColorIndex]</returns>
		Key16 GetNextFreeMultiSystemColorKey();

		/// <summary>
		/// Ermittelt den nächsten freien Key für einen neuen MultiSystem-Eintrag der TableItemRefColor
		/// </summary>
		/// <returns>frei Key[1..realMaxColorIndex]</returns>
		Key16 GetNextFreeMultiSystemYcKey();

		/// <summary>
		/// Läd einen XML-Knoten in die Mustertabelle.
		/// </summary>
		/// <param name="node">XML-Knoten mit Einträgen zur Mustertabelle</param>
		/// <param name="doOverwriteExisting">Überschreibt vorhandene Techniken</param>
		/// <returns>Daten geladen</returns>
		bool LoadTemplate([NotNull] YElement node, bool doOverwriteExisting = false);

		/// <summary>
		/// Lade die Farben aus Datei um die Farben zu überschreiben.
		/// </summary>
		/// <param name="filename">Datei welcher auf Festplatte abzuspeichern ist</param>
		/// <returns>geladen oder <c>false</c></returns>
		bool LoadPalette([NotNull] string filename);

		/// <summary>
		/// Schreibt die Farben in eine Datei.
		/// </summary>
		/// <param name="filename">Datei welcher auf Festplatte abzuspeichern ist</param>
		/// <returns>gespeichert oder <c>false</c></returns>
		bool SavePalette([NotNull]string filename);

		/// <summary>
		/// Setzt die Standardpallette wieder her
		/// </summary>
		void ResetPalette();
	}
}
