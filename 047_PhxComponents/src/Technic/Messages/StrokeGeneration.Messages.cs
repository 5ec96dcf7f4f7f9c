/*
 * Defines two sealed evidence messages that stroke generation raises when no configured system can
 * carry out a needle action on a given needlebed: one for loop sinking and one for transfer. Each
 * class has three constructors that differ only in how back-references are supplied: a single
 * selection query with an optional pin, a query list with one required pin, or a query list with
 * an optional sequence of pin tuples. Every constructor passes the STG kind, its specific message
 * kind and true to the base. It records the needlebed both as a message parameter and as a
 * property, sets a German development text whose {0} placeholder takes that parameter, and holds
 * the context only weakly.
 */
using Phx.Extensions;
using Phx.Components.Data.PatternData.State;
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Infrastructure;

namespace Phx.Components.Technic.Messages
{
	/// <summary>
	/// The loop-sinking variant. The constructors share the same base kind and development text, so
	/// a text change must be made in all three.
	/// </summary>
	public sealed class STG_NoSystemIsConfiguredForLoopSinkingMessage : EvidenceMessage
	{
		/// <summary>
		/// Holds the same value passed to AddParameter, so callers can read the needlebed without
		/// parsing parameters.
		/// </summary>
		public string Needlebed { get; private set; }

		public STG_NoSystemIsConfiguredForLoopSinkingMessage(
			string Needlebed, 
			object context, 
			string selectionQuery, 
			Position<uint>? pinPosition
			)
			: base(EvidenceMessageKind.STG, (Enum)ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForLoopSinking, true)
			{
			// ToString is called on the string argument, so a null needlebed throws here before
			// anything else is recorded.
			AddParameter(nameof(Needlebed), Needlebed.ToString());
			this.Needlebed = Needlebed;
			// A pin is recorded only when a position is given, with no loop information. Passing
			// null leaves the pin list untouched.
			if (pinPosition.HasValue) BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
			DevelopmentMessage = "Kein System kann gemäß Systemkonfiguration die Nadelaktion Nachkulieren auf dem Nadelbett {0} ausführen.";
			// A WeakReference means the message does not keep the context alive; readers must
			// expect the target to have been collected.
			Context = new WeakReference<object>(context);
			BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
		}
		
		public STG_NoSystemIsConfiguredForLoopSinkingMessage(
			string Needlebed, 
			object context, 
			IEnumerable<string> selectionQueryList, 
			Position<uint> pinPosition
			) : 
			base(EvidenceMessageKind.STG, 
				(Enum)ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForLoopSinking, 
				true)
			{
			AddParameter(nameof(Needlebed), Needlebed.ToString());
			this.Needlebed = Needlebed;
			// This overload takes a non-nullable position, so exactly one pin is always added. Its
			// uint X widens to the tuple's uint?.
			BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
			DevelopmentMessage = "Kein System kann gemäß Systemkonfiguration die Nadelaktion Nachkulieren auf dem Nadelbett {0} ausführen.";
			Context = new WeakReference<object>(context);
			// Each query in the list is handed to SelectionQueries.Add.
			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
		}

		public STG_NoSystemIsConfiguredForLoopSinkingMessage(
			
			string Needlebed, 
			object context, 
			IEnumerable<string> selectionQueryList, 
			IEnumerable<(uint? X, uint Y, ControlDataKind? LoopInformation)>? pinPositions
			) : 
			base(EvidenceMessageKind.STG, 
				(Enum)ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForLoopSinking, 
				true)
			{
			AddParameter(nameof(Needlebed), Needlebed.ToString());
			this.Needlebed = Needlebed;
			DevelopmentMessage = "Kein System kann gemäß Systemkonfiguration die Nadelaktion Nachkulieren auf dem Nadelbett {0} ausführen.";
			Context = new WeakReference<object>(context);
			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
			// Tuples are added unchanged, so pins may carry a null X or loop information. A null
			// sequence instead empties the pin list, so the message carries no pin references.
			if (pinPositions != null) pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
			else BackReferencePins.PinPositions.Clear();
		}
	}

	/// <summary>
	/// The transfer counterpart, built the same way but with the transfer message kind and text.
	/// </summary>
	public sealed class STG_NoSystemIsConfiguredForTransferMessage : EvidenceMessage
	{
		public string Needlebed { get; private set; }

		public STG_NoSystemIsConfiguredForTransferMessage(
			string Needlebed, 
			object context, 
			string selectionQuery, 
			Position<uint>? pinPosition)
			: 
			base(EvidenceMessageKind.STG, (Enum)ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForTransfer, true) 
			{
			AddParameter(nameof(Needlebed), Needlebed.ToString());
			this.Needlebed = Needlebed;
			// As in the loop-sinking message, a missing position adds no pin.
			if (pinPosition.HasValue) BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
			DevelopmentMessage = "Kein System kann gemäß Systemkonfiguration die Nadelaktion Umhängen (Geben) auf dem Nadelbett {0} ausführen.";
			Context = new WeakReference<object>(context);
			BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
		}
		public STG_NoSystemIsConfiguredForTransferMessage(
			string Needlebed, 
			object context, 
			IEnumerable<string> selectionQueryList, 
			Position<uint> pinPosition
			) : 
			base(EvidenceMessageKind.STG, 
				(Enum)ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForTransfer, 
				true)
			{
			AddParameter(nameof(Needlebed), Needlebed.ToString());
			this.Needlebed = Needlebed;
			// Always adds exactly one pin with null loop information.
			BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
			DevelopmentMessage = "Kein System kann gemäß Systemkonfiguration die Nadelaktion Umhängen (Geben) auf dem Nadelbett {0} ausführen.";
			Context = new WeakReference<object>(context);
			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
		}
		public STG_NoSystemIsConfiguredForTransferMessage(
			
			string Needlebed, 
			object context, 
			IEnumerable<string> selectionQueryList, 
			IEnumerable<(uint? X, uint Y, ControlDataKind? LoopInformation)>? pinPositions
			) : 
			base(EvidenceMessageKind.STG, 
				(Enum)ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForTransfer, 
				true)
			{
			AddParameter(nameof(Needlebed), Needlebed.ToString());
			this.Needlebed = Needlebed;
			DevelopmentMessage = "Kein System kann gemäß Systemkonfiguration die Nadelaktion Umhängen (Geben) auf dem Nadelbett {0} ausführen.";
			Context = new WeakReference<object>(context);
			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
			// Pins follow the queries. A null sequence clears the pin list rather than leaving it
			// as it was.
			if (pinPositions != null) pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
			else BackReferencePins.PinPositions.Clear();
		}
	}
}
