namespace Phx.Components.UI.BasicControls.BaseClasses
{
	using System;
	using System.Windows;

	/// <summary>
	/// Base window of the small editor popups that open beside the mouse (dimension, offset,
	/// background editors). With <see cref="AlwaysShowHeight"/> the popup is moved up when its
	/// lower part would leave the screen.
	/// </summary>
	public class PopupBase : Window
	{
		public static readonly DependencyProperty AlwaysShowHeightProperty =
			DependencyProperty.Register(nameof(AlwaysShowHeight), typeof(bool), typeof(PopupBase), new PropertyMetadata(false));

		public PopupBase()
		{
			this.ShowInTaskbar = false;
			this.WindowStyle = WindowStyle.ToolWindow;
		}

		/// <summary>
		/// Whether the whole height of the popup is kept on the screen when it opens.
		/// </summary>
		public bool AlwaysShowHeight
		{
			get => (bool)this.GetValue(AlwaysShowHeightProperty);
			set => this.SetValue(AlwaysShowHeightProperty, value);
		}

		/// <summary>
		/// The view model taken from the DataContext by <see cref="InitViewModel"/>.
		/// </summary>
		public ViewModelBase ViewModel { get; private set; }

		/// <summary>
		/// Takes the DataContext as view model; the popup controllers call it after setting the
		/// DataContext, before showing the popup.
		/// </summary>
		public void InitViewModel()
		{
			this.ViewModel = this.DataContext as ViewModelBase;
		}

		/// <summary>
		/// Cleans the view model up and detaches from it; the popup controllers call it before
		/// closing the popup.
		/// </summary>
		public void CleanupViewModel()
		{
			this.ViewModel?.Cleanup();
			this.ViewModel = null;
		}

		protected override void OnContentRendered(EventArgs e)
		{
			base.OnContentRendered(e);

			var bottom = SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight;
			if (this.AlwaysShowHeight && this.Top + this.ActualHeight > bottom)
			{
				this.Top = Math.Max(SystemParameters.VirtualScreenTop, bottom - this.ActualHeight);
			}
		}
	}
}
