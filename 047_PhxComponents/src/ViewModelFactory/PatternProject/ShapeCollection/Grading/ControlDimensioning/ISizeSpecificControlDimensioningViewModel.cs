/*
 * Declares the per-size part of a control dimensioning: a settable shape size id and a length
 * given both in centimetres and in stitches. It also exposes the wrapped data object and the shape
 * size view model, and raises ItemChanged with an argument of the data's property type.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;

using System;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.ControlDimensioning;

public interface ISizeSpecificControlDimensioningViewModel : IRepositoryBindingBase
{
    event EventHandler<EventArgs<SizeSpecificControlDimensioningDataProperties>> ItemChanged;

    Guid ShapeSizeId { get; set; }

    double LengthInCm { get; set; }

    int LengthInStitches { get; set; }

    IShapeSizeDataViewModel ShapeSizeDataViewModel { get; }

    ISizeSpecificControlDimensioningData SizeSpecificControlDimensioningData { get; }
}
