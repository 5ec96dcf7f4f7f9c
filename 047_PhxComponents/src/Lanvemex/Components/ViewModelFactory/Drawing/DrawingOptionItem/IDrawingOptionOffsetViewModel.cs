/*
 * Exposes a drawing offset both as one Dimension<int> and as separate X and Y integers that can be
 * bound one by one.
 */
using Phx.Components.Data;
using Phx.Components.ViewModelFactory.Base;
using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.Drawing.DrawingOptionItem;

public interface IDrawingOptionOffsetViewModel : IRepositoryBindingBase, INotifyPropertyChanged
{
    //Offset
    Dimension<int> Offset { get; set; }

    int OffsetX { get; set; }

    int OffsetY { get; set; }
}
