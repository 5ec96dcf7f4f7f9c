/*
 * Represents one row of the yarn-measure NP table, holding a collection of node view models built
 * from the row's data nodes. Changes to the underlying data item arrive through TableItemChanged.
 * Each one is re-announced on this item's weak ItemChanged event and then passed up to the owning
 * table through FireItemChangeEvent. Cleanup unhooks from the data item before handing over to the
 * base cleanup.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnMeasureNpRef
{
    [DebuggerDisplay("{DebuggerDisplay}")]
    public class TableItemYarnMeasureNpViewModel : TableItemRefParameterBaseViewModel<TableYarnMeasureNpViewModel, ITableItemRefYarnMeasureNp, ITableItemNodeYarnMeasureNpViewModel, ITableItemRefNodeYarnMeasureNp>, ITableItemYarnMeasureNpViewModel, IIndicatorViewModel
    {
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

        public TableItemYarnMeasureNpViewModel(TableYarnMeasureNpViewModel parentViewModel, ITableItemRefYarnMeasureNp tableDataItem)
            : base(parentViewModel, tableDataItem)
        {
            DataItem.TableItemChanged += OnTableItemChanged;
        }

        /// <summary>
        /// Also used as the ToString result, so debugger views and string output both show the
        /// row's key.
        /// </summary>
        public string DebuggerDisplay => $"{nameof(TableItemYarnMeasureNpViewModel)} {nameof(Key)} : {Key.Key}";

        public override string IndicatorText { get { return string.Empty; } }

        #region ITableItemYarnMeasureNpViewModel Members

        public event EventHandler<EventArgs<TableItemRefYarnMeasureNpProperties>> ItemChanged
        {
            add => itemChangedUiWeakEvent.Add(value);
            remove => itemChangedUiWeakEvent.Remove(value);
        }
        #endregion

        public override void Cleanup()
        {
            DataItem.TableItemChanged -= OnTableItemChanged;
            itemChangedUiWeakEvent.Clear();
            base.Cleanup();
        }

        public override string ToString()
        {
            return DebuggerDisplay;
        }

        /// <summary>
        /// Creates a node view model unless one already wraps the same node instance, in which case
        /// it returns null. During the initial build the node is added straight into
        /// NodeViewModels. Later additions go through Factory.AddSyncToUiThread instead.
        /// </summary>
        protected override ITableItemNodeYarnMeasureNpViewModel OnNodeAdded(ITableItemRefNodeYarnMeasureNp newItem, bool initial)
        {
            if(NodeViewModels.All(itm => itm.NodeItem != newItem))
            {
                var item = new TableItemNodeYarnMeasureNpViewModel(this, newItem);

                if(initial)
                {
                    NodeViewModels.Add(item);
                } else
                {
                    Factory.AddSyncToUiThread(NodeViewModels, item);
                }
                return item;
            }
            return null;
        }

        private void OnTableItemChanged(object sender, EventArgs<TableItemRefYarnMeasureNpProperties> e)
        {
            // Only a key change raises a property notification here; every change is still
            // forwarded below.
            if(e.Argument == TableItemRefYarnMeasureNpProperties.Key)
            {
                OnPropertyChanged(() => Key);
            }

            // Local subscribers are notified first, then the table-level event, which also carries
            // this item.
            itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefYarnMeasureNpProperties>(e.Argument));
            ParentViewModel.FireItemChangeEvent(this, new EventArgs<TableItemRefYarnMeasureNpProperties>(e.Argument));
        }
    }
}
