/*
 * Builds a precondition-check evidence message saying a module lacks a required region. Its two
 * constructors differ only in how pin positions arrive. Both store the module and region as string
 * parameters named "Module" and "Region", keep them as properties, and set the same development
 * text. Both also pass true as the third base argument.
 */
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages {
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "<Ausstehend>")]
    public sealed class PRE_KnittingElementRegionMissingMessage : EvidenceMessage {
        public PRE_KnittingElementRegionMissingMessage(string Module, string Region, Position<uint> pinPosition) : 
            base(EvidenceMessageKind.PRE,
                CheckPreConditionsMessageKind.PRE_KnittingElementRegionMissing, true) {

            // Calling ToString on a null Module or Region throws NullReferenceException before any
            // other state is set.
            this.AddParameter(nameof(Module), Module.ToString());
            this.AddParameter(nameof(Region), Region.ToString());

            this.Module = Module;
            this.Region = Region;

            // The kind slot stays null because a Position carries only X and Y.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            this.DevelopmentMessage = "The module {0} contains not the required region {1}";
        }

        public PRE_KnittingElementRegionMissingMessage(string Module, string Region, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)>? pinPositions) : 
            base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_KnittingElementRegionMissing, true) {

            this.AddParameter(nameof(Module), Module.ToString());
            this.AddParameter(nameof(Region), Region.ToString());

            this.Module = Module;
            this.Region = Region;

            // Each supplied tuple is appended in enumeration order; a null sequence clears the
            // pins instead, so none remain.
            if(pinPositions != null) {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            } else {
                this.BackReferencePins.PinPositions.Clear();
            }
            
            this.DevelopmentMessage = "The module {0} contains not the required region {1}";
        }
        /// <summary>
        /// Private setters mean these keep the constructor values for the message's lifetime.
        /// </summary>
        public string Module { get; private set; }
        public string Region { get; private set; }
    }
}
