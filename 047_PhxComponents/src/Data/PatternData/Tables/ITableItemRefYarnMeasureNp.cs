using JetBrains.Annotations;

using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using System;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	/// Interface für die Garnmeßrichtungen Zuordnung Tabelleneintrag
	/// </summary>
	public interface ITableItemRefYarnMeasureNp : ITableItemRefParameterBase<ITableItemRefNodeYarnMeasureNp>
	{
		/// <summary>
		/// Wird nach einer Änderung eines Wertes eines ITableItemRefYarnMeasureNps aufgerufen.
		/// </summary>
		event EventHandler<EventArgs<TableItemRefYarnMeasureNpProperties>> TableItemChanged;

		/// <summary>
		/// Gibt eine Kopie dieses ITableItemRefYarnMeasureNps zurück.
		/// </summary>
		/// <returns>Kopie dieses ITableItemRefYarnMeasureNps</returns>
		[NotNull]
		ITableItemRefYarnMeasureNp PhxClone();

		/// <summary>
		/// Haupt-Knoten der Garnmeßrichtungen
		/// </summary>
		[NotNull]
		ITableItemRefNodeYarnMeasureNp MainNode { get; }

		/// <summary>
		/// Gibt den Key der Stichlänge der Vorderseite
		/// </summary>
		/// <param name="singlePattern">Pattern aus dem der ItemRef ist</param>
		/// <returns>Der Key der Stichlänge der Vorderseite oder Key16.Empty</returns>
		Key16 GetStitchLengthKeyFront([NotNull] ISinglePatternData singlePattern);

		/// <summary>
		/// Gibt den Key der Stichlänge der Rückseite
		/// </summary>
		/// <param name="singlePattern">Pattern aus dem der ItemRef ist</param>
		/// <returns>Der Key der Stichlänge der Rückseite oder Key16.Empty</returns>
		Key16 GetStitchLengthKeyRear([NotNull] ISinglePatternData singlePattern);

		/// <summary>
		/// Gibt die Nummer des Garnmessrades
		/// </summary>
		/// <param name="singlePattern">Pattern aus dem der ItemRef ist</param>
		/// <returns>Nummer des Garnmessrades</returns>
		byte GetWheelNumber([NotNull] ISinglePatternData singlePattern);

		/// <summary>
		/// Gibt ob die Garnmessrichtungen aktiv sind
		/// </summary>
		/// <param name="singlePattern">Pattern aus dem der ItemRef ist</param>
		/// <returns>Wahr wenn aktiv, Falsch wenn inaktiv</returns>
		bool GetIsActive([NotNull] ISinglePatternData singlePattern);
	}
}
