/*
 * Keeps jacquard entries keyed by a main number and a sub number, and keeps the reference
 * bookkeeping of other tables and modules in step with them. Add registers each non-zero reference
 * of an item (knitting elements, the color-table key, and the color and stitch-length keys of
 * every color-sequence entry) as a change from empty to that value, then calls the base Add.
 * Remove undoes the same registrations before the base Remove. The table also assigns sort indices
 * and runs a cyclic color counter, which is written as attribute "a0" on Save and read back on
 * Load.
 */
using System.Xml.Linq;
using System.Linq;
using System.Data;
using System.Collections.Generic;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Data.PatternData.Tables
{
    internal class TableRefJacquard : TableRefBase<ITableItemRefJacquard>, ITableRefJacquard
    {
        /// <summary>
        /// Cycles from 1 to 512 through GetNextJacquardColorCounterValue; stored on disk as
        /// attribute "a0".
        /// </summary>
        private ushort jacquardColorCounter;
        /// <summary>
        /// Main numbers tried by GetNextFreeMainKey: 1 through 10000.
        /// </summary>
        private const ushort MaxMainNumber = 10000;
        /// <summary>
        /// Sub numbers tried by GetNextFreeSubKey: 1 through 9.
        /// </summary>
        private const ushort MaxSubNumber = 9;

        public TableRefJacquard(IModifyEnqueue modifyEnqueue)
            : base(modifyEnqueue)
        {
        }

        public override ITableItemRefJacquard CreateItem()
        {
            TableItemRefJacquard item = new TableItemRefJacquard(null);
            return item;
        }

        public ushort JacColorCounter
        {
            get => jacquardColorCounter;
            set => jacquardColorCounter = value;
        }

        public override TableKind Kind => TableKind.Jacquard;

        /// <summary>
        /// Returns the first (i, 0) key not in the table, or Key16.Empty once all 10000 main
        /// numbers are used.
        /// </summary>
        public Key16 GetNextFreeMainKey()
        {
            Key16 key = Key16.Empty;
            for (ushort i = 1; i <= MaxMainNumber; i++)
            {
                key = key.CreateJacquardKey(i, 0);
                if (ContainsKey(key))
                    continue;
                return key;
            }

            return Key16.Empty;
        }

        /// <summary>
        /// Takes the main number from mainKey and returns the first free sub key from 1 to 9. Sub 0
        /// is skipped because it belongs to the main key itself.
        /// </summary>
        public Key16 GetNextFreeSubKey(Key16 mainKey)
        {
            Key16 key = Key16.Empty;
            ushort mainIndex = mainKey.GetJacquardMainNumber();
            for (ushort i = 1; i <= MaxSubNumber; i++)
            {
                key = key.CreateJacquardKey(mainIndex, i);
                if (ContainsKey(key))
                    continue;
                return key;
            }

            return Key16.Empty;
        }

        /// <summary>
        /// Every stored value must be a TableItemRefJacquard for the cast. The result is the
        /// largest SortIndex plus one: indices 3 and 7 give 8, and an empty table gives 1. The sum
        /// is computed as int and then cast, so a maximum of 65535 wraps to 0.
        /// </summary>
        public ushort GetNextSortIndex()
        {
            if (items.Count > 0)
            {
                return (ushort)(items.Values.Cast<TableItemRefJacquard>()
                                                          .Max(a => a.SortIndex) + 1);
            }
            return 1;
        }

        /// <summary>
        ///     Adds an item to the table.
        /// </summary>
        /// <param name="item">The item to add.</param>
        /// <returns>
        ///     <c>true</c> if item has been added, otherwise <c>false</c> .
        /// </returns>
        public override bool Add(ITableItemRefJacquard item)
        {
            // A SortIndex of 0 means unset, so the new item is placed after every existing one.
            if (item.SortIndex == 0)
            {
                item.SortIndex = GetNextSortIndex();
            }

            // A usage is registered as a move from empty to the item's value. A zero key means no
            // reference and is skipped.
            if (item.JacquardKnittingElement.Key.Key != 0)
                UpdateModuleUsed((UnionKeKeyOrId)KeKey16.Empty, item.JacquardKnittingElement, item);

            if (item.NetBackNarrowerKnittingElement.Key.Key != 0)
                UpdateModuleUsed((UnionKeKeyOrId)KeKey16.Empty, item.NetBackNarrowerKnittingElement, item);

            if (item.ColorTableColorKey.Key != 0)
                UpdateTableUsed(Key16.Empty, item.ColorTableColorKey, TableKind.Color, item);

            // Optional elements are registered only when they are present and their key is
            // non-zero.
            if (item.NetPickupIntarsiaKnittingElement.HasValue)
                if (item.NetPickupIntarsiaKnittingElement.Value.Key.Key != 0)
                    UpdateModuleUsed((UnionKeKeyOrId)KeKey16.Empty, item.NetPickupIntarsiaKnittingElement.Value, item);

            if (item.NetPickupBlockKnittingElement.HasValue)
                if (item.NetPickupBlockKnittingElement.Value.Key.Key != 0)
                    UpdateModuleUsed((UnionKeKeyOrId)KeKey16.Empty, item.NetPickupBlockKnittingElement.Value, item);

            if (item.NetEndBlockKnittingElement.HasValue)
                if (item.NetEndBlockKnittingElement.Value.Key.Key != 0)
                    UpdateModuleUsed((UnionKeKeyOrId)KeKey16.Empty, item.NetEndBlockKnittingElement.Value, item);

            // Each color-sequence entry can refer to one color and to separate front and rear
            // stitch lengths, and each is registered on its own.
            foreach (IJacquardColorItemRef colItem in item.ColorSequence1Items)
            {
                if (colItem.ColorKey.Key != 0)
                    UpdateTableUsed(Key16.Empty, colItem.ColorKey, TableKind.Color, item);
                
                if (colItem.StitchLengthFrontKey.Key != 0)
                    UpdateTableUsed(Key16.Empty, colItem.StitchLengthFrontKey, TableKind.StitchLength, item);

                if (colItem.StitchLengthRearKey.Key != 0)
                    UpdateTableUsed(Key16.Empty, colItem.StitchLengthRearKey, TableKind.StitchLength, item);
            }

            // The registrations above happen before the base Add is called.
            return base.Add(item);
        }

        /// <summary>
        ///     Removes the item.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="setModified">if set to <c>true</c> [set modified].</param>
        public override bool Remove(Key16 key, bool setModified)
        {
            // Unregisters only when the key exists, mirroring Add by moving each reference from
            // its value back to empty. The base Remove is called in either case.
            if (items.ContainsKey(key))
            {
                // The indexer result is cast to the concrete TableItemRefJacquard type.
                TableItemRefJacquard item = (TableItemRefJacquard)this[key];

                if (item.JacquardKnittingElement.Key.Key != 0)
                    UpdateModuleUsed(item.JacquardKnittingElement, (UnionKeKeyOrId)KeKey16.Empty, item);

                if (item.NetBackNarrowerKnittingElement.Key.Key != 0)
                    UpdateModuleUsed(item.NetBackNarrowerKnittingElement, (UnionKeKeyOrId)KeKey16.Empty, item);

                if (item.ColorTableColorKey.Key != 0)
                    UpdateTableUsed(item.ColorTableColorKey, Key16.Empty, TableKind.Color, item);

                if (item.NetPickupIntarsiaKnittingElement.HasValue)
                    if (item.NetPickupIntarsiaKnittingElement.Value.Key.Key != 0)
                        UpdateModuleUsed(item.NetPickupIntarsiaKnittingElement.Value, (UnionKeKeyOrId)KeKey16.Empty, item);

                if (item.NetPickupBlockKnittingElement.HasValue)
                    if (item.NetPickupBlockKnittingElement.Value.Key.Key != 0)
                        UpdateModuleUsed(item.NetPickupBlockKnittingElement.Value, (UnionKeKeyOrId)KeKey16.Empty, item);

                if (item.NetEndBlockKnittingElement.HasValue)
                    if (item.NetEndBlockKnittingElement.Value.Key.Key != 0)
                        UpdateModuleUsed(item.NetEndBlockKnittingElement.Value, (UnionKeKeyOrId)KeKey16.Empty, item);

                // Releases the color and stitch-length references of every color-sequence entry,
                // as Add registered them.
                foreach (IJacquardColorItemRef colItem in item.ColorSequence1Items)
                {
                    if (colItem.ColorKey.Key != 0)
                        UpdateTableUsed(colItem.ColorKey, Key16.Empty, TableKind.Color, item);

                    if (colItem.StitchLengthFrontKey.Key != 0)
                        UpdateTableUsed(colItem.StitchLengthFrontKey, Key16.Empty, TableKind.StitchLength, item);

                    if (colItem.StitchLengthRearKey.Key != 0)
                        UpdateTableUsed(colItem.StitchLengthRearKey, Key16.Empty, TableKind.StitchLength, item);
                }
            }

            return base.Remove(key, setModified);
        }

        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // The schema's dataset011 version selects the format. At -1 nothing is written and
            // null is returned. At 1 the counter is written only if the table has items, and then
            // the base writes the entries. Any other value throws VersionNotFoundException with
            // the type name and the version.
            switch (schema[StorageDataIdentifier.dataset011])
            {
                case -1:
                    return null;
                case 1:
                    if (items.Any())
                    {
                        targetNode.SetAttributeValue((object)"a0", (int)jacquardColorCounter);
                    }
                    return base.Save(schema, targetNode);
                default:
                    throw new VersionNotFoundException($"{GetType().FullName}: {schema[StorageDataIdentifier.dataset011]}");
            }
        }

        public override bool Load(YElement node, bool overwriteExisting)
        {
            // At version -1 a wrong-node error is logged and the load fails. At version 1 the base
            // loads the items, and the attributes are read afterwards. Any other version is logged
            // as unsupported and returns true without loading anything.
            switch (node.VersionAttribute())
            {
                case -1:
                    Data.PatternData.FileReportWriter.AddError(node.Name.LocalName,
                                                  node.Name.ToString(),
                                                  Data.PatternData.FileReport.ErrorType.WrongNode,
                                                  true);
                    return false;
                case 1:
                    if (!base.Load(node, overwriteExisting))
                    {
                        return false;
                    }

                    // Runs after the base load so that every loaded item is present. Only items
                    // whose color-table key is zero get SetJacquardColorPerKey.
                    foreach (TableItemRefJacquard item in this.Cast<TableItemRefJacquard>())
                    {
                        if (item.ColorTableColorKey.Key == 0)
                        {
                            item.SetJacquardColorPerKey();
                        }
                    }

                    // Walks the node's attributes. Only a0 is recognised, and all others are
                    // ignored.
                    for (XmlKind xmlKind = node.AttribIteratorXmlKindFirst();
                         xmlKind != XmlKind.INVALID;
                         xmlKind = node.AttribIteratorXmlKindNext())
                    {
                        switch (xmlKind)
                        {
                            case XmlKind.a0:
                                // Parses straight into the field. A bad value is logged as a
                                // non-fatal error and does not stop the load.
                                if (!node.AttribIteratorValue(out jacquardColorCounter))
                                {
                                    Data.PatternData.FileReportWriter.AddError(node.Name.LocalName,
                                                                  xmlKind,
                                                                  Data.PatternData.FileReport.ErrorType.InvalidValue,
                                                                  false);
                                }
                                break;
                        }
                    }
                    return true;
                default:
                    Data.PatternData.FileReportWriter.AddError(node.Name.LocalName,
                                                  "VersionAttribute",
                                                  Data.PatternData.FileReport.ErrorType.VersionUnsupported,
                                                  false);
                    return true;
            }
        }

        /// <summary>
        ///     Gets the next color key for the jacquard color, counting up cyclically.
        /// </summary>
        /// <returns>The next color key.</returns>
        internal Key16 GetNextJacquardColorCounterValue()
        {
            // The counter wraps after 512: a value of 512 resets to 0 and then increments to 1,
            // while 5 becomes 6. The result is a jacquard key with the counter as its main number
            // and sub number 0.
            if (JacColorCounter >= 512)
            {
                JacColorCounter = 0;
            }
            ++JacColorCounter;

            return Key16.Empty.CreateJacquardKey(JacColorCounter, 0);
        }
    }
}
