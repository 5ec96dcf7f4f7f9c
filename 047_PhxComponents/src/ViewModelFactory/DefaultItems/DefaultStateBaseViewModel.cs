/*
 * Supplies a default pattern element state view model. Grid size, stitch density and document
 * details are stored values, and Needles and Rows are the only members that notify. Commands, the
 * comment collection and the link back to the element read null or default. Every comment
 * operation returns without doing anything, so comments are never added or removed through this
 * type.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.State;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories;
using System;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;

namespace Phx.Components.ViewModelFactory.DefaultItems;

public class DefaultStateBaseViewModel : BindingBase, IPatternElementStateViewModel
{
	private int needles;

	private int rows;

	#region IStateBaseViewModel Members

	public Guid Id
	{
		get;
		set;
	}

	public int Needles
	{
		get
		{
			return this.needles;
		}
		// Notifies on every assignment, even when the count is unchanged; Rows behaves the same
		// way.
		set
		{
			this.needles = value;
			this.OnAutoPropertyChanged("Needles");
		}
	}

	public IStateDataBase State
	{
		get;
		set;
	}

	/// <summary>
	/// Stored independently of Rows, so setting Rows does not change VisualRows.
	/// </summary>
	public int VisualRows
	{
		get;
		set;
	}

	public int Rows
	{
		get
		{
			return this.rows;
		}
		set
		{
			this.rows = value;
			this.OnAutoPropertyChanged("Rows");
		}
	}

	public bool IsStitchDensityInInch
	{
		get;
		set;
	}

	/// <summary>
	/// Get-only and unassigned, so it is always false; the two comment commands and
	/// CommentsCollection likewise always read null.
	/// </summary>
	public bool IsStateKw
	{
		get;
	}

	public int MultiFabricPieceCount
	{
		get;
		set;
	}

	public double StitchDensityNeedles
	{
		get;
		set;
	}

	public double StitchDensityRows
	{
		get;
		set;
	}

	public ulong Watermark
	{
		get;
		set;
	}

	public bool IsCommentsVisible
	{
		get;
		set;
	}

	public ActionRibbonCommand<ICommentItemBaseViewModel> DeleteCommentCommand
	{
		get;
	}

	public ActionRibbonCommand<ICommentItemBaseViewModel> ResetCommentOffsetCommand
	{
		get;
	}

	public IEvidenceMessageData[] EvidenceMessages
	{
		get;
		set;
	}

	/// <summary>
	/// Always null, so this state view model never links back to a local pattern element view
	/// model, even when one created it in its constructor.
	/// </summary>
	public IPatternElementLocalViewModel PatternElementLocalViewModel
	{
		get
		{
			return null;
		}
	}

	public string DocumentTitle
	{
		get;
		set;
	}

	public ReadOnlyObservableCollection<ICommentItemBaseViewModel> CommentsCollection { get; }

	public void DeleteComment(ICommentItemBaseViewModel commentDataViewModel)
	{
	}

	public void ResetOffset(ICommentItemBaseViewModel commentDataViewModel)
	{
	}

	public void UpdateCalculatedPropertiesOfComments()
	{
	}

	public void CreateAndAddPin1Comment(uint columnId, uint rowId)
	{
	}

	public void CreateAndAddPin2Comment(uint columnId, uint rowId)
	{
	}

	public void CreateAndAddPin3Comment(uint columnId, uint rowId)
	{
	}

	public void CreateAndAddPin4Comment(uint columnId, uint rowId)
	{
	}

	public void CreateAndAddTextComment(string text, uint columnId, uint rowId)
	{
	}

	public void CreateAndAddImageComment(BitmapSource bitmapSource, uint columnId, uint rowId)
	{
	}

	#endregion
}
