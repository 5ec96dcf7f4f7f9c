using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef.Parameter;

/// <summary>
/// Extension of <see cref="BaseParameterViewModel" /> with Knit-in parameter data.
/// </summary>
public class KnitInParameterViewModel : BaseParameterViewModel, IKnitInParameterViewModel
{
    private IKnittingActionIdentifierWithInheritanceViewModel? bindingOrKnotAtColorFieldBeginUnionKeKeyOrIdViewModel;

    private KnittingActionIdentifierWithInheritanceViewModel? unionKeKeyOrIdViewModel;
    private readonly UiWeakEvent parameterChangedUiWeakEvent = new UiWeakEvent();

    /// <summary>
    /// Initializes a new instance of the <see cref="KnitInParameterViewModel" /> class.
    /// </summary>
    /// <param name="parameterData">Instance of Knit-in parameter data.</param>
    /// <param name="internParentViewModel">Reference to parent element <see cref="TableItemColorParameterViewModel" />.</param>
    public KnitInParameterViewModel(TableItemColorParameterViewModel internParentViewModel, IKnitInParameterRef parameterData)
        : base(internParentViewModel)
    {
        ParameterData = parameterData;

        // Subscribes to data changes for the lifetime of this view model. Cleanup removes this
        // handler, so Cleanup must be called, or the data keeps this instance alive.
        ParameterData.Changed += OnParameterChanged;
    }

    #region Interface IKnitInParameterViewModel 

    /// <summary>
    /// Gets or sets the minimal count of columns.
    /// </summary>
    public ushort? CountMinColumns 
    { 
        get => ParameterData.CountMinColumns; 
        set
        {
            // The write only goes ahead when the value differs. This keeps a redundant assignment
            // from opening an empty undo transaction.
            if (CountMinColumns != value)
            {
                // The transaction groups the write under the colour parameter's undo group, so it
                // can be undone together with related edits. The property notice is not raised
                // here: it comes back through ParameterData.Changed, so edits made elsewhere, such
                // as an undo, update the view the same way.
                using (new TransactionUnit(TransactionId.Table_ColorParameter_KnitIn_Edit, true, InternParentViewModel.TableColorParameterViewModel.UndoGroupId))
                {
                    ParameterData.CountMinColumns = value;
                }
            }
        }
    }

    /// <summary>
    /// Gets or sets the first knitting direction.
    /// </summary>
    public FirstKnittingDirection? FirstKnittingDirection
    { 
        get => ParameterData.FirstKnittingDirection; 
        set
        {
            if (FirstKnittingDirection != value)
            {
                using (new TransactionUnit(TransactionId.Table_ColorParameter_KnitIn_Edit, true, InternParentViewModel.TableColorParameterViewModel.UndoGroupId))
                {
                    ParameterData.FirstKnittingDirection = value;
                }
            }
        }
    }

    /// <summary>
    /// Gets or sets the union KE key or Id.
    /// </summary>
    public UnionKeKeyOrId? KnittingElement 
    { 
        get => ParameterData.KnittingElement; 
        set
        {
            // UnionKeKeyOrId? is compared with !=, so equality depends on how that type defines
            // it. Reference equality would open a transaction even for an identical key.
            if (KnittingElement != value)
            {
                using (new TransactionUnit(TransactionId.Table_ColorParameter_KnitIn_Edit, true, InternParentViewModel.TableColorParameterViewModel.UndoGroupId))
                {
                    ParameterData.KnittingElement = value;
                }
            }
        }
    }

    /// <summary>
    /// Gets or sets the binding or knot at color field begin knitting element.
    /// </summary>
    public UnionKeKeyOrId? BindingOrKnotAtColorFieldBeginKnittingElement 
    { 
        get => ParameterData.BindingOrKnotAtColorFieldBeginKnittingElement; 
        set
        {
            if (BindingOrKnotAtColorFieldBeginKnittingElement != value)
            {
                using (new TransactionUnit(TransactionId.Table_ColorParameter_KnitIn_Edit, true, InternParentViewModel.TableColorParameterViewModel.UndoGroupId))
                {
                    ParameterData.BindingOrKnotAtColorFieldBeginKnittingElement = value;
                }
            }
        }
    }

    /// <summary>
    /// Gets or sets the move row offset.
    /// </summary>
    public byte? MoveRowOffset 
    { 
        get => ParameterData.MoveRowOffset; 
        set
        {
            if (MoveRowOffset != value)
            {
                using (new TransactionUnit(TransactionId.Table_ColorParameter_KnitIn_Edit, true, InternParentViewModel.TableColorParameterViewModel.UndoGroupId))
                {
                    ParameterData.MoveRowOffset = value;
                }
            }
        }
    }

    /// <summary>
    /// Gets the value range minimum move row offset.
    /// </summary>
    public ushort ValueRangeMinimumMoveRowOffset => ValueRanges.Table_ColorParameter_KnitIn_MoveRowOffset_MinValue;

    /// <summary>
    /// Gets the value range maximum move row offset.
    /// </summary>
    public ushort ValueRangeMaximumMoveRowOffset => ValueRanges.Table_ColorParameter_KnitIn_MoveRowOffset_MaxValue;

    /// <summary>
    /// Gets or sets the repetition width.
    /// </summary>
    public byte? RepetitionWidth 
    { 
        get => ParameterData.RepetitionWidth; 
        set
        {
            if (RepetitionWidth != value)
            {
                using (new TransactionUnit(TransactionId.Table_ColorParameter_KnitIn_Edit, true, InternParentViewModel.TableColorParameterViewModel.UndoGroupId))
                {
                    ParameterData.RepetitionWidth = value;
                }
            }
        }
    }

    /// <summary>
    /// Gets or sets the knot column offset.
    /// </summary>
    public short? KnotColumnOffset 
    { 
        get => ParameterData.KnotColumnOffset;
        set
        {
            if (KnotColumnOffset != value)
            {
                using (new TransactionUnit(TransactionId.Table_ColorParameter_KnitIn_Edit, true, InternParentViewModel.TableColorParameterViewModel.UndoGroupId))
                {
                    ParameterData.KnotColumnOffset = value;
                }
            }
        }
    }

    /// <summary>
    /// Gets the parameter data.
    /// </summary>
    public IKnitInParameterRef ParameterData { get; }

    /// <summary>
    /// Gets or sets the row offset.
    /// </summary>
    public short? RowOffset 
    { 
        // The view property RowOffset maps to the data's VisualRowOffset, not to TechnicRowOffset.
        get => ParameterData.VisualRowOffset; 
        set
        {
            if (RowOffset != value)
            {
                using (new TransactionUnit(TransactionId.Table_ColorParameter_KnitIn_Edit, true, InternParentViewModel.TableColorParameterViewModel.UndoGroupId))
                {
                    ParameterData.VisualRowOffset = value;
                }
            }
        }
    }

    /// <summary>
    /// Gets or sets the technic row offset.
    /// </summary>
    public short? TechnicRowOffset 
    { 
        get => ParameterData.TechnicRowOffset; 
        set
        {
            if (TechnicRowOffset != value)
            {
                using (new TransactionUnit(TransactionId.Table_ColorParameter_KnitIn_Edit, true, InternParentViewModel.TableColorParameterViewModel.UndoGroupId))
                {
                    ParameterData.TechnicRowOffset = value;
                }
            }
        }
    }

    /// <summary>
    /// Gets the value range minimum count of columns.
    /// </summary>
    public ushort ValueRangeMinimumCountMinColumns => ValueRanges.Table_ColorParameter_ColumnsCountKnitIn_MinValue;

    /// <summary>
    /// Gets the value range maximum count of columns.
    /// </summary>
    public ushort ValueRangeMaximumCountMinColumns => ValueRanges.Table_ColorParameter_ColumnsCountKnitIn_MaxValue;

    /// <summary>
    /// Gets the value range minimum knot column offset.
    /// </summary>
    public short ValueRangeMinimumKnotColumnOffset => ValueRanges.Table_ColorParameter_KnotColumnOffsetKnitIn_MinValue;

    /// <summary>
    /// Gets the value range maximum knot column offset.
    /// </summary>
    public short ValueRangeMaximumKnotColumnOffset => ValueRanges.Table_ColorParameter_KnotColumnOffsetKnitIn_MaxValue;

    /// <summary>
    /// Gets the value range minimum row offset.
    /// </summary>
    public short ValueRangeMinimumRowOffset => ValueRanges.Table_ColorParameter_KnitInRowOffset_MinValue;

    /// <summary>
    /// Gets the value range maximum row offset.
    /// </summary>
    public short ValueRangeMaximumRowOffset => ValueRanges.Table_ColorParameter_KnitInRowOffset_MaxValue;

    /// <summary>
    /// Gets or sets the row placement.
    /// </summary>
    public KnittingRowPlacement? RowPlacement 
    { 
        get => ParameterData.RowPlacement; 
        set
        {
            if (RowPlacement != value)
            {
                using (new TransactionUnit(TransactionId.Table_ColorParameter_KnitIn_Edit, true, InternParentViewModel.TableColorParameterViewModel.UndoGroupId))
                {
                    ParameterData.RowPlacement = value;
                }
            }
        }
    }

    /// <summary>
    /// Gets or sets the binding or knot at color field begin type.
    /// </summary>
    public TypeBindingFieldBeginAndEnd? BindingOrKnotAtColorFieldBeginType 
    { 
        get => ParameterData.BindingOrKnotAtColorFieldBeginType; 
        set
        {
            if (BindingOrKnotAtColorFieldBeginType != value)
            {
                using (new TransactionUnit(TransactionId.Table_ColorParameter_KnitIn_Edit, true, InternParentViewModel.TableColorParameterViewModel.UndoGroupId))
                {
                    ParameterData.BindingOrKnotAtColorFieldBeginType = value;
                }
            }
        }
    }

    /// <summary>
    /// Occurs when parameter changed.
    /// </summary>
    public event EventHandler<EventArgs<KnitInParameterRefProperties>> ParameterChanged
    {
        // Handlers are held through UiWeakEvent instead of a plain delegate field. Cleanup clears
        // them all at once.
        add => parameterChangedUiWeakEvent.Add(value);
        
        remove => parameterChangedUiWeakEvent.Remove(value);
    }

    /// <summary>
    /// Gets the knitting action identifier view model.
    /// </summary>
    /// <value>The knitting action identifier view model of the union ke key or id.</value>
    public IKnittingActionIdentifierWithInheritanceViewModel KnittingActionIdentifierWithInheritanceViewModel
    {
        get
        {
            // Created on first read and cached, so later changes to the element must be pushed
            // into this instance rather than rebuilt. The default comes from the related rows
            // through GetDefaultKnittingElement, so its value is fixed at creation until
            // OnParameterChanged updates it.
            if (unionKeKeyOrIdViewModel == null)
            {
                unionKeKeyOrIdViewModel = new KnittingActionIdentifierWithInheritanceViewModel(
                    InternParentViewModel.ParentViewModel.ParentViewModel.RepositoryCollectionViewModel, 
                    KnittingElement, 
                    GetDefaultKnittingElement(itm => itm.KnitInViewModel.KnittingElement));
            }
            return unionKeKeyOrIdViewModel;
        }
    }

    /// <summary>
    /// Gets the binding or knot at color field begin knitting action identifier view model.
    /// </summary>
    /// <value>The binding or knot at color field begin knitting action identifier view model of the union ke key or id.</value>
    public IKnittingActionIdentifierWithInheritanceViewModel BindingOrKnotAtColorFieldBeginKnittingActionIdentifierWithInheritanceViewModel
    {
        get
        {
            // Same lazy creation as the knitting element view model. It is kept separate so that
            // the binding or knot element and its inherited default stay apart from the main
            // knitting element.
            if (bindingOrKnotAtColorFieldBeginUnionKeKeyOrIdViewModel == null)
            {
                bindingOrKnotAtColorFieldBeginUnionKeKeyOrIdViewModel = new KnittingActionIdentifierWithInheritanceViewModel(
                    InternParentViewModel.ParentViewModel.ParentViewModel.RepositoryCollectionViewModel, 
                    BindingOrKnotAtColorFieldBeginKnittingElement, 
                    GetDefaultKnittingElement(itm => itm.KnitInViewModel.BindingOrKnotAtColorFieldBeginKnittingElement));
            }
            return bindingOrKnotAtColorFieldBeginUnionKeKeyOrIdViewModel;
        }
    }

    #endregion
    #region Interface IRepositoryBindingBase 

    /// <summary>
    /// Detaches from the parameter data and releases the cached view models.
    /// </summary>
    public override void Cleanup()
    {
        // Unsubscribes before releasing the cached view models, so a late change notice cannot
        // recreate them after cleanup.
        ParameterData.Changed -= OnParameterChanged;
        parameterChangedUiWeakEvent.Clear();

        // Dropping the cached instances means the next getter access builds fresh ones from the
        // current data and defaults.
        unionKeKeyOrIdViewModel = null;
        bindingOrKnotAtColorFieldBeginUnionKeKeyOrIdViewModel = null;
    }

    #endregion

    #region Private Methods 

    private void OnParameterChanged(object? sender, EventArgs<KnitInParameterRefProperties> e)
    {
        switch (e.Argument)
        {
            case KnitInParameterRefProperties.FirstKnittingDirection:
                OnPropertyChanged(() => FirstKnittingDirection);
                break;

            // Three steps in order: notify bindings, then push the new value into the cached
            // identifier view model, then recompute the inherited default of each related row.
            // Reading the identifier view model here creates it if it was not yet requested, so
            // the update never goes to a null instance.
            case KnitInParameterRefProperties.KnittingElement:
                OnPropertyChanged(() => KnittingElement);
                ((KnittingActionIdentifierWithInheritanceViewModel)KnittingActionIdentifierWithInheritanceViewModel).UnionKeKeyOrId = KnittingElement;
                // For each related row, the first delegate computes that row's default from its
                // own GetDefaultKnittingElement, and the second stores it in that row's identifier
                // view model. Both casts assume every related row holds a
                // KnitInParameterViewModel, and a different implementation throws
                // InvalidCastException.
                OnKnittingElementChanged(p => ((KnitInParameterViewModel)p.KnitInViewModel).GetDefaultKnittingElement(itm => itm.KnitInViewModel.KnittingElement),
                                                     (p, id) => ((KnittingActionIdentifierWithInheritanceViewModel)((KnitInParameterViewModel)p.KnitInViewModel).KnittingActionIdentifierWithInheritanceViewModel).DefaultUnionKeKeyOrId = id);
                break;

            case KnitInParameterRefProperties.RepetitionWidth:
                OnPropertyChanged(() => RepetitionWidth);
                break;

            case KnitInParameterRefProperties.MoveRowOffset:
                OnPropertyChanged(() => MoveRowOffset);
                break;

            // The data reports this as VisualPatternRowOffset, but the view exposes it as
            // RowOffset, so the notice names RowOffset.
            // case KnitInParameterRefProperties.VisualPatternRowOffset: (other version)
            //     OnPropertyChanged(() => RowOffset);
            //     break;

            case KnitInParameterRefProperties.RowPlacement:
                OnPropertyChanged(() => RowPlacement);
                break;

            // Same three steps as for the knitting element, applied to the binding or knot element
            // and its own identifier view model.
            case KnitInParameterRefProperties.BindingOrKnotAtColorFieldBeginKnittingElement:
                OnPropertyChanged(() => BindingOrKnotAtColorFieldBeginKnittingElement);
                ((KnittingActionIdentifierWithInheritanceViewModel)BindingOrKnotAtColorFieldBeginKnittingActionIdentifierWithInheritanceViewModel).UnionKeKeyOrId = BindingOrKnotAtColorFieldBeginKnittingElement;
                OnKnittingElementChanged(p => ((KnitInParameterViewModel)p.KnitInViewModel).GetDefaultKnittingElement(itm => itm.KnitInViewModel.BindingOrKnotAtColorFieldBeginKnittingElement),
                                                     (p, id) => ((KnittingActionIdentifierWithInheritanceViewModel)((KnitInParameterViewModel)p.KnitInViewModel).BindingOrKnotAtColorFieldBeginKnittingActionIdentifierWithInheritanceViewModel).DefaultUnionKeKeyOrId = id);
                break;

            case KnitInParameterRefProperties.BindingOrKnotAtColorFieldBeginType:
                OnPropertyChanged(() => BindingOrKnotAtColorFieldBeginType);
                break;

            case KnitInParameterRefProperties.KnotColumnOffset:
                OnPropertyChanged(() => KnotColumnOffset);
                break;

            // The data names this CountColumnsMin, while the view property is CountMinColumns.
            // case KnitInParameterRefProperties.CountColumnsMin: (other version)
            //     OnPropertyChanged(() => CountMinColumns);
            //     break;

            case KnitInParameterRefProperties.TechnicRowOffset:
                OnPropertyChanged(() => TechnicRowOffset);
                break;

        }

        // Runs for every change notice, including arguments with no case above. Listeners of
        // ParameterChanged and the parent always hear about a change even when no property notice
        // was raised.
        parameterChangedUiWeakEvent.FireEvent(this, new EventArgs<KnitInParameterRefProperties>(e.Argument));
        // Forwards the change to the parent so table-level listeners see edits made in this
        // parameter.
        InternParentViewModel.ParentViewModel.FireParameterEvent(this, e.Argument);
    }

    #endregion
}
