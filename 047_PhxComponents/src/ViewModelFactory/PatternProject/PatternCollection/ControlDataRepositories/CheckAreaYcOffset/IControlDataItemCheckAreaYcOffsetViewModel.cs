/*
 * Repository item that also implements IControlDataCheckAreaYcOffsetRw itself. It holds offset
 * entries in an observable Values list that is edited through Add and Remove, and it exposes a
 * selector entry.
 */
using System.Collections.ObjectModel;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;

#nullable enable

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CheckAreaYcOffset
{
	public interface IControlDataItemCheckAreaYcOffsetViewModel : IControlDataRepositoryItem<IControlDataCheckAreaYcOffsetRw>, IControlDataCheckAreaYcOffsetRw
	{
		ObservableCollection<ICheckAreaYcOffsetDataViewModel> Values { get; }

		void Add(ICheckAreaYcOffsetDataViewModel checkAreaYcOffsetData);

		/// <summary>
		/// Remove returns a bool result, while Add returns nothing.
		/// </summary>
		bool Remove(ICheckAreaYcOffsetDataViewModel checkAreaYcOffsetData);

		bool IsSelector { get; }

		ICheckAreaYcOffsetDataViewModel SelectorValue { get; }
	}
}
