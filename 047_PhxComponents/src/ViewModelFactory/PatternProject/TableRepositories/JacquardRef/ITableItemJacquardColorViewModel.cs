using System;
using System.ComponentModel;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.JacquardRef
{
	/// <summary>
	/// Interface for jacquard color table item view model.
	/// </summary>
	public interface ITableItemJacquardColorViewModel : INotifyPropertyChanged
	{
		/// <summary>
		/// Event that indicates that the item property was changed.
		/// </summary>
		public event EventHandler<EventArgs<JacquardColorItemRefProperties>>? ItemChanged;

		/// <summary>
		/// Gets or sets the ColorKey.
		/// </summary>
		public Key16 ColorKey { get; set; }

		/// <summary>
		/// Gets or sets the IsColorAddedByUser.
		/// </summary>
		public bool IsColorAddedByUser { get; set; }

		/// <summary>
		/// Gets or sets the SortIndexSequence1.
		/// </summary>
		public int SortIndexSequence1 { get; set; }

		/// <summary>
		/// Gets or sets the SortIndexSequence2.
		/// </summary>
		public int SortIndexSequence2 { get; set; }

		/// <summary>
		/// Gets or sets the StitchLengthFrontKey.
		/// </summary>
		public Key16 StitchLengthFrontKey { get; set; }

		/// <summary>
		/// Gets or sets the StitchLengthRearKey.
		/// </summary>
		public Key16 StitchLengthRearKey { get; set; }

		/// <summary>
		/// Gets the data item.
		/// </summary>
		public IJacquardColorItemRef DataItem { get; }

		/// <summary>
		/// Gets the color item view model.
		/// </summary>
		public ITableItemColorViewModel ColorItemViewModel { get; }

		/// <summary>
		/// Gets a value indicating whether this instance is relief.
		/// </summary>
		public bool IsRelief { get; }
	}
}
