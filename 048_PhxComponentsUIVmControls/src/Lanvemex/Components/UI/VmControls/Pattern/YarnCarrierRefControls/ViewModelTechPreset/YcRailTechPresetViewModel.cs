namespace Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.ViewModelTechPreset
{
    using Phx.Components.Infrastructure;
    using Phx.Components.UI.BasicControls.BaseClasses;
    using System.Collections.Generic;

    /// <summary>
    /// The yarn carrier rail technical preset view model
    /// </summary>
    public class YcRailTechPresetViewModel : BindingBase, ICleanup
    {
        #region *** fields ..............................................................................................

        /// <summary>
        /// <see cref="TrackA"/>
        /// </summary>
        private YcTrackTechPresetViewModel trackA;

        /// <summary>
        /// <see cref="TrackB"/>
        /// </summary>
        private YcTrackTechPresetViewModel trackB;


        #endregion *** fields ***********************************************************************************


        #region *** ctor ................................................................................................

        /// <summary> 
        /// Initializes a new instance of the <see cref="YcRailTechPresetViewModel"/> class.
        /// </summary>
        public YcRailTechPresetViewModel(YcDomainTechPresetViewModel parentViewModel)
        {
            this.ParentViewModel = parentViewModel;

            // Each track is built with this rail as its owner, so the parent reference must be set
            // first when a track reads it back during construction.
            this.trackA = new YcTrackTechPresetViewModel(this);
            this.trackB = new YcTrackTechPresetViewModel(this);

            return;
        }
        #endregion *** ctor *************************************************************************************


        #region *** properties ...........................................................................................

        /// <summary>
        /// Gets the parent view model.
        /// </summary>
        /// <value>
        /// The parent view model.
        /// </value>
        public YcDomainTechPresetViewModel ParentViewModel { get;  }
           

        /// <summary>
        /// Gets or sets the track A.
        /// </summary>
        /// <value>
        /// The track A.
        /// </value>
        public YcTrackTechPresetViewModel TrackA
        {
            get => this.trackA;
            set
            {
                // Assigning the same instance raises no notifications and leaves the old track
                // alive, so a track is never released here when it is replaced.
                if (!ReferenceEquals(this.trackA, value))
                {
                    this.trackA = value;

                    // Tracks is computed from the two fields on every read, so replacing a track
                    // must raise a change for Tracks as well, or bound lists keep showing the old
                    // track.
                    OnPropertyChanged(() => Tracks);
                    OnAutoPropertyChanged();
                }
            }
        }


        /// <summary>
        /// Gets or sets the track B.
        /// </summary>
        /// <value>
        /// The track B.
        /// </value>
        public YcTrackTechPresetViewModel TrackB
        {
            get => this.trackB;
            set
            {
                if (!ReferenceEquals(this.trackB, value))
                {
                    this.trackB = value;

                    OnPropertyChanged(() => Tracks);
                    OnAutoPropertyChanged();
                }
            }
        }


        /// <summary>
        /// Gets the tracks.
        /// </summary>
        /// <value>
        /// The tracks.
        /// </value>
        public IEnumerable<YcTrackTechPresetViewModel> Tracks => new List<YcTrackTechPresetViewModel>() { this.trackA, this.trackB };


        #endregion *** properties *******************************************************************************



        #region *** methods ..............................................................................................

        /// <summary>
        /// Cleanup.
        /// </summary>
        public void Cleanup()
        {
            // Both tracks are released before the fields are cleared. Calling Cleanup a second
            // time throws, since the fields are then null.
            this.trackA.Cleanup();
            this.trackB.Cleanup();

            // Clearing the fields raises no change notification, so bindings to TrackA, TrackB or
            // Tracks still hold the released tracks until they read again.
            this.trackA = null;
            this.trackB = null;

            return;
        }

        #endregion *** methods **********************************************************************************
    }
}
