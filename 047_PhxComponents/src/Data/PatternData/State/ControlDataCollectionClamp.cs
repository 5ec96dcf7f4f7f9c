using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Collection clamp instructions of a row, each with its offset in rows; one item per
/// instruction. While auto or transparent is set no items are saved; written after its siblings
/// (ControlDataRowRangeMarks): data set 275 (the one after the warp cam element, which follows it
/// in ControlDataKind), the items as "Instruction:Offset" comma separated in "c0".
/// </summary>
internal class ControlDataCollectionClamp : ControlDataBase, IControlDataCollectionClamp, IControlDataCollectionClampRw
{
    private List<CollectionClampItem> items = new List<CollectionClampItem>();

    public IControlDataCollectionClampRw GetWriteable()
    {
        // With undo enabled the caller edits a clone, so the original stays in the undo history.
        return IsUndoAbility ? (IControlDataCollectionClampRw)PhxClone() : this;
    }

    public override IControlDataBaseRw PhxClone()
    {
        // The clone gets its own list, so edits to it leave the undo original as it was.
        var copy = (ControlDataCollectionClamp)base.PhxClone();
        copy.items = new List<CollectionClampItem>(items);
        return copy;
    }

    public override ControlDataKind Kind => ControlDataKind.CollectionClamp;

    public override void Reset()
    {
        items.Clear();
    }

    public IReadOnlyList<CollectionClampItem> Items => isAuto || isTransparent ? Array.Empty<CollectionClampItem>() : items;

    public void SetItems(IReadOnlyList<CollectionClampItem> value)
    {
        items = new List<CollectionClampItem>();
        isAuto = false;
        isTransparent = false;
        foreach (CollectionClampItem item in value)
        {
            Add(item);
        }
    }

    public void SetItems(CollectionClampItem[] value)
    {
        SetItems((IReadOnlyList<CollectionClampItem>)value);
    }

    /// <summary>
    /// Adding makes the setting explicit; an item for an instruction already held replaces it.
    /// </summary>
    public void Add(CollectionClampItem value)
    {
        isAuto = false;
        isTransparent = false;
        int index = items.FindIndex(i => i.Instruction == value.Instruction);
        if (index >= 0)
        {
            items[index] = value;
        }
        else
        {
            items.Add(value);
        }
    }

    public bool IsInstruction(CollectionClampInstruction instruction)
    {
        return Items.Any(i => i.Instruction == instruction);
    }

    public bool Remove(CollectionClampInstruction instruction)
    {
        return items.RemoveAll(i => i.Instruction == instruction) > 0;
    }

    private string ItemsText => string.Join(",", items.Select(i => i.Instruction + ":" + i.InstructionOffsetRows));

    public override string ToString() => $"ControlDataCollectionClamp: A:{IsAuto} T:{IsTransparent} Items:{ItemsText}";

    public override YElement Save(IStorageSchema schema, YElement targetNode)
    {
        int version = schema[StorageDataIdentifier.dataset275];
        switch (version)
        {
            case -1:
                return null;
            case 1:
                Save(version, targetNode);
                if (!isAuto && !isTransparent && items.Count > 0)
                {
                    targetNode.SetAttributeValue("c0", ItemsText);
                }
                break;
            default:
                throw new VersionNotFoundException(GetType().FullName + ": " + version);
        }
        return targetNode.HasElementsOrAttributesExceptV ? targetNode : null;
    }

    public override bool Load(YElement node)
    {
        int version = node.VersionAttribute();
        switch (version)
        {
            case -1:
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            case 1:
                bool loadedAuto = isAuto, loadedTransparent = isTransparent;
                for (var more = node.AttribIteratorFirst(); more; more = node.AttribIteratorNext())
                {
                    switch (node.AttribIteratorName)
                    {
                        case "v":
                            break;
                        case "b0":
                            if (!node.AttribIteratorValue(out loadedAuto))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case "b1":
                            if (!node.AttribIteratorValue(out loadedTransparent))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case "c0":
                            if (!Parse(node.AttribIteratorValue(out string text) ? text : null))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName, node.AttribIteratorName, FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }
                // Adding items clears the modes, so the modes read from the file are set last.
                isAuto = loadedAuto;
                isTransparent = loadedTransparent;
                break;
            default:
                FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.InvalidValue);
                break;
        }
        return true;
    }

    /// <summary>
    /// Reads comma separated "Instruction:Offset" items (the offset may be left out) and adds
    /// them; false for an item that cannot be read (the items before it stay added).
    /// </summary>
    public override bool Parse(string text)
    {
        if (text == null)
        {
            return false;
        }
        foreach (string part in text.Split(',', StringSplitOptions.RemoveEmptyEntries))
        {
            string[] fields = part.Trim().Split(':');
            ushort offset = 0;
            if (fields.Length > 2
                || !Enum.TryParse(fields[0], out CollectionClampInstruction instruction)
                || (fields.Length == 2 && !ushort.TryParse(fields[1], out offset)))
            {
                return false;
            }
            Add(new CollectionClampItem(instruction, offset));
        }
        return true;
    }

    internal override bool IsEqual(ControlDataBase other)
    {
        switch (BaseIsEqual(this, other))
        {
            case CompareResult.Unequal: return false;
            case CompareResult.Equal: return true;
        }
        var otherItems = ((ControlDataCollectionClamp)other).items;
        return items.Count == otherItems.Count
            && items.All(i => otherItems.Any(o => o.Instruction == i.Instruction && o.InstructionOffsetRows == i.InstructionOffsetRows));
    }
}
