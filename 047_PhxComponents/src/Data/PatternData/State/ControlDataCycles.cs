using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Cycle keys of a row (the cycles counted in it). The keys keep the order they were added in and hold no repeats. While auto or
/// transparent is set no keys are saved; written after its siblings (ControlDataRowRangeMarks):
/// data set 104 (the control data sets are numbered in the order of their names), the
/// keys comma separated in "c0".
/// </summary>
internal class ControlDataCycles : ControlDataBase, IControlDataCycles, IControlDataCyclesRw
{
    private List<Key16> keys = new List<Key16>();

    public IControlDataCyclesRw GetWriteable()
    {
        // With undo enabled the caller edits a clone, so the original stays in the undo history.
        return IsUndoAbility ? (IControlDataCyclesRw)PhxClone() : this;
    }

    public override IControlDataBaseRw PhxClone()
    {
        // The clone gets its own list, so adding to it leaves the undo original as it was.
        var copy = (ControlDataCycles)base.PhxClone();
        lock (keys)
        {
            copy.keys = new List<Key16>(keys);
        }
        return copy;
    }

    public override ControlDataKind Kind => ControlDataKind.Cycles;

    public override void Reset()
    {
        lock (keys)
        {
            keys.Clear();
        }
    }

    public Key16[] Keys
    {
        get
        {
            lock (keys)
            {
                return keys.ToArray();
            }
        }
    }

    public int Count()
    {
        lock (keys)
        {
            return keys.Count;
        }
    }

    /// <summary>
    /// Adding makes the setting explicit; a key already held is not added twice.
    /// </summary>
    public void Add(Key16 key)
    {
        lock (keys)
        {
            isAuto = false;
            isTransparent = false;
            if (!keys.Any(k => k.Key == key.Key))
            {
                keys.Add(key);
            }
        }
    }

    public bool Remove(Key16 key)
    {
        lock (keys)
        {
            return keys.RemoveAll(k => k.Key == key.Key) > 0;
        }
    }

    public void Clear()
    {
        Reset();
    }

    public override string ToString() => $"ControlDataCycles: A:{IsAuto} T:{IsTransparent} Keys:{string.Join(",", Keys)}";

    public override YElement Save(IStorageSchema schema, YElement targetNode)
    {
        int version = schema[StorageDataIdentifier.dataset104];
        switch (version)
        {
            case -1:
                return null;
            case 1:
                Save(version, targetNode);
                if (!isAuto && !isTransparent && Count() > 0)
                {
                    targetNode.SetAttributeValue("c0", string.Join(",", Keys.Select(k => k.Key)));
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
                // Adding keys clears the modes, so the modes read from the file are set last.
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
    /// Reads comma separated keys and adds them; false for a key that is no number (the keys
    /// before it stay added).
    /// </summary>
    public override bool Parse(string text)
    {
        if (text == null)
        {
            return false;
        }
        foreach (string part in text.Split(',', StringSplitOptions.RemoveEmptyEntries))
        {
            if (!Key16.TryParse(part.Trim(), out Key16 key))
            {
                return false;
            }
            Add(key);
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
        return Keys.Select(k => k.Key).SequenceEqual(((ControlDataCycles)other).Keys.Select(k => k.Key));
    }
}
