using Phx.Components.Infrastructure;

namespace Phx.Components.Data.Messages;

/// <summary>
/// Reported when a state's default control data names a table entry the project does not hold (the
/// default is set back to automatic); its parameter is the control data's display name.
/// </summary>
public sealed class DAT_InvalidDefaultConstrolDataMessage : EvidenceMessage
{
    public DAT_InvalidDefaultConstrolDataMessage(string controlData) : base(EvidenceMessageKind.DAT, PatternDataMessageKind.DAT_InvalidDefaultConstrolData)
    {
        this.AddParameter("ControlData", controlData);
    }
}
