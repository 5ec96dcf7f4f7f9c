// Stand-in for ActiproSoftware.Windows.Controls.Docking.DockSite: the control that hosts the tool
// and document windows, shows the active one, and raises the window events (opened, closed,
// activated, default location, menu opening).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ActiproSoftware.Windows.Controls.Docking
{
    public class DockSite : ContentControl
    {
        public static readonly RoutedEvent MenuOpeningEvent =
            EventManager.RegisterRoutedEvent("MenuOpening", RoutingStrategy.Bubble, typeof(EventHandler<DockingMenuEventArgs>), typeof(DockSite));

        public static readonly RoutedEvent WindowActivatedEvent =
            EventManager.RegisterRoutedEvent("WindowActivated", RoutingStrategy.Bubble, typeof(EventHandler<DockingWindowEventArgs>), typeof(DockSite));

        public static readonly RoutedEvent WindowOpenedEvent =
            EventManager.RegisterRoutedEvent("WindowOpened", RoutingStrategy.Bubble, typeof(EventHandler<DockingWindowEventArgs>), typeof(DockSite));

        public static readonly RoutedEvent WindowClosedEvent =
            EventManager.RegisterRoutedEvent("WindowClosed", RoutingStrategy.Bubble, typeof(EventHandler<DockingWindowEventArgs>), typeof(DockSite));

        public static readonly RoutedEvent WindowDefaultLocationRequestedEvent =
            EventManager.RegisterRoutedEvent("WindowDefaultLocationRequested", RoutingStrategy.Bubble, typeof(EventHandler<DockingWindowDefaultLocationEventArgs>), typeof(DockSite));

        public static readonly RoutedEvent PrimaryDocumentChangedEvent =
            EventManager.RegisterRoutedEvent("PrimaryDocumentChanged", RoutingStrategy.Bubble, typeof(EventHandler<DockingWindowEventArgs>), typeof(DockSite));

        public static readonly RoutedEvent WindowAutoHidePopupOpenedEvent =
            EventManager.RegisterRoutedEvent("WindowAutoHidePopupOpened", RoutingStrategy.Bubble, typeof(EventHandler<DockingWindowEventArgs>), typeof(DockSite));

        public static readonly RoutedEvent WindowsClosingEvent =
            EventManager.RegisterRoutedEvent("WindowsClosing", RoutingStrategy.Bubble, typeof(EventHandler<DockingWindowsEventArgs>), typeof(DockSite));

        private DockingWindow activeWindow;

        public DockSite()
        {
            ToolWindows.CollectionChanged += OnWindowsChanged;
            DocumentWindows.CollectionChanged += OnWindowsChanged;
        }

        public ObservableCollection<ToolWindow> ToolWindows { get; } = new ObservableCollection<ToolWindow>();

        public ObservableCollection<DocumentWindow> DocumentWindows { get; } = new ObservableCollection<DocumentWindow>();

        /// <summary>The open document windows.</summary>
        public IEnumerable<DocumentWindow> Documents => DocumentWindows.Where(w => w.IsOpen);

        /// <summary>The document window that was active last.</summary>
        public DocumentWindow PrimaryDocument => Documents.OrderByDescending(w => w.LastActiveDateTime).FirstOrDefault();

        public DockingWindow ActiveWindow => activeWindow;

        /// <summary>Floating windows; the stand-in shows every window inside the dock site, so there are none.</summary>
        public IEnumerable<Window> FloatingDockHosts => Enumerable.Empty<Window>();

        public event EventHandler<DockingMenuEventArgs> MenuOpening
        {
            add => AddHandler(MenuOpeningEvent, value);
            remove => RemoveHandler(MenuOpeningEvent, value);
        }

        public event EventHandler<DockingWindowEventArgs> WindowActivated
        {
            add => AddHandler(WindowActivatedEvent, value);
            remove => RemoveHandler(WindowActivatedEvent, value);
        }

        public event EventHandler<DockingWindowEventArgs> WindowOpened
        {
            add => AddHandler(WindowOpenedEvent, value);
            remove => RemoveHandler(WindowOpenedEvent, value);
        }

        public event EventHandler<DockingWindowEventArgs> WindowClosed
        {
            add => AddHandler(WindowClosedEvent, value);
            remove => RemoveHandler(WindowClosedEvent, value);
        }

        public event EventHandler<DockingWindowDefaultLocationEventArgs> WindowDefaultLocationRequested
        {
            add => AddHandler(WindowDefaultLocationRequestedEvent, value);
            remove => RemoveHandler(WindowDefaultLocationRequestedEvent, value);
        }

        public event EventHandler<DockingWindowEventArgs> PrimaryDocumentChanged
        {
            add => AddHandler(PrimaryDocumentChangedEvent, value);
            remove => RemoveHandler(PrimaryDocumentChangedEvent, value);
        }

        public event EventHandler<DockingWindowEventArgs> WindowAutoHidePopupOpened
        {
            add => AddHandler(WindowAutoHidePopupOpenedEvent, value);
            remove => RemoveHandler(WindowAutoHidePopupOpenedEvent, value);
        }

        /// <summary>Raised before windows close; a handler can cancel it.</summary>
        public event EventHandler<DockingWindowsEventArgs> WindowsClosing
        {
            add => AddHandler(WindowsClosingEvent, value);
            remove => RemoveHandler(WindowsClosingEvent, value);
        }

        public void CloseAllDocuments()
        {
            foreach (var window in Documents.ToList()) window.Close();
        }

        private void OnWindowsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
                foreach (DockingWindow window in e.NewItems) window.DockSite = this;
        }

        internal void OpenWindow(DockingWindow window)
        {
            if (window is ToolWindow tool && !ToolWindows.Contains(tool)) ToolWindows.Add(tool);
            if (window is DocumentWindow document && !DocumentWindows.Contains(document)) DocumentWindows.Add(document);
            var location = new DockingWindowDefaultLocationEventArgs(WindowDefaultLocationRequestedEvent, window);
            RaiseEvent(location);
            if (location.ShouldFloat) window.Float();
            RaiseEvent(new DockingWindowEventArgs(WindowOpenedEvent, window));
        }

        /// <summary>Asks the WindowsClosing handlers; true if none cancelled.</summary>
        internal bool CanCloseWindow(DockingWindow window)
        {
            var closing = new DockingWindowsEventArgs(WindowsClosingEvent, new[] { window });
            RaiseEvent(closing);
            return !closing.Cancel;
        }

        internal void CloseWindow(DockingWindow window)
        {
            if (activeWindow == window)
            {
                activeWindow = null;
                Content = null;
            }
            RaiseEvent(new DockingWindowEventArgs(WindowClosedEvent, window));
        }

        internal void ActivateWindow(DockingWindow window)
        {
            if (activeWindow == window) return;
            activeWindow?.SetActive(false);
            activeWindow = window;
            window.SetActive(true);
            if (window is DocumentWindow)
            {
                Content = window;
                RaiseEvent(new DockingWindowEventArgs(PrimaryDocumentChangedEvent, window));
            }
            RaiseEvent(new DockingWindowEventArgs(WindowActivatedEvent, window));
        }
    }

    public class DockingWindowEventArgs : RoutedEventArgs
    {
        public DockingWindowEventArgs(DockingWindow window)
        {
            Window = window;
        }

        public DockingWindowEventArgs(RoutedEvent routedEvent, DockingWindow window) : base(routedEvent)
        {
            Window = window;
        }

        public DockingWindow Window { get; }
    }

    public class DockingWindowsEventArgs : RoutedEventArgs
    {
        public DockingWindowsEventArgs(IList<DockingWindow> windows)
        {
            Windows = new ReadOnlyCollection<DockingWindow>(windows);
        }

        public DockingWindowsEventArgs(RoutedEvent routedEvent, IList<DockingWindow> windows) : base(routedEvent)
        {
            Windows = new ReadOnlyCollection<DockingWindow>(windows);
        }

        public ReadOnlyCollection<DockingWindow> Windows { get; }

        public bool Cancel { get; set; }
    }

    /// <summary>Asks where a window opens: handlers set a target and side, or ask it to float.</summary>
    public class DockingWindowDefaultLocationEventArgs : DockingWindowEventArgs
    {
        public DockingWindowDefaultLocationEventArgs(RoutedEvent routedEvent, DockingWindow window) : base(routedEvent, window)
        {
        }

        public bool ShouldFloat { get; set; }

        public FrameworkElement Target { get; set; }

        public Side? Side { get; set; }
    }

    public class DockingMenuEventArgs : RoutedEventArgs
    {
        public DockingMenuEventArgs(RoutedEvent routedEvent, DockingWindow window, ContextMenu menu) : base(routedEvent)
        {
            Window = window;
            Menu = menu;
        }

        public DockingWindow Window { get; }

        public ContextMenu Menu { get; }
    }

    /// <summary>A tabbed container of tool windows.</summary>
    public class ToolWindowContainer : TabControl
    {
        public IList<DockingWindow> Windows => Items.OfType<DockingWindow>().ToList();

        public DockingWindow SelectedWindow => SelectedItem as DockingWindow;
    }

    /// <summary>A tabbed container of document windows.</summary>
    public class TabbedMdiContainer : TabControl
    {
        public DockingWindow SelectedWindow => SelectedItem as DockingWindow;
    }
}

namespace ActiproSoftware.Windows.Controls.Docking.Primitives
{
    /// <summary>A panel laying its containers out side by side or one above the other.</summary>
    public class SplitContainerPanel : StackPanel
    {
    }
}
