using JetBrains.Annotations;

using Phx.Components.Data.PatternData.Pattern;
using System;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	/// Schnittstelle zu einem Eintrag einer YCI-Tabelle
	/// </summary>
	public interface ITableItemRefYci : ITableItemRefParameterBase<ITableItemRefNodeYci>
	{
		/// <summary>
		/// Wird nach einer Änderung eines Wertes eines ITableItemRefYcis aufgerufen.
		/// </summary>
		event EventHandler<EventArgs<TableItemRefYciProperties>> TableItemChanged;

		/// <summary>
		/// Gibt eine Kopie dieses ITableItemRefYci.
		/// </summary>
		/// <returns>Kopie dieses ITableItemRefYci</returns>
		[NotNull]
		ITableItemRefYci PhxClone();

		/// <summary>
		/// Ermittelt die Gleichheit in den Attributen und Nodes ohne den Beschreibungstext bzw. bei den Nodes nicht der Spalte Beschreibungstext.
		/// </summary>
		/// <param name="other">Der zu vergleichende Tabelleneintrag</param>
		/// <param name="singlePatternData">Pattern welchem der Tabelleneintrag angehört</param>
		/// <returns>Bei Gleichheit <c>true</c>, sonst <c>false</c></returns>
		bool IsEqualWithNodesWithoutDescription(ITableItemRefBase other, ISinglePatternData singlePatternData);

		/// <summary>
		/// Ermittelt die Gleichheit in den Attributen und Nodes
		/// </summary>
		/// <param name="other">Der zu vergleichende Tabelleneintrag</param>
		/// <param name="singlePatternData">Pattern welchem der Tabelleneintrag angehört</param>
		/// <returns>Bei Gleichheit <c>true</c>, sonst <c>false</c></returns>
		bool IsEqualWithNodes(ITableItemRefBase other, ISinglePatternData singlePatternData);

		/// <summary>
		/// Aktiver Typ der Tabelleneintrag
		/// </summary>
		TableItemYciType ItemType { get; set; }

		/// <summary>
		/// YCI-Index[1..n]
		/// </summary>
		ushort? YciIndex { get; set; }

		/// <summary>
		/// Haupt-Knoten der YCI's
		/// </summary>
		ITableItemRefNodeYci MainNode { get; }

		/// <summary>
		/// Gibt die Garnbewegungsart
		/// </summary>
		/// <param name="singlePattern">Pattern aus dem der ItemRef ist</param>
		/// <returns>die Garnbewegungsart</returns>
		string GetDescription(ISinglePatternData singlePattern);

		/// <summary>
		/// Ist Garnträger definiert?
		/// </summary>
		/// <param name="singlePattern">Pattern aus dem der ItemRef ist</param>
		/// <param name="yarnCarrierNumber">Trägereinsatz[1..n]</param>
		/// <returns></returns>
		bool IsYarnCarrierDefined([NotNull] ISinglePatternData singlePattern, byte yarnCarrierNumber);

		/// <summary>
		/// Lese den Namen der YA1 - YAX
		/// </summary>
		string GetName(byte yarnCarrierNumber);

		/// <summary>
		/// Liest den Höhenkorrekturwert für YA1 - YAX aus
		/// </summary>
		/// <param name="singlePattern">Pattern aus dem der ItemRef ist</param>
		/// <param name="yarnCarrierNumber">Trägereinsatz[1..n]</param>
		short? GetCorrectionValueLeft(ISinglePatternData singlePattern, byte yarnCarrierNumber);

		/// <summary>
		/// Liest den Höhenkorrekturwert für YE1 - YEn
		/// </summary>
		/// <param name="singlePattern">Pattern aus dem der ItemRef ist</param>
		/// <param name="yarnCarrierNumber">Trägereinsatz[1..n]</param>
		short? GetCorrectionValueRight(ISinglePatternData singlePattern, byte yarnCarrierNumber);

		/// <summary>
		/// Liest den Intarsiahöhenkorrekturwert für YA1 - YAX aus
		/// </summary>
		/// <param name="singlePattern">Pattern aus dem der ItemRef ist</param>
		/// <param name="yarnCarrierNumber">Trägereinsatz[1..n]</param>
		short? GetIntarsiaCorrectionValueLeft(ISinglePatternData singlePattern, byte yarnCarrierNumber);

		/// <summary>
		/// Liest den Intarsiahöhenkorrekturwert für YE1 - YEn aus
		/// </summary>
		/// <param name="singlePattern">Pattern aus dem der ItemRef ist</param>
		/// <param name="yarnCarrierNumber">Trägereinsatz[1..n]</param>
		short? GetIntarsiaCorrectionValueRight(ISinglePatternData singlePattern, byte yarnCarrierNumber);

		/// <summary>
		/// Liest die Carrier-Geschwindigkeit der YC1 - YCn aus Messtabelle
		/// </summary>
		/// <param name="singlePattern">Pattern aus dem der ItemRef ist</param>
		/// <param name="yarnCarrierNumber">Trägereinsatz[1..n]</param>
		ushort? GetCarriageSpeed(ISinglePatternData singlePattern, byte yarnCarrierNumber);

		/// <summary>
		/// Liest die Carrier-Geschwindigkeit der XC1 - Xc-Carrier in autarken Tandem aus
		/// </summary>
		/// <param name="singlePattern">Pattern aus dem der ItemRef ist</param>
		/// <param name="yarnCarrierNumber">Trägereinsatz[1..n]</param>
		ushort? GetCarriageSpeedAutarkic(ISinglePatternData singlePattern, byte yarnCarrierNumber);

		/// <summary>
		/// Liest das Carriergeschwindigkeit-Reduktion der XC1 - Xc-Carrier aus
		/// </summary>
		/// <param name="singlePattern">Pattern aus dem der ItemRef ist</param>
		/// <param name="yarnCarrierNumber">Trägereinsatz[1..n]</param>
		byte? GetCarrierSpeedReduction(ISinglePatternData singlePattern, byte yarnCarrierNumber);

		/// <summary>
		/// Liest die Eingriffsbreite von YC1 bis YCn aus
		/// </summary>
		/// <param name="singlePattern">Pattern aus dem der ItemRef ist</param>
		/// <param name="yarnCarrierNumber">Trägereinsatz[1..n]</param>
		/// <returns></returns>
		short? GetEngagingWidth(ISinglePatternData singlePattern, byte yarnCarrierNumber);

		/// <summary>
		/// Liest den Höhenoffset von YC1 bis YCn aus
		/// </summary>
		/// <param name="singlePattern">Pattern aus dem der ItemRef ist</param>
		/// <param name="yarnCarrierNumber">Trägereinsatz[1..n]</param>
		/// <returns></returns>
		sbyte? GetHeightOffset(ISinglePatternData singlePattern, byte yarnCarrierNumber);

		/// <summary>
		/// Liest den Automatische Anpassung von YC1 bis YCn aus
		/// </summary>
		/// <param name="singlePattern">Pattern aus dem der ItemRef ist</param>
		/// <param name="yarnCarrierNumber">Trägereinsatz[1..n]</param>
		/// <returns></returns>
		bool GetIsAutomaticAdjust(ISinglePatternData singlePattern, byte yarnCarrierNumber);

		/// <summary>
		/// Liest den Korrekturwert der Höhe der hochgehobenen Maschenaufnahme der Oberen Schlosshälfte der YC1 - YCn aus
		/// </summary>
		/// <param name="singlePattern">Pattern aus dem der ItemRef ist</param>
		/// <param name="yarnCarrierNumber">Trägereinsatz[1..n]</param>
		/// <returns>Korrektur der Höhe der Maschenaufnahme (Parameter vistop)</returns>
		sbyte? GetCorrectionValueRaised(ISinglePatternData singlePattern, byte yarnCarrierNumber);

		/// <summary>
		/// Liest den Korrekturwert der Höhe der hochgehobenen Maschenaufnahme der Unteren der YC1 - YCn aus
		/// </summary>
		/// <param name="singlePattern">Pattern aus dem der ItemRef ist</param>
		/// <param name="yarnCarrierNumber">Trägereinsatz[1..n]</param>
		/// <returns>Korrektur der Höhe der Maschenaufnahme (Parameter vistopinf)</returns>
		sbyte? GetCorrectionValueLowered(ISinglePatternData singlePattern, byte yarnCarrierNumber);
	}
}
