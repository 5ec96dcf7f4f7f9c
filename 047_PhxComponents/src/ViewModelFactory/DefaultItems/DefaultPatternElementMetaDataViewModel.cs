/*
 * Holds the descriptive metadata of a pattern element as plain stored properties, together with a
 * thumbnail view model it creates itself. Only Name raises a property change notification. The
 * Changed event fires only when OnChanged is called, and no setter here calls it.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.ModificationHistory;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.Thumbnail;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using System;

namespace Phx.Components.ViewModelFactory.DefaultItems;

public class DefaultPatternElementMetaDataViewModel : BindingBase, IPatternElementMetaDataViewModel
{
	#region Fields

	private string name;

	#endregion

	public DefaultPatternElementMetaDataViewModel()
	{
		this.ThumbnailViewModel = new DefaultThumbnailViewModel();
	}

	#region IThumbnailMetaDataViewModel Members

	/// <summary>
	/// Get-only and assigned only in the constructor, so every read returns the same
	/// DefaultThumbnailViewModel instance for the object's lifetime.
	/// </summary>
	public IThumbnailViewModel ThumbnailViewModel
	{
		get;
	}

	public event EventHandler<EventArgs<PatternElementMetaDataProperties>> Changed;

	#endregion

	#region IPatternElementMetaDataViewModel Members

	public IPatternElementMetaData PatternElementMetaData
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
			// Notifies on every assignment, even when the name is unchanged, unlike the
			// compare-first setters in the local element view model.
			this.name = value;
			OnAutoPropertyChanged("Name");
		}
	}

	public ushort SortIndexForToolWindowsInProject
	{
		get;
		set;
	}

	public string FilePath
	{
		get;
		set;
	}

	public FabricType FabricType
	{
		get;
		set;
	}

	public KnittingTechnology KnittingTechnology
	{
		get;
		set;
	}

	public bool IsOutOfDate
	{
		get;
		set;
	}

	public IThumbnail Thumbnail
	{
		get;
		set;
	}

	public DataColor DataColor
	{
		get;
		set;
	}

	public bool IsFirmware
	{
		get;
		set;
	}

	public bool IsFromDb
	{
		get;
		set;
	}

	public bool IsUsed
	{
		get;
		set;
	}

	public bool IsReferenced
	{
		get;
		set;
	}

	/// <summary>
	/// Get-only with no assignment, so IsKw is always false.
	/// </summary>
	public bool IsKw
	{
		get;
	}

	public bool IsRepetition
	{
		get;
		set;
	}

	public IModificationHistoryItem[] ModificationHistory
	{
		get;
		set;
	}

	public string Description
	{
		get;
		set;
	}

	public string LoadedSchemaVersion
	{
		get;
		set;
	}

	public PatternElementSource Source
	{
		get;
		set;
	}

	public StateKind SourceStateKind
	{
		get;
		set;
	}

	#endregion

	protected virtual void OnChanged(EventArgs<PatternElementMetaDataProperties> e)
	{
		// The delegate is copied to a local first, so a handler removed on another thread between
		// the null check and the call cannot cause a NullReferenceException.
		EventHandler<EventArgs<PatternElementMetaDataProperties>> handler = this.Changed;
		if (handler != null)
		{
			handler(this, e);
		}
	}
}
