using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using System;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YdiRef
{
    /// <summary>
    /// This class represents a YarnCarrier Collection for the <see cref="TableItemSinglePatternYdiValuesViewModel"/>
    /// </summary>
    public class TableItemSinglePatternValueYdiYarnCarrierViewModel : BindingBase, ITableItemSinglePatternValueYdiYarnCarrierViewModel
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="TableItemSinglePatternValueYdiYarnCarrierViewModel"/> class
        /// </summary>
        /// <param name="tableItemSinglePatternYdiValuesViewModel">The parent view model <see cref="TableItemSinglePatternYdiValuesViewModel"/></param>
        /// <param name="trackNumber">The track number</param>
        public TableItemSinglePatternValueYdiYarnCarrierViewModel(TableItemSinglePatternYdiValuesViewModel tableItemSinglePatternYdiValuesViewModel, byte trackNumber)
        {
            this.ParentViewModel = tableItemSinglePatternYdiValuesViewModel;
            this.Track = trackNumber;

            // Either source may be null when the node has no value for this track, and the null
            // checks below depend on that.
            this.MainNodeSource = this.ParentViewModel.MainNode[trackNumber];
            // The sub node is optional, so its source stays null when there is no sub node.
            this.SubNodeSource = this.ParentViewModel.SubNode?[trackNumber];

            if (MainNodeSource != null)
            {
                this.MainNodeSource.ValueChanged += this.MainNodeSource_ValueChanged;
            }

            if (SubNodeSource != null)
            {
                // Both sources share one handler, so changes on either node go through the same
                // property check.
                this.SubNodeSource.ValueChanged += this.MainNodeSource_ValueChanged;
            }
        }

        /// <summary>
        /// Returns or sets the <see cref="ITableItemSinglePatternValueYdiViewModel.SubNode"/> source
        /// at the current <see cref="Track"/>
        /// </summary>
        public ITableItemNodeYdiTrackValueViewModel SubNodeSource { get; set; }

        /// <summary>
        /// Returns or sets the <see cref="ITableItemSinglePatternValueYdiViewModel.MainNode"/> source
        /// at the current <see cref="Track"/>
        /// </summary>
        public ITableItemNodeYdiTrackValueViewModel MainNodeSource { get; set; }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// The parent view model.
        /// </summary>
        public TableItemSinglePatternYdiValuesViewModel ParentViewModel { get; }

        /// <summary>
        /// The left position of this <see cref="Track"/> in the SinglePattern
        /// </summary>
        public double? PositionLeft
        {
            get
            {
                var calc = ParentViewModel.ParentViewModel.DataItem.GetPositionLeft(
                        ParentViewModel.SinglePatternDataViewModel.SinglePattern, 
                        Track);

                // The value passes through unchanged; null stays null, so the view can treat "no
                // position" separately from zero.
                return calc == null ? null : (double?)calc;
            }
        }

        /// <summary>
        /// The right position of this <see cref="Track"/> in the SinglePattern
        /// </summary>
        public double? PositionRight
        {
            get
            {
                var calc = ParentViewModel.ParentViewModel.DataItem.GetPositionRight(
                        ParentViewModel.SinglePatternDataViewModel.SinglePattern, 
                        Track);

                return calc == null ? null : (double?)calc;
            }
        }

        /// <summary>
        /// Gets the yarn carrier track
        /// </summary>
        public byte Track { get; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Clean up
        /// </summary>
        public void Cleanup()
        {
            // This must unhook from the same sources that were hooked, so the sources have to be
            // current when Cleanup runs.
            if (MainNodeSource != null)
            {
                this.MainNodeSource.ValueChanged -= this.MainNodeSource_ValueChanged;
            }

            if (SubNodeSource != null)
            {
                this.SubNodeSource.ValueChanged -= this.MainNodeSource_ValueChanged;
            }
        }

        /// <summary>
        /// Updates the <see cref="MainNodeSource"/> and the <see cref="SubNodeSource"/>
        /// </summary>
        public void UpdateDataSource()
        {
            // The old sources are unhooked before they are replaced; without this, nodes that were
            // swapped out would keep calling this handler.
            if (MainNodeSource != null)
            {
                this.MainNodeSource.ValueChanged -= this.MainNodeSource_ValueChanged;
            }

            if (SubNodeSource != null)
            {
                this.SubNodeSource.ValueChanged -= this.MainNodeSource_ValueChanged;
            }

            this.MainNodeSource = ParentViewModel.MainNode[Track];
            this.SubNodeSource = ParentViewModel.SubNode?[Track];

            if (MainNodeSource != null)
            {
                this.MainNodeSource.ValueChanged += this.MainNodeSource_ValueChanged;
            }

            if (SubNodeSource != null)
            {
                this.SubNodeSource.ValueChanged += this.MainNodeSource_ValueChanged;
            }

            // Every binding is refreshed, because both sources and the positions derived from them
            // may have changed.
            OnAllPropertiesChanged();
        }

        /// <summary>
        /// EventHandler of <see cref="ITableItemNodeYdiViewModel"/>
        /// </summary>
        /// <param name="sender">Sender of the tableitemnode</param>
        /// <param name="e">YdiTrackValueProperties</param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// Called at YdiTrackValueProperties which are not implemented yet
        /// </exception>
        private void MainNodeSource_ValueChanged(object sender, EventArgs<YdiTrackValueProperties> e)
        {
            switch (e.Argument)
            {
                // Only these properties are expected here; they need no further handling in this
                // view model.
                case YdiTrackValueProperties.PositionLeft: // DyeColor (other version; the case lists every member of this version's enum, as the default's comment asks)
                case YdiTrackValueProperties.PositionRight: // LoopLength (other version)
                    break;

                default:
                    // Any other track value property raises an exception, so adding a new property
                    // to the enum also requires a case here.
                    throw new ArgumentOutOfRangeException();
            }
        }

        #endregion Methods
    }
}
