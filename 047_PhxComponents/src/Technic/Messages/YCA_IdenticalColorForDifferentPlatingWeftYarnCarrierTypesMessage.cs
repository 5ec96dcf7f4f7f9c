using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Within one pattern plating row Color and Child color of the same color are assigned to different
    /// (YCA_Core_1004)
    /// </summary>
    [EvidenceMessage((int)EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_IdenticalColorForDifferentPlatingWeftYarnCarrierTypes, hasBackReferencePin: true, recreationSteps: null, DevelopmentMessage = "Zwei Platierfaren enthalten die selbe Kind Farbe mit unterschiedlichen Schussfadenführertypen: {0}, {1}")]
    public sealed class YCA_IdenticalColorForDifferentPlatingWeftYarnCarrierTypesMessage : EvidenceMessage
    {
        /// <summary>
        /// Within one pattern plating row Color and Child color of the same color are assigned to different
        /// </summary>
        [ConstructorID(RecolorCommonFunctionsMessageKind.YCA_IdenticalColorForDifferentPlatingWeftYarnCarrierTypes)]
        public YCA_IdenticalColorForDifferentPlatingWeftYarnCarrierTypesMessage(string ColorName1, string ColorName2, Phx.Components.Data.Position<uint> pinPosition) : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_IdenticalColorForDifferentPlatingWeftYarnCarrierTypes, true)
        {
            // Two parameters are added in this order; ColorName1 corresponds to {0} and ColorName2
            // to {1} in the development text. Either argument being null throws at ToString().
            AddParameter("ColorName1", ColorName1.ToString());
            AddParameter("ColorName2", ColorName2.ToString());
            this.ColorName1 = ColorName1;
            this.ColorName2 = ColorName2;
            // Even though two colours are reported, a single position gives exactly one pin, with
            // a null control data kind.
            base.BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));
            // Must stay identical to the attribute's DevelopmentMessage, including the two
            // placeholders.
            DevelopmentMessage = "Zwei Platierfaren enthalten die selbe Kind Farbe mit unterschiedlichen Schussfadenführertypen: {0}, {1}";
        }

        /// <summary>
        /// Within one pattern plating row Color and Child color of the same color are assigned to different
        /// (YCA_Core_1004)
        /// </summary>
        [ConstructorID(RecolorCommonFunctionsMessageKind.YCA_IdenticalColorForDifferentPlatingWeftYarnCarrierTypes)]
        public YCA_IdenticalColorForDifferentPlatingWeftYarnCarrierTypesMessage(string ColorName1, string ColorName2, IEnumerable<(uint?, uint, Phx.Components.Data.PatternData.State.ControlDataKind?)> pinPositions) : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_IdenticalColorForDifferentPlatingWeftYarnCarrierTypes, true)
        {
            // Both names are dereferenced, so both must be non-null. Swapping these two calls
            // swaps the colours shown for {0} and {1}.
            AddParameter("ColorName1", ColorName1.ToString());
            AddParameter("ColorName2", ColorName2.ToString());
            this.ColorName1 = ColorName1;
            this.ColorName2 = ColorName2;
            // A null pin sequence leaves the message without pins.
            if (pinPositions != null)
            {
                // Each tuple is added as supplied, in enumeration order and without deduplication.
                // A lazy sequence is evaluated once, here.
                pinPositions.ForEach(delegate((uint?, uint, Phx.Components.Data.PatternData.State.ControlDataKind?) a)
                {
                    base.BackReferencePins.PinPositions.Add(a);
                });
            }
            else
            {
                // Empties the pin list for the null case.
                base.BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Zwei Platierfaren enthalten die selbe Kind Farbe mit unterschiedlichen Schussfadenführertypen: {0}, {1}";
        }

        /// <summary>
        /// Equals the value reported as {0}.
        /// </summary>
        public string ColorName1 { get; private set; }

        /// <summary>
        /// Equals the value reported as {1}.
        /// </summary>
        public string ColorName2 { get; private set; }
    }

    /// <summary>
    /// Within one pattern an eight-prong row and a platting row assign both the same color.
    /// (YCA_Core_1005)
    /// </summary>
    [EvidenceMessage((int)EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_ColorHasConflictingPlatingWeftYarnCarrierTypes, hasBackReferencePin: true, recreationSteps: null, DevelopmentMessage = "Für eine Farbe ist sowohl Fadenführertyp Q ind Qw gesetzt: {0}")]
    public sealed class YCA_ColorHasConflictingPlatingWeftYarnCarrierTypesMessage : EvidenceMessage
    {
        /// <summary>
        /// Within one pattern an eight-prong row and a platting row assign both the same color.
        /// </summary>
        [ConstructorID(RecolorCommonFunctionsMessageKind.YCA_ColorHasConflictingPlatingWeftYarnCarrierTypes)]
        public YCA_ColorHasConflictingPlatingWeftYarnCarrierTypesMessage(string ColorName, Phx.Components.Data.Position<uint> pinPosition) : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_ColorHasConflictingPlatingWeftYarnCarrierTypes, true)
        {
            // A null colour name throws here. The key "ColorName" is the name this message's
            // parameter is found under.
            AddParameter("ColorName", ColorName.ToString());
            this.ColorName = ColorName;
            // One pin is created from X and Y, without a control data kind.
            base.BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));
            // Keep this identical to the attribute's DevelopmentMessage; {0} is the colour name.
            DevelopmentMessage = "Für eine Farbe ist sowohl Fadenführertyp Q ind Qw gesetzt: {0}";
        }

        /// <summary>
        /// Within one pattern an eight-prong row and a platting row assign both the same color. (YCA_Core_1005)
        /// </summary>
        [ConstructorID(RecolorCommonFunctionsMessageKind.YCA_ColorHasConflictingPlatingWeftYarnCarrierTypes)]
        public YCA_ColorHasConflictingPlatingWeftYarnCarrierTypesMessage(string ColorName, IEnumerable<(uint?, uint, Phx.Components.Data.PatternData.State.ControlDataKind?)> pinPositions) : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_ColorHasConflictingPlatingWeftYarnCarrierTypes, true)
        {
            AddParameter("ColorName", ColorName.ToString());
            this.ColorName = ColorName;
            // A null sequence gives a message without pins.
            if (pinPositions != null)
            {
                // The tuples are copied in order, duplicates included, and the sequence is
                // enumerated once.
                pinPositions.ForEach(delegate((uint?, uint, Phx.Components.Data.PatternData.State.ControlDataKind?) a)
                {
                    base.BackReferencePins.PinPositions.Add(a);
                });
            }
            else
            {
                // The pin list is made empty when no positions are supplied.
                base.BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Für eine Farbe ist sowohl Fadenführertyp Q ind Qw gesetzt: {0}";
        }

        public string ColorName { get; private set; }
    }
}
