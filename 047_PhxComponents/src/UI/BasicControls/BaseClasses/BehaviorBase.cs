using System.Windows;
using Microsoft.Xaml.Behaviors;

namespace Phx.Components.UI.BasicControls.BaseClasses
{
	/// <summary>
	/// Base of the behaviors whose work needs their element in the visual tree: once the element is
	/// loaded, <see cref="Initialize"/> runs once and <see cref="AttachEvents"/> hooks the element's
	/// events; when it is unloaded or the behavior is detached, <see cref="DetachEvents"/> unhooks them.
	/// </summary>
	public abstract class BehaviorBase<T> : Behavior<T> where T : FrameworkElement
	{
		private bool isInitialized;
		private bool isAttached;

		/// <summary>Runs once, the first time the element is loaded.</summary>
		public virtual void Initialize()
		{
		}

		/// <summary>Hooks the element's events.</summary>
		public virtual void AttachEvents()
		{
		}

		/// <summary>Unhooks what <see cref="AttachEvents"/> hooked.</summary>
		public virtual void DetachEvents()
		{
		}

		protected override void OnAttached()
		{
			base.OnAttached();
			AssociatedObject.Loaded += OnAssociatedObjectLoaded;
			AssociatedObject.Unloaded += OnAssociatedObjectUnloaded;
			if (AssociatedObject.IsLoaded)
			{
				Setup();
			}
		}

		protected override void OnDetaching()
		{
			AssociatedObject.Loaded -= OnAssociatedObjectLoaded;
			AssociatedObject.Unloaded -= OnAssociatedObjectUnloaded;
			Cleanup();
			base.OnDetaching();
		}

		private void OnAssociatedObjectLoaded(object sender, RoutedEventArgs e) => Setup();

		private void OnAssociatedObjectUnloaded(object sender, RoutedEventArgs e) => Cleanup();

		private void Setup()
		{
			if (!isInitialized)
			{
				isInitialized = true;
				Initialize();
			}

			if (!isAttached)
			{
				isAttached = true;
				AttachEvents();
			}
		}

		private void Cleanup()
		{
			if (isAttached)
			{
				isAttached = false;
				DetachEvents();
			}
		}
	}
}
