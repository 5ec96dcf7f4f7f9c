/*
 * Contract for a drop panel's client: checking and releasing drags, and whether drops onto
 * children or placeholders are allowed.
 */
using System.Windows;
using JetBrains.Annotations;

namespace KnitExplorer.MainWindow.View.ToolWindow.Controls;

public interface IDropPanelClient
{
    void CheckDrag(DragEventArgs dragEventArgs);

    void ReleaseDrag(DragEventArgs dragEventArgs);

    bool CanDropOnChild { get; }

    [UsedImplicitly]
    bool CanDropOnPlaceholder { get; }
}
