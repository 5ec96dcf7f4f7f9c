/*
 * Declares the view model for one color combination of a yarn, holding its data, a preview bitmap,
 * a bindable list of per-color parameter view models and editable naming and sorting fields.
 */
using System.ComponentModel;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Yarn.Common;
using Phx.Components.ViewModelFactory.Base;
using System;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;

namespace Phx.Components.ViewModelFactory.PatternProject.YarnCollection.Common;

public interface IYarnColorCombinationViewModel
    : IRepositoryBindingBase, INotifyPropertyChanged
{
    BitmapSource Preview { get; }
    IYarnColorCombinationData YarnColorCombinationData { get; }
    ReadOnlyObservableCollection<IYarnColorParameterViewModel> YarnColorCollection { get; }
    string Name { get; set; }
    string Comment { get; set; }
    string IndexWithHashTag { get; }
    int Index { get; }
    bool ShowInPreview { get; set; }
    bool IsUsed { get; }
    bool IsReferenced { get; }
    /// <summary>
    /// Back reference to the collection that holds this combination.
    /// </summary>
    IYarnColorCollectionViewModel YarnColorCollectionViewModel { get; }
    int SortIndex { get; set; }

    /// <summary>
    /// Takes a WPF color, not the data layer's DataColor type.
    /// </summary>
    void AddColor(System.Windows.Media.Color color);
}
