using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.Helpers.Attached.Adorner;

namespace Phx.Components.UI.BasicControls.Controls
{
    /// <summary>
    ///     Represents the textblock with edit mode.
    /// </summary>
    public class RenamingTextBlock : Control
    {
        /// <summary>
        ///     Identifies the <see cref="IsEditMode" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsEditModeProperty =
            DependencyProperty.Register("IsEditMode",
                typeof(bool),
                typeof(RenamingTextBlock),
                new FrameworkPropertyMetadata(false,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnIsEditModeChanged));

        /// <summary>
        ///     Identifies the <see cref="IsTextDecorationUnderline" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsTextDecorationUnderlineProperty =
            DependencyProperty.Register("IsTextDecorationUnderline", typeof(bool), typeof(RenamingTextBlock),
                new PropertyMetadata(false));

        /// <summary>
        ///     Identifies the <see cref="EditableText" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty EditableTextProperty =
            DependencyProperty.Register("EditableText",
                typeof(string),
                typeof(RenamingTextBlock),
                new FrameworkPropertyMetadata(null,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnEditableTextChanged));

        /// <summary>
        ///     Identifies the <see cref="LeftEditModeEvent" /> event.
        /// </summary>
        public static readonly RoutedEvent LeftEditModeEvent = EventManager.RegisterRoutedEvent(
            "LeftEditModeEvent",
            RoutingStrategy.Bubble,
            typeof(RoutedEventHandler),
            typeof(RenamingTextBlock));

        /// <summary>
        ///     Identifies the <see cref="TextTrimming" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty TextTrimmingProperty =
            DependencyProperty.Register("TextTrimming", typeof(TextTrimming), typeof(RenamingTextBlock),
                new PropertyMetadata(TextTrimming.None));

        /// <summary>
        ///     Identifies the <see cref="TextWrapping" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty TextWrappingProperty =
            TextBlock.TextWrappingProperty.AddOwner(
                typeof(RenamingTextBlock),
                new FrameworkPropertyMetadata(TextWrapping.NoWrap, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        ///     Identifies the <see cref="TextAlignment" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty TextAlignmentProperty =
            TextBlock.TextAlignmentProperty.AddOwner(
                typeof(RenamingTextBlock),
                new FrameworkPropertyMetadata(
                    TextAlignment.Left,
                    FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        ///     Identifies the <see cref="Text" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            TextBlock.TextProperty.AddOwner(typeof(RenamingTextBlock),
                new FrameworkPropertyMetadata(default(string),
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Text captured when edit mode starts and restored by CancelEditing; it starts empty so a
        /// cancel before any edit sets Text to an empty string.
        /// </summary>
        private string oldValue = string.Empty;
        /// <summary>
        /// Set by CancelEditing and read by OnEditableTextChanged to undo the next EditableText
        /// change; it is cleared again on the next entry into edit mode.
        /// </summary>
        private bool isCanceled;
        private TextBox textBox;

        /// <summary>
        ///     Gets or sets the editable text.
        /// </summary>
        /// <value>The editable text.</value>
        public string EditableText
        {
            get => (string)GetValue(EditableTextProperty);
            set => SetValue(EditableTextProperty, value);
        }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance is in edit mode.
        /// </summary>
        /// <value><c>true</c> if this instance is in edit mode; otherwise, <c>false</c>.</value>
        public bool IsEditMode
        {
            get => (bool)GetValue(IsEditModeProperty);
            set => SetValue(IsEditModeProperty, value);
        }

        /// <summary>
        ///     Gets or sets the text trimming property.
        /// </summary>
        public TextTrimming TextTrimming
        {
            get => (TextTrimming)GetValue(TextTrimmingProperty);
            set => SetValue(TextTrimmingProperty, value);
        }

        /// <summary>
        ///     Gets or sets the text wrapping property.
        /// </summary>
        public TextWrapping TextWrapping
        {
            get => (TextWrapping)GetValue(TextWrappingProperty);
            set => SetValue(TextWrappingProperty, value);
        }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance has a text decoration underlined.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is a underlined; otherwise, <c>false</c>.
        /// </value>
        public bool IsTextDecorationUnderline
        {
            get => (bool)GetValue(IsTextDecorationUnderlineProperty);
            set => SetValue(IsTextDecorationUnderlineProperty, value);
        }

        /// <summary>
        ///     Gets or sets the text alignment property.
        /// </summary>
        /// <value>The text aligenment.</value>
        public TextAlignment TextAlignment
        {
            get => (TextAlignment)GetValue(TextAlignmentProperty);
            set => SetValue(TextAlignmentProperty, value);
        }

        /// <summary>
        ///     Gets or sets the text.
        /// </summary>
        /// <value>The text.</value>
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        ///     Cancels the editing.
        /// </summary>
        public void CancelEditing()
        {
            // Text is restored before the flag is set and edit mode is left, so LeftEditMode
            // handlers already see the old text.
            Text = oldValue;
            isCanceled = true;
            IsEditMode = false;
        }

        /// <summary>
        ///     Commits the editing.
        /// </summary>
        public void CommitEditing()
        {
            IsEditMode = false;
        }

        /// <summary>
        ///     Called before the <see cref="E:MouseDown" /> to define that the mouse down event is not handled.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // Leaves the press unhandled and skips base handling, so parents such as list items
            // still receive the click and can select.
            e.Handled = false;
        }

        /// <summary>
        ///     Enters the editing mode.
        /// </summary>
        private void EnterEditing()
        {
            // A hidden control can take neither focus nor capture, so the request is ignored;
            // IsEditMode still stays true.
            if (!IsVisible)
            {
                return;
            }

            oldValue = Text;
            isCanceled = false;
            // The TextBox comes from the template, so it is looked up again on every entry in case
            // the template changed.
            textBox = this.FindVisualChild<TextBox>();
            Focus();
            
            if (textBox != null)
            {
                textBox.SetValue(Adorners.TemplateProperty, GetValue(Adorners.TemplateProperty));
                // Remove-then-add keeps exactly one subscription across repeated entries into edit
                // mode.
                textBox.LostFocus -= TextBoxLostFocus;
                textBox.LostFocus += TextBoxLostFocus;
                textBox.LostKeyboardFocus -= TextBoxOnLostKeyboardFocus;
                textBox.LostKeyboardFocus += TextBoxOnLostKeyboardFocus;

                // Using the dispatcher the text will be selected after the GUI loaded it's items, not on binding.
                Dispatcher.BeginInvoke(
                    new Action(
                        () =>
                        {
                            Keyboard.Focus(textBox);
                            textBox?.Focus();
                            textBox?.SelectAll();
                            // Subtree capture sends clicks outside the control here while editing;
                            // LeaveEditMode releases it.
                            _ = Mouse.Capture(this, CaptureMode.SubTree);
                        }),
                    DispatcherPriority.Background);
            }
        }

        /// <summary>
        ///     Processes the <see cref="E:KeyDown" /> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Enter commits even when the control is not in edit mode, Escape cancels only in edit
            // mode; base handling always runs afterwards.
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                CommitEditing();
            }
            else if (e.Key == Key.Escape && IsEditMode)
            {
                CancelEditing();
            }

            base.OnKeyDown(e);
        }

        /// <summary>
        ///     Defines what shall happen when the textblock leaves the edit mode.
        /// </summary>
        private void LeaveEditMode()
        {
            if (textBox != null)
            {
                textBox.LostFocus -= TextBoxLostFocus;
                textBox.LostKeyboardFocus -= TextBoxOnLostKeyboardFocus;
                textBox.ReleaseMouseCapture();
            }

            // Released after the TextBox handlers are detached, so losing capture here cannot
            // re-enter editing logic.
            ReleaseMouseCapture();
            RaiseEvent(new RoutedEventArgs(LeftEditModeEvent));
        }

        /// <summary>
        ///     Called when [editable text changed].
        /// </summary>
        /// <param name="dependencyObject">The dependency object.</param>
        /// <param name="dependencyPropertyChangedEventArgs">
        ///     The <see cref="DependencyPropertyChangedEventArgs" /> instance
        ///     containing the event data.
        /// </param>
        private static void OnEditableTextChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            if (dependencyObject is RenamingTextBlock element && element.isCanceled)
            {
                element.isCanceled = false;
                // Undoes a change that arrives after a cancel by writing the old value back, which
                // raises this callback again with the flag already cleared. A null old value is
                // written back as null.
                element.EditableText = (string)dependencyPropertyChangedEventArgs.OldValue;
            }
        }

        /// <summary>
        ///     Gets called when [is edit mode changed].
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="e">
        ///     The <see cref="DependencyPropertyChangedEventArgs" /> instance
        ///     containing the event data.
        /// </param>
        private static void OnIsEditModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is RenamingTextBlock element)
            {
                if ((bool)e.NewValue)
                {
                    // Edit mode can be set from a two-way binding as well as from code; both paths
                    // enter and leave through here.
                    element.EnterEditing();
                }
                else
                {
                    element.LeaveEditMode();
                }
            }
        }

        /// <summary>
        ///     Gets called when the textbox (during editmode) lost the focus.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event data.</param>
        private void TextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            // Losing logical focus cancels, while losing keyboard focus commits; which one wins
            // depends on which event arrives first, because whichever runs first sets IsEditMode
            // to false and detaches both handlers.
            CancelEditing();
        }

        /// <summary>
        ///     Called when [text box on lost focus].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="keyboardFocusChangedEventArgs">The <see cref="KeyboardFocusChangedEventArgs" /> instance containing the event data.</param>
        private void TextBoxOnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs keyboardFocusChangedEventArgs)
        {
            CommitEditing();
        }

        /// <summary>
        ///     Occurs when the textblock control is left edit mode.
        /// </summary>
        public event RoutedEventHandler LeftEditMode
        {
            add => AddHandler(LeftEditModeEvent, value);
            remove => RemoveHandler(LeftEditModeEvent, value);
        }
    }
}
