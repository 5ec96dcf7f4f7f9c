/*
 * Holds the interaction flags of one visual and raises DrawingStateChanged, with the kind of flag,
 * each time a setter actually changes a value; setting the same value again raises nothing.
 * DrawingVisualBase subscribes to this event and redraws on it. IsTarget and IsInactive exclude
 * each other, and the standard flag starts out true.
 */
namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals;

public class DrawingVisualState
{
    private bool isDrawingEcho;
    private bool isInactive;
    private bool isMouseOver;
    private bool isRelated;
    private bool isSelected;
    private bool isStandard;
    private bool isTarget;
    private bool isDragging;

    public DrawingVisualState()
    {
        // Starts as standard, so a new visual is drawn with its standard pen brush and fill.
        isStandard = true;
    }

    public bool IsDrawingEcho
    {
        get { return isDrawingEcho; }
        set
        {
            if (isDrawingEcho == value)
                return;

            isDrawingEcho = value;
            OnDrawingStateChanged(DrawingVisualStateKind.DrawingEcho);
        }
    }

    public bool IsDragging
    {
        get { return isDragging; }
        set
        {
            if (isDragging == value)
                return;

            isDragging = value;
            OnDrawingStateChanged(DrawingVisualStateKind.Drag);
        }
    }

    public bool IsInactive
    {
        get { return isInactive; }
        set
        {
            if (isInactive == value)
                return;

            isInactive = value;
            // Cleared through the field, so no Target event is raised and the single Inactive
            // event covers both changes.
            if (value)
                isTarget = false;

            OnDrawingStateChanged(DrawingVisualStateKind.Inactive);
        }
    }

    public bool IsMouseOver
    {
        get { return isMouseOver; }
        set
        {
            if (isMouseOver == value)
                return;

            isMouseOver = value;
            OnDrawingStateChanged(DrawingVisualStateKind.MouseOver);
        }
    }

    public bool IsRelated
    {
        get { return isRelated; }
        set
        {
            if (isRelated == value)
                return;

            isRelated = value;
            OnDrawingStateChanged(DrawingVisualStateKind.Related);
        }
    }

    public bool IsSelected
    {
        get { return isSelected; }
        set
        {
            if (isSelected == value)
                return;

            isSelected = value;
            OnDrawingStateChanged(DrawingVisualStateKind.Selected);
        }
    }

    public bool IsStandard
    {
        get { return isStandard; }
        set
        {
            if (isStandard == value)
                return;

            isStandard = value;
            OnDrawingStateChanged(DrawingVisualStateKind.Standard);
        }
    }

    public bool IsTarget
    {
        get { return isTarget; }
        set
        {
            if (isTarget == value)
                return;

            isTarget = value;

            // Turning target on clears inactive silently. Turning it off goes through the
            // IsMouseOver property, which may raise a MouseOver event before the Target event, so
            // a listener can redraw twice.
            if (value)
                isInactive = false;
            else
                this.IsMouseOver = false;

            OnDrawingStateChanged(DrawingVisualStateKind.Target);
        }
    }

    public event EventHandler<DrawingVisualStateKind>? DrawingStateChanged;

    /// <summary>
    /// Virtual, so a subclass can react to every flag change. With no subscribers the event is null
    /// and nothing is raised.
    /// </summary>
    protected virtual void OnDrawingStateChanged(DrawingVisualStateKind drawingVisualStateKind)
    {
        DrawingStateChanged?.Invoke(this, drawingVisualStateKind);
    }
}
