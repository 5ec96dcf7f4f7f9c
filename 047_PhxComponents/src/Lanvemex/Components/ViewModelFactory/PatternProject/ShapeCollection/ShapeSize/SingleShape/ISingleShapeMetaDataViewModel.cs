/*
 * Contract for a single shape's meta data view model. It holds a settable grading view position,
 * usage and check flags, thumbnails as byte arrays in four sizes, and a DataChanged event typed by
 * SingleShapeMetaDataProperties.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.Base;
using System;
using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;

public interface ISingleShapeMetaDataViewModel : IRepositoryBindingBase, INotifyPropertyChanged
{
    Position<double> GradingViewPosition { get; set; }

    /// <summary>
    /// IsUsed and IsReferenced are read-only, while IsChecked and IsValid can be set by callers.
    /// </summary>
    bool IsUsed { get; }
    bool IsReferenced { get; }
    bool IsChecked { get; set; }
    bool IsValid { get; set; }

    ISingleShapeMetaData SingleShapeMetaData { get; }

    byte[] ThumbnailStream128X168 { get; }

    byte[] ThumbnailStream16X16 { get; }

    byte[] ThumbnailStream64X64 { get; }

    byte[] ThumbnailStream32X32 { get; }

    event EventHandler<EventArgs<SingleShapeMetaDataProperties>> DataChanged;
}
