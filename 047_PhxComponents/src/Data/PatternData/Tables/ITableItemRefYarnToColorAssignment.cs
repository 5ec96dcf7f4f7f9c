using JetBrains.Annotations;

using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Yarn;
using System;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	/// Schnittstelle zu einem Eintrag einer Zuordnungstechnikfarbe-Tabelle
	/// </summary>
	public interface ITableItemRefYarnToColorAssignment : ITableItemRefBase
	{
		/// <summary>
		/// Wird nach einer Änderung eines Wertes eines ITableItemRefYarnToColorAssignments aufgerufen.
		/// </summary>
		event EventHandler<EventArgs<TableItemRefYarnToColorAssignmentProperties>> TableItemChanged;

		/// <summary>
		/// Gibt eine Kopie dieses ITableItemRefYarnToColorAssignments zurück.
		/// </summary>
		/// <returns>Kopie dieses ITableItemRefYarnToColorAssignments</returns>
		[NotNull]
		ITableItemRefYarnToColorAssignment PhxClone();

		/// <summary>
		/// Index Stammebene.
		/// </summary>
		ushort MainIndex { get; }

		/// <summary>
		/// Index Unterebene.
		/// </summary>
		ushort SubIndex { get; }

		/// <summary>
		/// Ist Untereintrag?
		/// </summary>
		bool IsSubItem { get; }

		/// <summary>
		/// Beschreibung
		/// </summary>
		string Description { [NotNull] get; set; }

		/// <summary>
		/// Verweis auf Garn
		/// </summary>
		Key16 YarnKey { get; set; }

		/// <summary>
		/// Üblicher Fadenanzahl (Anzahl bzw. Fadeneinheit)
		/// </summary>
		ushort ThreadCount { get; set; }

		/// <summary>
		/// Eindeutige ID. Nicht mehr verwendet.
		/// </summary>
		[Obsolete]
		YarnId Id { get; set; }

		/// <summary>
		/// Verweis auf GarnReferenzTabelle
		/// </summary>
		YarnKey YarnReferenceKey { get; set; }
	}
}
