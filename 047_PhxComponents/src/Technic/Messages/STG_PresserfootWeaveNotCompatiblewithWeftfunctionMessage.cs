/*
 * Builds an STG evidence message reporting that a weft presser-foot instruction conflicts with the
 * yarn carrier's weft function in a row. Each of the three constructors passes the same message
 * kind to the base, sets the same German development text and holds the context only through a
 * weak reference, so the message does not keep it alive. They differ in how back references
 * arrive: one optional pin with one selection query, one required pin with a query list, or a
 * query list with an optional pin collection.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
	public sealed class STG_PresserfootWeaveNotCompatiblewithWeftfunctionMessage : EvidenceMessage
	{
		public STG_PresserfootWeaveNotCompatiblewithWeftfunctionMessage(Object context, String selectionQuery, Position<UInt32>? pinPosition)
			:base(EvidenceMessageKind.STG, (Enum)	ProcessUnitStrokeGenerationMessageKind.STG_PresserfootWeaveNotCompatiblewithWeftfunction, true) 
		{
			// When pinPosition is null no pin is recorded; otherwise X and Y fill the first two
			// tuple items and the ControlDataKind slot stays null.
			if (pinPosition != null)
				BackReferencePins.PinPositions.Add(new ValueTuple<UInt32?, UInt32, ControlDataKind?>(pinPosition.Value.X, pinPosition.Value.Y, null));
			this.DevelopmentMessage = "Die Schuss-Einstreifer Anweisung ist nicht kompatibel\nmit der Schussfunktion des Fadenführers in dieser Reihe.\nMögliche Ursache:\nFalsche Schlittenrichtung oder Systemseite bei den Einstreifertypen 3A oder 3B." ;
			this.Context = new System.WeakReference<object?>(context);
			BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
		}

		public STG_PresserfootWeaveNotCompatiblewithWeftfunctionMessage(Object context, IEnumerable<String> selectionQueryList, Position<UInt32> pinPosition)
			: base(EvidenceMessageKind.STG, (Enum)ProcessUnitStrokeGenerationMessageKind.STG_PresserfootWeaveNotCompatiblewithWeftfunction, true) 
		{
			// The pin is not nullable here, so exactly one pin entry is always added.
			this.BackReferencePins.PinPositions.Add(new ValueTuple<UInt32?, UInt32, ControlDataKind?>(pinPosition.X, pinPosition.Y, null));
			this.DevelopmentMessage = "Die Schuss-Einstreifer Anweisung ist nicht kompatibel\nmit der Schussfunktion des Fadenführers in dieser Reihe.\nMögliche Ursache:\nFalsche Schlittenrichtung oder Systemseite bei den Einstreifertypen 3A oder 3B." ;
			this.Context = new System.WeakReference<object?>(context);
			// Queries are appended in enumeration order; an empty list adds none.
			selectionQueryList.ForEach((Action<String>)BackReferenceStateSelections.SelectionQueries.Add);
		}

		public STG_PresserfootWeaveNotCompatiblewithWeftfunctionMessage(Object context,IEnumerable<String> selectionQueryList, IEnumerable<ValueTuple<UInt32?, UInt32, ControlDataKind?>>? pinPositions)
			: base(EvidenceMessageKind.STG, (Enum)ProcessUnitStrokeGenerationMessageKind.STG_PresserfootWeaveNotCompatiblewithWeftfunction, true)
		{
			this.DevelopmentMessage = "Die Schuss-Einstreifer Anweisung ist nicht kompatibel\nmit der Schussfunktion des Fadenführers in dieser Reihe.\nMögliche Ursache:\nFalsche Schlittenrichtung oder Systemseite bei den Einstreifertypen 3A oder 3B." ;
			this.Context = new System.WeakReference<object?>(context);
			selectionQueryList.ForEach((Action<String>)this.BackReferenceStateSelections.SelectionQueries.Add);
			// A null pinPositions empties the pin list, removing whatever it already held;
			// otherwise each tuple is added unchanged, keeping its own ControlDataKind.
			if (pinPositions != null)
				pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
			else
				BackReferencePins.PinPositions.Clear();
		}	
	}
}
