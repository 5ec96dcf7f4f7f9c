using JetBrains.Annotations;

using Phx.Components.Data.PatternData.Pattern;
using System;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	/// Interface eines Eintrags der Garn-Positions-Staffel-Tabelle.
	/// </summary>
	public interface ITableItemRefYpi : ITableItemRefParameterBase<ITableItemRefNodeYpi>
	{
		/// <summary>
		/// Wird nach einer Änderung eines Wertes eines ITableItemRefYpis aufgerufen.
		/// </summary>
		event EventHandler<EventArgs<TableItemRefYpiProperties>> TableItemChanged;

		/// <summary>
		/// Gibt eine Kopie dieses ITableItemRefYpis zurück.
		/// </summary>
		/// <returns>Kopie dieses ITableItemRefYpis</returns>
		[NotNull]
		ITableItemRefYpi PhxClone();

		/// <summary>
		/// YPI-Index[1..n]
		/// </summary>
		ushort? YpiIndex { get; set; }

		/// <summary>
		/// Haupt-Knoten der YPI's
		/// </summary>
		ITableItemRefNodeYpi MainNode { get; }

		/// <summary>
		/// Gibt die Garnpositionsstaffelart
		/// </summary>
		/// <param name="singlePattern">Pattern aus dem der ItemRef ist</param>
		/// <returns>die Garnpositionsstaffelart</returns>
		string GetDescription([NotNull] ISinglePatternData singlePattern);

		/// <summary>
		/// Liest den linken Eingriffswert
		/// </summary>
		/// <param name="singlePattern">Pattern aus dem der ItemRef ist</param>
		short GetEngagingWidthLeft([NotNull] ISinglePatternData singlePattern);

		/// <summary>
		/// Liest den rechten Eingriffswert
		/// </summary>
		/// <param name="singlePattern">Pattern aus dem der ItemRef ist</param>
		short GetEngagingWidthRight([NotNull] ISinglePatternData singlePattern);

		/// <summary>
		/// Liest den linken Höhenoffset
		/// </summary>
		/// <param name="singlePattern">Pattern aus dem der ItemRef ist</param>
		sbyte GetHeightOffsetToLeft([NotNull] ISinglePatternData singlePattern);

		/// <summary>
		/// Liest den rechten Höhenoffset
		/// </summary>
		/// <param name="singlePattern">Pattern aus dem der ItemRef ist</param>
		sbyte GetHeightOffsetToRight([NotNull] ISinglePatternData singlePattern);
	}
}
