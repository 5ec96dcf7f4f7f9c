namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FournisseurIndexRef;

using System;
using System.Linq;
using System.Windows.Media;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;

/// <summary> The tables tree binding class. </summary>
public class TableFournisseurIndexViewModel : TableRefBaseViewModel<ITableRefFournisseurIndex, ITableItemRefFournisseurIndex, ITableItemFournisseurIndexViewModel>, ITableFournisseurIndexViewModel
{
    private readonly UiWeakEvent itemChangedUiWeakEvent = new();

    /// <summary> Initializes a new instance of the <see cref="TableFournisseurIndexViewModel"/> class. </summary>
    /// <param name="parentViewModel"> The parent view model. </param>
    /// <param name="table"> The table. </param>
    public TableFournisseurIndexViewModel(PatternProjectDataViewModel parentViewModel, ITableRefFournisseurIndex table)
        : base(table)
    {
        this.ParentViewModel = parentViewModel;
        // The table's existing items are wrapped at construction; duplicates by data item
        // reference are skipped.
        foreach (ITableItemRefFournisseurIndex item in this.DataTable)
        {
            this.OnItemAdded(item);
        }
    }

    /// <summary>Gets the parent view model.</summary>
    public PatternProjectDataViewModel ParentViewModel { get; }

    /// <inheritdoc/>
    public override IPatternProjectDataViewModel PatternProjectDataViewModel => this.ParentViewModel;

    /// <inheritdoc/>
    public event EventHandler<EventArgs<ITableItemFournisseurIndexViewModel, TableItemRefYarnProperties>> ItemChanged
    {
        add => this.itemChangedUiWeakEvent.Add(value);
        remove => this.itemChangedUiWeakEvent.Remove(value);
    }

    /// <inheritdoc/>
    public override void Cleanup()
    {
        base.Cleanup();
        this.itemChangedUiWeakEvent.Clear();
    }

    /// <summary>
    /// Fires the item change event.
    /// </summary>
    /// <param name="tableItemYarnViewModel"> The table item yarn view model. </param>
    /// <param name="e"> The e. </param>
    internal void FireItemChangeEvent(ITableItemFournisseurIndexViewModel tableItemYarnViewModel, EventArgs<TableItemRefYarnProperties> e)
        => this.itemChangedUiWeakEvent.FireEvent(this, new EventArgs<ITableItemFournisseurIndexViewModel, TableItemRefYarnProperties>(tableItemYarnViewModel, e.Argument));

    /// <summary>
    /// Handles the event after an item has been added to the table.
    /// </summary>
    /// <param name="item"> The item. </param>
    protected sealed override ITableItemFournisseurIndexViewModel OnItemAdded(ITableItemRefFournisseurIndex item)
    {
        // A null return means the data item already has a view model.
        if (this.MyItems.All(itm => itm.DataItem != item))
        {
            var tableItem = new TableItemFournisseurIndexViewModel(this, item);
            // The bound collection is changed on the UI thread.
            Factory.AddSyncToUiThread(this.InternalItems, tableItem);
            return tableItem;
        }

        return null;
    }

    /// <inheritdoc/>
    protected override void SetBaseInformation()
    {
        this.IconResource = "FournisseurLinks16";
        this.IconWhiteResource = this.IconResource + "_White";
        this.DisplayName = this.Translation["Tables_FournisseurIndex_Title"].ToString();
        this.BackgroundColor = ApplicationSettings.DefaultColors.ColorGroupFournisseur;
    }
}

/// <summary> Template table item binding class. </summary>
[System.Diagnostics.DebuggerDisplay("{DebuggerDisplay}")]
public class TableItemFournisseurIndexViewModel : TableItemRefBaseViewModel<TableFournisseurIndexViewModel, ITableItemRefFournisseurIndex>, ITableItemFournisseurIndexViewModel
{
    private readonly UiWeakEvent itemChangedUiWeakEvent = new();

    /// <summary> Initializes a new instance of the <see cref="TableItemFournisseurIndexViewModel"/> class. </summary>
    /// <param name="parentViewModel"> The parent Patternproject. </param>
    /// <param name="tableDataItem"> The table Data item. </param>
    public TableItemFournisseurIndexViewModel(TableFournisseurIndexViewModel parentViewModel, ITableItemRefFournisseurIndex tableDataItem)
        : base(parentViewModel, tableDataItem)
    {
    }

    /// <summary>
    /// Gets or sets the color.
    /// </summary>
    public Color Color
    {
        // Color is a view over ItemColor, and setting it goes through the ItemColor setter.
        get => this.ItemColor.Color;
        set
        {
            if (this.ItemColor.Color != value)
            {
                // The ItemColor setter does nothing, so a changed Color is not stored and the
                // getter keeps returning the data item's color.
                this.ItemColor = new DataColor(value);
            }
        }
    }

    /// <summary>
    /// Gets the debugger display.
    /// </summary>
    public string DebuggerDisplay => $"{nameof(TableItemFournisseurIndexViewModel)} {"Key"} : {this.Key.Key} :";

    /// <inheritdoc/>
    public string IndicatorText
    {
        // The indicator shows the SfoiIndex number as text.
        get => this.DataItem.SfoiIndex.ToString();
    }

    /// <inheritdoc/>
    public DataColor ItemColor
    {
        get => this.DataItem.ItemColor;
        set { }
    }

    /// <inheritdoc/>
    public override int CompareTo(object obj) => obj is TableItemFournisseurIndexViewModel otherItem ? this.Key.Key - otherItem.Key.Key : base.CompareTo(obj);

    /// <inheritdoc/>
    public event EventHandler<EventArgs<TableItemRefYarnProperties>> ItemChanged
    {
        add => this.itemChangedUiWeakEvent.Add(value);
        remove => this.itemChangedUiWeakEvent.Remove(value);
    }

    /// <inheritdoc/>
    public override void Cleanup() => this.itemChangedUiWeakEvent.Clear();

    /// <inheritdoc/>
    public override string ToString() => this.DebuggerDisplay;
}
