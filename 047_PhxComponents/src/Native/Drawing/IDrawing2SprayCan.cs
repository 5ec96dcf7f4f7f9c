using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Phx.Components.Native.Drawing
{
    /// <summary>
    /// Spray can <see cref="IDrawing2" /> draws with thickness and a density function that starts at a specified density and ends with a specified density.
    /// </summary>
    [Guid("B3FE084C-6C3F-4458-9222-C9277FDD768B")]
    public interface IDrawing2SprayCan : IDrawing2, IDisposable, INotifyPropertyChanged, IKwDrawing2
    {
        /// <summary>
        /// Gets or sets a value indicating whether the selection is considered.
        /// </summary>
        bool IsConsiderSelectionForUi { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="SprayCanConsiderSelectionKind" /> for calculation.
        /// </summary>
        SprayCanConsiderSelectionKind ConsiderSelectionKindForCalculation { get; set; }

        /// <summary>
        /// The start density.<br />
        /// Valid range: 0 to 99<br />
        /// Default value: 0
        /// </summary>
        ushort Density1 { get; set; }

        /// <summary>
        /// The end density.<br />
        /// Valid range: 0 to 99<br />
        /// Default value: 0
        /// </summary>
        ushort Density2 { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="GradientModeKind" />.
        /// </summary>
        GradientModeKind GradientMode { get; set; }

        /// <summary>Thickness.</summary>
        int Thickness { get; set; }
    }
}
