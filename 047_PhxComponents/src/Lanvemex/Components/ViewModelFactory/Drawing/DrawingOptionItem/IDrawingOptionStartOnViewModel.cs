/*
 * Exposes one bindable, change-notifying flag for whether drawing starts on the center.
 */
using Phx.Components.ViewModelFactory.Base;
using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.Drawing.DrawingOptionItem;

public interface IDrawingOptionStartOnViewModel : IRepositoryBindingBase, INotifyPropertyChanged
{
    //Start On
    bool IsStartOnCenter { get; set; }
}
