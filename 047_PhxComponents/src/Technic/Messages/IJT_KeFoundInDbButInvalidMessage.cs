/*
 * Builds an IJT evidence message saying that a knitting element name taken from the database is
 * invalid for the jacquard net transition. The element name is stored as a named parameter and pin
 * positions are stored as back references. Both constructors pass the same kind, sub-kind and a
 * true base flag, and set the same development text. They differ only in how pins are supplied.
 */
#region Using directives
using Phx.Extensions;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Data;
using System.Collections.Generic;
#endregion
namespace Phx.Components.Technic.Messages;
public sealed class IJT_KeFoundInDbButInvalidMessage : EvidenceMessage
{
    #region Constructor
    public IJT_KeFoundInDbButInvalidMessage(string KeName, Position<uint> pinPosition) : base(EvidenceMessageKind.IJT, ProcessUnitInsertJacquardTransitionMessageKind.IJT_KeFoundInDbButInvalid, true)
    {
        // nameof gives the key "KeName". KeName must not be null, because ToString is called on
        // it.
        AddParameter(nameof(KeName), KeName.ToString());
        this.KeName = KeName;
        // A single position is stored with a null ControlDataKind.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = "Knitting element '{0}' from database for the jacquard net transition is invalid!";
    }

    public IJT_KeFoundInDbButInvalidMessage(string KeName, IEnumerable<(uint? X, uint Y, ControlDataKind?)>? pinPositions) : base(EvidenceMessageKind.IJT, ProcessUnitInsertJacquardTransitionMessageKind.IJT_KeFoundInDbButInvalid, true)
    {
        AddParameter(nameof(KeName), KeName.ToString());
        this.KeName = KeName;
        // A null sequence leaves the pin list empty.
        if (pinPositions != null) pinPositions.ForEach(BackReferencePins.PinPositions.Add); else BackReferencePins.PinPositions.Clear();
        DevelopmentMessage = "Knitting element '{0}' from database for the jacquard net transition is invalid!";
    }
    #endregion
    #region Members
    public string KeName { get; private set; }
    #endregion
}
