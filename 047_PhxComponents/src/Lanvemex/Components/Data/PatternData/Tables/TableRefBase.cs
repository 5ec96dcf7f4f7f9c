/*
 * Keeps a keyed table of TableItemRefBase items, locking the items dictionary so that lookups,
 * additions, removals and saves from different threads see one consistent dictionary. AddTemplate
 * and Remove record undo tasks with the transaction manager, raise TableCollectionChanged and call
 * Relocate on the item. Modification marks and the Update*Used link notifications go to the
 * Presenter given at construction. Derived tables supply the item type, Add, Load and Process.
 * Save writes each stored item as an "e" child element.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Tables
{
	internal abstract class TableRefBase : ITableRefBase, IModifyEnqueue
	{
		public abstract TableKind Kind { get; }

		public event EventHandler<EventArgs<Enum, ITableItemRefBase>> TableCollectionChanged
		{
			add => tableCollectionChangedEvent.Add(value);
			remove => tableCollectionChangedEvent.Remove(value);
		}

		internal bool IsConvertingFromOldFormat { get; set; }
		/// <summary>
		/// Receives SetModified and every link-update call below; it is set from the constructor
		/// argument.
		/// </summary>
		public IModifyEnqueue Presenter { get; internal set; }

		/// <summary>
		/// Holds the items by key and is also the lock object; every member here locks it before
		/// reading or writing.
		/// </summary>
		protected readonly Dictionary<Key16, TableItemRefBase> items = new Dictionary<Key16, TableItemRefBase>();

		private readonly WeakEvent tableCollectionChangedEvent = new WeakEvent();

		protected TableRefBase([NotNull] IModifyEnqueue modifiyEnqueue)
		{
			Presenter = modifiyEnqueue;
		}

		public abstract ITableItemRefBase CreateItemFromBase();

		[ThreadSafe]
		public ITableItemRefBase this[Key16 key] // Rückgabetyp darf für Vererbung nicht spezifischer sein, da sonst einige Default-Tabellen fehlschlagen.
		{
			get
			{
				lock (items)
				{
					if (items.TryGetValue(key, out var _result))
						return _result;
				}
				throw new ArgumentException($"Key {key.Key} does not exist", "key");
			}
		}

		[ThreadSafe]
		public bool TryGetValue(Key16 key, out ITableItemRefBase item)
		{
			lock (items)
			{
				if (items.TryGetValue(key, out var _item))
				{
					item = _item;
					return true;
				}
			}
			item = null;
			return false;
		}

		[ThreadSafe]
		public Key16[] Keys
		{
			get
			{
				lock (items)
					return items.Select(item => item.Key).ToArray();
			}
		}

		public virtual void SetModified()
		{
			if (IoStatus.IsLoadingOrCloningActive)
				return;// Weil sonst die Modified-Flags bei Einstrom fälschlich gesetzt würden.
			Presenter.SetModified();
		}
		#region Table-Linking
		public void UpdateModuleUsed(UnionKeKeyOrId oldValue, UnionKeKeyOrId newValue, IDataContract source) => Presenter.UpdateModuleUsed(oldValue, newValue, source);
		public void UpdateColorArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source) => Presenter.UpdateColorArrangementUsed(oldValue, newValue, source);
		public void UpdateModuleArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source) => Presenter.UpdateModuleArrangementUsed(oldValue, newValue, source);
		public void UpdatePatternElementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source) => Presenter.UpdatePatternElementUsed(oldValue, newValue, source);
		public virtual void UpdateYarnElementUsed(YarnKey oldValue, YarnKey newValue, IDataContract source) => Presenter.UpdateYarnElementUsed(oldValue, newValue, source);
		public virtual void UpdateTableUsed(Key16 oldKey, Key16 newKey, TableKind targetTableKind, IDataContract source) => Presenter.UpdateTableUsed(oldKey, newKey, targetTableKind, source);
		#endregion
		#region Collection-Liking
		[ThreadSafe]
		public bool ContainsKey(Key16 key)
		{
			lock (items)
			{
				return items.ContainsKey(key);
			}
		}

		[ThreadSafe]
		public bool ContainsKey(Key16? key)
		{
			// This overload reads the dictionary under the lock.
			lock (items)
			{
				return key.HasValue && items.ContainsKey(key.Value);
			}
		}

		// Methoden für die Datenhaltung.
		public abstract bool Add(ITableItemRefBase item);
		public abstract bool AddOrCopyTo(ITableItemRefBase item);

		[ThreadSafe]
		public bool AddTemplate(ITableItemRefBase item)
		{
			// Only bare items of the concrete TableItemRefBase type are accepted; anything else
			// returns false and changes nothing.
			if (!item.IsBare)
				return false;
			if (!(item is TableItemRefBase itemObj))
				return false;
			lock (items)
			{
				if (items.ContainsKey(item.Key))
					return false;
				// Also rejects the same instance if it is already stored under a different key.
				if (items.Values.Any(_item => _item == item))
					return false;
				// The undo task is recorded with no old value and the new item, before the item is
				// relocated and inserted.
				this.AddTransactionTask(null, itemObj, TableRefBaseFunctionProperties.Add);
				lock (items)
				{
					itemObj.Relocate(this);
					items.Add(item.Key, itemObj);
				}
			}
			// Raised outside the lock, and only after a successful insert.
			FireTableCollectionChanged(TableChangeType.Added, itemObj);
			return true;
		}

		[ThreadSafe]
		public bool Remove(Key16 key)
		{
			// Removal through this overload always marks the table modified.
			return Remove(key, true);
		}

		[ThreadSafe]
		public virtual bool Remove(Key16 key, bool setModified)
		{
			bool wasRemoved = false;
			TableItemRefBase item = null;
			// Only the dictionary change happens under the lock. The undo task, the event and
			// Relocate(null) follow outside it in that order, so handlers run before
			// Relocate(null) is called on the item.
			lock (items)
			{
				if (items.ContainsKey(key))
				{
					item = items[key];
					items.Remove(key);
					wasRemoved = true;
				}
			}
			if (wasRemoved)
			{
				this.AddTransactionTask(item, null, TableRefBaseFunctionProperties.Remove);
				FireTableCollectionChanged(TableChangeType.Removed, item);
				item.Relocate(null);
				// Passing false removes without marking the table modified; SetModified itself
				// does nothing while loading or cloning.
				if (setModified)
					SetModified();
			}
			return wasRemoved;
		}

		[ThreadSafe]
		public int Count
		{
			get
			{
				lock (items)
				{
					return items.Count;
				}
			}
		}

		public IEnumerator GetEnumerator()
		{
			lock (items)
			{
				return items.Values.GetEnumerator();
			}
		}

		public virtual YElement Save(IStorageSchema schema, YElement targetNode)
		{
			return Save(schema, targetNode, null);
		}

		public virtual YElement Save(IStorageSchema schema, YElement targetNode, Key16[] itemKeys)
		{
			// The schema decides the format: no entry writes nothing, version 1 writes the items,
			// and any other version throws.
			int? version = schema[StorageDataIdentifier.dataset011];
			switch (version)
			{
				case null:
					break;
				case 1:
					lock (items)
					{
						foreach (var element in items)
						{
							// A null key list saves every item; otherwise only listed keys are
							// saved, e.g. keys {3,7} save at most those two items.
							if (itemKeys == null || itemKeys.Contains(element.Key))
								targetNode.Add(element.Value.Save(schema, new YElement("e")));
						}
					}
					// The version attribute is added only when at least one item was written, so
					// an empty table returns null below unless targetNode already had attributes.
					if (targetNode.HasElements)
						targetNode.SetAttributeValue("v", version);
					break;
				default:
					throw new VersionNotFoundException(GetType().FullName + ": " + version);
			}
			return targetNode.HasAttributes ? targetNode : null;
		}

		public virtual YElement SaveOnlyMainLines(IStorageSchema schema, YElement targetNode, Key16[] itemKeys)
		{
			return Save(schema, targetNode, itemKeys);
		}
		#endregion

		/// <summary>
		/// Merges into targetTable. An item whose key exists there is copied onto the existing
		/// item, and any other item is added as a clone. Target items with no match here stay as
		/// they are.
		/// </summary>
		public void CopyTo(ITableRefBase targetTable)
		{
			lock (items)
			{
				foreach (var item in items.Values)
				{
					if (targetTable.TryGetValue(item.Key, out var _item))
						item.CopyTo(_item, false); // Achtung: Es kommt keine Liste von IPatternSetData, da diese sonst auch zu kopieren sind, was vom Typ her aber nicht gemacht wird.
					else
						targetTable.Add(item.PhxClone());
				}
			}
		}

		internal IEnumerable<TableItemRefBase> Items
		{
			get
			{
				lock (items)
				{
					return items.Values;
				}
			}
		}

		/// <summary>
		/// Moves an item to a new key. A missing key is ignored, and an item already under the new
		/// key is replaced. No undo task or event is produced.
		/// </summary>
		internal void UpdateMapping(Key16 key, Key16 value)
		{
			lock (items)
			{
				if (items.ContainsKey(key))
				{
					var item = items[key];
					items.Remove(key);
					items[value] = item;
				}
			}
		}

		protected virtual void FireTableCollectionChanged(Enum changeKind, TableItemRefBase item)
		{
			tableCollectionChangedEvent.FireEvent(this, new EventArgs<Enum, ITableItemRefBase>(changeKind, item));
		}

		protected void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
		{
			// Nothing is recorded while loading or cloning, or when no transaction manager
			// instance exists.
			if (!IoStatus.IsLoadingOrCloningActive) // Nicht checkProtected, da "Loaded" spätestens bei der ersten Änderung durch den Benutzer gesetzt wird.
				TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
		}

		public abstract void Process(IDataTaskRef dataTaskRef, ProcessType processType);
		public abstract bool Load(YElement node);
		public abstract bool Load(YElement node, bool overwriteExisting);
	}
}
