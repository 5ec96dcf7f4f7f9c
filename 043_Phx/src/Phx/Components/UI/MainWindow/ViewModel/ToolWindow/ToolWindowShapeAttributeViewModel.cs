/*
 * Hosts a ShapeAttributeSymbolsViewModel as the shape attribute tool window, with all behaviour
 * left to the base class.
 */
using System;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Common.ShapeAttributeSymbols;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow;

public class ToolWindowShapeAttributeViewModel : ToolWindowViewModelBase<ShapeAttributeSymbolsViewModel>, IToolWindowShapeAttributeViewModel
{
    /// <summary>
    /// The factory is handed to the base unchanged, together with the ShapeAttribute window type.
    /// </summary>
    public ToolWindowShapeAttributeViewModel(MainWindowViewModelBase mainWindowViewModel, Func<ShapeAttributeSymbolsViewModel> viewModel)
        : base(mainWindowViewModel, ToolWindowType.ShapeAttribute, viewModel)
    {
    }
}
