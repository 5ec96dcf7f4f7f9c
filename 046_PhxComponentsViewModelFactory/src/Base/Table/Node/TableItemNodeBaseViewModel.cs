/*
 * Base for table item node view models, holding the parent table view model and the data node. It
 * translates the node's description, resolves the node's single pattern through the project's
 * pattern collection, and marks the node as main or sub by its single pattern key.
 */
using System;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Translation;

namespace Phx.Components.ViewModelFactory.Base.Table.Node;

public abstract class TableItemNodeBaseViewModel<TParentViewModel, TDataNode> : RepositoryBindingBase, ITableItemNodeBaseViewModel<TDataNode>
	where TParentViewModel : TableRefBaseViewModel
	where TDataNode : ITableItemRefNodeBase
{
	protected TableItemNodeBaseViewModel(TParentViewModel parentViewModel, TDataNode node)
	{
		ParentViewModel = parentViewModel;
		NodeItem = node;
	}

	public abstract override void Cleanup();

	public string Description
	{
		get => TranslationManager.GetTextByGID(NodeItem.Description);
		set
		{
			// The comparison uses the translated text, while the value itself is stored in the
			// node's Description.
			if (Description != value)
			{
				TransactionManagerHelper.UseTransaction(TransactionId.TABLE_ITEM_CHANGE_DESCRIPTION, () => NodeItem.Description = value);
			}
		}
	}

	public override void ChangeLanguage()
	{
		OnPropertyChanged(() => Description);
		OnPropertyChanged(() => Translation);
	}

	private TParentViewModel ParentViewModel { get; }
	public TDataNode NodeItem { get; }

	public ISinglePatternDataViewModel SinglePatternDataViewModel
	{
		get
		{
			// Returns null when the project has no pattern collection or when the node finds no
			// single pattern.
			if (ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel is not null)
			{
				var singlePattern = NodeItem.FindSinglePattern();
				return singlePattern is null
					? null
					: ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel?.GetSinglePatternViewModel(singlePattern);
			}

			return null;
		}
	}

	public IPatternProjectDataViewModel PatternProjectDataViewModel => ParentViewModel.PatternProjectDataViewModel;

	public Key16 SinglePatternKey => NodeItem.SinglePatternKey;

	public bool IsSubNode => !IsMainNode;

	/// <summary>
	/// An empty single pattern key marks a main node; any other key makes it a sub node.
	/// </summary>
	public bool IsMainNode => SinglePatternKey.Equals(Key16.Empty);
}
