/*
 * Describes, as a YCA evidence message, a plating color whose Qs yarn carriers do not all have
 * different Eingriffsweiten; the color name and the affected pin positions travel with it. Each
 * constructor first records the name as the "ColorName" parameter and property, then writes the
 * inherited pin list. It then sets the development text to the same string the attribute declares,
 * so editing one without the other makes them differ. Like the attribute, the base call receives
 * false for the back-reference flag, while pins are still collected.
 */
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Plattieren mit mehreren Fadenführern:Alle Qs Fadenführer der Plattierfarbe müssen unterschiedliche
    /// Eingriffsweiten haben. (YCA_Core_1010)
    /// </summary>
    [EvidenceMessage((int)EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_InvalidPlatingYcAssignment_QS, hasBackReferencePin: false, recreationSteps: null, DevelopmentMessage = "Alle Qs Fadenführer der Plattierfarbe x müssen unterschiedliche Eingriffsweiten haben. Farbe: {0}")]
    public sealed class YCA_InvalidPlatingYcAssignment_QSMessage : EvidenceMessage
    {
        /// <summary>
        /// Alle Qs Fadenführer der Plattierfarbe müssen unterschiedliche Eingriffsweiten haben.
        /// </summary>
        [ConstructorID(RecolorCommonFunctionsMessageKind.YCA_InvalidPlatingYcAssignment_QS)]
        public YCA_InvalidPlatingYcAssignment_QSMessage(string ColorName, Phx.Components.Data.Position<uint> pinPosition) : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_InvalidPlatingYcAssignment_QS, false)
        {
            // A null ColorName makes this ToString call throw, so callers must supply a name.
            AddParameter("ColorName", ColorName.ToString());
            this.ColorName = ColorName;
            base.BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Alle Qs Fadenführer der Plattierfarbe x müssen unterschiedliche Eingriffsweiten haben. Farbe: {0}";
        }

        /// <summary>
        /// Plattieren mit mehreren Fadenführern:Alle Qs Fadenführer der Plattierfarbe müssen unterschiedliche
        /// Eingriffsweiten haben. (YCA_Core_1010)
        /// </summary>
        [ConstructorID(RecolorCommonFunctionsMessageKind.YCA_InvalidPlatingYcAssignment_QS)]
        public YCA_InvalidPlatingYcAssignment_QSMessage(string ColorName, IEnumerable<(uint?, uint, Phx.Components.Data.PatternData.State.ControlDataKind?)> pinPositions) : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_InvalidPlatingYcAssignment_QS, false)
        {
            AddParameter("ColorName", ColorName.ToString());
            this.ColorName = ColorName;
            if (pinPositions != null)
            {
                pinPositions.ForEach(delegate((uint?, uint, Phx.Components.Data.PatternData.State.ControlDataKind?) a)
                {
                    // The anonymous delegate adds each tuple unchanged, so a null first slot or a
                    // set control data kind passes through as the caller gave it.
                    base.BackReferencePins.PinPositions.Add(a);
                });
            }
            else
            {
                // Clear runs only for a null sequence; an empty sequence simply adds nothing.
                base.BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Alle Qs Fadenführer der Plattierfarbe x müssen unterschiedliche Eingriffsweiten haben. Farbe: {0}";
        }

        public string ColorName { get; private set; }
    }
}
