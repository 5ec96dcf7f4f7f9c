/*
 * Builds the YCA evidence message for a plating color whose Q-Qw yarn carriers do not all have
 * different Mitnahme widths, carrying the color name and the pin positions it concerns. Both
 * constructors register the name under the key "ColorName", copy it into the read-only property
 * and populate the inherited back-reference pin list. They then assign the development text, which
 * repeats the attribute's text word for word, so the two must be edited together. It passes false
 * for the back-reference flag, as its attribute does, yet both constructors still record pin
 * positions.
 */
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Plattieren mit mehreren Fadenführern:Alle Q-Qw Fadenführer der Plattierfarbe müssen unterschiedliche
    /// Mitnahmeweiten haben. (YCA_Core_1011)
    /// </summary>
    [EvidenceMessage((int)EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_InvalidPlatingYcAssignment_Mitnahme, hasBackReferencePin: false, recreationSteps: null, DevelopmentMessage = "Alle Q-Qw Fadenführer der Plattierfarbe sollten unterschiedliche Mitnahmeweiten haben. Farbe: {0}")]
    public sealed class YCA_InvalidPlatingYcAssignment_MitnahmeMessage : EvidenceMessage
    {
        /// <summary>
        /// Alle Q-Qw Fadenführer der Plattierfarbe müssen unterschiedliche Mitnahmeweiten haben.
        /// </summary>
        [ConstructorID(RecolorCommonFunctionsMessageKind.YCA_InvalidPlatingYcAssignment_Mitnahme)]
        public YCA_InvalidPlatingYcAssignment_MitnahmeMessage(string ColorName, Phx.Components.Data.Position<uint> pinPosition) : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_InvalidPlatingYcAssignment_Mitnahme, false)
        {
            AddParameter("ColorName", ColorName.ToString());
            this.ColorName = ColorName;
            // Target-typed new builds the list's tuple type: Position X and Y go into the first
            // two slots and the control data kind stays null.
            base.BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Alle Q-Qw Fadenführer der Plattierfarbe sollten unterschiedliche Mitnahmeweiten haben. Farbe: {0}";
        }

        /// <summary>
        /// Plattieren mit mehreren Fadenführern:Alle Q-Qw Fadenführer der Plattierfarbe müssen unterschiedliche
        /// Mitnahmeweiten haben. (YCA_Core_1011)
        /// </summary>
        [ConstructorID(RecolorCommonFunctionsMessageKind.YCA_InvalidPlatingYcAssignment_Mitnahme)]
        public YCA_InvalidPlatingYcAssignment_MitnahmeMessage(string ColorName, IEnumerable<(uint?, uint, Phx.Components.Data.PatternData.State.ControlDataKind?)> pinPositions) : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_InvalidPlatingYcAssignment_Mitnahme, false)
        {
            AddParameter("ColorName", ColorName.ToString());
            this.ColorName = ColorName;
            if (pinPositions != null)
            {
                pinPositions.ForEach(delegate((uint?, uint, Phx.Components.Data.PatternData.State.ControlDataKind?) a)
                {
                    // Each tuple from the caller is appended as given; duplicates are not filtered
                    // here.
                    base.BackReferencePins.PinPositions.Add(a);
                });
            }
            else
            {
                base.BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Alle Q-Qw Fadenführer der Plattierfarbe sollten unterschiedliche Mitnahmeweiten haben. Farbe: {0}";
        }

        public string ColorName { get; private set; }
    }
}
