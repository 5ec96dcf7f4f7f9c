/*
 * Supplies a default knitting action item that meets IKnittingActionViewModelBase mostly with
 * stored flags and identifiers. Only Name raises a property change notification, and the other
 * members either store values or return fixed results.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Folder;
using Phx.Components.Data.PatternData;
using Phx.Components.UI.BasicControls;

namespace Phx.Components.ViewModelFactory.DefaultItems;

public class DefaultKnittingActionItemViewModel : BindingBase, IKnittingActionViewModelBase
{
	#region Fields

	private string name;

	#endregion

	#region IKnittingActionViewModelBase Members

	/// <summary>
	/// Get-only and never assigned, so IsFromDb is always false.
	/// </summary>
	public bool IsFromDb
	{
		get;
	}

	public bool IsLocalElement
	{
		get;
		set;
	}

	public bool IsHidden
	{
		get;
		set;
	}

	public IPatternProjectDataViewModel PatternProjectDataViewModel
	{
		get;
		set;
	}

	public bool IsModifiedInRasterView
	{
		get;
		set;
	}

	public bool IsOpenInRasterView
	{
		get;
		set;
	}

	public KnittingActionKind KnittingActionKind
	{
		get;
		set;
	}

	public bool IsRepositoryElement
	{
		get;
		set;
	}

	public bool IsFirmware
	{
		get;
		set;
	}

	public bool IsFileVersionIncompatible
	{
		get;
		set;
	}

	public bool IsJacquardSymbol
	{
		get;
		set;
	}

	public UnionKeKeyOrId KeyOrId
	{
		get;
		set;
	}

	public string Name
	{
		get
		{
			return this.name;
		}
		set
		{
			// The getter comparison means an unchanged name raises no notification, while a
			// different string, null included, notifies once.
			if (this.Name != value)
			{
				this.name = value;
				this.OnAutoPropertyChanged("Name");
			}
		}
	}

	/// <summary>
	/// Explicit interface member that always returns null, so this item never reports a parent
	/// folder.
	/// </summary>
	IKnittingActionFolderViewModel IKnittingActionViewModelBase.ParentFolder
	{
		get
		{
			return null;
		}
	}

	#endregion

	#region IComparable<IKnittingActionViewModelBase> Members

	/// <summary>
	/// Returns 0 for every argument, so a sort gives these items no defined relative order.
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

	/// <summary>
	/// Does nothing, so HasHighlightMouseOver changes only through its own setter.
	/// </summary>
	public void SetHighlightMouseOver(bool value)
	{
	}

	#endregion
}
