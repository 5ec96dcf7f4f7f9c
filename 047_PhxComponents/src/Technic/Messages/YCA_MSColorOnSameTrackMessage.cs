/*
 * Signals that colors of multisystem members were assigned to the same track, as a YCA evidence
 * message holding one color name under the key "MsColorName" plus back-reference pins. The two
 * constructors differ only in how pins arrive. A single Position is turned into one tuple. A
 * sequence of tuples is copied in, or, when null, the pin list is cleared instead.
 */
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Farben für Multsystemmitglieder wurden gleichentrackt (YCA_Core_1008)
    /// </summary>
    [EvidenceMessage((int)EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_MSColorOnSameTrack, hasBackReferencePin: true, recreationSteps: null, DevelopmentMessage = "Multisystem member colors assigned to the same track: {0}")]
    public sealed class YCA_MSColorOnSameTrackMessage : EvidenceMessage
    {
        /// <summary>
        /// Farben für Multsystemmitglieder wurden gleichentrackt
        /// </summary>
        [ConstructorID(RecolorCommonFunctionsMessageKind.YCA_MSColorOnSameTrack)]
        public YCA_MSColorOnSameTrackMessage(string MsColorName, Phx.Components.Data.Position<uint> pinPosition) : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_MSColorOnSameTrack, true)
        {
            AddParameter("MsColorName", MsColorName.ToString());
            this.MsColorName = MsColorName;
            // Example: a pin at X 0, Y 37 is stored as (0, 37, null), the nullable first slot
            // taking the X value.
            base.BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Multisystem member colors assigned to the same track: {0}";
        }

        /// <summary>
        /// Farben für Multsystemmitglieder wurden gleichentrackt (YCA_Core_1008)
        /// </summary>
        [ConstructorID(RecolorCommonFunctionsMessageKind.YCA_MSColorOnSameTrack)]
        public YCA_MSColorOnSameTrackMessage(string MsColorName, IEnumerable<(uint?, uint, Phx.Components.Data.PatternData.State.ControlDataKind?)> pinPositions) : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_MSColorOnSameTrack, true)
        {
            AddParameter("MsColorName", MsColorName.ToString());
            this.MsColorName = MsColorName;
            if (pinPositions != null)
            {
                pinPositions.ForEach(delegate((uint?, uint, Phx.Components.Data.PatternData.State.ControlDataKind?) a)
                {
                    base.BackReferencePins.PinPositions.Add(a);
                });
            }
            else
            {
                base.BackReferencePins.PinPositions.Clear();
            }
            // The English text matches the attribute's DevelopmentMessage; its one placeholder
            // pairs with the single MsColorName parameter.
            DevelopmentMessage = "Multisystem member colors assigned to the same track: {0}";
        }

        /// <summary>
        /// Settable only inside the class, so the name given at construction is what readers see.
        /// </summary>
        public string MsColorName { get; private set; }
    }
}
