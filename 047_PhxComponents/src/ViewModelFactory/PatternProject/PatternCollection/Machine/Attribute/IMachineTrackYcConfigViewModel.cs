/*
 * Exposes track and Yc counts with a choice of configuration. ConfigIds lists the ids,
 * UsedConfigId is the only writable member, and GetTrackYcConfig(configId) returns the
 * IMcAttribTrackYcConfigItem entries for one id.
 */
using System.ComponentModel;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine.Attribute;

public interface IMachineTrackYcConfigViewModel : IRepositoryBindingBase, INotifyPropertyChanged
{
    /// <summary>
    /// Reports edits with a TrackYcConfigProperties payload, separately from PropertyChanged.
    /// </summary>
    event EventHandler<EventArgs<TrackYcConfigProperties>>? AttributeChanged;
    int TrackCount { get; }
    int YcCountPerTrack { get; }
    int YcCountPerTrackKaW { get; }
    int YcCountPerTrackClamp { get; }
    int YcCountPerSystem { get; }
    bool HighResolution { get; }
    /// <summary>
    /// Its value is meant to pair with an entry of ConfigIds.
    /// </summary>
    int UsedConfigId { get; set; }
    int[] ConfigIds { get; }
    IMcAttribTrackYcConfig DataAttribute { get; }

    IEnumerable<IMcAttribTrackYcConfigItem> GetTrackYcConfig(int configId);
}
