/*
 * Builds an STG evidence message saying a named presser foot type is not available in the machine
 * configuration. Each constructor registers the type name as the message parameter "PfType" and
 * stores it in the PfType property. It then sets a German developer text containing a {0}
 * placeholder, a weak link to the context, the selection queries and the pins. The overloads
 * differ only in whether they take one query or many, and one optional pin, one required pin or a
 * sequence of pins.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class STG_PresserFootTypeNotAvailableInConfigMessage : EvidenceMessage
    {
        public STG_PresserFootTypeNotAvailableInConfigMessage(string PfType, object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_PresserFootTypeNotAvailableInConfig, true)
        {
            // The constructor parameter PfType hides the property, so this reads the argument. A
            // null argument throws a NullReferenceException here, before the property, pins or
            // text are set.
            AddParameter("PfType", PfType.ToString());
            this.PfType = PfType;
            // Null adds no pin. A value such as X=5, Y=9 becomes the single pin (5, 9, null).
            if (pinPosition != null)
            {
                base.BackReferencePins.PinPositions.Add(((uint?)pinPosition.Value.X, pinPosition.Value.Y, (ControlDataKind?)null));
            }
            base.DevelopmentMessage = "Der Einstreifertyp {0} steht laut Maschinenkonfiguration nicht zur Verfügung.";
            // The context is only weakly referenced, so the message does not extend the lifetime
            // of the object that raised it.
            base.Context = new WeakReference<object>(context);
            base.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Only the constructors assign this property, so it keeps the argument given at
        /// construction.
        /// </summary>
        public string PfType { get; private set; }

        public STG_PresserFootTypeNotAvailableInConfigMessage(string PfType, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_PresserFootTypeNotAvailableInConfig, true)
        {
            AddParameter("PfType", PfType.ToString());
            this.PfType = PfType;
            // This overload always adds exactly one pin, with a null ControlDataKind.
            base.BackReferencePins.PinPositions.Add(((uint?)pinPosition.X, pinPosition.Y, (ControlDataKind?)null));
            base.DevelopmentMessage = "Der Einstreifertyp {0} steht laut Maschinenkonfiguration nicht zur Verfügung.";
            base.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(base.BackReferenceStateSelections.SelectionQueries.Add);
        }

        public STG_PresserFootTypeNotAvailableInConfigMessage(string PfType, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)>? pinPositions)
            : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_PresserFootTypeNotAvailableInConfig, true)
        {
            AddParameter("PfType", PfType.ToString());
            this.PfType = PfType;
            base.DevelopmentMessage = "Der Einstreifertyp {0} steht laut Maschinenkonfiguration nicht zur Verfügung.";
            base.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(base.BackReferenceStateSelections.SelectionQueries.Add);
            // With null the pin list is cleared rather than filled. With a sequence, every tuple
            // is added unchanged, keeping any Kind it carries.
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
