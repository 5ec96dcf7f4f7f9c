namespace Phx.Components.Technic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Container for meta data of track assignment.
/// </summary>
public class TrackAssignmentMetaData
{
    /// <summary>
    /// Track number.
    /// </summary>
    public int Track;

    /// <summary>
    /// Index of instance on track.
    /// </summary>
    public int IndexOnTrack;

    /// <summary>
    /// Base position of track assignment.
    /// </summary>
    public BasePosition BasePosition;
}
