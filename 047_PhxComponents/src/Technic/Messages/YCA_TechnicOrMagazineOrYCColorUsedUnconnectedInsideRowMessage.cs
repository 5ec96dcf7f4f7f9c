/*
 * Reports, as a YCA evidence message, that a technic, magazine or yarn carrier color is not used
 * continuously within a row. The constructors share one order: register the color name as the
 * "ColorName" parameter, copy it to the property, attach the back-reference pins and set the
 * development text. A caller that knows one spot passes a Position. A caller with several spots
 * passes the tuple sequence instead, which can also carry a control data kind for each pin.
 */
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Eine Technikfarbe oder Magazinfarbe oder Fadenführerfarbe wurde nicht durchgängig in einer Reihe verwendet
    /// (YCA_Core_1001)
    /// </summary>
    [EvidenceMessage((int)EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_TechnicOrMagazineOrYCColorUsedUnconnectedInsideRow, hasBackReferencePin: true, recreationSteps: null, DevelopmentMessage = "Eine Technikfarbe oder Magazinfarbe oder Fadenführerfarbe wurde nicht durchgängig in einer Reihe verwendet. Farbe: {0}")]
    public sealed class YCA_TechnicOrMagazineOrYCColorUsedUnconnectedInsideRowMessage : EvidenceMessage
    {
        /// <summary>
        /// Eine Technikfarbe oder Magazinfarbe oder Fadenführerfarbe wurde nicht durchgängig in einer Reihe verwendet
        /// </summary>
        [ConstructorID(RecolorCommonFunctionsMessageKind.YCA_TechnicOrMagazineOrYCColorUsedUnconnectedInsideRow)]
        public YCA_TechnicOrMagazineOrYCColorUsedUnconnectedInsideRowMessage(string ColorName, Phx.Components.Data.Position<uint> pinPosition) : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_TechnicOrMagazineOrYCColorUsedUnconnectedInsideRow, true)
        {
            // The parameter is registered before anything else, so a null name throws
            // NullReferenceException before the pin list is touched.
            AddParameter("ColorName", ColorName.ToString());
            this.ColorName = ColorName;
            // Only the coordinates are known here, so the control data kind slot of the tuple is
            // null.
            base.BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Eine Technikfarbe oder Magazinfarbe oder Fadenführerfarbe wurde nicht durchgängig in einer Reihe verwendet. Farbe: {0}";
        }

        /// <summary>
        /// Eine Technikfarbe oder Magazinfarbe oder Fadenführerfarbe wurde nicht durchgängig in einer Reihe verwendet
        /// (YCA_Core_1001)
        /// </summary>
        [ConstructorID(RecolorCommonFunctionsMessageKind.YCA_TechnicOrMagazineOrYCColorUsedUnconnectedInsideRow)]
        public YCA_TechnicOrMagazineOrYCColorUsedUnconnectedInsideRowMessage(string ColorName, IEnumerable<(uint?, uint, Phx.Components.Data.PatternData.State.ControlDataKind?)> pinPositions) : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_TechnicOrMagazineOrYCColorUsedUnconnectedInsideRow, true)
        {
            AddParameter("ColorName", ColorName.ToString());
            this.ColorName = ColorName;
            if (pinPositions != null)
            {
                pinPositions.ForEach(delegate((uint?, uint, Phx.Components.Data.PatternData.State.ControlDataKind?) a)
                {
                    // Tuples are added to the base class's list as they are, keeping any control
                    // data kind the caller set.
                    base.BackReferencePins.PinPositions.Add(a);
                });
            }
            else
            {
                // With no sequence at all, the pin list is cleared instead of filled.
                base.BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Eine Technikfarbe oder Magazinfarbe oder Fadenführerfarbe wurde nicht durchgängig in einer Reihe verwendet. Farbe: {0}";
        }

        public string ColorName { get; private set; }
    }
}
