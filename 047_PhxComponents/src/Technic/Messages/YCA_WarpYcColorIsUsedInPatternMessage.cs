using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Kettfadenfarbe wurde im Design oder Muster ein YX-Fadenführer verwendet, obwohl dort der Parameter domYCType = 0
    /// gesetzt ist (YCA_Core_1006)
    /// </summary>
    [EvidenceMessage((int)EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_WarpYcColorIsUsedInPattern, hasBackReferencePin: true, recreationSteps: null, DevelopmentMessage = "Warp Yc Color is used in pattern: {0}")]
    public sealed class YCA_WarpYcColorIsUsedInPatternMessage : EvidenceMessage
    {
        /// <summary>
        /// Kettfadenfarbe wurde im Design oder Muster ein YX-Fadenführer verwendet, obwohl dort der Parameter domYCType = 0
        /// gesetzt ist.
        /// </summary>
        [ConstructorID(RecolorCommonFunctionsMessageKind.YCA_WarpYcColorIsUsedInPattern)]
        public YCA_WarpYcColorIsUsedInPatternMessage(string ColorName, Phx.Components.Data.Position<uint> pinPosition) : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_WarpYcColorIsUsedInPattern, true)
        {
            // ColorName.ToString() dereferences the argument, so a null colour name throws here
            // before any pin is recorded. The parameter name "ColorName" is the key the message
            // parameters are stored under, so renaming it changes what formatting code finds.
            AddParameter("ColorName", ColorName.ToString());
            this.ColorName = ColorName;
            // A single position becomes one pin tuple with X, Y and no control data kind, so a
            // message built this way always carries exactly one back-reference pin.
            base.BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));
            // This text must match the DevelopmentMessage in the class attribute; the single
            // placeholder {0} corresponds to the one parameter added above.
            DevelopmentMessage = "Warp Yc Color is used in pattern: {0}";
        }

        /// <summary>
        /// Kettfadenfarbe wurde im Design oder Muster ein YX-Fadenführer verwendet, obwohl dort der Parameter domYCType = 0
        /// gesetzt ist.
        /// </summary>
        [ConstructorID(RecolorCommonFunctionsMessageKind.YCA_WarpYcColorIsUsedInPattern)]
        public YCA_WarpYcColorIsUsedInPatternMessage(string ColorName, IEnumerable<(uint?, uint, Phx.Components.Data.PatternData.State.ControlDataKind?)> pinPositions) : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_WarpYcColorIsUsedInPattern, true)
        {
            AddParameter("ColorName", ColorName.ToString());
            this.ColorName = ColorName;
            // A null sequence is accepted and yields a message with an empty pin list instead of
            // throwing.
            if (pinPositions != null)
            {
                // The sequence is enumerated once, here, so a lazy query runs at construction
                // time. Duplicate positions are kept, and their order is preserved.
                pinPositions.ForEach(delegate((uint?, uint, Phx.Components.Data.PatternData.State.ControlDataKind?) a)
                {
                    base.BackReferencePins.PinPositions.Add(a);
                });
            }
            else
            {
                // Clearing leaves the pin list empty whatever the base constructor placed in it.
                base.BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Warp Yc Color is used in pattern: {0}";
        }

        /// <summary>
        /// Holds the same string that was passed to AddParameter, so both stay equal because the
        /// setter is private.
        /// </summary>
        public string ColorName { get; private set; }
    }
}
