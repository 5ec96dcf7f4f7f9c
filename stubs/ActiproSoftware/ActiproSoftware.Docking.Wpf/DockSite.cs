// Stand-in for ActiproSoftware.Windows.Controls.Docking.DockSite: the control that hosts the tool
// and document windows, shows the active one (in its workspace's MDI host if it has one), makes a
// tool window for each item of ToolItemsSource (its content shown by the ToolItemTemplateSelector's
// template, open while the item's IsOpen is true), and raises the window events (opening, opened,
// closing, closed, activated, default location, menu opening). It shows every window inside
// itself, so no floating window ever opens.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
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

        public static readonly RoutedEvent WindowsOpeningEvent =
            EventManager.RegisterRoutedEvent("WindowsOpening", RoutingStrategy.Bubble, typeof(EventHandler<DockingWindowsEventArgs>), typeof(DockSite));

        public static readonly RoutedEvent WindowsOpenedEvent =
            EventManager.RegisterRoutedEvent("WindowsOpened", RoutingStrategy.Bubble, typeof(EventHandler<DockingWindowsEventArgs>), typeof(DockSite));

        public static readonly RoutedEvent FloatingWindowOpeningEvent =
            EventManager.RegisterRoutedEvent("FloatingWindowOpening", RoutingStrategy.Bubble, typeof(EventHandler<FloatingWindowOpeningEventArgs>), typeof(DockSite));

        public static readonly DependencyProperty ToolItemTemplateSelectorProperty =
            DependencyProperty.Register(nameof(ToolItemTemplateSelector), typeof(DataTemplateSelector), typeof(DockSite));

        public static readonly DependencyProperty ToolItemsSourceProperty =
            DependencyProperty.Register(nameof(ToolItemsSource), typeof(IEnumerable), typeof(DockSite), new PropertyMetadata(null, OnToolItemsSourceChanged));

        private DockingWindow activeWindow;

        public DockSite()
        {
            ToolWindows.CollectionChanged += OnWindowsChanged;
            DocumentWindows.CollectionChanged += OnWindowsChanged;
        }

        public ObservableCollection<ToolWindow> ToolWindows { get; } = new ObservableCollection<ToolWindow>();

        public ObservableCollection<DocumentWindow> DocumentWindows { get; } = new ObservableCollection<DocumentWindow>();

        /// <summary>The open document windows.</summary>
        public IReadOnlyList<DocumentWindow> Documents => DocumentWindows.Where(w => w.IsOpen).ToList();

        /// <summary>The document window that was active last.</summary>
        public DocumentWindow PrimaryDocument => Documents.OrderByDescending(w => w.LastActiveDateTime).FirstOrDefault();

        public DockingWindow ActiveWindow => activeWindow;

        /// <summary>Items each shown in a tool window of its own (the item is its content and data context).</summary>
        /// <summary>Picks the template that shows a tool item's content in its tool window.</summary>
        public DataTemplateSelector ToolItemTemplateSelector
        {
            get => (DataTemplateSelector)GetValue(ToolItemTemplateSelectorProperty);
            set => SetValue(ToolItemTemplateSelectorProperty, value);
        }

        public IEnumerable ToolItemsSource
        {
            get => (IEnumerable)GetValue(ToolItemsSourceProperty);
            set => SetValue(ToolItemsSourceProperty, value);
        }

        /// <summary>The hosts of floating windows; the stand-in shows every window inside the dock site, so there are none.</summary>
        public IReadOnlyList<FloatingDockHost> FloatingDockHosts => Array.Empty<FloatingDockHost>();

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

        public event EventHandler<DockingWindowsEventArgs> WindowsOpening
        {
            add => AddHandler(WindowsOpeningEvent, value);
            remove => RemoveHandler(WindowsOpeningEvent, value);
        }

        public event EventHandler<DockingWindowsEventArgs> WindowsOpened
        {
            add => AddHandler(WindowsOpenedEvent, value);
            remove => RemoveHandler(WindowsOpenedEvent, value);
        }

        /// <summary>Raised before a floating window opens; the stand-in opens none.</summary>
        public event EventHandler<FloatingWindowOpeningEventArgs> FloatingWindowOpening
        {
            add => AddHandler(FloatingWindowOpeningEvent, value);
            remove => RemoveHandler(FloatingWindowOpeningEvent, value);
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

        private static void OnToolItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dockSite = (DockSite)d;
            if (e.OldValue is INotifyCollectionChanged oldItems) oldItems.CollectionChanged -= dockSite.OnToolItemsChanged;
            foreach (var window in dockSite.ToolWindows.Where(w => w.IsContainerForItem).ToList()) dockSite.ToolWindows.Remove(window);
            if (e.NewValue is IEnumerable items) dockSite.AddToolItems(items);
            if (e.NewValue is INotifyCollectionChanged newItems) newItems.CollectionChanged += dockSite.OnToolItemsChanged;
        }

        private void OnToolItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (var window in ToolWindows.Where(w => w.IsContainerForItem).ToList()) ToolWindows.Remove(window);
                AddToolItems(ToolItemsSource);
                return;
            }
            if (e.OldItems != null)
                foreach (var item in e.OldItems)
                    foreach (var window in ToolWindows.Where(w => w.IsContainerForItem && Equals(w.Content, item)).ToList()) ToolWindows.Remove(window);
            if (e.NewItems != null) AddToolItems(e.NewItems);
        }

        private void AddToolItems(IEnumerable items)
        {
            if (items == null) return;
            foreach (var item in items)
            {
                var window = item as ToolWindow ?? new ToolWindow(this) { Content = item, DataContext = item, IsContainerForItem = true, ContentTemplateSelector = ToolItemTemplateSelector };
                if (!ToolWindows.Contains(window)) ToolWindows.Add(window);
                // An item with an IsOpen property opens and closes its window with it (as the
                // item container style's binding does); any other item's window opens at once.
                var isOpen = item.GetType().GetProperty("IsOpen");
                if (window.IsContainerForItem && isOpen?.PropertyType == typeof(bool) && item is INotifyPropertyChanged notifying)
                {
                    notifying.PropertyChanged += (sender, e) =>
                    {
                        if (e.PropertyName != "IsOpen") return;
                        if ((bool)isOpen.GetValue(item)) window.Open(); else window.Close();
                    };
                    if (!(bool)isOpen.GetValue(item)) continue;
                }
                window.Open();
            }
        }

        internal void OpenWindow(DockingWindow window)
        {
            var windows = new[] { window };
            RaiseEvent(new DockingWindowsEventArgs(WindowsOpeningEvent, windows));
            if (window is ToolWindow tool && !ToolWindows.Contains(tool)) ToolWindows.Add(tool);
            if (window is DocumentWindow document && !DocumentWindows.Contains(document)) DocumentWindows.Add(document);
            var location = new DockingWindowDefaultLocationEventArgs(WindowDefaultLocationRequestedEvent, window);
            RaiseEvent(location);
            if (location.ShouldFloat) window.Float();
            RaiseEvent(new DockingWindowEventArgs(WindowOpenedEvent, window));
            RaiseEvent(new DockingWindowsEventArgs(WindowsOpenedEvent, windows));
        }

        /// <summary>Where a document is shown: the MDI host of the workspace, else the dock site itself.</summary>
        private ContentControl DocumentHost => (Content as Workspace)?.Content as TabbedMdiHost ?? (ContentControl)this;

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
                if (window is DocumentWindow) DocumentHost.Content = null;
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
                DocumentHost.Content = window;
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

    /// <summary>Tells the handlers which dock host a floating window is opened for.</summary>
    public class FloatingWindowOpeningEventArgs : RoutedEventArgs
    {
        public FloatingWindowOpeningEventArgs(RoutedEvent routedEvent, FrameworkElement dockHost) : base(routedEvent)
        {
            DockHost = dockHost;
        }

        public FrameworkElement DockHost { get; }
    }

    /// <summary>The area of a dock site around which tool windows dock; it holds the MDI host.</summary>
    public class Workspace : ContentControl
    {
    }

    /// <summary>The host in a workspace that shows the active document window.</summary>
    public class TabbedMdiHost : ContentControl
    {
        /// <summary>The document windows the host shows (the one in its content here).</summary>
        public IEnumerable<DocumentWindow> GetDocuments()
        {
            if (Content is DocumentWindow document)
            {
                yield return document;
            }
        }
    }

    /// <summary>
    /// The host of a floating window (its child: a tool window container, or the MDI host of
    /// floating documents), placed in a window of its own.
    /// </summary>
    public class FloatingDockHost : Decorator
    {
        /// <summary>The MDI host when the floating window holds documents, else null.</summary>
        public TabbedMdiHost MdiHost => Child as TabbedMdiHost;
    }

    /// <summary>The tab of a docking window in its container.</summary>
    public class AdvancedTabItem : TabItem
    {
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

        public ToolWindow SelectedToolWindow => SelectedItem as ToolWindow;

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
