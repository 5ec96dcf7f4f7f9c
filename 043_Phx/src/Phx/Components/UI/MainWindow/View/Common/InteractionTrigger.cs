/*
 * Lets a list of behavior triggers be assigned in one attached property value and copies them into
 * the element's own Interaction trigger collection.
 */
using System.Collections.ObjectModel;
using System.Windows;
using Microsoft.Xaml.Behaviors;
using TriggerBase = Microsoft.Xaml.Behaviors.TriggerBase;

namespace Phx.Components.UI.MainWindow.View.Common
{
    public class Triggers : Collection<TriggerBase>
    {
    }

    public static class InteractionTriggerHelper
    {
        /// <summary>
        /// The attached property defaults to null, and every change of its value runs
        /// OnPropertyTriggersChanged.
        /// </summary>
        public static readonly DependencyProperty TriggersProperty = DependencyProperty.RegisterAttached("Triggers", typeof(Triggers), typeof(InteractionTriggerHelper), new UIPropertyMetadata(null, OnPropertyTriggersChanged));

        public static Triggers GetTriggers(DependencyObject obj) => (Triggers)obj.GetValue(TriggersProperty);

        public static void SetTriggers(DependencyObject obj, Triggers value) => obj.SetValue(TriggersProperty, value);

        /// <summary>
        /// Adds each trigger of the new collection, then removes each trigger of the old one; a
        /// null side is skipped. Triggers added to or removed from a collection after it was
        /// assigned are not mirrored.
        /// </summary>
        private static void OnPropertyTriggersChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var triggerBases = Interaction.GetTriggers(d);
            if (e.NewValue is Triggers newValue)
            {
                foreach (var value in newValue)
                {
                    triggerBases.Add(value);
                }
            }

            if (e.OldValue is Triggers oldValue)
            {
                foreach (var value in oldValue)
                {
                    triggerBases.Remove(value);
                }
            }
        }
    }
}
