/*
 * Adds fabric display settings to the shared view options, among them a stitch display mode and a
 * WPF background color, and reports changes through Changed with a FabricViewOptionProperties
 * value whose last nine members match these nine properties.
 */
using System;
using System.Windows.Media;

namespace Phx.Components.ViewModelFactory.Option.ViewOption.Fabric
{
  public interface IFabricViewOptionViewModel : IViewOptionBaseViewModel
  {
    bool ShowBackside { get; set; }
    bool ShowDroppedStitches { get; set; }
    StitchDisplayMode StitchDisplayMode { get; set; }
    bool ShowStitchDistortion { get; set; }

    bool ShowYarnTexture { get; set; }
    bool PullDrawThread { get; set; }
    bool ShowProtectionRows { get; set; }

    bool ShowYarnCarrierColors { get; set; }
    Color BackgroundColor { get; set; }

    event EventHandler<EventArgs<FabricViewOptionProperties>> Changed;
  }
}
