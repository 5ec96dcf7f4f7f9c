/*
 * Builds a KIS evidence message stating that a knitting element is unsuitable for yarn carriers
 * whose home position is on the left. It has the same shape as the mark-count message: a "keName"
 * parameter, back-reference pins, then the development text with its {0} placeholder.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class KIS_KeNoLeftYcMessage : EvidenceMessage
    {
        #region Constructors
        public KIS_KeNoLeftYcMessage(string keName,
                                     Position<UInt32> pinPosition)
            : base(EvidenceMessageKind.KIS,
                   ProcessUnitKnitInBeforeStartMessageKind.KIS_KeNoLeftYc,
                   true)
        {
            // A null name throws NullReferenceException here, before any state is set.
            this.AddParameter("keName", keName.ToString());
            this.keName = keName;
            // Wraps the single position as one back-reference entry whose control-data kind is
            // null.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y,
                                                     null));
            this.DevelopmentMessage = "Das ausgewählte Strickelement ist für Fadenführer mit Grundstellung links nicht geeignet. Das Strickelement {0} wird nicht eingesetzt";
        }

        public KIS_KeNoLeftYcMessage(string keName,
                                     IEnumerable<(UInt32?, uint, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.KIS,
                   ProcessUnitKnitInBeforeStartMessageKind.KIS_KeNoLeftYc,
                   true)
        {
            this.AddParameter("keName", keName.ToString());
            this.keName = keName;
            // A non-null sequence is appended entry by entry, in order, with duplicates kept. A
            // null sequence clears the pin list, so no back-references remain.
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
            this.DevelopmentMessage = "Das ausgewählte Strickelement ist für Fadenführer mit Grundstellung links nicht geeignet. Das Strickelement {0} wird nicht eingesetzt";
        }
        #endregion Constructors


        #region Properties
        /// <summary>
        /// This property is set only by the constructors and holds the same value as the "keName"
        /// parameter.
        /// </summary>
        public string keName { get; private set; }
        #endregion Properties

    }

}
