/*
 * Creates the KIS evidence message for a knit-in-before-start knitting element that does not suit
 * the number of yarn carriers. As in the other element messages, the name becomes a parameter and
 * the keName property, the pins become back references, and the development text is set last.
 * Through its \n, that text spans two lines, and the second line names the element to use instead.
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
    public sealed class KIS_KeCountYcAutarcMessage : EvidenceMessage
    {
        #region Constructors

        public KIS_KeCountYcAutarcMessage(
            string keName,
            Position<uint> pinPosition)
            : base(EvidenceMessageKind.KIS, ProcessUnitKnitInBeforeStartMessageKind.KIS_KeCountYcAutarc, true)
        {
            AddParameter(nameof(keName), keName.ToString());
            this.keName = keName;
            // The lone pin is wrapped as (X, Y, null), matching the tuple type of the sequence
            // overload.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Das Strickelement für Einstricken vor Anfang ist für die Anzahl an Fadenführern nicht geeignet. Das Strickelement {0} wird nicht eingesetzt.\nStrickelement Float and Lock [16 - 16] verwenden.";
        }
        public KIS_KeCountYcAutarcMessage(
            string keName,
            IEnumerable<(uint?, uint, State.ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.KIS, ProcessUnitKnitInBeforeStartMessageKind.KIS_KeCountYcAutarc, true)
        {
            AddParameter(nameof(keName), keName.ToString());
            this.keName = keName;
            // A null sequence clears PinPositions instead of throwing.
            if(pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Das Strickelement für Einstricken vor Anfang ist für die Anzahl an Fadenführern nicht geeignet. Das Strickelement {0} wird nicht eingesetzt.\nStrickelement Float and Lock [16 - 16] verwenden.";
        }

        #endregion

        #region Parameters

        
        /// <summary>
        /// Holds the same string passed to AddParameter, for callers that read it by property.
        /// </summary>
        public string keName
        {
            get;
            private set;
        }

        #endregion
    }
}
