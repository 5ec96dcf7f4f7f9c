/*
 * Builds a YCT evidence message of kind YCT_WrongPredefinedYCType for a yarn carrier whose type
 * does not match the pattern. Both constructors pass true as the base's third argument, and store
 * the carrier number as the named parameter YarnCarrier and as a property. They attach pin
 * back-references from one position or from a sequence of (x, y, control data kind) tuples.
 */
using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;


namespace Phx.Components.Technic.Messages
{
    public sealed class YCT_WrongPredefinedYCTypeMessage
        : EvidenceMessage
    {
        #region Constructors

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="YarnCarrier"> Die Fadenführer Nummer des Fadens, der einen falschen Typ hat </param>
        /// <param name="pinPosition"> pin position </param>
        public
        YCT_WrongPredefinedYCTypeMessage(
            UInt16 YarnCarrier,
            Position<UInt32> pinPosition
        ) : base (
                EvidenceMessageKind.YCT,
                ProcessUnitEvaluateYcTypeMessageKind.YCT_WrongPredefinedYCType,
                true
            )
        {
            // YarnCarrier is a UInt16 value, so ToString() cannot meet a null; carrier 5 becomes
            // the parameter text "5", and any value lies in 0 to 65535.
            this.AddParameter(nameof(YarnCarrier), YarnCarrier.ToString());

            this.YarnCarrier     = YarnCarrier;
            
            // Stored as (X, Y, null).
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            // The text ends in {0} after "Yarncarrier:", and YarnCarrier is the only parameter
            // added.
            DevelopmentMessage = "The type of the yarn carrier does not confirm with the pattern. Yarncarrier: {0}";
        }
        

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="YarnCarrier"> Die Fadenführer Nummer des Fadens, der einen falschen Typ hat </param>
        /// <param name="pinPositions"> Liste der Pin Positions </param>
        public
        YCT_WrongPredefinedYCTypeMessage(
            UInt16 YarnCarrier,
            IEnumerable<(UInt32? x, UInt32 y, ControlDataKind? controlDataKind)>? pinPositions
        )
            : base (
                EvidenceMessageKind.YCT,
                ProcessUnitEvaluateYcTypeMessageKind.YCT_WrongPredefinedYCType,
                true
            )
        {
            this.AddParameter(nameof(YarnCarrier), YarnCarrier.ToString());

            this.YarnCarrier    = YarnCarrier;

            // A null sequence clears PinPositions; otherwise each tuple is added, including ones
            // with a null x.
            if (pinPositions is not null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }

            DevelopmentMessage = "The type of the yarn carrier does not confirm with the pattern. Yarncarrier: {0}";
        }


#endregion

        #region Properties

        /// <summary>
        /// Assigned only in the constructors.
        /// </summary>
        public UInt16 YarnCarrier
        {
            get; private set;
        }

        #endregion

    }
}
