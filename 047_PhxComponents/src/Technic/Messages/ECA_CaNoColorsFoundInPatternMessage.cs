/*
 * Builds the ECA evidence message raised when a colour arrangement produced no rows for at least
 * one cycle, because none of its search colours were found in the pattern. It carries the
 * arrangement name and a range of design-state pattern rows. Both constructors record these three
 * values twice: once as string parameters through AddParameter, and once as typed properties. They
 * then attach pin back-references and set the German development text, whose {0} to {2}
 * placeholders line up with the order in which the parameters are added. The two overloads differ
 * only in how pins arrive: as one position, or as a sequence of pin tuples.
 */
using Phx.Components;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    public sealed class ECA_CaNoColorsFoundInPatternMessage : EvidenceMessage
    {
        /// <summary>
        /// Single-pin form. X and Y fill the first two tuple slots and the ControlDataKind slot is
        /// left null, so exactly one pin is always added.
        /// </summary>
        public ECA_CaNoColorsFoundInPatternMessage(string CaName, int FromVisRowDesignState, int ToVisRowDesignState, Position<UInt32> pinPosition)
            : base(EvidenceMessageKind.ECA, (Enum)ProcessUnitExpandCaMessageKind.ECA_CaNoColorsFoundInPattern, true)
        {
            this.AddParameter("CaName", CaName.ToString());
            this.AddParameter("FromVisRowDesignState", FromVisRowDesignState.ToString());
            this.AddParameter("ToVisRowDesignState", ToVisRowDesignState.ToString());
            this.CaName = CaName;
            this.FromVisRowDesignState = FromVisRowDesignState;
            this.ToVisRowDesignState = ToVisRowDesignState;
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Für ein ColorArrangement wurden mindestens für einen Zyklus keine Reihen erzeugt, da keine der Suchfarben im Muster gefunden wurden. Ca: {0}! DesignState Musterreihe {1} bis {2}";
        }
        /// <summary>
        /// Multi-pin form. The tuples are added in the order the caller's sequence yields them,
        /// keeping their own ControlDataKind values.
        /// </summary>
        public ECA_CaNoColorsFoundInPatternMessage(string CaName, int FromVisRowDesignState, int ToVisRowDesignState, IEnumerable<(UInt32?, UInt32, ControlDataKind?)>? pinPositions)
          : base(EvidenceMessageKind.ECA, (Enum)ProcessUnitExpandCaMessageKind.ECA_CaNoColorsFoundInPattern, true)
        {
            this.AddParameter("CaName", CaName.ToString());
            this.AddParameter("FromVisRowDesignState", FromVisRowDesignState.ToString());
            this.AddParameter("ToVisRowDesignState", ToVisRowDesignState.ToString());

            this.CaName = CaName;
            this.FromVisRowDesignState = FromVisRowDesignState;
            this.ToVisRowDesignState = ToVisRowDesignState;

            pinPositions?.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            // This runs only when the sequence is null. It empties the pin list explicitly rather
            // than leaving it as the base constructor set it up.
            if (pinPositions == null) this.BackReferencePins.PinPositions.Clear();

            this.DevelopmentMessage = "Für ein ColorArrangement wurden mindestens für einen Zyklus keine Reihen erzeugt, da keine der Suchfarben im Muster gefunden wurden. Ca: {0}! DesignState Musterreihe {1} bis {2}";
        }

        public string CaName { get; private set; }

        public int FromVisRowDesignState { get; private set; }
        public int ToVisRowDesignState { get; private set; }
    }
}
