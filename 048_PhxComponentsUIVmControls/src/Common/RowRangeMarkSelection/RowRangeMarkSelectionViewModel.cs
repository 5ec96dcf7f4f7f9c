/*
 * Builds a list of row-range-mark group view models from a module's row-range-mark table and
 * reports changes through the Changed event. Setting ModuleData drives the work: it fetches a
 * grouper from dependency injection and lets it build groups for the module. It then assigns the
 * table, which creates a matching table view model through the factory, and either rebuilds the
 * group list or clears it. CreateRowRangeItems groups the table items by main index and subscribes
 * to each group's SelectionChanged. InitializeRowRangeMarks applies keys to groups with a matching
 * main number while a flag mutes the per-group handler.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.StartConfig;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection.RowRangeMarkRef;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Extensions;
using Xmp.Interfaces;

namespace Phx.Components.UI.VmControls.Common.RowRangeMarkSelection;

/// <summary>
/// RowRangeMarkViewModel
/// </summary>
public class RowRangeMarkSelectionViewModel : BindingBase, ICleanup
{
    #region Fields
        /// <summary>
        /// True only while InitializeRowRangeMarks runs; OnItemSelectionChanged returns early while
        /// it is set, so selections applied in code raise no Changed per group.
        /// </summary>
        bool isInIntit = false;
        IModuleData? moduleData = null;
        private IRowRangeGrouper? rowRangeGrouper;
        ITableRefRowRangeMark? rowRangeMarkTable;
        ITableRowRangeMarkViewModel? tableRowRangeMarkViewModel;
        /// <summary>
        /// Backs the Changed event, which is fired once after each rebuild and after each selection
        /// change made outside initialization.
        /// </summary>
        readonly WeakEvent somethingChangedWeakEvent = new WeakEvent();
    #endregion // Fields

    #region Properties
        /// <summary>
        /// Gets the row range marks.
        /// </summary>
        /// <value>
        /// The row range marks.
        /// </value>
        public ObservableCollection<RowRangeMarkGroupViewModel> RowRangeMarks { get; } = new ObservableCollection<RowRangeMarkGroupViewModel>();
    #endregion // Properties

    #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="RowRangeMarkSelectionViewModel"/> class.
        /// </summary>
        public RowRangeMarkSelectionViewModel()
        {
            if (rowRangeGrouper != null && RowRangeMarkTable != null)
            {
                CreateRowRangeItems();
            }
        }

        public IModuleData? ModuleData
        {
            get => moduleData;
            // Order matters here: the grouper must build groups for the new module before
            // CreateRowRangeItems checks HasEntries, and RowRangeMarkTable must be assigned first
            // so tableRowRangeMarkViewModel belongs to the new table. A new grouper is fetched on
            // every set, including a set to null.
            set
            {
                moduleData = value;
                rowRangeGrouper = DependencyInjectionFactory.GetInstance<IRowRangeGrouper>();
                if (value != null)
                    rowRangeGrouper.CreateRowRangeGroups(value);

                // A null moduleData leaves the table null, so the groups are cleared below.
                RowRangeMarkTable = moduleData?.TableRowRangeMark;

                if (rowRangeGrouper != null && RowRangeMarkTable != null)
                {
                    CreateRowRangeItems();
                }
                else
                {
                    // Handlers are detached before clearing so the discarded group view models no
                    // longer call OnItemSelectionChanged.
                    RowRangeMarks.ForEach(itm => itm.SelectionChanged -= OnItemSelectionChanged);
                    RowRangeMarks.Clear();
                }
            }
        }
        /// <summary>
        /// Gets the RowRangeMarkGroupCollection.
        /// </summary>
        /// <value>
        /// The RowRangeMarkGroupCollection.
        /// </value>
        public IEnumerable<RowRangeMarkGroupViewModel> RowRangeMarkGroups =>
            this.RowRangeMarks.Where(itm => !itm.ListCollectionView.IsEmpty);

    #endregion // Constructor


    public event EventHandler? Changed
    {
        add { somethingChangedWeakEvent.Add(value); }
        remove { somethingChangedWeakEvent.Remove(value); }
    }

    public ITableRefRowRangeMark? RowRangeMarkTable
    {
        get { return rowRangeMarkTable; }
        set
        {
            // Only a different reference replaces the field and rebuilds
            // tableRowRangeMarkViewModel through the factory; assigning the same table again keeps
            // the existing view model.
            if (this.RowRangeMarkTable != value)
            {
                this.rowRangeMarkTable = value;
                tableRowRangeMarkViewModel = Factory.GetTableRowRangeMarkViewModel(value);
            }
        }
    }

    /// <summary>
    /// Detaches this view model from every group and empties the list; on an empty list it does
    /// nothing.
    /// </summary>
    public void Cleanup()
    {
        RowRangeMarks.ForEach(itm => itm.SelectionChanged -= OnItemSelectionChanged);
        RowRangeMarks.Clear();
    }

    /// <summary>
    /// For each group, every key whose main number equals the group's MainIndex is assigned, so if
    /// two keys share main number 2, the group with MainIndex 2 ends up with the later key. Groups
    /// with no matching key keep their current selection.
    /// </summary>
    public void InitializeRowRangeMarks(IList<Key16> rowRangeMarkKeys)
    {
        isInIntit = true;
        foreach (var rowRangeMarkItem in RowRangeMarks)
        {
            foreach (var key in rowRangeMarkKeys)
            {
                var keyMainIndex = key.GetRowRangeMarkMainNumber();
                var rowRangeMarkMainIndex = rowRangeMarkItem.GroupItem.MainIndex;

                if (keyMainIndex == rowRangeMarkMainIndex)
                {
                    rowRangeMarkItem.SelectedRowRangeMark = key;
                }
            }
        }

        isInIntit = false;
    }

    /// <summary>
    /// Rebuilds the group list from the table view model's items grouped by MainIndex. A group view
    /// model is made only when the group has a head item and at least one group item; for example,
    /// MainIndex 3 with one head and two group items yields one entry, while a MainIndex with only
    /// a head item is dropped.
    /// </summary>
    private void  CreateRowRangeItems()
    {
        RowRangeMarks.ForEach(itm => itm.SelectionChanged -= OnItemSelectionChanged);
        RowRangeMarks.Clear();

        if (rowRangeGrouper!.HasEntries)
        {
            var itemGroups = tableRowRangeMarkViewModel.Items.GroupBy(itm => itm.MainIndex);

            foreach (var itemGroup in itemGroups)
            {
                var headItem = itemGroup.FirstOrDefault(itm => itm.IsGroupHeadValue);
                var groupItems = itemGroup.Where(itm => itm.IsGroupItemValue);

                if (headItem != null && groupItems.Any())
                {
                    var rowRangeMarkGroupViewModel = new RowRangeMarkGroupViewModel(rowRangeGrouper, itemGroup.ToList());
                    rowRangeMarkGroupViewModel.SelectionChanged += OnItemSelectionChanged;
                    RowRangeMarks.Add(rowRangeMarkGroupViewModel);
                }
            }
        }

        // Reapplies each group's current selection with the init flag set, so these assignments
        // raise no Changed of their own; a single Changed follows.
        InitializeRowRangeMarks(RowRangeMarks.Select(itm => itm.SelectedRowRangeMark).ToList());
        somethingChangedWeakEvent.FireEvent(this, EventArgs.Empty);
    }

    /// <summary>
    /// Ignored during initialization; otherwise Changed is raised whether or not the key has a
    /// value.
    /// </summary>
    private void OnItemSelectionChanged(object? sender, Key16? key)
    {
        if (isInIntit)
        {
            return;
        }

        if (key.HasValue)
        {
            var selectedItem = sender as RowRangeMarkGroupViewModel;

            // Update filter for RowRange
            if (selectedItem != null && false /* selectedItem.GroupItem.ItemType == TableItemRowRangeMarkType.GroupHead: other version, no such mark type here */)
            {
                var subrangeKeys = rowRangeGrouper!.GetAvailableSubKeys(key.Value);
                if (subrangeKeys != null)
                {
                    var subKeys = subrangeKeys.ToList();
                    subKeys.Add(Key16.Empty);
                    foreach (var item in RowRangeMarks)
                    {
                        if (item != selectedItem)
                        {
                            item.SetFilter(subKeys);
                        }
                    }
                }
            }
        }

        somethingChangedWeakEvent.FireEvent(this, EventArgs.Empty);
    }
}
