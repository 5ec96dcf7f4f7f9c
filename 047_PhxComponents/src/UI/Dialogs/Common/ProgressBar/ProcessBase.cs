/*
 * Base for UI-bound progress entries: each notifying property raises a change only when its value
 * differs, and ProgressBarUpdate, a callback yielding current and total progress, decides whether
 * a bar is shown.
 */
using System;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.Dialogs.Common.ProgressBar;

public abstract class ProcessBase : BindingBase
{
    #region Fields

    private double progressPercentage;
    private ProcessState state;
    private double currentProgress;
    private int totalProgress;
    private Func<(double CurrentProgress, int TotalProgress)> progressBarUpdate;

    #endregion

    #region Properties

    public string DisplayName { get; set; }

    public double CurrentProgress
    {
        get => currentProgress;
        set
        {
            // Changes smaller than 0.001 are ignored, so tiny floating-point updates raise no
            // notification.
            if (Math.Abs(value - currentProgress) < 0.001)
            {
                return;
            }

            currentProgress = value;
            OnPropertyChanged(() => CurrentProgress);
        }
    }

    public int TotalProgress
    {
        get => totalProgress;
        set
        {
            if (value == totalProgress)
            {
                return;
            }

            totalProgress = value;
            OnPropertyChanged(() => TotalProgress);
        }
    }

    public bool ShowsProgress => ProgressBarUpdate != null;

    public ProcessState State
    {
        get => state;
        set
        {
            if (value == state)
            {
                return;
            }

            state = value;
            OnPropertyChanged(() => State);
        }
    }

    public double ProgressPercentage
    {
        get => progressPercentage;
        set
        {
            // Uses exact equality here, unlike the tolerance used for CurrentProgress.
            if (value.Equals(progressPercentage))
            {
                return;
            }

            progressPercentage = value;
            OnPropertyChanged(() => ProgressPercentage);
        }
    }

    public Action ToDo { get; set; }

    public Func<(double CurrentProgress, int TotalProgress)> ProgressBarUpdate
    {
        get => progressBarUpdate;
        set
        {
            if (Equals(value, progressBarUpdate))
            {
                return;
            }

            progressBarUpdate = value;
            OnPropertyChanged(() => ProgressBarUpdate);
            // ShowsProgress is derived from this delegate, so its change is announced here too;
            // without this, bindings to ShowsProgress would not refresh.
            OnPropertyChanged(() => ShowsProgress);
        }
    }

    #endregion
}
