using Phx.Components.SetupEditor.ViewModel.Table.Yci;

namespace Phx.Components.SetupEditor.SetupProject.Tables;

/// <summary>
/// One row of the yarn carrier correction table (YCI, YCI2): the correction values of every carrier
/// for one index. The YC row (IsYc) holds the carriers' own values; the rows of an index may leave a
/// value empty.
/// </summary>
public class SetupTableItemYci : SetupTableItemBase
{
    private bool isYc;

    public bool IsYc
    {
        get => isYc;
        set
        {
            if (isYc != value)
            {
                isYc = value;
                SetModified();
                OnAutoPropertyChanged(nameof(IsYc));
                OnAutoPropertyChanged(nameof(isYci));
            }
        }
    }

    /// <summary>
    /// True for the rows of an index, whose values may be empty (the correction columns bind their
    /// CanBeNull to it).
    /// </summary>
    public bool isYci => !IsYc;

    /// <summary>
    /// The correction values of the carriers, one per carrier.
    /// </summary>
    public YarnCarrierCorrectionTableViewModel YarnCarrierCorrectionTableViewModel { get; } = new();

    /// <summary>
    /// Nothing listens to the changes of this row beyond its bindings.
    /// </summary>
    protected override void FireChangedEvent(SetupTableItemBaseProperties property)
    {
    }
}
