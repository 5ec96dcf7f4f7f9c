/*
 * Reports faulty connection-point control data as an EvidenceMessage of kind SCF, and passes true
 * to the base like the offset message in the same group. All three constructors write one fixed
 * development text, store the context only through a weak reference and add selection queries. One
 * overload takes a single query and an optional pin. Another takes a query list and one pin. The
 * third takes a query list and a tuple list of pins, where null empties the pin list.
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
    /// <para>Die SCF_InvalidKeWithConnectionPointsFoundMessage tritt auf wenn fehlerhafte Anschlusspunkt-<see cref="ControlData"/> gefunden wurde, die das Muster unbrauchbar machen würde.
    /// <br/>Created by: SCF/AnalyzeModule</para>
    /// </summary>
    public sealed class SCF_InvalidKeWithConnectionPointsFoundMessage : EvidenceMessage
    {
        /// <summary>
        /// No pin entry is added when pinPosition has no value.
        /// </summary>
        public SCF_InvalidKeWithConnectionPointsFoundMessage(Object context, String selectionQuery, Position<UInt32>? pinPosition) 
            : base(EvidenceMessageKind.SCF, SortRowsCommonFunctionsMessageKind.SCF_InvalidKeWithConnectionPointsFound, true)
        {
            // The X and Y of the position become the first two tuple items, and the kind slot is
            // null.
            if (pinPosition.HasValue)
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

            this.DevelopmentMessage = "Ungültiges Anschlussmodul gefunden";

            // Because the reference is weak, a reader has to handle TryGetTarget returning false
            // after the context has been collected.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        public SCF_InvalidKeWithConnectionPointsFoundMessage(Object context, IEnumerable<String> selectionQueryList, Position<UInt32> pinPosition)
            : base(EvidenceMessageKind.SCF, SortRowsCommonFunctionsMessageKind.SCF_InvalidKeWithConnectionPointsFound, true)
        {
            // This overload always adds exactly one pin, with a null kind.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            this.DevelopmentMessage = "Ungültiges Anschlussmodul gefunden";

            this.Context = new WeakReference<object>(context);
            // Each query is added through the method group, in enumeration order.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }
        /// <summary>
        /// Erstellt eine SCF_InvalidKeWithConnectionPointsFoundMessage anhand gegebener Parameter
        /// </summary>
        /// <param name="pinPositions">ist NULL so werden vorhandene PinPositions gelöscht.</param>
        public SCF_InvalidKeWithConnectionPointsFoundMessage(Object context, IEnumerable<String> selectionQueryList, IEnumerable<(UInt32?, UInt32, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.SCF, SortRowsCommonFunctionsMessageKind.SCF_InvalidKeWithConnectionPointsFound, true)
        {

            this.DevelopmentMessage = "Ungültiges Anschlussmodul gefunden";

            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // Pins are handled after the queries here. A null sequence clears every pin present,
            // while tuples that are given keep their own kind and nullable X.
            if (pinPositions != null)
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else
                BackReferencePins.PinPositions.Clear();
        }
    }
}
