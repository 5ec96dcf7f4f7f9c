using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using Phx.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YdiRef
{
    /// <summary>
    /// ViewModel of a <see cref="ITableItemRefNodeYdi"/> (Track depending values for Ydi).
    /// </summary>
    public class TableItemNodeYdiViewModel : TableItemNodeBaseViewModel<TableYdiViewModel, ITableItemRefNodeYdi>, ITableItemNodeYdiViewModel
    {
        #region Fields

        /// <summary>
        /// Helper instance that stores weakly referenced event handlers for the ItemChanged event in a UI-thread-safe way.
        /// </summary>
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

        #endregion

        #region Properties

        /// <summary>
        /// Collection of the track value items for the Ydi node
        /// </summary>
        private System.Collections.ObjectModel.Collection<ITableItemNodeYdiTrackValueViewModel> TrackValueItems { get; } = new Collection<ITableItemNodeYdiTrackValueViewModel>();

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parentViewModel">The parent view model on tableitem level</param>
        /// <param name="node">The underlying data instance of <see cref="ITableItemRefNodeYdi"/>.</param>
        public TableItemNodeYdiViewModel(TableItemYdiViewModel parentViewModel, ITableItemRefNodeYdi node)
            : base(parentViewModel.ParentViewModel, node)
        {
            // The parent is stored before the node event is hooked and the track values are built,
            // so every track value view model created below can already reach its parent.
            ParentViewModel = parentViewModel;
            NodeItem.NodeChanged += OnNodeChanged;
            InitTrackValues();
            // The read-only wrapper is a view over TrackValueItems, so the clear in Cleanup also
            // empties what callers see through it.
            TrackValueViewModelCollection = new ReadOnlyCollection<ITableItemNodeYdiTrackValueViewModel>(this.TrackValueItems);
        }

        /// <summary>
        /// Indexer for accessing the collection of the track value items for the Ydi node
        /// </summary>
        /// <param name="track">The track to search for</param>
        /// <returns>The track value item of the track, or null if none is found</returns>
        public ITableItemNodeYdiTrackValueViewModel this[byte track] => TrackValueItems.FirstOrDefault(itm => itm.Track == track);

        /// <summary>
        /// The YDI track viewmodel in which this node is placed.
        /// </summary>
        /// <value>The view model of parent ydi </value>
        public TableItemYdiViewModel ParentViewModel { get; }

        /// <summary>
        /// The parent view model as <see cref="ITableItemYdiViewModel"/>.
        /// </summary>
        public ITableItemYdiViewModel TableItemYdiViewModel => ParentViewModel;

        /// <summary>
        /// All track values of the nodeItem
        /// </summary>
        public IEnumerable<IYdiTrackValue> TrackValues => NodeItem.TrackValues;

        /// <summary>
        /// All track values of the nodeItem
        /// </summary>
        public ReadOnlyCollection<ITableItemNodeYdiTrackValueViewModel> TrackValueViewModelCollection { get; }

        #region Events

        /// <summary>
        /// Event, which is raised if the NodeChanged event of the underlying ITableItemRefNodeYdi is raised.
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefNodeYdiProperties>> NodeChanged
        {
            // Handlers are held weakly by UiWeakEvent, so a subscriber that never unsubscribes
            // does not keep itself alive through this node.
            add { itemChangedUiWeakEvent.Add(value); }
            remove { itemChangedUiWeakEvent.Remove(value); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Cleanup this viewmodel
        /// </summary>
        public override void Cleanup()
        {
            // Unhooking from the data node first stops late change events from reaching track
            // value items that are being cleaned up.
            NodeItem.NodeChanged -= OnNodeChanged;
            TrackValueItems.ForEach(itm => itm.Cleanup());
            TrackValueItems.Clear();
            itemChangedUiWeakEvent.Clear();
        }

        /// <summary>
        /// Index depending on the tableitem sortIndex
        /// </summary>
        public uint? YdiIndexSortable
        {
            get
            {
                if (ParentViewModel.YdiIndex.HasValue)
                {
                    if (IsMainNode)
                    {
                        // The main node sorts at the base slot of its entry, for example YdiIndex
                        // 3 gives 3000.
                        return (uint)(ParentViewModel.YdiIndex.Value * 1000);
                    }

                    // Sub nodes sort after their main node by adding their key, for example
                    // YdiIndex 3 with key 7 gives 3007. This keeps the order only while keys stay
                    // below 1000.
                    return (uint)(ParentViewModel.YdiIndex.Value * 1000 + this.NodeItem.SinglePatternKey.Key);
                }

                // An entry without a YDI index has no sort position.
                return null;
            }
        }

        /// <summary>
        /// Initializes the track value items
        /// </summary>
        private void InitTrackValues()
        {
            foreach (var value in this.NodeItem.TrackValues)
            {
                // One view model is built per track value present at construction time; track
                // values added later are not picked up here.
                var item = new TableItemNodeYdiTrackValueViewModel(this, value);
                this.TrackValueItems.Add(item);
            }
        }

        /// <summary>
        /// EventHandler of the <see cref="ITableItemRefNodeYdi.NodeChanged"/> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A <see cref="EventArgs{T}"/> instance that contains the event data.</param>
        private void OnNodeChanged(object sender, EventArgs<TableItemRefNodeYdiProperties> e)
        {
            switch (e.Argument)
            {
                case TableItemRefNodeYdiProperties.SinglePatternKey:
                    // The description depends on the single pattern key, so only that property
                    // triggers a description refresh.
                    this.OnPropertyChanged(() => this.Description);
                    break;
            }

            // Every node change is forwarded, whatever the property, so listeners can react to
            // properties not handled above.
            this.itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefNodeYdiProperties>(e.Argument));
        }

        internal void UpdateIndex()
        {
            // Called by the parent when its YdiIndex changes, because the sortable index is
            // derived from it.
            this.OnPropertyChanged(() => this.YdiIndexSortable);
        }

        #endregion Methods
    }
}
