using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;

namespace Phx.Components.Business {

    /// <summary>
    /// Holds the data of a single shape for the DXF outcome.
    /// </summary>
    internal class DxfOutput  : IDxfOutput {

        /// <summary>
        /// Creates a DxfOutput instance.
        /// </summary>
        public DxfOutput() {
        }

        /// <summary>
        /// Gets or sets the single shape data view model.
        /// </summary>
        /// <value>The single shape data view model.</value>
        public ISingleShapeDataViewModel SingleShapeDataViewModel { get; internal set; }

        /// <summary>
        /// Gets or sets the outline points by shape element.
        /// </summary>
        /// <value>
        ///     The outline points by shape element.
        /// </value>
        public IList<Tuple<IShapeElementDataViewModel, IList<Position<double>>>> OutlinePointsByShapeElement { get; internal set; }
    }
}
