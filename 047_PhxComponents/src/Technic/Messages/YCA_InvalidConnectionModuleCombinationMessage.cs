using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Ungültige Kombination von Modulen mit Anschlusspunkten. Module mit und ohne Schlittenrichtung können nicht
    /// kombiniert werden
    /// (YCA_Core_1014)
    /// </summary>
    [EvidenceMessage((int)EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_InvalidConnectionModuleCombination, hasBackReferencePin: true, recreationSteps: null, DevelopmentMessage = "Ungültige Kombination von Modulen mit Anschlusspunkten. Module mit und ohne Schlittenrichtung können nicht kombiniert werden")]
    public sealed class YCA_InvalidConnectionModuleCombinationMessage : EvidenceMessage
    {
        /// <summary>
        /// Ungültige Kombination von Modulen mit Anschlusspunkten. Module mit und ohne Schlittenrichtung können nicht
        /// kombiniert werden
        /// </summary>
        [ConstructorID(RecolorCommonFunctionsMessageKind.YCA_InvalidConnectionModuleCombination)]
        public YCA_InvalidConnectionModuleCombinationMessage(Phx.Components.Data.Position<uint> pinPosition) : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_InvalidConnectionModuleCombination, true)
        {
            // This message has no parameters, so only the pin identifies the location; it is built
            // from X and Y with a null control data kind.
            base.BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));
            // The attribute's text has no placeholder, matching the absence of parameters, and
            // this assignment must stay identical to it.
            DevelopmentMessage = "Ungültige Kombination von Modulen mit Anschlusspunkten. Module mit und ohne Schlittenrichtung können nicht kombiniert werden";
        }

        /// <summary>
        /// Ungültige Kombination von Modulen mit Anschlusspunkten. Module mit und ohne Schlittenrichtung können nicht
        /// kombiniert werden
        /// (YCA_Core_1014)
        /// </summary>
        [ConstructorID(RecolorCommonFunctionsMessageKind.YCA_InvalidConnectionModuleCombination)]
        public YCA_InvalidConnectionModuleCombinationMessage(IEnumerable<(uint?, uint, Phx.Components.Data.PatternData.State.ControlDataKind?)> pinPositions) : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_InvalidConnectionModuleCombination, true)
        {
            // With a null sequence the message carries neither parameters nor pins, so nothing
            // points to the offending position.
            if (pinPositions != null)
            {
                // Tuples are appended in enumeration order without deduplication; a deferred
                // sequence is evaluated here, once.
                pinPositions.ForEach(delegate((uint?, uint, Phx.Components.Data.PatternData.State.ControlDataKind?) a)
                {
                    base.BackReferencePins.PinPositions.Add(a);
                });
            }
            else
            {
                // Guarantees an empty pin list when no positions were supplied.
                base.BackReferencePins.PinPositions.Clear();
            }
            // Keep this in step with the DevelopmentMessage in the class attribute.
            DevelopmentMessage = "Ungültige Kombination von Modulen mit Anschlusspunkten. Module mit und ohne Schlittenrichtung können nicht kombiniert werden";
        }
    }
}
