/*
 * Keeps a reference to the debug view model for handling dropped data given as bytes.
 */
namespace Phx.Components.UI.YcDebugView.ViewModels;

public class DropHandler
{
    public DropHandler(YcDebugViewViewModel fabricViewViewModel)
    {
        this.FabricViewViewModel = fabricViewViewModel;
    }

    public YcDebugViewViewModel FabricViewViewModel { get; }

    public void HandleDrop(byte[] bytes)
    {
    }
}
