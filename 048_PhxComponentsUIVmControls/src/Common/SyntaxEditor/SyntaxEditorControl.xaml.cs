/*
 * Code-behind for the editor view. Once the embedded syntax editor has loaded, it passes the
 * editor to its SyntaxEditorViewModel so the current-line highlight style can be set.
 */
using System.Windows;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Common.SyntaxEditor;

/// <summary>
/// Interaction logic for SyntaxEditorControl.xaml
/// </summary>
public partial class SyntaxEditorControl : UserControlBase
{
    public SyntaxEditorControl()
    {
        InitializeComponent();
    }

    /// <summary>
    /// This runs on Loaded because the view model needs the editor's active view. Any other
    /// DataContext type is ignored.
    /// </summary>
    private void SyntaxEditor_OnLoaded(object sender, RoutedEventArgs e)
    {
        if (SyntaxEditor.DataContext is SyntaxEditorViewModel viewModel)
        {
            viewModel.UpdateHighlightingStyleRegistryCurrentLine(SyntaxEditor);
        }
    }
}
