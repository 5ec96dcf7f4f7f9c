/*
 * Supplies a default local pattern element view model. It builds its own metadata and state view
 * models on construction and otherwise answers IPatternElementLocalViewModel with stored values or
 * fixed results. Thumbnail updates go through MetaDataViewModel to its thumbnail view model, and
 * ThumbnailViewModel reads that same object back. Document focus and selection are the only
 * members here that raise property change notifications, and SetDocumentFocus and
 * SetDocumentSelection route through those properties.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.State;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.Thumbnail;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Folder;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormBorderColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormMarksRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormPieceRef;
using System;
using Phx.Components.Data.PatternData;

namespace Phx.Components.ViewModelFactory.DefaultItems;

public class DefaultPatternElementLocalViewModel : BindingBase, IPatternElementLocalViewModel
{
	private bool hasDocumentFocus;

	private bool hasDocumentSelection;

	/// <summary>
	/// Both child view models exist from construction, so the thumbnail methods and
	/// ThumbnailViewModel can dereference MetaDataViewModel without a null check.
	/// </summary>
	public DefaultPatternElementLocalViewModel()
	{
		this.MetaDataViewModel = new DefaultPatternElementMetaDataViewModel();
		this.StateViewModel = new DefaultStateBaseViewModel();
	}

	#region IPatternElementLocalViewModel Members

	/// <summary>
	/// The cast holds for the metadata view model built in the constructor. If MetaDataViewModel is
	/// replaced by one whose ThumbnailViewModel is another type, the cast throws
	/// InvalidCastException, and UpdateThumbnail128X168 behaves the same way.
	/// </summary>
	public void UpdateThumbnail64X64(byte[] bitmapData)
	{
		((DefaultThumbnailViewModel) this.MetaDataViewModel.ThumbnailViewModel).ThumbnailStream64X64 = bitmapData;
	}

	public void UpdateThumbnail128X168(byte[] bitmapData)
	{
		((DefaultThumbnailViewModel) this.MetaDataViewModel.ThumbnailViewModel).ThumbnailStream128X168 = bitmapData;
	}

	public IPatternElementCollectionViewModel PatternElementCollectionViewModel
	{
		get;
		set;
	}

	public IPatternElementMetaDataViewModel MetaDataViewModel
	{
		get;
		set;
	}

	/// <summary>
	/// Fetched through ViewModel.Factory on every read rather than stored, so it returns whatever
	/// the factory supplies at that moment.
	/// </summary>
	public Option.IGeneralOptionViewModel GeneralOptionViewModel
	{
		get
		{
			return ViewModel.Factory.GetOptionManagementViewModel().GeneralOptionViewModel;
		}
	}

	public IStateDataBase StateData
	{
		get;
	}

	public IThumbnailViewModel ThumbnailViewModel
	{
		get
		{
			return this.MetaDataViewModel.ThumbnailViewModel;
		}
	}

	/// <summary>
	/// Taken from StateData.NrOfNeedles rather than from StateViewModel.Needles, and nothing here
	/// keeps the two in step.
	/// </summary>
	public int Width
	{
		get
		{
			return this.StateData.NrOfNeedles;
		}
	}

	public IPatternElementData PatternElementData
	{
		get;
		set;
	}

	public bool IsLocalPatternElement
	{
		get;
		set;
	}

	public Guid Id
	{
		get;
		set;
	}

	public DataColor DataColor
	{
		get;
	}

	public bool IsOpenInRasterView
	{
		get;
		set;
	}

	/// <summary>
	/// IsReferenced and IsUsed are fixed at false, whatever the element holds.
	/// </summary>
	public bool IsReferenced
	{
		get
		{
			return false;
		}
	}

	public bool IsUsed
	{
		get
		{
			return false;
		}
	}

	/// <summary>
	/// Always PatternElement, so this type never reports another knitting element kind.
	/// </summary>
	public KnittingElementTypes KnittingElementType
	{
		get
		{
			return KnittingElementTypes.PatternElement;
		}
	}

	public Key16 Key
	{
		get;
		set;
	}

	/// <summary>
	/// The three form table view models are get-only and never assigned, so they always read null.
	/// </summary>
	public ITableFormMarksViewModel TableFormMarksViewModel { get; }
	public ITableFormBorderColorViewModel TableFormBorderColorViewModel { get; }
	public ITableFormPieceViewModel TableFormPieceViewModel { get; }
	public IPatternElementStateData State { get; set; }
	public IPatternElementStateViewModel StateViewModel { get; set; }

	public GlobalStatusInsertMode? ActiveGlobalStatusInsertMode
	{
		get;
		set;
	}

	public bool IsFileVersionIncompatible
	{
		get;
		set;
	}

	/// <summary>
	/// This overload and the IKnittingElementViewModelBase overload below both return 0 for every
	/// argument, so items of this type have no defined order when sorted.
	/// </summary>
	public int CompareTo(IKnittingActionViewModelBase other)
	{
		return 0;
	}

	public string Name { get; set; }
	public UnionKeKeyOrId KeyOrId { get; set; }
	public bool IsFirmware { get; set; }
	public bool IsFromDb { get; set; }
	public bool IsJacquardSymbol { get; set; }
	public bool IsLocalElement { get; set; }
	public bool IsHidden { get; set; }
	public KnittingActionKind KnittingActionKind { get; set; }
	public bool IsRepositoryElement { get; set; }
	public IKnittingActionFolderViewModel ParentFolder { get; set; }
	public IPatternProjectDataViewModel PatternProjectDataViewModel { get; set; }
	public bool IsModifiedInRasterView { get; set; }

	public bool HasDocumentFocus
	{
		get
		{
			return this.hasDocumentFocus;
		}
		set
		{
			// Checking first means repeated assignments of the same value raise no notification;
			// HasDocumentSelection follows the same rule.
			if (this.HasDocumentFocus != value)
			{
				this.hasDocumentFocus = value;
				OnAutoPropertyChanged("HasDocumentFocus");
			}
		}
	}

	public bool HasDocumentSelection
	{
		get
		{
			return this.hasDocumentSelection;
		}
		set
		{
			if (this.HasDocumentSelection != value)
			{
				this.hasDocumentSelection = value;
				OnAutoPropertyChanged("HasDocumentSelection");
			}
		}
	}

	/// <summary>
	/// Plain auto-property that SetDocumentOpen does not write, so it changes only through this
	/// setter.
	/// </summary>
	public bool HasDocumentOpen { get; set; }

	/// <summary>
	/// Goes through the property, so its change check and notification apply.
	/// </summary>
	public void SetDocumentFocus(bool value)
	{
		this.HasDocumentFocus = value;
	}

	public void SetDocumentOpen(bool value)
	{
	}

	public void SetDocumentSelection(bool value)
	{
		this.HasDocumentSelection = value;
	}

	public bool HasHighlightMouseOver { get; set; }

	/// <summary>
	/// Does nothing, so HasHighlightMouseOver is set only through its own setter.
	/// </summary>
	public void SetHighlightMouseOver(bool value)
	{
	}

	#endregion

	public int CompareTo(IKnittingElementViewModelBase other)
	{
		return 0;
	}
}
