using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;


namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.SystemFunction
{
	#region Interface

	#endregion

	/// <summary>
	/// System function control data repository ViewModel class.
	/// </summary>
	/// <seealso cref="ControlDataRepository{TDataViewModel, TData}"/>
	/// <seealso cref="IControlDataSystemFunctionViewModel"/>
	public class ControlDataSystemFunctionViewModel : ControlDataRepository<IControlDataItemSystemFunctionViewModel, IControlDataSystemFunctionRw>, IControlDataSystemFunctionViewModel
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ControlDataSystemFunctionViewModel"/> class.
		/// </summary>
		public ControlDataSystemFunctionViewModel()
		{
			// Called once per repository instance, before any items are requested.
			SetBaseInformation();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Creates a new <see cref="IControlDataSystemFunctionRw"/> object and creates a new <see cref="IControlDataItemRepositoryItem{ControlDataSystemFunction}"/> object with the instance and returns it.
		/// </summary>
		/// <param name="cdItem">The control data item.</param>
		/// <returns>
		/// The newly created <see cref="IControlDataItemRepositoryItem{ControlDataSystemFunction}"/> object.
		/// </returns>
		public override IControlDataItemSystemFunctionViewModel CreateNewItem(IControlDataSystemFunctionRw cdItem)
		{
			return new ControlDataItemSystemFunctionViewModel(cdItem);
		}

		/// <summary>
		/// Creates new <see cref="IControlDataSystemFunctionRw"/> items to have a collection of items that can be edited.
		/// </summary>
		/// <returns>
		/// A collection of items that can be edited.
		/// </returns>
		public override IEnumerable<IControlDataItemSystemFunctionViewModel> CreateNewEditableItems()
		{
			// The enum is enumerated in declaration order, so the editable list follows that order
			// rather than the order of the cases below.
			var systemFunctionKinds = Enum.GetValues(typeof(SystemFunctionKind)).Cast<SystemFunctionKind>().ToList();

			// Only the editable system functions are taken to the list.
			foreach (var systemFunctionKind in systemFunctionKinds)
			{
				// BindingThread and MotifThread have no case, so they are never offered for
				// editing even though they have labels and icons; any other kind not listed is
				// skipped as well.
				switch (systemFunctionKind)
				{
					case SystemFunctionKind.HoldFrontDeep:
					case SystemFunctionKind.HoldRearDeep:
					case SystemFunctionKind.HoldFrontAndRearDeep:
					case SystemFunctionKind.SplitStitchFront:
					case SystemFunctionKind.SplitStitchRear:
					case SystemFunctionKind.SplitStitchFrontAndRear:
					case SystemFunctionKind.NkfFront:
					case SystemFunctionKind.NkfRear:
					case SystemFunctionKind.NkfFrontAndRear:
					case SystemFunctionKind.DevoreeOneSystemFront:
					case SystemFunctionKind.DevoreeOneSystemRear:
					case SystemFunctionKind.DevoreeOneSystemFrontAndRear:
					case SystemFunctionKind.FlexPlyFrontAndRear:
						// Each kind gets its own data instance from the container, so the items do
						// not share state as long as the registration is not a singleton.
						IControlDataSystemFunctionRw newItem = DependencyInjectionFactory.GetInstance<IControlDataSystemFunctionRw>();
						newItem.SetSystemFunction(systemFunctionKind);
						// The iterator is lazy: a new data object and ViewModel are created each
						// time the sequence is enumerated again.
						yield return CreateNewItem(newItem);
						break;
				}
			}
		}
		#endregion
	}
}
