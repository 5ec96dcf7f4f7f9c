/*
 * Defines two CUT evidence messages for Mts checks. One reports fabric pieces whose
 * middle-to-middle distance is below a minimum, the other a required needle count above what the
 * machine provides. Each constructor records two integers both as typed properties and as string
 * parameters. It then fills the pin back-references and a development text with placeholders {0}
 * and {1}. Overloads take one pin or a sequence of (X, Y, ControlData) tuples.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components;
using Phx.Components.Infrastructure;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Mts Angaben passen nicht
    /// </summary>
    public sealed class CUT_MtsDistanceToMiddleTooSmallMessage : EvidenceMessage
    {
        #region Constructor

        public CUT_MtsDistanceToMiddleTooSmallMessage(int Distance, int MinDistance, Position<uint> pinPosition)
            : base(EvidenceMessageKind.CUT, ProcessUnitBurnInShapeMessageKind.CUT_MtsDistanceToMiddleTooSmall, false)
        {
            // Distance is added before MinDistance, matching {0} then {1} in the text; for
            // Distance 40 and MinDistance 60 the parameters are "40" and "60". The values are not
            // compared here, so a Distance at or above MinDistance is still accepted.
            AddParameter("Distance", Distance.ToString());
            AddParameter("MinDistance", MinDistance.ToString());
            this.Distance = Distance;
            this.MinDistance = MinDistance;
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Distance from fabric pieces from middle to middle is to small with {0}. Minimal {1} is required";
        }

        public CUT_MtsDistanceToMiddleTooSmallMessage(int Distance, int MinDistance, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions)
            : base(EvidenceMessageKind.CUT, ProcessUnitBurnInShapeMessageKind.CUT_MtsDistanceToMiddleTooSmall, false)
        {
            AddParameter("Distance", Distance.ToString());
            AddParameter("MinDistance", MinDistance.ToString());
            this.Distance = Distance;
            this.MinDistance = MinDistance;
            // A null sequence appends nothing and then clears the pin list; an empty one leaves it
            // as it was.
            pinPositions?.ForEach(a => BackReferencePins.PinPositions.Add(a));
            if (pinPositions is null) BackReferencePins.PinPositions.Clear();
            DevelopmentMessage = "Distance from fabric pieces from middle to middle is to small with {0}. Minimal {1} is required";
        }
        #endregion

        #region public Properties

        public int Distance { get; private set; }
        public int MinDistance { get; private set; }

        #endregion
    }

    /// <summary>
    /// Mts Angaben passen nicht
    /// </summary>
    public sealed class CUT_MtsNotEnoughNeedlesMessage : EvidenceMessage
    {
        #region Constructor

        public CUT_MtsNotEnoughNeedlesMessage(int RequiredNeedles, int AvailableNeedles, Position<uint> pinPosition)
            : base(EvidenceMessageKind.CUT, ProcessUnitBurnInShapeMessageKind.CUT_MtsNotEnoughNeedles, false)
        {
            // RequiredNeedles comes first and AvailableNeedles second, for {0} and {1}. For
            // example, 480 required against 400 available gives the parameters "480" and "400". No
            // comparison is made, so any pair of values is recorded.
            AddParameter("RequiredNeedles", RequiredNeedles.ToString());
            AddParameter("AvailableNeedles", AvailableNeedles.ToString());
            this.RequiredNeedles = RequiredNeedles;
            this.AvailableNeedles = AvailableNeedles;
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Required number of needles {0} exceeds the availables needles {1} of the machine";
        }

        public CUT_MtsNotEnoughNeedlesMessage(int RequiredNeedles, int AvailableNeedles, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions)
            : base(EvidenceMessageKind.CUT, ProcessUnitBurnInShapeMessageKind.CUT_MtsNotEnoughNeedles, false)
        {
            AddParameter("RequiredNeedles", RequiredNeedles.ToString());
            AddParameter("AvailableNeedles", AvailableNeedles.ToString());
            this.RequiredNeedles = RequiredNeedles;
            this.AvailableNeedles = AvailableNeedles;
            // With null pinPositions the pin list ends empty; otherwise each tuple is appended
            // with its ControlData.
            pinPositions?.ForEach(a => BackReferencePins.PinPositions.Add(a));
            if (pinPositions is null) BackReferencePins.PinPositions.Clear();
            DevelopmentMessage = "Required number of needles {0} exceeds the availables needles {1} of the machine";
        }
        #endregion

        #region public Properties
        public int RequiredNeedles { get; private set; }
        public int AvailableNeedles { get; private set; }

        #endregion
    }
}
