/*
 * Clamp instruction item with a nullable value and get-only range bounds.
 */
#nullable enable

using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CollectionClamp
{
	public interface IControlDataItemCollectionClampViewModel : IControlDataRepositoryItem<IControlDataCollectionClampRw>
	{
		/// <summary>
		/// Nullable, so an item can carry no value; the two range members give the bounds exposed
		/// beside it.
		/// </summary>
		ushort? Value { get; set; }
		CollectionClampInstruction Instruction { get; }
		ushort ValueRangeMinimum { get; }
		ushort ValueRangeMaximum { get; }
	}
}
