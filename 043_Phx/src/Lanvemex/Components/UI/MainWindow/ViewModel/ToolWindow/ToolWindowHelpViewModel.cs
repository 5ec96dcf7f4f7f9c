using System;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Common.Web;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow
{
    /// <summary>
    /// Viewmodel for tool window Help.
    /// </summary>
    public class ToolWindowHelpViewModel : ToolWindowViewModelBase, IToolWindowHelpViewModel, IDisposable
    {
        /// <summary>
        /// Viewmodel required for webcontrol
        /// </summary>
        private WebControl webControl;

        /// <summary> Standard constructor </summary>
        public ToolWindowHelpViewModel(MainWindowViewModelBase mainWindowViewModel) 
            : base(mainWindowViewModel, ToolWindowType.Help)
        {
        }

        /// <summary>
        /// Gets the web control.
        /// </summary>
        public WebControl WebControl
        {
            get
            {
                // Created on first access and then reused for the life of this view model.
                if (this.webControl == null)
                {
                    this.webControl = new WebControl();
                }

                return this.webControl;
            }
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // Goes through the property, so disposing a window whose control was never used first
            // creates one and then disposes it.
            this.WebControl?.Dispose();
        }

        /// <summary>
        /// The view model, the tool window is bound to
        /// </summary>
        public override BindingBase ContentViewModel => null;
    }
}
