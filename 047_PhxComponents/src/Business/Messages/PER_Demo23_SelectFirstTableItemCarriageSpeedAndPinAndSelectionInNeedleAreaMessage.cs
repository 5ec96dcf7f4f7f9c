using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages;

/// <summary>
/// »NFMK-Demo 23: Erster Eintrag in Tabelle {0} selektieren (dev)«
///
/// <para>»Immer am Anfang der Nacht den ersten Eintrag in der Tabelle selektieren.«</para>
///
/// <para>»Die Nadel für die Garbensortierung kann zu jedem Zeitpunkt der Aufstricknacht geschaltet werden.«</para>
///
///	<para><b>Platzhalter für die Parameter aus der Ressourcendatei</b></para>
///		<code>0: Table</code>
/// </summary>
public sealed class PER_Demo23_SelectFirstTableItemCarriageSpeedAndPinAndSelectionInNeedleAreaMessage : EvidenceMessage
{
	#region Constructors

	/// <summary>
	/// »NFMK-Demo 23: Erster Eintrag in Tabelle {0} selektieren (dev)«
	///
	/// <para>»Immer am Anfang der Nacht den ersten Eintrag in der Tabelle selektieren.«</para>
	///
	/// <para>»Die Nadel für die Garbensortierung kann zu jedem Zeitpunkt der Aufstricknacht geschaltet werden.«</para>
	///
	///	<para><b>Platzhalter für die Parameter aus der Ressourcendatei</b></para>
	///		<code>0: Table</code>
	/// </summary>
	public PER_Demo23_SelectFirstTableItemCarriageSpeedAndPinAndSelectionInNeedleAreaMessage(
		// EvidenceMessage:
		string						Table,

		// ModelError:
		object						context,

		// EvidenceMessage:
		string						selectionQuery,

		// EvidenceMessage:
		Position<uint>?				pinPosition
	) : base(
		EvidenceMessageKind.PER,
		PatternElementRepetitionMessageKind.PER_Demo23_SelectFirstTableItemCarriageSpeedAndPinAndSelectionInNeedleArea,
		false
	)
	{
		// The parameter name "Table" must match placeholder {0}. This message also has context and
		// a selection, unlike Demo 21 and 22.
		AddParameter(nameof(Table), Table.ToString());
		// The same value is kept as a typed property alongside the string parameter.
		this.Table = Table;

		// A null pin position adds no pin, so only the table and the selection are referenced.
		if (pinPosition != null)
		{
			// A single position carries no control-data kind.
			BackReferencePins.PinPositions.Add((
				pinPosition.Value.X,
				pinPosition.Value.Y,
				null
			));
		}

		// The {0} in this text is filled from the "Table" parameter registered above.
		DevelopmentMessage = "NFMK-Demo 23: Erster Eintrag in Tabelle {0} selektieren (dev)";
		// The context is set only by constructors that take a selection.
		Context = new(context);
		// Exactly one selection query is recorded.
		BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
	}

	/// <summary>
	/// »NFMK-Demo 23: Erster Eintrag in Tabelle {0} selektieren (dev)«
	///
	/// <para>»Immer am Anfang der Nacht den ersten Eintrag in der Tabelle selektieren.«</para>
	///
	/// <para>»Die Nadel für die Garbensortierung kann zu jedem Zeitpunkt der Aufstricknacht geschaltet werden.«</para>
	///
	///	<para><b>Platzhalter für die Parameter aus der Ressourcendatei</b></para>
	///		<code>0: Table</code>
	/// </summary>
	public PER_Demo23_SelectFirstTableItemCarriageSpeedAndPinAndSelectionInNeedleAreaMessage(
		// EvidenceMessage:
		string						Table,

		// ModelError:
		object						context,

		// EvidenceMessage:
		IEnumerable<string>			selectionQueryList,

		// EvidenceMessage:
		Position<uint>				pinPosition
	) : base(
		EvidenceMessageKind.PER,
		PatternElementRepetitionMessageKind.PER_Demo23_SelectFirstTableItemCarriageSpeedAndPinAndSelectionInNeedleArea,
		false
	)
	{
		// The parameter name "Table" must match placeholder {0} in the resource text.
		AddParameter(nameof(Table), Table.ToString());
		this.Table = Table;

		// This overload takes a non-nullable position, so exactly one pin is always recorded.
		BackReferencePins.PinPositions.Add((
			pinPosition.X,
			pinPosition.Y,
			null
		));

		DevelopmentMessage = "NFMK-Demo 23: Erster Eintrag in Tabelle {0} selektieren (dev)";
		Context = new(context);
		// Queries are appended in enumeration order, and an empty sequence adds none.
		selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
	}

	/// <summary>
	/// »NFMK-Demo 23: Erster Eintrag in Tabelle {0} selektieren (dev)«
	///
	/// <para>»Immer am Anfang der Nacht den ersten Eintrag in der Tabelle selektieren.«</para>
	///
	/// <para>»Die Nadel für die Garbensortierung kann zu jedem Zeitpunkt der Aufstricknacht geschaltet werden.«</para>
	///
	///	<para><b>Platzhalter für die Parameter aus der Ressourcendatei</b></para>
	///		<code>0: Table</code>
	/// </summary>
	public PER_Demo23_SelectFirstTableItemCarriageSpeedAndPinAndSelectionInNeedleAreaMessage(
		// EvidenceMessage:
		string						Table,

		// ModelError:
		object										context,

		// EvidenceMessage:
		IEnumerable<string>							selectionQueryList,

		// EvidenceMessage:
		IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>?	pinPositions
	) : base(
		EvidenceMessageKind.PER,
		PatternElementRepetitionMessageKind.PER_Demo23_SelectFirstTableItemCarriageSpeedAndPinAndSelectionInNeedleArea,
		false
	)
	{
		// The parameter name "Table" must match placeholder {0} in the resource text.
		AddParameter(nameof(Table), Table.ToString());
		this.Table = Table;

		DevelopmentMessage = "NFMK-Demo 23: Erster Eintrag in Tabelle {0} selektieren (dev)";
		Context = new(context);
		// Every query from the sequence is appended in order.
		selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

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
	}

	#endregion

	#region Public Properties

	/// <summary>
	/// <para>»NFMK-Demo 23: Erster Eintrag in Tabelle {0} selektieren (dev)«</para>
	///
	/// <para><b>Platzhalter für die Parameter aus der Ressourcendatei</b></para>
	///		<code>0: Table</code>
	/// </summary>
	public string				Table { get; private set; }
	#endregion
}
