/*
 * Exposes a read-only Y scale factor, a double that implementations compute and bindings display.
 */
using Phx.Components.ViewModelFactory.Base;
using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.Drawing.DrawingOptionItem;

public interface IDrawingScaleFactorYViewModel : IRepositoryBindingBase, INotifyPropertyChanged
{
    double ScaleFactorY { get; }
}
