/*
 * Declares a dialog contract whose Init takes colour arrangement data, a read-only flag and a
 * repository item, on top of the shared dialog, cleanup and hot key contracts.
 */
using System.Runtime.InteropServices;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;

namespace Phx.Components.UI.Dialogs.ColorArrangeElement.ColorArrangeElementProperties;

/// <summary>
/// The fixed Guid gives the interface a stable identity that Type.GUID reports.
/// </summary>
[Guid("9588CFFF-F29A-4D29-AEC7-7565A2E29542")]
public interface IColorArrangeElementPropertiesDialog : IDialogBase,ICleanup,IHotKeyClient
{
    void Init(IColorArrangementData colorArrangementData, bool isReadOnly, IRepositoryItemBase repositoryItemBase);

    /// <summary>
    /// Has a setter apart from Init, so the read-only state can be changed after Init.
    /// </summary>
    bool IsReadOnly { get; set; }
}
