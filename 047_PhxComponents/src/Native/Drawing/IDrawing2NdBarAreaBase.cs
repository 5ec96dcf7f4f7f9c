using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.Filters;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Native.Drawing
{
    /// <summary>
    /// Defines a base <see cref="IDrawing2" /> for drawing element inserting.
    /// </summary>
    public interface IDrawing2NdBarAreaBase : IKwDrawing2
    {
        /// <summary>
        /// Occurs when nd bar area has changed.
        /// </summary>
        event EventHandler CloudOfPointsChanged;

        /// <summary>
        /// Occurs when drawing property has changed.
        /// </summary>
        event EventHandler<Drawing2PropertyKind> DrawingPropertyChanged;

        #region Properties

        /// <summary>
        /// Gets or sets the current active state.
        /// </summary>
        IStateDataBase CurrentActiveState { get; set; }

        /// <summary>
        /// Gets or sets the current filter.
        /// </summary>
        IStateFilter CurrentFilter { get; set; }

        /// <summary>
        /// Gets or sets the visible column data kinds.
        /// </summary>
        RasterImageColumnDataKind[] VisibleColumnDataKinds { get; set; }

        /// <summary>
        /// Gets or sets the size of the drawing element.
        /// </summary>
        Dimension<int> SizeOfDrawingElement { get; set; }

        /// <summary>
        /// Gets or sets the working mode.
        /// </summary>
        /// <value>The working mode.</value>
        WorkingModeKind WorkingMode { get; set; }

        /// <summary>
        /// Gets or sets the tool kind.
        /// </summary>
        DrawingToolKind ToolKind { get; set; }

        /// <summary>
        /// Gets the cloud kind of nd bar area.
        /// </summary>
        CloudEffectKind CloudKind { get; }

        /// <summary>
        /// Gets the cloud area of nd bar area.
        /// </summary>
        [NotNull]
        IReadOnlyList<PositionOfNdBarArea> CloudOfPoints { get; }

        /// <summary>
        /// Gets the x position of the left position of cloud bounding rectangle.
        /// </summary>
        int BoundingLeft { get; }

        /// <summary>
        /// Gets the x position of the right position of cloud bounding rectangle.
        /// </summary>
        int BoundingRight { get; }

        /// <summary>
        /// Gets the width of the cloud bounding rectangle.
        /// </summary>
        int BoundingWidth { get; }

        /// <summary>
        /// Gets grasper positions.<br /><br />
        /// The first value contains the position of the start grasper.<br />
        /// The second one contains the position of the move grasper and<br />
        /// The third value contains the end position.
        /// </summary>
        IReadOnlyList<PositionOfNdBarArea> Graspers { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Sets the position of the start grasper.
        /// </summary>
        /// <param name="position">The position.</param>
        void SetStartGrasper(PositionOfNdBarArea position);

        /// <summary>
        /// Sets the position of the move grasper.
        /// </summary>
        /// <param name="position">The position.</param>
        void SetMoveGrasper(PositionOfNdBarArea position);

        /// <summary>
        /// Sets the position of the end grasper.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <remarks>By setting the end grasper the cloud of points is automatically calculated.</remarks>
        void SetEndGrasper(PositionOfNdBarArea position);

        /// <summary>
        /// Reset all grasper positions.
        /// </summary>
        void ResetAllGraspers();

        /// <summary>
        /// Resets this instance.
        /// </summary>
        void Reset();

        #endregion
    }
}
