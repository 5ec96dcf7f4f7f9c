/*
 * Reports invalid row- or column-offset control data as an EvidenceMessage of kind SCF. Its base
 * call passes true, where the ALI and ASL messages pass false. Each of the three constructors sets
 * one fixed development text, wraps the context in a weak reference and appends selection queries
 * to the back-reference selections. The overloads differ only in their inputs: a single query with
 * an optional pin, a query list with one pin, or a query list with a whole pin list.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// <para>Die SCF_InvalidKeOffsetFoundMessage tritt auf wenn fehlerhafte Reihen- oder Spalten-Offset-<see cref="ControlData"/>
    /// gefunden wurde, die das Muster unbrauchbar machen würde.
    /// <br/>Created by: SCF/AnalyzeModule</para>
    /// </summary>
    public sealed class SCF_InvalidKeOffsetFoundMessage : EvidenceMessage
    {
        /// <summary>
        /// Passing a null pinPosition records the finding without any pin.
        /// </summary>
        public SCF_InvalidKeOffsetFoundMessage(Object context, String selectionQuery, Position<UInt32>? pinPosition) 
            : base(EvidenceMessageKind.SCF, SortRowsCommonFunctionsMessageKind.SCF_InvalidKeOffsetFound, true)
        {
            if (pinPosition.HasValue)
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

            // The same text is repeated in every overload.
            this.DevelopmentMessage = "Ungültiger Reihen- oder Spalten-Offset gefunden";

            // The message holds the context weakly, so the context can be collected while the
            // message is still in use.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        public SCF_InvalidKeOffsetFoundMessage(Object context, IEnumerable<String> selectionQueryList, Position<UInt32> pinPosition)
            : base(EvidenceMessageKind.SCF, SortRowsCommonFunctionsMessageKind.SCF_InvalidKeOffsetFound, true)
        {
            // Each pin built here becomes (X, Y, null), with no ControlDataKind.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            this.DevelopmentMessage = "Ungültiger Reihen- oder Spalten-Offset gefunden";

            this.Context = new WeakReference<object>(context);
            // Queries are appended one by one in the order they are enumerated.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }
        /// <summary>
        /// Erstellt eine SCF_InvalidKeOffsetFoundMessage anhand gegebener Parameter
        /// </summary>
        /// <param name="pinPositions">ist NULL so werden vorhandene PinPositions gelöscht.</param>
        public SCF_InvalidKeOffsetFoundMessage(Object context, IEnumerable<String> selectionQueryList, IEnumerable<(UInt32?, UInt32, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.SCF, SortRowsCommonFunctionsMessageKind.SCF_InvalidKeOffsetFound, true)
        {

            this.DevelopmentMessage = "Ungültiger Reihen- oder Spalten-Offset gefunden";

            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // Passing null clears the pin list instead of adding to it. An empty sequence leaves
            // the list unchanged.
            if (pinPositions != null)
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else
                BackReferencePins.PinPositions.Clear();
        }
    }
}
