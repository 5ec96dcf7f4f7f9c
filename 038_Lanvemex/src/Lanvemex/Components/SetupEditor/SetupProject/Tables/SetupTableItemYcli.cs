using Phx.Components.SetupEditor.ViewModel.Table.Ycli;

namespace Phx.Components.SetupEditor.SetupProject.Tables;

/// <summary>
/// One row of the warp yarn carrier correction table (YCLI): the corrections of every carrier for
/// one index. The YCL row (IsYcl) holds the carriers' own values.
/// </summary>
public class SetupTableItemYcli : SetupTableItemBase
{
    private bool isYcl;

    public bool IsYcl
    {
        get => isYcl;
        set
        {
            if (isYcl != value)
            {
                isYcl = value;
                SetModified();
                OnAutoPropertyChanged(nameof(IsYcl));
            }
        }
    }

    /// <summary>
    /// The correction values of the carriers, one per carrier.
    /// </summary>
    public YarnCarrierWarpCorrectionTableViewModel YarnCarrierWarpCorrectionTableViewModel { get; } = new();

    /// <summary>
    /// Nothing listens to the changes of this row beyond its bindings.
    /// </summary>
    protected override void FireChangedEvent(SetupTableItemBaseProperties property)
    {
    }
}
