/*
 * Wraps a drawing of type T for binding. Getters pass through to the drawing, and each writable
 * property writes to it only when the value differs, then raises a property change. The
 * constructor subscribes to the drawing's two events. The handlers turn each change into a
 * PropertyChanged for the matching property and re-raise it on this view model's
 * CloudOfPointsChanged or DrawingPropertyChanged, whose subscribers are held in two UiWeakEvent
 * fields. Cleanup undoes the subscriptions and empties both subscriber lists.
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

public abstract class DrawingNdBarAreaBaseViewModel<T> : RepositoryBindingBase
    , IDrawingNdBarAreaBaseViewModel<T> where T : class, IDrawing2NdBarAreaBase
{
    /// <summary>
    /// Subscriber list behind DrawingPropertyChanged. Drawing_DrawingPropertyChanged fires it after
    /// every change the drawing reports.
    /// </summary>
    readonly UiWeakEvent drawingChangeWeakEvent = new("Drawing Change Event");
    /// <summary>
    /// Subscriber list behind CloudOfPointsChanged. It is fired only after the PropertyChanged for
    /// CloudOfPoints has been raised.
    /// </summary>
    readonly UiWeakEvent hitPointCloudChangeWeakEvent = new("HitPointCloud Change Event");

    /// <summary>
    /// Stores the drawing before subscribing, because both handlers read this.Drawing. A null
    /// drawing makes the first subscription throw NullReferenceException.
    /// </summary>
    protected DrawingNdBarAreaBaseViewModel(T drawing)
    {
        this.Drawing = drawing;
        this.Drawing.CloudOfPointsChanged += this.Drawing_CloudOfPointsChanged;
        this.Drawing.DrawingPropertyChanged += this.Drawing_DrawingPropertyChanged;
    }

    #region IDrawingBaseViewModel implementation

    /// <summary>
    /// Delivers every Drawing2PropertyKind the drawing reports, including kinds for which this
    /// class raises no PropertyChanged.
    /// </summary>
    public event EventHandler<EventArgs<Drawing2PropertyKind>> DrawingPropertyChanged
    {
        add => this.drawingChangeWeakEvent.Add(value);
        remove => this.drawingChangeWeakEvent.Remove(value);
    }

    /// <summary>
    /// Horizontal bounds are read-only here. They are refreshed only by the
    /// DrawingNdBarArea_Bounding cases of Drawing_DrawingPropertyChanged.
    /// </summary>
    public int BoundingLeft => this.Drawing.BoundingLeft;

    public int BoundingRight => this.Drawing.BoundingRight;

    public int BoundingWidth => this.Drawing.BoundingWidth;

    /// <summary>
    /// An unchanged value returns early, so the drawing is not written and nothing is raised.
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

            // Writing to the drawing before notifying means listeners that read the property back
            // get the new value.
            this.Drawing.CurrentActiveState = value;
            this.OnAutoPropertyChanged();
        }
    }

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
    /// </summary>
    IDrawing2NdBarAreaBase IDrawingNdBarAreaBaseViewModel.Drawing => this.Drawing;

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
    /// Every Kw member casts Drawing to IKwDrawing2 on each access. A drawing that does not
    /// implement it makes the cast throw InvalidCastException.
    /// </summary>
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
    /// Explicit implementation, reachable only through IKwDrawingViewModel.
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
    /// None of the DrawingNdBarArea cases below refreshes this value, so only this setter reports a
    /// change to it.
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
    /// This is an explicit implementation, which is why the Graspers case below casts this to the
    /// interface to name it.
    /// </summary>
    IReadOnlyList<PositionOfNdBarArea> IDrawingNdBarAreaBaseViewModel.Graspers => this.Drawing.Graspers;

    /// <summary>
    /// Grasper calls go straight to the drawing and raise nothing here. Bindings hear of the result
    /// only if the drawing reports DrawingNdBarArea_Graspers.
    /// </summary>
    public void ResetAllGraspers() => this.Drawing.ResetAllGraspers();

    public void SetEndGrasper(PositionOfNdBarArea position) => this.Drawing.SetEndGrasper(position);

    public void SetMoveGrasper(PositionOfNdBarArea position) => this.Drawing.SetMoveGrasper(position);

    public void SetStartGrasper(PositionOfNdBarArea position) => this.Drawing.SetStartGrasper(position);

    /// <summary>
    /// Compare, write, then notify. Equal values are ignored.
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

    /// <summary>
    /// Arrays do not override Equals, so object.Equals compares them by reference, apart from two
    /// nulls counting as equal. A new array with the same items is therefore written and reported,
    /// while changing elements inside the stored array goes unnoticed here.
    /// </summary>
    public RasterImageColumnDataKind[] VisibleColumnDataKinds
    {
        get => this.Drawing.VisibleColumnDataKinds;
        set
        {
            if (Equals(this.Drawing.VisibleColumnDataKinds, value))
            {
                return;
            }

            this.Drawing.VisibleColumnDataKinds = value;
            this.OnAutoPropertyChanged();
        }
    }

    #endregion IDrawingBaseViewModel implementation

    /// <summary>
    /// Assigned once in the constructor, so every member and both handlers work on the same
    /// drawing.
    /// </summary>
    public T Drawing { get; }

    /// <summary>
    /// Returns the drawing's current list, and Drawing_CloudOfPointsChanged tells bindings when it
    /// changes.
    /// </summary>
    public IReadOnlyList<PositionOfNdBarArea> CloudOfPoints => this.Drawing.CloudOfPoints;

    /// <summary>
    /// Subscribers are kept in hitPointCloudChangeWeakEvent, so Cleanup can drop them all at once.
    /// </summary>
    public event EventHandler<EventArgs> CloudOfPointsChanged
    {
        add => this.hitPointCloudChangeWeakEvent.Add(value);
        remove => this.hitPointCloudChangeWeakEvent.Remove(value);
    }

    #region overrides

    /// <summary>
    /// Unsubscribes from the drawing so its events stop reaching this instance, then clears both
    /// subscriber lists. Properties keep working on the drawing afterwards, but no drawing event is
    /// forwarded.
    /// </summary>
    public override void Cleanup()
    {
        this.Drawing.CloudOfPointsChanged -= this.Drawing_CloudOfPointsChanged;
        this.Drawing.DrawingPropertyChanged -= this.Drawing_DrawingPropertyChanged;

        this.drawingChangeWeakEvent.Clear();
        this.hitPointCloudChangeWeakEvent.Clear();
    }

    /// <summary>
    /// Only Translation depends on the language, so only that property is reported.
    /// </summary>
    public override void ChangeLanguage() =>
        this.OnPropertyChanged(() => this.Translation);

    #endregion overrides

    #region event handling handling

    /// <summary>
    /// Raises PropertyChanged first so bindings refresh, then fires CloudOfPointsChanged with this
    /// view model as the sender.
    /// </summary>
    void Drawing_CloudOfPointsChanged(object sender, EventArgs e)
    {
        this.OnPropertyChanged(() => this.CloudOfPoints);
        this.hitPointCloudChangeWeakEvent.FireEvent(this, new EventArgs());
    }

    /// <summary>
    /// Maps each reported kind to a PropertyChanged for the matching property, and unlisted kinds
    /// pass without a notification. For example, DrawingNdBarArea_BoundingWidth raises
    /// PropertyChanged for BoundingWidth and then fires DrawingPropertyChanged carrying that same
    /// kind.
    /// </summary>
    void Drawing_DrawingPropertyChanged(object sender, Drawing2PropertyKind e)
    {
        switch (e)
        {
            case Drawing2PropertyKind.DrawingNdBarArea_CurrentActiveState:
                this.OnPropertyChanged(() => this.CurrentActiveStateData);
                break;

            case Drawing2PropertyKind.DrawingNdBarArea_CurrentFilter:
                this.OnPropertyChanged(() => this.CurrentStateFilter);
                break;

            case Drawing2PropertyKind.DrawingNdBarArea_VisibleColumnDataKinds:
                this.OnPropertyChanged(() => this.VisibleColumnDataKinds);
                break;

            case Drawing2PropertyKind.DrawingNdBarArea_SizeOfDrawingElement:
                this.OnPropertyChanged(() => this.SizeOfDrawingElement);
                break;

            case Drawing2PropertyKind.DrawingNdBarArea_WorkingMode:
                this.OnPropertyChanged(() => this.WorkingMode);
                break;

            case Drawing2PropertyKind.DrawingNdBarArea_ToolKind:
                this.OnPropertyChanged(() => this.ToolKind);
                break;

            case Drawing2PropertyKind.DrawingNdBarArea_CloudKind:
                this.OnPropertyChanged(() => this.CloudKind);
                break;

            case Drawing2PropertyKind.DrawingNdBarArea_BoundingLeft:
                this.OnPropertyChanged(() => this.BoundingLeft);
                break;

            case Drawing2PropertyKind.DrawingNdBarArea_BoundingRight:
                this.OnPropertyChanged(() => this.BoundingRight);
                break;

            case Drawing2PropertyKind.DrawingNdBarArea_BoundingWidth:
                this.OnPropertyChanged(() => this.BoundingWidth);
                break;

            case Drawing2PropertyKind.DrawingNdBarArea_Graspers:
                this.OnPropertyChanged(() => ((IDrawingNdBarAreaBaseViewModel)this).Graspers);
                break;
        }

        // Runs for every kind after the switch, so subscribers receive the raw kind even when no
        // property notification was raised.
        this.drawingChangeWeakEvent.FireEvent(this, new EventArgs<Drawing2PropertyKind>(e));
    }

    /// <summary>
    /// Resets the drawing itself. Any resulting changes reach bindings only through the drawing's
    /// own events.
    /// </summary>
    public void Reset() => this.Drawing.Reset();

    #endregion event handling handling
}
