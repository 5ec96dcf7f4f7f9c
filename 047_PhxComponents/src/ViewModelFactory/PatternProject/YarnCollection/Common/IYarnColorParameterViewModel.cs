/*
 * Declares the view model for one color parameter of a combination: ambient, diffuse and specular
 * colors as WPF colors, float coefficients and an integer M, with a Changed event naming the data
 * property that changed.
 */
using System;
using System.ComponentModel;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Yarn.Common;
using Phx.Components.ViewModelFactory.Base;
using WPFMEDIA = System.Windows.Media;

namespace Phx.Components.ViewModelFactory.PatternProject.YarnCollection.Common;

public interface IYarnColorParameterViewModel
    : IRepositoryBindingBase, INotifyPropertyChanged
{
    IYarnColorData YarnColorParameter { get; }
    event EventHandler<EventArgs<YarnColorDataProperties>> Changed;

    int Index { get; }
    WPFMEDIA.Color AmbientColor { get; set; }
    WPFMEDIA.Color DiffuseColor { get; set; }
    WPFMEDIA.Color SpecularColor { get; set; }
    float Ka { get; set; }
    float Kd { get; set; }
    float Ks { get; set; }
    int M { get; set; }
}
