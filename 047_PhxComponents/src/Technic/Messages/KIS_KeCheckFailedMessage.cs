/*
 * Creates the KIS evidence message for a knitting element whose check failed. Both constructors
 * register keName as the only message parameter, keep it in the keName property and attach the pin
 * locations. They end with an English development text whose {0} slot corresponds to that
 * parameter.
 */
#region Usings

using System.Collections.Generic;

using EvidenceMessage = Phx.Components.Infrastructure.EvidenceMessage;
using EvidenceMessageKind = Phx.Components.Infrastructure.EvidenceMessageKind;
using State = Phx.Components.Data.PatternData.State;
using Phx.Extensions;
using Phx.Components.Data;

#endregion

namespace Phx.Components.Technic.Messages
{
    public sealed class KIS_KeCheckFailedMessage : EvidenceMessage
    {
        #region Constructors

        public KIS_KeCheckFailedMessage(
            string keName,
            Position<uint> pinPosition)
            : base(EvidenceMessageKind.KIS, ProcessUnitKnitInBeforeStartMessageKind.KIS_KeCheckFailed, true)
        {
            // keName must not be null: ToString on a null reference throws before anything else is
            // recorded.
            AddParameter(nameof(keName), keName.ToString());
            this.keName = keName;
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Knitting element {0} is invalid!";
        }
        public KIS_KeCheckFailedMessage(
            string keName,
            IEnumerable<(uint?, uint, State.ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.KIS, ProcessUnitKnitInBeforeStartMessageKind.KIS_KeCheckFailed, true)
        {
            AddParameter(nameof(keName), keName.ToString());
            this.keName = keName;
            // Null pin input clears the pin list rather than failing; otherwise the tuples pass
            // unchanged to PinPositions.Add.
            if(pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Knitting element {0} is invalid!";
        }

        #endregion

        #region Parameters

        
        /// <summary>
        /// Set only inside the constructors, so it keeps the name given at creation.
        /// </summary>
        public string keName
        {
            get;
            private set;
        }

        #endregion
    }
}
