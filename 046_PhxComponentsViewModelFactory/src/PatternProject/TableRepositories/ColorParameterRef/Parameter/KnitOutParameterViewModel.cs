using JetBrains.Annotations;
using System;
using System.Diagnostics.CodeAnalysis;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef.Parameter;

/// <summary>
/// ViewModel for the knit out parameters
/// </summary>
public class KnitOutParameterViewModel : BaseParameterViewModel, IKnitOutParameterViewModel
{
	/// <summary>
	/// The element from the union "KeKeyOrId" used in column <see cref="P:Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef.Parameter.KnitOutParameterViewModel.KnittingElement" />
	/// </summary>
	private Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.KnittingActionIdentifierWithInheritanceViewModel unionKeKeyOrIdViewModel;

	/// <summary>
	/// The element from the union "KeKeyOrId" used in column <see cref="P:Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef.Parameter.KnitOutParameterViewModel.BindingOrKnotAtColorFieldEndKnittingElement" />
	/// </summary>
	private Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.KnittingActionIdentifierWithInheritanceViewModel bindingOrKnotAtColorFieldEndUnionKeKeyOrIdViewModel;

	/// <summary>
	/// The UI weak event
	/// </summary>
	private readonly UiWeakEvent parameterChangedUiWeakEvent = new UiWeakEvent();

	/// <summary>
	/// Gets or sets the count of rows not used on knitting machine
	/// (in side knit-in machine position from this knit out position)
	/// </summary>
	public ushort? CountRowsNotUsed
	{
		get
		{
			return ParameterData.CountRowsNotUsed;
		}
		set
		{
			// Both sides are compared as int? so the null and 0 cases stay distinct: null to 0 is
			// a change and opens a transaction, 0 to 0 returns early.
			int? currentValue = (int?)CountRowsNotUsed;
			ushort? newValue = value;
			if (currentValue.GetValueOrDefault() == newValue.GetValueOrDefault() && currentValue.HasValue == newValue.HasValue)
			{
				return;
			}
			// The setter opens a transaction only when the value differs, so re-assigning the same
			// value leaves no empty undo step. The row's UndoGroupId groups this edit with the
			// other edits of the same table row.
			using (new TransactionUnit(TransactionId.ActionDefault, /* isAdditionalCommentNecessary: true - other version: no comment prompt here */ groupId: InternParentViewModel.TableColorParameterViewModel.UndoGroupId))
			{
				// The write happens inside the using block so the change is recorded before the
				// transaction unit is disposed. The UI is not notified here; notification comes
				// later through ParameterData.Changed and OnParameterChanged.
				ParameterData.CountRowsNotUsed = value;
			}
		}
	}

	/// <summary>
	/// Gets or sets the knitting direction of the knit out
	/// </summary>
	public KnitOutDirection? Direction
	{
		get
		{
			return ParameterData.Direction;
		}
		set
		{
			KnitOutDirection? direction = Direction;
			KnitOutDirection? direction2 = value;
			// Null and the enum's default value are distinct: both the value and HasValue must
			// match for the early return.
			if (direction.GetValueOrDefault() == direction2.GetValueOrDefault() && direction.HasValue == direction2.HasValue)
			{
				return;
			}
			using (new TransactionUnit(TransactionId.ActionDefault, /* isAdditionalCommentNecessary: true - other version: no comment prompt here */ groupId: InternParentViewModel.TableColorParameterViewModel.UndoGroupId))
			{
				ParameterData.Direction = value;
			}
		}
	}

	/// <summary>
	/// Gets or sets the knitting element of the parameter
	/// (which element to bind the yarn begin position during the progress of knit-in/knit-out operation).
	/// The element from the union "KeKeyOrId" used in column
	/// </summary>
	public UnionKeKeyOrId? KnittingElement
	{
		get
		{
			return ParameterData.KnittingElement;
		}
		set
		{
			UnionKeKeyOrId? knittingElement = KnittingElement;
			UnionKeKeyOrId? knittingElement2 = value;
			// Equality here relies on the == operator of UnionKeKeyOrId? rather than the
			// GetValueOrDefault/HasValue pattern used for the other nullable properties.
			if (!(knittingElement == knittingElement2))
			{
				using TransactionUnit transactionUnit = new TransactionUnit(TransactionId.ActionDefault, /* isAdditionalCommentNecessary: true - other version: no comment prompt here */ groupId: InternParentViewModel.TableColorParameterViewModel.UndoGroupId);
				// The transaction stays open until the end of the enclosing if block, which covers
				// this assignment.
				ParameterData.KnittingElement = value;
			}
		}
	}

	/// <summary>
	/// The element from the union "KeKeyOrId" used in column <see cref="P:Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef.Parameter.KnitOutParameterViewModel.KnittingElement" />
	/// </summary>
	public Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.IKnittingActionIdentifierWithInheritanceViewModel KnittingActionIdentifierWithInheritanceViewModel
	{
		get
		{
			// The view model is created lazily on first access and cached. It captures the current
			// KnittingElement and the inherited default at that moment. After that it is kept in
			// step only by OnParameterChanged.
			if (unionKeKeyOrIdViewModel == null)
			{
				// The default is looked up through GetDefaultKnittingElement with a selector that
				// reads the same column from another table item. This is how the inherited default
				// is resolved.
				unionKeKeyOrIdViewModel = new Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.KnittingActionIdentifierWithInheritanceViewModel(base.InternParentViewModel.ParentViewModel.ParentViewModel.RepositoryCollectionViewModel, this.KnittingElement, this.GetDefaultKnittingElement((Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef.TableItemColorParameterViewModel itm) => itm.KnitOutViewModel.KnittingElement));
			}
			return unionKeKeyOrIdViewModel;
		}
	}

	/// <summary>
	/// Gets or sets the element for eyelet at end of color field for
	/// parchment binding and binding knot
	/// </summary>
	public UnionKeKeyOrId? BindingOrKnotAtColorFieldEndKnittingElement
	{
		get
		{
			return ParameterData.BindingOrKnotAtColorFieldEndKnittingElement;
		}
		set
		{
			UnionKeKeyOrId? bindingOrKnotAtColorFieldEndKnittingElement = BindingOrKnotAtColorFieldEndKnittingElement;
			UnionKeKeyOrId? knittingElement = value;
			if (!(bindingOrKnotAtColorFieldEndKnittingElement == knittingElement))
			{
				using (new TransactionUnit(TransactionId.ActionDefault, /* isAdditionalCommentNecessary: true - other version: no comment prompt here */ groupId: InternParentViewModel.TableColorParameterViewModel.UndoGroupId))
				{
					ParameterData.BindingOrKnotAtColorFieldEndKnittingElement = value;
				}
			}
		}
	}

	/// <summary>
	/// The element from the union "KeKeyOrId" used in column
	/// <see cref="P:Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef.Parameter.KnitOutParameterViewModel.BindingOrKnotAtColorFieldEndKnittingElement" />
	/// </summary>
	public Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.IKnittingActionIdentifierWithInheritanceViewModel BindingOrKnotAtColorFieldEndKnittingActionIdentifierWithInheritanceViewModel
	{
		get
		{
			if (bindingOrKnotAtColorFieldEndUnionKeKeyOrIdViewModel == null)
			{
				// Same lazy pattern as KnittingActionIdentifierWithInheritanceViewModel, but this
				// one reads and inherits the BindingOrKnotAtColorFieldEndKnittingElement column
				// instead.
				bindingOrKnotAtColorFieldEndUnionKeKeyOrIdViewModel = new Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.KnittingActionIdentifierWithInheritanceViewModel(base.InternParentViewModel.ParentViewModel.ParentViewModel.RepositoryCollectionViewModel, this.BindingOrKnotAtColorFieldEndKnittingElement, this.GetDefaultKnittingElement((Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef.TableItemColorParameterViewModel itm) => itm.KnitOutViewModel.BindingOrKnotAtColorFieldEndKnittingElement));
			}
			return bindingOrKnotAtColorFieldEndUnionKeKeyOrIdViewModel;
		}
	}

	/// <summary>
	/// Gets or sets value for the offset of established row to the color rows
	/// (row of action of <see cref="P:Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef.Parameter.KnitOutParameterViewModel.MoveRowOffset" /> in range 0..15,
	/// 0 = same row as established row, 15 = after 15 rows away)
	/// </summary>
	public byte? MoveRowOffset
	{
		get
		{
			return ParameterData.MoveRowOffset;
		}
		set
		{
			int? currentValue = (int?)MoveRowOffset;
			byte? newValue = value;
			if (currentValue.GetValueOrDefault() == newValue.GetValueOrDefault() && currentValue.HasValue == newValue.HasValue)
			{
				return;
			}
			using (new TransactionUnit(TransactionId.ActionDefault, /* isAdditionalCommentNecessary: true - other version: no comment prompt here */ groupId: InternParentViewModel.TableColorParameterViewModel.UndoGroupId))
			{
				ParameterData.MoveRowOffset = value;
			}
		}
	}

	/// <summary>
	/// Gets the move row offset range minimum
	/// </summary>
	public ushort ValueRangeMinimumMoveRowOffset => ValueRanges.Table_ColorParameter_KnitOut_MoveRowOffset_MinValue;

	/// <summary>
	/// Gets the move row offset range maximum
	/// </summary>
	public ushort ValueRangeMaximumMoveRowOffset => ValueRanges.Table_ColorParameter_KnitOut_MoveRowOffset_MaxValue;

	/// <summary>
	/// Gets the knot column offset range minimum
	/// </summary>
	public short ValueRangeMinimumKnotColumnOffset => ValueRanges.Table_ColorParameter_KnotColumnOffsetKnitIn_MinValue;

	/// <summary>
	/// Gets the knot column offset range maximum
	/// </summary>
	public short ValueRangeMaximumKnotColumnOffset => ValueRanges.Table_ColorParameter_KnotColumnOffsetKnitIn_MaxValue;

	/// <summary>
	/// Gets the row offset range minimum
	/// </summary>
	public short ValueRangeMinimumRowOffset => ValueRanges.Table_ColorParameter_KnitInRowOffset_MinValue;

	/// <summary>
	/// Gets the row offset range maximum
	/// </summary>
	public short ValueRangeMaximumRowOffset => ValueRanges.Table_ColorParameter_KnitInRowOffset_MaxValue;

	/// <summary>
	/// Gets or sets the repetition width of the master pattern in a color pattern in stitches (used only internally)
	/// </summary>
	public byte? RepetitionWidth
	{
		get
		{
			return ParameterData.RepetitionWidth;
		}
		set
		{
			int? currentValue = (int?)RepetitionWidth;
			byte? newValue = value;
			if (currentValue.GetValueOrDefault() == newValue.GetValueOrDefault() && currentValue.HasValue == newValue.HasValue)
			{
				return;
			}
			using (new TransactionUnit(TransactionId.ActionDefault, /* isAdditionalCommentNecessary: true - other version: no comment prompt here */ groupId: InternParentViewModel.TableColorParameterViewModel.UndoGroupId))
			{
				ParameterData.RepetitionWidth = value;
			}
		}
	}


	/// <summary>
	/// Gets or sets the position or column offset value for knit in parameters
	/// (relative to the knit out position, in range -360..360) <br />
	/// Associated column: KnotColumnOffsetKnitIn
	/// </summary>
	public short? KnotColumnOffset
	{
		get
		{
			return ParameterData.KnotColumnOffset;
		}
		set
		{
			int? currentValue = (int?)KnotColumnOffset;
			short? newValue = value;
			if (currentValue.GetValueOrDefault() == newValue.GetValueOrDefault() && currentValue.HasValue == newValue.HasValue)
			{
				return;
			}
			using (new TransactionUnit(TransactionId.ActionDefault, /* isAdditionalCommentNecessary: true - other version: no comment prompt here */ groupId: InternParentViewModel.TableColorParameterViewModel.UndoGroupId))
			{
				ParameterData.KnotColumnOffset = value;
			}
		}
	}

	/// <summary>
	/// Gets the interface reference to the data of the knit-out parameter
	/// </summary>
	public IKnitOutParameterRef ParameterData { get; }

	/// <summary>
	/// Gets or sets the position/column value for the color field parameter (0..358, even numbers only)
	/// or for yarn carrier parameters (-205..550, range 0..358!)
	/// </summary>
	public short? Position
	{
		get
		{
			return ParameterData.Position;
		}
		set
		{
			int? currentValue = (int?)Position;
			short? newValue = value;
			if (currentValue.GetValueOrDefault() == newValue.GetValueOrDefault() && currentValue.HasValue == newValue.HasValue)
			{
				return;
			}
			using (new TransactionUnit(TransactionId.ActionDefault, /* isAdditionalCommentNecessary: true - other version: no comment prompt here */ groupId: InternParentViewModel.TableColorParameterViewModel.UndoGroupId))
			{
				ParameterData.Position = value;
			}
		}
	}

	/// <summary>
	/// Gets or sets the row offset value of the row where to start the color field (visual view
	/// row order, used only internally). (range -360..360)
	/// Associated database column: RowNoKnitIn
	/// </summary>
	public short? VisualRowOffset
	{
		get
		{
			return ParameterData.VisualRowOffset;
		}
		set
		{
			int? currentValue = (int?)VisualRowOffset;
			short? newValue = value;
			if (currentValue.GetValueOrDefault() == newValue.GetValueOrDefault() && currentValue.HasValue == newValue.HasValue)
			{
				return;
			}
			using (new TransactionUnit(TransactionId.ActionDefault, /* isAdditionalCommentNecessary: true - other version: no comment prompt here */ groupId: InternParentViewModel.TableColorParameterViewModel.UndoGroupId))
			{
				ParameterData.VisualRowOffset = value;
			}
		}
	}

	/// <summary>
	/// Gets or sets the row offset value of the row where to start the color field (technic row
	/// order, used only internally). (range -360..360)
	/// Associated database column: RowNOtechnicKnitIn
	/// </summary>
	public short? TechnicRowOffset
	{
		get
		{
			return ParameterData.TechnicRowOffset;
		}
		set
		{
			int? currentValue = (int?)TechnicRowOffset;
			short? newValue = value;
			if (currentValue.GetValueOrDefault() == newValue.GetValueOrDefault() && currentValue.HasValue == newValue.HasValue)
			{
				return;
			}
			using (new TransactionUnit(TransactionId.ActionDefault, /* isAdditionalCommentNecessary: true - other version: no comment prompt here */ groupId: InternParentViewModel.TableColorParameterViewModel.UndoGroupId))
			{
				ParameterData.TechnicRowOffset = value;
			}
		}
	}

	/// <summary>
	/// Gets or sets the knitting row placement of the knit out operation
	/// </summary>
	public KnittingRowPlacement? RowPlacement
	{
		get
		{
			return ParameterData.RowPlacement;
		}
		set
		{
			KnittingRowPlacement? rowPlacement = RowPlacement;
			KnittingRowPlacement? rowPlacement2 = value;
			if (rowPlacement.GetValueOrDefault() == rowPlacement2.GetValueOrDefault() && rowPlacement.HasValue == rowPlacement2.HasValue)
			{
				return;
			}
			using (new TransactionUnit(TransactionId.ActionDefault, /* isAdditionalCommentNecessary: true - other version: no comment prompt here */ groupId: InternParentViewModel.TableColorParameterViewModel.UndoGroupId))
			{
				ParameterData.RowPlacement = value;
			}
		}
	}

	/// <summary>
	/// Gets or sets the type of binding for the yarn beginning/end position during knit-in/knit-out progress
	/// </summary>
	public TypeBindingFieldBeginAndEnd? BindingOrKnotAtColorFieldEndType
	{
		get
		{
			return ParameterData.BindingOrKnotAtColorFieldEndType;
		}
		set
		{
			TypeBindingFieldBeginAndEnd? typeBindingFieldBeginAndEnd = BindingOrKnotAtColorFieldEndType;
			TypeBindingFieldBeginAndEnd? typeBindingFieldBeginAndEnd2 = value;
			if (typeBindingFieldBeginAndEnd.GetValueOrDefault() == typeBindingFieldBeginAndEnd2.GetValueOrDefault() && typeBindingFieldBeginAndEnd.HasValue == typeBindingFieldBeginAndEnd2.HasValue)
			{
				return;
			}
			using (new TransactionUnit(TransactionId.ActionDefault, /* isAdditionalCommentNecessary: true - other version: no comment prompt here */ groupId: InternParentViewModel.TableColorParameterViewModel.UndoGroupId))
			{
				ParameterData.BindingOrKnotAtColorFieldEndType = value;
			}
		}
	}

	/// <summary>
	/// Occurs when the parameter changed.
	/// </summary>
	[PublicAPI]
	public event EventHandler<EventArgs<KnitOutParameterRefProperties>> ParameterChanged
	{
		[PublicAPI]
		add
		{
			parameterChangedUiWeakEvent.Add(value);
		}
		[PublicAPI]
		remove
		{
			parameterChangedUiWeakEvent.Remove(value);
		}
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="KnitOutParameterViewModel" /> class.
	/// </summary>
	/// <param name="internParentViewModel">The parent view model</param>
	/// <param name="parameterData">The interface reference to the data of the parameter</param>
	public KnitOutParameterViewModel(TableItemColorParameterViewModel internParentViewModel, IKnitOutParameterRef parameterData)
		: base(internParentViewModel)
	{
		ParameterData = parameterData;
		ParameterData.Changed += OnParameterChanged;
	}

	/// <summary>
	/// Does the clean-up necessary before destroying.
	/// </summary>
	/// <remarks>
	/// This method is used by the pattern project as well as the ViewModelFactory
	/// to clean-up before destroying this object.
	/// This method needs to be implemented by derived classes when additional
	/// clean-up is necessary.
	/// </remarks>
	[ExcludeFromCodeCoverage]
	public override void Cleanup()
	{
		// Unsubscribing from ParameterData.Changed comes first so that no change notification can
		// reach this instance while it is being torn down.
		ParameterData.Changed -= OnParameterChanged;
		parameterChangedUiWeakEvent.Clear();
		// Dropping the cached identifier view models means a later getter call would build them
		// again from the current data.
		unionKeKeyOrIdViewModel = null;
		bindingOrKnotAtColorFieldEndUnionKeKeyOrIdViewModel = null;
	}

	/// <summary>
	/// Called when the parameter changed.
	/// </summary>
	/// <param name="sender">The sender</param>
	/// <param name="e">The <see cref="T:System.EventArgs" /> instance containing the event data.</param>
	private void OnParameterChanged(object sender, EventArgs<KnitOutParameterRefProperties> e)
	{
		// Only the listed properties raise OnPropertyChanged. Any other argument still reaches
		// both forwarding calls after the switch.
		switch (e.Argument)
		{
		case KnitOutParameterRefProperties.Direction:
			OnPropertyChanged(() => Direction);
			break;
		case KnitOutParameterRefProperties.Position:
			OnPropertyChanged(() => Position);
			break;
		case KnitOutParameterRefProperties.KnittingElement:
			OnPropertyChanged(() => KnittingElement);
			((Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.KnittingActionIdentifierWithInheritanceViewModel)KnittingActionIdentifierWithInheritanceViewModel).UnionKeKeyOrId = KnittingElement;
			// A changed element can alter the inherited default of other table items. For each
			// affected item, the first lambda recomputes that item's default and the second pushes
			// it into the item's identifier view model.
			OnKnittingElementChanged((Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef.TableItemColorParameterViewModel p) => ((KnitOutParameterViewModel)p.KnitOutViewModel).GetDefaultKnittingElement((Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef.TableItemColorParameterViewModel itm) => itm.KnitOutViewModel.KnittingElement), delegate(Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef.TableItemColorParameterViewModel p, UnionKeKeyOrId id)
			{
				((Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.KnittingActionIdentifierWithInheritanceViewModel)((KnitOutParameterViewModel)p.KnitOutViewModel).KnittingActionIdentifierWithInheritanceViewModel).DefaultUnionKeKeyOrId = id;
			});
			break;
		case KnitOutParameterRefProperties.RepetitionWidth:
			OnPropertyChanged(() => RepetitionWidth);
			break;
		case KnitOutParameterRefProperties.MoveRowOffset:
			OnPropertyChanged(() => MoveRowOffset);
			break;
		case KnitOutParameterRefProperties.VisualRowOffset:
			OnPropertyChanged(() => VisualRowOffset);
			break;
		case KnitOutParameterRefProperties.TechnicRowOffset:
			OnPropertyChanged(() => TechnicRowOffset);
			break;
		case KnitOutParameterRefProperties.RowPlacement:
			OnPropertyChanged(() => RowPlacement);
			break;
		case KnitOutParameterRefProperties.BindingOrKnotAtColorFieldEndKnittingElement:
			OnPropertyChanged(() => BindingOrKnotAtColorFieldEndKnittingElement);
			((Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.KnittingActionIdentifierWithInheritanceViewModel)BindingOrKnotAtColorFieldEndKnittingActionIdentifierWithInheritanceViewModel).UnionKeKeyOrId = BindingOrKnotAtColorFieldEndKnittingElement;
			OnKnittingElementChanged((Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef.TableItemColorParameterViewModel p) => ((KnitOutParameterViewModel)p.KnitOutViewModel).GetDefaultKnittingElement((Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef.TableItemColorParameterViewModel itm) => itm.KnitOutViewModel.BindingOrKnotAtColorFieldEndKnittingElement), delegate(Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef.TableItemColorParameterViewModel p, UnionKeKeyOrId id)
			{
				((Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.KnittingActionIdentifierWithInheritanceViewModel)((KnitOutParameterViewModel)p.KnitOutViewModel).BindingOrKnotAtColorFieldEndKnittingActionIdentifierWithInheritanceViewModel).DefaultUnionKeKeyOrId = id;
			});
			break;
		case KnitOutParameterRefProperties.BindingOrKnotAtColorFieldEndType:
			OnPropertyChanged(() => BindingOrKnotAtColorFieldEndType);
			break;
		// This enum member is handled by raising the KnotColumnOffset property, whose name differs
		// from the enum member.
		// case KnitOutParameterRefProperties.KnotColumnOffsetInKnotAtColorFieldEnd: (other version)
		// 	OnPropertyChanged(() => KnotColumnOffset);
		// 	break;
		case KnitOutParameterRefProperties.CountRowsNotUsed:
			OnPropertyChanged(() => CountRowsNotUsed);
			break;
		}
		// The local UI weak event always fires first, and only then the parent table is told. Both
		// run for every change argument, whether or not the switch handled it.
		parameterChangedUiWeakEvent.FireEvent(this, new EventArgs<KnitOutParameterRefProperties>(e.Argument));
		base.InternParentViewModel.ParentViewModel.FireParameterEvent(this, e.Argument);
	}
}
