// Stand-in for ActiproSoftware.Windows.Controls.Ribbon.Controls: the ribbon's buttons, popup and split button,
// menus, separator, group, stack panel, mini tool bar and screen tip, built on the WPF controls. A button runs its command with
// its parameter and raises Click.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives;
using ActiproSoftware.Windows.Controls.Ribbon.Input;

namespace ActiproSoftware.Windows.Controls.Ribbon.Controls
{
    [Flags]
    public enum ControlContext
    {
        None = 0,
        LargeIcon = 1,
        SmallIcon = 2,
        Text = 4,
        Menu = 8,
    }

    public class ExecuteRoutedEventArgs : RoutedEventArgs
    {
        public ExecuteRoutedEventArgs(RoutedEvent routedEvent, ICommand command, object parameter) : base(routedEvent)
        {
            Command = command;
            Parameter = parameter;
        }

        public ICommand Command { get; }

        public object Parameter { get; }
    }

    public class Button : ButtonBase
    {
        public Button()
        {
        }

        public Button(ICommand command)
        {
            Command = command;
        }
    }

    /// <summary>A ribbon tab.</summary>
    public class Tab : HeaderedItemsControl
    {
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register(nameof(IsSelected), typeof(bool), typeof(Tab), new PropertyMetadata(false));

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }
    }

    /// <summary>
    /// With no template in this stub the separator draws nothing, unlike Actipro's, which draws a
    /// dividing line.
    /// </summary>
    public class Separator : ControlBase
    {
    }

    /// <summary>A panel laying out ribbon controls one after the other.</summary>
    public class StackPanel : System.Windows.Controls.StackPanel
    {
    }

    /// <summary>A small tool bar of ribbon controls (the rich text box's formatting bar), holding them as items.</summary>
    public class MiniToolBar : ItemsControl
    {
    }

    /// <summary>A button that opens a popup holding its PopupContent (often a Menu).</summary>
    public class PopupButton : ButtonBase
    {
        public static readonly DependencyProperty PopupContentProperty =
            DependencyProperty.Register(nameof(PopupContent), typeof(object), typeof(PopupButton));

        public static readonly DependencyProperty IsPopupOpenProperty =
            DependencyProperty.Register(nameof(IsPopupOpen), typeof(bool), typeof(PopupButton), new PropertyMetadata(false));

        public object PopupContent
        {
            get => GetValue(PopupContentProperty);
            set => SetValue(PopupContentProperty, value);
        }

        public bool IsPopupOpen
        {
            get => (bool)GetValue(IsPopupOpenProperty);
            set => SetValue(IsPopupOpenProperty, value);
        }

        public bool StaysOpenOnClick { get; set; }

        /// <summary>
        /// This only flips IsPopupOpen, and nothing in this stub displays PopupContent, while
        /// Actipro opens a popup holding it.
        /// </summary>
        protected override void OnClick()
        {
            IsPopupOpen = !IsPopupOpen;
            base.OnClick();
        }
    }

    /// <summary>A button with a drop-down part: a popup button whose popup its owner may close (IsPopupOpen).</summary>
    public class SplitButton : PopupButton
    {
    }

    public class Menu : ItemsControl
    {
    }

    public class ContextMenu : System.Windows.Controls.ContextMenu
    {
    }

    public class Group : ItemsControl
    {
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register(nameof(Label), typeof(string), typeof(Group));

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }
    }

    public class ScreenTip : ToolTip
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register(nameof(Header), typeof(object), typeof(ScreenTip));

        public static readonly DependencyProperty DescriptionProperty =
            DependencyProperty.Register(nameof(Description), typeof(object), typeof(ScreenTip));

        public object Header
        {
            get => GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public object Description
        {
            get => GetValue(DescriptionProperty);
            set => SetValue(DescriptionProperty, value);
        }
    }
}

namespace ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives
{
    /// <summary>
    /// No default style is given in this stub, so Label and the images are held but not drawn,
    /// unlike Actipro's themed controls.
    /// </summary>
    public abstract class ControlBase : Control
    {
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register(nameof(Label), typeof(string), typeof(ControlBase));

        public static readonly DependencyProperty ImageSourceSmallProperty =
            DependencyProperty.Register(nameof(ImageSourceSmall), typeof(ImageSource), typeof(ControlBase));

        public static readonly DependencyProperty ImageSourceLargeProperty =
            DependencyProperty.Register(nameof(ImageSourceLarge), typeof(ImageSource), typeof(ControlBase));

        public static readonly DependencyProperty ContextProperty =
            DependencyProperty.Register(nameof(Context), typeof(ControlContext), typeof(ControlBase), new PropertyMetadata(ControlContext.None));

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        public ImageSource ImageSourceSmall
        {
            get => (ImageSource)GetValue(ImageSourceSmallProperty);
            set => SetValue(ImageSourceSmallProperty, value);
        }

        public ImageSource ImageSourceLarge
        {
            get => (ImageSource)GetValue(ImageSourceLargeProperty);
            set => SetValue(ImageSourceLargeProperty, value);
        }

        public ControlContext Context
        {
            get => (ControlContext)GetValue(ContextProperty);
            set => SetValue(ContextProperty, value);
        }

        /// <summary>
        /// The value is stored only, and no key tips appear in this stub, unlike Actipro, which
        /// shows them when Alt is pressed.
        /// </summary>
        public string KeyTipAccessText { get; set; }
    }

    /// <summary>A clickable ribbon control: a click runs the command with its parameter, then raises Click.</summary>
    public abstract class ButtonBase : ControlBase, ICommandSource
    {
        public static readonly RoutedEvent ClickEvent =
            EventManager.RegisterRoutedEvent(nameof(Click), RoutingStrategy.Bubble, typeof(EventHandler<ExecuteRoutedEventArgs>), typeof(ButtonBase));

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(ButtonBase));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register(nameof(CommandParameter), typeof(object), typeof(ButtonBase));

        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register(nameof(IsChecked), typeof(bool?), typeof(ButtonBase), new PropertyMetadata(false));

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public IInputElement CommandTarget { get; set; }

        public bool? IsChecked
        {
            get => (bool?)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public event EventHandler<ExecuteRoutedEventArgs> Click
        {
            add => AddHandler(ClickEvent, value);
            remove => RemoveHandler(ClickEvent, value);
        }

        /// <summary>
        /// A left button release alone makes a click in this stub, with no prior press, no mouse
        /// capture and no keyboard click, unlike Actipro's buttons, which click as WPF buttons do.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (IsEnabled)
            {
                OnClick();
                e.Handled = true;
            }
        }

        protected virtual void OnClick()
        {
            var command = Command;
            var parameter = CommandParameter;
            if (command is RoutedCommand routed)
            {
                if (routed.CanExecute(parameter, CommandTarget ?? this)) routed.Execute(parameter, CommandTarget ?? this);
            }
            else if (command != null && command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
            if (parameter is ICheckableCommandParameter checkable && checkable.Handled) IsChecked = checkable.IsChecked;
            RaiseEvent(new ExecuteRoutedEventArgs(ClickEvent, command, parameter));
        }
    }
}
