/*
 * Describes a stitch density dialog that adds readable and writable height and width densities,
 * held as doubles, and an IsInch flag to the common dialog contracts.
 */
using System.Runtime.InteropServices;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;

namespace Phx.Components.UI.Dialogs.Shape.StitchDensity;

[Guid("61F66095-66B0-442A-A890-ED2D031B368F")]
public interface IStitchDensityDialog : IDialogBase, ICleanup, IHotKeyClient
{
    double DensityHeight { get; set; }
    double DensityWidth { get; set; }
    bool IsInch { get; set; }
}
