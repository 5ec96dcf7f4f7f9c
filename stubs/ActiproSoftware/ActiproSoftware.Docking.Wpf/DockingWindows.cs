// Stand-in for ActiproSoftware.Windows.Controls.Docking: docking windows (tool windows and document
// windows) are content controls that a dock site hosts; they keep their state (docked, floating,
// auto-hidden, document), whether they are open, and when they were last active.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/docking", "ActiproSoftware.Windows.Controls.Docking")]

namespace ActiproSoftware.Windows.Controls.Docking
{
    /// <summary>
    /// The directions in which a docking window sizes itself to its content; the document windows
    /// keep one as a property and name no value of it.
    /// </summary>
    public enum SizeToContentModes
    {
    }

    public enum DockingWindowState
    {
        Docked,
        Floating,
        AutoHide,
        Document,
        MaximizedDocument,
    }

    public abstract class DockingWindow : ContentControl
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(nameof(Title), typeof(string), typeof(DockingWindow));

        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register(nameof(IsSelected), typeof(bool), typeof(DockingWindow), new PropertyMetadata(false));

        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register(nameof(IsActive), typeof(bool), typeof(DockingWindow), new PropertyMetadata(false));

        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register(nameof(IsOpen), typeof(bool), typeof(DockingWindow), new PropertyMetadata(false));

        public static readonly DependencyProperty StateProperty =
            DependencyProperty.Register(nameof(State), typeof(DockingWindowState), typeof(DockingWindow), new PropertyMetadata(DockingWindowState.Docked));

        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register(nameof(ImageSource), typeof(ImageSource), typeof(DockingWindow));

        protected DockingWindow()
        {
            UniqueId = Guid.NewGuid();
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        public bool IsActive
        {
            get => (bool)GetValue(IsActiveProperty);
            set => SetValue(IsActiveProperty, value);
        }

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            private set => SetValue(IsOpenProperty, value);
        }

        public DockingWindowState State
        {
            get => (DockingWindowState)GetValue(StateProperty);
            protected set => SetValue(StateProperty, value);
        }

        public ImageSource ImageSource
        {
            get => (ImageSource)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        public Guid UniqueId { get; set; }

        public string SerializationId { get; set; }

        /// <summary>Windows of one group are shown together.</summary>
        public string WindowGroupName { get; set; }

        public bool CanClose { get; set; } = true;

        public bool CanDock { get; set; } = true;

        public bool CanAttach { get; set; } = true;

        public bool CanFloat { get; set; } = true;

        public bool IsFloating => State == DockingWindowState.Floating;

        /// <summary>Whether the window may float (the stand-in's dock site sets no rule of its own).</summary>
        public bool CanFloatResolved => CanFloat;

        // The stand-in's dock site shows its windows in one container: there is no other container
        // to move a window to, and a new one is not made.
        public bool CanMoveToNextContainer => false;

        public bool CanMoveToPreviousContainer => false;

        public bool CanMoveToNewHorizontalContainer => false;

        public bool CanMoveToNewVerticalContainer => false;

        /// <summary>Moves the window into the next container; false when there is none (always here).</summary>
        public bool MoveToNextContainer()
        {
            return false;
        }

        public void MoveToPreviousContainer()
        {
        }

        public void MoveToNewHorizontalContainer()
        {
        }

        public void MoveToNewVerticalContainer()
        {
        }

        public DateTime LastActiveDateTime { get; internal set; }

        /// <summary>The dock site that hosts this window.</summary>
        public DockSite DockSite { get; internal set; }

        /// <summary>Whether the dock site made this window for an item of its ToolItemsSource.</summary>
        internal bool IsContainerForItem { get; set; }

        /// <summary>The element the window is shown in (its dock site, or the floating window's content).</summary>
        public FrameworkElement DockHost => DockSite;

        /// <summary>The container the window is shown in.</summary>
        public FrameworkElement ParentContainer => Parent as FrameworkElement;

        public void Open()
        {
            if (IsOpen) return;
            IsOpen = true;
            DockSite?.OpenWindow(this);
        }

        public void Close()
        {
            if (!IsOpen) return;
            if (DockSite != null && !DockSite.CanCloseWindow(this)) return;
            IsOpen = false;
            IsActive = false;
            DockSite?.CloseWindow(this);
        }

        public void Activate()
        {
            Activate(true);
        }

        /// <summary>
        /// Opens and activates the window; the keyboard focus moves to it only when focus is true.
        /// </summary>
        public void Activate(bool focus)
        {
            if (!IsOpen) Open();
            DockSite?.ActivateWindow(this);
            if (focus) Focus();
        }

        public void Float()
        {
            State = DockingWindowState.Floating;
            if (!IsOpen) Open();
        }

        /// <summary>
        /// Floats the window in a host of the given size.
        /// </summary>
        public void Float(Size size)
        {
            FloatingSize = size;
            Float();
        }

        /// <summary>
        /// Floats the window in a host of the given size at the given screen location.
        /// </summary>
        public void Float(Point location, Size size)
        {
            FloatingLocation = location;
            Float(size);
        }

        /// <summary>
        /// The screen location of the floating host, when one was given.
        /// </summary>
        public Point? FloatingLocation { get; private set; }

        /// <summary>
        /// The size of the floating host, when one was given.
        /// </summary>
        public Size? FloatingSize { get; private set; }

        internal void SetActive(bool active)
        {
            IsActive = active;
            IsSelected = active || IsSelected;
            if (active) LastActiveDateTime = DateTime.Now;
        }
    }

    public class ToolWindow : DockingWindow
    {
        public ToolWindow()
        {
        }

        public ToolWindow(DockSite dockSite)
        {
            DockSite = dockSite;
            dockSite?.ToolWindows.Add(this);
        }

        /// <summary>Docks the window back at its last docked side.</summary>
        public void Dock()
        {
            Dock(DockSite, DockedSide);
        }

        /// <summary>Docks the window to a side of the target (the dock site or another window).</summary>
        public void Dock(FrameworkElement target, Side side)
        {
            State = DockingWindowState.Docked;
            DockedSide = side;
            if (!IsOpen) Open();
        }

        public Side DockedSide { get; private set; } = Side.Left;

        public void AutoHide()
        {
            State = DockingWindowState.AutoHide;
            if (!IsOpen) Open();
        }

        public void AutoHide(Side side)
        {
            DockedSide = side;
            AutoHide();
        }
    }

    public class DocumentWindow : DockingWindow
    {
        public DocumentWindow()
        {
            State = DockingWindowState.Document;
        }

        public DocumentWindow(DockSite dockSite) : this()
        {
            DockSite = dockSite;
            dockSite?.DocumentWindows.Add(this);
        }

        public string FileName { get; set; }

        /// <summary>Moves the window into a new container beside the others (one container here: no move).</summary>
        public ICommand MoveToNewHorizontalContainerCommand => new WindowCommand(MoveToNewHorizontalContainer);

        /// <summary>Moves the window into a new container below the others (one container here: no move).</summary>
        public ICommand MoveToNewVerticalContainerCommand => new WindowCommand(MoveToNewVerticalContainer);

        /// <summary>Brings a floating document back among the dock site's documents.</summary>
        public ICommand MoveToPrimaryMdiHostCommand => new WindowCommand(() => State = DockingWindowState.Document);

        /// <summary>A window command its callers run with Execute(null).</summary>
        private sealed class WindowCommand(Action action) : ICommand
        {
            public event EventHandler CanExecuteChanged { add { } remove { } }

            public bool CanExecute(object parameter) => true;

            public void Execute(object parameter) => action();
        }
    }
}
