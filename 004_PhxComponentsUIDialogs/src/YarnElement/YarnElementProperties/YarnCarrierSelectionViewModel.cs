using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.Dialogs.YarnElement.YarnElementProperties;

/// <summary>
/// Selection entry type for YarnCarrierList (declared nowhere; as its sibling
/// <see cref="YarnWithColorSelectionViewModel"/>, no caller reads a member of its own).
/// </summary>
public class YarnCarrierSelectionViewModel : BindingBase
{
}
