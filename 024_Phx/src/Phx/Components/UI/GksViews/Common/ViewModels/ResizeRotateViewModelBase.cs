/*
 * Base for view models that can be moved and rotated: it holds a position and two angles with
 * change notification, and leaves the handling of finished moves and rotations to derived classes.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.GksViews.Common.Messages;
using Phx.Components.UI.GksViews.Common.Resources.ShapeElementsControl;
using System;
using System.Windows;
using Phx.Components.UI.GksViews.Common.Resources.ShapeElements.SewLine;

namespace Phx.Components.UI.GksViews.Common.ViewModels;

public abstract class ResizeRotateViewModelBase : ViewModelBase
{
#region public properties
    public virtual double Left
    {
        get => left;
        set
        {
            // Changes smaller than 0.01 are dropped without notification. For example, with left
            // at 10.000, setting 10.005 keeps 10.000, while 10.02 is stored and notified. Each of
            // the four properties applies this same tolerance.
            if (Math.Abs(left - value) < 0.01)
            {
                return;
            }

            left = value;
            OnAutoPropertyChanged();
        }
    }
        
    public virtual double Top
    {
        get => top;
        set
        {
            if (Math.Abs(top - value) < 0.01)
            {
                return;
            }

            top = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Gets or sets the angle.
    /// </summary>
    /// <value>The angle.</value>
    public virtual double NegatedAngle
    {
        get => negatedAngle;
        set
        {
            if (Math.Abs(negatedAngle - value) < 0.01)
            {
                return;
            }

            negatedAngle = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Get or sets the current angle
    /// </summary>
    public virtual double CurrentAngle
    {
        get => currentAngle;
        set
        {
            if (Math.Abs(currentAngle - value) < 0.01)
            {
                return;
            }

            currentAngle = value;
            OnAutoPropertyChanged();
        }
    }

    protected ResizeRotateViewModelBase()
    {
    }

#endregion

#region public methods

    /// <summary>
    /// Abstract, so each derived class must supply its own handling of a finished move and a
    /// finished rotation.
    /// </summary>
    public abstract void MoveCompleted(Point point);
    public abstract void RotationCompleted(double angle);

#endregion

#region private fields

    private double currentAngle;

    private double left;

    private double negatedAngle;

    private double top;
#endregion
}
