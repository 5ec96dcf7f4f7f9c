/*
 * Holds one entry of the table-based search and replace list: three observable lists of
 * interchangeable items for searching, replacing and exchanging, plus per-entry flags such as
 * UseSelection, IsDisabled and its Index. IsReplace and IsExchange are not stored but computed
 * from whether their lists hold anything. The entry depends on its parent view model: changing
 * Index asks the parent to reorder, and MaxSortIndex is fetched from the parent on every read.
 * Members marked JsonIgnore, which are the parent link and the derived flags, are left out when
 * Newtonsoft serializes an entry.
 */
using Newtonsoft.Json;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.Common.Enums;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.Table.Helper;
using Phx.Translation;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.Table
{
    public class TableItemListSearchAndReplaceViewModel: BindingBase
    {
        public TableItemListSearchAndReplaceViewModel(TableListSearchAndReplaceControlViewModel parentViewModel)
        {
            ParentViewModel = parentViewModel;
            SearchItems = new ObservableCollection<InterchangableItemsSearchAndReplace>();
            ReplaceItems = new ObservableCollection<InterchangableItemsSearchAndReplace>();
            ExchangeItems = new ObservableCollection<InterchangableItemsSearchAndReplace>();
            // New entries start out executable, and the flag is excluded from serialization.
            IsExecutable = true;
        }

        [JsonIgnore]
        public TableListSearchAndReplaceControlViewModel ParentViewModel { get; set; }
        public ObservableCollection<InterchangableItemsSearchAndReplace> SearchItems { get; set; }
        public ObservableCollection<InterchangableItemsSearchAndReplace> ReplaceItems { get; set; }
        public ObservableCollection<InterchangableItemsSearchAndReplace> ExchangeItems { get; set; }

        [JsonIgnore]
        public Boolean IsReplace
        {
            // True when ReplaceItems holds at least one item; because it is computed on each read,
            // adding or removing items raises no change notification for it by itself.
            get => ReplaceItems.Any();
        }

        [JsonIgnore]
        public Boolean IsExchange
        {
            get => ExchangeItems.Any();
        }

        [JsonIgnore]
        public Boolean IsExecutable { get; set; }

        [JsonIgnore]
        public UInt32 MaxSortIndex
        {
            get => ParentViewModel.GetMaxSortIndex();
        }

        private Boolean useSelection = false;
        public Boolean UseSelection
        {
            get => useSelection;
            set
            {
                if (UseSelection != value)
                {
                    useSelection = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Index defaults to 1 for a new entry.
        /// </summary>
        private UInt32 index = 1;
        public UInt32 Index
        {
            get => index;
            set
            {
                if (Index != value)
                {
                    // The field is written before ReorderItems runs, so the parent sees the new
                    // Index while moving this entry; without a parent the reorder is skipped and
                    // only the notification is raised.
                    index = value;
                    ParentViewModel?.ReorderItems(this, value);
                    OnAutoPropertyChanged();
                }
            }
        }

        private Boolean isDisabled = false;
        public Boolean IsDisabled
        {
            get => isDisabled;
            set
            {
                if (IsDisabled != value)
                {
                    isDisabled = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        [JsonIgnore]
        public Boolean IsSelectedInternal { get; set; }
        public bool DoAddSelectionRange { get; set; }
        
        /// <summary>
        /// Calls OnAllPropertiesChanged; IsReplace, IsExchange and MaxSortIndex have no setter that
        /// could announce a change, so a call like this is how bindings to them get refreshed.
        /// </summary>
        public void UpdateItem()
        {
            OnAllPropertiesChanged();
        }
    }
}
