/*
 * Builds the collision-prevention message for a collision between two yarn carriers, recording
 * both carrier names as parameters and as properties. The base flag is true and is the same in all
 * three overloads. The overloads differ only in back-reference input: one query with an optional
 * pin, a query list with one required pin, or a query list with a pin sequence in which null
 * clears the pins. The context is always kept through a weak reference.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    public sealed class COP_NotSolvableCollisionByYDMessage : EvidenceMessage
    {
        public COP_NotSolvableCollisionByYDMessage(String YarnCarrier1, String YarnCarrier2, Object context, String selectionQuery, Position<UInt32>? pinPosition)
            : base(EvidenceMessageKind.COP, ProcessUnitCollisionPreventionMessageKind.COP_NotSolvableCollisionByYD, true)
        {
            // The development text uses {0} and {1}, and the two parameters are added in that same
            // order. A null name throws NullReferenceException from ToString before any state is
            // set.
            AddParameter("YarnCarrier1", YarnCarrier1.ToString());
            AddParameter("YarnCarrier2", YarnCarrier2.ToString());

            this.YarnCarrier1 = YarnCarrier1;
            this.YarnCarrier2 = YarnCarrier2;

            // A null pin leaves the pin list as it was. A value adds one pin with a null
            // ControlDataKind.
            if (pinPosition != null)
                BackReferencePins.PinPositions.Add(new (pinPosition.Value.X, pinPosition.Value.Y, null));
            DevelopmentMessage = @"Collision between yarn carriers {0} and {1} caused by too small YD value. Processing aborted!";
            // Stored weakly, so the message never extends the context's lifetime.
            Context = new WeakReference<object?>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public COP_NotSolvableCollisionByYDMessage(String YarnCarrier1, String YarnCarrier2, Object context, IEnumerable<String> selectionQueryList, Position<UInt32> pinPosition)
            : base(EvidenceMessageKind.COP, ProcessUnitCollisionPreventionMessageKind.COP_NotSolvableCollisionByYD, true)
        {
            AddParameter("YarnCarrier1", YarnCarrier1.ToString());
            AddParameter("YarnCarrier2", YarnCarrier2.ToString());

            this.YarnCarrier1 = YarnCarrier1;
            this.YarnCarrier2 = YarnCarrier2;

            // The position is not nullable, so this overload always adds exactly one pin.
            BackReferencePins.PinPositions.Add(new (pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = @"Collision between yarn carriers {0} and {1} caused by too small YD value. Processing aborted!";
            Context = new WeakReference<object?>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public COP_NotSolvableCollisionByYDMessage(String YarnCarrier1, String YarnCarrier2, Object context, IEnumerable<String> selectionQueryList, IEnumerable<(UInt32? x, UInt32 y, ControlDataKind? controlDataKind)>? pinPositions)
            : base(EvidenceMessageKind.COP, ProcessUnitCollisionPreventionMessageKind.COP_NotSolvableCollisionByYD, true)
        {
            AddParameter("YarnCarrier1", YarnCarrier1.ToString());
            AddParameter("YarnCarrier2", YarnCarrier2.ToString());

            this.YarnCarrier1 = YarnCarrier1;
            this.YarnCarrier2 = YarnCarrier2;

            DevelopmentMessage = @"Collision between yarn carriers {0} and {1} caused by too small YD value. Processing aborted!";
            Context = new WeakReference<object?>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // Tuples are added as given, in enumeration order. A null sequence empties the pin
            // list.
            if (pinPositions is {}) pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else BackReferencePins.PinPositions.Clear();
        }

        /// <summary>
        /// Both names are set only by the constructors and keep the argument order the caller used.
        /// </summary>
        public String YarnCarrier1 {get; private set;}
        public String YarnCarrier2 {get; private set;}
    }
}
