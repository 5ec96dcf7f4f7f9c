using System.Windows;

using ActiproSoftware.Windows.Input;

using JetBrains.Annotations;

using KnitExplorer.MainWindow.ViewModel.MainWindow;
using KnitExplorer.RepositoryProviderViewModels.Items;

using Phx.Components.Infrastructure;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace KnitExplorer.MainWindow.ViewModel.ToolWindow
{
    /// <summary>
    /// Base for dockable tool windows; IsToolWindow is fixed to true and subclasses supply the
    /// bound content through ContentViewModel.
    /// </summary>
    public abstract class ToolWindowItemViewModel : DockingBaseItemViewModel, IToolWindowViewModel
    {
        /// <summary>
        /// Starts at 200 x 200 until a layout or caller sets another size.
        /// </summary>
        private Size containerDockedSize = new Size(200, 200);
        private ToolItemDockSide defaultDockSide = ToolItemDockSide.Right;

        private ToolItemState state;

        protected ToolWindowItemViewModel([NotNull] MainWindowKnitExplorerViewModel mainWindowViewModel)
          : base(mainWindowViewModel)
        {
        }

        /// <summary>
        /// Gets/sets the docked size of the tool window when docked on its default dock side
        /// </summary>
        public Size ContainerDockedSize
        {
            get => containerDockedSize;
            set
            {
                // Setting the same size is a no-op, so listeners only hear of real changes.
                if (ContainerDockedSize == value) return;
                // Fire the layout changed event
                FireLayoutChangedEvent();

                // The layout event fires before the field is written, so a handler that reads
                // ContainerDockedSize during the event still sees the old size.
                containerDockedSize = value;
                OnAutoPropertyChanged(nameof(ContainerDockedSize));
            }
        }

        /// <summary>
        /// Changing the default side does not fire the layout changed event, unlike
        /// ContainerDockedSize and IsOpen.
        /// </summary>
        public ToolItemDockSide DefaultDockSide
        {
            get => defaultDockSide;
            set
            {
                if (defaultDockSide == value) return;
                defaultDockSide = value;
                OnAutoPropertyChanged(nameof(DefaultDockSide));
            }
        }

        public abstract BindingBase ContentViewModel { get; }

        /// <summary>
        /// Returns True since this is a tool window
        /// </summary>
        public override bool IsToolWindow => true;

        /// <summary>
        /// Gets/sets the state of this tool window.
        /// </summary>
        public ToolItemState State
        {
            get => state;
            set
            {
                if (state == value) return;

                state = value;
                OnAutoPropertyChanged(nameof(State));
            }
        }

        /// <summary>
        /// Shows, selects and activates this tool window.
        /// </summary>
        public void Show()
        {
            // Order matters: IsActive goes last, so OnActivated runs only after the window is
            // already open and selected.
            IsOpen = true;
            IsSelected = true;
            IsActive = true;
        }

        /// <summary>
        /// Hides this tool window.
        /// </summary>
        public void Hide()
        {
            IsOpen = false;
        }

        /// <summary>
        /// Toggles the <see cref="IToolWindowViewModel.IsOpen" /> property.
        /// </summary>
        public void Toggle()
        {
            // Opening through Toggle also activates the window, but closing leaves IsActive as it
            // was.
            IsOpen = !IsOpen;
            if (IsOpen)
                IsActive = true;
        }

        /// <summary>
        /// Cleans up the memory used by this object
        /// </summary>
        public override void Cleanup()
        {
        }
    }
}
