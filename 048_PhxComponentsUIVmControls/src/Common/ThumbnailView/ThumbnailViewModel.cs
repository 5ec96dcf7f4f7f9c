namespace Phx.Components.UI.VmControls.Common.ThumbnailView
{
    using Phx.Components.UI.BasicControls.ActionCommands;
    using Phx.Components.UI.BasicControls.BaseClasses;

    /// <summary>
    /// The ViewModel for the ThumbnailView.
    /// </summary>
    [HelpTopicAttribute(HelpTopicId.ModuleAttribute_Known)]
    public class ThumbnailViewModel : ViewModelBase
    {
        /// <summary>
        /// This is a plain state holder. The owner sets these values and commands; nothing here
        /// loads or renders images.
        /// </summary>
        private byte[] thumbnailData;
        private bool isFirmware;
        private bool isFromDb;
        private ActionCommand thumbnailRefreshCommand;
        private ActionCommand thumbnailBrowseCommand;

        /// <summary>
        /// Gets or sets an ICommand that browses for a custom thumbnail.
        /// </summary>
        public ActionCommand ThumbnailBrowseCommand
        {
            get
            {
                return this.thumbnailBrowseCommand;
            }

            set
            {
                // The commands are replaceable, so the setter notifies the view that its bindings
                // need to be rebound.
                this.thumbnailBrowseCommand = value;
                this.OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets an ICommand that refreshes the thumbnail.
        /// </summary>
        public ActionCommand ThumbnailRefreshCommand
        {
            get
            {
                return this.thumbnailRefreshCommand;
            }

            set
            {
                this.thumbnailRefreshCommand = value;
                this.OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the thumbnail data presented to the view.
        /// </summary>
        public byte[] ThumbnailData
        {
            get
            {
                return this.thumbnailData;
            }

            set
            {
                // The comparison is by reference. A new array with identical bytes still raises a
                // change notification.
                if (this.thumbnailData != value)
                {
                    this.thumbnailData = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this module is firmware.
        /// </summary>
        /// <value>
        ///   <c>True</c> if firmware, <c>false</c> if not.
        /// </value>
        public bool IsFirmware
        {
            get
            {
                return this.isFirmware;
            }

            set
            {
                if (this.isFirmware != value)
                {
                    this.isFirmware = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this module is from the database.
        /// </summary>
        /// <value>
        ///   <c>True</c> if from database, <c>false</c> if not.
        /// </value>
        public bool IsFromDb
        {
            get
            {
                return this.isFromDb;
            }

            set
            {
                if (this.isFromDb != value)
                {
                    this.isFromDb = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }
    }
}
