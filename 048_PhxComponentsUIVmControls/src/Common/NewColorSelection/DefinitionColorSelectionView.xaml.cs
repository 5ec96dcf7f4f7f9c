/*
 * Code-behind for a user control whose constructor only loads the content defined in its XAML.
 */
namespace Phx.Components.UI.VmControls.Common.NewColorSelection;

using Phx.Components.UI.BasicControls.BaseClasses;

/// <summary>
/// Interaktionslogik für DefinitionColorSelectionView.xaml
/// </summary>
public partial class DefinitionColorSelectionView : UserControlBase
{
    public DefinitionColorSelectionView()
    {
        InitializeComponent();
    }
}
