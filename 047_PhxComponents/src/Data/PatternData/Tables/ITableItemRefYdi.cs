using JetBrains.Annotations;

using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using System;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	/// Interface eines Eintrags der Garnposition-Tabelle.
	/// </summary>
	public interface ITableItemRefYdi : ITableItemRefParameterBase<ITableItemRefNodeYdi>
	{
		/// <summary>
		/// Wird nach einer Änderung eines Wertes eines ITableItemRefYdis aufgerufen.
		/// </summary>
		event EventHandler<EventArgs<TableItemRefYdiProperties>> TableItemChanged;

		/// <summary>
		/// Gibt eine Kopie dieses ITableItemRefYdis zurück.
		/// </summary>
		/// <returns>Kopie dieses ITableItemRefYdis</returns>
		[NotNull]
		ITableItemRefYdi PhxClone();

		/// <summary>
		/// Vergleicht ohne das Attributr Beschreibungstext
		/// </summary>
		/// <param name="other">Der ItemRef welcher verlichen werden soll</param>
		/// <returns><c>true</c> wenn Gleich, <c>false</c> wenn Ungleich</returns>
		bool IsEqualWithoutDescription(ITableItemRefBase other);

		/// <summary>
		/// Aktiver Typ der der Tabelleneintrag
		/// </summary>
		TableItemYdiType ItemType { get; set; }

		/// <summary>
		/// YDI-Index[1..n]
		/// </summary>
		ushort? YdiIndex { get; set; }

		/// <summary>
		/// Haupt-Knoten der YDI's
		/// </summary>
		ITableItemRefNodeYdi MainNode { get; }

		/// <summary>
		/// Gibt die Garnpositionsstaffelart
		/// </summary>
		/// <param name="singlePattern">Pattern aus dem der ItemRef ist</param>
		/// <returns>die Garnpositionsstaffelart</returns>
		string GetDescription([NotNull] ISinglePatternData singlePattern);

		/// <summary>
		/// Gibt den linken Parameter der Tabelle Garnpositionsstaffel der gesuchten Spur zurück(Teile 12 - 21)
		/// </summary>
		/// <param name="singlePattern">Pattern aus dem der ItemRef ist</param>
		/// <param name="track">gesuchter Track(nicht anderer Track beim Tandem)</param>
		/// <returns>Garnposition in Halbnadeln. Rückgabewert <c>null</c> wenn Tabelleneintrag an der Stelle track nicht existiert</returns>
		ushort? GetPositionLeft([NotNull] ISinglePatternData singlePattern, byte track);

		/// <summary>
		/// Gibt den rechten Parameter der Tabelle Garnpositionsstaffel der gesuchten Spur zurück(Teile 12 - 21)
		/// </summary>
		/// <param name="singlePattern">Pattern aus dem der ItemRef ist</param>
		/// <param name="track">gesuchter Track(nicht anderer Track beim Tandem)</param>
		/// <returns>Garnposition in Halbnadeln. Rückgabewert <c>null</c> wenn Tabelleneintrag an der Stelle track nicht existiert</returns>
		ushort? GetPositionRight([NotNull] ISinglePatternData singlePattern, byte track);
	}
}
