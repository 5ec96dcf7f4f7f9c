/*
 * Declares the yarn plating view model, a yarn element made up of yarn carriers: it exposes its
 * plating data, the carriers as a bindable read-only list and as Guids, plus bitmap and data
 * change events.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Data.PatternData.Yarn.Elements;
using Phx.Components.ViewModelFactory.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection.Common;
using WMI = System.Windows.Media.Imaging;

namespace Phx.Components.ViewModelFactory.PatternProject.YarnCollection;

public interface IYarnPlatingViewModel
    : IYarnElementViewModel
{
    IYarnPlatingData YarnPlating { get; }
    ReadOnlyObservableCollection<IYarnCarrierViewModel> YarnCarrierCollection { get; }
    IReadOnlyList<Guid> YarnCarrierGuids { get; }
    event EventHandler<EventArgs> BitmapChanged;
    /// <summary>
    /// Arguments name the changed plating data property.
    /// </summary>
    event EventHandler<EventArgs<YarnPlatingDataProperties>> Changed;
}
