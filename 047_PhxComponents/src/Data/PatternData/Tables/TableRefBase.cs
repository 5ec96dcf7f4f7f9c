/*
 * Generic base for typed tables keyed by Key16. It narrows the untyped item storage of the base
 * class to items of type T, and adds creation, lookup, loading from YElement nodes and undoable
 * insertion. Reads and writes of the shared items dictionary happen under a lock on that
 * dictionary, and Items hands out an array snapshot, so callers can enumerate while other code
 * adds. Insertion runs through Add(T, bool), which records a transaction task before inserting, so
 * Process can later undo or redo it by key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Infrastructure;
using ELoadResultType = Phx.Components.Data.PatternData.FileReport.ErrorType;
namespace Phx.Components.Data.PatternData.Tables
{
    internal abstract class TableRefBase<T> : TableRefBase, ITableRefBase<T> where T : ITableItemRefBase
    {
        #region Constructors

        protected TableRefBase(IModifyEnqueue modifyEnqueue) : base(modifyEnqueue)
        {
        }

        #endregion

        #region Factory

        [PureAttribute]
        public abstract T CreateItem();

        /// <summary>
        /// Creates an item through the abstract factory, sets its key and adds it; the bool result
        /// of Add is not passed on, so the caller gets the new item either way.
        /// </summary>
        public T CreateItem(Key16 key)
        {
            var item = CreateItem();
            item.Key = key;
            Add(item);
            return item;
        }

        public override ITableItemRefBase CreateItemFromBase()
        {
            return CreateItem();
        }

        #endregion

        #region IEnumerable

        /// <summary>
        /// Enumerates the array snapshot from Items, so items added or removed during the loop do
        /// not affect it.
        /// </summary>
        public new IEnumerator<T> GetEnumerator()
        {
            return Items.Cast<T>().GetEnumerator();
        }

        /// <summary>
        /// Copies the values to a new array while holding the lock; each read allocates a fresh
        /// snapshot, which the subclasses' index searches pay for on every probe.
        /// </summary>
        protected new IEnumerable<T> Items
        {
            get
            {
                lock (items)
                {
                    return items.Values.Cast<T>().ToArray();
                }
            }
        }

        #endregion

        #region Item Access

        public new T this[Key16 key] => (T)base[key];

        [Phx.ThreadSafeAttribute]
        public bool TryGetValue(Key16 key,out T item)
        {
            lock (items)
            {
                if (items.TryGetValue(key,out var tableItemBase))
                {
                    item = (T)(ITableItemRefBase)tableItemBase;
                    return true;
                }
            }
            item = default;
            return false;
        }

        #endregion

        #region ILoadSave

        /// <summary>
        /// The one-argument load overwrites: stored items take the loaded values, and no firmware
        /// flags are set.
        /// </summary>
        public override bool Load(YElement node)
        {
            return Load(node,true);
        }

        #endregion

        #region Modification

        public override bool Add(ITableItemRefBase item)
        {
            return Add((T) item);
        }

        /// <summary>
        /// When the key already exists, the incoming values are copied onto the stored item, which
        /// stays in place, and true is returned. Otherwise a non-bare item is cloned first, because
        /// Add refuses items whose IsBare is false; the clone is added, not the argument.
        /// </summary>
        public override bool AddOrCopyTo(ITableItemRefBase item)
        {
            lock (items)
            {
                if (items.ContainsKey(item.Key))
                {
                    item.CopyTo(items[item.Key],false);
                    return true;
                }
            }
            if (!item.IsBare)
            {
                item = item.PhxClone();
            }
            return Add((T) item);
        }

        public virtual bool Add(T item)
        {
            return Add(item,true);
        }

        /// <summary>
        /// Returns false and changes nothing in any of four cases: the item is not bare, its key is
        /// taken, the same instance is already stored, or it is not a TableItemRefBase. On success,
        /// the Add task is recorded first (old value null), then the item is relocated and inserted
        /// under the lock, and the Added event fires outside it.
        /// </summary>
        protected bool Add(T item,bool setModified)
        {
            if (!item.IsBare)
            {
                return false;
            }
            lock (items)
            {
                if (items.ContainsKey(item.Key))
                {
                    return false;
                }
                if (items.Values.Any(_value => _value == (ITableItemRefBase)item))
                {
                    return false;
                }
            }
            if (!(item is TableItemRefBase tableItem))
            {
                return false;
            }
            // Recording before the insert gives Process the item it needs to remove again on Undo.
            AddTransactionTask<TableItemRefBase>(null,tableItem,TableRefBaseFunctionProperties.Add);
            lock (items)
            {
                tableItem.Relocate(this);
                items.Add(item.Key,tableItem);
            }
            FireTableCollectionChanged(TableChangeType.Added,tableItem);
            if (!IoStatus.IsLoadingOrCloningActive && setModified)
            {
                SetModified();
            }
            return true;
        }

        /// <summary>
        /// Removes by key, so whatever item is stored under that key is removed, even a different
        /// instance.
        /// </summary>
        public bool Remove(T item)
        {
            return Remove(item.Key);
        }

        [Phx.ThreadSafeAttribute]
        public bool Contains(T item)
        {
            lock (items)
            {
                return items.Values.Any(_value => _value == (ITableItemRefBase)item);
            }
        }

        /// <summary>
        /// Forces the loading state on, so the Add calls inside Load do not mark the table
        /// modified. It switches the state off only if this call switched it on, which leaves an
        /// outer load's state intact. The default of false sets firmware flags on the items.
        /// </summary>
        public bool LoadTemplate(YElement node,bool doOverwriteExisting = false)
        {
            var oldstate = IoStatus.IsLoadingOrCloningActive;
            if (!oldstate)
            {
                IoStatus.IsLoadingOrCloningActive = true;
            }
            var result = Load(node,doOverwriteExisting);
            if (!oldstate)
            {
                IoStatus.IsLoadingOrCloningActive = false;
            }
            return result;
        }

        /// <summary>
        /// Version 1 and version 2 nodes are read the same way: each child element becomes a new
        /// item loaded from it. The first item that fails to load ends the load with false, and
        /// items added before it stay in the table.
        /// </summary>
        public override bool Load(YElement node,bool overwriteExisting)
        {
            switch (node.VersionAttribute())
            {
                case 2:
                case 1:
                    var result = node.ElementIteratorXmlKindFirst(out var tableSubNode);
                    while (result != XmlKind.Document)
                    {
                        if (result == XmlKind.Element)
                        {
                            var item = CreateItem();
                            if (!item.Load(tableSubNode))
                            {
                                return false;
                            }
                            // Items whose Key.Key is not above zero are skipped. Example with
                            // overwriteExisting false: a new key 5 is flagged and added, and an
                            // existing key 5 keeps its values and is only flagged. With true, a
                            // new key is added unflagged, and an existing key receives the loaded
                            // values through CopyTo.
                            if (item.Key.Key > 0)
                            {
                                if (!ContainsKey(item.Key))
                                {
                                    if (!overwriteExisting)
                                    {
                                        SetFirmwareFlag(item,true);
                                    }
                                    Add(item);
                                }
                                else
                                {
                                    if (overwriteExisting)
                                    {
                                        item.CopyTo(this[item.Key],false);
                                    }
                                    else
                                    {
                                        SetFirmwareFlag(this[item.Key],true);
                                    }
                                }
                            }
                        }
                        result = node.ElementIteratorXmlKindNext(tableSubNode);
                    }
                    break;
                // A version of -1 is reported as a wrong node and fails the load.
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName,node.Name.ToString(),ELoadResultType.WrongNode);
                    return false;
                // Any other version is reported as unsupported, yet the load returns true with
                // nothing read.
                default:
                    FileReportWriter.AddError(node.Name.LocalName,nameof(node.VersionAttribute),ELoadResultType.VersionUnsupported,false);
                    break;
            }
            return true;
        }

        /// <summary>
        /// Sets IsFirmware through the concrete item class chosen by Kind. Kinds without a case,
        /// such as Sfo and SfoInit, fall to default and are left unchanged.
        /// </summary>
        protected void SetFirmwareFlag(ITableItemRefBase tableItemRefBase,bool value)
        {
            switch (tableItemRefBase.Kind)
            {
                case TableKind.CarriageSpeed:
                    ((TableItemRefCarriageSpeed)tableItemRefBase).IsFirmware = value;
                    break;
                case TableKind.Cycle:
                    ((TableItemRefCycle)tableItemRefBase).IsFirmware = value;
                    break;
                case TableKind.RackingCorrection:
                    ((TableItemRefRackingCorrection)tableItemRefBase).IsFirmware = value;
                    break;
                case TableKind.Reclaiming:
                    ((TableItemRefReclaiming)tableItemRefBase).IsFirmware = value;
                    break;
                case TableKind.StitchLength:
                    ((TableItemRefStitchLength)tableItemRefBase).IsFirmware = value;
                    break;
                case TableKind.StitchLengthSecond:
                    ((TableItemRefStitchLengthSecond)tableItemRefBase).IsFirmware = value;
                    break;
                case TableKind.TakeDownAuxiliary:
                    ((TableItemRefTakeDownAuxiliary)tableItemRefBase).IsFirmware = value;
                    break;
                case TableKind.TakeDownMain:
                    ((TableItemRefTakeDownMain)tableItemRefBase).IsFirmware = value;
                    break;
                case TableKind.Yci:
                    ((TableItemRefYci)tableItemRefBase).IsFirmware = value;
                    break;
                case TableKind.Ypi:
                    ((TableItemRefYpi)tableItemRefBase).IsFirmware = value;
                    break;
                case TableKind.Ydi:
                    ((TableItemRefYdi)tableItemRefBase).IsFirmware = value;
                    break;
                case TableKind.SintralPrint:
                    ((TableItemRefSintralPrint)tableItemRefBase).IsFirmware = value;
                    break;
                case TableKind.RowSintralFunctionCall:
                    ((TableItemRefRowSintralFunctionCall)tableItemRefBase).IsFirmware = value;
                    break;
                case TableKind.GlobalSintralFunctionCall:
                    ((TableItemRefGlobalSintralFunctionCall)tableItemRefBase).IsFirmware = value;
                    break;
                case TableKind.PresserFootCorrection:
                    ((TableItemRefPresserFootCorrection)tableItemRefBase).IsFirmware = value;
                    break;
                case TableKind.Ycli:
                    ((TableItemRefYcli)tableItemRefBase).IsFirmware = value;
                    break;
                case TableKind.ColumnCycle:
                    ((TableItemRefColumnCycle)tableItemRefBase).IsFirmware = value;
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region Process

        /// <summary>
        /// Replays a recorded task. For Add, Undo removes the new value's key, and any other
        /// process type adds it again. For Remove, Undo adds the old value back, and otherwise its
        /// key is removed. Tasks whose Property is of another type are ignored.
        /// </summary>
        public override void Process(IDataTaskRef dataTaskRef,ProcessType processType)
        {
            if (dataTaskRef.Property is TableRefBaseFunctionProperties property)
            {
                switch (property)
                {
                    case TableRefBaseFunctionProperties.Add:
                        var itemAdd = ((IDataTaskRef<TableItemRefBase>)dataTaskRef).NewValue;
                        if (processType == ProcessType.Undo)
                        {
                            Remove(itemAdd.Key);
                        }
                        else
                        {
                            Add(itemAdd);
                        }
                        break;
                    case TableRefBaseFunctionProperties.Remove:
                        var itemRemove = ((IDataTaskRef<TableItemRefBase>)dataTaskRef).OldValue;
                        if (processType == ProcessType.Undo)
                        {
                            Add(itemRemove);
                        }
                        else
                        {
                            Remove(itemRemove.Key);
                        }
                        break;
                }
            }
        }

        #endregion
    }
}
