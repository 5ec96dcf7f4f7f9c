using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using System.Collections.Generic;


namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.SeparateKnitAndTransfer
{
	#region Interface

	#endregion

	/// <summary>
	/// Separate knit and transfer control data repository ViewModel class.
	/// </summary>
	/// <seealso cref="ControlDataRepository{TDataViewModel, TData}"/>
	/// <seealso cref="IControlDataSeparateKnitAndTransferViewModel"/>
	public class ControlDataSeparateKnitAndTransferViewModel : ControlDataRepository<IControlDataItemSeparateKnitAndTransferViewModel, IControlDataSeparateKnitAndTransferRw>, IControlDataSeparateKnitAndTransferViewModel
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ControlDataSeparateKnitAndTransferViewModel"/> class.
		/// </summary>
		public ControlDataSeparateKnitAndTransferViewModel()
		{
			// Called once on construction, before items are requested.
			SetBaseInformation();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Creates a new <see cref="IControlDataSeparateKnitAndTransferRw"/> object and creates a new <see cref="IControlDataItemRepositoryItem{IControlDataSeparateKnitAndTransfer}"/> object with the instance and returns it.
		/// </summary>
		/// <param name="cdItem">The control data item.</param>
		/// <returns>
		/// The newly created <see cref="IControlDataItemRepositoryItem{IControlDataSeparateKnitAndTransfer}"/> object.
		/// </returns>
		public override IControlDataItemSeparateKnitAndTransferViewModel CreateNewItem(IControlDataSeparateKnitAndTransferRw cdItem)
		{
			return new ControlDataItemSeparateKnitAndTransferViewModel(cdItem);
		}

		/// <summary>
		/// Creates new <see cref="IControlDataSeparateKnitAndTransferRw"/> items to have a collection of items that can be edited.
		/// </summary>
		/// <returns>
		/// A collection of items that can be edited.
		/// </returns>
		public override IEnumerable<IControlDataItemSeparateKnitAndTransferViewModel> CreateNewEditableItems()
		{
			// Only a single editable item is offered, the separation switched on; false is never
			// offered as a choice.
			IControlDataSeparateKnitAndTransferRw newItem = DependencyInjectionFactory.GetInstance<IControlDataSeparateKnitAndTransferRw>();
			newItem.SetIsSeparation(true);
			// Unlike the other repositories this builds a list right away, so every call creates a
			// new data instance and ViewModel immediately instead of when the sequence is
			// enumerated.
			return new List<IControlDataItemSeparateKnitAndTransferViewModel> { CreateNewItem(newItem) };
		}
		#endregion
	}
}
