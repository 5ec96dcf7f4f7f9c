namespace Phx.Components.Business
{
    using System;
    using System.Collections.Generic;

    using Phx.Components.Data;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;

    /// <summary>
    /// Holds the result of exporting one shape: its view model and, for each shape element, a list
    /// of outline points with double coordinates.
    /// </summary>
    public interface IDxfOutput
    {
        ISingleShapeDataViewModel SingleShapeDataViewModel { get; }
        IList<Tuple<IShapeElementDataViewModel, IList<Position<double>>>> OutlinePointsByShapeElement { get; }
    }
}
