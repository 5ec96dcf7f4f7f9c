namespace Phx.Components.UI.BasicControls.BaseClasses
{
	using System;
	using System.ComponentModel;
	using System.Linq.Expressions;
	using System.Runtime.CompilerServices;
	using System.Windows.Threading;
	using Phx.Components.Data;
	using Phx.Components.Infrastructure;
	using Phx.Translation;

	/// <summary>
	/// Base of the bindable classes: raises PropertyChanged by name, by the calling member's name or
	/// by a property expression such as () => this.Label, and gives the translated texts of the
	/// current language. When a UI dispatcher is set and the caller is on another thread, the event
	/// is marshalled synchronously to the UI thread; otherwise it is raised on the calling thread.
	/// </summary>
	public abstract class BindingBase : INotifyPropertyChanged
	{
		/// <summary>
		/// Raised whenever a property value changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// The translated texts of the current language; raising a change for it makes the
		/// bindings re-read their texts.
		/// </summary>
		public TranslationDictionary Translation
		{
			get { return TranslationManager.Translation; }
		}

		/// <summary>
		/// The data the program's processes share (option and tool settings), from the dependency
		/// injection factory.
		/// </summary>
		public IInterProcessData InterProcessData => DependencyInjectionFactory.GetInstance<IInterProcessData>();

		/// <summary>
		/// Raises PropertyChanged for the named property; an empty name means all properties.
		/// </summary>
		/// <param name="propertyName">Name of the changed property</param>
		protected virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler == null)
			{
				return;
			}
			Dispatcher dispatcher = ApplicationSettings.UIDispatcher;
			if (dispatcher == null || dispatcher.CheckAccess())
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
			else
			{
				dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => handler(this, new PropertyChangedEventArgs(propertyName))));
			}
		}

		/// <summary>
		/// Raises PropertyChanged for all properties (an empty name), so bindings re-read every value.
		/// </summary>
		protected virtual void OnAllPropertiesChanged()
		{
			this.OnPropertyChanged(string.Empty);
		}

		/// <summary>
		/// Raises PropertyChanged for the calling property (or the one named).
		/// </summary>
		/// <param name="propertyName">Name of the changed property, by default the caller's</param>
		protected void OnAutoPropertyChanged([CallerMemberName] string propertyName = "")
		{
			this.OnPropertyChanged(propertyName);
		}

		/// <summary>
		/// Raises PropertyChanged for the property the expression reads, e.g. () => this.Label.
		/// </summary>
		/// <param name="propertyExpression">A plain member access of the changed property</param>
		protected void OnPropertyChanged<TResult>(Expression<Func<TResult>> propertyExpression)
		{
			this.OnPropertyChanged(((MemberExpression)propertyExpression.Body).Member.Name);
		}
	}
}
