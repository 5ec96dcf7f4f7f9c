namespace Phx.Components.UI.VmControls.Resources;

public partial class DataGridKnittingElementResourceDictionary
{
    /// <summary>
    /// Constructor for the resource dictionary's partial class.
    /// </summary>
    public DataGridKnittingElementResourceDictionary()
    {
    }
}
