/*
 * Declares a dialog contract whose Init takes a design state and a read-only list of evidence
 * messages, which the parameter name calls errorMessages.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;


namespace Phx.Components.UI.Dialogs.Common;

[Guid("90736D45-30A5-43FD-8A2A-984D356888E0")]
public interface ICheck1x1ToAllNeedlesDialog : IDialogBase,ICleanup,IHotKeyClient
{
    void Init(IDesignStateData designState, IReadOnlyList<EvidenceMessage> errorMessages);
}
