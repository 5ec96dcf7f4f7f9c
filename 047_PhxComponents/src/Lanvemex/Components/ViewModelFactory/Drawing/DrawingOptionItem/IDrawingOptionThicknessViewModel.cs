/*
 * Exposes a settable integer thickness for a drawing tool, with change notification.
 */
using Phx.Components.ViewModelFactory.Base;
using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.Drawing.DrawingOptionItem;

public interface IDrawingOptionThicknessViewModel : IRepositoryBindingBase, INotifyPropertyChanged
{
    int Thickness { get; set; }
}
