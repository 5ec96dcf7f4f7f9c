/*
 * Exposes dot and space counts for a drawing option, plus a read-only flag that implementations
 * compute.
 */
using Phx.Components.ViewModelFactory.Base;
using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.Drawing.DrawingOptionItem;

public interface IDrawingOptionDotSpaceViewModel : IRepositoryBindingBase, INotifyPropertyChanged
{
    int Dots { get; set; }

    int Spaces { get; set; }
    bool IsDotsAndSpacesEnabled { get; }
}
