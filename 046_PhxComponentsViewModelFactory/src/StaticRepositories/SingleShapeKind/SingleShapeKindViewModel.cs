/*
 * Builds one item per SingleShapeKind member from the pattern tables namespace, in ascending value
 * order, and gives the repository no DisplayName.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.SingleShapeKind;

public class SingleShapeKindViewModel : StaticRepository<ISingleShapeKindItemViewModel, Data.PatternData.Tables.SingleShapeKind>
	, ISingleShapeKindViewModel
{
	public SingleShapeKindViewModel()
	{
		InternalItems = [];

		foreach (Phx.Components.Data.PatternData.Tables.SingleShapeKind item in System.Enum.GetValues(typeof(Phx.Components.Data.PatternData.Tables.SingleShapeKind)))
		{
			InternalItems.Add(CreateNewItem(item));
		}
	}

	/// <summary>
	/// Each member gets its own new SingleShapeKindItemViewModel, built from the value alone.
	/// </summary>
	internal sealed override ISingleShapeKindItemViewModel CreateNewItem(Phx.Components.Data.PatternData.Tables.SingleShapeKind value)
	{
		return new SingleShapeKindItemViewModel(value);
	}

	protected override void SetBaseInformation()
	{
	}
}
