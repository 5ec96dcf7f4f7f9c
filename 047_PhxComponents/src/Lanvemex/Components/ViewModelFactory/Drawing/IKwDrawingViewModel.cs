/*
 * Holds a drawing element's KwLayer data: the active mode, a per-element list whose entries may be
 * null, the filter size, and the layer info of the first row and column, guarded by a Has flag.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using System.Collections.Generic;
using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.Drawing;

public interface IKwDrawingViewModel : IRepositoryBindingBase, INotifyPropertyChanged
{
    KwLayer KwLayerMode { get; set; }

    IReadOnlyList<KwLayer?> KwLayersOfDrawingElement { get; set; }

    Dimension<int> KwLayerFilterSizeOfDrawingElement { get; set; }

    Position<KwLayer> KwLayerInfoOfFirstRowColumnOfDrawingElement { get; set; }
    bool HasKwLayerInfoOfFirstRowColumnOfDrawingElement { get; set; }
}
