namespace Phx.Components.UI.VmControls.Resources;

public partial class DataGridContextMenuResourceDictionary
{
    /// <summary>
    /// Constructor for the resource dictionary's partial class.
    /// </summary>
    public DataGridContextMenuResourceDictionary()
    {
    }
}
