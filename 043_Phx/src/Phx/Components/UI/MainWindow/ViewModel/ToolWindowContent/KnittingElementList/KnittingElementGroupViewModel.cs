/*
 * Wraps one knitting action folder as a selectable group in the knitting element list. The group
 * raises change notifications for its icon and selection, and derives its visibility and its count
 * of non-jacquard items from the folder's Elements collection. Both constructors subscribe to that
 * collection, so every add or remove re-raises IsVisible and ItemsCountWithoutJacquardSymbol.
 * SortIndex comes from the repository link or directory sort description when the folder has one;
 * otherwise it is the number given to the constructor. Cleanup removes the subscription and clears
 * the folder reference, so the derived properties can only be read before Cleanup.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using Phx.Components.Data;
using Phx.Components.Data.Repository;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Folder;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.KnittingElementList;

public class KnittingElementGroupViewModel : BindingBase, ICleanup
{
	private bool isSelected;

	/// <summary>
	/// Fallback used by SortIndex when the folder is neither a repository link nor a repository
	/// directory; the one-argument constructor leaves it at 0.
	/// </summary>
	private readonly short sortIndex;

	private string iconResource = string.Empty;

	public bool IsAlwaysVisible { get; set; }

	public string IconResource
	{
		get
		{
			return iconResource;
		}
		set
		{
			if (IconResource != value)
			{
				iconResource = value;
				OnAutoPropertyChanged("IconResource");
			}
		}
	}

	public bool IsAllItemsFolder { get; set; }

	public bool IsSelected
	{
		get
		{
			return isSelected;
		}
		set
		{
			if (IsSelected != value)
			{
				isSelected = value;
				OnAutoPropertyChanged("IsSelected");
			}
		}
	}

	/// <summary>
	/// An empty folder stays visible only when IsAlwaysVisible is set.
	/// </summary>
	public bool IsVisible => IsAlwaysVisible || KnittingActionFolderViewModel.Elements.Count > 0;

	public short SortIndex
	{
		get
		{
			// The link test runs first, so a folder implementing both interfaces is sorted by its
			// link's description.
			if (KnittingActionFolderViewModel is IKnittingActionRepositoryLinkFolderViewModel knittingActionRepositoryLinkFolderViewModel)
			{
				return knittingActionRepositoryLinkFolderViewModel.RepositoryLink.SortDescription.SortIndex();
			}
			if (KnittingActionFolderViewModel is IKnittingActionRepositoryFolderViewModel knittingActionRepositoryFolderViewModel)
			{
				return knittingActionRepositoryFolderViewModel.RepositoryDirectory.SortDescription.SortIndex();
			}
			return sortIndex;
		}
	}

	public IKnittingActionFolderViewModel KnittingActionFolderViewModel { get; private set; }

	/// <summary>
	/// Elements whose IsJacquardSymbol is true are left out of this count.
	/// </summary>
	public int ItemsCountWithoutJacquardSymbol => KnittingActionFolderViewModel.Elements.Count((IKnittingActionViewModelBase x) => !x.IsJacquardSymbol);

	internal SortPropertyType? SortDescriptionProperty { get; set; }

	internal ListSortDirection? SortDirection { get; set; }

	public KnittingElementGroupViewModel(IKnittingActionFolderViewModel knittingActionFolderViewModel, int sortIndex)
	{
		KnittingActionFolderViewModel = knittingActionFolderViewModel;
		KnittingActionFolderViewModel.Elements.AddCollectionChanged(OnElementsChanged);
		// The cast to short truncates out-of-range values, for example 70000 becomes 4464.
		this.sortIndex = (short)sortIndex;
	}

	public KnittingElementGroupViewModel(IKnittingActionFolderViewModel knittingActionFolderViewModel)
	{
		KnittingActionFolderViewModel = knittingActionFolderViewModel;
		KnittingActionFolderViewModel.Elements.AddCollectionChanged(OnElementsChanged);
	}

	/// <summary>
	/// SortIndex has no setter and raises nothing by itself, so callers use this after a sort
	/// description changes to make bound views re-read it.
	/// </summary>
	public void UpdateSortIndex()
	{
		OnPropertyChanged<short>(() => SortIndex);
	}

	public void Cleanup()
	{
		KnittingActionFolderViewModel.Elements.RemoveCollectionChanged(OnElementsChanged);
		KnittingActionFolderViewModel = null;
	}

	/// <summary>
	/// Both derived properties depend on the element count, so any collection change re-raises them
	/// whatever the change kind.
	/// </summary>
	private void OnElementsChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		OnPropertyChanged<bool>(() => IsVisible);
		OnPropertyChanged<int>(() => ItemsCountWithoutJacquardSymbol);
	}
}
