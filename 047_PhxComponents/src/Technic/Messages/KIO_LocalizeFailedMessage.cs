/*
 * Reports that a knitting element could not be localized, as a KIO evidence message with true as
 * its last base argument. It is built from a module name plus either one pin or a pin sequence.
 * The name becomes the parameter for the {0} in the text and is also kept in the Module property.
 */
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class KIO_LocalizeFailedMessage : EvidenceMessage
    {
        public KIO_LocalizeFailedMessage(string Module, Data.Position<uint> pinPosition)
            : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_LocalizeFailed, true)
        {
            // Module must not be null because ToString is called on it. The parameter key is
            // "Module".
            base.AddParameter(nameof(Module), Module.ToString());
            this.Module = Module;
            // The position gets a null control flag: (6, 3) is stored as (6, 3, null).
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Knitting element ‘{0}’ could not be localized!";
        }

        public KIO_LocalizeFailedMessage(string Module, IEnumerable<(uint? X, uint Y, Data.PatternData.State.ControlDataKind? ControlFlag)> pinPositions)
            : base(EvidenceMessageKind.KIO, ProcessUnitKnitInOutMessageKind.KIO_LocalizeFailed, true)
        {
            base.AddParameter(nameof(Module), Module.ToString());
            this.Module = Module;
            // A null sequence clears the pin list. Otherwise every tuple is added as given.
            if (pinPositions != null)
            {
                pinPositions.ForEach((a) => { this.BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Knitting element ‘{0}’ could not be localized!";
        }

        public string Module { get; private set; }
    }
}
