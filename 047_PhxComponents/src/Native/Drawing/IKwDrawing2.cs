using System.Collections.Generic;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Native.Drawing
{
    /// <summary>
    /// Used for constructing a pattern for the KW mixed design.
    /// </summary>
    public interface IKwDrawing2
    {
        #region Properties

        /// <summary>
        /// Gets or sets the KW layer.
        /// </summary>
        KwLayer KwLayerMode { get; set; }

        /// <summary>
        /// Gets or sets the KW layer info of the drawing element.
        /// Each entry is on a new row beginning from the top.
        /// </summary>
        IReadOnlyList<KwLayer?> KwLayersOfDrawingElement { get; set;  }

        /// <summary>
        /// Gets or sets the size of the drawing element to be filled with the same KW layer (defaults to {0,0}).
        /// </summary>
        Dimension<int> KwLayerFilterSizeOfDrawingElement { get; set; }

        /// <summary>
        /// Gets or sets the per row KW layer info that shall only be overriden on rows
        /// where KwLayersOfDrawingElement is null.
        /// </summary>
        Position<KwLayer> KwLayerInfoOfFirstRowColumnOfDrawingElement { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the per row KW info is used.
        /// When true, KwLayerInfoOfFirstRowColumnOfDrawingElement is also used.
        /// </summary>
        bool HasKwLayerInfoOfFirstRowColumnOfDrawingElement { get; set; }

        #endregion
    }
}
