using System.Runtime.InteropServices;

namespace Phx.Components.Native.Drawing
{
    /// <summary>
    /// Polygon <see cref="IDrawing2" /> to create and draw a polygon with the current color and the specified thickness.
    /// </summary>
    [Guid("DF9073D0-DA32-4A3B-B72A-FA1CBC633F8E")]
    // ReSharper disable once InconsistentNaming
    public interface IDrawing2Polygon : IDrawing2MultiGraspersBase
    {
        /// <summary>
        /// Gets or sets the line type.
        /// </summary>
        LineTypeKind LineType { get; set; }

        /// <summary>
        /// Gets or sets the stepping preset mode of X.
        /// </summary>
        SteppingPresetKind SteppingPresetModeX { get; set; }

        /// <summary>
        /// Gets or sets the stepping preset mode of Y.
        /// </summary>
        SteppingPresetKind SteppingPresetModeY { get; set; }

        /// <summary>
        /// Gets or sets the stepping preset of X.
        /// </summary>
        ushort SteppingPresetX { get; set; }

        /// <summary>
        /// Gets or sets the stepping preset of Y.
        /// </summary>
        ushort SteppingPresetY { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the process start first horizontally if <see cref="IDrawing2MultiGraspersBase.Thickness" /> equals 3.
        /// </summary>
        bool IsFirstHorizontalThenVertical { get; set; }

        /// <summary>
        /// Gets the information that will be delivered to UI
        /// </summary>
        /// <returns>Concatenated values of Angle and NumberOfSteps separated by semicolon</returns>
        string GetScreenInfoText();
    }
}
