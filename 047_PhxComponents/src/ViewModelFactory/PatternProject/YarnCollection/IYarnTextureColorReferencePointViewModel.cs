/*
 * Declares the view model for one color reference point of a yarn texture: its unsigned pixel
 * position in the original and in the modified bitmap, and the point's color.
 */
using System.ComponentModel;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Yarn.Common;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.YarnCollection;

public interface IYarnTextureColorReferencePointViewModel
    : IRepositoryBindingBase, INotifyPropertyChanged
{
    IYarnTextureColorReferencePointData YarnTextureColorReferencePointData { get; }

    uint OriginalBitmapX { get; set; }

    uint OriginalBitmapY { get; set; }

    uint ModifiedBitmapX { get; set; }

    uint ModifiedBitmapY { get; set; }

    DataColor PointColor { get; set; }

    /// <summary>
    /// Sets both original coordinates in one call.
    /// </summary>
    void SetOriginalBitmapXY(uint x, uint y);
}
