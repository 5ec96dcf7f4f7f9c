/*
 * Default needle-action repository item with two NeedleActionIds properties, plus comparison and
 * mouse-over highlight members that do no work.
 */
using Phx.Components.UI.BasicControls;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories;
using Phx.Components.ViewModelFactory.StaticRepositories.NeedleAction;

namespace Phx.Components.ViewModelFactory.DefaultItems;

public class DefaultNeedleActionItemViewModel : DefaultStaticRepositoryItemViewModel, INeedleActionItemViewModel
{
	#region INeedleActionItemViewModel Members

	/// <summary>
	/// NeedleActionIds and Value are separate auto-properties of the same type, so writing one does
	/// not change the other.
	/// </summary>
	public NeedleActionIds NeedleActionIds
	{
		get;
		set;
	}

	#endregion

	#region IComparable<IKnittingActionViewModelBase> Members

	/// <summary>
	/// Always 0, so all items compare equal.
	/// </summary>
	public int CompareTo(IKnittingActionViewModelBase other)
	{
		return 0;
	}

	#endregion

	#region IHighlightMouseOverInformation Members

	public bool HasHighlightMouseOver
	{
		get;
		set;
	}

	public void SetHighlightMouseOver(bool value)
	{
	}

	public NeedleActionIds Value
	{
		get;
		set;
	}

	#endregion
}
