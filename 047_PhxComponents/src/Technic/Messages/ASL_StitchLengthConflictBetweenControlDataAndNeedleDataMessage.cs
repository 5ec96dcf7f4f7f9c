/*
 * Reports a conflict between the stitch length in the control data and the one in the needle data,
 * as an EvidenceMessage of kind ASL. The base call is the same in all three constructors: the ASL
 * kind, its message kind and false. Every constructor sets the same development text, keeps the
 * context weakly and appends selection queries. Pins are supplied in one of three ways: one
 * optional pin with a single query, one required pin with several queries, or a tuple list with
 * several queries, where null clears the pin list.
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
    /// <para>Die ASL_StitchLengthConflictBetweenControlDataAndNeedleDataMessage wird generiert falls an gewissen stellen die im NadelJoker eingetragene Maschenlänge teilweise erst ausserhalb der StrickArea (> 80) enden und möglicherweise durch einen NPJ behoben werden kann
    /// <br/>Created by: ASL/PreProcess</para>
    /// </summary>
    public sealed class ASL_StitchLengthConflictBetweenControlDataAndNeedleDataMessage : EvidenceMessage
    {
        /// <summary>
        /// If pinPosition is null, the pin list stays as the base constructor left it.
        /// </summary>
        public ASL_StitchLengthConflictBetweenControlDataAndNeedleDataMessage(Object context, String selectionQuery, Position<UInt32>? pinPosition) 
            : base(EvidenceMessageKind.ASL, ProcessUnitAdjustStitchLengthsMessageKind.ASL_StitchLengthConflictBetweenControlDataAndNeedleData, false)
        {
            if (pinPosition.HasValue)
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

            // The development text is the same in all three overloads, so changing it means
            // changing each of them.
            this.DevelopmentMessage = "NPJ aufgrund Maschenlängenkonflikt Steuerspalte zu Mustereintrag";

            // Only a weak reference is kept, so the message does not keep the context alive. Once
            // the context is collected, TryGetTarget returns false.
            this.Context = new WeakReference<object>(context);
            // The single query is appended unchanged.
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        public ASL_StitchLengthConflictBetweenControlDataAndNeedleDataMessage(Object context, IEnumerable<String> selectionQueryList, Position<UInt32> pinPosition)
            : base(EvidenceMessageKind.ASL, ProcessUnitAdjustStitchLengthsMessageKind.ASL_StitchLengthConflictBetweenControlDataAndNeedleData, false)
        {
            // Pins from this overload always carry a null kind in the third tuple slot.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            this.DevelopmentMessage = "NPJ aufgrund Maschenlängenkonflikt Steuerspalte zu Mustereintrag";

            this.Context = new WeakReference<object>(context);
            // The method group passes each query to Add in the order the sequence yields it.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }
        /// <summary>
        /// Erstellt eine ASL_StitchLengthConflictBetweenControlDataAndNeedleDataMessage anhand gegebener Parameter
        /// </summary>
        /// <param name="pinPositions">ist NULL so werden vorhandene PinPositions gelöscht.</param>
        public ASL_StitchLengthConflictBetweenControlDataAndNeedleDataMessage(Object context, IEnumerable<String> selectionQueryList, IEnumerable<(UInt32?, UInt32, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.ASL, ProcessUnitAdjustStitchLengthsMessageKind.ASL_StitchLengthConflictBetweenControlDataAndNeedleData, false)
        {

            this.DevelopmentMessage = "NPJ aufgrund Maschenlängenkonflikt Steuerspalte zu Mustereintrag";

            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // Here pins are handled after the queries. Given tuples keep their own X, Y and kind,
            // including a null X. A null sequence instead clears the pin list.
            if (pinPositions != null)
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else
                BackReferencePins.PinPositions.Clear();
        }
    }
}
