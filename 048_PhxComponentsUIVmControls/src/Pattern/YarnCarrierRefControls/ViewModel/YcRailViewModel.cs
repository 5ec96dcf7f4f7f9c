/*
 * Holds one rail's two track view models, built in the constructor with this rail as their parent,
 * and offers them singly and as the pair Tracks for binding. Swapping a track notifies both that
 * property and Tracks; Cleanup cleans both tracks and drops them.
 */
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.ViewModel
{
    /// <summary>
    /// One rail of the yarn carrier park: the two tracks it carries (as the technic preset rail).
    /// </summary>
    public class YcRailViewModel : BindingBase, ICleanup
    {
        private YcTrackViewModel trackA;
        private YcTrackViewModel trackB;

        public YcRailViewModel(YcDomainViewModel parentViewModel)
        {
            // Set first: each track reads the domain through this rail while it is built.
            ParentViewModel = parentViewModel;
            trackA = new YcTrackViewModel(this);
            trackB = new YcTrackViewModel(this);
        }

        public YcDomainViewModel ParentViewModel { get; }

        public YcTrackViewModel TrackA
        {
            get => trackA;
            set
            {
                if (!ReferenceEquals(trackA, value))
                {
                    trackA = value;
                    // Tracks builds a fresh list from the fields on every read, so bound views
                    // only see the new track if Tracks is announced too.
                    OnPropertyChanged(() => Tracks);
                    OnAutoPropertyChanged();
                }
            }
        }

        public YcTrackViewModel TrackB
        {
            get => trackB;
            set
            {
                if (!ReferenceEquals(trackB, value))
                {
                    trackB = value;
                    OnPropertyChanged(() => Tracks);
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// After Cleanup this list holds two nulls.
        /// </summary>
        public IEnumerable<YcTrackViewModel> Tracks => new List<YcTrackViewModel> { trackA, trackB };

        public void Cleanup()
        {
            trackA?.Cleanup();
            trackB?.Cleanup();
            // With both fields null, a second Cleanup call skips the tracks through the null
            // checks above.
            trackA = null;
            trackB = null;
        }
    }
}
