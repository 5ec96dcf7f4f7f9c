// Stand-in for ActiproSoftware.Windows.Controls.Bars: the ribbon (tabs, groups, quick access
// toolbar items, its backstage and its context menu event), the ribbon window (a WPF window), buttons that carry a
// key and label, and menu items.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using ActiproSoftware.Windows.Controls.Bars.Primitives;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/bars", "ActiproSoftware.Windows.Controls.Bars")]

namespace ActiproSoftware.Windows.Controls.Bars
{
    public enum BarMenuKind
    {
        Ribbon,
        QuickAccessToolBar,
        Other,
    }

    public class BarMenuEventArgs : RoutedEventArgs
    {
        public BarMenuEventArgs(RoutedEvent routedEvent, BarMenuKind kind, ContextMenu menu) : base(routedEvent)
        {
            Kind = kind;
            Menu = menu;
        }

        public BarMenuKind Kind { get; }

        public ContextMenu Menu { get; }
    }

    public class TabPropertyChangedRoutedEventArgs : RoutedEventArgs
    {
        public TabPropertyChangedRoutedEventArgs(RoutedEvent routedEvent, RibbonTabItem oldValue, RibbonTabItem newValue) : base(routedEvent)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public RibbonTabItem OldValue { get; }

        public RibbonTabItem NewValue { get; }
    }

    public class Ribbon : ItemsControl
    {
        public static readonly RoutedEvent MenuOpeningEvent =
            EventManager.RegisterRoutedEvent(nameof(MenuOpening), RoutingStrategy.Bubble, typeof(EventHandler<BarMenuEventArgs>), typeof(Ribbon));

        public static readonly RoutedEvent SelectedTabChangedEvent =
            EventManager.RegisterRoutedEvent(nameof(SelectedTabChanged), RoutingStrategy.Bubble, typeof(EventHandler<TabPropertyChangedRoutedEventArgs>), typeof(Ribbon));

        public static readonly DependencyProperty SelectedTabProperty =
            DependencyProperty.Register(nameof(SelectedTab), typeof(RibbonTabItem), typeof(Ribbon), new PropertyMetadata(null, OnSelectedTabChanged));

        public static readonly DependencyProperty IsMinimizedProperty =
            DependencyProperty.Register(nameof(IsMinimized), typeof(bool), typeof(Ribbon), new PropertyMetadata(false));

        public static readonly DependencyProperty BackstageProperty =
            DependencyProperty.Register(nameof(Backstage), typeof(RibbonBackstage), typeof(Ribbon), new PropertyMetadata(null));

        public RibbonTabItem SelectedTab
        {
            get => (RibbonTabItem)GetValue(SelectedTabProperty);
            set => SetValue(SelectedTabProperty, value);
        }

        /// <summary>
        /// IsMinimized is only stored in this stub and changes nothing on screen, whereas Actipro's
        /// ribbon collapses to its tab row when it is set.
        /// </summary>
        public bool IsMinimized
        {
            get => (bool)GetValue(IsMinimizedProperty);
            set => SetValue(IsMinimizedProperty, value);
        }

        /// <summary>The backstage (the file menu's full-window tabs) of the ribbon.</summary>
        public RibbonBackstage Backstage
        {
            get => (RibbonBackstage)GetValue(BackstageProperty);
            set => SetValue(BackstageProperty, value);
        }

        /// <summary>The controls shown on the quick access toolbar.</summary>
        public ObservableCollection<FrameworkElement> QuickAccessToolBarItems { get; } = new ObservableCollection<FrameworkElement>();

        public event EventHandler<BarMenuEventArgs> MenuOpening
        {
            add => AddHandler(MenuOpeningEvent, value);
            remove => RemoveHandler(MenuOpeningEvent, value);
        }

        public event EventHandler<TabPropertyChangedRoutedEventArgs> SelectedTabChanged
        {
            add => AddHandler(SelectedTabChangedEvent, value);
            remove => RemoveHandler(SelectedTabChangedEvent, value);
        }

        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            base.OnContextMenuOpening(e);
            var menu = ContextMenu ?? new ContextMenu();
            // The menu passed to handlers holds no built-in items in this stub, unlike Actipro,
            // whose ribbon offers its own entries such as the quick access toolbar commands.
            RaiseEvent(new BarMenuEventArgs(MenuOpeningEvent, BarMenuKind.Ribbon, menu));
        }

        private static void OnSelectedTabChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ribbon = (Ribbon)d;
            ribbon.RaiseEvent(new TabPropertyChangedRoutedEventArgs(SelectedTabChangedEvent, (RibbonTabItem)e.OldValue, (RibbonTabItem)e.NewValue));
        }
    }

    /// <summary>
    /// This is a plain WPF window in this stub; Actipro's ribbon window also draws the ribbon into
    /// its title bar.
    /// </summary>
    public class RibbonWindow : Window
    {
    }

    public class RibbonTabItem : HeaderedItemsControl
    {
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register(nameof(IsSelected), typeof(bool), typeof(RibbonTabItem), new PropertyMetadata(false));

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }
    }

    public class RibbonGroup : HeaderedItemsControl
    {
        public string Label { get; set; }
    }

    /// <summary>The ribbon's backstage: a tab control of backstage tabs.</summary>
    public class RibbonBackstage : TabControl
    {
    }

    /// <summary>A tab of the backstage; its content is the page shown when it is selected.</summary>
    public class RibbonBackstageTabItem : TabItem
    {
    }

    /// <summary>A panel holding ribbon controls outside a ribbon.</summary>
    public class RibbonContainerPanel : StackPanel
    {
    }

    public class BarButton : System.Windows.Controls.Primitives.ButtonBase
    {
        /// <summary>
        /// Key and Label are plain properties in this stub, so a binding cannot target them, unlike
        /// Actipro, where they are dependency properties.
        /// </summary>
        public string Key { get; set; }

        public string Label { get; set; }
    }

    public class BarPopupButton : BarPopupButtonBase
    {
    }

    public class BarMenuItem : MenuItem
    {
        public string Key { get; set; }

        public string Label
        {
            get => Header as string;
            set => Header = value;
        }
    }
}

namespace ActiproSoftware.Windows.Controls.Bars.Primitives
{
    public abstract class BarPopupButtonBase : System.Windows.Controls.Primitives.ButtonBase
    {
        public string Key { get; set; }

        public string Label { get; set; }
    }
}
