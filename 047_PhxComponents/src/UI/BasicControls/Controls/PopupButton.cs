/*
 * Implements a button that opens a templated popup. Open state lives in IsDropDownOpen, a property
 * that binds two-way by default, and each change passes through OnIsDropDownOpenChanged. A left
 * press opens the popup while it is closed. While open, the button holds subtree mouse capture.
 * Clicks, lost capture, the read-only ClosePopupCommand and the Enter or Escape keys then close
 * it. The template's content border is looked up each time the popup opens. Mouse handlers use
 * that border to tell clicks inside the popup from clicks outside it.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Helpers;

namespace Phx.Components.UI.BasicControls.Controls
{
    [TemplatePart(Name = PopupTemplateName, Type = typeof(Popup))]
    [TemplatePart(Name = PopupContentTemplateName, Type = typeof(Border))]
    public class PopupButton : Button
    {
        public static readonly DependencyProperty IsCloseButtonVisibleProperty;
        public static readonly DependencyProperty IsDropDownOpenProperty;
        public static readonly DependencyPropertyKey ClosePopupCommandPropertyKey;
        public static readonly DependencyProperty ClosePopupCommandProperty;
        public static readonly DependencyProperty PopupContentProperty;
        public static readonly DependencyProperty PopupTemplateProperty;
        private const string PopupContentTemplateName = "PART_PopupContent";
        private const string PopupTemplateName = "PART_Popup";
        /// <summary>
        /// Set once the pointer has been over the popup content while open, and reset on every
        /// change of IsDropDownOpen. A mouse release can close the popup only after this flag is
        /// set.
        /// </summary>
        private bool hasMouseEnteredPopup;
        private Popup popup;
        /// <summary>
        /// Stays null until the popup has opened at least once, and until then no release counts as
        /// inside the content.
        /// </summary>
        private Border popupContent;

        static PopupButton()
        {
            PopupContentProperty = DependencyProperty.Register("PopupContent", typeof(object), typeof(PopupButton), new FrameworkPropertyMetadata(null));
            PopupTemplateProperty = DependencyProperty.Register("PopupTemplate", typeof(DataTemplate), typeof(PopupButton), new FrameworkPropertyMetadata(null));
            IsCloseButtonVisibleProperty = DependencyProperty.Register("IsCloseButtonVisible", typeof(bool), typeof(PopupButton), new PropertyMetadata(false));
            IsDropDownOpenProperty = DependencyProperty.Register(
                "IsDropDownOpen",
                typeof(bool),
                typeof(PopupButton),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsDropDownOpenChanged));
            // Read-only to outside code: the value is written only through this key, from the
            // constructor.
            ClosePopupCommandPropertyKey = DependencyProperty.RegisterReadOnly("ClosePopupCommand", typeof(ICommand), typeof(PopupButton), new PropertyMetadata(null));
            ClosePopupCommandProperty = ClosePopupCommandPropertyKey.DependencyProperty;
            // Class handlers run for every PopupButton instance. Passing true for the mouse-down
            // handler makes it run even when a child has already handled the press.
            EventManager.RegisterClassHandler(typeof(PopupButton), Mouse.LostMouseCaptureEvent, new MouseEventHandler(OnLostMouseCapture));
            EventManager.RegisterClassHandler(typeof(PopupButton), Mouse.MouseDownEvent, new MouseButtonEventHandler(OnMouseButtonDown), true);
        }

        public PopupButton()
        {
            // Each instance gets its own command, bound to Close, so a template close button can
            // target this button only.
            SetValue(ClosePopupCommandPropertyKey, new ActionCommand(OnClosePopupCommandExecute));
        }

        public ICommand ClosePopupCommand => (ICommand)GetValue(ClosePopupCommandProperty);

        public bool IsCloseButtonVisible
        {
            get { return (bool)GetValue(IsCloseButtonVisibleProperty); }
            set { SetValue(IsCloseButtonVisibleProperty, value); }
        }

        [Bindable(true)]
        [Browsable(false)]
        [Category("Appearance")]
        public bool IsDropDownOpen
        {
            get => (bool)GetValue(IsDropDownOpenProperty);
            set => SetValue(IsDropDownOpenProperty, value);
        }

        [Bindable(true)]
        public object PopupContent
        {
            get => GetValue(PopupContentProperty);
            set => SetValue(PopupContentProperty, value);
        }

        public DataTemplate PopupTemplate
        {
            get => (DataTemplate)GetValue(PopupTemplateProperty);
            set => SetValue(PopupTemplateProperty, value);
        }

        private bool HasCapture => Equals(Mouse.Captured, this);

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Unhooks the previous popup before the template part is looked up again, so a
            // reapplied template does not leave a stale or duplicate Opened handler.
            if (popup != null)
            {
                popup.Opened -= OnPopupOpened;
            }

            popup = GetTemplateChild(PopupTemplateName) as Popup;

            if (popup != null)
            {
                popup.Opened += OnPopupOpened;
            }

            // If the template is applied while the popup is already open, capture is taken again.
            if (IsDropDownOpen)
            {
                Mouse.Capture(this, CaptureMode.SubTree);
            }
        }

        /// <summary>
        /// Base ButtonBase key handling is not run, so only the keys in KeyDownHandler have an
        /// effect here.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            KeyDownHandler(e);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            TriggerReDraw();
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // Example: a press on the button opens the popup, and its release over the button does
            // nothing because the pointer has not yet entered the content. After the pointer has
            // visited the content, a release outside the content border closes the popup.
            if (IsDropDownOpen && hasMouseEnteredPopup &&
                !Equals((e.OriginalSource as FrameworkElement).FindVisualParent<Border>(PopupContentTemplateName), popupContent))
            {
                Close();
            }

            e.Handled = true;
            base.OnMouseLeftButtonUp(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (IsDropDownOpen)
            {
                var popupIsEntered = popupContent?.IsMouseOver ?? false;
                // The OR keeps the flag set once the pointer has entered, even after it leaves
                // again.
                hasMouseEnteredPopup |= popupIsEntered;
            }

            base.OnMouseMove(e);
            TriggerReDraw();
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Only opens. Closing is left to mouse-up, lost capture, the command and the keyboard.
            if (!IsDropDownOpen)
            {
                OpenPopup();
            }

            base.OnPreviewMouseLeftButtonDown(e);
        }

        private void Close()
        {
            if (IsDropDownOpen)
            {
                ClosePopup();
            }
        }

        /// <summary>
        /// SetCurrentValue changes the value without replacing a binding on IsDropDownOpen with a
        /// local value.
        /// </summary>
        private void ClosePopup() => SetCurrentValue(IsDropDownOpenProperty, false);

        private void KeyboardCloseDropDown()
        {
            KeyboardToggleDropDown(false);
        }
        private void KeyboardToggleDropDown(bool openDropDown)
        {
            SetCurrentValue(IsDropDownOpenProperty, openDropDown);
        }

        private void KeyDownHandler(KeyEventArgs e)
        {
            var handled = false;
            var key = e.Key;
            // With Alt held, WPF reports Key.System and puts the real key in SystemKey. This lets
            // the Alt+arrow cases below match.
            if (key == Key.System)
            {
                key = e.SystemKey;
            }

            switch (key)
            {
                // Up and Down are always marked handled, but only Alt+Up or Alt+Down opens the
                // popup.
                case Key.Up:
                    handled = true;
                    if ((e.KeyboardDevice.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
                    {
                        KeyboardToggleDropDown(openDropDown: true);
                    }
                    break;

                case Key.Down:
                    handled = true;
                    if ((e.KeyboardDevice.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
                    {
                        KeyboardToggleDropDown(openDropDown: true);
                    }
                    break;

                // Plain F4 opens the popup. Alt+F4 is left unhandled.
                case Key.F4:
                    if ((e.KeyboardDevice.Modifiers & ModifierKeys.Alt) != ModifierKeys.Alt)
                    {
                        KeyboardToggleDropDown(openDropDown: true);
                        handled = true;
                    }
                    break;

                case Key.Enter:
                    if (IsDropDownOpen)
                    {
                        KeyboardCloseDropDown();
                        handled = true;
                    }
                    break;

                case Key.Escape:
                    if (IsDropDownOpen)
                    {
                        KeyboardCloseDropDown();
                        handled = true;
                    }
                    break;
            }

            if (handled)
            {
                e.Handled = true;
            }
        }

        private void OnClosePopupCommandExecute()
        {
            Close();
        }

        private static void OnIsDropDownOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var PopupButtonControl = (PopupButton)d;
            var isOpen = (bool)e.NewValue;

            // Pushes the new open state to the binding source, and re-reads PopupContent from its
            // source on every open or close.
            PopupButtonControl.GetBindingExpression(IsDropDownOpenProperty)?.UpdateSource();
            PopupButtonControl.GetBindingExpression(PopupContentProperty)?.UpdateTarget();
            PopupButtonControl.hasMouseEnteredPopup = false;

            if (isOpen)
            {
                // Subtree capture routes mouse input from outside the control to this button, so a
                // click elsewhere reaches its handlers while the popup is open.
                Mouse.Capture(PopupButtonControl, CaptureMode.SubTree);
            }
            else
            {
                // Releases capture only if this button still holds it, so capture owned by another
                // element is left alone.
                if (PopupButtonControl.HasCapture)
                {
                    Mouse.Capture(null);
                }
                // The value is already false here, so this call raises no further change.
                PopupButtonControl.ClosePopup();
            }

            PopupButtonControl.InvalidateVisual();
        }

        private static void OnLostMouseCapture(object sender, MouseEventArgs e)
        {
            var PopupButtonControl = (PopupButton)sender;
            // Acts only when capture has moved away from this button. It closes unless the event's
            // original source is the button itself or lies inside the popup content border.
            if (!Equals(Mouse.Captured, PopupButtonControl))
            {
                var parent = (e.OriginalSource as FrameworkElement).FindVisualParent<Border>(PopupContentTemplateName);
                if (!Equals(e.OriginalSource, PopupButtonControl) && !Equals(parent, PopupButtonControl.popupContent))
                {
                    PopupButtonControl.Close();
                }
            }
        }

        private static void OnMouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            var PopupButtonControl = (PopupButton)sender;
            // Any mouse press inside the button, handled or not, moves focus to it so the key
            // handling applies. The press is then marked handled.
            if (!PopupButtonControl.IsKeyboardFocusWithin)
            {
                PopupButtonControl.Focus();
            }

            e.Handled = true;
        }

        private void OnPopupOpened(object sender, EventArgs e)
        {
            popupContent = popup.Child.FindChild<Border>(PopupContentTemplateName);
        }

        private void OpenPopup()
        {
            SetCurrentValue(IsDropDownOpenProperty, true);
        }

        private void TriggerReDraw()
        {
            this.InvalidateVisual();
        }
    }
}
