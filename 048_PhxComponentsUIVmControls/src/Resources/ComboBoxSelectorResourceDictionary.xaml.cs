/*
 * Partial code-behind for a resource dictionary whose constructor has no body.
 */
using Phx.Components.UI.BasicControls.Controls;

namespace Phx.Components.UI.VmControls.Resources;

public partial class ComboBoxSelectorResourceDictionary
{
    public ComboBoxSelectorResourceDictionary()
    {
    }
}
