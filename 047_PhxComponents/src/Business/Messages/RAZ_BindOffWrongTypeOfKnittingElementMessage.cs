/*
 * Builds a RAZ evidence message of kind RAZ_BindOffWrongTypeOfKnittingElement that carries one
 * knitting element text and its pins. Each constructor first adds that text as the "Module"
 * parameter, then keeps it in KnittingElement, records the pins in BackReferencePins.PinPositions
 * and sets the development text. The two constructors differ only in taking one Position<uint> or
 * a sequence of ready-made pin tuples.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Components;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;

namespace Phx.Components.Business.Messages
{
    public sealed class RAZ_BindOffWrongTypeOfKnittingElementMessage : EvidenceMessage
    {
        public RAZ_BindOffWrongTypeOfKnittingElementMessage(string KnittingElement, Position<uint> pinPosition) : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_BindOffWrongTypeOfKnittingElement, false)
        {
            // KnittingElement is already a string, so ToString returns it unchanged; a null
            // argument throws NullReferenceException here, before the property or any pin is set.
            AddParameter("Module", KnittingElement.ToString());
            this.KnittingElement = KnittingElement;
            // One pin is stored as (X, Y, null), with no ControlDataKind attached.
            BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, ControlDataKind?>(pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Wrong type of knitting element for bind off: KE/NA {0}";
        }

        public RAZ_BindOffWrongTypeOfKnittingElementMessage(string KnittingElement, IEnumerable<ValueTuple<uint?, uint, ControlDataKind?>> pinPositions) : base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_BindOffWrongTypeOfKnittingElement, false)
        {
            AddParameter("Module", KnittingElement.ToString());
            this.KnittingElement = KnittingElement;
            // Tuples from a non-null sequence are appended as they come; a null sequence clears
            // the list instead of throwing.
            if (pinPositions is not null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Wrong type of knitting element for bind off: KE/NA {0}";
        }

        /// <summary>
        /// Only the constructors write this, so it always equals the value given to the "Module"
        /// parameter.
        /// </summary>
        public string KnittingElement { get; private set; }
    }
}
