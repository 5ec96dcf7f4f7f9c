/*
 * Builds a YCT evidence message of kind YCT_YarnCarrierNotFoundInTable for a yarn carrier number
 * that is missing from a table. Both constructors pass true to the base, and keep the number as
 * the named parameter YarnCarrier and as a read-only property. They differ only in whether pins
 * come from one position or from a sequence.
 */
using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;


namespace Phx.Components.Technic.Messages
{
    public sealed class YCT_YarnCarrierNotFoundInTableMessage
        : EvidenceMessage
    {
        #region Constructors

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="YarnCarrier"> the yarn carrier </param>
        /// <param name="pinPosition"> pin position </param>
        public
        YCT_YarnCarrierNotFoundInTableMessage(
            UInt16 YarnCarrier,
            Position<UInt32> pinPosition
        ) : base (
                EvidenceMessageKind.YCT,
                ProcessUnitEvaluateYcTypeMessageKind.YCT_YarnCarrierNotFoundInTable,
                true
            )
        {
            // The number is formatted with the default ToString(); for example, 12 becomes "12" in
            // the parameter.
            this.AddParameter(nameof(YarnCarrier), YarnCarrier.ToString());

            this.YarnCarrier     = YarnCarrier;
            
            // The single position is stored with a null control data kind.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            // The {0} placeholder sits where the carrier number appears in the text, and
            // YarnCarrier is the only parameter.
            DevelopmentMessage = "The yarn carrier {0} does not exist in table";
        }
        

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="YarnCarrier"> the yarn carrier </param>
        /// <param name="pinPositions"> die pin position </param>
        public
        YCT_YarnCarrierNotFoundInTableMessage(
            UInt16 YarnCarrier,
            IEnumerable<(UInt32? x, UInt32 y, ControlDataKind? controlDataKind)>? pinPositions
        )
            : base (
                EvidenceMessageKind.YCT,
                ProcessUnitEvaluateYcTypeMessageKind.YCT_YarnCarrierNotFoundInTable,
                true
            )
        {
            this.AddParameter(nameof(YarnCarrier), YarnCarrier.ToString());

            this.YarnCarrier    = YarnCarrier;

            // Null clears PinPositions; a non-null sequence adds every tuple it yields.
            if (pinPositions is not null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }

            DevelopmentMessage = "The yarn carrier {0} does not exist in table";
        }


#endregion

        #region Properties

        /// <summary>
        /// Set only in the constructors.
        /// </summary>
        public UInt16 YarnCarrier
        {
            get; private set;
        }

        #endregion

    }
}
