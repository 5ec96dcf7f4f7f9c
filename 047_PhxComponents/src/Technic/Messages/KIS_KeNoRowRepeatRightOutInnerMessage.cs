/*
 * Creates the KIS evidence message raised when the row-repeat symbol for knitting out, right of
 * the inner group, is absent from a knit-in-before-start knitting element. No name or other
 * parameter is stored. The development text is fixed, so the constructors only attach the pins and
 * that text.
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
    public sealed class KIS_KeNoRowRepeatRightOutInnerMessage : EvidenceMessage
    {
        #region Constructors

        public KIS_KeNoRowRepeatRightOutInnerMessage(
            Position<uint> pinPosition)
            : base(EvidenceMessageKind.KIS, ProcessUnitKnitInBeforeStartMessageKind.KIS_KeNoRowRepeatRightOutInner, true)
        {
            // The given position is added as one tuple with a null kind.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Kein Reihenwiederholungssymbol für Ausstricken rechts der inneren Gruppe im Strickelement für Einstricken vor Anfang gefunden.";
        }
        public KIS_KeNoRowRepeatRightOutInnerMessage(
            IEnumerable<(uint?, uint, State.ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.KIS, ProcessUnitKnitInBeforeStartMessageKind.KIS_KeNoRowRepeatRightOutInner, true)
        {
            // Null input results in an emptied pin list rather than an exception.
            if(pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Kein Reihenwiederholungssymbol für Ausstricken rechts der inneren Gruppe im Strickelement für Einstricken vor Anfang gefunden.";
        }

        #endregion

    }
}
