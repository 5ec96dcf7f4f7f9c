/*
 * Declares the view model for one color reference of a yarn texture, giving its reference points
 * both as a bindable list of point view models and as a read-only list of point data, together
 * with the resulting color and a pin display flag.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Yarn.Common;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.YarnCollection;

public interface IYarnTextureColorReferenceViewModel
    : IRepositoryBindingBase, INotifyPropertyChanged
{
    ReadOnlyObservableCollection<IYarnTextureColorReferencePointViewModel> ColorReferencePointCollection { get; }
    IReadOnlyList<IYarnTextureColorReferencePointData> ReferencePoints { get; }
    IYarnTextureColorReferenceData YarnTextureColorReferenceData { get; }
    DataColor ResultColor { get; set; }
    bool ShowPins { get; set; }
    bool IsAlphaColorReference { get; }

    void RemoveReferencePoints();
}
