/*
 * Builds a KEC evidence message of kind KEC_KeSubTypeNotSupported that carries a sub-type string
 * both as a named parameter and as the keSubType property. Both constructors register the
 * parameter, keep the value and set a development text containing one {0} placeholder. One
 * constructor adds a single pin, and the other copies a list of pin tuples.
 */
using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;


namespace Phx.Components.Technic.Messages
{
    public sealed class KEC_KeSubTypeNotSupportedMessage : EvidenceMessage
    {
        public KEC_KeSubTypeNotSupportedMessage(String keSubType, Position<UInt32> pinPosition) : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_KeSubTypeNotSupported, true)
        {
            // keSubType must not be null here, because ToString is called on it before anything
            // else runs.
            AddParameter("keSubType", keSubType.ToString());
            this.keSubType = keSubType;
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Strickelement-Untertyp wird noch nicht unterstützt: {0}";
        }


        public KEC_KeSubTypeNotSupportedMessage(String keSubType, IEnumerable<(UInt32? X, UInt32 Y, ControlDataKind? ControlDataKind)> pinPositions) : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_KeSubTypeNotSupported, true)
        {
            AddParameter("keSubType", keSubType.ToString());
            this.keSubType = keSubType;

            // A null pin list clears BackReferencePins, and the parameter and property are still
            // set.
            if(pinPositions != null)
            {
                pinPositions.ForEach((a) => BackReferencePins.PinPositions.Add(a));
            }
            else
                BackReferencePins.PinPositions.Clear();
            DevelopmentMessage = "Strickelement-Untertyp wird noch nicht unterstützt: {0}";
        }

        /// <summary>
        /// Holds the sub-type given at construction and is set only by the constructors.
        /// </summary>
        public String keSubType { get; private set; }
    }
}
