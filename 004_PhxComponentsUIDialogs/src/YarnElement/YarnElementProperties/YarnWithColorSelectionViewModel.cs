/*
 * Bindable item type with no members of its own, used as the element type of YarnCarrierColorList.
 */
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.Dialogs.YarnElement.YarnElementProperties;

public class YarnWithColorSelectionViewModel : BindingBase
{

}
