using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages;

/// <summary>
/// »NFMK-Demo 21: Erster Eintrag in Tabelle {0} selektieren (dev)«
///
/// <para>»Immer am Anfang der Nacht den ersten Eintrag in der Tabelle selektieren.«</para>
///
///	<para><b>Platzhalter für die Parameter aus der Ressourcendatei</b></para>
///		<code>0: Table</code>
/// </summary>
public sealed class PER_Demo21_SelectFirstTableItemCarriageSpeedMessage : EvidenceMessage
{
	#region Constructors

	/// <summary>
	/// »NFMK-Demo 21: Erster Eintrag in Tabelle {0} selektieren (dev)«
	///
	/// <para>»Immer am Anfang der Nacht den ersten Eintrag in der Tabelle selektieren.«</para>
	///
	///	<para><b>Platzhalter für die Parameter aus der Ressourcendatei</b></para>
	///		<code>0: Table</code>
	/// </summary>
	public PER_Demo21_SelectFirstTableItemCarriageSpeedMessage(
		// EvidenceMessage:
		string						Table,

		// EvidenceMessage:
		Position<uint>				pinPosition
	) : base(
		EvidenceMessageKind.PER,
		PatternElementRepetitionMessageKind.PER_Demo21_SelectFirstTableItemCarriageSpeed,
		false
	)
	{
		// The parameter name "Table" must match placeholder {0} in the resource text. The value is
		// stored as given, so a null table fails here.
		AddParameter(nameof(Table), Table.ToString());
		// The same value is kept as a typed property alongside the string parameter.
		this.Table = Table;

		// A single position carries no control-data kind.
		BackReferencePins.PinPositions.Add((
			pinPosition.X,
			pinPosition.Y,
			null
		));

		// The {0} in this text is filled from the "Table" parameter registered above.
		DevelopmentMessage = "NFMK-Demo 21: Erster Eintrag in Tabelle {0} selektieren (dev)";
	}

	/// <summary>
	/// »NFMK-Demo 21: Erster Eintrag in Tabelle {0} selektieren (dev)«
	///
	/// <para>»Immer am Anfang der Nacht den ersten Eintrag in der Tabelle selektieren.«</para>
	///
	///	<para><b>Platzhalter für die Parameter aus der Ressourcendatei</b></para>
	///		<code>0: Table</code>
	/// </summary>
	public PER_Demo21_SelectFirstTableItemCarriageSpeedMessage(
		// EvidenceMessage:
		string										Table,

		// EvidenceMessage:
		IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>?	pinPositions
	) : base(
		EvidenceMessageKind.PER,
		PatternElementRepetitionMessageKind.PER_Demo21_SelectFirstTableItemCarriageSpeed,
		false
	)
	{
		// The parameter name "Table" must match placeholder {0} in the resource text.
		AddParameter(nameof(Table), Table.ToString());
		this.Table = Table;

		if (pinPositions != null)
		{
			// Pins are copied in enumeration order, including any control-data kind.
			pinPositions.ForEach(BackReferencePins.PinPositions.Add);
		}
		else
		{
			// A null sequence leaves the pin list empty.
			BackReferencePins.PinPositions.Clear();
		}

		DevelopmentMessage = "NFMK-Demo 21: Erster Eintrag in Tabelle {0} selektieren (dev)";
	}

	#endregion

	#region Public Properties

	/// <summary>
	/// <para>»NFMK-Demo 21: Erster Eintrag in Tabelle {0} selektieren (dev)«</para>
	///
	/// <para><b>Platzhalter für die Parameter aus der Ressourcendatei</b></para>
	///		<code>0: Table</code>
	/// </summary>
	public string				Table { get; private set; }
	#endregion
}
