/*
 * Keeps a sorted set of row range mark keys as a List of Key16 and moves it between memory and
 * storage nodes. Add is the normal way in: it ignores duplicates, keeps the list sorted and clears
 * the inherited flags isAuto and isTransparent. Save writes format version 2, a single
 * comma-separated "c0" attribute. Load still reads version 1, where each attribute whose name
 * starts with "c0" holds one key. Copies made by PhxClone own their own list, so edits through
 * GetWriteable under undo do not reach the original.
 */
using Phx.Components.Data.PatternData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Phx.Components.Data.PatternData.State;

internal class ControlDataRowRangeMarks : ControlDataBase, IControlDataRowRangeMarks, IControlDataRowRangeMarksRw {
    public ControlDataRowRangeMarks() {
        // default c'tor for PhxClone
    }

    private List<Key16> keys = new List<Key16>();

    public override IControlDataBaseRw PhxClone() {
        // MemberwiseClone copies only the reference to keys, so without the new list below the
        // clone and the original would share and change the same marks.
        var clone = (ControlDataRowRangeMarks)this.MemberwiseClone();
        clone.IsDefaultBuffer = false;
        clone.keys = new System.Collections.Generic.List<Key16>(this.keys);
        return clone;
    }

    public IControlDataRowRangeMarksRw GetWriteable() {
        if (IsUndoAbility)
            return (IControlDataRowRangeMarksRw)PhxClone();

        return this;
    }


    public override ControlDataKind Kind { get { return ControlDataKind.RowRangeMarks; } }

    /// <summary>
    /// Only the keys are cleared; isAuto and isTransparent are left as they are.
    /// </summary>
    public override void Reset() {
        keys.Clear();
    }

    /// <summary>
    /// Returns a fresh array on each call, so callers cannot change the internal list through it.
    /// </summary>
    public Key16[] Keys {
        get {
            return keys.ToArray();
        }
    }


    public override YElement Save(IStorageSchema schema, YElement targetNode) {
        int version = schema[StorageDataIdentifier.dataset132];

        if (version != -1) {
            switch (version) {
                case 2: {
                        Save(version, targetNode);
                        // When either flag is set, only the base attributes are written.
                        if (!(isAuto || isTransparent)) {
                            targetNode.SetAttributeValue($"c0", keys.ToArray().ToString(','));
                        }
                        break;
                    }
                default:
                    throw new System.Data.VersionNotFoundException(GetType().FullName + ": " + version.ToString());
            }
            return targetNode.HasElementsOrAttributesExceptV ? targetNode : null;
        }

        return null;
    }

    public override bool Load(YElement node) {
        int version = node.VersionAttribute();

        switch (version) {
            case -1:
                // A node without a version attribute is reported as the wrong node and is the only
                // case that returns false; an unknown version is reported but still returns true.
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            case 1:
                for (var hasAttribute = node.AttribIteratorFirst(); hasAttribute; hasAttribute = node.AttribIteratorNext()) {
                    // The prefix test runs before the switch, so the name "c0" and any longer name
                    // starting with it each supply one key.
                    if (node.AttribIteratorName.StartsWith("c0")) {
                        Key16 key;
                        if (!node.AttribIteratorValue(out key)) {
                                FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, false);
                            continue;
                        }
                        // Going through Add sorts the list and drops duplicates. It also clears
                        // isAuto and isTransparent, so a b0 or b1 attribute read before a new key
                        // is overridden by it, while one read after it stands.
                        Add(key);
                        continue;
                    }
                    switch (node.AttribIteratorName) {
                        case "t0":
                        case "b2":
                        case "b3":
                        case "b4":
                        case "b5":
                        case "b6":
                        case "b7":
                        case "b8":
                        case "b9":
                        case "v":
                            break;
                        case "b0":
                            if (!node.AttribIteratorValue(out isAuto)) {
                                    FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue, false);
                                break;
                            }
                            break;
                        case "b1":
                            if (!node.AttribIteratorValue(out isTransparent)) {
                                    FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue, false);
                                break;
                            }
                            break;
                        default:
                                FileReportWriter.AddWarning(node.Name.LocalName, node.AttribIteratorName, FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }
                break;
            case 2:
                for (var kind = node.AttribIteratorXmlKindFirst(); kind != XmlKind.NOMORE; kind = node.AttribIteratorXmlKindNext()) {
                    switch (kind) {
                        case XmlKind.t0:
                        case XmlKind.b2:
                        case XmlKind.b3:
                        case XmlKind.b4:
                        case XmlKind.b5:
                        case XmlKind.b6:
                        case XmlKind.b7:
                        case XmlKind.b8:
                        case XmlKind.b9:
                        case XmlKind.v:
                            break;
                        case XmlKind.c0: {
                                string keysText;
                                Key16[] keyArray;
                                if (!node.AttribIteratorValue(out keysText)
                                    || !ArrayExtension.TryParse<Key16>(keysText, ',', out keyArray)) {
                                        FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                    break;
                                }
                                // Unlike version 1, the parsed array is appended as is: no
                                // sorting, no duplicate check, and the flags are not cleared. Keys
                                // already in the list are kept as well, since nothing empties it
                                // first.
                                keys.AddRange(keyArray);
                                break;
                            }
                        case XmlKind.b0:
                            if (!node.AttribIteratorValue(out isAuto)) {
                                    FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue, false);
                                break;
                            }
                            break;
                        case XmlKind.b1:
                            if (!node.AttribIteratorValue(out isTransparent)) {
                                    FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue, false);
                                break;
                            }
                            break;
                        default:
                                FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }
                break;
            default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.InvalidValue, false);
                break;
        }

        return true;
    }

    public override bool Parse(string text) {
        // Keys added before a part fails to parse stay in the list; the method then returns false
        // at that part.
        var keyTextArray = text.Split(",".ToCharArray());
        foreach (var item in keyTextArray) {
            Key16 key;
            if (!Key16.TryParse(item, out key)) {
                return false;
            }
            Add(key);
        }
        return true;
    }


    /// <summary>Add an entry to the sorted list if it does not already exist</summary>
    /// <param name="key">The 16 bit key number to add to the list</param>
    [Phx.ThreadSafe]
    public void Add(Key16 key) {
        // Contains scans the whole list and Sort runs after every insert, so each new key costs a
        // scan plus a sort. A key already present changes nothing, not even the flags.
        if (!keys.Contains(key)) {
            this.isAuto = false;
            this.isTransparent = false;

            keys.Add(key);
            keys.Sort();
        }
    }

    public void Clear() {
        Reset();
    }

    public int Count() {
        return keys.Count;
    }


    /// <summary>Remove the specified row range mark from the list</summary>
    /// <param name="key">The 16 bit key number to remove from the list</param>
    /// <returns>true if the row range mark was removed from the list, otherwise false</returns>
    public bool Remove(Key16 key) {
        // Removing leaves isAuto and isTransparent unchanged, and the remaining keys stay in
        // order.
        if (keys.Contains(key)) {
            keys.Remove(key);
            return true;
        }

        return false;
    }

    internal override bool IsEqual(ControlDataBase other) {
        var baseResult = ControlDataBase.BaseIsEqual(this, other);
        if (baseResult != CompareResult.CheckForDetails)
            return baseResult == CompareResult.Equal;
        var otherMarks = (ControlDataRowRangeMarks)other;
        // SequenceEqual also compares order, so lists [3, 1] and [1, 3] are unequal. Lists built
        // through Add are sorted, so the order can only differ after keys were appended by a
        // version 2 load.
        return keys.SequenceEqual(otherMarks.keys);
    }
}
