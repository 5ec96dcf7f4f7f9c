/*
 * Reports a carriage-direction conflict within a row for one color as a YCA evidence message.
 * Either constructor stores the color name twice: once as a named message parameter and once in
 * the ColorName property. It then fills the base class's back-reference pin list, from one
 * position or from a sequence of ready-made tuples. Last it sets the development text, whose
 * single {0} placeholder matches the one registered parameter.
 */
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Wiedersprüchliche Schlittenrichtungen in einer Zeile (YCA_Core_1002)
    /// </summary>
    [EvidenceMessage((int)EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_ConflictingCarriageDirectionInsideRow, hasBackReferencePin: true, recreationSteps: null, DevelopmentMessage = "Wiedersprüchliche Schlittenrichtungen in einer Zeile. Farbe: {0}")]
    public sealed class YCA_ConflictingCarriageDirectionInsideRowMessage : EvidenceMessage
    {
        /// <summary>
        /// Wiedersprüchliche Schlittenrichtungen in einer Zeile.
        /// </summary>
        [ConstructorID(RecolorCommonFunctionsMessageKind.YCA_ConflictingCarriageDirectionInsideRow)]
        public YCA_ConflictingCarriageDirectionInsideRowMessage(string ColorName, Phx.Components.Data.Position<uint> pinPosition) : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_ConflictingCarriageDirectionInsideRow, true)
        {
            // ColorName.ToString() on a string yields the same string, but a null ColorName throws
            // NullReferenceException here, before any state is set.
            AddParameter("ColorName", ColorName.ToString());
            this.ColorName = ColorName;
            // A single Position becomes one tuple with a null third slot; for example X 4, Y 9
            // gives (4, 9, null).
            base.BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Wiedersprüchliche Schlittenrichtungen in einer Zeile. Farbe: {0}";
        }

        /// <summary>
        /// Wiedersprüchliche Schlittenrichtungen in einer Zeile. (YCA_Core_1002)
        /// </summary>
        [ConstructorID(RecolorCommonFunctionsMessageKind.YCA_ConflictingCarriageDirectionInsideRow)]
        public YCA_ConflictingCarriageDirectionInsideRowMessage(string ColorName, IEnumerable<(uint?, uint, Phx.Components.Data.PatternData.State.ControlDataKind?)> pinPositions) : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_ConflictingCarriageDirectionInsideRow, true)
        {
            AddParameter("ColorName", ColorName.ToString());
            this.ColorName = ColorName;
            if (pinPositions != null)
            {
                pinPositions.ForEach(delegate((uint?, uint, Phx.Components.Data.PatternData.State.ControlDataKind?) a)
                {
                    base.BackReferencePins.PinPositions.Add(a);
                });
            }
            else
            {
                // A null sequence empties the pin list rather than leaving whatever the base
                // constructor placed there.
                base.BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Wiedersprüchliche Schlittenrichtungen in einer Zeile. Farbe: {0}";
        }

        public string ColorName { get; private set; }
    }
}
