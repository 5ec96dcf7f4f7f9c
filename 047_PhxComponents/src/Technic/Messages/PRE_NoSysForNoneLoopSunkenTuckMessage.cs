/*
 * Builds the PRE_NoSysForNoneLoopSunkenTuck precondition message for a system and needle bed where
 * the none-loop sunken tuck action is not supported. Both constructors register System and
 * NeedleBed as parameters, mirror them into properties and set a two-placeholder template. Unlike
 * the messages built from selection queries, they take no context or selection query and add only
 * pin back-references.
 */
#nullable disable
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    ///<summary>
    /// For check preconditions in case of PRE_NoSysForNoneLoopSunkenTuck.
    ///</summary>
    public sealed class PRE_NoSysForNoneLoopSunkenTuckMessage : EvidenceMessage
    {
        ///<summary>
        ///Constructing the message for check preconditions in case of PRE_NoSysForNoneLoopSunkenTuck.
        ///</summary>
        ///<param name="pinPosition">positionX, positionY</param>
        public PRE_NoSysForNoneLoopSunkenTuckMessage(string System, string NeedleBed, Position<uint> pinPosition) : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_NoSysForNoneLoopSunkenTuck, false)
        {
            // Here System is the string parameter, and it hides the System namespace, so
            // System.ToString() calls the string's ToString and throws if System is null. Inside
            // this class the System property also hides the namespace, so framework types would
            // need global::System.
            AddParameter("System", System.ToString() );
            AddParameter("NeedleBed", NeedleBed.ToString() );
            this.System = System;
            this.NeedleBed = NeedleBed;
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));
            this.DevelopmentMessage = "Needleaction 'none loop sunken tuck' for system {0} and needlebed '{1}' not supported.";
        }

        ///<summary>
        ///Constructing the message for check preconditions in case of PRE_NoSysForNoneLoopSunkenTuck.
        ///</summary>
        ///<param name="pinPositions">list of (positionX, positionY)</param>
        public PRE_NoSysForNoneLoopSunkenTuckMessage(string System, string NeedleBed, IEnumerable<(uint? posx, uint posy, Data.PatternData.State.ControlDataKind? controlKind)> pinPositions) : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_NoSysForNoneLoopSunkenTuck, false)
        {
            AddParameter("System", System.ToString() );
            AddParameter("NeedleBed", NeedleBed.ToString() );
            this.System = System;
            this.NeedleBed = NeedleBed;
            // A null pin list clears PinPositions, and that leaves no back-reference at all,
            // because these constructors add no selection queries.
            if ( pinPositions != null )
            {
                pinPositions.ForEach( a => this.BackReferencePins.PinPositions.Add( a ) );
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Needleaction 'none loop sunken tuck' for system {0} and needlebed '{1}' not supported.";
        }
        public string System { get; private set; }
        public string NeedleBed { get; private set; }
    }
}
