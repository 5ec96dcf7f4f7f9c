/*
 * Builds an evidence message of kind IBO_InvalidSymbolOrCombinationOfSymbolsInRepeatRow that
 * carries one string parameter, a weakly held context object, back-reference selection queries and
 * pin positions. The three constructors follow the same order as the pattern-element failure
 * message. They differ only in taking one query with an optional pin, a query list with one
 * required pin, or a query list with a pin list.
 */
using System;
using System.Collections.Generic;
using Phx.Extensions;
using Phx.Components.Infrastructure;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data;

namespace Phx.Components.Technic.Messages {

    public sealed class IBO_InvalidSymbolOrCombinationOfSymbolsInRepeatRowMessage : EvidenceMessage {

        public string keName { get; private set; }

        public IBO_InvalidSymbolOrCombinationOfSymbolsInRepeatRowMessage(string keName, object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.IBO, ProcessUnitIntarsiaBorderMessageKind.IBO_InvalidSymbolOrCombinationOfSymbolsInRepeatRow, true) {
            // keName must be non-null, because ToString on a null string throws before any state
            // is set. The fixed message text here has no placeholders.
            AddParameter("keName", keName.ToString());

            this.keName = keName;

            // A pin is recorded only when pinPosition has a value, as (X, Y, null) with no
            // ControlDataKind.
            if (pinPosition != null) BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

            this.DevelopmentMessage = "Unzulässiges Symbol oder unzulässige Kombination von Symbolen in Wiederholreihe des Strickelements";
            this.Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public IBO_InvalidSymbolOrCombinationOfSymbolsInRepeatRowMessage(
            string keName,
            object context,
            IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition)
            : base(EvidenceMessageKind.IBO, ProcessUnitIntarsiaBorderMessageKind.IBO_InvalidSymbolOrCombinationOfSymbolsInRepeatRow, true) {
            AddParameter("keName", keName.ToString());

            this.keName = keName;

            // Position is a non-nullable value here, so exactly one pin is always recorded.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            this.DevelopmentMessage = "Unzulässiges Symbol oder unzulässige Kombination von Symbolen in Wiederholreihe des Strickelements";
            // The context is held weakly, so this message never keeps it alive.
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public IBO_InvalidSymbolOrCombinationOfSymbolsInRepeatRowMessage(
            string keName,
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<(uint?, uint, ControlDataKind?)>? pinPositions)
            : base(EvidenceMessageKind.IBO, ProcessUnitIntarsiaBorderMessageKind.IBO_InvalidSymbolOrCombinationOfSymbolsInRepeatRow, true) {
            AddParameter("keName", keName.ToString());

            this.keName = keName;

            this.DevelopmentMessage = "Unzulässiges Symbol oder unzulässige Kombination von Symbolen in Wiederholreihe des Strickelements";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            // Passing null clears PinPositions instead of leaving the inherited contents in place.
            if (pinPositions != null) pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else BackReferencePins.PinPositions.Clear();
        }
    }
}
