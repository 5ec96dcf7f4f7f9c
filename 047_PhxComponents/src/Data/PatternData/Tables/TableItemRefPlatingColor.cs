/*
 * Holds one plating-colour table entry made of eight slots, where each slot has a colour key, a
 * yarn (Ypi) key and weft-yarn flags, plus ikat, presser-foot, automatic-mode and description
 * settings. Most public setters run the same chain: compare with the stored value, call
 * AddTransactionTask with the old and new value, update table-usage bookkeeping for keys, store,
 * mark the parent modified, raise TableItemChanged and publish a TableItemModifyMessage. Process
 * replays these setters for undo and redo, and CopyTo and the index helpers also go through them.
 * Save writes data-set version 6 as short attributes plus a "pb" child for the base data. Load
 * reads versions 1 to 6 straight into the fields, so loading calls no AddTransactionTask, no usage
 * update and no event.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml.Linq;
using Phx.Components.Infrastructure;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables.TableExtensions;

namespace Phx.Components.Data.PatternData.Tables
{
    
    /// <summary>
    /// The eight slots live in separate numbered fields, not arrays. Because of that, every
    /// slot-wise member spells out all eight slots: the index getters, SetColorKey, Reset, the
    /// enumerators, CopyTo, IsEqual, Process, Save and each Load branch. A change to the slot
    /// layout has to be repeated in each of them.
    /// </summary>
    internal class TableItemRefPlatingColor : TableItemRefBase, ITableItemRefPlatingColor
    {
        /// <summary>
        /// Colour keys for slots 1 to 8; slot n is index n-1 in GetColorKey, SetColorKey, Reset and
        /// the pair getters. A key whose Key number is 0 counts as an unused slot: ColorKeys and
        /// the pair enumerators skip it, and Save writes no attribute for it.
        /// </summary>
        private Key16 color1Key;
        private Key16 color2Key;
        private Key16 color3Key;
        private Key16 color4Key;
        private Key16 color5Key;
        private Key16 color6Key;
        private Key16 color7Key;
        private Key16 color8Key;
        /// <summary>
        /// Yarn keys that pair with the colour of the same number; for example GetColorAndYpiKey(2)
        /// returns color3Key together with ypi3Key. Their setters register usage under
        /// TableKind.Ypi, while the colour setters use TableKind.Color.
        /// </summary>
        private Key16 ypi1Key;
        private Key16 ypi2Key;
        private Key16 ypi3Key;
        private Key16 ypi4Key;
        private Key16 ypi5Key;
        private Key16 ypi6Key;
        private Key16 ypi7Key;
        private Key16 ypi8Key;
        /// <summary>
        /// Per-slot weft-yarn flags. The value 0 is what Reset writes, what GetWeftYarnFlags
        /// returns for an index outside 0..7, and the value Save leaves out.
        /// </summary>
        private WeftYarnFlags weftYarnFlags1;
        private WeftYarnFlags weftYarnFlags2;
        private WeftYarnFlags weftYarnFlags3;
        private WeftYarnFlags weftYarnFlags4;
        private WeftYarnFlags weftYarnFlags5;
        private WeftYarnFlags weftYarnFlags6;
        private WeftYarnFlags weftYarnFlags7;
        private WeftYarnFlags weftYarnFlags8;
        /// <summary>
        /// Save writes this as t9 only when it is true, so false is the value a node without t9
        /// leaves in place.
        /// </summary>
        private bool isIkatPlating;
        /// <summary>
        /// Null means no presser-foot choice is stored. Save writes u9 only when a value is
        /// present, and every Load branch that reads it sets it only after the text parses as a
        /// PresserFootTypeKind.
        /// </summary>
        private PresserFootTypeKind? presserFootType;
        /// <summary>
        /// Only the version 4, 5 and 6 Load branches read this flag; Save writes it as m9 and only
        /// when it is true.
        /// </summary>
        private bool isAutomaticPlatingColor;
        /// <summary>
        /// Backing store for the TableItemChanged event; both FireTableItemChangedEvent overloads
        /// end in its FireEvent call with this item as sender.
        /// </summary>
        private readonly WeakEvent tableItemChangedEvent = new WeakEvent();
        /// <summary>
        /// Starts as the empty string, and the Description setter turns null into empty. The
        /// version 6 Load branch writes the field directly and bypasses that mapping.
        /// </summary>
        private string description = string.Empty;

        /// <summary>
        /// modifyParent goes to the base class. When it is null, as PhxCloneIntern passes, every
        /// modifyParent?.SetModified call does nothing and TriggerDesignStatesWatermarks returns
        /// without work.
        /// </summary>
        public TableItemRefPlatingColor(TableRefBase modifyParent) : base(modifyParent)
        {
        }

        #region CopyTo

        #region Public Methoden

        

        /// <summary>
        /// Builds the clone by creating a parentless item and copying into it with withKey set to
        /// true, so base.CopyTo also receives the request to carry the key.
        /// </summary>
        public override ITableItemRefBase PhxCloneIntern()
        {
            // A null parent keeps the clone detached: SetModified calls are skipped and the
            // watermark walk returns at its first check while CopyTo fills the clone.
            TableItemRefPlatingColor newItem = new TableItemRefPlatingColor(null);
            // CopyTo assigns through the clone's public setters. Each value that differs from the
            // fresh item's defaults therefore goes through AddTransactionTask, UpdateTableUsed and
            // the change event on the clone.
            this.CopyTo(newItem, true);
            return newItem;
        }
        /// <summary>
        /// Typed wrapper over PhxCloneIntern; the cast holds because PhxCloneIntern always creates
        /// a TableItemRefPlatingColor.
        /// </summary>
        public ITableItemRefPlatingColor PhxClone()
        {
            return (ITableItemRefPlatingColor)this.PhxCloneIntern();
        }

        #endregion

        #region Internal Methoden



        #endregion

        #endregion

        #region Events

        /// <summary>
        /// Subscribers receive the TableItemRefPlatingColorProperties member of the changed value.
        /// The event is raised only by setters whose value actually changed, and by the
        /// base-property overload of FireTableItemChangedEvent.
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefPlatingColorProperties>> TableItemChanged
        {
            // Subscriptions are kept in tableItemChangedEvent and not in a compiler-generated
            // delegate field.
            add => this.tableItemChangedEvent.Add(value);
            remove => this.tableItemChangedEvent.Remove(value);
        }

        #endregion

        #region Properties

        /// <summary>
        /// TriggerDesignStatesWatermarks checks design states for this item's key under this same
        /// kind.
        /// </summary>
        public override TableKind Kind
        {
            get
            {
                return TableKind.PlatingColor;
            }
        }

        /// <summary>
        /// Beschreibung
        /// </summary>
        public string Description
        {
            get
            {
                return this.description;
            }
            // Null is turned into the empty string before the comparison. As a result, assigning
            // null while the description is already empty changes nothing and raises no event.
            set
            {
                if (value == null) value = string.Empty;
                if (this.description != value)
                {
                    AddTransactionTask(this.description, value, TableItemRefPlatingColorProperties.Description);
                    this.description = value;
                    // The null-conditional call lets parentless items, such as a fresh clone, take
                    // the change without marking any parent.
                    this.modifyParent?.SetModified();
                    // Raised after the store, so handlers that read Description see the new text.
                    // Description changes publish no TableItemModifyMessage.
                    this.FireTableItemChangedEvent(TableItemRefPlatingColorProperties.Description);
                }
            }
        }

        /// <summary>
        /// Matches the eight numbered fields. Valid indices for the index-based getters,
        /// SetColorKey and Reset are 0 to 7; anything else gives an empty result or is ignored.
        /// </summary>
        public int NumberOfColors => 8;

        /// <summary>
        /// Gibt an, ob Plattierungsdaten automatisch aus dem Gewebe ermittelt werden oder manuell eingegeben werden.
        /// </summary>
        public bool IsAutomaticPlatingColor
        {
            get { return this.isAutomaticPlatingColor; }
            // Like Description, this setter publishes no TableItemModifyMessage, so listeners on
            // that message do not hear about a switch between automatic and manual mode.
            set
            {
                if (this.isAutomaticPlatingColor != value)
                {
                    AddTransactionTask(this.isAutomaticPlatingColor, value, TableItemRefPlatingColorProperties.IsAutomaticPlatingColor);
                    // Marks design states of order and test-pattern projects that use this item's
                    // key as a plating-colour table, so their watermarks are refreshed. It depends on
                    // this.Key, not on the new value.
                    TriggerDesignStatesWatermarks();
                    // The flag is stored only after AddTransactionTask and the watermark trigger
                    // have run with the old value still in the field.
                    this.isAutomaticPlatingColor = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefPlatingColorProperties.IsAutomaticPlatingColor);
                }
            }
        }

        /// <summary>
        /// Referenz auf den Schlüssel der 1. Farbe (bzw.  Muster, Dessin, Dekor).
        /// </summary>
        public Key16 Color1Key
        {
            get
            {
                return this.color1Key;
            }
            // Only the Key numbers are compared. Assigning a Key16 whose Key equals the stored one
            // is a no-op, and no undo task, usage update or event follows.
            set
            {
                if (this.color1Key.Key != value.Key)
                {
                    // The old key goes to AddTransactionTask before the assignment, so an undo
                    // through Process can restore it as OldValue.
                    AddTransactionTask(this.color1Key, value, TableItemRefPlatingColorProperties.Color1Key);
                    UpdateTableUsed(this.color1Key, value, TableKind.Color, this);
                    TriggerDesignStatesWatermarks();
                    this.color1Key = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefPlatingColorProperties.Color1Key);
                    // Published last, after the store and the item event, so receivers of the
                    // message read the new key.
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }
        /// <summary>
        /// Referenz auf den Schlüssel der 2. Farbe (bzw.  Muster, Dessin, Dekor).
        /// </summary>
        public Key16 Color2Key
        {
            get
            {
                return this.color2Key;
            }
            // Same chain as Color1Key for slot 2, which is index 1 in GetColorKey, SetColorKey and
            // Reset. Usage is updated under TableKind.Color with the old key still stored.
            set
            {
                if (this.color2Key.Key != value.Key)
                {
                    AddTransactionTask(this.color2Key, value, TableItemRefPlatingColorProperties.Color2Key);
                    UpdateTableUsed(this.color2Key, value, TableKind.Color, this);
                    TriggerDesignStatesWatermarks();
                    this.color2Key = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefPlatingColorProperties.Color2Key);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }
        /// <summary>
        /// Referenz auf den Schlüssel der 3. Farbe (bzw.  Muster, Dessin, Dekor) für die 4-Farben Plattierung.
        /// </summary>
        public Key16 Color3Key
        {
            get
            {
                return this.color3Key;
            }
            // Same chain for slot 3 (index 2). Save writes this key as t3; the version 1 loader
            // fills it from attributes t02 or ycColorKeys2.
            set
            {
                if (this.color3Key.Key != value.Key)
                {
                    AddTransactionTask(this.color3Key, value, TableItemRefPlatingColorProperties.Color3Key);
                    UpdateTableUsed(this.color3Key, value, TableKind.Color, this);
                    TriggerDesignStatesWatermarks();
                    this.color3Key = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefPlatingColorProperties.Color3Key);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }
        /// <summary>
        /// Referenz auf den Schlüssel der 4. Farbe (bzw.  Muster, Dessin, Dekor) für die 4-Farben Plattierung.
        /// </summary>
        public Key16 Color4Key
        {
            get
            {
                return this.color4Key;
            }
            // Same chain for slot 4 (index 3), the last slot the version 1 loader can fill. Save
            // writes it as t4 when its Key is not 0.
            set
            {
                if (this.color4Key.Key != value.Key)
                {
                    AddTransactionTask(this.color4Key, value, TableItemRefPlatingColorProperties.Color4Key);
                    UpdateTableUsed(this.color4Key, value, TableKind.Color, this);
                    TriggerDesignStatesWatermarks();
                    this.color4Key = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefPlatingColorProperties.Color4Key);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }
        /// <summary>
        /// Referenz auf den Schlüssel der 5. Farbe (bzw.  Muster, Dessin, Dekor) für die 8-Farben Plattierung.
        /// </summary>
        public Key16 Color5Key
        {
            get
            {
                return this.color5Key;
            }
            // Same chain for slot 5 (index 4). Save writes it as u1. Version 1 files have no slot
            // 5, so loading one leaves this field unchanged.
            set
            {
                if (this.color5Key.Key != value.Key)
                {
                    AddTransactionTask(this.color5Key, value, TableItemRefPlatingColorProperties.Color5Key);
                    UpdateTableUsed(this.color5Key, value, TableKind.Color, this);
                    TriggerDesignStatesWatermarks();
                    this.color5Key = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefPlatingColorProperties.Color5Key);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }
        /// <summary>
        /// Referenz auf den Schlüssel der 6. Farbe (bzw.  Muster, Dessin, Dekor) für die 8-Farben Plattierung.
        /// </summary>
        public Key16 Color6Key
        {
            get
            {
                return this.color6Key;
            }
            // Same chain for slot 6 (index 5); saved as u2 when the Key is not 0. A change also
            // publishes TableItemModifyMessage after the event.
            set
            {
                if (this.color6Key.Key != value.Key)
                {
                    AddTransactionTask(this.color6Key, value, TableItemRefPlatingColorProperties.Color6Key);
                    UpdateTableUsed(this.color6Key, value, TableKind.Color, this);
                    TriggerDesignStatesWatermarks();
                    this.color6Key = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefPlatingColorProperties.Color6Key);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }
        /// <summary>
        /// Referenz auf den Schlüssel der 7. Farbe (bzw.  Muster, Dessin, Dekor) für die 8-Farben Plattierung.
        /// </summary>
        public Key16 Color7Key
        {
            get
            {
                return this.color7Key;
            }
            // Same chain for slot 7 (index 6); saved as u3. The colour usage update and the
            // watermark trigger run before the store, as in every colour setter.
            set
            {
                if (this.color7Key.Key != value.Key)
                {
                    AddTransactionTask(this.color7Key, value, TableItemRefPlatingColorProperties.Color7Key);
                    UpdateTableUsed(this.color7Key, value, TableKind.Color, this);
                    TriggerDesignStatesWatermarks();
                    this.color7Key = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefPlatingColorProperties.Color7Key);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }
        /// <summary>
        /// Referenz auf den Schlüssel der 8. Farbe (bzw.  Muster, Dessin, Dekor) für die 8-Farben Plattierung.
        /// </summary>
        public Key16 Color8Key
        {
            get
            {
                return this.color8Key;
            }
            // Same chain for slot 8 (index 7), the highest index any index-based method accepts;
            // saved as u4.
            set
            {
                if (this.color8Key.Key != value.Key)
                {
                    AddTransactionTask(this.color8Key, value, TableItemRefPlatingColorProperties.Color8Key);
                    UpdateTableUsed(this.color8Key, value, TableKind.Color, this);
                    TriggerDesignStatesWatermarks();
                    this.color8Key = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefPlatingColorProperties.Color8Key);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }
        /// <summary>
        /// Referenz auf den Schlüssel der 1. Ypi (bzw. Material/Garn/Table) Referenz für die spätere Berechnung.
        /// </summary>
        public Key16 Ypi1Key
        {
            get
            {
                return this.ypi1Key;
            }
            // Compared by Key number like the colour keys. Unlike them, the ypi setters call no
            // watermark trigger; they only update usage under TableKind.Ypi, then store, mark
            // modified, raise the event and publish the message.
            set
            {
                if (this.ypi1Key.Key != value.Key)
                {
                    AddTransactionTask(this.ypi1Key, value, TableItemRefPlatingColorProperties.Ypi1Key);
                    // The old and new yarn keys are passed while ypi1Key still holds the old one;
                    // swapping this call with the assignment would pass the new key twice.
                    UpdateTableUsed(this.ypi1Key, value, TableKind.Ypi, this);
                    this.ypi1Key = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefPlatingColorProperties.Ypi1Key);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        /// <summary>
        /// Referenz auf den Schlüssel der 2. Ypi (bzw. Material/Garn/Table) Referenz für die spätere Berechnung.
        /// </summary>
        public Key16 Ypi2Key
        {
            get
            {
                return this.ypi2Key;
            }
            // Same ypi chain for slot 2 (index 1). GetColorAndYpiKey(1) pairs this key with
            // color2Key.
            set
            {
                if (this.ypi2Key.Key != value.Key)
                {
                    AddTransactionTask(this.ypi2Key, value, TableItemRefPlatingColorProperties.Ypi2Key);
                    UpdateTableUsed(this.ypi2Key, value, TableKind.Ypi, this);
                    this.ypi2Key = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefPlatingColorProperties.Ypi2Key);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        /// <summary>
        /// Referenz auf den Schlüssel der 3. Ypi (bzw. Material/Garn/Table) Referenz für die spätere Berechnung.
        /// </summary>
        public Key16 Ypi3Key
        {
            get
            {
                return this.ypi3Key;
            }
            // Same ypi chain for slot 3 (index 2). Save writes it as t7; the version 1 loader
            // fills it from t12 or ypiKeys2.
            set
            {
                if (this.ypi3Key.Key != value.Key)
                {
                    AddTransactionTask(this.ypi3Key, value, TableItemRefPlatingColorProperties.Ypi3Key);
                    UpdateTableUsed(this.ypi3Key, value, TableKind.Ypi, this);
                    this.ypi3Key = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefPlatingColorProperties.Ypi3Key);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        /// <summary>
        /// Referenz auf den Schlüssel der 4. Ypi (bzw. Material/Garn/Table) Referenz für die spätere Berechnung.
        /// </summary>
        public Key16 Ypi4Key
        {
            get
            {
                return this.ypi4Key;
            }
            // Same ypi chain for slot 4 (index 3), the last yarn slot that version 1 files can
            // carry. Saved as t8.
            set
            {
                if (this.ypi4Key.Key != value.Key)
                {
                    AddTransactionTask(this.ypi4Key, value, TableItemRefPlatingColorProperties.Ypi4Key);
                    UpdateTableUsed(this.ypi4Key, value, TableKind.Ypi, this);
                    this.ypi4Key = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefPlatingColorProperties.Ypi4Key);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        /// <summary>
        /// Referenz auf den Schlüssel der 5. Ypi (bzw. Material/Garn/Table) Referenz für die spätere Berechnung.
        /// </summary>
        public Key16 Ypi5Key
        {
            get
            {
                return this.ypi5Key;
            }
            // Same ypi chain for slot 5 (index 4). Saved as u5; versions 2 and later read it
            // through XmlKind.YpiKey5.
            set
            {
                if (this.ypi5Key.Key != value.Key)
                {
                    AddTransactionTask(this.ypi5Key, value, TableItemRefPlatingColorProperties.Ypi5Key);
                    UpdateTableUsed(this.ypi5Key, value, TableKind.Ypi, this);
                    this.ypi5Key = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefPlatingColorProperties.Ypi5Key);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        /// <summary>
        /// Referenz auf den Schlüssel der 6. Ypi (bzw. Material/Garn/Table) Referenz für die spätere Berechnung.
        /// </summary>
        public Key16 Ypi6Key
        {
            get
            {
                return this.ypi6Key;
            }
            // Same ypi chain for slot 6 (index 5); saved as u6 when its Key is not 0.
            set
            {
                if (this.ypi6Key.Key != value.Key)
                {
                    AddTransactionTask(this.ypi6Key, value, TableItemRefPlatingColorProperties.Ypi6Key);
                    UpdateTableUsed(this.ypi6Key, value, TableKind.Ypi, this);
                    this.ypi6Key = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefPlatingColorProperties.Ypi6Key);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        /// <summary>
        /// Referenz auf den Schlüssel der 7. Ypi (bzw. Material/Garn/Table) Referenz für die spätere Berechnung.
        /// </summary>
        public Key16 Ypi7Key
        {
            get
            {
                return this.ypi7Key;
            }
            // Same ypi chain for slot 7 (index 6); saved as u7. Reset(6) clears it through this
            // setter.
            set
            {
                if (this.ypi7Key.Key != value.Key)
                {
                    AddTransactionTask(this.ypi7Key, value, TableItemRefPlatingColorProperties.Ypi7Key);
                    UpdateTableUsed(this.ypi7Key, value, TableKind.Ypi, this);
                    this.ypi7Key = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefPlatingColorProperties.Ypi7Key);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        /// <summary>
        /// Referenz auf den Schlüssel der 8. Ypi (bzw. Material/Garn/Table) Referenz für die spätere Berechnung.
        /// </summary>
        public Key16 Ypi8Key
        {
            get
            {
                return this.ypi8Key;
            }
            // Same ypi chain for slot 8 (index 7); saved as u8. GetYpiKey(7) returns it.
            set
            {
                if (this.ypi8Key.Key != value.Key)
                {
                    AddTransactionTask(this.ypi8Key, value, TableItemRefPlatingColorProperties.Ypi8Key);
                    UpdateTableUsed(this.ypi8Key, value, TableKind.Ypi, this);
                    this.ypi8Key = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefPlatingColorProperties.Ypi8Key);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        /// <summary>
        /// Maps index 0 to 7 onto ypi1Key to ypi8Key. Any other value, including a negative one,
        /// returns Key16.Empty instead of throwing; for example GetYpiKey(8) gives Empty.
        /// </summary>
        public Key16 GetYpiKey(int index)
        {
            switch (index)
            {
                case 0: return this.ypi1Key;
                case 1: return this.ypi2Key;
                case 2: return this.ypi3Key;
                case 3: return this.ypi4Key;
                case 4: return this.ypi5Key;
                case 5: return this.ypi6Key;
                case 6: return this.ypi7Key;
                case 7: return this.ypi8Key;
                default: return Key16.Empty;
            }
        }

        /// <summary>
        /// Returns the colour and yarn key of one slot as a tuple whose second element is named
        /// Key16. Outside 0..7 both parts are Key16.Empty.
        /// </summary>
        public (Key16 colorKey, Key16 Key16) GetColorAndYpiKey(int index)
        {
            switch (index)
            {
                case 0: return (this.color1Key, this.ypi1Key);
                case 1: return (this.color2Key, this.ypi2Key);
                case 2: return (this.color3Key, this.ypi3Key);
                case 3: return (this.color4Key, this.ypi4Key);
                case 4: return (this.color5Key, this.ypi5Key);
                case 5: return (this.color6Key, this.ypi6Key);
                case 6: return (this.color7Key, this.ypi7Key);
                case 7: return (this.color8Key, this.ypi8Key);
                default: return (Key16.Empty, Key16.Empty);
            }
        }

        /// <summary>
        /// Yields only yarn keys whose Key is not 0, in slot order, so slot positions are lost. For
        /// example, with ypi1 at 0, ypi2 at 5 and ypi3 at 9 it yields 5 then 9. As an iterator, it
        /// reads the fields when enumerated, not when the property is read.
        /// </summary>
        public IEnumerable<Key16> YpiKeys
        {
            get
            {
                if (this.ypi1Key.Key != 0) yield return this.ypi1Key;
                if (this.ypi2Key.Key != 0) yield return this.ypi2Key;
                if (this.ypi3Key.Key != 0) yield return this.ypi3Key;
                if (this.ypi4Key.Key != 0) yield return this.ypi4Key;
                if (this.ypi5Key.Key != 0) yield return this.ypi5Key;
                if (this.ypi6Key.Key != 0) yield return this.ypi6Key;
                if (this.ypi7Key.Key != 0) yield return this.ypi7Key;
                if (this.ypi8Key.Key != 0) yield return this.ypi8Key;

            }
        }

        /// <summary>
        /// Filters on the colour key only. A slot with a colour but no yarn yields a pair whose
        /// yarn Key is 0, and a slot with a yarn but colour 0 is skipped entirely.
        /// </summary>
        public IEnumerable<(Key16 colorKey, Key16 Key16)> GetColorAndYpiKeys()
        {
            if (this.color1Key.Key != 0) yield return (this.color1Key, ypi1Key);
            if (this.color2Key.Key != 0) yield return (this.color2Key, ypi2Key);
            if (this.color3Key.Key != 0) yield return (this.color3Key, ypi3Key);
            if (this.color4Key.Key != 0) yield return (this.color4Key, ypi4Key);
            if (this.color5Key.Key != 0) yield return (this.color5Key, ypi5Key);
            if (this.color6Key.Key != 0) yield return (this.color6Key, ypi6Key);
            if (this.color7Key.Key != 0) yield return (this.color7Key, ypi7Key);
            if (this.color8Key.Key != 0) yield return (this.color8Key, ypi8Key);
        }

        public WeftYarnFlags WeftYarnFlags1
        {
            get
            {
                return this.weftYarnFlags1;
            }
            // Flags are compared as whole enum values. No usage update or watermark call follows,
            // since the flags name no table entry; the change is recorded, stored, marked, raised
            // and published.
            set
            {
                if (this.weftYarnFlags1 != value)
                {
                    // The old flags are recorded first, so an undo in Process can put back
                    // OldValue of type WeftYarnFlags.
                    AddTransactionTask(this.weftYarnFlags1, value, TableItemRefPlatingColorProperties.WeftYarnFlags1);
                    this.weftYarnFlags1 = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefPlatingColorProperties.WeftYarnFlags1);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        public WeftYarnFlags WeftYarnFlags2
        {
            get
            {
                return this.weftYarnFlags2;
            }
            // Same flag chain for slot 2 (index 1). Reset(1) sets this to 0 through this setter.
            set
            {
                if (this.weftYarnFlags2 != value)
                {
                    AddTransactionTask(this.weftYarnFlags2, value, TableItemRefPlatingColorProperties.WeftYarnFlags2);
                    this.weftYarnFlags2 = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefPlatingColorProperties.WeftYarnFlags2);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        public WeftYarnFlags WeftYarnFlags3
        {
            get
            {
                return this.weftYarnFlags3;
            }
            // Same flag chain for slot 3 (index 2). GetColorAndWeftYarnFlags(2) pairs it with
            // color3Key.
            set
            {
                if (this.weftYarnFlags3 != value)
                {
                    AddTransactionTask(this.weftYarnFlags3, value, TableItemRefPlatingColorProperties.WeftYarnFlags3);
                    this.weftYarnFlags3 = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefPlatingColorProperties.WeftYarnFlags3);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        public WeftYarnFlags WeftYarnFlags4
        {
            get
            {
                return this.weftYarnFlags4;
            }
            // Same flag chain for slot 4 (index 3). Save writes it as m4 when it is not 0.
            set
            {
                if (this.weftYarnFlags4 != value)
                {
                    AddTransactionTask(this.weftYarnFlags4, value, TableItemRefPlatingColorProperties.WeftYarnFlags4);
                    this.weftYarnFlags4 = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefPlatingColorProperties.WeftYarnFlags4);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        public WeftYarnFlags WeftYarnFlags5
        {
            get
            {
                return this.weftYarnFlags5;
            }
            // Same flag chain for slot 5 (index 4). Version 1 files carry no flags, so a version 1
            // load leaves all eight unchanged.
            set
            {
                if (this.weftYarnFlags5 != value)
                {
                    AddTransactionTask(this.weftYarnFlags5, value, TableItemRefPlatingColorProperties.WeftYarnFlags5);
                    this.weftYarnFlags5 = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefPlatingColorProperties.WeftYarnFlags5);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        public WeftYarnFlags WeftYarnFlags6
        {
            get
            {
                return this.weftYarnFlags6;
            }
            // Same flag chain for slot 6 (index 5); saved as m6 when not 0.
            set
            {
                if (this.weftYarnFlags6 != value)
                {
                    AddTransactionTask(this.weftYarnFlags6, value, TableItemRefPlatingColorProperties.WeftYarnFlags6);
                    this.weftYarnFlags6 = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefPlatingColorProperties.WeftYarnFlags6);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        public WeftYarnFlags WeftYarnFlags7
        {
            get
            {
                return this.weftYarnFlags7;
            }
            // Same flag chain for slot 7 (index 6); GetWeftYarnFlags(6) returns it.
            set
            {
                if (this.weftYarnFlags7 != value)
                {
                    AddTransactionTask(this.weftYarnFlags7, value, TableItemRefPlatingColorProperties.WeftYarnFlags7);
                    this.weftYarnFlags7 = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefPlatingColorProperties.WeftYarnFlags7);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        public WeftYarnFlags WeftYarnFlags8
        {
            get
            {
                return this.weftYarnFlags8;
            }
            // Same flag chain for slot 8 (index 7); saved as m8 when not 0.
            set
            {
                if (this.weftYarnFlags8 != value)
                {
                    AddTransactionTask(this.weftYarnFlags8, value, TableItemRefPlatingColorProperties.WeftYarnFlags8);
                    this.weftYarnFlags8 = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefPlatingColorProperties.WeftYarnFlags8);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        public bool IsIkatPlating
        {
            get
            {
                return this.isIkatPlating;
            }
            // Records the change, stores it, marks the parent, raises the event and publishes the
            // message; no table usage is involved.
            set
            {
                if (this.isIkatPlating != value)
                {
                    AddTransactionTask(this.isIkatPlating, value, TableItemRefPlatingColorProperties.IsIkatPlating);
                    this.isIkatPlating = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefPlatingColorProperties.IsIkatPlating);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        /// <summary>
        /// Diese Eigenschaft enthält die Information der gewünschten Fußansteuerung bei Betätigung der Sondereinrichtung.
        /// </summary>
        public PresserFootTypeKind? PresserFootType
        {
            get
            {
                return this.presserFootType;
            }
            // Comparison on the nullable value: changing between null and a value counts as a
            // change, and null to null does nothing.
            set
            {
                if (this.presserFootType != value)
                {
                    // The undo task is typed PresserFootTypeKind?, which Process casts back when
                    // it replays this property.
                    AddTransactionTask(this.presserFootType, value, TableItemRefPlatingColorProperties.PresserFootType);
                    this.presserFootType = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefPlatingColorProperties.PresserFootType);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        /// <summary>
        /// Referenz auf den Schlüssel der Farben (bzw.  Muster, Dessin, Dekor).
        /// </summary>
        public IEnumerable<Key16> ColorKeys
        {
            // Yields only colour keys whose Key is not 0, in slot order. A caller that needs slot
            // positions should use GetColorKey or GetColorAndYpiKey instead.
            get
            {
                if (this.color1Key.Key != 0) yield return color1Key;
                if (this.color2Key.Key != 0) yield return color2Key;
                if (this.color3Key.Key != 0) yield return color3Key;
                if (this.color4Key.Key != 0) yield return color4Key;
                if (this.color5Key.Key != 0) yield return color5Key;
                if (this.color6Key.Key != 0) yield return color6Key;
                if (this.color7Key.Key != 0) yield return color7Key;
                if (this.color8Key.Key != 0) yield return color8Key;
            }
        }

        /// <summary>
        /// Read-only counterpart of SetColorKey: index 0 to 7 maps to slots 1 to 8, and any other
        /// index returns Key16.Empty.
        /// </summary>
        public Key16 GetColorKey(int index)
        {
            switch (index)
            {
                case 0: return this.color1Key;
                case 1: return this.color2Key;
                case 2: return this.color3Key;
                case 3: return this.color4Key;
                case 4: return this.color5Key;
                case 5: return this.color6Key;
                case 6: return this.color7Key;
                case 7: return this.color8Key;
                default: return Key16.Empty;
            }
        }

        /// <summary>
        /// Goes through the public ColorNKey setters, so undo recording, usage update, watermark
        /// trigger, event and message all happen as for a direct edit. An index outside 0..7
        /// returns without changing anything.
        /// </summary>
        public void SetColorKey(int index, Key16 colorKey)
        {
            switch (index)
            {
                case 0: this.Color1Key = colorKey; break;
                case 1: this.Color2Key = colorKey; break;
                case 2: this.Color3Key = colorKey; break;
                case 3: this.Color4Key = colorKey; break;
                case 4: this.Color5Key = colorKey; break;
                case 5: this.Color6Key = colorKey; break;
                case 6: this.Color7Key = colorKey; break;
                case 7: this.Color8Key = colorKey; break;
                default: return;
            }
        }

        /// <summary>
        /// Falls index elevant wird die Farbe, Garn Referenz (Ypi) und Garn Flags zurückgesetzt.
        /// </summary>
        public void Reset(int index)
        {
            // Clears one slot through three setter calls, so each field that actually changes gets
            // its own AddTransactionTask, event and message. For example, Reset(2) empties
            // color3Key and ypi3Key and sets weftYarnFlags3 to 0. A field that is already empty
            // stays silent.
            switch (index)
            {
                // The literal 0 converts implicitly to WeftYarnFlags, which is the same value Save
                // treats as not set.
                case 0: this.Color1Key = Key16.Empty; this.Ypi1Key = Key16.Empty; this.WeftYarnFlags1 = 0; return;
                case 1: this.Color2Key = Key16.Empty; this.Ypi2Key = Key16.Empty; this.WeftYarnFlags2 = 0; return;
                case 2: this.Color3Key = Key16.Empty; this.Ypi3Key = Key16.Empty; this.WeftYarnFlags3 = 0; return;
                case 3: this.Color4Key = Key16.Empty; this.Ypi4Key = Key16.Empty; this.WeftYarnFlags4 = 0; return;
                case 4: this.Color5Key = Key16.Empty; this.Ypi5Key = Key16.Empty; this.WeftYarnFlags5 = 0; return;
                case 5: this.Color6Key = Key16.Empty; this.Ypi6Key = Key16.Empty; this.WeftYarnFlags6 = 0; return;
                case 6: this.Color7Key = Key16.Empty; this.Ypi7Key = Key16.Empty; this.WeftYarnFlags7 = 0; return;
                case 7: this.Color8Key = Key16.Empty; this.Ypi8Key = Key16.Empty; this.WeftYarnFlags8 = 0; return;
                // An index outside 0..7 is ignored silently, as in SetColorKey.
                default: return;
            }
        }

        /// <summary>
        /// Pairs each used colour with the flags of the same slot and skips slots whose colour Key
        /// is 0, even when their flags are set.
        /// </summary>
        public IEnumerable<(Key16 colorKey, WeftYarnFlags plattingDepth)> GetColorAndWeftYarnFlags()
        {
            if (this.color1Key.Key != 0) yield return (this.color1Key, weftYarnFlags1);
            if (this.color2Key.Key != 0) yield return (this.color2Key, weftYarnFlags2);
            if (this.color3Key.Key != 0) yield return (this.color3Key, weftYarnFlags3);
            if (this.color4Key.Key != 0) yield return (this.color4Key, weftYarnFlags4);
            if (this.color5Key.Key != 0) yield return (this.color5Key, weftYarnFlags5);
            if (this.color6Key.Key != 0) yield return (this.color6Key, weftYarnFlags6);
            if (this.color7Key.Key != 0) yield return (this.color7Key, weftYarnFlags7);
            if (this.color8Key.Key != 0) yield return (this.color8Key, weftYarnFlags8);
        }

        /// <summary>
        /// Index 0 to 7 maps to the flags of slots 1 to 8; any other index returns 0.
        /// </summary>
        public WeftYarnFlags GetWeftYarnFlags(int index)
        {
            switch (index)
            {
                case 0: return this.weftYarnFlags1;
                case 1: return this.weftYarnFlags2;
                case 2: return this.weftYarnFlags3;
                case 3: return this.weftYarnFlags4;
                case 4: return this.weftYarnFlags5;
                case 5: return this.weftYarnFlags6;
                case 6: return this.weftYarnFlags7;
                case 7: return this.weftYarnFlags8;
                default: return 0;
            }
        }

        /// <summary>
        /// Single-slot form of the enumerator with the same name; outside 0..7 it returns an empty
        /// key with flags 0.
        /// </summary>
        public (Key16 colorKey, WeftYarnFlags plattingDepth) GetColorAndWeftYarnFlags(int index)
        {
            switch (index)
            {
                case 0: return (this.color1Key, this.weftYarnFlags1);
                case 1: return (this.color2Key, this.weftYarnFlags2);
                case 2: return (this.color3Key, this.weftYarnFlags3);
                case 3: return (this.color4Key, this.weftYarnFlags4);
                case 4: return (this.color5Key, this.weftYarnFlags5);
                case 5: return (this.color6Key, this.weftYarnFlags6);
                case 6: return (this.color7Key, this.weftYarnFlags7);
                case 7: return (this.color8Key, this.weftYarnFlags8);
                default: return (Key16.Empty, 0);
            }
        }

        #endregion

       

        /// <summary>
        /// The cast throws InvalidCastException when item is another table-item type. It passes the
        /// caller's withKey through, unlike the overload, whose default is false.
        /// </summary>
        public override void CopyTo(ITableItemRefBase item, bool withKey)
        {
            this.CopyTo((TableItemRefPlatingColor)item, withKey);

        }
        /// <summary>
        /// Base data go first, including the key when withKey is set. Each value then goes through
        /// the target's public setters, so only differing values change. On the target, these calls
        /// run UpdateTableUsed, AddTransactionTask, the watermark trigger for colours and the
        /// change events.
        /// </summary>
        public void CopyTo(TableItemRefPlatingColor target, bool withKey = false)
        {
            base.CopyTo(target, withKey);
            // Colour keys are copied before yarn keys. Each colour setter on the target checks
            // design states against the target's own Key, which base.CopyTo has already set.
            target.Color1Key = this.color1Key;
            target.Color2Key = this.color2Key;
            target.Color3Key = this.color3Key;
            target.Color4Key = this.color4Key;
            target.Color5Key = this.color5Key;
            target.Color6Key = this.color6Key;
            target.Color7Key = this.color7Key;
            target.Color8Key = this.color8Key;
            // Yarn keys are compared by Key number on the target, so a yarn key with a matching
            // number is not reassigned.
            target.Ypi1Key = ypi1Key;
            target.Ypi2Key = ypi2Key;
            target.Ypi3Key = ypi3Key;
            target.Ypi4Key = ypi4Key;
            target.Ypi5Key = ypi5Key;
            target.Ypi6Key = ypi6Key;
            target.Ypi7Key = ypi7Key;
            target.Ypi8Key = ypi8Key;
            // Flags are copied as whole values; a target slot whose flags already match raises no
            // event.
            target.WeftYarnFlags1 = weftYarnFlags1;
            target.WeftYarnFlags2 = weftYarnFlags2;
            target.WeftYarnFlags3 = weftYarnFlags3;
            target.WeftYarnFlags4 = weftYarnFlags4;
            target.WeftYarnFlags5 = weftYarnFlags5;
            target.WeftYarnFlags6 = weftYarnFlags6;
            target.WeftYarnFlags7 = weftYarnFlags7;
            target.WeftYarnFlags8 = weftYarnFlags8;
            // Copied through the setters as well, so the target publishes a TableItemModifyMessage
            // for each that changes.
            target.IsIkatPlating = isIkatPlating;
            target.PresserFootType = presserFootType;
            // The description goes through the target's setter; the source field is never null
            // once it has been set through the setter.
            target.Description = this.description;
            // Goes through IsAutomaticPlatingColor like every other value here.
            target.IsAutomaticPlatingColor = this.isAutomaticPlatingColor;
        }


        /// <summary>
        /// The pattern test fails for null and for other types, which gives false. After that,
        /// fields are compared one by one and the first difference returns false. Keys are compared
        /// by Key number only, and the description is compared through CompareDescriptions.
        /// </summary>
        public override bool IsEqual(ITableItemRefBase other)
        {
            if (!(other is TableItemRefPlatingColor item)) return false;

            if (item.color1Key.Key != color1Key.Key) return false;
            if (item.color2Key.Key != color2Key.Key) return false;
            if (item.color3Key.Key != color3Key.Key) return false;
            if (item.color4Key.Key != color4Key.Key) return false;
            if (item.color5Key.Key != color5Key.Key) return false;
            if (item.color6Key.Key != color6Key.Key) return false;
            if (item.color7Key.Key != color7Key.Key) return false;
            if (item.color8Key.Key != color8Key.Key) return false;
            if (item.ypi1Key.Key != this.ypi1Key.Key) return false;
            if (item.ypi2Key.Key != this.ypi2Key.Key) return false;
            if (item.ypi3Key.Key != this.ypi3Key.Key) return false;
            if (item.ypi4Key.Key != this.ypi4Key.Key) return false;
            if (item.ypi5Key.Key != this.ypi5Key.Key) return false;
            if (item.ypi6Key.Key != this.ypi6Key.Key) return false;
            if (item.ypi7Key.Key != this.ypi7Key.Key) return false;
            if (item.ypi8Key.Key != this.ypi8Key.Key) return false;
            if (item.weftYarnFlags1 != this.weftYarnFlags1) return false;
            if (item.weftYarnFlags2 != this.weftYarnFlags2) return false;
            if (item.weftYarnFlags3 != this.weftYarnFlags3) return false;
            if (item.weftYarnFlags4 != this.weftYarnFlags4) return false;
            if (item.weftYarnFlags5 != this.weftYarnFlags5) return false;
            if (item.weftYarnFlags6 != this.weftYarnFlags6) return false;
            if (item.weftYarnFlags7 != this.weftYarnFlags7) return false;
            if (item.weftYarnFlags8 != this.weftYarnFlags8) return false;
            if (item.isIkatPlating != this.isIkatPlating) return false;
            // The field on the other item is compared with this item's property getter, which
            // returns the same field.
            if (item.isAutomaticPlatingColor != this.IsAutomaticPlatingColor) return false;
            if (item.presserFootType != this.presserFootType) return false;
            // Reached only when all keys, flags, the ikat and automatic flags and the presser foot
            // match; the description decides the result.
            return TableItemCompareExtension.CompareDescriptions(item.Description, this.Description);
        }



        #region Private Methoden



        # endregion

       
        /// <summary>
        /// Translates a base-class property into this class's enum by member name. For example, a
        /// base member named X is raised as this enum's member X. A base member with no same-named
        /// member here makes Enum.Parse throw ArgumentException.
        /// </summary>
        protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property)
        {
            this.FireTableItemChangedEvent((TableItemRefPlatingColorProperties)Enum.Parse(typeof(TableItemRefPlatingColorProperties), property.ToString()));
        }
        /// <summary>
        /// Wraps the property in EventArgs and fires tableItemChangedEvent with this item as
        /// sender.
        /// </summary>
        private void FireTableItemChangedEvent(TableItemRefPlatingColorProperties property)
        {
            this.tableItemChangedEvent.FireEvent(this, new EventArgs<TableItemRefPlatingColorProperties>(property));
        }

        /// <summary>
        /// Called by the colour setters and IsAutomaticPlatingColor before they store the new
        /// value; it reads only this.Key and the parent's project data.
        /// </summary>
        private void TriggerDesignStatesWatermarks()
        {
            // Returns without work when there is no parent or when the parent's Presenter is not
            // PatternProjectData.
            if (this.modifyParent != null && this.modifyParent.Presenter is PatternProject.PatternProjectData data)
            {
                if (false /* data.ProjectKind == PatternProject.PatternProjectKind.OrderBezogen: other version, no such kind here */
                    || false /* data.ProjectKind == PatternProject.PatternProjectKind.TestMusterProject: other version, no such kind here */)
                {
                    // A null PatternCollection ends the walk without touching any order.
                    if (data.PatternCollection != null)
                    {
                        // Visits every single pattern of every order in the collection.
                        foreach (Pattern.OrderData item in data.PatternCollection.Orders)
                        {
                            foreach (Pattern.SinglePatternData pattern in item.SinglePatterns)
                            {
                                // Only patterns that use this item's key as a plating-colour table are
                                // marked; other single patterns keep their design state.
                                if (pattern.DesignState.UsedInformation.IsTableKeyUsed(TableKind.PlatingColor, this.Key))
                                {
                                    // Marks only the design state of the matching pattern; the
                                    // pattern itself and other patterns are left as they are.
                                    pattern.DesignState.SetModified();
                                }
                            }
                        }
                    }
                }

            }
        }
        #region IDataContract 

        
        /// <summary>
        /// base.Process runs first and handles base-class properties. This method then acts only
        /// when the task's property is a TableItemRefPlatingColorProperties member. Undo applies
        /// OldValue and any other process type applies NewValue, always through the public setters,
        /// so usage, events and messages follow as for an edit.
        /// </summary>
        public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
           

            base.Process(dataTaskRef, processType);
            var property = dataTaskRef.Property;

            if (property is TableItemRefPlatingColorProperties)
            {
                // Each case casts the task to IDataTaskRef of the type the matching setter
                // recorded; a task of another type makes the cast throw InvalidCastException.
                switch ((TableItemRefPlatingColorProperties)property)
                {



                    case TableItemRefPlatingColorProperties.IsAutomaticPlatingColor:
                        // Bool task: undo puts back the old mode, redo the new one, both through
                        // the setter with its watermark trigger.
                        this.IsAutomaticPlatingColor = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefPlatingColorProperties.Description:
                        // Both old and new text were already normalised by the setter when
                        // recorded, so neither is null here unless the task was built elsewhere.
                        this.Description = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefPlatingColorProperties.Color1Key:
                        // Example: for a task with old key 3 and new key 7, undo sets Color1Key
                        // back to 3 and redo sets it to 7. The setter skips the work when the Key
                        // numbers already match.
                        this.Color1Key = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefPlatingColorProperties.Color2Key:
                        // Replays slot 2's colour through Color2Key, so its usage bookkeeping
                        // moves back or forward together with the value.
                        this.Color2Key = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefPlatingColorProperties.Color3Key:
                        // Replays slot 3's colour; the setter's watermark trigger runs on both
                        // undo and redo.
                        this.Color3Key = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefPlatingColorProperties.Color4Key:
                        // Replays slot 4's colour with the same Key16 task type.
                        this.Color4Key = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefPlatingColorProperties.Color5Key:
                        // Replays slot 5's colour; it also publishes a TableItemModifyMessage when
                        // the key changes.
                        this.Color5Key = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefPlatingColorProperties.Color6Key:
                        // Replays slot 6's colour through its setter.
                        this.Color6Key = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefPlatingColorProperties.Color7Key:
                        // Replays slot 7's colour through its setter.
                        this.Color7Key = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefPlatingColorProperties.Color8Key:
                        // Replays slot 8's colour through its setter.
                        this.Color8Key = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefPlatingColorProperties.Ypi1Key:
                        // Yarn keys use the same Key16 task type as colours; the setter moves
                        // usage under TableKind.Ypi.
                        this.Ypi1Key = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefPlatingColorProperties.Ypi2Key:
                        // Replays slot 2's yarn key.
                        this.Ypi2Key = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefPlatingColorProperties.Ypi3Key:
                        // Replays slot 3's yarn key.
                        this.Ypi3Key = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefPlatingColorProperties.Ypi4Key:
                        // Replays slot 4's yarn key.
                        this.Ypi4Key = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefPlatingColorProperties.Ypi5Key:
                        // Replays slot 5's yarn key.
                        this.Ypi5Key = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefPlatingColorProperties.Ypi6Key:
                        // Replays slot 6's yarn key.
                        this.Ypi6Key = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefPlatingColorProperties.Ypi7Key:
                        // Replays slot 7's yarn key.
                        this.Ypi7Key = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefPlatingColorProperties.Ypi8Key:
                        // Replays slot 8's yarn key.
                        this.Ypi8Key = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefPlatingColorProperties.WeftYarnFlags1:
                        // Flag tasks carry WeftYarnFlags values; undo restores the whole previous
                        // value, not single bits.
                        this.WeftYarnFlags1 = processType == ProcessType.Undo ? ((IDataTaskRef<WeftYarnFlags>)dataTaskRef).OldValue : ((IDataTaskRef<WeftYarnFlags>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefPlatingColorProperties.WeftYarnFlags2:
                        // Replays slot 2's flags.
                        this.WeftYarnFlags2 = processType == ProcessType.Undo ? ((IDataTaskRef<WeftYarnFlags>)dataTaskRef).OldValue : ((IDataTaskRef<WeftYarnFlags>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefPlatingColorProperties.WeftYarnFlags3:
                        // Replays slot 3's flags.
                        this.WeftYarnFlags3 = processType == ProcessType.Undo ? ((IDataTaskRef<WeftYarnFlags>)dataTaskRef).OldValue : ((IDataTaskRef<WeftYarnFlags>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefPlatingColorProperties.WeftYarnFlags4:
                        // Replays slot 4's flags.
                        this.WeftYarnFlags4 = processType == ProcessType.Undo ? ((IDataTaskRef<WeftYarnFlags>)dataTaskRef).OldValue : ((IDataTaskRef<WeftYarnFlags>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefPlatingColorProperties.WeftYarnFlags5:
                        // Replays slot 5's flags.
                        this.WeftYarnFlags5 = processType == ProcessType.Undo ? ((IDataTaskRef<WeftYarnFlags>)dataTaskRef).OldValue : ((IDataTaskRef<WeftYarnFlags>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefPlatingColorProperties.WeftYarnFlags6:
                        // Replays slot 6's flags.
                        this.WeftYarnFlags6 = processType == ProcessType.Undo ? ((IDataTaskRef<WeftYarnFlags>)dataTaskRef).OldValue : ((IDataTaskRef<WeftYarnFlags>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefPlatingColorProperties.WeftYarnFlags7:
                        // Replays slot 7's flags.
                        this.WeftYarnFlags7 = processType == ProcessType.Undo ? ((IDataTaskRef<WeftYarnFlags>)dataTaskRef).OldValue : ((IDataTaskRef<WeftYarnFlags>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefPlatingColorProperties.WeftYarnFlags8:
                        // Replays slot 8's flags.
                        this.WeftYarnFlags8 = processType == ProcessType.Undo ? ((IDataTaskRef<WeftYarnFlags>)dataTaskRef).OldValue : ((IDataTaskRef<WeftYarnFlags>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefPlatingColorProperties.IsIkatPlating:
                        // Bool task, like IsAutomaticPlatingColor.
                        this.IsIkatPlating = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefPlatingColorProperties.PresserFootType:
                        // Nullable task, so undoing the first choice restores null, meaning no
                        // presser-foot setting.
                        this.PresserFootType = processType == ProcessType.Undo ? ((IDataTaskRef<PresserFootTypeKind?>)dataTaskRef).OldValue : ((IDataTaskRef<PresserFootTypeKind?>)dataTaskRef).NewValue;
                        break;
                    default:
                        // Any member of this enum without a case throws, so each new recorded
                        // property needs its own case here.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
        /// <summary>
        /// The storage schema decides which data-set version is written. A result of -1 means this
        /// item is not stored and null is returned. Only version 6 can be written; any other number
        /// throws VersionNotFoundException, whose message gives the type name and the number.
        /// </summary>
        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            int modelSchemeData = schema[StorageDataIdentifier.dataset239 /* TableItemRefPlatingColor: chosen, the first free data set after the plating yarn carrier's 237 */];
            if (modelSchemeData == -1) return null;

            switch (modelSchemeData)
            {
                case 6:
                {
                        {
                            // Key and flag attributes appear only for values that are set; a
                            // missing attribute leaves Load's field unchanged. Colours 1 to 4 are
                            // t1 to t4 and are written as int.
                            if (color1Key.Key != 0) targetNode.SetAttributeValue("t1", (int)color1Key.Key);
                            if (color2Key.Key != 0) targetNode.SetAttributeValue("t2", (int)color2Key.Key);
                            if (color3Key.Key != 0) targetNode.SetAttributeValue("t3", (int)color3Key.Key);
                            if (color4Key.Key != 0) targetNode.SetAttributeValue("t4", (int)color4Key.Key);

                            // Yarn keys 1 to 4 are t5 to t8, and t9 holds the ikat flag only when
                            // it is true.
                            if (ypi1Key.Key != 0) targetNode.SetAttributeValue("t5", (int)ypi1Key.Key);
                            if (ypi2Key.Key != 0) targetNode.SetAttributeValue("t6", (int)ypi2Key.Key);
                            if (ypi3Key.Key != 0) targetNode.SetAttributeValue("t7", (int)ypi3Key.Key);
                            if (ypi4Key.Key != 0) targetNode.SetAttributeValue("t8", (int)ypi4Key.Key);
                            if (this.isIkatPlating) targetNode.SetAttributeValue("t9", this.isIkatPlating);

                            // Colours 5 to 8 are u1 to u4 and yarn keys 5 to 8 are u5 to u8, each
                            // written only when its Key is not 0.
                            if (color5Key.Key != 0) targetNode.SetAttributeValue("u1", (int)color5Key.Key);
                            if (color6Key.Key != 0) targetNode.SetAttributeValue("u2", (int)color6Key.Key);
                            if (color7Key.Key != 0) targetNode.SetAttributeValue("u3", (int)color7Key.Key);
                            if (color8Key.Key != 0) targetNode.SetAttributeValue("u4", (int)color8Key.Key);
                            if (ypi5Key.Key != 0) targetNode.SetAttributeValue("u5", (int)ypi5Key.Key);
                            if (ypi6Key.Key != 0) targetNode.SetAttributeValue("u6", (int)ypi6Key.Key);
                            if (ypi7Key.Key != 0) targetNode.SetAttributeValue("u7", (int)ypi7Key.Key);
                            if (ypi8Key.Key != 0) targetNode.SetAttributeValue("u8", (int)ypi8Key.Key);

                            // The nullable is written only when it holds a value, as the enum
                            // value.
                            if (this.presserFootType.HasValue) targetNode.SetAttributeValue("u9", this.presserFootType);

                            // Flags of slots 1 to 8 are m1 to m8, written only when not 0; m9
                            // records automatic mode only when it is true.
                            if (weftYarnFlags1 != 0) targetNode.SetAttributeValue("m1", this.weftYarnFlags1);
                            if (weftYarnFlags2 != 0) targetNode.SetAttributeValue("m2", this.weftYarnFlags2);
                            if (weftYarnFlags3 != 0) targetNode.SetAttributeValue("m3", this.weftYarnFlags3);
                            if (weftYarnFlags4 != 0) targetNode.SetAttributeValue("m4", this.weftYarnFlags4);

                            if (weftYarnFlags5 != 0) targetNode.SetAttributeValue("m5", this.weftYarnFlags5);
                            if (weftYarnFlags6 != 0) targetNode.SetAttributeValue("m6", this.weftYarnFlags6);
                            if (weftYarnFlags7 != 0) targetNode.SetAttributeValue("m7", this.weftYarnFlags7);
                            if (weftYarnFlags8 != 0) targetNode.SetAttributeValue("m8", this.weftYarnFlags8);
                            if (this.isAutomaticPlatingColor) targetNode.SetAttributeValue("m9", this.isAutomaticPlatingColor);

                            // An empty description is left out, and Load then keeps the field's
                            // current value.
                            if (!string.IsNullOrEmpty(this.description)) targetNode.SetAttributeValue("q1", this.description);


                            // Base-class data go into a child element "pb", which Load hands back
                            // to base.Load.
                            targetNode.Add(base.Save(schema, new YElement("pb")));
                            if (targetNode.HasAttributes || targetNode.HasElements) targetNode.SetAttributeValue("v", modelSchemeData);
                        }
                        break;
                }
                default:
                    throw new VersionNotFoundException(GetType().FullName + ": " + modelSchemeData);
            }
            // Once v has been added, the node always has an attribute, so any stored content makes
            // the result non-null.
            return targetNode.HasAttributes ? targetNode : null;
        }
        /// <summary>
        /// Dispatches on the node's version attribute. A missing version (-1) reports WrongNode and
        /// returns false. Fields are set directly, not through setters, so no undo task, usage
        /// update, event or SetModified happens. Values absent from the node keep what the item
        /// already held.
        /// </summary>
        public override bool Load(YElement node)
        {
            int version = node.VersionAttribute();

            switch (version)
            {
                case -1:
                {
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                }
                case 1:
                {
                    // Version 1 matches attribute names by prefix and carries only four colour and
                    // four yarn slots.
                    for (bool attribResult = node.AttribIteratorFirst(); attribResult; attribResult = node.AttribIteratorNext())
                    {
                        // Substring(2) takes the rest of the name as the slot index; for example
                        // "t02" gives 2, which fills color3Key. An index above 3 is ignored. A
                        // suffix that is not a number makes int.Parse throw FormatException.
                        if (node.AttribIteratorName.StartsWith("t0"))
                        {
                            // A value that cannot be read as Key16 is reported as InvalidValue,
                            // and continue skips to the next attribute.
                            if (!node.AttribIteratorValue(out Key16 colorKey))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                continue;
                            }
                            int index = int.Parse(node.AttribIteratorName.Substring(2));
                            switch (index)
                            {
                                case 0: color1Key = colorKey; break;
                                case 1: color2Key = colorKey; break;
                                case 2: color3Key = colorKey; break;
                                case 3: color4Key = colorKey; break;
                                default: break;
                            }
                        }
                        else if (node.AttribIteratorName.StartsWith("ycColorKeys"))
                        {
                            if (!node.AttribIteratorValue(out Key16 colorKey))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                continue;
                            }
                            // The index follows the full prefix; for example "ycColorKeys1" gives
                            // 1 and fills color2Key.
                            int index = int.Parse(node.AttribIteratorName.Substring("ycColorKeys".Length));
                            switch (index)
                            {
                                case 0: color1Key = colorKey; break;
                                case 1: color2Key = colorKey; break;
                                case 2: color3Key = colorKey; break;
                                case 3: color4Key = colorKey; break;
                                default: break;
                            }
                        }
                        else if (node.AttribIteratorName.StartsWith("t1"))
                        {
                            if (!node.AttribIteratorValue(out Key16 ypiKey))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                continue;
                            }
                            int index = int.Parse(node.AttribIteratorName.Substring(2));
                            switch (index)
                            {
                                case 0: ypi1Key = ypiKey; break;
                                case 1: ypi2Key = ypiKey; break;
                                case 2: ypi3Key = ypiKey; break;
                                case 3: ypi4Key = ypiKey; break;
                                default: break;
                            }
                        }
                        else if (node.AttribIteratorName.StartsWith("ypiKeys"))
                        {
                            if (!node.AttribIteratorValue(out Key16 ypiKey))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                continue;
                            }
                            // Same indexing as ycColorKeys, but it fills the yarn slots; for
                            // example "ypiKeys0" fills ypi1Key.
                            int index = int.Parse(node.AttribIteratorName.Substring("ypiKeys".Length));
                            switch (index)
                            {
                                case 0: ypi1Key = ypiKey; break;
                                case 1: ypi2Key = ypiKey; break;
                                case 2: ypi3Key = ypiKey; break;
                                case 3: ypi4Key = ypiKey; break;
                                default: break;
                            }
                        }
                    }
                    // In version 1 the key sits in a child "b" as attribute t0 and is assigned
                    // through the Key property. Any other child is reported as ignored.
                    foreach (YElement element in node.Elements())
                    {
                        if (element.Name.LocalName == "b")
                        {
                            for (bool loopResult = element.AttribIteratorFirst(); loopResult; loopResult = element.AttribIteratorNext())
                            {
                                if (element.AttribIteratorName == "t0")
                                {
                                    // The error is reported under the parent node's name, with the
                                    // child's attribute name.
                                    if (!element.AttribIteratorValue(out Key16 tableItemRefKey)) FileReportWriter.AddError(node.Name.LocalName, element.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                    else Key = tableItemRefKey;
                                }
                            }
                        }
                        else
                        {
                            FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
                        }
                    }
                    break;
                }
                // Versions 2 and 3 dispatch attributes by XmlKind; the loop ends when the kind,
                // read as an int, is -1. Automatic mode and description are not read here, so
                // those kinds fall to the ignored-value warning.
                case 2 or 3:
                {
                    for (XmlKind kind = node.AttribIteratorXmlKindFirst(); (int)kind != -1; kind = node.AttribIteratorXmlKindNext())
                    {
                        switch (kind)
                        {
                            case XmlKind.Version:
                            {
                                break;
                            }
                            case XmlKind.ColorKey1:
                            {
                                // The value is read straight into the field; a failed read is
                                // reported, and the loop goes on with the next attribute.
                                if (!node.AttribIteratorValue(out this.color1Key)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.ColorKey2:
                            {
                                if (!node.AttribIteratorValue(out this.color2Key)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.ColorKey3:
                            {
                                if (!node.AttribIteratorValue(out this.color3Key)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.ColorKey4:
                            {
                                if (!node.AttribIteratorValue(out this.color4Key)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.YpiKey1:
                            {
                                if (!node.AttribIteratorValue(out this.ypi1Key)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.YpiKey2:
                            {
                                if (!node.AttribIteratorValue(out this.ypi2Key)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.YpiKey3:
                            {
                                if (!node.AttribIteratorValue(out this.ypi3Key)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.YpiKey4:
                            {
                                if (!node.AttribIteratorValue(out this.ypi4Key)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.IsIkatPlating:
                            {
                                if (!node.AttribIteratorValue(out this.isIkatPlating)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.ColorKey5:
                            {
                                if (!node.AttribIteratorValue(out this.color5Key)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.ColorKey6:
                            {
                                if (!node.AttribIteratorValue(out this.color6Key)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.ColorKey7:
                            {
                                if (!node.AttribIteratorValue(out this.color7Key)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.ColorKey8:
                            {
                                if (!node.AttribIteratorValue(out this.color8Key)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.YpiKey5:
                            {
                                if (!node.AttribIteratorValue(out this.ypi5Key)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.YpiKey6:
                            {
                                if (!node.AttribIteratorValue(out this.ypi6Key)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.YpiKey7:
                            {
                                if (!node.AttribIteratorValue(out this.ypi7Key)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.YpiKey8:
                            {
                                if (!node.AttribIteratorValue(out this.ypi8Key)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.PresserFootType:
                            {
                                // presserFootType is assigned only when both the read and the
                                // parse succeed. A bad value leaves the previous choice.
                                // Enum.TryParse also accepts numeric text.
                                if (!node.AttribIteratorValue(out string value) || !Enum.TryParse(value, out PresserFootTypeKind presserFootType))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else this.presserFootType = presserFootType;
                                break;
                            }
                            case XmlKind.WeftYarnFlags1:
                            {
                                // The flags field itself is the out target of Enum.TryParse, which
                                // writes 0 when parsing fails. An unparsable value therefore
                                // clears the slot's flags as well as being reported. A failed
                                // attribute read does not call TryParse and leaves the field as it
                                // was.
                                if (!node.AttribIteratorValue(out string value) || !Enum.TryParse(value, out this.weftYarnFlags1))
                                {
                                    // Only in versions 2 and 3 is this literal value accepted and
                                    // mapped to IsChunkingRight instead of being reported as an
                                    // error.
                                    // if (value == "QIxrovel") this.weftYarnFlags1 = WeftYarnFlags.IsChunkingRight; (other version: WeftYarnFlags holds no IsChunkingRight)
                                    /* else */ FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            }
                            case XmlKind.WeftYarnFlags2:
                            {
                                if (!node.AttribIteratorValue(out string value) || !Enum.TryParse(value, out this.weftYarnFlags2))
                                {
                                    // if (value == "QIxrovel") this.weftYarnFlags2 = WeftYarnFlags.IsChunkingRight; (other version: WeftYarnFlags holds no IsChunkingRight)
                                    /* else */ FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            }
                            case XmlKind.WeftYarnFlags3:
                            {
                                if (!node.AttribIteratorValue(out string value) || !Enum.TryParse(value, out this.weftYarnFlags3))
                                {
                                    // if (value == "QIxrovel") this.weftYarnFlags3 = WeftYarnFlags.IsChunkingRight; (other version: WeftYarnFlags holds no IsChunkingRight)
                                    /* else */ FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            }
                            case XmlKind.WeftYarnFlags4:
                            {
                                if (!node.AttribIteratorValue(out string value) || !Enum.TryParse(value, out this.weftYarnFlags4))
                                {
                                    // if (value == "QIxrovel") this.weftYarnFlags4 = WeftYarnFlags.IsChunkingRight; (other version: WeftYarnFlags holds no IsChunkingRight)
                                    /* else */ FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            }
                            case XmlKind.WeftYarnFlags5:
                            {
                                if (!node.AttribIteratorValue(out string value) || !Enum.TryParse(value, out this.weftYarnFlags5))
                                {
                                    // if (value == "QIxrovel") this.weftYarnFlags5 = WeftYarnFlags.IsChunkingRight; (other version: WeftYarnFlags holds no IsChunkingRight)
                                    /* else */ FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            }
                            case XmlKind.WeftYarnFlags6:
                            {
                                if (!node.AttribIteratorValue(out string value) || !Enum.TryParse(value, out this.weftYarnFlags6))
                                {
                                    // if (value == "QIxrovel") this.weftYarnFlags6 = WeftYarnFlags.IsChunkingRight; (other version: WeftYarnFlags holds no IsChunkingRight)
                                    /* else */ FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            }
                            case XmlKind.WeftYarnFlags7:
                            {
                                if (!node.AttribIteratorValue(out string value) || !Enum.TryParse(value, out this.weftYarnFlags7))
                                {
                                    // if (value == "QIxrovel") this.weftYarnFlags7 = WeftYarnFlags.IsChunkingRight; (other version: WeftYarnFlags holds no IsChunkingRight)
                                    /* else */ FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            }
                            case XmlKind.WeftYarnFlags8:
                            {
                                if (!node.AttribIteratorValue(out string value) || !Enum.TryParse(value, out this.weftYarnFlags8))
                                {
                                    // if (value == "QIxrovel") this.weftYarnFlags8 = WeftYarnFlags.IsChunkingRight; (other version: WeftYarnFlags holds no IsChunkingRight)
                                    /* else */ FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            }
                            default: FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored); break;
                        }
                    }
                    // Child elements are dispatched by XmlKind. pb goes to base.Load, and any
                    // other child gets a warning.
                    XmlKind element = node.ElementIteratorXmlKindFirst(out YElement elementIteratorResult);
                    while ((int)element != -1)
                    {
                        switch (element)
                        {
                            case XmlKind.pb:
                            {
                                // A base failure returns false at once; attributes already read
                                // stay in the fields.
                                if (!base.Load(elementIteratorResult)) return false;
                                break;
                            }
                            default:
                            {
                                FileReportWriter.AddWarning(node.Name.LocalName, elementIteratorResult.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                            }
                        }
                        element = node.ElementIteratorXmlKindNext(elementIteratorResult);
                    }
                    break;
                }
                // Versions 4 and 5 read the same attributes as 2 and 3 plus automatic mode; a
                // description attribute here only draws the ignored warning.
                case 4 or 5:
                {
                    for (XmlKind kind = node.AttribIteratorXmlKindFirst(); (int)kind != -1; kind = node.AttribIteratorXmlKindNext())
                    {
                        switch (kind)
                        {
                            case XmlKind.Version:
                            {
                                break;
                            }
                            case XmlKind.ColorKey1:
                            {
                                if (!node.AttribIteratorValue(out this.color1Key)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.ColorKey2:
                            {
                                if (!node.AttribIteratorValue(out this.color2Key)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.ColorKey3:
                            {
                                if (!node.AttribIteratorValue(out this.color3Key)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.ColorKey4:
                            {
                                if (!node.AttribIteratorValue(out this.color4Key)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.YpiKey1:
                            {
                                if (!node.AttribIteratorValue(out this.ypi1Key)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.YpiKey2:
                            {
                                if (!node.AttribIteratorValue(out this.ypi2Key)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.YpiKey3:
                            {
                                if (!node.AttribIteratorValue(out this.ypi3Key)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.YpiKey4:
                            {
                                if (!node.AttribIteratorValue(out this.ypi4Key)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.IsIkatPlating:
                            {
                                if (!node.AttribIteratorValue(out this.isIkatPlating)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.ColorKey5:
                            {
                                if (!node.AttribIteratorValue(out this.color5Key)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.ColorKey6:
                            {
                                if (!node.AttribIteratorValue(out this.color6Key)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.ColorKey7:
                            {
                                if (!node.AttribIteratorValue(out this.color7Key)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.ColorKey8:
                            {
                                if (!node.AttribIteratorValue(out this.color8Key)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.YpiKey5:
                            {
                                if (!node.AttribIteratorValue(out this.ypi5Key)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.YpiKey6:
                            {
                                if (!node.AttribIteratorValue(out this.ypi6Key)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.YpiKey7:
                            {
                                if (!node.AttribIteratorValue(out this.ypi7Key)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.YpiKey8:
                            {
                                if (!node.AttribIteratorValue(out this.ypi8Key)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.PresserFootType:
                            {
                                if (!node.AttribIteratorValue(out string value) || !Enum.TryParse(value, out PresserFootTypeKind presserFootType))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else this.presserFootType = presserFootType;
                                break;
                            }
                            case XmlKind.WeftYarnFlags1:
                            {
                                // Same parse rule as in versions 2 and 3: on failure TryParse
                                // leaves the slot's flags at 0 and an error is reported.
                                if (!node.AttribIteratorValue(out string value) || !Enum.TryParse(value, out this.weftYarnFlags1))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            }
                            case XmlKind.WeftYarnFlags2:
                            {
                                if (!node.AttribIteratorValue(out string value) || !Enum.TryParse(value, out this.weftYarnFlags2))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            }
                            case XmlKind.WeftYarnFlags3:
                            {
                                if (!node.AttribIteratorValue(out string value) || !Enum.TryParse(value, out this.weftYarnFlags3))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            }
                            case XmlKind.WeftYarnFlags4:
                            {
                                if (!node.AttribIteratorValue(out string value) || !Enum.TryParse(value, out this.weftYarnFlags4))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            }
                            case XmlKind.WeftYarnFlags5:
                            {
                                if (!node.AttribIteratorValue(out string value) || !Enum.TryParse(value, out this.weftYarnFlags5))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            }
                            case XmlKind.WeftYarnFlags6:
                            {
                                if (!node.AttribIteratorValue(out string value) || !Enum.TryParse(value, out this.weftYarnFlags6))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            }
                            case XmlKind.WeftYarnFlags7:
                            {
                                if (!node.AttribIteratorValue(out string value) || !Enum.TryParse(value, out this.weftYarnFlags7))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            }
                            case XmlKind.WeftYarnFlags8:
                            {
                                if (!node.AttribIteratorValue(out string value) || !Enum.TryParse(value, out this.weftYarnFlags8))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            }
                            case XmlKind.IsAutomaticPlatingColor:
                            {
                                // Read directly into the field, so the watermark trigger in the
                                // setter does not run during loading.
                                if (!node.AttribIteratorValue(out this.isAutomaticPlatingColor)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            default: FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored); break;
                        }
                    }

                    XmlKind element = node.ElementIteratorXmlKindFirst(out YElement elementIteratorResult);
                    while ((int)element != -1)
                    {
                        switch (element)
                        {
                            case XmlKind.pb:
                            {
                                if (!base.Load(elementIteratorResult)) return false;
                                break;
                            }
                            default:
                            {
                                FileReportWriter.AddWarning(node.Name.LocalName, elementIteratorResult.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                            }
                        }
                        element = node.ElementIteratorXmlKindNext(elementIteratorResult);
                    }
                    break;
                }
                // Version 6 is the layout Save writes: everything from version 4 and 5 plus the
                // description.
                case 6:
                {
                    for (XmlKind kind = node.AttribIteratorXmlKindFirst(); (int)kind != -1; kind = node.AttribIteratorXmlKindNext())
                    {
                        switch (kind)
                        {
                            case XmlKind.Version:
                            {
                                break;
                            }
                            case XmlKind.ColorKey1:
                            {
                                if (!node.AttribIteratorValue(out this.color1Key)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.ColorKey2:
                            {
                                if (!node.AttribIteratorValue(out this.color2Key)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.ColorKey3:
                            {
                                if (!node.AttribIteratorValue(out this.color3Key)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.ColorKey4:
                            {
                                if (!node.AttribIteratorValue(out this.color4Key)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.YpiKey1:
                            {
                                if (!node.AttribIteratorValue(out this.ypi1Key)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.YpiKey2:
                            {
                                if (!node.AttribIteratorValue(out this.ypi2Key)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.YpiKey3:
                            {
                                if (!node.AttribIteratorValue(out this.ypi3Key)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.YpiKey4:
                            {
                                if (!node.AttribIteratorValue(out this.ypi4Key)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.IsIkatPlating:
                            {
                                if (!node.AttribIteratorValue(out this.isIkatPlating)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.ColorKey5:
                            {
                                if (!node.AttribIteratorValue(out this.color5Key)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.ColorKey6:
                            {
                                if (!node.AttribIteratorValue(out this.color6Key)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.ColorKey7:
                            {
                                if (!node.AttribIteratorValue(out this.color7Key)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.ColorKey8:
                            {
                                if (!node.AttribIteratorValue(out this.color8Key)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.YpiKey5:
                            {
                                if (!node.AttribIteratorValue(out this.ypi5Key)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.YpiKey6:
                            {
                                if (!node.AttribIteratorValue(out this.ypi6Key)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.YpiKey7:
                            {
                                if (!node.AttribIteratorValue(out this.ypi7Key)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.YpiKey8:
                            {
                                if (!node.AttribIteratorValue(out this.ypi8Key)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.PresserFootType:
                            {
                                if (!node.AttribIteratorValue(out string value) || !Enum.TryParse(value, out PresserFootTypeKind presserFootType))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                else this.presserFootType = presserFootType;
                                break;
                            }
                            case XmlKind.WeftYarnFlags1:
                            {
                                if (!node.AttribIteratorValue(out string value) || !Enum.TryParse(value, out this.weftYarnFlags1))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            }
                            case XmlKind.WeftYarnFlags2:
                            {
                                if (!node.AttribIteratorValue(out string value) || !Enum.TryParse(value, out this.weftYarnFlags2))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            }
                            case XmlKind.WeftYarnFlags3:
                            {
                                if (!node.AttribIteratorValue(out string value) || !Enum.TryParse(value, out this.weftYarnFlags3))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            }
                            case XmlKind.WeftYarnFlags4:
                            {
                                if (!node.AttribIteratorValue(out string value) || !Enum.TryParse(value, out this.weftYarnFlags4))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            }
                            case XmlKind.WeftYarnFlags5:
                            {
                                if (!node.AttribIteratorValue(out string value) || !Enum.TryParse(value, out this.weftYarnFlags5))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            }
                            case XmlKind.WeftYarnFlags6:
                            {
                                if (!node.AttribIteratorValue(out string value) || !Enum.TryParse(value, out this.weftYarnFlags6))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            }
                            case XmlKind.WeftYarnFlags7:
                            {
                                if (!node.AttribIteratorValue(out string value) || !Enum.TryParse(value, out this.weftYarnFlags7))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            }
                            case XmlKind.WeftYarnFlags8:
                            {
                                if (!node.AttribIteratorValue(out string value) || !Enum.TryParse(value, out this.weftYarnFlags8))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            }
                            case XmlKind.IsAutomaticPlatingColor:
                            {
                                if (!node.AttribIteratorValue(out this.isAutomaticPlatingColor)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            case XmlKind.Description:
                            {
                                // Written directly into the field, which bypasses the setter's
                                // mapping of null to empty.
                                if (!node.AttribIteratorValue(out this.description)) FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                break;
                            }
                            default: FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored); break;
                        }
                    }

                    XmlKind element = node.ElementIteratorXmlKindFirst(out YElement elementIteratorResult);
                    while ((int)element != -1)
                    {
                        switch (element)
                        {
                            case XmlKind.pb:
                            {
                                if (!base.Load(elementIteratorResult)) return false;
                                break;
                            }
                            default:
                            {
                                FileReportWriter.AddWarning(node.Name.LocalName, elementIteratorResult.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                            }
                        }
                        element = node.ElementIteratorXmlKindNext(elementIteratorResult);
                    }
                    break;
                }
                default:
                {
                    // An unknown version is reported, yet Load still returns true and leaves every
                    // field as it was.
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                    break;
                }
            }
            // Reached after any branch that did not return early, including the
            // unsupported-version branch.
            return true;
        }
        #endregion
    }
}
