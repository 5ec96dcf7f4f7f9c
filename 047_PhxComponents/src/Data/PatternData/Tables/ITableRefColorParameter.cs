using JetBrains.Annotations;

using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.PatternProject;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	/// Provides method to manage Colors Parameters.
	/// </summary>
	public interface ITableRefColorParameter : ITableRefBase<ITableItemRefColorParameter>
	{
		/// <summary>
		/// Liefert Referenz das PatternProject ersten SinglePatterns
		/// </summary>
		[NotNull]
		IPatternProjectData PatternProject { get; }

		/// <summary>
		/// Liefert den Eintrag mit dem gesuchten Key.
		/// </summary>
		new ITableItemRefColorParameter this[Key16 key] { get; }

		/// <summary>
		/// Läd einen XML-Knoten in die Mustertabelle.
		/// </summary>
		/// <param name="node">XML-Knoten mit Einträgen zur Mustertabelle</param>
		/// <param name="doOverwriteExisting">Überschreibt vorhandene Techniken</param>
		/// <returns>Daten geladen</returns>
		bool LoadTemplate([NotNull] YElement node, bool doOverwriteExisting = false);

		/// <summary>
		/// Fügt item nachträglich ohne iTableItemRefBase.colorPalette zur Tabelle hinzu.
		/// </summary>
		/// <param name="item">das zusätzliche Item</param>
		/// <returns><c>true</c> wenn das item hinzugefügt werden konnte, <c>false</c> sonst</returns>
		bool AddEmpty([NotNull] ITableItemRefColorParameter item);

		/// <summary>
		/// Sucht item ohne iTableItemRefBase.colorPalette und entfernt es, wenn es gefunden wurde.
		/// </summary>
		/// <param name="item">das zu entfernende Item</param>
		/// <returns>Item wurde gefunden und entfernt</returns>
		bool RemoveEmpty([NotNull] ITableItemRefColorParameter item);
	}
}
