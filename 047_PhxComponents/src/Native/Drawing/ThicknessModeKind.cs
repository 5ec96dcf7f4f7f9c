
namespace Phx.Components.Native.Drawing
{
    /// <summary>Defines the packing order of <see cref="ThicknessModeKind" /> for internal use only.</summary>
    public enum ThicknessModeKind
    {
        /// <summary>Rows are changed by preserving the width.</summary>
        Horizontal,

        /// <summary>Width is fix. Rows are changed by preserving the width. If thickness is 5, <see cref="ThicknessModeKind.Horizontal" /> and <see cref="ThicknessModeKind.Vertical" /> is used.</summary>
        HorizontalFixWidth,

        /// <summary>Columns are changed by preserving the height.</summary>
        Vertical,

        /// <summary>Rows and columns are changed at the same time.</summary>
        HorizontalAndVertical,

        /// <summary>
        /// Depending on the situation, a suitable thickness is defined.
        /// </summary>
        Auto,

        /// <summary>Draws a square.</summary>
        Square,

        /// <summary>Draws a circle.</summary>
        Circle,
    }
}
