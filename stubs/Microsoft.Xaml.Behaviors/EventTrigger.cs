// Stand-in for Microsoft.Xaml.Behaviors.EventTrigger: fires its actions when the named event of the
// element it is attached to is raised.
using System;
using System.Reflection;
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    public class EventTrigger : TriggerBase<DependencyObject>
    {
        /// <summary>
        /// This property has no change callback, so an EventName set after attaching takes effect
        /// only at the next attach. The library moves its handler to the new event at once.
        /// </summary>
        public static readonly DependencyProperty EventNameProperty =
            DependencyProperty.Register(nameof(EventName), typeof(string), typeof(EventTrigger), new PropertyMetadata("Loaded"));

        private EventInfo hookedEvent;
        private Delegate handler;

        public EventTrigger()
        {
        }

        public EventTrigger(string eventName)
        {
            EventName = eventName;
        }

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        protected virtual void OnEvent(EventArgs eventArgs)
        {
            InvokeActions(eventArgs);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            var source = AssociatedObject;
            hookedEvent = source.GetType().GetEvent(EventName);
            if (hookedEvent == null)
                throw new ArgumentException($"{source.GetType().Name} has no event {EventName}.");
            var raise = typeof(EventTrigger).GetMethod(nameof(OnSourceEvent), BindingFlags.NonPublic | BindingFlags.Instance);
            handler = Delegate.CreateDelegate(hookedEvent.EventHandlerType, this, raise);
            hookedEvent.AddEventHandler(source, handler);
        }

        protected override void OnDetaching()
        {
            if (hookedEvent != null && AssociatedObject != null) hookedEvent.RemoveEventHandler(AssociatedObject, handler);
            hookedEvent = null;
            handler = null;
            base.OnDetaching();
        }

        private void OnSourceEvent(object sender, EventArgs eventArgs) => OnEvent(eventArgs);
    }
}
