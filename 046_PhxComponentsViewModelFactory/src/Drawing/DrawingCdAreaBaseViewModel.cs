/*
 * Wraps a drawing of type T for binding. Reads pass straight through to the drawing, and each
 * writable property writes to the drawing only when the new value differs, then raises a property
 * change. In the other direction, the constructor subscribes to the drawing's two events. Their
 * handlers turn each change into a PropertyChanged for the matching property and re-raise it on
 * this view model's own CloudOfPointsChanged or DrawingPropertyChanged, whose subscribers live in
 * the two UiWeakEvent fields. Cleanup removes the constructor's subscriptions and empties both
 * subscriber lists.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.Filters;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.Native.Drawing;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.Drawing;

public abstract class DrawingCdAreaBaseViewModel<T> : RepositoryBindingBase
    , IDrawingCdAreaBaseViewModel<T> where T : class, IDrawing2CdAreaBase
{
    /// <summary>
    /// Subscriber list behind this view model's DrawingPropertyChanged. It is filled through the
    /// event accessors below and fired by Drawing_DrawingPropertyChanged after every change the
    /// drawing reports.
    /// </summary>
    readonly UiWeakEvent drawingChangeWeakEvent = new("Drawing Change Event");
    /// <summary>
    /// Subscriber list behind CloudOfPointsChanged. It is fired by Drawing_CloudOfPointsChanged
    /// only after the PropertyChanged for CloudOfPoints has been raised.
    /// </summary>
    readonly UiWeakEvent hitPointCloudChangeWeakEvent = new("HitPointCloud Change Event");

    /// <summary>
    /// Stores the drawing before subscribing, because both handlers read this.Drawing. A null
    /// drawing makes the first subscription throw NullReferenceException. The subscriptions stay in
    /// place until Cleanup removes them.
    /// </summary>
    protected DrawingCdAreaBaseViewModel(T drawing)
    {
        this.Drawing = drawing;
        this.Drawing.CloudOfPointsChanged += this.Drawing_CloudOfPointsChanged;
        this.Drawing.DrawingPropertyChanged += this.Drawing_DrawingPropertyChanged;
    }

    /// <summary>
    /// Returns the drawing's list as it is at the moment of the read. Bindings learn that it
    /// changed through Drawing_CloudOfPointsChanged.
    /// </summary>
    public IReadOnlyList<PositionOfCdArea> CloudOfPoints => this.Drawing.CloudOfPoints;

    /// <summary>
    /// The accessors route subscribers into hitPointCloudChangeWeakEvent instead of a delegate
    /// field on this class, so Cleanup can drop them all with one Clear.
    /// </summary>
    public event EventHandler<EventArgs> CloudOfPointsChanged
    {
        add => this.hitPointCloudChangeWeakEvent.Add(value);
        remove => this.hitPointCloudChangeWeakEvent.Remove(value);
    }

    #region IDrawingBaseViewModel implementation

    /// <summary>
    /// Carries the Drawing2PropertyKind of every change the drawing reports, including kinds for
    /// which no PropertyChanged is raised here.
    /// </summary>
    public event EventHandler<EventArgs<Drawing2PropertyKind>> DrawingPropertyChanged
    {
        add => this.drawingChangeWeakEvent.Add(value);
        remove => this.drawingChangeWeakEvent.Remove(value);
    }

    /// <summary>
    /// The bounding values are read-only here. Their PropertyChanged comes only from the matching
    /// DrawingCdArea_Bounding cases in Drawing_DrawingPropertyChanged.
    /// </summary>
    public int BoundingBottom => this.Drawing.BoundingBottom;

    public int BoundingHeight => this.Drawing.BoundingHeight;

    public int BoundingTop => this.Drawing.BoundingTop;

    /// <summary>
    /// When == reports the same value, the setter returns without writing to the drawing or
    /// notifying anyone.
    /// </summary>
    public IStateDataBase CurrentActiveStateData
    {
        get => this.Drawing.CurrentActiveState;
        set
        {
            if (this.Drawing.CurrentActiveState == value)
            {
                return;
            }

            // The drawing is updated before the notification, so listeners that read
            // CurrentActiveStateData in response see the new value.
            this.Drawing.CurrentActiveState = value;
            this.OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Follows the same compare, write, then notify order as CurrentActiveStateData.
    /// </summary>
    public IStateFilter CurrentStateFilter
    {
        get => this.Drawing.CurrentFilter;
        set
        {
            if (this.Drawing.CurrentFilter == value)
            {
                return;
            }

            this.Drawing.CurrentFilter = value;
            this.OnAutoPropertyChanged();
        }
    }

    public CloudEffectKind CloudKind => this.Drawing.CloudKind;

    /// <summary>
    /// Exposes the drawing through the non-generic interface, typed as its base drawing interface.
    /// Callers holding this class directly use the public Drawing of type T instead.
    /// </summary>
    IDrawing2CdAreaBase IDrawingCdAreaBaseViewModel.Drawing => this.Drawing;

    /// <summary>
    /// Skips both the write and the notification when the mode is unchanged.
    /// </summary>
    public WorkingModeKind WorkingMode
    {
        get => this.Drawing.WorkingMode;
        set
        {
            if (this.Drawing.WorkingMode == value)
            {
                return;
            }

            this.Drawing.WorkingMode = value;
            this.OnAutoPropertyChanged();
        }
    }

    public DrawingToolKind ToolKind => this.Drawing.ToolKind;

    /// <summary>
    /// This is an explicit implementation, so inside this class it can only be named through an
    /// interface cast, as the Graspers case below does.
    /// </summary>
    IReadOnlyList<PositionOfCdArea> IDrawingCdAreaBaseViewModel.Graspers => this.Drawing.Graspers;

    /// <summary>
    /// Grasper calls pass straight to the drawing and raise nothing here. A resulting Graspers
    /// change reaches bindings only if the drawing reports DrawingCdArea_Graspers.
    /// </summary>
    public void ResetAllGraspers() => this.Drawing.ResetAllGraspers();

    /// <summary>
    /// Every Kw member casts Drawing to IKwDrawing2 on each access. A drawing that does not
    /// implement that interface makes the cast throw InvalidCastException.
    /// </summary>
    public IReadOnlyList<KwLayer?> KwLayersOfDrawingElement
    {
        get => ((IKwDrawing2)this.Drawing).KwLayersOfDrawingElement;
        set
        {
            if (((IKwDrawing2)this.Drawing).KwLayersOfDrawingElement == value)
            {
                return;
            }

            ((IKwDrawing2)this.Drawing).KwLayersOfDrawingElement = value;
            this.OnAutoPropertyChanged();
        }
    }

    public Dimension<int> KwLayerFilterSizeOfDrawingElement
    {
        get => ((IKwDrawing2)this.Drawing).KwLayerFilterSizeOfDrawingElement;
        set
        {
            if (((IKwDrawing2)this.Drawing).KwLayerFilterSizeOfDrawingElement == value)
            {
                return;
            }

            ((IKwDrawing2)this.Drawing).KwLayerFilterSizeOfDrawingElement = value;
            this.OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Explicit implementation of IKwDrawingViewModel, reachable only through that interface.
    /// </summary>
    Position<KwLayer> IKwDrawingViewModel.KwLayerInfoOfFirstRowColumnOfDrawingElement
    {
        get => ((IKwDrawing2)this.Drawing).KwLayerInfoOfFirstRowColumnOfDrawingElement;
        set
        {
            if (((IKwDrawing2)this.Drawing).KwLayerInfoOfFirstRowColumnOfDrawingElement == value)
            {
                return;
            }

            ((IKwDrawing2)this.Drawing).KwLayerInfoOfFirstRowColumnOfDrawingElement = value;
            this.OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// As with the other Kw members, none of the DrawingCdArea cases below raises PropertyChanged
    /// for this value. Only this setter reports it.
    /// </summary>
    public bool HasKwLayerInfoOfFirstRowColumnOfDrawingElement
    {
        get => ((IKwDrawing2)this.Drawing).HasKwLayerInfoOfFirstRowColumnOfDrawingElement;
        set
        {
            if (((IKwDrawing2)this.Drawing).HasKwLayerInfoOfFirstRowColumnOfDrawingElement == value)
            {
                return;
            }

            ((IKwDrawing2)this.Drawing).HasKwLayerInfoOfFirstRowColumnOfDrawingElement = value;
            this.OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// The position is forwarded unchanged. Any range check or ordering of start, move and end is
    /// up to the drawing.
    /// </summary>
    public void SetEndGrasper(PositionOfCdArea position) => this.Drawing.SetEndGrasper(position);

    public void SetMoveGrasper(PositionOfCdArea position) => this.Drawing.SetMoveGrasper(position);

    public void SetStartGrasper(PositionOfCdArea position) => this.Drawing.SetStartGrasper(position);

    /// <summary>
    /// Same pattern: compare, write to the drawing, then notify, with nothing done when the value
    /// is equal.
    /// </summary>
    public Dimension<int> SizeOfDrawingElement
    {
        get => this.Drawing.SizeOfDrawingElement;
        set
        {
            if (this.Drawing.SizeOfDrawingElement == value)
            {
                return;
            }

            this.Drawing.SizeOfDrawingElement = value;
            this.OnAutoPropertyChanged();
        }
    }

    public KwLayer KwLayerMode
    {
        get => ((IKwDrawing2)this.Drawing).KwLayerMode;
        set
        {
            if (((IKwDrawing2)this.Drawing).KwLayerMode == value)
            {
                return;
            }

            ((IKwDrawing2)this.Drawing).KwLayerMode = value;
            this.OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Uses the static object.Equals, which treats two nulls as equal and otherwise calls the
    /// stored list's own Equals. If that list type does not override Equals, a new list with the
    /// same items still counts as a change and is written and reported.
    /// </summary>
    public IReadOnlyList<RasterImageControlDataKind> VisibleControlDataKinds
    {
        get => this.Drawing.VisibleControlDataKinds;
        set
        {
            if (Equals(this.Drawing.VisibleControlDataKinds, value))
            {
                return;
            }

            this.Drawing.VisibleControlDataKinds = value;
            this.OnAutoPropertyChanged();
        }
    }

    #endregion IDrawingBaseViewModel implementation

    /// <summary>
    /// Set once in the constructor and never replaced, so every member and both handlers work on
    /// the same drawing.
    /// </summary>
    public T Drawing { get; }

    public void Reset() => this.Drawing.Reset();

    #region overrides

    /// <summary>
    /// Detaches from the drawing so its events no longer reach this instance, then empties both
    /// subscriber lists so this view model's own listeners are released too. Afterwards the
    /// properties still read and write the drawing, but drawing events are no longer forwarded.
    /// </summary>
    public override void Cleanup()
    {
        this.Drawing.CloudOfPointsChanged -= this.Drawing_CloudOfPointsChanged;
        this.Drawing.DrawingPropertyChanged -= this.Drawing_DrawingPropertyChanged;

        this.drawingChangeWeakEvent.Clear();
        this.hitPointCloudChangeWeakEvent.Clear();
    }

    /// <summary>
    /// A language switch only needs Translation refreshed, because the drawing data itself does not
    /// change.
    /// </summary>
    public override void ChangeLanguage() =>
        this.OnPropertyChanged(() => this.Translation);

    #endregion overrides

    #region event handling handling

    /// <summary>
    /// Raises PropertyChanged first so bindings refresh, then fires CloudOfPointsChanged with this
    /// view model, not the drawing, as the sender.
    /// </summary>
    void Drawing_CloudOfPointsChanged(object sender, EventArgs e)
    {
        this.OnPropertyChanged(() => this.CloudOfPoints);
        this.hitPointCloudChangeWeakEvent.FireEvent(this, new EventArgs());
    }

    /// <summary>
    /// Maps each reported kind to a PropertyChanged for the matching property. A kind not listed
    /// falls through the switch without a notification, but every kind is then forwarded unchanged.
    /// For example, DrawingCdArea_BoundingTop raises PropertyChanged for BoundingTop and then fires
    /// DrawingPropertyChanged carrying DrawingCdArea_BoundingTop.
    /// </summary>
    void Drawing_DrawingPropertyChanged(object sender, Drawing2PropertyKind e)
    {
        switch (e)
        {
            case Drawing2PropertyKind.DrawingCdArea_CurrentActiveState:
                this.OnPropertyChanged(() => this.CurrentActiveStateData);
                break;

            case Drawing2PropertyKind.DrawingCdArea_CurrentFilter:
                this.OnPropertyChanged(() => this.CurrentStateFilter);
                break;

            case Drawing2PropertyKind.DrawingCdArea_VisibleControlDataKinds:
                this.OnPropertyChanged(() => this.VisibleControlDataKinds);
                break;

            case Drawing2PropertyKind.DrawingCdArea_SizeOfDrawingElement:
                this.OnPropertyChanged(() => this.SizeOfDrawingElement);
                break;

            case Drawing2PropertyKind.DrawingCdArea_WorkingMode:
                this.OnPropertyChanged(() => this.WorkingMode);
                break;

            case Drawing2PropertyKind.DrawingCdArea_ToolKind:
                this.OnPropertyChanged(() => this.ToolKind);
                break;

            case Drawing2PropertyKind.DrawingCdArea_CloudKind:
                this.OnPropertyChanged(() => this.CloudKind);
                break;

            case Drawing2PropertyKind.DrawingCdArea_BoundingBottom:
                this.OnPropertyChanged(() => this.BoundingBottom);
                break;

            case Drawing2PropertyKind.DrawingCdArea_BoundingTop:
                this.OnPropertyChanged(() => this.BoundingTop);
                break;

            case Drawing2PropertyKind.DrawingCdArea_BoundingHeight:
                this.OnPropertyChanged(() => this.BoundingHeight);
                break;

            case Drawing2PropertyKind.DrawingCdArea_Graspers:
                // Graspers is implemented explicitly, so the expression casts this to the
                // interface in order to name it.
                this.OnPropertyChanged(() => ((IDrawingCdAreaBaseViewModel)this).Graspers);
                break;
        }

        // Runs after the switch for every kind, so subscribers always see the raw kind, even when
        // no property notification was raised.
        this.drawingChangeWeakEvent.FireEvent(this, new EventArgs<Drawing2PropertyKind>(e));
    }

    #endregion event handling handling
}
