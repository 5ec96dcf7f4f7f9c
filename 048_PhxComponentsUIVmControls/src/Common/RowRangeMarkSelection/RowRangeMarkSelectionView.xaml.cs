using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Common.RowRangeMarkSelection;

/// <summary>
/// Interaktionslogik für RowRangeMarkSelectionView.xaml
/// </summary>
public partial class RowRangeMarkSelectionView : UserControlBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="RowRangeMarkSelectionView"/> class.
    /// </summary>
    public RowRangeMarkSelectionView()
        : base()
    {
        // Loads the XAML content; the view model is not set here.
        InitializeComponent();
    }
}
