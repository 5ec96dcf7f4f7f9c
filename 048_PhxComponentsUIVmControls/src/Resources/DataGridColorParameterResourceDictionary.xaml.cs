namespace Phx.Components.UI.VmControls.Resources;

public partial class DataGridColorParameterResourceDictionary
{
    /// <summary>
    /// Constructor for the resource dictionary's partial class.
    /// </summary>
    public DataGridColorParameterResourceDictionary()
    {
    }
}
