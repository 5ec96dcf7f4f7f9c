/*
 * Partial code-behind for a resource dictionary whose constructor has no body.
 */
namespace Phx.Components.UI.VmControls.Resources;

public partial class DataGridCellDataTemplateResourceDictionary
{
    public DataGridCellDataTemplateResourceDictionary()
    {
    }
}
