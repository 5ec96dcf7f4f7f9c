/*
 * Builds a YCA evidence message reporting a module with connection points that is used the wrong
 * way, naming the module and pointing at pin positions. Both constructors register the module name
 * as a message parameter, store it in ModuleName, fill BackReferencePins and set one development
 * text whose single {0} slot matches that one parameter. The only difference is how pins arrive:
 * one Position<uint> or a sequence of tuples.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>Falsche Verwendung eines Modules mit Anschlusspunkten</summary>
    [SuppressMessage("Design", "CA1010:Generic interface should also be implemented", Justification = "Message")]
    public sealed class YCA_ErrorWrongUsageOFConnectionModuleMessage : EvidenceMessage
    {
        /// <summary>Initializes a new instance of the <see cref="YCA_ErrorWrongUsageOFConnectionModuleMessage" /> class.</summary>
        public YCA_ErrorWrongUsageOFConnectionModuleMessage(string ModuleName, Position<uint> pinPosition) :
            base(
                EvidenceMessageKind.YCA,
            RecolorCommonFunctionsMessageKind.YCA_ErrorWrongUsageOFConnectionModule,
            true
        )
        {
            // Calling ToString on a null name throws a NullReferenceException, so the caller must
            // pass a name.
            this.AddParameter(nameof(ModuleName), (ModuleName).ToString());
            this.ModuleName = ModuleName;

            // The position is turned into a tuple of X, Y and a null ControlDataKind; X widens
            // from uint to uint?.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = @"Falsche Verwendung eines Modules mit Anschlusspunkten. Das Modul könnte unvollständig eingetragen oder von einem anderen Modul überlappt sein: {0}";
        }

        public YCA_ErrorWrongUsageOFConnectionModuleMessage(string ModuleName, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions) :
            base(
                EvidenceMessageKind.YCA,
            RecolorCommonFunctionsMessageKind.YCA_ErrorWrongUsageOFConnectionModule,
            true
        )
        {
            this.AddParameter(nameof(ModuleName), (ModuleName).ToString());
            this.ModuleName = ModuleName;

            // The null check has to run before ForEach is called on the sequence.
            if (pinPositions != null)
            {
                // Each tuple is handed to PinPositions.Add unchanged, so a null X and any
                // ControlDataKind stay as the caller gave them.
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add((a)));
            }
            else
            {
                // A null sequence empties the pin list instead of throwing.
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = @"Falsche Verwendung eines Modules mit Anschlusspunkten. Das Modul könnte unvollständig eingetragen oder von einem anderen Modul überlappt sein: {0}";
        }

        public string ModuleName
        { get; private set; } = null!;
    }
}
