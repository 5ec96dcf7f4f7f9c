/*
 * Code-behind for the text editor view. After the editor loads, it passes the editor to its
 * SyntaxTextEditorViewModel so the current-line highlight style can be set.
 */
using System.Windows;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Common.SyntaxEditor;

/// <summary>
/// Interaction logic for SyntaxTextEditorControl.xaml
/// </summary>
public partial class SyntaxTextEditorControl : UserControlBase
{
    public SyntaxTextEditorControl()
    {
        InitializeComponent();
    }

    private void SyntaxEditor_OnLoaded(object sender, RoutedEventArgs e)
    {
        if (SyntaxEditor.DataContext is SyntaxTextEditorViewModel viewModel)
        {
            viewModel.UpdateHighlightingStyleRegistryCurrentLine(SyntaxEditor);
        }
    }
}
