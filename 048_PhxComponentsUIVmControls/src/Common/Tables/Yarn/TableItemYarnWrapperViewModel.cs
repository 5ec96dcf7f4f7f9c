/*
 * Wraps a yarn table item view model for the yarn table control, forwarding colour and status to
 * the item and table-wide lookups to the parent control view model. InitItemViewModel subscribes
 * to the item's ItemChanged event and Cleanup unsubscribes; in between, ItemColor and ImageKey
 * changes become notifications for TwistedThreadBrush and Image. The parameterless constructor
 * leaves ParentViewModel null, so SetParent must run before Image, TableItemYcViewModel,
 * GetInternalItems or GetMaxSortIndex are read, or IsInGlobalStatus is changed.
 * TableItemYcViewModel follows the item's measure wheel number to a measure wheel entry, then that
 * entry's main node carrier key to the first order's Yc table.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Media;
using Phx.Components.Data;
using Phx.Components.Data.DataBasics;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.Vision.Drawing.Brush;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnMeasureWheelRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnRef;
using Phx.Components.ViewModelFactory.StaticRepositories.YarnQualityUnit;

namespace Phx.Components.UI.VmControls.Common.Tables.Yarn;

public class TableItemYarnWrapperViewModel : TableItemBaseWrapperViewModel<ITableItemRefYarn, ITableItemYarnViewModel>
{
    /// <summary>
    /// Read from the data item on every access, not cached; TableItemYcViewModel matches this value
    /// against measure wheel keys.
    /// </summary>
    public byte YarnMeasureWheelForSetup => ItemViewModel.DataItem.YarnMeasureWheelForSetup;
    public byte ThreadCountForSetup => ItemViewModel.DataItem.ThreadCountForSetup;

    public TableYarnControlViewModel ParentViewModel { get; private set; }
    public override ushort SortIndex { get; set; }

    public TableItemYarnWrapperViewModel(TableYarnControlViewModel parentViewModel, ITableItemYarnViewModel itemViewModel)
        : base(itemViewModel, true)
    {
        ParentViewModel = parentViewModel;
    }
    public TableItemYarnWrapperViewModel() : base() { }

    /// <summary>
    /// Looked up in the shared image pool on each read; OnItemChanged raises a notification when
    /// ImageKey changes so bindings re-read it.
    /// </summary>
    public ImageSource? Image => ParentViewModel.TableBaseViewModel.PatternProjectDataViewModel.ShapeCollectionViewModel.ShapeCollection.ImagePool.GetImage(ItemViewModel.ImageKey);

    public override bool IsInGlobalStatus
    {
        get => base.IsInGlobalStatus;
        set
        {
            // The parent is told only on a real change, so setting the same value twice does not
            // call SetItemToGlobalStatus again.
            if (IsInGlobalStatus != value)
            {
                base.IsInGlobalStatus = value;
                // Called after the base value is stored, so the parent sees the new status.
                ParentViewModel.SetItemToGlobalStatus(this);
            }
        }
    }
    
    public override DataColor ItemColor
    {
        get => ItemViewModel.ItemColor;
        set
        {
            if (ItemColor != value)
            {
                ItemViewModel.ItemColor = value;
            }
        }
    }

    public ITableItemYcViewModel? TableItemYcViewModel
    {
        get
        {
            // Without a pattern collection there is no order to search, so the result is null.
            if (ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel != null)
            {
                // First throws if no measure wheel entry has this key; for example,
                // YarnMeasureWheelForSetup 3 needs an entry whose Key.Key is 3.
                var tableItemYarnMeasure = ParentViewModel.PatternProjectDataViewModel.TableYarnMeasureWheelViewModel.Items.First(x => x.Key.Key == YarnMeasureWheelForSetup);
                // An empty carrier key means no carrier is assigned, which also gives null.
                if (tableItemYarnMeasure.MainNodeViewModel.YYarnCarrierKey.Key != Key16.Empty.Key)
                {
                    // Only the first order's Yc table is searched; FirstOrDefault gives null when
                    // no entry matches, while an empty order collection throws.
                    return ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.OrderCollection.First().TableYcViewModel.Items.FirstOrDefault(x => x.Key.Key == tableItemYarnMeasure.MainNodeViewModel.YYarnCarrierKey.Key);
                }
            }
            return null;
        }
    }
    /// <summary>
    /// A new brush is built from ItemColor on each read.
    /// </summary>
    public DrawingBrush TwistedThreadBrush => TableColorBrushCreator.GetTwistedThreadBrush(ItemColor);

    public IYarnQualityUnitViewModel YarnQualityUnitViewModel => ViewModel.Factory.GetYarnQualityUnitViewModel();

    public void SetParent(TableYarnControlViewModel tableYarnControlViewModel)
    {
        ParentViewModel = tableYarnControlViewModel;
    }
    internal override void InitItemViewModel()
    {
        // Must be balanced by the unsubscription in Cleanup, or the item keeps this wrapper alive
        // and keeps raising notifications into it.
        ItemViewModel.ItemChanged += OnItemChanged;
    }
    #region Clean up
    public override void Cleanup()
    {
        base.Cleanup();
        ItemViewModel.ItemChanged -= OnItemChanged;
    }
    #endregion

    protected override IEnumerable<TableItemBaseWrapperViewModel<ITableItemRefYarn, ITableItemYarnViewModel>> GetInternalItems()
    {
        return ParentViewModel.InternalItems;
    }

    protected override int GetMaxSortIndex()
    {
        return ParentViewModel.GetMaxSortIndex();
    }

    private void OnItemChanged(object? sender, EventArgs<TableItemRefYarnProperties> e)
    {
        var property = e.Argument;

        // A colour or thread type change alters the twisted-thread brush, and an image change
        // alters Image. No other property raises a notification here.
        if (property == TableItemRefYarnProperties.ItemColor)
        {
            OnPropertyChanged(nameof(TwistedThreadBrush));
        }
        else if (false) // other version: property == TableItemRefYarnProperties.ThreadType (no such property here)
        {
            OnPropertyChanged(nameof(TwistedThreadBrush));
        }
        else if (property == TableItemRefYarnProperties.ImageKey)
        {
            OnPropertyChanged(nameof(Image));
        }
    }
}
