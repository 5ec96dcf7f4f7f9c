/*
 * Mirrors the yarn carrier items of an ITableYcViewModel into TableItemYcWidthWrapperViewModel
 * rows, shows them through a filtered ListCollectionView and defines the four grid columns for
 * them. The constructor subscribes to the source Items collection and then replays the current
 * items as one Add event, so rows that already exist get wrappers before the view is built. After
 * that, source Add and Remove events add wrappers, or clean up and drop them, while the table's
 * ItemChanged event can take rows out of YcItems. Cleanup detaches the ItemChanged handler before
 * the base cleanup runs.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Data;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Documentation.Contracts;
using Phx.Components.Documentation.Metadata.Contracts;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;
using Phx.Components.UI.VmControls.Common.Tables.Base;

namespace Phx.Components.UI.VmControls.Common.Tables.YcWidth
{
    [HelpTopic(HelpTopicId.TablesYarnCarrierWidth)]
    public class TableYcWidthControlViewModel : TableBaseControlViewModel
    {
        #region enums
        /// <summary>
        /// Column identifiers; CreateColumns passes one value to each column wrapper it builds.
        /// </summary>
        private enum YcWidthColumns
        {
            /// <summary>
            ///     The key of the item.
            /// </summary>
            Key,

            /// <summary>
            ///     The name of the YC.
            /// </summary>
            Name,

            /// <summary>
            ///     The width of the YC.
            /// </summary>
            YcWidth,

            /// <summary>
            ///     The description (if exists).
            /// </summary>
            Description
        }
        #endregion

        #region propeties
        /// <summary>
        /// Source table whose Items collection and ItemChanged event drive YcItems; set once in the
        /// constructor.
        /// </summary>
        public ITableYcViewModel TableYcViewModel { get; }
        /// <summary>
        /// View that the grid shows; it wraps YcItems with ItemsFilter and is created only after
        /// the initial wrappers have been added.
        /// </summary>
        public ListCollectionView ListCollectionView { get; }

        /// <summary>
        /// Single backing field read by both SelectedYcItem and InternalSelectedYcItem, so the two
        /// always report the same row.
        /// </summary>
        private TableItemYcWidthWrapperViewModel _internalSelectedYcItem;
        /// <summary>
        /// Read-only mirror of the selection; the SelectedYcItem setter raises its change
        /// notification.
        /// </summary>
        public TableItemYcWidthWrapperViewModel InternalSelectedYcItem => _internalSelectedYcItem;

        public TableItemYcWidthWrapperViewModel SelectedYcItem
        {
            get { return _internalSelectedYcItem; }
            // On a real change the value is stored, the grid scrolls to it and both properties
            // notify. A non-null value is scrolled to again after the check, so assigning the
            // already selected row still brings it into view; null clears the selection without
            // scrolling.
            set
            {
                if (_internalSelectedYcItem != value)
                {
                    _internalSelectedYcItem = value;
                    if (value != null) ScrollToItem(value);
                    OnAutoPropertyChanged(nameof(SelectedYcItem));
                    OnPropertyChanged(() => InternalSelectedYcItem);
                }
                if (value != null)
                {
                    ScrollToItem(value);
                }
            }
        }

        /// <summary>
        /// Wrappers in the order their source items arrived; each Add event appends and each Remove
        /// event deletes the matching wrapper.
        /// </summary>
        public ObservableCollection<TableItemYcWidthWrapperViewModel> YcItems { get; }
        #endregion

        #region public methods
        public TableYcWidthControlViewModel(IPatternProjectDataViewModel patternProjectDataViewModel, ITableYcViewModel tableYcViewModel)
            : base(patternProjectDataViewModel)
        {
            TableYcViewModel = tableYcViewModel;
            YcItems = new ObservableCollection<TableItemYcWidthWrapperViewModel>();
            // The handler is attached before the replay below, so items added later go through the
            // same path as the initial ones.
            TableYcViewModel.Items.AddCollectionChanged(OnTableItemCollectionChanged);
            TableYcViewModel.ItemChanged += TableYcViewModelOnItemChanged;
            // A null sender is passed and the whole Items collection serves as NewItems; an empty
            // collection yields no wrappers.
            OnTableItemCollectionChanged(null,
                new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, TableYcViewModel.Items));
            ListCollectionView = new ListCollectionView(YcItems)
            {
                Filter = ItemsFilter
            };
            // Columns are built last; ColumnsSource already exists because it is created by its
            // initializer.
            CreateColumns();
        }

        public override void Cleanup()
        {
            TableYcViewModel.ItemChanged -= TableYcViewModelOnItemChanged;
            base.Cleanup();
        }
        #endregion

        #region private methods
        /// <summary>
        ///     Filter for the list collection of <see cref="TableItemYcWidthWrapperViewModel" />.
        /// </summary>
        /// <param name="o">The <see cref="TableItemYcWidthWrapperViewModel" />  that should be filtered.</param>
        /// <returns><c>true</c> if item should be visible; otherwise false.</returns>
        private bool ItemsFilter(object o)
        {
            // Objects that are not width wrappers are hidden.
            if (o is TableItemYcWidthWrapperViewModel item == false)
            {
                return false;
            }
            // Items not valid for the current machine are hidden before any other check.
            if (item.ItemViewModel.IsValidForCurrentMachine == false)
            {
                return false;
            }
            if (false /* other version: item.ItemViewModel.YarnCarrierType == YcType.Ycc80 ||
               item.ItemViewModel.YarnCarrierType == YcType.Ycc40 ||
               item.ItemViewModel.YarnCarrierType == YcType.Ycc20 ||
               item.ItemViewModel.YarnCarrierType == YcType.Ycc10 ||
               item.ItemViewModel.YarnCarrierType == YcType.Ycc6 */
               )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only Add and Remove are handled; Replace, Move and Reset events leave YcItems unchanged.
        /// </summary>
        private void OnTableItemCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        // A null NewItems is ignored and entries not implementing
                        // ITableItemYcViewModel are skipped; each new item gets a fresh wrapper
                        // appended at the end, whatever index the event reports.
                        if (e.NewItems != null)
                            foreach (ITableItemYcViewModel newItem in e.NewItems.OfType<ITableItemYcViewModel>())
                            {
                                TableItemYcWidthWrapperViewModel wrapperViewModel = new TableItemYcWidthWrapperViewModel(this, newItem);
                                YcItems.Add(wrapperViewModel);
                            }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    {
                        if (e.OldItems != null)
                            foreach (ITableItemYcViewModel oldItem in e.OldItems.OfType<ITableItemYcViewModel>())
                            {
                                var itemOfYc = oldItem;
                                // Matching uses Equals on the wrapped item view model and takes
                                // the first hit, so if two wrappers hold equal items only one is
                                // removed per old item.
                                var wrapper = YcItems.FirstOrDefault(itm => itm != null && itm.ItemViewModel.Equals(itemOfYc));
                                if (wrapper != null)
                                {
                                    // The wrapper is cleaned up before it leaves the collection.
                                    wrapper.Cleanup();
                                    YcItems.Remove(wrapper);
                                }
                            }
                    }
                    break;
            }
        }

        private void TableYcViewModelOnItemChanged(object sender, EventArgs<ITableItemYcViewModel, TableItemRefYcProperties> e)
        {
            // Finds the row for the changed item by Equals, skipping null entries; the changed
            // property in the second argument is not read.
            var wrapper = YcItems.FirstOrDefault(itm => itm != null && itm.ItemViewModel.Equals(e.FirstArgument));

            if (wrapper != null)
            {
                if (true /* other version: wrapper.ItemViewModel.YarnCarrierType != YcType.Ycc6 &&
                   wrapper.ItemViewModel.YarnCarrierType != YcType.Ycc80 &&
                   wrapper.ItemViewModel.YarnCarrierType != YcType.Ycc40 &&
                   wrapper.ItemViewModel.YarnCarrierType != YcType.Ycc20 &&
                   wrapper.ItemViewModel.YarnCarrierType != YcType.Ycc10 */
                     )
                {
                    // A matching wrapper is taken out of YcItems whatever property changed.
                    YcItems.Remove(wrapper);
                }
            }
            else if (false /* other version: e.FirstArgument.YarnCarrierType == YcType.Ycc80 ||
                     e.FirstArgument.YarnCarrierType == YcType.Ycc40 ||
                     e.FirstArgument.YarnCarrierType == YcType.Ycc20 ||
                     e.FirstArgument.YarnCarrierType == YcType.Ycc10 ||
                     e.FirstArgument.YarnCarrierType == YcType.Ycc6 */)
            {

                TableItemYcWidthWrapperViewModel newwrapper = new TableItemYcWidthWrapperViewModel(this, e.FirstArgument);
                YcItems.Add(newwrapper);
            }
            if (false /* other version: e.FirstArgument.YarnCarrierType == YcType.Ycc80 ||
               e.FirstArgument.YarnCarrierType == YcType.Ycc40 ||
               e.FirstArgument.YarnCarrierType == YcType.Ycc20 ||
               e.FirstArgument.YarnCarrierType == YcType.Ycc10 ||
               e.FirstArgument.YarnCarrierType == YcType.Ycc6 */)
            {
                ListCollectionView.Filter = ItemsFilter;
            }
        }

        private void CreateColumns()
        {
            // Null typed variable used only inside the lambdas given to Property.NameOf to name
            // each binding path.
            TableItemYcWidthWrapperViewModel dummyItem = null;

            // Hidden key column: read-only, unsortable, kept out of the header context menu, and
            // named through LocalizedName rather than a translation key.
            ColumnsSource.Add(new TextColumnPropertyWrapper(YcWidthColumns.Key)
            {
                Binding = Property.NameOf(() => dummyItem.ItemViewModel.Key),
                CellProperties =
                {
                    CanUserEdit = false
                },
                ColumnProperties =
                {
                    CanUserSort = false,
                    IsVisible = false,
                    LocalizedName = "KEY",
                    TranslationToolTipKey = "KeyTooltip",
                    IsAvailableInHeaderContextMenu = false
                },
            });

            // Read-only name column; the value may not be null.
            ColumnsSource.Add(new TextColumnPropertyWrapper(YcWidthColumns.Name)
            {
                Binding = Property.NameOf(() => dummyItem.ItemViewModel.YarnCarrierName),
                CanBeNull = false,
                CellProperties =
                {
                    CanUserEdit = false
                },
                ColumnProperties =
                {
                    CanUserSort = false,
                    TranslationKey ="Table_YcWidth_Column_YcName_Header",
                    TranslationToolTipKey = "Table_YcWidth_Column_YcName_Tooltip"
                },
            });

            // The only editable column: whole numbers from 30 to 200, no nulls, right-aligned. The
            // header and the tooltip use the same translation key.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(YcWidthColumns.YcWidth)
            {
                Binding = Property.NameOf(() => dummyItem.ItemViewModel.CabinetWidthInMm),
                DecimalPlaces = 0,
                CanBeNull = false,
                MaxValue = 200,
                MinValue = 30,
                CellProperties =
                {
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Right
                },
                ColumnProperties =
                {
                    CanUserSort = false,
                    TranslationKey =  "Table_YcWidth_Column_YcWidth_Header",
                    TranslationToolTipKey = "Table_YcWidth_Column_YcWidth_Header"
                },
            });

            // Description binds through CurrentNodeViewModel rather than ItemViewModel; it is
            // read-only and left-aligned.
            ColumnsSource.Add(new TextColumnPropertyWrapper(YcWidthColumns.Description)
            {
                Binding = Property.NameOf(() => dummyItem.CurrentNodeViewModel.Description),
                CanBeNull = false,
                CellProperties =
                {
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                    CanUserEdit = false

                },
                ColumnProperties =
                {
                    CanUserSort = false,
                    TranslationKey = "DescriptionHeaderTables",
                    TranslationToolTipKey = "DescriptionTooltipTables"
                },
            });
        }

        /// <summary>
        /// Created by its initializer so that it exists before the constructor calls CreateColumns.
        /// </summary>
        public ObservableCollection<ColumnPropertyWrapper> ColumnsSource { get; } = new ObservableCollection<ColumnPropertyWrapper>();
        #endregion 
    }
}
