/*
 * Builds a precondition evidence message tied to one yarn feeder, given as a string. Both
 * constructors store the feeder as a named parameter and as a read-only property, attach the pin
 * positions to point back to, and set a German development text. The only difference between them
 * is whether the pins come as one position or as a tuple collection.
 */
using System.Collections.Generic;
using System.Windows;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRE_MultiPieceFabricClampCastOffAndYGnfMessage : EvidenceMessage
    {
        public PRE_MultiPieceFabricClampCastOffAndYGnfMessage(string YarnFeeder, Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_MultiPieceFabricClampCastOffAndYGnf, false)
        {
            // Calling ToString on a string returns the same text, so a null feeder throws here
            // before any state is stored.
            AddParameter("YarnFeeder", YarnFeeder.ToString());
            this.YarnFeeder = YarnFeeder;

            // The state slot of the single tuple stays null because a bare position carries no
            // control-data kind.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            // The single {0} placeholder matches the one YarnFeeder parameter.
            DevelopmentMessage = "Bei 'Klemmen am Gestrickende in der Abwerffunktion' für Fadenführer {0} auch 'An den Formrand bei EAY/SOY' setzen.";
        }

        public PRE_MultiPieceFabricClampCastOffAndYGnfMessage(string YarnFeeder, IEnumerable<(uint? X, uint Y, ControlDataKind? State)>? pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_MultiPieceFabricClampCastOffAndYGnf, false)
        {
            AddParameter("YarnFeeder", YarnFeeder.ToString());
            this.YarnFeeder = YarnFeeder;

            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // With no collection given, the pin list is cleared, so the message points back to
                // no pins.
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Bei 'Klemmen am Gestrickende in der Abwerffunktion' für Fadenführer {0} auch 'An den Formrand bei EAY/SOY' setzen.";
        }

        public string YarnFeeder { get; private set; }
    }

}
