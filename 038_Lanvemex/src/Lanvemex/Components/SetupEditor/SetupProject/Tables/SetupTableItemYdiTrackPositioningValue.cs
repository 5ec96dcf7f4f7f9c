/*
 * Holds one track's left and right position inside a YDI row. Each setter acts only when the value
 * differs: it marks the owning row (ModifyParent) as modified, then raises the change notification
 * for its bindings.
 */
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.SetupEditor.SetupProject.Tables;

/// <summary>
/// The left and right position of one track in a row of the YDI table.
/// </summary>
public class SetupTableItemYdiTrackPositioningValue : BindingBase
{
    private int track;
    private double positionLeft;
    private double positionRight;

    /// <summary>
    /// The row that holds this value.
    /// </summary>
    public SetupTableItemYdi ModifyParent { get; set; }

    public int Track
    {
        get => track;
        set
        {
            if (track != value)
            {
                track = value;
                // The modified state is kept on the row, not here, so an edit counts for that row.
                // A value whose ModifyParent is unset still notifies its bindings but marks
                // nothing.
                ModifyParent?.SetModified();
                OnAutoPropertyChanged(nameof(Track));
            }
        }
    }

    public double PositionLeft
    {
        get => positionLeft;
        set
        {
            // The comparison is exact, so writing the same double back raises nothing.
            if (positionLeft != value)
            {
                positionLeft = value;
                ModifyParent?.SetModified();
                OnAutoPropertyChanged(nameof(PositionLeft));
            }
        }
    }

    public double PositionRight
    {
        get => positionRight;
        set
        {
            if (positionRight != value)
            {
                positionRight = value;
                ModifyParent?.SetModified();
                OnAutoPropertyChanged(nameof(PositionRight));
            }
        }
    }
}
