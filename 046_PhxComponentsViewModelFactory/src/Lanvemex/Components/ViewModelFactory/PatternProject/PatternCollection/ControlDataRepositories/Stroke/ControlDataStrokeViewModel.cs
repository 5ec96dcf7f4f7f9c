using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using System;
using System.Collections.Generic;


namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Stroke
{
	#region Interface

	#endregion

	/// <summary>
	/// Stroke control data repository ViewModel class.
	/// </summary>
	/// <seealso cref="ControlDataRepository{TDataViewModel, TData}"/>
	/// <seealso cref="IControlDataStrokeViewModel"/>
	public class ControlDataStrokeViewModel : ControlDataRepository<IControlDataItemStrokeViewModel, IControlDataStrokeRw>, IControlDataStrokeViewModel
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ControlDataStrokeViewModel"/> class.
		/// </summary>
		public ControlDataStrokeViewModel()
		{
			// Called once when the repository is built, before any items are created.
			SetBaseInformation();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Creates a new <see cref="IControlDataStrokeRw"/> object and creates a new <see cref="IControlDataItemRepositoryItem{IControlDataStroke}"/> object with the instance and returns it.
		/// </summary>
		/// <param name="cdItem">The control data item.</param>
		/// <returns>
		/// The newly created <see cref="IControlDataItemRepositoryItem{IControlDataStroke}"/> object.
		/// </returns>
		public override IControlDataItemStrokeViewModel CreateNewItem(IControlDataStrokeRw cdItem)
		{
			return new ControlDataItemStrokeViewModel(cdItem);
		}

		/// <summary>
		/// Creates new <see cref="IControlDataStrokeRw"/> items to have a collection of items that can be edited.
		/// </summary>
		/// <returns>
		/// A collection of items that can be edited.
		/// </returns>
		public override IEnumerable<IControlDataItemStrokeViewModel> CreateNewEditableItems()
		{
			// Every Stroke enum value becomes an editable item in declaration order, so a new enum
			// member is offered automatically but needs cases in the item ViewModel to get a label
			// and an icon.
			foreach (var stroke in (IControlDataEnums.Stroke[])Enum.GetValues(typeof(IControlDataEnums.Stroke)))
			{
				// Each stroke gets a new data instance from the container before its value is set.
				IControlDataStrokeRw newItem = DependencyInjectionFactory.GetInstance<IControlDataStrokeRw>();
				newItem.SetStrokeInstruction(stroke);
				// The sequence is lazy: enumerating it again creates new data objects and
				// ViewModels.
				yield return CreateNewItem(newItem);
			}
		}
		#endregion
	}
}
