/*
 * Holds one rail for the Yd detail view: a visibility flag that starts true, plus two track value
 * view models, A and B. Each setter returns early when the new value equals the current one,
 * comparing the tracks by reference, so a change notification is raised only on an actual change.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YdiRef;

namespace Phx.Components.UI.VmControls.Common.Tables.Ydi.DetailView;

public class YdRailViewModel : BindingBase
{
    bool isVisible = true;
    ITableItemNodeYdiTrackValueViewModel trackA;
    ITableItemNodeYdiTrackValueViewModel trackB;

    public bool IsVisible
    {
        get => isVisible;
        set
        {
            if (IsVisible == value)
            {
                return;
            }

            isVisible = value;
            OnAutoPropertyChanged();
        }
    }

    public ITableItemNodeYdiTrackValueViewModel TrackA
    {
        get => trackA;
        set
        {
            if (TrackA == value)
            {
                return;
            }

            trackA = value;
            OnAutoPropertyChanged();
        }
    }

    public ITableItemNodeYdiTrackValueViewModel TrackB
    {
        get => trackB;
        set
        {
            if (TrackB == value)
            {
                return;
            }

            trackB = value;
            OnAutoPropertyChanged();
        }
    }
}
