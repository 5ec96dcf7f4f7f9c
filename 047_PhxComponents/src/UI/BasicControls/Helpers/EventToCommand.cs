/*
 * Runs an ICommand when a behaviors trigger fires on the attached object, and can keep that
 * element's IsEnabled in step with the command's CanExecute. All of these lead to
 * EnableDisableElement: changing Command, CommandParameter or the toggle flag, attaching, and
 * every CanExecuteChanged raised by the current command. Invoke checks that the element is enabled
 * and picks the parameter. It then asks CanExecute before calling Execute, and can mark the routed
 * event handled.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace Phx.Components.UI.BasicControls.Helpers {
    public class EventToCommand : TriggerAction<DependencyObject> {
        #region Data

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(EventToCommand),
                new PropertyMetadata(null, (s, e) => {
                    // Re-evaluates the enabled state when the parameter changes, but only once
                    // attached, because before that there is no element to update.
                    var element = s as EventToCommand;
                    if (element?.AssociatedObject == null) {
                        return;
                    }

                    element.EnableDisableElement();
                }));

        /// <summary>
        /// The change callback moves the CanExecuteChanged subscription from the old command to the
        /// new one.
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(EventToCommand),
                new PropertyMetadata(null,
                    (s, e) => { OnCommandChanged(s as EventToCommand, e); }));

        public static readonly DependencyProperty IsMustToggleIsEnabledProperty =
            DependencyProperty.Register("IsMustToggleIsEnabled", typeof(bool), typeof(EventToCommand),
                new PropertyMetadata(false, (s, e) => {
                    var element = s as EventToCommand;
                    if (element?.AssociatedObject == null) {
                        return;
                    }

                    element.EnableDisableElement();
                }));

        public static readonly DependencyProperty SetEventParameterToHandledProperty =
            DependencyProperty.Register("SetEventParameterToHandled", typeof(bool), typeof(EventToCommand),
                new PropertyMetadata(false));

        /// <summary>
        /// Local override set through CommandParameterValue. While it is non-null it takes
        /// precedence over the bound CommandParameter.
        /// </summary>
        private object commandParameterValue;

        /// <summary>
        /// Null means no override, so IsMustToggleIsEnabledValue falls back to the
        /// IsMustToggleIsEnabled dependency property.
        /// </summary>
        private bool? mustToggleValue;

        #endregion

        #region Properties

        public ICommand Command {
            get { return (ICommand) GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public object CommandParameterValue {
            // Example: with CommandParameter bound to 5 and no override, this returns 5. After
            // CommandParameterValue = 7 it returns 7, and setting the override back to null
            // returns 5 again.
            get { return commandParameterValue ?? CommandParameter; }
            set {
                commandParameterValue = value;
                EnableDisableElement();
            }
        }

        public bool SetEventParameterToHandled {
            get { return (bool) GetValue(SetEventParameterToHandledProperty); }
            set { SetValue(SetEventParameterToHandledProperty, value); }
        }

        public bool IsMustToggleIsEnabled {
            get { return (bool) GetValue(IsMustToggleIsEnabledProperty); }
            set { SetValue(IsMustToggleIsEnabledProperty, value); }
        }

        public bool IsMustToggleIsEnabledValue {
            get { return mustToggleValue ?? IsMustToggleIsEnabled; }
            set {
                mustToggleValue = value;
                EnableDisableElement();
            }
        }

        public bool DoPassEventArgsToCommand { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Passes no event args, so DoPassEventArgsToCommand and SetEventParameterToHandled have no
        /// effect on this call.
        /// </summary>
        public void Invoke() {
            Invoke(null);
        }

        #endregion

        #region Protected Methods

        protected override void Invoke(object parameter) {
            if (AssociatedElementIsDisabled()) {
                return;
            }

            ICommand command = GetCommand();
            object commandParameter = CommandParameterValue;
            // Event args are only a fallback; a non-null explicit parameter always takes
            // precedence.
            if ((commandParameter == null) && DoPassEventArgsToCommand) {
                commandParameter = parameter;
            }

            if ((command != null) && command.CanExecute(commandParameter)) {
                command.Execute(commandParameter);
            }

            // Marks the event handled whether or not the command ran, including when Command is
            // null or CanExecute returned false.
            if (SetEventParameterToHandled && parameter is RoutedEventArgs args) {
                args.Handled = true;
            }
        }

        protected override void OnAttached() {
            base.OnAttached();
            // Applies the enabled state at once, because property callbacks that fired before
            // attachment skipped it.
            EnableDisableElement();
        }

        #endregion

        #region Events, Delegates and Callbacks

        #endregion

        #region Commands

        #endregion

        #region Methods

        private FrameworkElement GetAssociatedObject() {
            return AssociatedObject as FrameworkElement;
        }

        private ICommand GetCommand() {
            return Command;
        }

        private static void OnCommandChanged(EventToCommand element, DependencyPropertyChangedEventArgs e) {
            if (element == null) {
                return;
            }

            // Unsubscribing from the old command keeps a replaced command from still driving this
            // element's IsEnabled.
            if (e.OldValue != null) {
                ((ICommand) e.OldValue).CanExecuteChanged -= element.OnCommandCanExecuteChanged;
            }

            if (e.NewValue is ICommand command) {
                command.CanExecuteChanged += element.OnCommandCanExecuteChanged;
            }

            element.EnableDisableElement();
        }

        private bool AssociatedElementIsDisabled() {
            FrameworkElement element = GetAssociatedObject();
            // Not being attached counts as disabled. An attached object that is not a
            // FrameworkElement counts as enabled, since there is no IsEnabled to read.
            return (AssociatedObject == null) || ((element != null) && !element.IsEnabled);
        }

        private void EnableDisableElement() {
            FrameworkElement element = GetAssociatedObject();

            if (element == null) {
                return;
            }

            ICommand command = GetCommand();

            // Writes IsEnabled only while toggling is on and a command exists. Turning toggling
            // off leaves IsEnabled at whatever value was last written.
            if (IsMustToggleIsEnabledValue && (command != null)) {
                element.IsEnabled = command.CanExecute(CommandParameterValue);
            }
        }

        private void OnCommandCanExecuteChanged(object sender, EventArgs e) {
            EnableDisableElement();
        }

        #endregion
    }
}
