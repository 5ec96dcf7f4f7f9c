/*
 * Wraps the global Sintral function-call reference table, and each of its rows, in bindable view
 * models. The table view model creates one item view model per data item and skips data items that
 * are already wrapped; an item can be removed only while it is inactive. Each item listens to its
 * data item's TableItemChanged and raises property notifications. It then re-raises the change on
 * its own ItemChanged and, through FireItemChangeEvent, on the table's ItemChanged, so subscribers
 * can follow one row or the whole table. Edits go through TransactionManagerHelper.UseTransaction,
 * and Cleanup at both levels detaches these event links.
 */
namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.GlobalSintralFunctionCallRef;

using System;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Translation;

/// <summary> The tables tree binding class. </summary>
public class TableGlobalSintralFunctionCallViewModel : TableRefBaseViewModel<ITableRefGlobalSintralFunctionCall, ITableItemRefGlobalSintralFunctionCall, ITableItemGlobalSintralFunctionCallViewModel>, ITableGlobalSintralFunctionCallViewModel
{
    /// <summary>
    /// Holds the handlers of the table-wide ItemChanged event; items raise it through
    /// FireItemChangeEvent, and Cleanup clears it.
    /// </summary>
    private readonly UiWeakEvent itemChangedUiWeakEvent = new();

    /// <summary> Initializes a new instance of the <see cref="TableGlobalSintralFunctionCallViewModel"/> class.  </summary>
    /// <param name="parentViewModel"> The parent view model. </param>
    /// <param name="table"> The table. </param>
    public TableGlobalSintralFunctionCallViewModel(PatternProjectDataViewModel parentViewModel, ITableRefGlobalSintralFunctionCall table)
        : base(table)
    {
        // Set before the loop so that ParentViewModel, and PatternProjectDataViewModel which
        // returns it, are available while the existing data items are wrapped.
        this.ParentViewModel = parentViewModel;
        // Wraps every data item already in the table; OnItemAdded skips any data item that already
        // has a view model.
        foreach (ITableItemRefGlobalSintralFunctionCall item in this.DataTable)
        {
            this.OnItemAdded(item);
        }
    }

    /// <summary>Gets the parent view model.</summary>
    public PatternProjectDataViewModel ParentViewModel { get; }

    /// <inheritdoc/>
    public override IPatternProjectDataViewModel PatternProjectDataViewModel => this.ParentViewModel;

    /// <inheritdoc/>
    public event EventHandler<EventArgs<ITableItemGlobalSintralFunctionCallViewModel, TableItemRefGlobalSintralFunctionCallProperties>> ItemChanged
    {
        add => this.itemChangedUiWeakEvent.Add(value);
        remove => this.itemChangedUiWeakEvent.Remove(value);
    }

    /// <inheritdoc/>
    public override void Cleanup()
    {
        // Base cleanup runs first, then all ItemChanged handlers are dropped so the table keeps no
        // subscribers.
        base.Cleanup();
        this.itemChangedUiWeakEvent.Clear();
    }

    /// <inheritdoc/>
    public override ITableItemRefGlobalSintralFunctionCall CreateItem()
    {
        // Starts from the item the base table creates and sets its three text fields to empty
        // strings, so a new row begins with an empty name, description and instruction code.
        var newItem = base.CreateItem();

        newItem.Description = string.Empty;
        newItem.Name = string.Empty;
        newItem.InstructionCode = string.Empty;
        return newItem;
    }

    /// <summary>
    /// Fires the item change event.
    /// </summary>
    /// <param name="tableItemSintralPrintViewModel"> The table item sintral model. </param>
    /// <param name="e"> The e. </param>
    internal void FireItemChangeEvent(ITableItemGlobalSintralFunctionCallViewModel tableItemSintralPrintViewModel, EventArgs<TableItemRefGlobalSintralFunctionCallProperties> e)
        => this.itemChangedUiWeakEvent.FireEvent(this, new EventArgs<ITableItemGlobalSintralFunctionCallViewModel, TableItemRefGlobalSintralFunctionCallProperties>(tableItemSintralPrintViewModel, e.Argument));

    /// <summary>
    /// Handles the event after an item has been added to the table.
    /// </summary>
    /// <param name="item"> The item. </param>
    protected sealed override ITableItemGlobalSintralFunctionCallViewModel OnItemAdded(ITableItemRefGlobalSintralFunctionCall item)
    {
        // Data items are compared by reference. If a view model already wraps this exact data
        // item, nothing is created and null is returned, so two calls for one item never produce
        // two rows.
        if (this.MyItems.All(itm => itm.DataItem != item))
        {
            var tableItem = new TableItemGlobalSintralFunctionCallViewModel(this, item);
            // The new view model is added to InternalItems through Factory.AddSyncToUiThread, and
            // that same instance is returned to the caller.
            Factory.AddSyncToUiThread(this.InternalItems, tableItem);
            return tableItem;
        }

        return null;
    }

    /// <inheritdoc/>
    public override bool CanRemoveItem(ITableItemGlobalSintralFunctionCallViewModel item) => base.CanRemoveItem(item) && !item.IsActive;

    /// <inheritdoc/>
    protected override void SetBaseInformation()
    {
        this.DisplayName = this.Translation["ShowTableSintralFunctionsRibbonCommand"].ToString();
        this.IconResource = "FabricPieceTransitionSintral16";
        this.BackgroundColor = ApplicationSettings.DefaultColors.ColorGroupSintral;
    }
}

/// <summary> Template table item binding class. </summary>
[System.Diagnostics.DebuggerDisplay("{DebuggerDisplay}")]
public class TableItemGlobalSintralFunctionCallViewModel : TableItemRefBaseViewModel<TableGlobalSintralFunctionCallViewModel, ITableItemRefGlobalSintralFunctionCall>, ITableItemGlobalSintralFunctionCallViewModel
{
    /// <summary>
    /// Handlers of this item's own ItemChanged; OnTableItemChanged fires it for each change of the
    /// data item, and Cleanup clears it.
    /// </summary>
    private readonly UiWeakEvent itemChangedUiWeakEvent = new();

    /// <summary> Initializes a new instance of the <see cref="TableItemGlobalSintralFunctionCallViewModel"/> class. </summary>
    /// <param name="parentViewModel"> The parent Patternproject. </param>
    /// <param name="tableDataItem"> The table Data item. </param>
    public TableItemGlobalSintralFunctionCallViewModel(TableGlobalSintralFunctionCallViewModel parentViewModel, ITableItemRefGlobalSintralFunctionCall tableDataItem)
        : base(parentViewModel, tableDataItem) =>
        this.DataItem.TableItemChanged += this.OnTableItemChanged;

    /// <summary>Gets the group index.</summary>
    public GlobalSintralGroupMainIndex GroupIndex => this.DataItem.GroupIndex;

    /// <summary>
    /// Gets the debugger display.
    /// </summary>
    public string DebuggerDisplay => $"{nameof(TableItemGlobalSintralFunctionCallViewModel)} {"Key"} : {this.Key.Key} \t {"Description"} : {this.Description}";

    /// <inheritdoc/>
    public string Description
    {
        // The stored description passes through TranslationManager.GetTextByGID, so the getter
        // returns the resolved text and the setter compares against that text; the setter stores
        // the given value unchanged.
        get => TranslationManager.GetTextByGID(this.DataItem.Description);
        set
        {
            if (this.Description != value)
            {
                // The write runs in a transaction tagged with its own TransactionId; an equal
                // value opens no transaction.
                TransactionManagerHelper.UseTransaction(TransactionId.SintralFunctionRefDescriptionChange, () => this.DataItem.Description = value);
            }
        }
    }

    /// <inheritdoc/>
    public string IndicatorText { get; } = string.Empty;

    /// <inheritdoc/>
    public bool IsEditable => !this.DataItem.IsFirmware;

    /// <inheritdoc/>
    public string InstructionCode
    {
        // Stored code keeps line breaks and tabs as the two-character sequences backslash-n and
        // backslash-t. The getter turns them into real characters and the setter turns them back,
        // so stored a\nb (a backslash followed by n) reads as a, a newline, b. Null or empty code
        // is returned as it is.
        get => string.IsNullOrEmpty(this.DataItem.InstructionCode) ? this.DataItem.InstructionCode : this.DataItem.InstructionCode.Replace("\\n", "\n").Replace("\\t", "\t");
        set
        {
            if (this.InstructionCode != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.SintralFunctionRefInstructionCodeChange, () => this.DataItem.InstructionCode = value.Replace("\n", "\\n").Replace("\t", "\\t"));
            }
        }
    }

    /// <inheritdoc/>
    public bool IsSubItem => this.DataItem.IsSubItem;

    /// <summary>Gets a value indicating whether is further item.</summary>
    public bool IsFurtherItem => this.DataItem.MainIndex == 100 || (this.DataItem.MainIndex == 550 && this.DataItem.IsSubItem);

    /// <inheritdoc/>
    public ushort MainIndex => this.DataItem.MainIndex;

    /// <inheritdoc/>
    public string Name
    {
        // Like Description, Name resolves through TranslationManager.GetTextByGID and is compared
        // in its resolved form before the transactional write.
        get => TranslationManager.GetTextByGID(this.DataItem.Name);
        set
        {
            if (this.Name != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.SintralFunctionRefNameChange, () => this.DataItem.Name = value);
            }
        }
    }

    /// <inheritdoc/>
    public SintralInstructionPosition? Position
    {
        get => this.DataItem.Position;
        set
        {
            // Position is nullable and two nulls compare equal, so clearing a position that is
            // already empty opens no transaction.
            if (this.Position != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.SintralFunctionRefChangePosition, () => this.DataItem.Position = value);
            }
        }
    }

    /// <inheritdoc/>
    public bool IsActive
    {
        get
        {
            if (!(false /* ApplicationSettings.ApplicationKind == ApplicationKind.BaseApp: other version */ && this.MainIndex != 100))
            {
                return this.DataItem.IsActive;
            }

            return false;
        }

        set
        {
            // Compares against the getter, writes inside a transaction, and afterwards asks the
            // ISintralFunctions service to update this global function in its pattern project.
            if (this.IsActive != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.SintralFunctionRefChangeIsAkFunction, () => this.DataItem.IsActive = value);

                // The null-conditional chain passes null as the pattern project when the data item
                // has no table.
                DependencyInjectionFactory.GetInstance<ISintralFunctions>().UpdateGlobalFunction(this.DataItem?.Table?.PatternProject, this.DataItem);
            }
        }
    }

    /// <inheritdoc/>
    public ISintralUsedTableKeysData SintralUsedTableKeysData => this.DataItem.SintralUsedTableKeysData;

    /// <inheritdoc/>
    public ushort SubIndex => this.DataItem.SubIndex;

    /// <inheritdoc/>
    public override int CompareTo(object obj) => obj is TableItemGlobalSintralFunctionCallViewModel otherItem ? this.Key.Key - otherItem.Key.Key : base.CompareTo(obj);

    /// <inheritdoc/>
    public event EventHandler<EventArgs<TableItemRefGlobalSintralFunctionCallProperties>> ItemChanged
    {
        add => this.itemChangedUiWeakEvent.Add(value);
        remove => this.itemChangedUiWeakEvent.Remove(value);
    }

    /// <inheritdoc/>
    public override void ChangeLanguage()
    {
        // Description and Name are translated texts, so both are announced again on a language
        // change, before the base refresh.
        this.OnPropertyChanged(() => this.Description);
        this.OnPropertyChanged(() => this.Name);
        base.ChangeLanguage();
    }

    /// <inheritdoc/>
    public override void Cleanup()
    {
        // Detaches the handler attached in the constructor, so the data item no longer holds a
        // reference to this view model or calls into it.
        this.DataItem.TableItemChanged -= this.OnTableItemChanged;
        this.itemChangedUiWeakEvent.Clear();
    }

    /// <inheritdoc/>
    public override string ToString() => this.DebuggerDisplay;

    /// <summary>Called when [table item changed].</summary>
    private void OnTableItemChanged(object sender, EventArgs<TableItemRefGlobalSintralFunctionCallProperties> eventArgs)
    {
        // Each listed property raises PropertyChanged for the matching view model property; a
        // value without a case raises none but is still forwarded below.
        switch (eventArgs.Argument)
        {
            case TableItemRefGlobalSintralFunctionCallProperties.Key:
                this.OnPropertyChanged(() => this.Key);
                break;
            case TableItemRefGlobalSintralFunctionCallProperties.IsActive:
                this.OnPropertyChanged(() => this.IsActive);
                break;
            case TableItemRefGlobalSintralFunctionCallProperties.Description:
                this.OnPropertyChanged(() => this.Description);
                break;

            case TableItemRefGlobalSintralFunctionCallProperties.Name:
                this.OnPropertyChanged(() => this.Name);
                break;

            case TableItemRefGlobalSintralFunctionCallProperties.InstructionCode:
                this.OnPropertyChanged(() => this.InstructionCode);
                break;

            case TableItemRefGlobalSintralFunctionCallProperties.Position:
                this.OnPropertyChanged(() => this.Position);
                break;

            // case TableItemRefGlobalSintralFunctionCallProperties.IsEditable: (other version)
            //     this.OnPropertyChanged(() => this.IsEditable);
            //     break;
        }

        // Every change is re-raised twice: on this item's ItemChanged, and through the parent
        // table as a table ItemChanged that carries this item. For a Name change, table
        // subscribers receive this item together with Name.
        this.itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefGlobalSintralFunctionCallProperties>(eventArgs.Argument));
        this.ParentViewModel.FireItemChangeEvent(this, new EventArgs<TableItemRefGlobalSintralFunctionCallProperties>(eventArgs.Argument));
    }
}
