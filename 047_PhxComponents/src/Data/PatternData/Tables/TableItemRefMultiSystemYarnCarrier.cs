/*
 * Holds one row of a multi-system yarn carrier table: an item color, a description, a multi-system
 * color key, six yarn carrier key slots and six design-color slots. The property setters and the
 * indexed setter for carrier keys are the edit path. Each real change records an undo entry, marks
 * the parent table modified and raises TableItemChanged. Process replays those entries through the
 * same setters for undo and redo. Save and Load write and read the row as XML attributes, with the
 * base row data nested in a child "pb" element. Load fills fields directly, so it records no undo
 * entries, updates no table usage and raises no events.
 */
namespace Phx.Components.Data.PatternData.Tables
{
	using Phx.Components.Data;
	using Phx.Components.Data.PatternData.Tables.TableExtensions;
	using Phx.Components.Infrastructure;
	
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Xml.Linq;

	/// <summary>
	/// Class representing a MultiSystemYarnCarrier row in a table of a pattern / group file.
	/// </summary>
	internal class TableItemRefMultiSystemYarnCarrier : TableItemRefBase, ITableItemRefMultiSystemYarnCarrier
	{
		/// <summary>
		/// The MultiSystemGroupColor. 
		/// </summary>
		private Key16 multiSystemColorKey;

		/// <summary>
		/// The Yarn carrier colors.
		/// </summary>
		private Key16 ycOrPlatingYcColor1Key;
		/// <summary>
		/// Slots 1 to 6 map to indexes 0 to 5 of GetYcOrPlatingColorKey and SetYcOrPlatingColorKey.
		/// In storage format 3 they are saved as attributes t3, t4, t5, t6, u1 and u2, in that
		/// order.
		/// </summary>
		private Key16 ycOrPlatingYcColor2Key;
		private Key16 ycOrPlatingYcColor3Key;
		private Key16 ycOrPlatingYcColor4Key;
		private Key16 ycOrPlatingYcColor5Key;
		private Key16 ycOrPlatingYcColor6Key;

		/// <summary>
		/// Optional colors for only for deciding on the ColorBehaviour
		/// Columns kept for import of old telas not to loose settings
		/// </summary>
		private Key16 designColorForYcCalculationOnly1;
		/// <summary>
		/// Slots 1 to 6 map to indexes 0 to 5 of the design-color accessors. In format 3 they are
		/// saved as attributes t7, t8, t9, u0, u3 and u4. Only the indexed setter and Load write
		/// them, and neither records an undo entry or raises an event.
		/// </summary>
		private Key16 designColorForYcCalculationOnly2;
		private Key16 designColorForYcCalculationOnly3;
		private Key16 designColorForYcCalculationOnly4;
		private Key16 designColorForYcCalculationOnly5;
		private Key16 designColorForYcCalculationOnly6;

		/// <summary>
		/// Stores the handlers of the TableItemChanged event, and the private
		/// FireTableItemChangedEvent overload raises it. The add and remove accessors only forward
		/// to this object.
		/// </summary>
		private readonly WeakEvent tableItemChangedEvent = new WeakEvent();

		/// <summary>
		/// The item color.
		/// </summary>
		private DataColor itemColor = DataColor.Empty;

		/// <summary>
		/// The description.
		/// </summary>
		private string description = string.Empty;

		/// <summary>
		/// Initializes a new instance of the <see cref="TableItemRefMultiSystemYarnCarrier"/> class.
		/// </summary>
		/// <param name="modifyParent">The parent TableRefBase used to cascade a table modification event to child objects.</param>
		public TableItemRefMultiSystemYarnCarrier(TableRefBase modifyParent)
			: base(modifyParent)
		{ }

		#region specific clone

		/// <inheritdoc/>
		public override ITableItemRefBase PhxCloneIntern()
		{
			// The copy is built with a null parent, so the `modifyParent?.SetModified()` calls in
			// its setters do nothing. Passing true copies the key through the base CopyTo as well.
			TableItemRefMultiSystemYarnCarrier item = new(null);
			CopyTo(item, true);
			return item;
		}

		/// <summary>
		/// Creates a deep copy of this TableItemRefMultiSystemYarnCarrier object.
		/// </summary>
		/// <returns>Cloned instance.</returns>
		public new ITableItemRefMultiSystemYarnCarrier PhxClone() => (ITableItemRefMultiSystemYarnCarrier)PhxCloneIntern();

		#endregion

		#region events

		/// <summary>Notifies that an accessor of this table item has changed.</summary>
		/// <value>The table has changed event.</value>
		public event EventHandler<EventArgs<TableItemRefMultiSystemYarnCarrierProperties>> TableItemChanged
		{
			// Subscribers receive the changed property as a
			// TableItemRefMultiSystemYarnCarrierProperties value, so one handler can tell which
			// column changed.
			add => tableItemChangedEvent.Add(value);
			remove => tableItemChangedEvent.Remove(value);
		}

		#endregion

		#region table item ref methods

		/// <summary>
		/// Gets the specific table kind.
		/// </summary>
		/// <returns>TableKind.MultiSystemYarnCarrier</returns>
		public override TableKind Kind => TableKind.MultiSystemYarnCarrier;

		/// <summary>Gets the number of colors this table has.</summary>
		/// <returns>The number of colors of this table.</returns>
		/// <value>The number color.</value>
		public int NumberOfColors => 6;

		/// <summary>
		/// Stores a reference to the parent TableRefMultiSystemYarnCarrier - equal to the modifyParent reference of the base class, but typified.
		/// </summary>
		internal TableRefMultiSystemYarnCarrier Table => (TableRefMultiSystemYarnCarrier) modifyParent;

		/// <summary>
		/// Gets or sets the item color. Default: self adjusted by the key, see <see cref="TableItemRefBase.Key"/>.
		/// </summary>
		/// <value>The item color.</value>
		public DataColor ItemColor
		{
			get => itemColor;
			set
			{
				// Assigning the current value returns before anything happens, so it adds no undo
				// entry and raises no event.
				if (itemColor != value)
				{
					// The undo entry must be added before the field is overwritten, because the
					// old value is read from the field. Undo later restores that old value through
					// Process.
					AddTransactionTask(itemColor, value, TableItemRefMultiSystemYarnCarrierProperties.ItemColor);
					itemColor = value;
					// A cloned item has no parent, so this call is skipped for it.
					modifyParent?.SetModified();
					FireTableItemChangedEvent(TableItemRefMultiSystemYarnCarrierProperties.ItemColor);
				}
			}
		}

		/// <summary>
		/// Gets or sets the description for this table item.
		/// </summary>
		/// <value>The description.</value>
		public string Description
		{
			get => description;
			set
			{
				// The comparison is ordinal string equality. A change that affects only letter
				// case still counts as a change and is recorded. IsEqual compares descriptions
				// with CompareDescriptions instead.
				if (description != value)
				{
					AddTransactionTask(description, value, TableItemRefMultiSystemYarnCarrierProperties.Description);
					description = value;
					modifyParent?.SetModified();
					FireTableItemChangedEvent(TableItemRefMultiSystemYarnCarrierProperties.Description);
				}
			}
		}

		///<inheritdoc/>
		public Key16 MultiSystemColorKey
		{
			get => multiSystemColorKey;
			set
			{
				// Only the numeric Key is compared. Assigning a Key16 with the same Key is ignored
				// entirely. Unlike the carrier slots, this setter does not call UpdateTableUsed.
				if (multiSystemColorKey.Key != value.Key)
				{
					AddTransactionTask(multiSystemColorKey, value, TableItemRefMultiSystemYarnCarrierProperties.MultiSystemColorKey);
					multiSystemColorKey = value;
					modifyParent?.SetModified();
					FireTableItemChangedEvent(TableItemRefMultiSystemYarnCarrierProperties.MultiSystemColorKey);
				}
			}
		}

		/// <summary>
		/// Gets or sets the associated YC key for color 1.
		/// </summary>
		public Key16 YcOrPlatingYcColor1Key
		{
			get => ycOrPlatingYcColor1Key;
			set
			{
				// Only the numeric Key decides whether anything changed, the same as for the other
				// key setters.
				if (ycOrPlatingYcColor1Key.Key != value.Key)
				{
					AddTransactionTask(ycOrPlatingYcColor1Key, value, TableItemRefMultiSystemYarnCarrierProperties.YcOrPlatingYcColor1Key);
					// UpdateTableUsed receives both the old and the new key together with
					// TableKind.Color. It must run before the field changes, while the old key can
					// still be read.
					UpdateTableUsed(ycOrPlatingYcColor1Key, value, TableKind.Color, this);
					ycOrPlatingYcColor1Key = value;
					modifyParent?.SetModified();
					FireTableItemChangedEvent(TableItemRefMultiSystemYarnCarrierProperties.YcOrPlatingYcColor1Key);
				}
			}
		}

		/// <summary>
		/// Gets or sets the associated YC key for color 2.
		/// </summary>
		public Key16 YcOrPlatingYcColor2Key
		{
			get => ycOrPlatingYcColor2Key;
			set
			{
				if (ycOrPlatingYcColor2Key.Key != value.Key)
				{
					AddTransactionTask(ycOrPlatingYcColor2Key, value, TableItemRefMultiSystemYarnCarrierProperties.YcOrPlatingYcColor2Key);
					// Same order as slot 1: undo entry first, then the usage update with the old
					// key still in the field, then the assignment, the modified flag and the
					// event.
					UpdateTableUsed(ycOrPlatingYcColor2Key, value, TableKind.Color, this);
					ycOrPlatingYcColor2Key = value;
					modifyParent?.SetModified();
					FireTableItemChangedEvent(TableItemRefMultiSystemYarnCarrierProperties.YcOrPlatingYcColor2Key);
				}
			}
		}

		/// <summary>
		/// Gets or sets the associated YC key for color 3.
		/// </summary>
		public Key16 YcOrPlatingYcColor3Key
		{
			get => ycOrPlatingYcColor3Key;
			set
			{
				if (ycOrPlatingYcColor3Key.Key != value.Key)
				{
					AddTransactionTask(ycOrPlatingYcColor3Key, value, TableItemRefMultiSystemYarnCarrierProperties.YcOrPlatingYcColor3Key);
					UpdateTableUsed(ycOrPlatingYcColor3Key, value, TableKind.Color, this);
					ycOrPlatingYcColor3Key = value;
					modifyParent?.SetModified();
					FireTableItemChangedEvent(TableItemRefMultiSystemYarnCarrierProperties.YcOrPlatingYcColor3Key);
				}
			}
		}

		/// <summary>
		/// Gets or sets the associated YC key for color 4.
		/// </summary>
		public Key16 YcOrPlatingYcColor4Key
		{
			get => ycOrPlatingYcColor4Key;
			set
			{
				if (ycOrPlatingYcColor4Key.Key != value.Key)
				{
					AddTransactionTask(ycOrPlatingYcColor4Key, value, TableItemRefMultiSystemYarnCarrierProperties.YcOrPlatingYcColor4Key);
					UpdateTableUsed(ycOrPlatingYcColor4Key, value, TableKind.Color, this);
					ycOrPlatingYcColor4Key = value;
					modifyParent?.SetModified();
					FireTableItemChangedEvent(TableItemRefMultiSystemYarnCarrierProperties.YcOrPlatingYcColor4Key);
				}
			}
		}
		/// <summary>
		/// Gets or sets the associated YC key for color 5.
		/// </summary>
		public Key16 YcOrPlatingYcColor5Key
		{
			get => ycOrPlatingYcColor5Key;
			set
			{
				if (ycOrPlatingYcColor5Key.Key != value.Key)
				{
					AddTransactionTask(ycOrPlatingYcColor5Key, value, TableItemRefMultiSystemYarnCarrierProperties.YcOrPlatingYcColor5Key);
					// Slot 5 follows the same order as the others. In storage it is attribute u1
					// rather than a t-numbered attribute.
					UpdateTableUsed(ycOrPlatingYcColor5Key, value, TableKind.Color, this);
					ycOrPlatingYcColor5Key = value;
					modifyParent?.SetModified();
					FireTableItemChangedEvent(TableItemRefMultiSystemYarnCarrierProperties.YcOrPlatingYcColor5Key);
				}
			}
		}

		/// <summary>
		/// Gets or sets the associated YC key for color 6.
		/// </summary>
		public Key16 YcOrPlatingYcColor6Key
		{
			get => ycOrPlatingYcColor6Key;
			set
			{
				if (ycOrPlatingYcColor6Key.Key != value.Key)
				{
					AddTransactionTask(ycOrPlatingYcColor6Key, value, TableItemRefMultiSystemYarnCarrierProperties.YcOrPlatingYcColor6Key);
					// Slot 6 follows the same order. Its storage attribute is u2.
					UpdateTableUsed(ycOrPlatingYcColor6Key, value, TableKind.Color, this);
					ycOrPlatingYcColor6Key = value;
					modifyParent?.SetModified();
					FireTableItemChangedEvent(TableItemRefMultiSystemYarnCarrierProperties.YcOrPlatingYcColor6Key);
				}
			}
		}

		#region overriden  Color methods

		/// <inheritdoc/>
		public IEnumerable<Key16> NonZeroYcOrPlatingYcColorKeys
		{
			get
			{
				// Slots whose Key is 0 are skipped, and the remaining keys keep slot order. For
				// example, if only slots 2 and 5 hold keys 7 and 9, the sequence yields 7 and then
				// 9. The iterator reads the fields each time it is enumerated, so it reflects
				// later changes.
				if (ycOrPlatingYcColor1Key.Key != 0)
				{
					yield return ycOrPlatingYcColor1Key;
				}
				if (ycOrPlatingYcColor2Key.Key != 0)
				{
					yield return ycOrPlatingYcColor2Key;
				}
				if (ycOrPlatingYcColor3Key.Key != 0)
				{
					yield return ycOrPlatingYcColor3Key;
				}
				if (ycOrPlatingYcColor4Key.Key != 0)
				{
					yield return ycOrPlatingYcColor4Key;
				}
				if (ycOrPlatingYcColor5Key.Key != 0)
				{
					yield return ycOrPlatingYcColor5Key;
				}
				if (ycOrPlatingYcColor6Key.Key != 0)
				{
					yield return ycOrPlatingYcColor6Key;
				}
			}
		}

		/// <inheritdoc/>
		public IEnumerable<Key16> YcOrPlatingYcColors
		{
			get
			{
				// Always yields exactly six keys in slot order, including slots whose Key is 0. A
				// caller can therefore pair the position with NumberOfColors indexes.
				yield return ycOrPlatingYcColor1Key;
				yield return ycOrPlatingYcColor2Key;
				yield return ycOrPlatingYcColor3Key;
				yield return ycOrPlatingYcColor4Key;
				yield return ycOrPlatingYcColor5Key;
				yield return ycOrPlatingYcColor6Key;
			}
		}

		/// <summary>
		/// Gets the YC or plating YC colors for the given index (0 .. NumberOfColors - 1).
		/// </summary>
		public Key16 GetYcOrPlatingColorKey(int index)
		{
			// Any index outside 0 to 5, including a negative one, returns Key16.Empty instead of
			// throwing. For example, index 6 returns Key16.Empty.
			switch (index)
			{
				case 0: return ycOrPlatingYcColor1Key;
				case 1: return ycOrPlatingYcColor2Key;
				case 2: return ycOrPlatingYcColor3Key;
				case 3: return ycOrPlatingYcColor4Key;
				case 4: return ycOrPlatingYcColor5Key;
				case 5: return ycOrPlatingYcColor6Key;
				default: return Key16.Empty;
			}
		}

		/// <summary>
		/// Sets the YC or plating YC colors for the given index (0 .. NumberOfColors - 1).
		/// </summary>
		public void SetYcOrPlatingColorKey(int index, Key16 value)
		{
			// The value goes through the public slot setters, so each real change records an undo
			// entry and raises an event. An index outside 0 to 5 matches no case and changes
			// nothing.
			switch (index)
			{
				case 0: YcOrPlatingYcColor1Key = value; break;
				case 1: YcOrPlatingYcColor2Key = value; break;
				case 2: YcOrPlatingYcColor3Key = value; break;
				case 3: YcOrPlatingYcColor4Key = value; break;
				case 4: YcOrPlatingYcColor5Key = value; break;
				case 5: YcOrPlatingYcColor6Key = value; break;
			}
		}

		/// <summary>
		/// Gets the Design Colors only for deciding the behaviour for the given index (0 .. NumberOfColors - 1).
		/// </summary>
		public Key16 GetDesignColorForYcCalculationOnly(int index)
		{
			// An index outside 0 to 5 returns Key16.Empty, the same as GetYcOrPlatingColorKey.
			switch (index)
			{
				case 0: return designColorForYcCalculationOnly1;
				case 1: return designColorForYcCalculationOnly2;
				case 2: return designColorForYcCalculationOnly3;
				case 3: return designColorForYcCalculationOnly4;
				case 4: return designColorForYcCalculationOnly5;
				case 5: return designColorForYcCalculationOnly6;
				default: return Key16.Empty;
			}
		}

		/// <summary>
		/// Sets the Design Colors only for deciding the behaviour for the given index (0 .. NumberOfColors - 1).
		/// </summary>
		public void SetDesignColorForYcCalculationOnly(int index, Key16 reAssignKey)
		{
			// These cases assign the fields directly. They record no undo entry, do not mark the
			// table modified and raise no event, unlike SetYcOrPlatingColorKey.
			switch (index)
			{
				case 0: designColorForYcCalculationOnly1 = reAssignKey; break;
				case 1: designColorForYcCalculationOnly2 = reAssignKey; break;
				case 2: designColorForYcCalculationOnly3 = reAssignKey; break;
				case 3: designColorForYcCalculationOnly4 = reAssignKey; break;
				case 4: designColorForYcCalculationOnly5 = reAssignKey; break;
				case 5: designColorForYcCalculationOnly6 = reAssignKey; break;
			}
		}

		#endregion

		/// <inheritdoc/>
		public override void CopyTo(ITableItemRefBase item, bool withKey) => CopyTo((TableItemRefMultiSystemYarnCarrier)item, withKey);

		/// <summary>
		/// Copies this instance to the target instance.
		/// </summary>
		/// <param name="target">Target table item where the data is copied to.</param>
		/// <param name="withKey">if set to <c>true</c> the related key value is copied, too. Default: false.</param>
		public void CopyTo(TableItemRefMultiSystemYarnCarrier target, bool withKey = false)
		{
			// The base data, and the key when withKey is true, is copied first, then this row's
			// own columns.
			base.CopyTo(target, withKey);

			// Assigning through the target's setters means that each real change on the target
			// records an undo entry, marks its parent modified and raises its event. The carrier
			// slots also run UpdateTableUsed.
			target.ItemColor = itemColor;
			target.MultiSystemColorKey = multiSystemColorKey;
			target.Description = description;
			target.YcOrPlatingYcColor1Key = ycOrPlatingYcColor1Key;
			target.YcOrPlatingYcColor2Key = ycOrPlatingYcColor2Key;
			target.YcOrPlatingYcColor3Key = ycOrPlatingYcColor3Key;
			target.YcOrPlatingYcColor4Key = ycOrPlatingYcColor4Key;
			target.YcOrPlatingYcColor5Key = ycOrPlatingYcColor5Key;
			target.YcOrPlatingYcColor6Key = ycOrPlatingYcColor6Key;

			// The design colors go through the indexed setter, which writes fields directly. No
			// undo entries or events are produced for them on the target.
			target.SetDesignColorForYcCalculationOnly(0, designColorForYcCalculationOnly1);
			target.SetDesignColorForYcCalculationOnly(1, designColorForYcCalculationOnly2);
			target.SetDesignColorForYcCalculationOnly(2, designColorForYcCalculationOnly3);
			target.SetDesignColorForYcCalculationOnly(3, designColorForYcCalculationOnly4);
			target.SetDesignColorForYcCalculationOnly(4, designColorForYcCalculationOnly5);
			target.SetDesignColorForYcCalculationOnly(5, designColorForYcCalculationOnly6);
		}

		/// <summary>
		/// Determines whether the given <see cref="ITableItemRefBase"/> object is equal to this instance.
		/// Ignores the Key.
		/// </summary>
		/// <param name="other">Table item to compare with.</param>
		/// <returns>True if the specified <see cref="TableItemRefMultiSystemYarnCarrier"/> is equal to this instance; 
		/// otherwise, false.</returns>
		public override bool IsEqual(ITableItemRefBase other)
		{
			// A null argument or a row of another table type is never equal.
			TableItemRefMultiSystemYarnCarrier otherLampas = other as TableItemRefMultiSystemYarnCarrier;
			if (otherLampas == null)
			{
				return false;
			}
			// All six carrier slots, the multi-system key, the description and all six design
			// slots are compared by numeric Key or by CompareDescriptions. ItemColor and the row
			// key are not compared, so rows that differ only in these count as equal.
			return otherLampas.ycOrPlatingYcColor1Key.Key == ycOrPlatingYcColor1Key.Key &&
				otherLampas.ycOrPlatingYcColor2Key.Key == ycOrPlatingYcColor2Key.Key &&
				otherLampas.ycOrPlatingYcColor3Key.Key == ycOrPlatingYcColor3Key.Key &&
				otherLampas.ycOrPlatingYcColor4Key.Key == ycOrPlatingYcColor4Key.Key &&
				otherLampas.ycOrPlatingYcColor5Key.Key == ycOrPlatingYcColor5Key.Key &&
				otherLampas.ycOrPlatingYcColor6Key.Key == ycOrPlatingYcColor6Key.Key &&
				otherLampas.multiSystemColorKey.Key == multiSystemColorKey.Key &&
				otherLampas.Description.CompareDescriptions(Description) &&
				otherLampas.designColorForYcCalculationOnly1.Key == designColorForYcCalculationOnly1.Key &&
				otherLampas.designColorForYcCalculationOnly2.Key == designColorForYcCalculationOnly2.Key &&
				otherLampas.designColorForYcCalculationOnly3.Key == designColorForYcCalculationOnly3.Key &&
				otherLampas.designColorForYcCalculationOnly4.Key == designColorForYcCalculationOnly4.Key&&
				otherLampas.designColorForYcCalculationOnly5.Key == designColorForYcCalculationOnly5.Key &&
				otherLampas.designColorForYcCalculationOnly6.Key == designColorForYcCalculationOnly6.Key;
		}

		#endregion

		/// <inheritdoc/>
		public Key16 GetColor(int index)
		{
			// Returns the key at the given index of the matching multi-system color row. It
			// returns Key16.Empty when no row matches multiSystemColorKey. The handling of the
			// index is left to that row's GetColorKey.
			ITableItemRefMultiSystemColor multiSystemTableRow = CorrespondingMultiSystemColorItem;
			if (multiSystemTableRow != null)
			{
				return multiSystemTableRow.GetColorKey(index);
			}
			return Key16.Empty;
		}

		/// <summary>
		/// Looks up multiSystemColorKey in the project's multi-system color table, reached through
		/// the parent table, its order and its pattern collection. It returns null when the key is
		/// absent. It needs a parent table, because Table only casts modifyParent.
		/// </summary>
		internal ITableItemRefMultiSystemColor CorrespondingMultiSystemColorItem =>
			Table.Order.PatternCollection.PatternProject.TableMultiSystemColor.TryGetValue(multiSystemColorKey, out ITableItemRefMultiSystemColor corrMultiSystemColorTableRow)
			   ? corrMultiSystemColorTableRow
			   : null;

		/// <summary>
		/// Initializes the color per key is called from base constructor, hence must be extracted to be safely overriden in derived class with own init order.
		/// </summary>
		protected override void InitItemColorPerKey()
		{
			// A color that is already set, for example by a setter, is kept. Only an empty color
			// is replaced by the one derived from Key.
			if (itemColor == DataColor.Empty)
			{
				itemColor = Key.ToColor();
			}
		}

		/// <inheritdoc/>
		protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property)
			=> FireTableItemChangedEvent((TableItemRefMultiSystemYarnCarrierProperties) Enum.Parse(typeof(TableItemRefMultiSystemYarnCarrierProperties), property.ToString()));

		/// <summary>
		/// Wraps the property in EventArgs and raises TableItemChanged with this item as the
		/// sender. The base-property overload reaches here after mapping the base value to the
		/// member of the same name with Enum.Parse. That parse throws if no member of that name
		/// exists.
		/// </summary>
		private void FireTableItemChangedEvent(TableItemRefMultiSystemYarnCarrierProperties property)
			=> tableItemChangedEvent.FireEvent(this, new EventArgs<TableItemRefMultiSystemYarnCarrierProperties>(property));

		/// <inheritdoc/>
		public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
		{
			// The base class handles its own properties first. The switch below only acts on
			// entries whose Property is this class's enum.
			base.Process(dataTaskRef, processType);

			if (dataTaskRef.Property is TableItemRefMultiSystemYarnCarrierProperties property)
			{
				switch (property)
				{
					case TableItemRefMultiSystemYarnCarrierProperties.ItemColor:
						{
							// Undo applies the stored old value and any other process type applies
							// the new value. Because the public setter is used, the modified flag
							// and the change event follow as for a direct edit.
							ItemColor = processType == ProcessType.Undo
								  ? ((IDataTaskRef<DataColor>) dataTaskRef).OldValue
								  : ((IDataTaskRef<DataColor>) dataTaskRef).NewValue;
						}
						break;

					case TableItemRefMultiSystemYarnCarrierProperties.MultiSystemColorKey:
						{
							// Task values for key columns are cast to IDataTaskRef<Key16>. The
							// entry must therefore have been created with a Key16, as the setter
							// does.
							MultiSystemColorKey = processType == ProcessType.Undo
								? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
								: ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
						}
						break;

					case TableItemRefMultiSystemYarnCarrierProperties.Description:
						{
							Description = processType == ProcessType.Undo
								? ((IDataTaskRef<string>)dataTaskRef).OldValue
								: ((IDataTaskRef<string>)dataTaskRef).NewValue;
						}
						break;

					case TableItemRefMultiSystemYarnCarrierProperties.YcOrPlatingYcColor1Key:
						{
							// Slot setters also run UpdateTableUsed here, so table usage follows
							// undo and redo.
							YcOrPlatingYcColor1Key = processType == ProcessType.Undo
								  ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
								  : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
							break;
						}

					case TableItemRefMultiSystemYarnCarrierProperties.YcOrPlatingYcColor2Key:
						{
							YcOrPlatingYcColor2Key = processType == ProcessType.Undo
								  ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
								  : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
							break;
						}

					case TableItemRefMultiSystemYarnCarrierProperties.YcOrPlatingYcColor3Key:
						{
							YcOrPlatingYcColor3Key = processType == ProcessType.Undo
								  ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
								  : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
							break;
						}

					case TableItemRefMultiSystemYarnCarrierProperties.YcOrPlatingYcColor4Key:
						{
							YcOrPlatingYcColor4Key = processType == ProcessType.Undo
								  ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
								  : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
							break;
						}
					case TableItemRefMultiSystemYarnCarrierProperties.YcOrPlatingYcColor5Key:
						{
							YcOrPlatingYcColor5Key = processType == ProcessType.Undo
								  ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
								  : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
							break;
						}

					case TableItemRefMultiSystemYarnCarrierProperties.YcOrPlatingYcColor6Key:
						{
							YcOrPlatingYcColor6Key = processType == ProcessType.Undo
								  ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
								  : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
							break;
						}
					default:
						// Any enum member without a case here, such as a property recorded by code
						// outside this file, stops the replay with this exception.
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		/// <inheritdoc/>
		public override YElement Save(IStorageSchema schema, YElement targetNode)
		{
			// The storage schema chooses the format. Only format 3 writes data, -1 means the table
			// is not stored, and any other value throws.
			switch (schema[StorageDataIdentifier.dataset240 /* TableMultiSystemYarnCarrier: chosen, the free number among the yarn carrier tables 237-241 */])
			{
				case 3:
					{
						if (itemColor != DataColor.Empty)
						{
							// The color is written as hex. Load reads it back with the DataColor
							// string constructor.
							targetNode.SetAttributeValue((XName)"t0", itemColor.ToHex());
						}
						
						// Zero keys, an empty color and an empty description are left out. Load
						// then keeps whatever value the field already holds for a missing
						// attribute.
						if (multiSystemColorKey.Key != 0)
						{
							targetNode.SetAttributeValue((XName)"t1", multiSystemColorKey.Key);
						}

						if (!string.IsNullOrEmpty(description))
						{
							targetNode.SetAttributeValue((XName)"t2", description);
						}

						if (ycOrPlatingYcColor1Key.Key != 0)
						{
							targetNode.SetAttributeValue((XName)"t3", ycOrPlatingYcColor1Key.Key);
						}

						if (ycOrPlatingYcColor2Key.Key != 0)
						{
							targetNode.SetAttributeValue((XName)"t4", ycOrPlatingYcColor2Key.Key);
						}

						if (ycOrPlatingYcColor3Key.Key != 0)
						{
							targetNode.SetAttributeValue((XName)"t5", ycOrPlatingYcColor3Key.Key);
						}

						if (ycOrPlatingYcColor4Key.Key != 0)
						{
							targetNode.SetAttributeValue((XName)"t6", ycOrPlatingYcColor4Key.Key);
						}

						if (ycOrPlatingYcColor5Key.Key != 0)
						{
							// The attribute names are not sequential across slots. Slots 5 and 6
							// use u1 and u2, because u0 belongs to design slot 4.
							targetNode.SetAttributeValue((XName)"u1", ycOrPlatingYcColor5Key.Key);
						}

						if (ycOrPlatingYcColor6Key.Key != 0)
						{
							targetNode.SetAttributeValue((XName)"u2", ycOrPlatingYcColor6Key.Key);
						}

						if (designColorForYcCalculationOnly1.Key != 0)
						{
							targetNode.SetAttributeValue((XName)"t7", designColorForYcCalculationOnly1.Key);
						}

						if (designColorForYcCalculationOnly2.Key != 0)
						{
							targetNode.SetAttributeValue((XName)"t8", designColorForYcCalculationOnly2.Key);
						}

						if (designColorForYcCalculationOnly3.Key != 0)
						{
							targetNode.SetAttributeValue((XName)"t9", designColorForYcCalculationOnly3.Key);
						}

						if (designColorForYcCalculationOnly4.Key != 0)
						{
							targetNode.SetAttributeValue((XName)"u0", designColorForYcCalculationOnly4.Key);
						}

						if (designColorForYcCalculationOnly5.Key != 0)
						{
							targetNode.SetAttributeValue((XName)"u3", designColorForYcCalculationOnly5.Key);
						}

						if (designColorForYcCalculationOnly6.Key != 0)
						{
							targetNode.SetAttributeValue((XName)"u4", designColorForYcCalculationOnly6.Key);
						}

						// The base class saves into a new "pb" element that is added as a child.
						// Load finds it again by the pb kind.
						targetNode.Add(base.Save(schema, new YElement((XName)"pb")));

						// The version attribute v is written only when something else was written.
						// A row with nothing stored therefore stays empty.
						if (targetNode.HasAttributes || targetNode.HasElements)
						{
							targetNode.SetAttributeValue((XName)"v", 3);
						}

						break;
					}

				// Format -1 writes nothing and returns null, so the row is omitted.
				case -1:
					return null;
				default:
					// An unknown format is reported with the class name and the format number.
					throw new VersionNotFoundException(GetType().FullName + ": " + schema[StorageDataIdentifier.dataset240 /* TableMultiSystemYarnCarrier: chosen, the free number among the yarn carrier tables 237-241 */].ToString());
			}

			// A node with no attributes is returned as null. Because v is added whenever a pb
			// child exists, a node with content always has at least one attribute.
			return !targetNode.HasAttributes ? null : targetNode;
		}

		/// <inheritdoc/>
		public override bool Load(YElement node)
		{
			// The stored version chooses the parser. Versions 1 and 2 share a reader, version 3
			// has its own, and -1 is rejected.
			switch (node.VersionAttribute())
			{
				case -1:
					// A -1 version is reported as a wrong node, and the load fails.
					FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
					return false;

				// Versions 1 and 2 read t0 to t6 and t7 to u0. Attributes u1 to u4 are not read,
				// so carrier slots 5 and 6 and design slots 5 and 6 keep their current values.
				// Unrecognised attributes are skipped without a warning.
				case 1:
				case 2:
					XmlKind xmlKind1 = node.AttribIteratorXmlKindFirst();
					for (; xmlKind1 != XmlKind.NotFound; xmlKind1 = node.AttribIteratorXmlKindNext())
					{
						switch (xmlKind1)
						{
							case XmlKind.t0:
								// When the value cannot be read, an error is reported and the
								// color is left unchanged.
								if (!node.AttribIteratorValue(out string itemColorHex))
								{
									FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
									break;
								}
								try
								{
									// A string that DataColor cannot parse throws. The exception
									// is caught, reported as an invalid value, and loading
									// continues with the next attribute.
									itemColor = new DataColor(itemColorHex);
								}
								catch (Exception)
								{
									FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
								}
								break;

							case XmlKind.t1:
								// The value is read straight into the field, bypassing the setter.
								// No undo entry, usage update or event happens during loading.
								if (!node.AttribIteratorValue(out multiSystemColorKey))
								{
									FileReportWriter.AddError(node.Name.LocalName, xmlKind1, FileReport.ErrorType.InvalidValue);
								}
								break;

							case XmlKind.t2:
								if (!node.AttribIteratorValue(out description))
								{
									FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
								}
								break;

							case XmlKind.t3:
								if (!node.AttribIteratorValue(out ycOrPlatingYcColor1Key))
								{
									FileReportWriter.AddError(node.Name.LocalName, xmlKind1, FileReport.ErrorType.InvalidValue);
								}
								break;

							case XmlKind.t4:
								if (!node.AttribIteratorValue(out ycOrPlatingYcColor2Key))
								{
									FileReportWriter.AddError(node.Name.LocalName, xmlKind1, FileReport.ErrorType.InvalidValue);
								}
								break;

							case XmlKind.t5:
								if (!node.AttribIteratorValue(out ycOrPlatingYcColor3Key))
								{
									FileReportWriter.AddError(node.Name.LocalName, xmlKind1, FileReport.ErrorType.InvalidValue);
								}
								break;

							case XmlKind.t6:
								if (!node.AttribIteratorValue(out ycOrPlatingYcColor4Key))
								{
									FileReportWriter.AddError(node.Name.LocalName, xmlKind1, FileReport.ErrorType.InvalidValue);
								}
								break;

							case XmlKind.t7:
								if (!node.AttribIteratorValue(out designColorForYcCalculationOnly1))
								{
									FileReportWriter.AddError(node.Name.LocalName, xmlKind1, FileReport.ErrorType.InvalidValue);
								}
								break;

							case XmlKind.t8:
								if (!node.AttribIteratorValue(out designColorForYcCalculationOnly2))
								{
									FileReportWriter.AddError(node.Name.LocalName, xmlKind1, FileReport.ErrorType.InvalidValue);
								}
								break;

							case XmlKind.t9:
								if (!node.AttribIteratorValue(out designColorForYcCalculationOnly3))
								{
									FileReportWriter.AddError(node.Name.LocalName, xmlKind1, FileReport.ErrorType.InvalidValue);
								}
								break;

							case XmlKind.u0:
								if (!node.AttribIteratorValue(out designColorForYcCalculationOnly4))
								{
									FileReportWriter.AddError(node.Name.LocalName, xmlKind1, FileReport.ErrorType.InvalidValue);
								}
								break;

						}
					}

					XmlKind xmlKind2 = node.ElementIteratorXmlKindFirst(out YElement targetNode);
					for (; xmlKind2 != XmlKind.NotFound; xmlKind2 = node.ElementIteratorXmlKindNext(targetNode))
					{
						// Each pb child is passed to the base loader. The first failure makes the
						// whole load return false. Other child elements are ignored here without a
						// report.
						if (xmlKind2 == XmlKind.pb && !base.Load(targetNode))
						{
							return false;
						}
					}
					break;

				case 3:
					XmlKind xmlKind3 = node.AttribIteratorXmlKindFirst();
					for (; xmlKind3 != XmlKind.NotFound; xmlKind3 = node.AttribIteratorXmlKindNext())
					{
						switch (xmlKind3)
						{
							// The version attribute was already evaluated by VersionAttribute.
							// Continue moves to the next attribute without reaching the warning in
							// default.
							case XmlKind.v:
								continue;

							case XmlKind.t0:
								if (!node.AttribIteratorValue(out string itemColorHex))
								{
									FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
									break;
								}
								try
								{
									itemColor = new DataColor(itemColorHex);
								}
								catch (Exception)
								{
									FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
								}
								break;

							case XmlKind.t1:
								if (!node.AttribIteratorValue(out multiSystemColorKey))
								{
									FileReportWriter.AddError(node.Name.LocalName, xmlKind3, FileReport.ErrorType.InvalidValue);
								}
								break;

							case XmlKind.t2:
								if (!node.AttribIteratorValue(out description))
								{
									FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
								}
								break;

							case XmlKind.t3:
								if (!node.AttribIteratorValue(out ycOrPlatingYcColor1Key))
								{
									FileReportWriter.AddError(node.Name.LocalName, xmlKind3, FileReport.ErrorType.InvalidValue);
								}
								break;

							case XmlKind.t4:
								if (!node.AttribIteratorValue(out ycOrPlatingYcColor2Key))
								{
									FileReportWriter.AddError(node.Name.LocalName, xmlKind3, FileReport.ErrorType.InvalidValue);
								}
								break;

							case XmlKind.t5:
								if (!node.AttribIteratorValue(out ycOrPlatingYcColor3Key))
								{
									FileReportWriter.AddError(node.Name.LocalName, xmlKind3, FileReport.ErrorType.InvalidValue);
								}
								break;

							case XmlKind.t6:
								if (!node.AttribIteratorValue(out ycOrPlatingYcColor4Key))
								{
									FileReportWriter.AddError(node.Name.LocalName, xmlKind3, FileReport.ErrorType.InvalidValue);
								}
								break;

							// Version 3 also reads u1 to u4, which fill carrier slots 5 and 6 and
							// design slots 5 and 6.
							case XmlKind.u1:
								if (!node.AttribIteratorValue(out ycOrPlatingYcColor5Key))
								{
									FileReportWriter.AddError(node.Name.LocalName, xmlKind3, FileReport.ErrorType.InvalidValue);
								}
								break;

							case XmlKind.u2:
								if (!node.AttribIteratorValue(out ycOrPlatingYcColor6Key))
								{
									FileReportWriter.AddError(node.Name.LocalName, xmlKind3, FileReport.ErrorType.InvalidValue);
								}
								break;

							case XmlKind.t7:
								if (!node.AttribIteratorValue(out designColorForYcCalculationOnly1))
								{
									FileReportWriter.AddError(node.Name.LocalName, xmlKind3, FileReport.ErrorType.InvalidValue);
								}
								break;

							case XmlKind.t8:
								if (!node.AttribIteratorValue(out designColorForYcCalculationOnly2))
								{
									FileReportWriter.AddError(node.Name.LocalName, xmlKind3, FileReport.ErrorType.InvalidValue);
								}
								break;

							case XmlKind.t9:
								if (!node.AttribIteratorValue(out designColorForYcCalculationOnly3))
								{
									FileReportWriter.AddError(node.Name.LocalName, xmlKind3, FileReport.ErrorType.InvalidValue);
								}
								break;

							case XmlKind.u0:
								if (!node.AttribIteratorValue(out designColorForYcCalculationOnly4))
								{
									FileReportWriter.AddError(node.Name.LocalName, xmlKind3, FileReport.ErrorType.InvalidValue);
								}
								break;

							case XmlKind.u3:
								if (!node.AttribIteratorValue(out designColorForYcCalculationOnly5))
								{
									FileReportWriter.AddError(node.Name.LocalName, xmlKind3, FileReport.ErrorType.InvalidValue);
								}
								break;

							case XmlKind.u4:
								if (!node.AttribIteratorValue(out designColorForYcCalculationOnly6))
								{
									FileReportWriter.AddError(node.Name.LocalName, xmlKind3, FileReport.ErrorType.InvalidValue);
								}
								break;

							default:
								// Version 3 reports unknown attributes as ignored values instead
								// of skipping them silently.
								FileReportWriter.AddWarning(node.Name.LocalName, xmlKind3, FileReport.WarningType.ValueIgnored);
								break;
						}
					}

					XmlKind xmlKind4 = node.ElementIteratorXmlKindFirst(out YElement element);
					for (; xmlKind4 != XmlKind.NotFound; xmlKind4 = node.ElementIteratorXmlKindNext(element))
					{
						if (xmlKind4 == XmlKind.pb)
						{
							// A failing base load aborts with false. Attributes already read stay
							// in the fields.
							if (!base.Load(element))
							{
								return false;
							}
						}
						else
						{
							// Child elements other than pb are reported as ignored, and loading
							// continues.
							FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
						}
					}
					break;

				default:
					// An unsupported version is reported as an error. It still falls through to
					// return true, leaving the fields as they were.
					FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
					break;
			}
			return true;
		}
	}
}
