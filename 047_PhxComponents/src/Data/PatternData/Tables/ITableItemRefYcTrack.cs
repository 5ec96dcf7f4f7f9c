using JetBrains.Annotations;

using System;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	/// Schnittstelle zu einem Eintrag einer Garnträger-Spur-Tabelle
	/// </summary>
	public interface ITableItemRefYcTrack : ITableItemRefBase
	{
		/// <summary>
		/// Wird nach einer Änderung eines Wertes eines ITableItemRefYcTracks aufgerufen.
		/// </summary>
		event EventHandler<EventArgs<TableItemRefYcTrackProperties>> TableItemChanged;

		/// <summary>
		/// Gibt eine Kopie dieses ITableItemRefYcTracks zurück.
		/// </summary>
		/// <returns>Kopie dieses ITableItemRefYcTracks</returns>
		[NotNull]
		ITableItemRefYcTrack PhxClone();

		/// <summary>
		/// Spur
		/// </summary>
		byte Track { get; set; }

		/// <summary>
		/// Geänderte Spur für die rechte Seite bei Tandem
		/// </summary>
		byte ChangedTrackForTandemRight { get; set; }

		/// <summary>
		/// Art des Spur-Eintrags
		/// </summary>
		YcTrackEntryType YcTrackEntryType { get; set; }

		/// <summary>
		/// Teilungsposition der Spur Sen2
		/// </summary>
		byte? TrackSplitPositionSen2 { get; set; }

		/// <summary>
		/// Teilungsposition der Spur Sen3
		/// </summary>
		byte? TrackSplitPositionSen3 { get; set; }

		/// <summary>
		/// Teilungsposition der Spur Sen4
		/// </summary>
		byte? TrackSplitPositionSen4 { get; set; }

		/// <summary>
		/// Linke Seite für die Belegung gesperrt?
		/// </summary>
		bool? LeftSideForAllocationLocked { get; set; }

		/// <summary>
		/// Rechte Seite für die Belegung gesperrt?
		/// </summary>
		bool? RightSideForAllocationLocked { get; set; }
	}
}
