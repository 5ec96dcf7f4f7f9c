/*
 * Adds the fields of a parameter table item to the node-owning item view model, including matching
 * name, flags, color and sort index. Each setter writes to the data item inside its own
 * transaction, and only when the value differs. The matching-name validator is built from the
 * names of every parameter item in the same table. CompareTo orders firmware items before the
 * rest, and then orders by sort index.
 */
namespace Phx.Components.ViewModelFactory.Base.Table.TableItem;

using System;
using System.Linq;
using System.Windows.Media;
using System.Xml.Serialization;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.BasicControls.Validation.Rules;
using Phx.Components.ViewModelFactory.Base.Table.Node;

public abstract class
    TableItemRefParameterBaseViewModel<TViewModel, TDataTableItem, TNodeViewModel, TDataNode> :
    TableItemRefNodeBaseViewModel
    <TViewModel, TDataTableItem, TNodeViewModel, TDataNode>,
    ITableItemRefParameterBaseViewModel<TDataTableItem, TNodeViewModel, TDataNode>
    where TViewModel : TableRefBaseViewModel
    where TDataTableItem : ITableItemRefParameterBase<TDataNode>
    where TNodeViewModel : ITableItemNodeBaseViewModel<TDataNode>
    where TDataNode : ITableItemRefNodeBase
{
    protected
        TableItemRefParameterBaseViewModel(TViewModel parentViewModel, TDataTableItem tableDataItem) : base(
        parentViewModel, tableDataItem)
    {
    }

    /// <summary>
    /// The setter goes through ItemColor, so a color change is stored as a new DataColor inside the
    /// ItemColor transaction. An equal color makes no change.
    /// </summary>
    public Color IndicatorColor
    {
        get => this.ItemColor.Color;
        set
        {
            if (this.ItemColor.Color != value)
            {
                this.ItemColor = new DataColor(value);
            }
        }
    }

    public string MatchingName
    {
        get => this.DataItem.MatchingName;
        set
        {
            if (this.MatchingName != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.MatchingValueName, () => this.DataItem.MatchingName = value);
            }
        }
    }

    public bool IsFirmware => this.DataItem.IsFirmware;

    /// <summary>
    /// Built anew on each read from the items of the data table: the matching names of the other
    /// items are denied, empty names are not checked.
    /// </summary>
    public Validator MatchingNameValidation
    {
        get
        {
            // Only items of the same table that are parameter items count; empty names are left
            // out, so an empty name is never denied.
            var itemNames = this.DataItem.Table.OfType<ITableItemRefParameterBase>()
                                .Select(itm => itm.MatchingName)
                                .Where(name => name != String.Empty)
                                .ToList();
            // Remove drops only the first match of this item's own name. If two items share a
            // name, for example names A, A and B with this item named A, the list still holds A
            // and B, so A stays denied.
            itemNames.Remove(this.MatchingName);

            var validation = new Validator();
            validation.AddRule(new DenyValuesRule() { DeniedValues = itemNames });
            return validation;
        }
    }

    public bool IsUsedInSintralFunction
    {
        get => this.DataItem.IsUsedInSintralFunction;
        set
        {
            if (this.IsUsedInSintralFunction != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.IsUsedInSintralFunctionValue,
                                                        () => this.DataItem.IsUsedInSintralFunction = value);
            }
        }
    }

    // -----------------------------
    public bool IsFavorite
    {
        get => this.DataItem.IsFavorite;
        set
        {
            if (this.IsFavorite != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.IsFavoriteValue,
                                                        () => this.DataItem.IsFavorite = value);
            }
        }
    }

    [XmlIgnore]
    public bool IsFromTemplate
    {
        get => this.DataItem.IsFromTemplate;
        set
        {
            if (this.IsFromTemplate != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.IsFromTemplateValue,
                                                        () => this.DataItem.IsFromTemplate = value);
            }
        }
    }

    public bool IsOverwritable
    {
        get => this.DataItem.IsOverwritable;
        set
        {
            if (this.IsOverwritable != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.IsOverwritableValue,
                                                        () => this.DataItem.IsOverwritable = value);
            }
        }
    }

    // -----------------------------
    public bool IsInSetup
    {
        get => this.DataItem.IsInSetup;
        set
        {
            if (this.IsInSetup != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.IsInSetupValue,
                                                        () => this.DataItem.IsInSetup = value);
            }
        }
    }

    // -----------------------------
    public DataColor ItemColor
    {
        get => this.DataItem.ItemColor;
        set
        {
            if (this.ItemColor != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ItemColorValue,
                                                        () => this.DataItem.ItemColor = value);
            }
        }
    }

    // -----------------------------
    public ushort SortIndex
    {
        get => this.DataItem.SortIndex;
        set
        {
            if (this.SortIndex != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.ItemIndexValue,
                                                        () => this.DataItem.SortIndex = value);
            }
        }
    }

    /// <summary>
    /// The sort puts firmware items first; within the same group, items are ordered by ascending
    /// SortIndex. For example, a firmware item with SortIndex 9 against a non-firmware item with
    /// SortIndex 1 gives -1, and two non-firmware items with SortIndex 5 and 2 give 3.
    /// </summary>
    public override int CompareTo(object obj)
    {
        // A null or a different type fails this pattern, so an exception is thrown instead of a
        // sort order.
        if (obj is not ITableItemRefParameterBaseViewModel otherParam)
            throw new ArgumentException("obj is not a valid type");

        // Both ushort values are widened to int, so the difference stays between -65535 and 65535
        // and cannot overflow.
        int thisValue = this.SortIndex;
        int otherValue = otherParam.SortIndex;

        // -----------------------------
        if (this.IsFirmware)
        {
            if (otherParam.IsFirmware is false)
                return -1;

            return thisValue - otherValue;
        }

        if (otherParam.IsFirmware)
            return 1;

        return thisValue - otherValue;
    }
}
