using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Ink;
using System.Windows;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;

namespace Phx.Components.UI
{
	/// <summary>
	/// Interface for view VMs appearing in the MDI area.
	/// </summary>
	public interface IDocumentWindowViewModelBase : INotifyPropertyChanged
	{
		/// <summary>
		/// Gets the unique serialization identifier.
		/// </summary>
		/// <value>The serialization identifier.</value>
		Guid SerializationId { get; }

		/// <summary>
		/// Gets or sets a value indicating whether this instance can close.
		/// </summary>
		/// <value><c>true</c> if this instance can close; otherwise, <c>false</c>.</value>
		bool CanClose { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this instance is active.
		/// </summary>
		/// <value><c>true</c> if this instance is active; otherwise, <c>false</c>.</value>
		bool IsActive { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this instance is open.
		/// </summary>
		/// <value><c>true</c> if this instance is open; otherwise, <c>false</c>.</value>
		bool IsOpen { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this instance is read only.
		/// </summary>
		/// <value><c>true</c> if this instance is read only; otherwise, <c>false</c>.</value>
		bool IsReadOnly { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this instance is selected.
		/// </summary>
		/// <value><c>true</c> if this instance is selected; otherwise, <c>false</c>.</value>
		bool IsSelected { get; set; }

		/// <summary>
		/// Gets or sets the title.
		/// </summary>
		/// <value>The title.</value>
		string Title { get; set; }

		/// <summary>
		/// Gets the open view parameter.
		/// </summary>
		/// <value>The open view parameter.</value>
		OpenViewParameterBase OpenViewParameter { get; }

		/// <summary>
		/// Gets the icon size 16.
		/// </summary>
		/// <value>The icon size 16.</value>
		string Icon16 { get; }

		/// <summary>
		/// Raised when the view is closing.
		/// </summary>
		event EventHandler OnWindowsClosing;

		/// <summary>
		/// Gets the inner tool window view models. These are the tool window which should be displayed since
		/// this document is selected.
		/// </summary>
		/// <value>The inner tool window view models.</value>
		IEnumerable<ApplicationService.Services.IToolWindowViewModel> InnerToolWindowViewModels { get; }
	}
}
