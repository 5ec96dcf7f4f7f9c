/*
 * Creates the KIS evidence message raised when a knitting element built for two-piece patterns is
 * used in a one-piece pattern. The name goes to AddParameter and to keName, and the pins go to
 * BackReferencePins. The development text is assigned last, and its {0} slot is tied to the only
 * parameter added.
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
    public sealed class KIS_Ke2PiecesPattern1PieceMessage : EvidenceMessage
    {
        #region Constructors

        public KIS_Ke2PiecesPattern1PieceMessage(
            string keName,
            Position<uint> pinPosition)
            : base(EvidenceMessageKind.KIS, ProcessUnitKnitInBeforeStartMessageKind.KIS_Ke2PiecesPattern1Piece, true)
        {
            AddParameter(nameof(keName), keName.ToString());
            this.keName = keName;
            // Position<uint> supplies X and Y; the third tuple element stays null because a single
            // position carries no control-data kind.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Das Strickelement für 2-teilig, kann nicht für ein 1-teiliges Muster verwendet werden. Das Strickelement {0} wird nicht eingesetzt";
        }
        public KIS_Ke2PiecesPattern1PieceMessage(
            string keName,
            IEnumerable<(uint?, uint, State.ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.KIS, ProcessUnitKnitInBeforeStartMessageKind.KIS_Ke2PiecesPattern1Piece, true)
        {
            AddParameter(nameof(keName), keName.ToString());
            this.keName = keName;
            // Only a non-null sequence is copied into PinPositions; null falls through to Clear,
            // so the message ends with an empty pin list.
            if(pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Das Strickelement für 2-teilig, kann nicht für ein 1-teiliges Muster verwendet werden. Das Strickelement {0} wird nicht eingesetzt";
        }

        #endregion

        #region Parameters

        
        public string keName
        {
            get;
            private set;
        }

        #endregion
    }
}
