namespace Phx.Components.UI.RasterViews.ViewModels.ToolTips;

using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Controls;

/// <summary>
/// the DrawingVisualScreenTipViewModel.
/// </summary>
public class DrawingVisualScreenTipViewModel : ViewModelBase
{
    private string description;
    private string header;
    private bool isOpen;

    /// <summary>
    /// Gets or sets the description.
    /// </summary>
    public string Description
    {
        get => this.description;

        set
        {
            if (this.description == value)
            {
                return;
            }

            this.description = value;
            this.OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Gets or sets the header.
    /// </summary>
    public string Header
    {
        get => this.header;

        set
        {
            if (this.header == value)
            {
                return;
            }

            this.header = value;
            this.OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether is open.
    /// </summary>
    public bool IsOpen
    {
        get => this.isOpen;

        set
        {
            if (this.isOpen == value)
            {
                return;
            }

            this.isOpen = value;
            this.OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// The sync with drawing visual tool tip.
    /// </summary>
    /// <param name="drawingVisualToolTip">
    /// The drawing visual tool tip.
    /// </param>
    public void SyncWithDrawingVisualToolTip(ScreenTipWithErrorState drawingVisualToolTip)
    {
        // Header and description are copied as strings, so non-string content is reduced to its
        // text.
        this.Header = drawingVisualToolTip.Header?.ToString();
        this.Description = drawingVisualToolTip.Description?.ToString();
        this.IsOpen = drawingVisualToolTip.IsOpen;
    }

    /// <summary>
    /// Reset tooltip,.
    /// </summary>
    public void Reset()
    {
        // Closes first, so nothing is shown with header and description already cleared.
        this.IsOpen = false;
        this.Header = null;
        this.Description = null;
    }
}
