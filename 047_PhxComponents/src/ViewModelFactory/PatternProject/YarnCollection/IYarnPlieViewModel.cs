/*
 * Declares the view model for one plie of a yarn type. PlieModel selects the model kind, while
 * separate standard and rope sub view models hold the settings for each kind. The start parameters
 * come as a bindable read-only list. Index and YarnTypeViewModel place the plie within its owning
 * yarn type.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Data.PatternData.Yarn.Elements;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection.PlieModels;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection.PlieParameter;
using Phx.Components.ViewModelFactory.StaticRepositories.PlieModelKind;

namespace Phx.Components.ViewModelFactory.PatternProject.YarnCollection;

public interface IYarnPlieViewModel
    : IRepositoryBindingBase, INotifyPropertyChanged
{
    /// <summary>
    /// Arguments name the changed plie data property.
    /// </summary>
    event EventHandler<EventArgs<YarnPlieDataProperties>> Changed;

    IYarnPlieData Plie { get; }

    PlieModelKind PlieModel { get; set; }

    IPlieModelKindViewModel PlieModelKindViewModel { get; }

    IYarnPlieModelStandardViewModel YarnPlieModelStandardViewModel { get; }

    IYarnPlieModelRopeViewModel YarnPlieModelRopeViewModel { get; }

    ReadOnlyObservableCollection<IPlieStartParameterViewModel> PlieStartCollection { get; }

    int Index { get; }

    IYarnTypeViewModel YarnTypeViewModel { get; }

    void AddOrRemovePlie(int oldValue, int newValue);
}
