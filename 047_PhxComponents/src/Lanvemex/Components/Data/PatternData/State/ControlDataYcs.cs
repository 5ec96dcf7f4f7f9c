using Phx.Components.Data.PatternData;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// Contains a 'YC' subsystem activation set.
    /// </summary>
    internal class ControlDataYcs : ControlDataBase, IControlDataYcs, IControlDataYcsRw
    {
        /// <summary>List of activated subsystem settings.</summary>
        private List<ControlDataYc> movedYcs = new List<ControlDataYc>();

        /// <summary>
        /// Maps a colour key to a row uid; setting the same key again overwrites the earlier row
        /// instead of adding a second entry.
        /// </summary>
        private Dictionary<Key16, uint> unmovedYcs = new Dictionary<Key16, uint>();

        /// <summary>
        /// Stays null until a position is set or loaded, so "never set" and "set but empty" are
        /// different states for saving and comparison.
        /// </summary>
        private Dictionary<Key16, int>? ycBorderTrackingPositionsPairs;  // #5100

        public override void Reset()
        {
            movedYcs.Clear();
            unmovedYcs.Clear();
            // Reset empties an existing tracking map but keeps it non-null, whereas
            // ClearYcBorderTrackingPositions sets it to null.
            ycBorderTrackingPositionsPairs?.Clear();  // #5100
        }

        /// <summary>
        /// UndoAbility for all elements aswell.
        /// </summary>
        public override bool IsUndoAbility
        {
            get => base.IsUndoAbility;
            // Propagates the flag to every moved entry so that each one hands out clones instead
            // of itself while undo is active.
            set
            {
                base.IsUndoAbility = value;
                foreach (var item in movedYcs)
                {
                    item.IsUndoAbility = value;
                }
            }
        }

        public override bool IsAuto
        {
            get => isAuto;
            set
            {
                // Only a real change acts, so setting the same value again neither clears the
                // moved list nor resets the transparent flag.
                if (isAuto != value)
                {
                    isAuto = value;
                    // Auto and transparent exclude each other; switching either one on clears the
                    // other and empties the moved list.
                    isTransparent = false;
                    if (value == true)
                    {
                        // Only the moved list is cleared here; the not-moved entries and the
                        // tracking positions survive a switch to auto.
                        Clear();
                    }
                }
            }
        }

        public override bool IsTransparent
        {
            get => isTransparent;
            set
            {
                if (isTransparent != value)
                {
                    isTransparent = value;
                    isAuto = false;
                    if (value == true)
                    {
                        // As with IsAuto, only the moved list is emptied and the other two
                        // collections are kept.
                        Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Creates new or gets existing writable copy. 
        /// </summary>
        /// <returns>Writable copy.</returns>
        public IControlDataYcsRw GetWriteable()
        {
            // While undo is active the caller must get a clone so that the buffered state stays
            // unchanged.
            if (IsUndoAbility == true)
            {
                // --> saving state in undo/redo buffer
                return (IControlDataYcsRw)PhxClone();  // writable clone
            }
            // The default buffer is shared, so writes always go to a copy of it.
            if (IsDefaultBuffer == true)
            {
                // --> this is the default buffer - write-protection must be included
                return (IControlDataYcsRw)PhxClone();  // writable clone
            }
            // Otherwise the instance itself is written in place.
            return this;
        }

        public override ControlDataKind Kind => ControlDataKind.Ycs;

        public IControlDataYcRw CreateYc()
        {
            return new ControlDataYc();
        }

        public IControlDataYc? GetYC(Key16 colorId)
        {
            // Matches only on the numeric key value; if several moved entries share a colour, the
            // first one in list order is returned, and null if none match.
            return movedYcs.Where(yc => yc.YcColorKey.Key == colorId.Key).ElementAtOrDefault(0);
        }

        public override IControlDataBaseRw PhxClone()
        {
            // MemberwiseClone copies the references, so each collection is rebuilt below;
            // otherwise the copy and the original would share and change the same lists.
            var myCopy = (ControlDataYcs)MemberwiseClone();
            // The copy must not inherit the default-buffer mark, or GetWriteable would clone it
            // yet again.
            myCopy.IsDefaultBuffer = false;
            myCopy.movedYcs = new List<ControlDataYc>();
            foreach (var item in movedYcs)
            {
                // Entries are cloned one by one so that editing a moved entry in the copy leaves
                // the original alone.
                myCopy.movedYcs.Add((ControlDataYc)item.Clone());
            }

            myCopy.unmovedYcs = new Dictionary<Key16, uint>(unmovedYcs);
            // A null map stays null in the copy, which keeps "never set" distinct from "set but
            // empty".
            if (ycBorderTrackingPositionsPairs != null)  // #5100
            {
                myCopy.ycBorderTrackingPositionsPairs = new Dictionary<Key16, int>(ycBorderTrackingPositionsPairs);
            }
            return myCopy;
        }

        public IReadOnlyCollection<KeyValuePair<Key16, uint>> NotMovedYCs => unmovedYcs;
        public void SetNotMovedYC(Key16 colorId, uint rowUid)
        {
            unmovedYcs[colorId] = rowUid;
        }
        public void ClearNotMovedYCs()
        {
            unmovedYcs.Clear();
        }

        /// <summary>
        /// Gets the color border-tracking position values.
        /// </summary>
        public IReadOnlyCollection<KeyValuePair<Key16, int>>? YcBorderTrackingPositions => ycBorderTrackingPositionsPairs;  // #5100

        /// <summary>
        /// Sets the border tracking positions for a color.
        /// </summary>
        /// <param name="colorId">Color id.</param>
        /// <param name="position">Position on strip.</param>
        public void SetYcBorderTrackingPosition(Key16 colorId, int position)  // #5100
        {
            // Created lazily on the first set, so saving writes no tracking nodes until one is
            // actually set.
            if (ycBorderTrackingPositionsPairs == null) { ycBorderTrackingPositionsPairs = new Dictionary<Key16, int>(); }
            ycBorderTrackingPositionsPairs[colorId] = position;
        }

        /// <summary>
        /// Clears the border positions.
        /// </summary>
        public void ClearYcBorderTrackingPositions()  // #5100
        {
            // Sets the map to null rather than emptying it, so afterwards Save writes no tracking
            // nodes and IsEqual treats this object as never set.
            ycBorderTrackingPositionsPairs = null;
        }

        #region Methods

        /// <summary>
        /// Save this complete instance of YCS to XML node.
        /// </summary>
        /// <param name="schema">Storage schema.</param>
        /// <param name="targetNode">XML destination node.</param>
        /// <returns>XML representation of the data.</returns>
        public override YElement? Save(IStorageSchema schema, YElement targetNode)
        {
            var version = schema[StorageDataIdentifier.dataset156];
            if (version != -1)
            {
                switch (version)
                {
                    case 1:
                        {
                            Save(version, targetNode);
                            // Moved entries are written only in the explicit state, while tracking
                            // positions below are written in every state.
                            if (isAuto == false && isTransparent == false)
                            {
                                foreach (var item in movedYcs)
                                {
                                    targetNode.Add(item.Save(schema, new YElement("c0")));
                                }
                            }
                            if (ycBorderTrackingPositionsPairs != null)  // #5100
                            {
                                foreach (var item in ycBorderTrackingPositionsPairs)
                                {
                                    var trackNode = new YElement("c1");
                                    trackNode.SetAttributeValue("t0", item.Key.Key);
                                    trackNode.SetAttributeValue("t1", item.Value);
                                    targetNode.Add(trackNode);
                                }
                            }
                        }
                        break;
                    default:
                        // An unknown schema version is a programming fault and stops the save
                        // rather than writing data that cannot be read back.
                        throw new System.Data.VersionNotFoundException(GetType().FullName + ": " + version.ToString());
                }

                // A node that holds nothing beyond its version is dropped, so an unset state adds
                // nothing to the file.
                return targetNode.HasElementsOrAttributesExceptV ? targetNode : null;
            }

            return null;
        }

        public override bool Load(YElement node)
        {
            switch (node.VersionAttribute())
            {
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                case 1:
                    // Known attributes that carry no data here are skipped without comment; only
                    // unknown ones raise a warning.
                    for (var attrName = node.AttribIteratorXmlKindFirst(); attrName != XmlKind.Invalid; attrName = node.AttribIteratorXmlKindNext())
                    {
                        switch (attrName)
                        {
                            case XmlKind.Key_Version: break;
                            case XmlKind.ugk0: break;
                            case XmlKind.ugk1: break;
                            case XmlKind.ugk2: break;
                            case XmlKind.ugk3: break;
                            case XmlKind.ugk4: break;
                            case XmlKind.ugk5: break;
                            case XmlKind.ugk6: break;
                            case XmlKind.ugk7: break;
                            case XmlKind.Key_Data: break;
                            case XmlKind.Key_IsAuto: if (node.AttribIteratorValue(out isAuto)) { } else { FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue, false); } break;
                            case XmlKind.Key_IsTransparent: if (node.AttribIteratorValue(out isTransparent)) { } else { FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue, false); } break;
                            default: FileReportWriter.AddWarning(node.Name.LocalName, attrName, FileReport.WarningType.ValueIgnored); break;
                        }
                    }
                    for (var childNode = node.ElementIteratorXmlKindFirst(out var element); childNode != XmlKind.Invalid; childNode = node.ElementIteratorXmlKindNext(element))
                    {
                        switch (childNode)
                        {
                            case XmlKind.c0:
                                var newItem = (IControlDataYcRw)CreateYc();
                                // A single bad moved entry aborts the whole load; entries already
                                // added before it stay in the list.
                                if (newItem.Load(element) == false)
                                {
                                    return false;
                                }
                                else
                                {
                                    // Add resets auto and transparent to false, so moved entries
                                    // in the file override flags that were read earlier from the
                                    // attributes.
                                    Add(newItem);
                                }
                                break;
                            case XmlKind.c1:
                                var yckey = Key16.Empty;
                                // int.MaxValue serves as the "missing" marker, so a stored
                                // position of exactly int.MaxValue is dropped.
                                var yc = int.MaxValue;
                                for (var attrName = element.AttribIteratorXmlKindFirst(); attrName != XmlKind.Invalid; attrName = element.AttribIteratorXmlKindNext())
                                {
                                    switch (attrName)
                                    {
                                        case XmlKind.t0:  // #5100
                                            if (element.AttribIteratorValue(out yckey)) { } else { FileReportWriter.AddError(element.Name.LocalName, attrName, FileReport.ErrorType.InvalidValue, false); }
                                            break;
                                        case XmlKind.t1:  // #5100
                                            if (element.AttribIteratorValue(out yc)) { } else { FileReportWriter.AddError(element.Name.LocalName, attrName, FileReport.ErrorType.InvalidValue, false); }
                                            break;
                                    }
                                }
                                // A track node is kept only if it has both a non-zero colour key
                                // and a position; otherwise it is skipped silently.
                                if (yckey.Key != 0 && yc != int.MaxValue)
                                {
                                    if (ycBorderTrackingPositionsPairs == null) { ycBorderTrackingPositionsPairs = new Dictionary<Key16, int>(); }
                                    ycBorderTrackingPositionsPairs[yckey] = yc;
                                }
                                break;
                            default: FileReportWriter.AddWarning(node.Name.LocalName, childNode, FileReport.WarningType.ValueIgnored); break;
                        }
                    }
                    break;
                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.InvalidValue, false);
                    // An unsupported version is reported but still returns true, leaving the
                    // object as it was.
                    break;
            }

            return true;
        }

        /// <summary>
        /// A carrier set has no one-line text form, so nothing can be parsed into it.
        /// </summary>
        public override bool Parse(string text) => false;

        internal override bool IsEqual(ControlDataBase other)
        {
            var res = BaseIsEqual(this, other);
            if (res == CompareResult.CheckForDetails)
            {
                var o = (ControlDataYcs)other;
                // All comparisons are order-sensitive, so the same entries in a different order
                // count as unequal; this holds for both lists and for the dictionary enumeration.
                return movedYcs.SequenceEqual(o.movedYcs) &&
                       unmovedYcs.SequenceEqual(o.unmovedYcs) &&
                       (ycBorderTrackingPositionsPairs == null || o.ycBorderTrackingPositionsPairs == null
                           ? ycBorderTrackingPositionsPairs == o.ycBorderTrackingPositionsPairs
                           : ycBorderTrackingPositionsPairs.SequenceEqual(o.ycBorderTrackingPositionsPairs));
            }
            else { return res == CompareResult.Equal; }
        }

        #endregion

        #region IList implementation

        /// <summary>
        /// Determines the index of a specific item in the IList.
        /// </summary>
        /// <param name="item">The object to locate in the IList.</param>
        /// <returns>The index of item if found in the list; otherwise, -1.</returns>
        public int IndexOf(IControlDataYcRw item)
        {
            // The cast throws for items that are not ControlDataYc, so only objects this class
            // created may be passed in.
            return movedYcs.IndexOf((ControlDataYc)item);
        }

        /// <summary>
        /// Determines the index of a specific item in the IList.
        /// </summary>
        /// <param name="item">The object to locate in the IList.</param>
        /// <returns>The index of item if found in the list; otherwise, -1.</returns>
        public int IndexOf(IControlDataYc item)
        {
            return movedYcs.IndexOf((ControlDataYc)item);
        }

        /// <summary>
        /// Inserts an item to the IList at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which item should be inserted.</param>
        /// <param name="item">The object to insert into the IList.</param>
        public void Insert(int index, IControlDataYcRw item)
        {
            movedYcs.Insert(index, (ControlDataYc)item);
        }

        /// <summary>
        /// Removes the IList item at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the item to remove.</param>
        public void RemoveAt(int index)
        {
            movedYcs.RemoveAt(index);
        }

        /// <summary>
        /// Gets or sets the element at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the element to get or set.</param>
        /// <returns></returns>
        public IControlDataYcRw this[int index]
        {
            get { return movedYcs[index]; }
            set { movedYcs[index] = (ControlDataYc)value; }
        }
        public IControlDataYc GetAt(int index)
        {
            return movedYcs[index];
        }
        /// <summary>
        /// Adds an item to the ICollection.
        /// </summary>
        /// <param name="item">The object to add to the ICollection.</param>
        public void Add(IControlDataYcRw item)
        {
            movedYcs.Add((ControlDataYc)item);
            // Adding a moved entry always puts the set into the explicit state; the setters also
            // clear the moved list if either flag changes.
            IsAuto = false;
            IsTransparent = false;
        }

        /// <summary>
        /// Removes all items from the IList.
        /// </summary>
        public void Clear()
        {
            // Only the moved list is emptied; the not-moved entries and the tracking positions are
            // left unchanged.
            movedYcs.Clear();
        }

        /// <summary>
        /// Determines whether the IList contains a specific value.
        /// </summary>
        public bool Contains(IControlDataYcRw item)
        {
            return movedYcs.Contains(item);
        }

        public void CopyTo(IControlDataYcRw[] array, int arrayIndex)
        {
            foreach (ControlDataYc c in movedYcs)
            {
                // No bounds check is made; the array must have room for Count items from
                // arrayIndex, or the indexer throws.
                array[arrayIndex++] = c;
            }
        }

        /// <summary>
        /// Gets the number of elements contained in the ICollection.
        /// </summary>
        public int Count => movedYcs.Count;

        /// <summary>
        /// Gets a value indicating whether the ICollection is read-only.
        /// </summary>
        public bool IsReadOnly => false;

        /// <summary>
        /// Removes the first occurrence of a specific object from the ICollection.
        /// </summary>
        public bool Remove(IControlDataYcRw item)
        {
            if (item != null)
            {
                // Removes by colour key, not by reference, and only the first match; returning
                // right after the removal avoids modifying the list while enumerating it.
                foreach (ControlDataYc I in movedYcs)
                {
                    if (I.YcColorKey.Key == item.YcColorKey.Key)
                    {
                        movedYcs.Remove(I);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        public IEnumerator<IControlDataYc> GetEnumerator()
        {
            return movedYcs.GetEnumerator();
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        System.Collections.Generic.IEnumerator<IControlDataYcRw> System.Collections.Generic.IEnumerable<IControlDataYcRw>.GetEnumerator()
        {
            return movedYcs.GetEnumerator();
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return movedYcs.GetEnumerator();
        }

        #endregion
    }
}
