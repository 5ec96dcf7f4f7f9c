using Lanvemex.Components.ViewModelFactory.Base;
using System.ComponentModel;

namespace Lanvemex.Components.ViewModelFactory.Drawing.DrawingOptionItem;

/// <summary>
/// Read-only Y scale factor.
/// </summary>
public interface IDrawingScaleFactorYViewModel : IRepositoryBindingBase, INotifyPropertyChanged
{
    double ScaleFactorY { get; }
}
