using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages;

/// <summary>
/// »NFMK-Demo 16: Pin-Position in den Steuerspalten mit Selektion (Index-basiert) (dev)«
///
/// <para>»In dieser Steppung sollen diese Nadeln verwendet werden.«</para>
///
///	<para><b>Platzhalter für die Parameter aus der Ressourcendatei</b></para>
///		<code>0: SelectionQuery</code>
/// </summary>
public sealed class PER_Demo16_PinPositionInControlDataAreaWithSelectionIndexBasedMessage : EvidenceMessage
{
	#region Constructors

	/// <summary>
	/// »NFMK-Demo 16: Pin-Position in den Steuerspalten mit Selektion (Index-basiert) (dev)«
	///
	/// <para>»In dieser Steppung sollen diese Nadeln verwendet werden.«</para>
	///
	///	<para><b>Platzhalter für die Parameter aus der Ressourcendatei</b></para>
	///		<code>0: SelectionQuery</code>
	/// </summary>
	public PER_Demo16_PinPositionInControlDataAreaWithSelectionIndexBasedMessage(
		// ModelError:
		object				context,

		// EvidenceMessage:
		string				selectionQuery,

		// EvidenceMessage:
		Position<uint>?		pinPosition
	) : base(
		EvidenceMessageKind.PER,
		PatternElementRepetitionMessageKind.PER_Demo16_PinPositionInControlDataAreaWithSelectionIndexBased,
		false
	)
	{
		// A null pin position adds no back-reference pin, so the message can point at a selection
		// alone.
		if (pinPosition != null)
		{
			// A single position has no control-data kind, so the third tuple element stays null
			// even for the control-data area.
			BackReferencePins.PinPositions.Add((
				pinPosition.Value.X,
				pinPosition.Value.Y,
				null
			));
		}

		// The development text has no placeholder, so this message registers no parameters.
		DevelopmentMessage =
			"NFMK-Demo 16: Pin-Position in den Steuerspalten mit Selektion (Index-basiert) (dev)";
		// The raw context object is wrapped here, and this is the only place these constructors
		// set it.
		Context = new(context);
		// Exactly one selection query is recorded, matching placeholder 0 (SelectionQuery).
		BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
	}

	/// <summary>
	/// »NFMK-Demo 16: Pin-Position in den Steuerspalten mit Selektion (Index-basiert) (dev)«
	///
	/// <para>»In dieser Steppung sollen diese Nadeln verwendet werden.«</para>
	///
	///	<para><b>Platzhalter für die Parameter aus der Ressourcendatei</b></para>
	///		<code>0: SelectionQuery</code>
	/// </summary>
	public PER_Demo16_PinPositionInControlDataAreaWithSelectionIndexBasedMessage(
		// ModelError:
		object						context,

		// EvidenceMessage:
		IEnumerable<string>			selectionQueryList,

		// EvidenceMessage:
		Position<uint>				pinPosition
	) : base(
		EvidenceMessageKind.PER,
		PatternElementRepetitionMessageKind.PER_Demo16_PinPositionInControlDataAreaWithSelectionIndexBased,
		false
	)
	{
		// This overload takes a non-nullable position, so exactly one pin is always recorded.
		BackReferencePins.PinPositions.Add((
			pinPosition.X,
			pinPosition.Y,
			null
		));

		DevelopmentMessage =
			"NFMK-Demo 16: Pin-Position in den Steuerspalten mit Selektion (Index-basiert) (dev)";
		Context = new(context);
		// Queries are appended in enumeration order, and an empty sequence leaves the selection
		// list unchanged.
		selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
	}

	/// <summary>
	/// »NFMK-Demo 16: Pin-Position in den Steuerspalten mit Selektion (Index-basiert) (dev)«
	///
	/// <para>»In dieser Steppung sollen diese Nadeln verwendet werden.«</para>
	///
	///	<para><b>Platzhalter für die Parameter aus der Ressourcendatei</b></para>
	///		<code>0: SelectionQuery</code>
	/// </summary>
	public PER_Demo16_PinPositionInControlDataAreaWithSelectionIndexBasedMessage(
		// ModelError:
		object						context,

		// EvidenceMessage:
		IEnumerable<string>							selectionQueryList,

		// EvidenceMessage:
		IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>?	pinPositions
	) : base(
		EvidenceMessageKind.PER,
		PatternElementRepetitionMessageKind.PER_Demo16_PinPositionInControlDataAreaWithSelectionIndexBased,
		false
	)
	{
		DevelopmentMessage =
			"NFMK-Demo 16: Pin-Position in den Steuerspalten mit Selektion (Index-basiert) (dev)";
		Context = new(context);
		// Every query from the sequence is appended, and each stays a separate back-reference.
		selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

		// Only this overload can carry a control-data kind per pin, which is what the control-data
		// area needs.
		if (pinPositions != null)
		{
			pinPositions.ForEach(BackReferencePins.PinPositions.Add);
		}
		else
		{
			// A null sequence leaves the pin list empty rather than leaving it untouched.
			BackReferencePins.PinPositions.Clear();
		}
	}

	#endregion
}
