using System.Collections.Generic;

namespace Phx.Components.SetupEditor.SetupProject.Tables;

/// <summary>
/// One row of the yarn carrier track positioning table (YDI): the left and right position of each
/// track for one index. The YD row (IsYD) holds the tracks' own positions.
/// </summary>
public class SetupTableItemYdi : SetupTableItemBase
{
    private bool isYD;
    private List<SetupTableItemYdiTrackPositioningValue> trackPositioningValues = new();

    public bool IsYD
    {
        get => isYD;
        set
        {
            if (isYD != value)
            {
                isYD = value;
                SetModified();
                OnAutoPropertyChanged(nameof(IsYD));
            }
        }
    }

    /// <summary>
    /// The positions, one per track.
    /// </summary>
    public List<SetupTableItemYdiTrackPositioningValue> TrackPositioningValues
    {
        get => trackPositioningValues;
        set
        {
            if (trackPositioningValues != value)
            {
                trackPositioningValues = value;
                SetModified();
                OnAutoPropertyChanged(nameof(TrackPositioningValues));
            }
        }
    }

    /// <summary>
    /// Nothing listens to the changes of this row beyond its bindings.
    /// </summary>
    protected override void FireChangedEvent(SetupTableItemBaseProperties property)
    {
    }
}
