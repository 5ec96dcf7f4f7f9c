using JetBrains.Annotations;

using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using System;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	/// Schnittstelle eines YCLI-Tabelleneintrags
	/// </summary>
	public interface ITableItemRefYcli : ITableItemRefParameterBase<ITableItemRefNodeYcli>
	{
		/// <summary>
		/// Wird nach einer Änderung eines Wertes eines ITableItemRefYclis aufgerufen.
		/// </summary>
		event EventHandler<EventArgs<TableItemRefYcliProperties>> TableItemChanged;

		/// <summary>
		/// Gibt eine Kopie dieses ITableItemRefYcli zurück.
		/// </summary>
		/// <returns>Kopie dieses ITableItemRefYcli</returns>
		[NotNull]
		ITableItemRefYcli PhxClone();

		/// <summary>
		/// Art des Tabelleneintrags
		/// </summary>
		TableItemYcliType ItemType { get; set; }

		/// <summary>
		/// YCLI-Index[1..n]
		/// </summary>
		ushort? YcliIndex { get; set; }

		/// <summary>
		/// Haupt-Knoten der YCLI's
		/// </summary>
		ITableItemRefNodeYcli MainNode { get; }

		/// <summary>
		/// Gibt die Positionaberrationenart
		/// </summary>
		/// <param name="singlePattern">Pattern aus dem der ItemRef ist</param>
		/// <returns>die Positionaberrationenart</returns>
		string GetDescription(ISinglePatternData singlePattern);

		/// <summary>
		/// Ist Garnträger definiert?
		/// </summary>
		/// <param name="singlePattern">Pattern aus dem der ItemRef ist</param>
		/// <param name="yarnCarrierNumber">Trägereinsatz[1..n]</param>
		/// <returns></returns>
		bool IsYarnCarrierDefined([NotNull] ISinglePatternData singlePattern, byte yarnCarrierNumber);

		/// <summary>
		/// Lese den Namen der YA0 - YAX
		/// </summary>
		string GetName(byte yarnCarrierNumber);

		/// <summary>
		/// Liest den Positionsaberrationen Beginn horizontal links
		/// </summary>
		/// <param name="singlePattern">Pattern aus dem der ItemRef ist</param>
		/// <param name="yarnCarrierNumber">Trägereinsatz[1..n]</param>
		short? GetCorrectionValueHorizontalLeft(ISinglePatternData singlePattern, byte yarnCarrierNumber);

		/// <summary>
		/// Liest den Positionsaberrationen Beginn horizontal rechts
		/// </summary>
		/// <param name="singlePattern">Pattern aus dem der ItemRef ist</param>
		/// <param name="yarnCarrierNumber">Trägereinsatz[1..n]</param>
		short? GetCorrectionValueHorizontalRight(ISinglePatternData singlePattern, byte yarnCarrierNumber);

		/// <summary>
		/// Liest den Positionsaberrationen Beginn vertical links
		/// </summary>
		/// <param name="singlePattern">Pattern aus dem der ItemRef ist</param>
		/// <param name="yarnCarrierNumber">Trägereinsatz[1..n]</param>
		short? GetCorrectionValueVertical(ISinglePatternData singlePattern, byte yarnCarrierNumber);

		/// <summary>
		/// Liest den Positionsaberrationen Beginn vertical links
		/// </summary>
		/// <param name="singlePattern">Pattern aus dem der ItemRef ist</param>
		/// <param name="yarnCarrierNumber">Trägereinsatz[1..n]</param>
		short? GetCorrectionValueVerticalLayingStart(ISinglePatternData singlePattern, byte yarnCarrierNumber);

		/// <summary>
		/// Liest den Positionsaberrationen Beginn vertical links
		/// </summary>
		/// <param name="singlePattern">Pattern aus dem der ItemRef ist</param>
		/// <param name="yarnCarrierNumber">Trägereinsatz[1..n]</param>
		short? GetCorrectionValueVerticalLayingEnd(ISinglePatternData singlePattern, byte yarnCarrierNumber);

		/// <summary>
		/// Liest den Korrekturwert für Schwingstrecke
		/// </summary>
		/// <param name="singlePattern">Pattern aus dem der ItemRef ist</param>
		/// <param name="yarnCarrierNumber">Trägereinsatz[1..n]</param>
		short? GetCorrectionSwing(ISinglePatternData singlePattern, byte yarnCarrierNumber);

		/// <summary>
		/// Liest den Korrekturwert für Starten-Schritt-Schwingstrecke
		/// </summary>
		/// <param name="singlePattern">Pattern aus dem der ItemRef ist</param>
		/// <param name="yarnCarrierNumber">Trägereinsatz[1..n]</param>
		short? GetCorrectionSwingLayingStart(ISinglePatternData singlePattern, byte yarnCarrierNumber);

		/// <summary>
		/// Liest den Korrekturwert für Ausgleichs-Schritt-Schwingstrecke
		/// </summary>
		/// <param name="singlePattern">Pattern aus dem der ItemRef ist</param>
		/// <param name="yarnCarrierNumber">Trägereinsatz[1..n]</param>
		short? GetCorrectionSwingLayingEnd(ISinglePatternData singlePattern, byte yarnCarrierNumber);

		/// <summary>
		/// Liest die Autarkische Geschwindigkeit
		/// </summary>
		/// <param name="singlePattern">Pattern aus dem der ItemRef ist</param>
		/// <param name="yarnCarrierNumber">Trägereinsatz[1..n]</param>
		ushort? GetAutarcicSpeed(ISinglePatternData singlePattern, byte yarnCarrierNumber);
	}
}
