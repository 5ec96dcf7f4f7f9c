/*
 * Holds one plating yarn-carrier table entry: a display color, a description, a key to a plating
 * color item, eight YC color keys and eight design-color keys kept for the YC calculation.
 * Property setters follow a fixed order: they skip unchanged values, capture an undo record with
 * AddTransactionTask, do used-table bookkeeping (YC keys only), write the field, mark the parent
 * modified and raise TableItemChanged. Process replays those records by calling the same setters.
 * Color/YPI, weft-yarn-flag and presser-foot queries are not stored here; each call resolves them
 * through the plating color item that PlatingColorKey selects in the project's plating color
 * table. Save and Load map the fields to short XML attributes and put base-class state in a nested
 * pb element, and Load writes fields directly without undo records or events.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.Contracts;
using System.Xml.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables.TableExtensions;
using Phx.Components.Infrastructure;
using static System.Xml.Linq.XmlKind;

namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    ///   Encapsulates a YarnCarrier item.
    /// </summary>
    internal class TableItemRefPlatingYarnCarrier : TableItemRefBase, ITableItemRefPlatingYarnCarrier
    {
        #region Private Fields

        /// <summary>
        /// Holds the TableItemChanged subscribers. The event accessors add and remove handlers
        /// here, and FireTableItemChangedEvent raises through it with this item as sender.
        /// </summary>
        private readonly WeakEvent tableItemChangedEvent = new WeakEvent();

        /// <summary>
        /// Starts as DataColor.Empty. Save treats that value as absent and writes no t0 attribute,
        /// and InitItemColorPerKey replaces it with a color derived from the item key.
        /// </summary>
        private DataColor itemColor = DataColor.Empty;
        /// <summary>
        /// Starts as an empty string rather than null. Save leaves out the t2 attribute when it is
        /// null or empty, and Load may overwrite it from t2.
        /// </summary>
        private string description = string.Empty;
        /// <summary>
        /// Key of the plating color item this carrier refers to. CorrespondingPlatingColorItem
        /// looks it up, so every color/YPI, weft-flag and presser-foot query depends on it, and
        /// Save treats a Key of 0 as unset.
        /// </summary>
        private Key16 platingColorKey;
        /// <summary>
        /// First of eight YC color slots, addressed as indexes 0 to 7 by GetYcColorKey and
        /// SetYcColorKey. A slot whose Key is 0 is skipped by NonZeroYcColorKeys and by Save.
        /// </summary>
        private Key16 ycColor1Key;
        private Key16 ycColor2Key;
        private Key16 ycColor3Key;
        private Key16 ycColor4Key;
        private Key16 ycColor5Key;
        private Key16 ycColor6Key;
        private Key16 ycColor7Key;
        private Key16 ycColor8Key;

        /// <summary>
        /// First of eight design-color keys, addressed as indexes 0 to 7 by
        /// GetDesignColorForYcCalculationOnly. They have no property setters:
        /// SetDesignColorForYcCalculationOnly, CopyTo and Load write them with no undo record,
        /// modified flag or change event, yet IsEqual and Save include them.
        /// </summary>
        private Key16 designColorForYcCalculationOnly1;
        private Key16 designColorForYcCalculationOnly2;
        private Key16 designColorForYcCalculationOnly3;
        private Key16 designColorForYcCalculationOnly4;
        private Key16 designColorForYcCalculationOnly5;
        private Key16 designColorForYcCalculationOnly6;
        private Key16 designColorForYcCalculationOnly7;
        private Key16 designColorForYcCalculationOnly8;
        #endregion

        #region Constructors

        /// <summary>
        ///   Initializes a new item.
        /// </summary>
        /// <param name = "modifyParent">Caller.</param>
        public TableItemRefPlatingYarnCarrier(TableRefBase modifyParent)
            : base(modifyParent)
        {
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        ///   Copies an item of this type.
        /// </summary>
        /// <returns>Copied item of this type.</returns>
        public override ITableItemRefBase PhxCloneIntern()
        {
            // The copy gets no parent, so setter calls made during CopyTo skip
            // modifyParent?.SetModified(). Passing true as withKey asks the base copy to carry the
            // key across as well.
            var other = new TableItemRefPlatingYarnCarrier(null);
            CopyTo(other, true);
            return other;
        }

        /// <summary>
        ///   Copies an item of this type.
        /// </summary>
        /// <returns>Copied item of this type.</returns>
        public new ITableItemRefPlatingYarnCarrier PhxClone()
        {
            // Hides the base PhxClone and gives a typed result. The cast holds because
            // PhxCloneIntern always creates a TableItemRefPlatingYarnCarrier.
            return (ITableItemRefPlatingYarnCarrier)PhxCloneIntern();
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when a property of this item has been changed.
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefPlatingYarnCarrierProperties>> TableItemChanged
        {
            // Subscriptions go into tableItemChangedEvent instead of a compiler-generated delegate
            // field. Every property setter in this class raises this event after it has stored the
            // new value.
            add
            {
                tableItemChangedEvent.Add(value);
            }
            remove
            {
                tableItemChangedEvent.Remove(value);
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the item color.
        /// </summary>
        public DataColor ItemColor
        {
            get
            {
                return itemColor;
            }
            set
            {
                // An unchanged value returns here, so assigning the same color again records no
                // transaction, marks nothing modified and raises no event.
                if (itemColor == value)
                    return;

                // The undo record is created before the field changes, while the old value is
                // still at hand. Process later reads OldValue from it on undo and NewValue
                // otherwise.
                this.AddTransactionTask(itemColor, value, TableItemRefPlatingYarnCarrierProperties.ItemColor);
                itemColor = value;
                // Null-conditional because an item may have no parent, as with clones built by
                // PhxCloneIntern.
                modifyParent?.SetModified();
                // Raised last, so handlers that read ItemColor already see the new value.
                FireTableItemChangedEvent(TableItemRefPlatingYarnCarrierProperties.ItemColor);
            }
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                // Ordinal string equality decides whether anything changes. Null differs from the
                // empty default, so assigning null counts as a change and is recorded.
                if (description == value)
                    return;

                this.AddTransactionTask(description, value, TableItemRefPlatingYarnCarrierProperties.Description);
                description = value;
                modifyParent?.SetModified();
                FireTableItemChangedEvent(TableItemRefPlatingYarnCarrierProperties.Description);
            }
        }

        /// <summary>
        /// Gets or sets the key of the corresponding plating color item.
        /// </summary>
        public Key16 PlatingColorKey
        {
            get
            {
                return platingColorKey;
            }
            set
            {
                // Equality here is decided by the numeric Key alone, so values with the same Key
                // count as unchanged.
                if (platingColorKey.Key == value.Key)
                    return;

                // Changing this key changes what CorrespondingPlatingColorItem resolves to, and
                // with it every color/YPI, weft-flag and presser-foot result. Nothing is cached,
                // so the next query already uses the newly selected item.
                this.AddTransactionTask(platingColorKey, value, TableItemRefPlatingYarnCarrierProperties.PlatingColorKey);
                platingColorKey = value;
                modifyParent?.SetModified();
                FireTableItemChangedEvent(TableItemRefPlatingYarnCarrierProperties.PlatingColorKey);
            }
        }

        /// <summary>
        /// Gets or sets the YC color key 1.
        /// </summary>
        public Key16 YcColor1Key
        {
            get
            {
                return ycColor1Key;
            }
            set
            {
                // Same order as the other key setters: compare by Key, record undo, update usage,
                // write the field, mark modified, notify.
                if (ycColor1Key.Key == value.Key)
                    return;

                this.AddTransactionTask(ycColor1Key, value, TableItemRefPlatingYarnCarrierProperties.YcColor1Key);
                // Gives the used-table bookkeeping both the old and the new key for
                // TableKind.Color. It runs before the field write, while ycColor1Key still holds
                // the old key.
                UpdateTableUsed(ycColor1Key, value, TableKind.Color, this);
                ycColor1Key = value;
                modifyParent?.SetModified();
                // The enum value raised here is the same one handed to AddTransactionTask, and
                // Process switches on it to replay the change.
                FireTableItemChangedEvent(TableItemRefPlatingYarnCarrierProperties.YcColor1Key);
            }
        }

        /// <summary>
        /// Gets the color and YPI keys 1.
        /// </summary>
        public (Key16, Key16) ColorAndYpi1Key
        {
            get
            {
                // Index 0 stands for slot 1. The pair comes from the plating color item, not from
                // ycColor1Key, and is (default, default) when PlatingColorKey matches no item.
                return GetColorAndYpiKey(0);
            }
        }

        /// <summary>
        /// Gets or sets the YC color key 2.
        /// </summary>
        public Key16 YcColor2Key
        {
            get
            {
                return ycColor2Key;
            }
            set
            {
                if (ycColor2Key.Key == value.Key)
                    return;

                this.AddTransactionTask(ycColor2Key, value, TableItemRefPlatingYarnCarrierProperties.YcColor2Key);
                // Slot 2 follows the same usage bookkeeping as slot 1, with the old key passed
                // before the field is overwritten.
                UpdateTableUsed(ycColor2Key, value, TableKind.Color, this);
                ycColor2Key = value;
                modifyParent?.SetModified();
                FireTableItemChangedEvent(TableItemRefPlatingYarnCarrierProperties.YcColor2Key);
            }
        }

        /// <summary>
        /// Gets the color and YPI keys 2.
        /// </summary>
        public (Key16, Key16) ColorAndYpi2Key
        {
            get
            {
                // Each ColorAndYpiNKey property passes N minus 1 as the index, so this one asks
                // the plating color item for index 1.
                return GetColorAndYpiKey(1);
            }
        }

        /// <summary>
        /// Gets or sets the YC color key 3.
        /// </summary>
        public Key16 YcColor3Key
        {
            get
            {
                return ycColor3Key;
            }
            set
            {
                if (ycColor3Key.Key == value.Key)
                    return;

                this.AddTransactionTask(ycColor3Key, value, TableItemRefPlatingYarnCarrierProperties.YcColor3Key);
                UpdateTableUsed(ycColor3Key, value, TableKind.Color, this);
                ycColor3Key = value;
                modifyParent?.SetModified();
                FireTableItemChangedEvent(TableItemRefPlatingYarnCarrierProperties.YcColor3Key);
            }
        }

        /// <summary>
        /// Gets the color and YPI keys 3.
        /// </summary>
        public (Key16, Key16) ColorAndYpi3Key
        {
            get
            {
                return GetColorAndYpiKey(2);
            }
        }

        /// <summary>
        /// Gets or sets the YC color key 4.
        /// </summary>
        public Key16 YcColor4Key
        {
            get
            {
                return ycColor4Key;
            }
            set
            {
                if (ycColor4Key.Key == value.Key)
                    return;

                this.AddTransactionTask(ycColor4Key, value, TableItemRefPlatingYarnCarrierProperties.YcColor4Key);
                UpdateTableUsed(ycColor4Key, value, TableKind.Color, this);
                ycColor4Key = value;
                modifyParent?.SetModified();
                FireTableItemChangedEvent(TableItemRefPlatingYarnCarrierProperties.YcColor4Key);
            }
        }

        /// <summary>
        /// Gets the color and YPI keys 4.
        /// </summary>
        public (Key16, Key16) ColorAndYpi4Key
        {
            get
            {
                return GetColorAndYpiKey(3);
            }
        }

        /// <summary>
        /// Gets or sets the YC color key 5.
        /// </summary>
        public Key16 YcColor5Key
        {
            get
            {
                return ycColor5Key;
            }
            set
            {
                if (ycColor5Key.Key == value.Key)
                    return;

                this.AddTransactionTask(ycColor5Key, value, TableItemRefPlatingYarnCarrierProperties.YcColor5Key);
                UpdateTableUsed(ycColor5Key, value, TableKind.Color, this);
                ycColor5Key = value;
                modifyParent?.SetModified();
                FireTableItemChangedEvent(TableItemRefPlatingYarnCarrierProperties.YcColor5Key);
            }
        }

        /// <summary>
        /// Gets the color and YPI keys 5.
        /// </summary>
        public (Key16, Key16) ColorAndYpi5Key
        {
            get
            {
                return GetColorAndYpiKey(4);
            }
        }

        /// <summary>
        /// Gets or sets the YC color key 6.
        /// </summary>
        public Key16 YcColor6Key
        {
            get
            {
                return ycColor6Key;
            }
            set
            {
                if (ycColor6Key.Key == value.Key)
                    return;

                this.AddTransactionTask(ycColor6Key, value, TableItemRefPlatingYarnCarrierProperties.YcColor6Key);
                UpdateTableUsed(ycColor6Key, value, TableKind.Color, this);
                ycColor6Key = value;
                modifyParent?.SetModified();
                FireTableItemChangedEvent(TableItemRefPlatingYarnCarrierProperties.YcColor6Key);
            }
        }

        /// <summary>
        /// Gets the color and YPI keys 6.
        /// </summary>
        public (Key16, Key16) ColorAndYpi6Key
        {
            get
            {
                return GetColorAndYpiKey(5);
            }
        }

        /// <summary>
        /// Gets or sets the YC color key 7.
        /// </summary>
        public Key16 YcColor7Key
        {
            get
            {
                return ycColor7Key;
            }
            set
            {
                if (ycColor7Key.Key == value.Key)
                    return;

                this.AddTransactionTask(ycColor7Key, value, TableItemRefPlatingYarnCarrierProperties.YcColor7Key);
                UpdateTableUsed(ycColor7Key, value, TableKind.Color, this);
                ycColor7Key = value;
                modifyParent?.SetModified();
                FireTableItemChangedEvent(TableItemRefPlatingYarnCarrierProperties.YcColor7Key);
            }
        }

        /// <summary>
        /// Gets the color and YPI keys 7.
        /// </summary>
        public (Key16, Key16) ColorAndYpi7Key
        {
            get
            {
                return GetColorAndYpiKey(6);
            }
        }

        /// <summary>
        /// Gets or sets the YC color key 8.
        /// </summary>
        public Key16 YcColor8Key
        {
            get
            {
                return ycColor8Key;
            }
            set
            {
                if (ycColor8Key.Key == value.Key)
                    return;

                this.AddTransactionTask(ycColor8Key, value, TableItemRefPlatingYarnCarrierProperties.YcColor8Key);
                // Slot 8 is the last slot, which is why NumberOfColors is fixed at 8 and indexed
                // access stops at 7.
                UpdateTableUsed(ycColor8Key, value, TableKind.Color, this);
                ycColor8Key = value;
                modifyParent?.SetModified();
                FireTableItemChangedEvent(TableItemRefPlatingYarnCarrierProperties.YcColor8Key);
            }
        }

        /// <summary>
        /// Gets the color and YPI keys 8.
        /// </summary>
        public (Key16, Key16) ColorAndYpi8Key
        {
            get
            {
                return GetColorAndYpiKey(7);
            }
        }

        /// <summary>
        ///   Gets a list of non-zero YC colors.
        /// </summary>
        public IEnumerable<Key16> NonZeroYcColorKeys
        {
            get
            {
                // Yields in slot order and skips slots whose Key is 0. Example: with only slots 2
                // and 5 set it yields ycColor2Key, then ycColor5Key; with every slot empty it
                // yields nothing.
                if (ycColor1Key.Key != 0)
                    yield return ycColor1Key;

                if (ycColor2Key.Key != 0)
                    yield return ycColor2Key;

                if (ycColor3Key.Key != 0)
                    yield return ycColor3Key;

                if (ycColor4Key.Key != 0)
                    yield return ycColor4Key;

                if (ycColor5Key.Key != 0)
                    yield return ycColor5Key;

                if (ycColor6Key.Key != 0)
                    yield return ycColor6Key;

                if (ycColor7Key.Key != 0)
                    yield return ycColor7Key;

                if (ycColor8Key.Key != 0)
                    yield return ycColor8Key;
            }
        }

        /// <summary>
        /// Returns the color keys.
        /// </summary>
        public IEnumerable<Key16> YcColorKeys
        {
            get
            {
                // Always yields exactly eight keys in slot order, empty ones included, so position
                // i matches GetYcColorKey(i).
                yield return ycColor1Key;
                yield return ycColor2Key;
                yield return ycColor3Key;
                yield return ycColor4Key;
                yield return ycColor5Key;
                yield return ycColor6Key;
                yield return ycColor7Key;
                yield return ycColor8Key;
            }
        }

        /// <summary>
        /// Returns an enumeration of color and YPI keys.
        /// </summary>
        public IEnumerable<(Key16, Key16)> ColorAndYpiKeys
        {
            get
            {
                // Runs NumberOfColors (8) times, and each step calls GetColorAndYpiKey, which
                // looks up the plating color item again. The lookups happen lazily while the
                // caller enumerates, and with no matching item every pair is (default, default).
                for (var i = 0; i < NumberOfColors; i++)
                    yield return GetColorAndYpiKey(i);
            }
        }

        #endregion

        #region Indexed Accessors

        /// <summary>
        /// Gets the YcColorKey at the index.
        /// </summary>
        /// <param name="index">Zero-based index.</param>
        /// <returns>YcColorKey</returns>
        public Key16 GetYcColorKey(int index)
        {
            // Indexes 0 to 7 map to slots 1 to 8. Any other index, negative ones included, returns
            // Key16.Empty instead of throwing. Example: GetYcColorKey(3) returns ycColor4Key.
            return index switch
            {
                0 => ycColor1Key,
                1 => ycColor2Key,
                2 => ycColor3Key,
                3 => ycColor4Key,
                4 => ycColor5Key,
                5 => ycColor6Key,
                6 => ycColor7Key,
                7 => ycColor8Key,
                _ => Key16.Empty
            };
        }

        /// <summary>
        /// Sets the YcColorKey at the index.
        /// </summary>
        /// <param name="index">Zero-based index.</param>
        /// <param name="value">YC color key to be set.</param>
        public void SetYcColorKey(int index, Key16 value)
        {
            // Out-of-range indexes are ignored without error. Each case goes through the matching
            // property setter, so an indexed set gets the same undo record, usage update, modified
            // flag and event as a direct property set.
            switch (index)
            {
                case 0:
                    YcColor1Key = value;
                    break;
                case 1:
                    YcColor2Key = value;
                    break;
                case 2:
                    YcColor3Key = value;
                    break;
                case 3:
                    YcColor4Key = value;
                    break;
                case 4:
                    YcColor5Key = value;
                    break;
                case 5:
                    YcColor6Key = value;
                    break;
                case 6:
                    YcColor7Key = value;
                    break;
                case 7:
                    YcColor8Key = value;
                    break;
            }
        }

        /// <summary>
        /// Gets the design color used for the YC calculation only at the index.
        /// </summary>
        /// <param name="index">Zero-based index.</param>
        /// <returns>Design color key.</returns>
        public Key16 GetDesignColorForYcCalculationOnly(int index)
        {
            // Same 0-to-7 mapping as GetYcColorKey, with Key16.Empty for any other index.
            return index switch
            {
                0 => designColorForYcCalculationOnly1,
                1 => designColorForYcCalculationOnly2,
                2 => designColorForYcCalculationOnly3,
                3 => designColorForYcCalculationOnly4,
                4 => designColorForYcCalculationOnly5,
                5 => designColorForYcCalculationOnly6,
                6 => designColorForYcCalculationOnly7,
                7 => designColorForYcCalculationOnly8,
                _ => Key16.Empty
            };
        }

        /// <summary>
        /// Sets the design color used for the YC calculation only at the index.
        /// </summary>
        /// <param name="index">Zero-based index.</param>
        /// <param name="reAssignKey">Design color key to be set.</param>
        public void SetDesignColorForYcCalculationOnly(int index, Key16 reAssignKey)
        {
            // Writes the field directly. Unlike SetYcColorKey, there is no equality check, undo
            // record, usage update, modified flag or event, and indexes outside 0 to 7 are
            // ignored.
            switch (index)
            {
                case 0:
                    designColorForYcCalculationOnly1 = reAssignKey;
                    break;
                case 1:
                    designColorForYcCalculationOnly2 = reAssignKey;
                    break;
                case 2:
                    designColorForYcCalculationOnly3 = reAssignKey;
                    break;
                case 3:
                    designColorForYcCalculationOnly4 = reAssignKey;
                    break;
                case 4:
                    designColorForYcCalculationOnly5 = reAssignKey;
                    break;
                case 5:
                    designColorForYcCalculationOnly6 = reAssignKey;
                    break;
                case 6:
                    designColorForYcCalculationOnly7 = reAssignKey;
                    break;
                case 7:
                    designColorForYcCalculationOnly8 = reAssignKey;
                    break;
            }
        }
        #endregion

        #region ITableItemRefPlatingYarnCarrier Members

        #region Implementation of ITableItemRefPlatingYarnCarrier

        /// <summary>
        /// Gets the presser foot type from the corresponding plating color, if any.
        /// </summary>
        public PresserFootTypeKind? PresserFootType => CorrespondingPlatingColorItem?.PresserFootType;

        /// <summary>
        /// Gets the requested color and YPI.
        /// </summary>
        /// <param name="index">Color index</param>
        /// <returns>Color/YPI keys</returns>
        public (Key16 color, Key16 ypi) GetColorAndYpiKey(int index)
        {
            // Copied once into a local because each read of CorrespondingPlatingColorItem performs
            // a fresh table lookup.
            var correspondingPlatingColorItem = CorrespondingPlatingColorItem;
            // When no plating color item matches, both keys in the returned tuple are default.
            if (correspondingPlatingColorItem == null)
                return default;

            // The index goes to the plating color item unchanged, so range handling is left to
            // that item.
            return (correspondingPlatingColorItem.GetColorKey(index), correspondingPlatingColorItem.GetYpiKey(index));
        }

        /// <summary>
        /// Each of these eight properties forwards to the same-numbered property of the plating
        /// color item. When PlatingColorKey matches nothing they fall back to WeftYarnFlags.Empty,
        /// just as PresserFootType above falls back to null.
        /// </summary>
        public WeftYarnFlags WeftYarnFlags1 => CorrespondingPlatingColorItem?.WeftYarnFlags1 ?? WeftYarnFlags.Empty;
        public WeftYarnFlags WeftYarnFlags2 => CorrespondingPlatingColorItem?.WeftYarnFlags2 ?? WeftYarnFlags.Empty;
        public WeftYarnFlags WeftYarnFlags3 => CorrespondingPlatingColorItem?.WeftYarnFlags3 ?? WeftYarnFlags.Empty;
        public WeftYarnFlags WeftYarnFlags4 => CorrespondingPlatingColorItem?.WeftYarnFlags4 ?? WeftYarnFlags.Empty;
        public WeftYarnFlags WeftYarnFlags5 => CorrespondingPlatingColorItem?.WeftYarnFlags5 ?? WeftYarnFlags.Empty;
        public WeftYarnFlags WeftYarnFlags6 => CorrespondingPlatingColorItem?.WeftYarnFlags6 ?? WeftYarnFlags.Empty;
        public WeftYarnFlags WeftYarnFlags7 => CorrespondingPlatingColorItem?.WeftYarnFlags7 ?? WeftYarnFlags.Empty;
        public WeftYarnFlags WeftYarnFlags8 => CorrespondingPlatingColorItem?.WeftYarnFlags8 ?? WeftYarnFlags.Empty;

        /// <summary>
        /// Gets the weft yarn flags at the requested index.
        /// </summary>
        /// <param name="index">Index.</param>
        /// <returns>WeftYarnFlags.</returns>
        public WeftYarnFlags GetWeftYarnFlags(int index)
        {
            // Performs a single lookup held in a local. With no plating color item, the result is
            // WeftYarnFlags.Empty for any index.
            var correspondingPlatingColorItem = CorrespondingPlatingColorItem;
            if (correspondingPlatingColorItem == null)
                return WeftYarnFlags.Empty;

            return correspondingPlatingColorItem.GetWeftYarnFlags(index);
        }

        /// <summary>
        /// Returns the color and the weft yarn flags at the requested index.
        /// </summary>
        /// <param name="index">Color index</param>
        /// <returns>Key16 and WeftYarnFlags</returns>
        public (Key16, WeftYarnFlags) GetColorAndWeftYarnFlags(int index)
        {
            var correspondingPlatingColorItem = CorrespondingPlatingColorItem;
            // With no plating color item this returns (Key16.Empty, WeftYarnFlags.Empty).
            // Otherwise the index goes to the plating color item as given.
            return correspondingPlatingColorItem == null ? (Key16.Empty, WeftYarnFlags.Empty) : correspondingPlatingColorItem.GetColorAndWeftYarnFlags(index);
        }

        /// <summary>
        /// Returns the colors and the weft yarn flags.
        /// </summary>
        /// <returns>Key16 and WeftYarnFlags</returns>
        public IEnumerable<(Key16, WeftYarnFlags)> GetColorAndWeftYarnFlags()
        {
            var correspondingPlatingColorItem = CorrespondingPlatingColorItem;
            // Returns an empty array when no plating color item is found, so callers can enumerate
            // without a null check.
            return correspondingPlatingColorItem == null ? Array.Empty<(Key16, WeftYarnFlags)>() : correspondingPlatingColorItem.GetColorAndWeftYarnFlags();
        }

        #endregion

        /// <summary>
        ///   Copies this TableItem to existing TableItem.
        /// </summary>
        /// <param name = "item">Target TableItem.</param>
        /// <param name = "withKey">Determines if key is to be copied.</param>
        public override void CopyTo(ITableItemRefBase item, bool withKey)
        {
            // The cast throws InvalidCastException when item is some other table item type. A null
            // item passes the cast and reaches the typed overload.
            CopyTo((TableItemRefPlatingYarnCarrier)item, withKey);
        }

        /// <summary>
        ///   Copies this TableItem to existing TableItem.
        /// </summary>
        /// <param name = "target">Target TableItem.</param>
        /// <param name = "withKey">Determines if key is to be copied.</param>
        public void CopyTo(TableItemRefPlatingYarnCarrier target, bool withKey = false)
        {
            // Contract.Requires is conditional on the CONTRACTS_FULL symbol, so without it this
            // call is removed and a null target is not stopped here.
            Contract.Requires(target != null);

            // Copies base-class state first, passing withKey through.
            base.CopyTo(target, withKey);

            // Values go through the target's setters. The target therefore records undo entries
            // and raises TableItemChanged only for fields whose values differ, and marks its own
            // parent modified when it has one.
            target.ItemColor = itemColor;
            target.PlatingColorKey = platingColorKey;
            target.Description = description;

            // The YC keys also run the target's used-table bookkeeping through UpdateTableUsed.
            target.YcColor1Key = ycColor1Key;
            target.YcColor2Key = ycColor2Key;
            target.YcColor3Key = ycColor3Key;
            target.YcColor4Key = ycColor4Key;
            target.YcColor5Key = ycColor5Key;
            target.YcColor6Key = ycColor6Key;
            target.YcColor7Key = ycColor7Key;
            target.YcColor8Key = ycColor8Key;

            // Design-color keys reach the target through the direct setter, so they produce no
            // undo entries or events on it.
            target.SetDesignColorForYcCalculationOnly(0, designColorForYcCalculationOnly1);
            target.SetDesignColorForYcCalculationOnly(1, designColorForYcCalculationOnly2);
            target.SetDesignColorForYcCalculationOnly(2, designColorForYcCalculationOnly3);
            target.SetDesignColorForYcCalculationOnly(3, designColorForYcCalculationOnly4);
            target.SetDesignColorForYcCalculationOnly(4, designColorForYcCalculationOnly5);
            target.SetDesignColorForYcCalculationOnly(5, designColorForYcCalculationOnly6);
            target.SetDesignColorForYcCalculationOnly(6, designColorForYcCalculationOnly7);
            target.SetDesignColorForYcCalculationOnly(7, designColorForYcCalculationOnly8);
        }

        /// <summary>
        ///   Compare items to see if they are equal.
        /// </summary>
        /// <param name = "other">Item to compare against.</param>
        /// <returns>True if equal.</returns>
        public override bool IsEqual(ITableItemRefBase other)
        {
            // A null other, or one of another type, gives false. Otherwise the method compares the
            // Key numbers of all sixteen YC and design slots and of the plating color key, and
            // compares descriptions with CompareDescriptions. ItemColor and base-class state take
            // no part.
            var otherTableItem = other as TableItemRefPlatingYarnCarrier;
            if (otherTableItem == null)
                return false;

            //comparing all members and not only those accessibly through the property interface 
            return otherTableItem.ycColor1Key.Key == ycColor1Key.Key && otherTableItem.ycColor2Key.Key == ycColor2Key.Key &&
                   otherTableItem.ycColor3Key.Key == ycColor3Key.Key && otherTableItem.ycColor4Key.Key == ycColor4Key.Key &&
                   otherTableItem.ycColor5Key.Key == ycColor5Key.Key && otherTableItem.ycColor6Key.Key == ycColor6Key.Key &&
                   otherTableItem.ycColor7Key.Key == ycColor7Key.Key && otherTableItem.ycColor8Key.Key == ycColor8Key.Key &&
                   otherTableItem.platingColorKey.Key == platingColorKey.Key &&
                   otherTableItem.Description.CompareDescriptions(Description) && 
                   otherTableItem.designColorForYcCalculationOnly1.Key == designColorForYcCalculationOnly1.Key &&
                   otherTableItem.designColorForYcCalculationOnly2.Key == designColorForYcCalculationOnly2.Key &&
                   otherTableItem.designColorForYcCalculationOnly3.Key == designColorForYcCalculationOnly3.Key &&
                   otherTableItem.designColorForYcCalculationOnly4.Key == designColorForYcCalculationOnly4.Key &&
                   otherTableItem.designColorForYcCalculationOnly5.Key == designColorForYcCalculationOnly5.Key &&
                   otherTableItem.designColorForYcCalculationOnly6.Key == designColorForYcCalculationOnly6.Key &&
                   otherTableItem.designColorForYcCalculationOnly7.Key == designColorForYcCalculationOnly7.Key &&
                   otherTableItem.designColorForYcCalculationOnly8.Key == designColorForYcCalculationOnly8.Key;

        }

        #endregion

        #region Properties

        /// <summary>
        /// The kind of item (plating YC).
        /// </summary>
        public override TableKind Kind => TableKind.PlatingYarnCarrier;

        /// <summary>
        /// Returns the number of colors (excluding Empty).
        /// </summary>
        public int NumberOfColors => 8;

        /// <summary>
        /// Treats the parent as the plating yarn-carrier table. A null parent, as on a clone,
        /// yields null.
        /// </summary>
        internal TableRefPlatingYarnCarrier Table
        {
            get
            {
                // This direct cast throws InvalidCastException if the parent is some other table
                // type.
                return (TableRefPlatingYarnCarrier)modifyParent;
            }
        }

        #endregion

        #region Only if used by plating color items

        /// <summary>
        /// Resolved on every access and never cached. It walks from the owning table to the
        /// project's TablePlatingColor and looks up PlatingColorKey, so the item must belong to a
        /// table for the walk to start.
        /// </summary>
        internal ITableItemRefPlatingColor CorrespondingPlatingColorItem
        {
            get
            {
                // A TryGetValue miss, such as an unset PlatingColorKey or a key absent from the
                // table, gives null. Each caller in this class turns that null into an empty or
                // default result.
                return this.Table.Order.PatternCollection.PatternProject.TablePlatingColor.TryGetValue(PlatingColorKey, out var item) ? item : null;
            }
        }
        #endregion

        #region Protected Methods


        /// <summary>
        /// Init of ItemColor to color per key.
        /// </summary>
        protected override void InitItemColorPerKey()
        {
            // Fills in a color only when none is set, so a color loaded from t0 or set earlier is
            // kept. The field is written directly, so no undo entry or event results.
            if (itemColor == DataColor.Empty)
                itemColor = Key.ToColor();
        }

        /// <summary>
        /// Fires the tableitem has been changed event.
        /// </summary>
        /// <param name="property">Changed property.</param>
        protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property)
        {
            // Maps a base-class property value to this class's enum by name through Enum.Parse.
            // The base value must have a same-named member here, otherwise Enum.Parse throws
            // ArgumentException.
            FireTableItemChangedEvent((TableItemRefPlatingYarnCarrierProperties)Enum.Parse(typeof(TableItemRefPlatingYarnCarrierProperties), property.ToString()));
        }

        /// <summary>
        /// Fires the tableitem has been changed event.
        /// </summary>
        /// <param name="property">Changed property.</param>
        private void FireTableItemChangedEvent(TableItemRefPlatingYarnCarrierProperties property)
        {
            // The sender is this item, and the event argument tells handlers which property
            // changed.
            tableItemChangedEvent.FireEvent(this, new EventArgs<TableItemRefPlatingYarnCarrierProperties>(property));
        }

        #endregion

        #region Data task and file methods

        /// <summary>
        /// Processes a data task.
        /// </summary>
        /// <param name="dataTaskRef">Data task.</param>
        /// <param name="processType">Data process type</param>
        public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            //Iterate through properties in base classes
            base.Process(dataTaskRef, processType);

            //iterate through properties within this class
            var property = dataTaskRef.Property;
            // Base-class properties were already handled by base.Process. This check lets through
            // only values of this class's own enum and leaves any other property untouched.
            if (property is TableItemRefPlatingYarnCarrierProperties)
            {
                switch ((TableItemRefPlatingYarnCarrierProperties)property)
                {
                    case TableItemRefPlatingYarnCarrierProperties.ItemColor:
                        // Undo restores OldValue, and any other process type applies NewValue. The
                        // assignment goes through the public setter, so the equality check,
                        // modified flag and change event behave as for a user edit.
                        ItemColor = processType == ProcessType.Undo
                            ? ((IDataTaskRef<DataColor>)dataTaskRef).OldValue
                            : ((IDataTaskRef<DataColor>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefPlatingYarnCarrierProperties.PlatingColorKey:
                        // Replaying PlatingColorKey also changes which plating color item later
                        // color, YPI and flag queries resolve.
                        PlatingColorKey = processType == ProcessType.Undo
                            ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
                            : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefPlatingYarnCarrierProperties.Description:
                        // The recorded string goes back through the setter as stored, so a
                        // recorded null comes back as null.
                        Description = processType == ProcessType.Undo
                            ? ((IDataTaskRef<string>)dataTaskRef).OldValue
                            : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefPlatingYarnCarrierProperties.YcColor1Key:
                        // YC keys replay through their setters, so UpdateTableUsed also runs on
                        // undo and redo.
                        YcColor1Key = processType == ProcessType.Undo
                            ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
                            : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefPlatingYarnCarrierProperties.YcColor2Key:
                        YcColor2Key = processType == ProcessType.Undo
                            ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
                            : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefPlatingYarnCarrierProperties.YcColor3Key:
                        YcColor3Key = processType == ProcessType.Undo
                            ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
                            : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefPlatingYarnCarrierProperties.YcColor4Key:
                        YcColor4Key = processType == ProcessType.Undo
                            ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
                            : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefPlatingYarnCarrierProperties.YcColor5Key:
                        YcColor5Key = processType == ProcessType.Undo
                            ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
                            : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefPlatingYarnCarrierProperties.YcColor6Key:
                        YcColor6Key = processType == ProcessType.Undo
                            ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
                            : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefPlatingYarnCarrierProperties.YcColor7Key:
                        YcColor7Key = processType == ProcessType.Undo
                            ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
                            : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefPlatingYarnCarrierProperties.YcColor8Key:
                        YcColor8Key = processType == ProcessType.Undo
                            ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
                            : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;

                    // Any enum member without a case above throws ArgumentOutOfRangeException, so
                    // a newly recorded property needs its own case here.
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Saves a file.
        /// </summary>
        /// <param name="schema">Storage schema.</param>
        /// <param name="targetNode">Target node.</param>
        /// <returns>The target node or null.</returns>
        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // The schema decides the format for dataset237: -1 means nothing is written, 2 is the
            // only format written here, and any other value throws.
            var version = schema[StorageDataIdentifier.dataset237];
            switch (version)
            {
                // Returns null, so no element is produced for this item.
                case -1:
                    return null;

                case 2:
                    // Each value is written only when set. An empty color, a null or empty
                    // description and keys with Key 0 leave their attribute out, and Load then
                    // keeps the field's current value.
                    if (itemColor != DataColor.Empty)
                        targetNode.SetAttributeValue("t0", itemColor.ToHex());
                    // Keys are stored as their integer Key. Example: a plating color key with Key
                    // 7 is written as t1 with the value 7.
                    if (platingColorKey.Key != 0)
                        targetNode.SetAttributeValue("t1", (int)platingColorKey.Key);
                    if (!string.IsNullOrEmpty(description))
                        targetNode.SetAttributeValue("t2", description);
                    // Attribute names do not follow slot order across the whole set. t3 to t6 hold
                    // YC slots 1 to 4, t7 to t9 and u0 hold design slots 1 to 4, u1 to u4 hold YC
                    // slots 5 to 8, and u5 to u8 hold design slots 5 to 8; Load must read them
                    // with the same mapping.
                    if (ycColor1Key.Key != 0)
                        targetNode.SetAttributeValue("t3", (int)ycColor1Key.Key);
                    if (ycColor2Key.Key != 0)
                        targetNode.SetAttributeValue("t4", (int)ycColor2Key.Key);
                    if (ycColor3Key.Key != 0)
                        targetNode.SetAttributeValue("t5", (int)ycColor3Key.Key);
                    if (ycColor4Key.Key != 0)
                        targetNode.SetAttributeValue("t6", (int)ycColor4Key.Key);
                    if (designColorForYcCalculationOnly1.Key != 0)
                        targetNode.SetAttributeValue("t7", (int)designColorForYcCalculationOnly1.Key);

                    if (designColorForYcCalculationOnly2.Key != 0)
                        targetNode.SetAttributeValue("t8", (int)designColorForYcCalculationOnly2.Key);

                    if (designColorForYcCalculationOnly3.Key != 0)
                        targetNode.SetAttributeValue("t9", (int)designColorForYcCalculationOnly3.Key);

                    if (designColorForYcCalculationOnly4.Key != 0)
                        targetNode.SetAttributeValue("u0", (int)designColorForYcCalculationOnly4.Key);

                    // Example: ycColor5Key with Key 12 is written as u1 with the value 12. A
                    // version-1 load has no case for u1 to u8 and reports them as ignored.
                    if (ycColor5Key.Key != 0)
                        targetNode.SetAttributeValue("u1", (int)ycColor5Key.Key);
                    if (ycColor6Key.Key != 0)
                        targetNode.SetAttributeValue("u2", (int)ycColor6Key.Key);
                    if (ycColor7Key.Key != 0)
                        targetNode.SetAttributeValue("u3", (int)ycColor7Key.Key);
                    if (ycColor8Key.Key != 0)
                        targetNode.SetAttributeValue("u4", (int)ycColor8Key.Key);

                    if (designColorForYcCalculationOnly5.Key != 0)
                        targetNode.SetAttributeValue("u5", (int)designColorForYcCalculationOnly5.Key);

                    if (designColorForYcCalculationOnly6.Key != 0)
                        targetNode.SetAttributeValue("u6", (int)designColorForYcCalculationOnly6.Key);

                    if (designColorForYcCalculationOnly7.Key != 0)
                        targetNode.SetAttributeValue("u7", (int)designColorForYcCalculationOnly7.Key);

                    if (designColorForYcCalculationOnly8.Key != 0)
                        targetNode.SetAttributeValue("u8", (int)designColorForYcCalculationOnly8.Key);

                    // Base-class state goes into a child element named pb, which is added before
                    // the emptiness check below.
                    targetNode.Add(base.Save(schema, new YElement("pb")));

                    // The version attribute v is written only when the node already carries other
                    // attributes or child elements. A node with neither yields null instead of an
                    // empty element.
                    if (targetNode.HasAttributes || targetNode.HasElements)
                        targetNode.SetAttributeValue("v", version);
                    else
                        return null;
                    break;

                default:
                    // Any version other than -1 and 2 throws VersionNotFoundException, with this
                    // type's full name and the version in the message.
                    throw new VersionNotFoundException(GetType().FullName + ": " + version);
            }
            // Returns the node that was passed in, now filled.
            return targetNode;
        }

        /// <summary>
        /// Loads a file.
        /// </summary>
        /// <param name="node">Source node.</param>
        /// <returns>True for success, False for failure.</returns>
        public override bool Load(YElement node)
        {
            // no longer supported: 
            // 0 - until 4.2.2088.0
            var loadVersion = node.VersionAttribute();
            // Version 1 reads only the first four YC slots and the first four design slots, while
            // version 2 reads all eight of each. Only attributes that are present are applied, so
            // any other field keeps its current value.
            switch (loadVersion)
            {
                // A version of -1 is reported as WrongNode and loading stops with false before
                // anything is read.
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;

                case 1:
                    // Walks the node's attributes as XmlKind values until the iterator returns -1.
                    // The case labels are XmlKind names brought into scope by the static using at
                    // the top.
                    for (var attributeKind = node.AttribIteratorXmlKindFirst(); (int)attributeKind != -1; attributeKind = node.AttribIteratorXmlKindNext())
                    {
                        switch (attributeKind)
                        {
                            // The version attribute was already read before the switch, so it is
                            // skipped here.
                            case VersionAttribute:
                                break;

                            // The DataColor constructor parses the text. A failed read, or any
                            // exception from the constructor, is reported as InvalidValue, and
                            // itemColor then keeps its previous value.
                            case t0:
                                if (!node.AttribIteratorValue(out string hexColor))
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName,
                                        FileReport.ErrorType.InvalidValue);
                                else
                                {
                                    // The try block covers only the DataColor constructor, and the
                                    // catch accepts every exception type.
                                    try
                                    {
                                        itemColor = new DataColor(hexColor);
                                    }
                                    catch (Exception)
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                    }
                                }
                                break;

                            case t1:
                                // Values are read straight into the fields, bypassing the setters,
                                // so loading records no undo entries, runs no UpdateTableUsed and
                                // raises no events.
                                if (!node.AttribIteratorValue(out platingColorKey))
                                    FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case t2:
                                if (!node.AttribIteratorValue(out description))
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                break;

                            case t3:
                                if (!node.AttribIteratorValue(out ycColor1Key))
                                    FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case t4:
                                if (!node.AttribIteratorValue(out ycColor2Key))
                                    FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case t5:
                                if (!node.AttribIteratorValue(out ycColor3Key))
                                    FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case t6:
                                if (!node.AttribIteratorValue(out ycColor4Key))
                                    FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case t7:
                                // In both versions, design slots 1 to 4 come from t7, t8, t9 and
                                // u0.
                                if (!node.AttribIteratorValue(out designColorForYcCalculationOnly1))
                                    FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);

                                break;

                            case t8:
                                if (!node.AttribIteratorValue(out designColorForYcCalculationOnly2))
                                    FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case t9:
                                if (!node.AttribIteratorValue(out designColorForYcCalculationOnly3))
                                    FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);

                                break;


                            case u0:
                                if (!node.AttribIteratorValue(out designColorForYcCalculationOnly4))
                                    FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);

                                break;

                            // Attributes this version does not know, including u1 to u8, are
                            // reported as ignored, and loading continues.
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, attributeKind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    // Child elements are walked the same way. xmlns is passed over, and pb holds
                    // the base-class state.
                    for (var elementKind = node.ElementIteratorXmlKindFirst(out var xmlElement); (int)elementKind != -1; elementKind = node.ElementIteratorXmlKindNext(xmlElement))
                    {
                        switch (elementKind)
                        {
                            // xmlns:px
                            // other version: case PxDataSetPattern: (no such element here)
                            // xmlns
                            case xmlns:
                                break;

                            // A failed base load aborts the whole load with false, while
                            // attributes read above stay in the fields.
                            case pb:
                                if (!base.Load(xmlElement))
                                    return false;

                                break;


                            default:
                                // An unknown child element produces a warning rather than an
                                // error.
                                FileReportWriter.AddWarning(node.Name.LocalName, xmlElement.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    break;

                // Version 2 accepts the full t0 to u8 attribute set that Save writes.
                case 2:
                    for (var attributeKind = node.AttribIteratorXmlKindFirst(); (int)attributeKind != -1; attributeKind = node.AttribIteratorXmlKindNext())
                    {
                        switch (attributeKind)
                        {
                            case VersionAttribute:
                                break;

                            case t0:
                                if (!node.AttribIteratorValue(out string hexColor))
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName,
                                        FileReport.ErrorType.InvalidValue);
                                else
                                {
                                    try
                                    {
                                        itemColor = new DataColor(hexColor);
                                    }
                                    catch (Exception)
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                    }
                                }

                                break;

                            case t1:
                                if (!node.AttribIteratorValue(out platingColorKey))
                                    FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case t2:
                                if (!node.AttribIteratorValue(out description))
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                break;

                            case t3:
                                // Slots 1 to 3 are read as a ushort and wrapped in a new Key16,
                                // while the other keys use the Key16 overload. On a failed read,
                                // the break skips the assignment and the field keeps its previous
                                // value.
                                if (!node.AttribIteratorValue(out ushort attribValue))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                                    break;
                                }
                                // attribValue is declared in the t3 case and reused by t4 and t5,
                                // because all switch sections share one scope.
                                ycColor1Key = new Key16(attribValue);
                                break;

                            case t4:
                                if (!node.AttribIteratorValue(out attribValue))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                                    break;
                                }
                                ycColor2Key = new Key16(attribValue);
                                break;

                            case t5:
                                if (!node.AttribIteratorValue(out attribValue))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                                    break;
                                }
                                ycColor3Key = new Key16(attribValue);
                                break;

                            case t6:
                                // Slot 4 is read straight into its field, like the design keys.
                                if (!node.AttribIteratorValue(out ycColor4Key))
                                    FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case t7:
                                if (!node.AttribIteratorValue(out designColorForYcCalculationOnly1))
                                    FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);

                                break;

                            case t8:
                                if (!node.AttribIteratorValue(out designColorForYcCalculationOnly2))
                                    FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case t9:
                                if (!node.AttribIteratorValue(out designColorForYcCalculationOnly3))
                                    FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);

                                break;


                            case u0:
                                if (!node.AttribIteratorValue(out designColorForYcCalculationOnly4))
                                    FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);

                                break;

                            // u1 to u4 fill YC slots 5 to 8, matching the names Save uses.
                            case u1:
                                if (!node.AttribIteratorValue(out ycColor5Key))
                                    FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case u2:
                                if (!node.AttribIteratorValue(out ycColor6Key))
                                    FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case u3:
                                if (!node.AttribIteratorValue(out ycColor7Key))
                                    FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case u4:
                                if (!node.AttribIteratorValue(out ycColor8Key))
                                    FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                                break;

                            // u5 to u8 fill design slots 5 to 8, again matching Save.
                            case u5:
                                if (!node.AttribIteratorValue(out designColorForYcCalculationOnly5))
                                    FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case u6:
                                if (!node.AttribIteratorValue(out designColorForYcCalculationOnly6))
                                    FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case u7:
                                if (!node.AttribIteratorValue(out designColorForYcCalculationOnly7))
                                    FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                                break;

                            case u8:
                                if (!node.AttribIteratorValue(out designColorForYcCalculationOnly8))
                                    FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                                break;

                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, attributeKind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    // This version has no xmlns case, so every child element other than pb gets a
                    // warning.
                    for (var elementKind = node.ElementIteratorXmlKindFirst(out var xmlElement); (int)elementKind != -1; elementKind = node.ElementIteratorXmlKindNext(xmlElement))
                    {
                        switch (elementKind)
                        {
                            case pb:
                                if (!base.Load(xmlElement))
                                    return false;

                                break;

                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, xmlElement.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    break;

                // Versions other than -1, 1 and 2 are reported as VersionUnsupported, and no
                // fields are read.
                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                    break;
            }
            // Reached after a version-1 or version-2 load in which base.Load did not fail, or
            // after an unsupported version has been reported.
            return true;
        }

        #endregion
    }
}
