using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Translation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YdiRef
{
    /// <summary>
    /// Ui-Wrapper for <see cref="ITableItemRefYdi"/>, containing an <see cref="SinglePattern"/>.
    /// </summary>
    public class TableItemSinglePatternYdiValuesViewModel : TableItemSinglePatternValuesViewModelBase<TableItemYdiViewModel, TableYdiViewModel, ITableItemRefYdi, ITableItemNodeYdiViewModel, ITableItemRefNodeYdi>, ITableItemSinglePatternValueYdiViewModel
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="TableItemSinglePatternYdiValuesViewModel"/> class
        /// </summary>
        /// <param name="parentViewModel">The parent view model</param>
        /// <param name="singlePatternDataViewModel">The single pattern view model</param>
        public TableItemSinglePatternYdiValuesViewModel(TableItemYdiViewModel parentViewModel, ISinglePatternDataViewModel singlePatternDataViewModel) 
            : base(parentViewModel, singlePatternDataViewModel)
        {
            // The items are filled in before the read-only wrapper is created; the wrapper only
            // reflects later changes to YarnCarrierItems.
            YarnCarrierItems = new ObservableCollection<ITableItemSinglePatternValueYdiYarnCarrierViewModel>();

            // One yarn carrier view model is created per track number, listing the main node's
            // tracks first.
            foreach (byte track in this.GetAllYarnCarrierNumbers())
            {
                YarnCarrierItems.Add(new TableItemSinglePatternValueYdiYarnCarrierViewModel(this, track));
            }

            YarnCarrierCollection = new ReadOnlyObservableCollection<ITableItemSinglePatternValueYdiYarnCarrierViewModel>(YarnCarrierItems);
        }

        #endregion Constructor

        #region Properties
        /// <summary>
        /// Returns the collection of the yarn carrier items
        /// </summary>
        public ReadOnlyObservableCollection<ITableItemSinglePatternValueYdiYarnCarrierViewModel> YarnCarrierCollection { get; }

        /// <summary>
        /// Returns the collection of the yarn carrier items
        /// </summary>
        public ObservableCollection<ITableItemSinglePatternValueYdiYarnCarrierViewModel> YarnCarrierItems { get; }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description => TranslationManager.GetTextByGID(this.ParentViewModel.DataItem.GetDescription(this.SinglePatternDataViewModel.SinglePattern));

        #endregion Properties

        #region Methods

        /// <summary>
        /// Add the change events for the node handling (<see cref="ITableItemNodeYdiViewModel"/>).
        /// </summary>
        /// <param name="item">The node vm</param>
        protected override void AddChangeHandler(ITableItemNodeYdiViewModel item)
        {
            // Adding and removing must use the same handler instance, so that RemoveChangeHandler
            // detaches what was attached.
            item.NodeChanged += this.NodeChanged;
        }

        /// <summary>
        /// Removes the change events for the node handling.
        /// </summary>
        /// <param name="item">The node vm</param>
        protected override void RemoveChangeHandler(ITableItemNodeYdiViewModel item)
        {
            item.NodeChanged -= this.NodeChanged;
        }

        /// <summary>
        /// Updates the after node add or remove.
        /// </summary>
        protected override void UpdateAfterNodeAddOrRemove()
        {
            // The description comes from the nodes, so adding or removing a node can change it.
            this.OnPropertyChanged(() => Description);
            // The sub node may have changed, so each track item takes its values from the current
            // nodes.
            foreach (var item in this.YarnCarrierItems.OfType<TableItemSinglePatternValueYdiYarnCarrierViewModel>())
            {
                item.UpdateDataSource();
            }
        }

        /// <summary>
        /// EventHandler for the NodeChanged event of a <see cref="ITableItemNodeYdiViewModel"/>.
        /// </summary>
        /// <param name="sender">Sender of the node.</param>
        /// <param name="e">The changed node property</param>
        private void NodeChanged(object sender, EventArgs<TableItemRefNodeYdiProperties> e)
        {
            switch (e.Argument)
            {
                case TableItemRefNodeYdiProperties.SinglePatternKey:
                    this.OnPropertyChanged(() => Description);
                    break;
            }
        }

        /// <summary>
        /// Return all yarncarriers that are used by the <see cref="ITableItemRefNodeYdi"/>
        /// </summary>
        /// <returns>List of <see cref="IYdiTrackValue.Track"/></returns>
        private List<byte> GetAllYarnCarrierNumbers()
        {
            var ret = new List<byte>();
            // This is null when no pattern collection is available. The loops below then run zero
            // times and the list stays empty.
            int? cycleSettings =
                ParentViewModel.ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel?.MachineDataViewModel
                    .MachineData.Attrib.TrackYcConfig.TrackCount;

            for (int i = 0; i < cycleSettings; i++)
            {
                // Tracks are expected to be numbered from 1 to TrackCount. First throws if a track
                // in that range is missing from the node.
                ret.Add(this.MainNode.TrackValues.First(x => x.Track == (i + 1)).Track);
            }

            //Get the tracks from the SubNode if it's used
            if (SubNode != null)
            {
                for (int i = 0; i < cycleSettings; i++)
                {
                    // Sub node tracks are appended after the main node tracks, so the same track
                    // numbers appear twice until the distinct step below.
                    ret.Add(this.SubNode.TrackValues.First(x => x.Track == (i + 1)).Track);
                }

                //Do a distinct to remove doubles 
                ret = ret.Distinct().ToList();
            }

            return ret;
        }
        #endregion Methods
    }
}
