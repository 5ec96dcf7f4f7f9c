using JetBrains.Annotations;

using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using System;

namespace Phx.Components.Data.PatternData.Tables
{
	/// <summary>
	/// Interface eines Eintrags der Yarn Carrier-Tabelle.
	/// </summary>
	public interface ITableItemRefYc : ITableItemRefNodesProviderBase<ITableItemRefNodeYc>
	{
		/// <summary>
		/// Wird nach einer Änderung eines Wertes eines ITableItemRefYc aufgerufen.
		/// </summary>
		event EventHandler<EventArgs<TableItemRefYcProperties>> TableItemChanged;

		/// <summary>
		/// Gibt eine Kopie dieses ITableItemRefYcs zurück.
		/// </summary>
		/// <returns>Kopie dieses ITableItemRefYcs</returns>
		[NotNull]
		ITableItemRefYc PhxClone();

		/// <summary>
		/// Setzt den Inhalt dieser Tabelle auf die Werte des Standard-Tabelle
		/// </summary>
		void Reset();

		/// <summary>
		/// Referenz-Tabelle der Technikfarben
		/// </summary>
		[NotNull]
		ITableRefTechnicColor TableTechnicColor { get; }

		/// <summary>
		/// Referenz-Tabelle der Technikfarben
		/// </summary>
		[NotNull]
		IYcData YcData { get; }

		/// <summary>
		/// Haupt-Knoten der YC's Tabelle.
		/// </summary>
		ITableItemRefNodeYc MainNode { get; }

		/// <summary>
		/// Gibt die Beschreibung
		/// </summary>
		/// <param name="singlePattern">Pattern aus dem der ItemRef ist</param>
		/// <returns>die Beschreibung</returns>
		string GetDescription([NotNull] ISinglePatternData singlePattern);

		/// <summary>
		/// Synchronized method to get the LeftHomePosition (subThread-save)
		/// </summary>
		/// <param name="singlePattern">Pattern aus dem der ItemRef ist</param>
		/// <returns>der LeftHomePosition</returns>
		byte GetLeftHomePosition([NotNull] ISinglePatternData singlePattern);

		/// <summary>
		/// Synchronized method to get the RightHomePosition (subThread-save)
		/// </summary>
		/// <param name="singlePattern">Pattern aus dem der ItemRef ist</param>
		/// <returns>der RightHomePosition</returns>
		byte GetRightHomePosition([NotNull] ISinglePatternData singlePattern);

		/// <summary>
		/// Synchronized method to set the Description (subThread-save)
		/// </summary>
		/// <param name="singlePattern">Pattern aus dem der ItemRef ist</param>
		/// <param name="value">Wert</param>
		void SetDescription([NotNull] ISinglePatternData singlePattern, string value);

		/// <summary>
		/// Synchronized method to set the LeftHomePosition (subThread-save)
		/// </summary>
		/// <param name="singlePattern">Pattern aus dem der ItemRef ist</param>
		/// <param name="value">Wert</param>
		void SetLeftHomePosition([NotNull] ISinglePatternData singlePattern, byte value);

		/// <summary>
		/// Synchronized method to set the RightHomePosition (subThread-save)
		/// </summary>
		/// <param name="singlePattern">Pattern aus dem der ItemRef ist</param>
		/// <param name="value">Wert</param>
		void SetRightHomePosition([NotNull] ISinglePatternData singlePattern, byte value);

		/// <summary>
		/// Muss dieser YC auf der Zielmaschine verwendet werden können?
		/// </summary>
		bool IsValidForCurrentMachine { get; set; }

		/// <summary>
		/// Basispositionen von RSC-Kamaluren ab Maschinenversion 7.0.1
		/// </summary>
		BasePosition BasePosition { get; set; }

		/// <summary>
		/// YC-Typ
		/// </summary>
		YcType YarnCarrierType { get; }

		/// <summary>
		/// Kabinettbreite des Trägers
		/// </summary>
		int CabinetWidth { get; }

		/// <summary>
		/// Setzt den Typ und Breite
		/// </summary>
		/// <param name="type">der Typ</param>
		/// <param name="cabWidth">Kabinettbreite des Trägers in X-Schritten</param>
		void SetTypeAndCabinetWidth(YcType type, int cabWidth);

		/// <summary>
		/// Vollfashion-Position
		/// </summary>
		bool IsFullyFashionBasePosition { get; set; }

		/// <summary>
		/// Eingriffs-Breite bzw. Abtrag-Breite links
		/// </summary>
		short EngagingWidthLeft { get; set; }

		/// <summary>
		/// Eingriffs-Breite bzw. Abtrag-Breite rechts
		/// </summary>
		short EngagingWidthRight { get; set; }

		/// <summary>
		/// NCC-Wert
		/// </summary>
		short NCCValue { get; set; }

		/// <summary>
		/// Y/R-all Flag
		/// </summary>
		bool IsYRall { get; set; }

		/// <summary>
		/// Einstrickperiode.
		/// </summary>
		KnitInSetting KnitInSetting { get; set; }

		/// <summary>
		/// Ist der Garnträger im Muster verwendet? (Entry => Garn)
		/// </summary>
		bool IsUsed { get; }

		/// <summary>
		/// Erzwinge Verwendung für aktuelle Maschine?
		/// </summary>
		bool IsForceUseForMachine { get; set; }

		/// <summary>
		/// Flag zur Identifizierung von ausgeschlossenen Yarn Carriers von der Klammerung
		/// </summary>
		/// <see cref="E:CPS.PSData.YCExcludingClamping"/>
		bool IsExcludingYcForClamping { get; set; }

		/// <summary>
		/// Track
		/// </summary>
		byte Track { get; }

		/// <summary>
		/// Zuordnung Garnmessrad/Yarnmeasurewheel
		/// </summary>
		byte YarnMeasureWheelNumber { get; set; }

		/// <summary>
		/// Zuordnung Technikfarben/TechnicColor
		/// </summary>
		[CanBeNull]
		ITableRefYc Table { get; }

		/// <summary>
		/// Zuordnung Garn
		/// </summary>
		Key16 AssignedYarnColor { get; set; }

		/// <summary>
		/// Zuordnung/Zusatzinfo zu Lieferanten bzw. Hersteller
		/// </summary>
		Key16? FournisseurGroup { get; set; }

		/// <summary>
		/// Kommentar Lieferanten Zusatzinfo
		/// </summary>
		[NotNull]
		string FournisseurComment { get; set; }

		/// <summary>
		/// Kommentar ad Yarncarrier
		/// </summary>
		[NotNull]
		string Comment { get; set; }

		/// <summary>
		/// Garnträger Einzug Sen2
		/// </summary>
		byte RailInSEN2 { get; set; }

		/// <summary>
		/// Garnträger Einzug Sen3
		/// </summary>
		byte RailInSEN3 { get; set; }

		/// <summary>
		/// Garnträger Einzug Sen4
		/// </summary>
		byte RailInSEN4 { get; set; }

		/// <summary>
		/// Basisposition von RSC-Kamaluren ab Maschinenversion 7.0.1
		/// </summary>
		BasePosition BasePositionSEN2 { get; set; }

		/// <summary>
		/// Basisposition von RSC-Kamaluren ab Maschinenversion 7.0.1
		/// </summary>
		BasePosition BasePositionSEN3 { get; set; }

		/// <summary>
		/// Basisposition von RSC-Kamaluren ab Maschinenversion 7.0.1
		/// </summary>
		BasePosition BasePositionSEN4 { get; set; }

		/// <summary>
		/// Einstrickseite von der anderen Seite ausgewählt
		/// </summary>
		bool IsKnitInOppositeSide { get; set; }

		/// <summary>
		/// Float-FF Übergang
		/// </summary>
		bool IsFloatFFTransition { get; set; }

		/// <summary>
		/// Einstrick vor Arbeitsbrett-Start
		/// </summary>
		bool IsKnitInBeforeStart { get; set; }

		/// <summary>
		/// Zuordnung Zwangsführung rechts
		/// </summary>
		UnionKeKeyOrId BorderFixationRightKnittingElement { get; set; }

		/// <summary>
		/// Zuordnung Zwangsführung links
		/// </summary>
		UnionKeKeyOrId BorderFixationLeftKnittingElement { get; set; }

		/// <summary>
		/// Zwangsführungsabstand
		/// </summary>
		ushort BorderFixationDistance { get; set; }

		/// <summary>
		/// Yarn-Type. Verwendung abgelehnt.
		/// </summary>
		[Obsolete("Umstellung auf Technikfarben-Tabelle")]
		char? YarnType { get; set; }
		
		/// <summary>
		/// zum GarnTräger zugeordnete Kalammereinheit bei Verarbeitung auARTas
		/// </summary>
		CollectionClampUnit ClampUnit { get; set; }

		/// <summary>
		/// Yarn-Carrier unter gleichen Garnträger in Sintralboard verwenden 
		/// </summary>
		[NotNull]
		string YarnCarrierSintralName { get; set; }

		/// <summary>
		/// Ist Garträger für schreibenden Einstrick in Zwischenraum zugelassen
		/// </summary>
		bool IsKnitToInterspace { get; set; }
	}
}
