/*
 * Builds an STG evidence message naming a presser foot type that the German developer text reports
 * as needed but not available according to the machine configuration. Every constructor first
 * registers the type name under the parameter key "PfType" and copies it to the read-only PfType
 * property. It then sets the text, a weak context link and the selection queries. All three pass
 * true to the base constructor and differ only in how pins are supplied.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class STG_PresserfootTypeOnSideNotAvailableMessage : EvidenceMessage
    {
        public STG_PresserfootTypeOnSideNotAvailableMessage(string PfType, object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_PresserfootTypeOnSideNotAvailable, true)
        {
            // The argument hides the property here, and ToString on a string returns the same
            // text. A null argument throws a NullReferenceException before anything else in the
            // constructor runs.
            AddParameter("PfType", PfType.ToString());
            this.PfType = PfType;
            // A missing position adds nothing. X=12, Y=4 is stored as (12, 4, null), with X
            // widened to uint?.
            if (pinPosition != null)
            {
                base.BackReferencePins.PinPositions.Add(((uint?)pinPosition.Value.X, pinPosition.Value.Y, (ControlDataKind?)null));
            }
            base.DevelopmentMessage = "Der Einstreifertyp {0} wird benötigt um keine Konflikte mit den Stehfäden zu bekommen und steht laut Maschinenkonfiguration nicht zur Verfügung.";
            // With a weak reference, the context can be collected while the message still exists,
            // so readers of Context must check that the target is still there.
            base.Context = new WeakReference<object>(context);
            base.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Read-only from outside. It holds the same value that was registered as the "PfType"
        /// parameter.
        /// </summary>
        public string PfType { get; private set; }

        public STG_PresserfootTypeOnSideNotAvailableMessage(string PfType, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_PresserfootTypeOnSideNotAvailable, true)
        {
            AddParameter("PfType", PfType.ToString());
            this.PfType = PfType;
            // This overload requires a position, so one pin is always present afterwards.
            base.BackReferencePins.PinPositions.Add(((uint?)pinPosition.X, pinPosition.Y, (ControlDataKind?)null));
            base.DevelopmentMessage = "Der Einstreifertyp {0} wird benötigt um keine Konflikte mit den Stehfäden zu bekommen und steht laut Maschinenkonfiguration nicht zur Verfügung.";
            base.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(base.BackReferenceStateSelections.SelectionQueries.Add);
        }

        public STG_PresserfootTypeOnSideNotAvailableMessage(string PfType, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)>? pinPositions)
            : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_PresserfootTypeOnSideNotAvailable, true)
        {
            AddParameter("PfType", PfType.ToString());
            this.PfType = PfType;
            base.DevelopmentMessage = "Der Einstreifertyp {0} wird benötigt um keine Konflikte mit den Stehfäden zu bekommen und steht laut Maschinenkonfiguration nicht zur Verfügung.";
            base.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(base.BackReferenceStateSelections.SelectionQueries.Add);
            // A null sequence clears the pin list, leaving no pins. A non-null one is copied tuple
            // by tuple in enumeration order.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a =>
                {
                    base.BackReferencePins.PinPositions.Add(a);
                });
            }
            else
            {
                base.BackReferencePins.PinPositions.Clear();
            }
        }


    }
}
