using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using JetBrains.Annotations;

using KnitExplorer.MainWindow.ViewModel.MainWindow;
using KnitExplorer.RepositoryProviderViewModels.Items;

using Phx;
using Phx.Components.Infrastructure;
using Phx.Components.UI;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;

namespace KnitExplorer.MainWindow.ViewModel.ToolWindow
{
    /// <summary>
    /// Shared state for docked panes: open, selected and active flags, title, icon, layout id and
    /// key forwarding to the main window.
    /// </summary>
    public abstract class DockingBaseItemViewModel : BindingBase, 
        ICleanup, 
        IHotKeyClient
    {
        /// <summary>
        /// A static mutable field, so changing it affects every item created afterwards, but not
        /// items that already copied it into InitialFloatingSize.
        /// </summary>
        public static Size DefaultInitialFloatingSize = new Size(600, 480);

        private string icon16;
        private bool isActive;
        private bool isOpen;

        private bool isSelected;

        private string serializationId;
        private string title;
        private string titleTranslationKey;
        private string windowGroupName;

        /// <summary>
        /// Subscribers are held through a weak event, so a listener that is no longer referenced
        /// elsewhere can be collected without unsubscribing.
        /// </summary>
        private readonly UiWeakEvent layoutWeakEvent = new UiWeakEvent("ToolWindowLayoutChanged");

        /// <summary>
        /// Every key down on this pane is routed through KeyDownCommand to the main window.
        /// </summary>
        protected DockingBaseItemViewModel(MainWindowKnitExplorerViewModel mainWindowViewModel)
        {
            MainWindowViewModel = mainWindowViewModel;
            KeyDownCommand = new ActionCommand<KeyEventArgs>(OnKeyDownCommandExecute);
        }

        /// <summary>
        /// Command executed on a key down event.
        /// </summary>
        public ActionCommand<KeyEventArgs> KeyDownCommand
        {
            get;
        }

        /// <summary>
        /// Reference to the main window viewmodel.
        /// </summary>
        public MainWindowKnitExplorerViewModel MainWindowViewModel
        {
            get;
        }

        /// <summary>
        /// Delegate the OnKeyDown Event to the MainWindowKnitExplorer
        /// </summary>
        /// <param name="e"></param>
        private void OnKeyDownCommandExecute(KeyEventArgs e)
        {
            // ...bubble the event up
            MainWindowViewModel.DelegateHotKey(e);
        }

        /// <summary>
        /// Gets/sets the 16x16 icon that is displayed in the UI, i.e. "/Phx;component/Resources/Icons/Account/DeleteAccount16.png"
        /// </summary>
        public string Icon16
        {
            get => icon16;
            set
            {
                if (Icon16 == value)
                    return;
                icon16 = value;
                OnAutoPropertyChanged(nameof(Icon16));
            }
        }

        /// <summary>
        /// Initial floating point
        /// </summary>
        [PublicAPI]
        public Point InitialFloatingPoint { get; set; } = new Point(200.0, 200.0);

        /// <summary>
        /// Initial floating size
        /// </summary>
        [PublicAPI]
        public Size InitialFloatingSize { get; set; } = DefaultInitialFloatingSize;

        protected void FireLayoutChangedEvent()
        {
            // Raised with null event args and this item as sender.
            layoutWeakEvent.FireEvent(this, null);
        }

        /// <summary>
        /// Gets/sets a value indicating whether this <see cref="DockingBaseItemViewModel" /> is active.
        /// </summary>
        public bool IsActive
        {
            get => isActive;
            set
            {
                if (isActive == value) return;

                isActive = value;
                OnAutoPropertyChanged(nameof(IsActive));
                // OnActivated runs only on a change to true; setting true again while already
                // active does not call it, and deactivation has no hook.
                if (value) OnActivated();
            }
        }

        public bool IsOpen
        {
            get => isOpen;
            set
            {
                if (isOpen == value) return;

                // The field is updated before the layout event, so handlers see the new open
                // state.
                isOpen = value;
                // fire the layout changed event
                FireLayoutChangedEvent();

                OnAutoPropertyChanged(nameof(IsOpen));
            }
        }

        /// <summary>
        /// Gets/sets a value indicating whether this <see cref="DockingBaseItemViewModel" /> is selected.
        /// </summary>
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (isSelected == value)
                    return;
                isSelected = value;
                OnAutoPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Gets if this is a tool window.
        /// </summary>
        public abstract bool IsToolWindow
        {
            get;
        }

        /// <summary>
        /// Used to determine which type of window should be opened for a specified control
        /// </summary>
        public bool OpenFloating { get; set; }

        /// <summary>
        /// Gets/sets the ID of the control, used to identify each control when saving and loading the layout of the application.
        /// </summary>
        public string SerializationId
        {
            get => serializationId;
            set
            {
                if (serializationId == value)
                    return;
                serializationId = value;
                OnAutoPropertyChanged("SerializationId");
            }
        }

        /// <summary>
        /// Gets/sets the title of the tool window
        /// </summary>
        public string Title
        {
            get => title;
            set
            {
                if (Title == value)
                    return;
                title = value;
                OnAutoPropertyChanged("Title");
            }
        }

        public string TitleTranslationKey
        {
            get => titleTranslationKey;
            set
            {
                if (TitleTranslationKey == value)
                    return;
                titleTranslationKey = value;
                // Setting the key only writes Title and raises no change for the key itself; Title
                // then raises its own notification. A key that is the same as the current one
                // skips the lookup.
                Title = Translation[TitleTranslationKey].ToString();
            }
        }

        /// <summary>
        /// Gets/sets the Window Group name for this tool item
        /// </summary>
        public string WindowGroupName
        {
            get => windowGroupName;
            set
            {
                if (WindowGroupName == value)
                    return;
                windowGroupName = value;
                OnAutoPropertyChanged("WindowGroupName");
            }
        }

        /// <summary>
        /// Will be called when IsActive of this <see cref="DockingBaseItemViewModel" /> is set to true
        /// </summary>
        public virtual void OnActivated()
        {
        }

        /// <summary>
        /// Changed the language of this <see cref="DockingBaseItemViewModel" />
        /// </summary>
        public void ChangeLanguage()
        {
            // Set Title
            if (!string.IsNullOrEmpty(TitleTranslationKey))
                Title = Translation[TitleTranslationKey].ToString();
            // Trigger update
            OnPropertyChanged(() => Translation);
        }

        /// <summary>
        /// Gets fired when a change in the layout has occurred.
        /// </summary>
        public event EventHandler ToolWindowLayoutChanged
        {
            add => layoutWeakEvent.Add(value);
            remove => layoutWeakEvent.Remove(value);
        }

        /// <summary>
        /// Saves the layout of this item.
        /// </summary>
        public virtual void SaveLayout()
        {
        }

        /// <summary>
        /// Handles all hot keys. True is returned if the event was handled, otherwise False.
        /// </summary>
        public virtual bool HandleHotKey(KeyEventArgs e)
        {
            // The base handles no keys; returning false lets the caller continue to other
            // handlers.
            return false;
        }

        /// <summary>
        /// Handles all Pre Key-Up events.
        /// </summary>
        public virtual void HandlePreviewKeyUp(KeyEventArgs e)
        {
        }

        /// <summary>
        /// Handles all Pre Key-Down events.
        /// </summary>
        public void HandlePreviewKeyDown(KeyEventArgs e)
        {
        }

        /// <summary>
        /// Handles when mouse is pressed on the empty area below the last rendered item
        /// </summary>
        [UsedImplicitly]
        public void OnMouseDownOnEmptySpace(object sender, MouseButtonEventArgs e)
        {
            // The original source is cast to FrameworkElement, so a click that starts on a
            // non-FrameworkElement source throws an invalid cast rather than being skipped.
            var currentItem = ((FrameworkElement)e.OriginalSource)?.DataContext as RepositoryItemBaseViewModel;
            var mouseDown = e.ChangedButton == MouseButton.Left;
            // Selection is reset only for a left click that did not land on a repository item, and
            // only when something is selected.
            if (mouseDown && currentItem == null && MainWindowViewModel.ProviderViewModel.SelectedItems.Any())
                MainWindowViewModel.ProviderViewModel.ResetSelectedItems();
        }

        /// <summary>
        /// Cleanup this instance
        /// </summary>
        public abstract void Cleanup();
    }
}
