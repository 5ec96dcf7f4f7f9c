/*
 * Exposes how drawing thickness is adjusted, as an Adjustment value plus center, left and right
 * flags, with a read-only flag for whether adjusting applies.
 */
using Phx.Components.Native.Drawing;
using Phx.Components.ViewModelFactory.Base;
using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.Drawing.DrawingOptionItem;

public interface IDrawingOptionThicknessAdjustmentViewModel : IRepositoryBindingBase, INotifyPropertyChanged
{
    //Drawing tool adjustment
    Adjustment ThicknessAdjustment { get; set; }

    bool IsAdjustmentEnabled { get; }

    bool IsAdjustmentCenter { get; set; }
    bool IsAdjustmentLeft { get; set; }

    bool IsAdjustmentRight { get; set; }
}
