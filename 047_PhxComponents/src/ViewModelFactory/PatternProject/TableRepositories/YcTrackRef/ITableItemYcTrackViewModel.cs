using System;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YcTrackRef;

/// <summary>
/// Contract for a single item of 'YcTrack'.
/// </summary>
public interface ITableItemYcTrackViewModel : ITableItemRefBaseViewModel<ITableItemRefYcTrack>
{
    /// <summary>
    /// Gets or sets the track.
    /// </summary>
    /// <value>The track.</value>
    byte Track { get; set; }

    /// <summary>
    /// Gets or sets the track which is appropriate in tandem mode from the right needle-bed. 0 => GNG, 1 => Track _1,
    /// etc.
    /// </summary>
    /// <value>The track for tandem mode.</value>
    byte ChangedTrackForTandemRight { get; set; }

    /// <summary>
    /// Gets or sets the yc track entry type.
    /// </summary>
    /// <value>The yc track entry type.</value>
    YcTrackEntryType YcTrackEntryType { get; set; }

    /// <summary>
    /// Gets or sets the track split position sen_2.
    /// </summary>
    /// <value>The track split position sen_2.</value>
    byte? TrackSplitPositionSen2 { get; set; }

    /// <summary>
    /// Gets or sets the track split position sen_3.
    /// </summary>
    /// <value>The track split position sen_3.</value>
    byte? TrackSplitPositionSen3 { get; set; }

    /// <summary>
    /// Gets or sets the track split position sen_4.
    /// </summary>
    /// <value>The track split position sen_4.</value>
    byte? TrackSplitPositionSen4 { get; set; }

    /// <summary>
    /// Gets or sets the left side for the carrier target allocation which the pattern layer needs. This property
    /// affects both entire <see cref="ITableYcTrackViewModel" />, but only the three 'layers'
    /// <see cref="YcTrackEntryType.Cam" />, <see cref="YcTrackEntryType.Yarn" /> and
    /// <see cref="YcTrackEntryType.Mechanical" />.
    /// </summary>
    /// <value>
    /// <c>true</c> if locked; otherwise, <c>false</c>.<c>Null</c> is an undefined state and must be converted by the
    /// caller.
    /// </value>
    bool? LeftSideForAllocationLocked { get; set; }

    /// <summary>
    /// Gets or sets the right side for the carrier target allocation which the pattern layer needs. This property
    /// affects both entire <see cref="ITableYcTrackViewModel" />, but only the three 'layers'
    /// <see cref="YcTrackEntryType.Cam" />, <see cref="YcTrackEntryType.Yarn" /> and
    /// <see cref="YcTrackEntryType.Mechanical" />.
    /// </summary>
    /// <value>
    /// <c>true</c> if locked; otherwise, <c>false</c>.<c>Null</c> is an undefined state and must be converted by the
    /// caller.
    /// </value>
    bool? RightSideForAllocationLocked { get; set; }

    /// <summary>
    /// Occurs when [item changed].
    /// </summary>
    event EventHandler<EventArgs<TableItemRefYcTrackProperties>> ItemChanged;
}
