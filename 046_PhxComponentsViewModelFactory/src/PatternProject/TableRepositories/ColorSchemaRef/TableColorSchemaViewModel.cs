/*
 * Wraps a color schema reference table as a view model. It builds one item view model per data
 * row, then lets each item resolve its not-combinable partners, then sets the used and referenced
 * flags. Item view models report their data changes back through FireItemChangeEvent. That method
 * republishes each change on the table-level ItemChanged weak event, together with the item that
 * changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorSchemaRef;

public class TableColorSchemaViewModel :
    TableRefBaseViewModel<ITableRefColorSchema, ITableItemRefColorSchema, ITableItemColorSchemaViewModel>,
    ITableColorSchemaViewModel
{
    private readonly UiWeakEvent itemChangedUiWeakEvent = new();

    public TableColorSchemaViewModel(
        [NotNull] PatternProjectDataViewModel patternProjectDataViewModel,
        [NotNull] ITableRefColorSchema table) : base(table)
    {
        PatternProjectDataViewModel = patternProjectDataViewModel;

        // Every item must exist before the second loop runs, because InitNotCombinableItems
        // resolves keys against the parent's Items.
        foreach (var item in DataTable)
        {
            OnItemAdded(item);
        }
        
        foreach (var itemColorSchemaViewModel in Items)
        {
            itemColorSchemaViewModel.InitNotCombinableItems();
        }

        InitUsedFlags();
        InitReferencedFlags();
    }
    
    
    public override IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

    /// <summary>
    /// Hides the base event so subscribers get the item view model along with the changed property,
    /// and handlers are held by the weak event.
    /// </summary>
    public new event EventHandler<EventArgs<ITableItemColorSchemaViewModel,
        TableItemRefColorSchemaProperties>> ItemChanged
    {
        add => itemChangedUiWeakEvent.Add(value);
        remove => itemChangedUiWeakEvent.Remove(value);
    }

    public override void Cleanup()
    {
        base.Cleanup();
        itemChangedUiWeakEvent.Clear();
    }

    /// <summary>
    /// Called from each item's change handler.
    /// </summary>
    internal void FireItemChangeEvent(
        ITableItemColorSchemaViewModel tableItemColorSchemaViewModel,
        EventArgs<TableItemRefColorSchemaProperties> e)
    {
        itemChangedUiWeakEvent.FireEvent(this,
            new EventArgs<ITableItemColorSchemaViewModel, TableItemRefColorSchemaProperties>(
                tableItemColorSchemaViewModel, e.Argument));
    }

    protected sealed override ITableItemColorSchemaViewModel OnItemAdded(ITableItemRefColorSchema item)
    {
        // Guards against wrapping the same data item twice: a duplicate returns null and adds
        // nothing.
        if (MyItems.All(itm => itm.DataItem != item))
        {
            ITableItemColorSchemaViewModel tableItemColorSchemaViewModel = new TableItemColorSchemaViewModel(this, item);
            Factory.AddSyncToUiThread(InternalItems, tableItemColorSchemaViewModel);

            return tableItemColorSchemaViewModel;
        }

        return null;
    }

    protected override void SetBaseInformation()
    {
        IconResource = "Dummy16";

        // For example, "Dummy16" becomes "Dummy16_White".
        IconWhiteResource = IconResource + "_White";

        DisplayName = Translation["OptionsDlgCommonControl_TextBlock_ColorSchema"].ToString();
    }
}
