using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages

{
    /// <summary>
    /// Es wurde mehr als ein Fadenführer innerhalb einer Platierfarbe in einer Reihe gefunden. Alle zusätzlichen müssen
    /// eine veränderbare Eingriffsweite haben (YCA_Core_1003)
    /// </summary>
    [EvidenceMessage((int)EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_InvalidPlatingYcAssignment, hasBackReferencePin: true, recreationSteps: null, DevelopmentMessage = "Im Muster wurde Plattieren mit mehreren Fadenführern gefunden. Außer einem Fadenführer müssen alle eine veränderbare Eingriffsweite haben. Farbe: {0}")]
    public sealed class YCA_InvalidPlatingYcAssignmentMessage : EvidenceMessage
    {
        /// <summary>
        /// Es wurde mehr als ein Fadenführer innerhalb einer Platierfarbe in einer Reihe gefunden. Alle zusätzlichen
        /// müssen eine veränderbare Eingriffsweite haben.
        /// </summary>
        [ConstructorID(RecolorCommonFunctionsMessageKind.YCA_InvalidPlatingYcAssignment)]
        public YCA_InvalidPlatingYcAssignmentMessage(string ColorName, Phx.Components.Data.Position<uint> pinPosition) : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_InvalidPlatingYcAssignment, true)
        {
            // ToString() on a null colour name throws, so the argument must be non-null.
            // "ColorName" is the parameter key used when the message is formatted.
            AddParameter("ColorName", ColorName.ToString());
            this.ColorName = ColorName;
            // Builds the single pin from X and Y, with a null control data kind.
            base.BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));
            // Mirrors the attribute's DevelopmentMessage and must be kept in step with it. {0}
            // receives the plating colour name.
            DevelopmentMessage = "Im Muster wurde Plattieren mit mehreren Fadenführern gefunden. Außer einem Fadenführer müssen alle eine veränderbare Eingriffsweite haben. Farbe: {0}";
        }

        /// <summary>
        /// Es wurde mehr als ein Fadenführer innerhalb einer Platierfarbe in einer Reihe gefunden. Alle zusätzlichen
        /// müssen eine veränderbare Eingriffsweite haben (YCA_Core_1003)
        /// </summary>
        [ConstructorID(RecolorCommonFunctionsMessageKind.YCA_InvalidPlatingYcAssignment)]
        public YCA_InvalidPlatingYcAssignmentMessage(string ColorName, IEnumerable<(uint?, uint, Phx.Components.Data.PatternData.State.ControlDataKind?)> pinPositions) : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_InvalidPlatingYcAssignment, true)
        {
            AddParameter("ColorName", ColorName.ToString());
            this.ColorName = ColorName;
            // A null sequence is tolerated and results in no pins.
            if (pinPositions != null)
            {
                // The sequence is walked once; each tuple is added unchanged, duplicates and order
                // included.
                pinPositions.ForEach(delegate((uint?, uint, Phx.Components.Data.PatternData.State.ControlDataKind?) a)
                {
                    base.BackReferencePins.PinPositions.Add(a);
                });
            }
            else
            {
                // Guarantees an empty pin list on the null path, independent of what the base
                // constructor set up.
                base.BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Im Muster wurde Plattieren mit mehreren Fadenführern gefunden. Außer einem Fadenführer müssen alle eine veränderbare Eingriffsweite haben. Farbe: {0}";
        }

        public string ColorName { get; private set; }
    }
}
