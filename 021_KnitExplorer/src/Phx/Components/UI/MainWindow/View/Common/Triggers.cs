/*
 * Lets a Triggers list be assigned to an element through the Triggers attached property. When the
 * value changes, its items are copied into the element's own Interaction trigger collection.
 */
using System.Windows;
using System.Windows.Media.TextFormatting;
using Microsoft.Xaml.Behaviors;
using ActiproSoftware.Windows.Controls;
using ActiproSoftware.Windows.Controls.Docking;
using Phx.Components.UI.ApplicationService.Services;

namespace Phx.Components.UI.MainWindow.View.Common
{
	public class Triggers : System.Collections.ObjectModel.Collection<Microsoft.Xaml.Behaviors.TriggerBase>
	{
		public Triggers()
		{
		}
	}

	public static class InteractionTriggerHelper
	{
		public static readonly DependencyProperty TriggersProperty = DependencyProperty.RegisterAttached(
			"Triggers",
			typeof(Triggers),
			typeof(InteractionTriggerHelper),
			new UIPropertyMetadata(null, OnPropertyTriggersChanged));

		public static Triggers GetTriggers(DependencyObject obj)
		{
			return (Triggers)obj.GetValue(TriggersProperty);
		}

		public static void SetTriggers(DependencyObject obj, Triggers value)
		{
			obj.SetValue(TriggersProperty, value);
		}

		private static void OnPropertyTriggersChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Adds the new list's items first and only then removes the old list's items from the
			// element's Interaction collection. An item present in both lists therefore ends up
			// removed.
			Microsoft.Xaml.Behaviors.TriggerCollection triggerCollection = Interaction.GetTriggers(d);

			var newValue = e.NewValue as Triggers;
			if (newValue != null)
			{
				foreach (var item in newValue)
				{
					triggerCollection.Add(item);
				}
			}

			var oldValue = e.OldValue as Triggers;
			if (oldValue != null)
			{
				foreach (var item in oldValue)
				{
					triggerCollection.Remove(item);
				}
			}
		}
	}
}
