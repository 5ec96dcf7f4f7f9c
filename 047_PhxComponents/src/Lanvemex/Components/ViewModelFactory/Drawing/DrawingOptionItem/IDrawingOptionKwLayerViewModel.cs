/*
 * Exposes settable KwLayer choices for L0, L1 and L0L1, and a read-only IsKwLayerSupported flag
 * that implementations compute.
 */
using Phx.Components.ViewModelFactory.Base;
using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.Drawing.DrawingOptionItem;

public interface IDrawingOptionKwLayerViewModel : IRepositoryBindingBase, INotifyPropertyChanged
{
    bool IsKwLayerL0 { get; set; }
    bool IsKwLayerL1 { get; set; }
    bool IsKwLayerL0L1 { get; set; }
    bool IsKwLayerSupported { get; }
}
