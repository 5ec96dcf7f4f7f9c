/*
 * Builds a KIS evidence message reporting that a knitting element's number of row-range marks does
 * not match the requirement. The message carries the element name as a "keName" parameter and the
 * pin positions it refers back to. Either constructor records the name, fills BackReferencePins,
 * then sets the development text.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class KIS_KeCountMarksMessage : EvidenceMessage
    {
        #region Constructors
        public KIS_KeCountMarksMessage(string keName,
                                       Position<UInt32> pinPosition)
            : base(EvidenceMessageKind.KIS,
                   ProcessUnitKnitInBeforeStartMessageKind.KIS_KeCountMarks,
                   true)
        {
            // Calling ToString on a null name throws NullReferenceException, so a name is required
            // before anything else is recorded.
            this.AddParameter("keName", keName.ToString());
            this.keName = keName;
            // A single position becomes one back-reference entry with no control-data kind.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y,
                                                     null));
            this.DevelopmentMessage = "Die Anzahl der Reihen-Bereichsmarkierungen entspricht nicht der Vorgabe. Das Strickelement {0} wird nicht eingesetzt";
        }

        public KIS_KeCountMarksMessage(string keName,
                                       IEnumerable<(UInt32?, uint, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.KIS,
                   ProcessUnitKnitInBeforeStartMessageKind.KIS_KeCountMarks,
                   true)
        {
            this.AddParameter("keName", keName.ToString());
            this.keName = keName;
            // Each tuple is appended in enumeration order, and duplicates are kept. A null
            // sequence clears the list instead, leaving the message with no back-reference pins.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a =>
                {
                    this.BackReferencePins.PinPositions.Add(a);
                });
            }

            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Die Anzahl der Reihen-Bereichsmarkierungen entspricht nicht der Vorgabe. Das Strickelement {0} wird nicht eingesetzt";
        }
        #endregion Constructors


        #region Properties
        public string keName { get; private set; }
        #endregion Properties

    }

}
