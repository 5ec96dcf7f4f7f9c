using JetBrains.Annotations;

using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using System;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	/// Schnittstelle zu einem Eintrag einer Garnmeßrad-Tabelle
	/// </summary>
	public interface ITableItemRefYarnMeasureWheel : ITableItemRefParameterBase<ITableItemRefNodeYarnMeasureWheel>
	{
		/// <summary>
		/// Wird nach einer Änderung eines Wertes eines ITableItemRefYarnMeasureWheels aufgerufen.
		/// </summary>
		event EventHandler<EventArgs<TableItemRefYarnMeasureWheelProperties>> TableItemChanged;

		/// <summary>
		/// Eindeutige Nummer[1..maxCarriage] des Garnmessrades
		/// </summary>
		byte YarnMeasureWheelNumber { get; set; }

		/// <summary>
		/// Gibt eine Kopie dieses ITableItemRefYarnMeasureWheels zurück.
		/// </summary>
		/// <returns>Kopie dieses ITableItemRefYarnMeasureWheels</returns>
		[NotNull]
		ITableItemRefYarnMeasureWheel PhxClone();

		/// <summary>
		/// Haupt-Knoten der ITableItemRefYarnMeasureWheels
		/// </summary>
		[NotNull]
		ITableItemRefNodeYarnMeasureWheel MainNode { get; }

		/// <summary>
		/// Gibt die Beschreibung
		/// </summary>
		/// <param name="singlePattern">Pattern aus dem der ItemRef ist</param>
		/// <returns>die Beschreibung</returns>
		string GetDescription([NotNull] ISinglePatternData singlePattern);

		/// <summary>
		/// Gibt den Key des Yarn Carriers
		///	</summary>
		/// <param name="singlePattern">Pattern aus dem der ItemRef ist</param>
		/// <returns>der Key des YC's</returns>
		Key16 GetYYarnCarrierKey([NotNull] ISinglePatternData singlePattern);

		/// <summary>
		/// Gibt die YCU Nummer [1...Y_MAX_NUM] der ITableItemRefYarnMeasureWheel
		/// </summary>
		/// <param name="singlePattern">Pattern aus dem der ItemRef ist</param>
		/// <returns> Wert des Ycu-Yarn-Carrier-Units </returns>
		byte GetYCUNumber([NotNull] ISinglePatternData singlePattern);

		/// <summary>
		/// Gibt die Korrekturwert der Zuordnungstabelle Garnmeßräder
		/// </summary>
		/// <param name="singlePattern">Pattern aus dem der ItemRef ist</param>
		/// <returns>Korrekturwert [100m / 360]*10</returns>
		short GetCorrection([NotNull] ISinglePatternData singlePattern);
	}
}
