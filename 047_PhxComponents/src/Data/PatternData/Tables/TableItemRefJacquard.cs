/*
 * Holds the settings of one jacquard entry in a jacquard table, together with its own list of
 * jacquard color items, and keeps that state in step with the surrounding project. Most setters
 * follow the same path: compare with the current value, record an undo/redo task, update usage
 * bookkeeping when the value refers to a knitting element or table key, mark the parent table
 * modified, and raise TableItemChanged. Process replays the recorded tasks in either direction
 * through those same setters and through the add/remove methods, so undo and redo repeat every
 * side effect. Cloning goes through CopyTo, which reassigns each setting and rebuilds the color
 * list from fresh items. Save and Load map the fields to short XML attributes, plus n0 child
 * elements for color items and a pb child for the base data.
 */
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables.TableExtensions;
using Phx.Components.Infrastructure;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Phx.Components.Data.PatternData.Tables
{
    // When having new fields or members which values have to copied over to clone
    // then:  copy related and modified class members to clone TableItemRefJacquard or members within target.

    /// <summary>
    /// Class TableItemRefJacquard. This class represents the collection <see cref="ITableRefJacquard.ItemsJacquard" />
    /// in the <see cref="TableRefJacquard" />.
    /// </summary>
    /// <seealso cref="TableItemRefBase" />
    /// <seealso cref="ITableItemRefJacquard" />
    internal class TableItemRefJacquard : TableItemRefBase, ITableItemRefJacquard
    {
        /// <summary>
        /// Holds the subscribers of TableItemChanged. The event accessors add and remove handlers
        /// here, and FireTableItemChangedEvent raises it with the property enum value that changed,
        /// so listeners can tell which setting was modified.
        /// </summary>
        private readonly WeakEvent tableItemChangedEvent = new WeakEvent();
        /// <summary>
        /// Holds the subscribers of ItemsCollectionChanged. It is raised only from
        /// AddJacquardColorItem and RemoveJacquardColorItem, after the list has been changed and
        /// the parent marked modified, with the change type and the affected color item.
        /// </summary>
        private readonly WeakEvent collectionChangedEvent = new WeakEvent();
        /// <summary>
        /// Color items owned by this entry, kept in insertion order. Ordered views come from
        /// sorting on each item's SortIndexSequence1 or SortIndexSequence2. Outside Load and the
        /// constructor, entries enter and leave only through AddJacquardColorItem and
        /// RemoveJacquardColorItem, which also keep the usage registration and the item's parent
        /// link in step.
        /// </summary>
        private readonly List<JacquardColorItemRef> colorItems = new List<JacquardColorItemRef>();

        #region Fields

        /// <summary>
        /// Backing fields for the public properties. Only Load and SetJacquardColorPerKey write
        /// them directly; every other change goes through a setter, so changes made here directly
        /// skip undo tasks, usage updates and change events.
        /// </summary>
        private JacquardUseColors colorUsage;
        private UnionKeKeyOrId jacquardKnittingElement;
        private UnionKeKeyOrId netBackNarrowerKnittingElement;
        private KnittingElements.ModuleSubTypes jacquardType;
        private KwLayer knittingLayer;
        private KnittingTechnology knittingTechnology;
        private int netBackNarrowerWidth;
        private Position<int> offset;
        private int offsetTransitionStart;
        private JacquardPictureSide pictureSide;
        private JacquardUseOfStitchLength stitchLengthUsage;
        private bool useSecondColorSequence;
        /// <summary>
        /// Key of the entry in the project's color table that this jacquard entry points to. It
        /// starts as Key16.Empty, is assigned by SetJacquardColorPerKey, and is the key
        /// ColorTableDataColor uses to look up and change the color.
        /// </summary>
        private Key16 colorTableColorKey = Key16.Empty;
        private string description = string.Empty;
        private ushort sortIndex;
        /// <summary>
        /// Position of the relief color in color sequence 1. -1 means no relief color: Save omits
        /// the attribute for -1, and UpdateRefliefColor does nothing while the value is negative.
        /// </summary>
        private int indexOfReliefColor = -1;
        /// <summary>
        /// These three knitting-element references are nullable, so "not set" (null) is kept apart
        /// from a set value. Save writes them only when HasValue is true, and the setters pass
        /// KeKey16.Empty to UpdateModuleUsed in place of null.
        /// </summary>
        private UnionKeKeyOrId? netPickupIntarsiaKnittingElement;
        private UnionKeKeyOrId? netPickupBlockKnittingElement;
        private Key16 netPickupBlockColorKey;
        private UnionKeKeyOrId? netEndBlockKnittingElement;
        private Key16 netEndBlockColorKey;
        private ushort jacquardSystemWorkflow;

        #endregion


        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="modifyParent">The modify parent.</param>
        public TableItemRefJacquard(TableRefBase modifyParent)
            : base(modifyParent)
        {
        }
        /// <inheritdoc />
        public override ITableItemRefBase PhxCloneIntern()
        {
            // The clone starts with no parent table, so the parent?.SetModified calls in the
            // setters that CopyTo runs do nothing. Passing withKey true copies the key as well, so
            // the clone carries the same key as the source.
            TableItemRefJacquard target = new TableItemRefJacquard(null);
            CopyTo(target, true);
            return target;
        }

        /// <inheritdoc />
        public ITableItemRefJacquard PhxClone()
        {
            // The cast always succeeds, because PhxCloneIntern always builds a
            // TableItemRefJacquard.
            return (ITableItemRefJacquard)PhxCloneIntern();
        }

        /// <summary>
        /// Occurs when the table item has been changed.
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefJacquardProperties>> TableItemChanged
        {
            add
            {
                // Subscriptions are passed straight to the WeakEvent instance, which keeps the
                // handler list and raises it in FireTableItemChangedEvent.
                this.tableItemChangedEvent.Add(value);
            }
            remove
            {
                this.tableItemChangedEvent.Remove(value);
            }
        }

        /// <summary>
        /// Occurs when the color items collection has been changed.
        /// </summary>
        public event EventHandler<EventArgs<JacquardColorItemsCollectionChangeType, IJacquardColorItemRef>> ItemsCollectionChanged
        {
            add
            {
                // Same pattern as TableItemChanged, but stored in the separate
                // collectionChangedEvent instance, so subscribers to one event are not called for
                // the other.
                this.collectionChangedEvent.Add(value);
            }
            remove
            {
                this.collectionChangedEvent.Remove(value);
            }
        }

        #region ITableItemRef<out ITableRefJacquard>

        /// <summary>
        /// Gets the kind.
        /// </summary>
        /// <value>The kind.</value>
        public override TableKind Kind => TableKind.Jacquard;

        /// <summary>
        /// Gets the JacquardArt main index.
        /// </summary>
        /// <value>The main index.</value>
        public ushort MainIndex => Key.GetJacquardMainNumber();

        /// <summary>
        /// Gets the JacquardArt sub index.
        /// </summary>
        /// <value>The sub index.</value>
        public ushort SubIndex
        {
            // Both numbers are decoded from the key. The main number is thrown away through the
            // discard variable, and only the sub number is returned; MainIndex reads the main
            // number with its own call.
            get
            {
                ushort subIndex;
                ushort _;
                // The sub number is the part IsSubItem tests. A value of 0 marks a main entry, and
                // any larger value marks a sub item of that main entry.
                this.Key.GetJacquardMainAndSubNumber(out _, out subIndex);
                return subIndex;
            }
        }

        /// <summary>
        /// Determines whether this instance is sub item. SubIndex is greater 0.
        /// </summary>
        /// <returns><c>true</c> if this instance is sub item; otherwise, <c>false</c>.</returns>
        public virtual bool IsSubItem => SubIndex > 0 ? true : false;

        /// <summary>
        /// Overridden with an empty body, so nothing runs for this kind of item when the base asks
        /// for a per-key color. In this class, the color table key is assigned by
        /// SetJacquardColorPerKey.
        /// </summary>
        protected override void InitItemColorPerKey()
        {
        }

        /// <summary>
        /// Sets the jacquard color per key.
        /// </summary>
        public void SetJacquardColorPerKey()
        {
            // The method does nothing unless the parent table is a TableRefJacquard, because the
            // color key comes from that table's jacquard color counter. Each call advances the
            // counter, so calling it twice gives this item a second, new key.
            if (this.modifyParent is TableRefJacquard tableRefJacquard)
            {
                // The field is set directly, so no undo task is recorded and no change event is
                // raised for the new key.
                Key16 colorKey = tableRefJacquard.GetNextJacquardColorCounterValue().GetJacquardColorKey();
                this.colorTableColorKey = colorKey;
                if (this.modifyParent.Presenter is IPatternProjectData patternProjectData)
                {
                    // The color entry is created only if no entry with this key exists yet. If one
                    // already exists, it is reused as it is, including its color and description.
                    if (!patternProjectData.TableColor.ContainsKey(colorKey))
                    {
                        ITableItemRefColor item = patternProjectData.TableColor.CreateItem();
                        // The description embeds the table's current JacColorCounter, read after
                        // GetNextJacquardColorCounterValue has advanced it, and the new color is
                        // derived from this item's own key through ToColor.
                        item.Description = $"Jacquard #{tableRefJacquard.JacColorCounter}";
                        item.Key = colorKey;
                        item.ItemColor = this.Key.ToColor();
                        patternProjectData.TableColor.Add(item);
                    }
                    // The new key is registered as used by this item, starting from Key16.Empty.
                    // This runs whether the color entry was just created or already existed, but
                    // only when the presenter is the project data.
                    this.UpdateTableUsed(Key16.Empty, this.colorTableColorKey, TableKind.Color, this);
                }
            }
        }

        /// <summary>
        /// The setter compares only the numeric Key and stores the value directly. Unlike the other
        /// setters, it records no undo task, does not mark the parent modified and raises no event.
        /// </summary>
        [XmlIgnore]
        public Key16 ColorTableColorKey
        {
            get { return this.colorTableColorKey; }
            set
            {
                // The Key members are compared rather than the Key16 values themselves. A value
                // that differs only outside Key is treated as unchanged and is not stored.
                if (this.colorTableColorKey.Key != value.Key)
                {
                    this.colorTableColorKey = value;
                }
            }
        }

        /// <summary>
        /// The color is not stored on this item. It lives in the project's color table entry found
        /// through ColorTableColorKey, so reading and writing both depend on the table having a
        /// presenter that is project data.
        /// </summary>
        [XmlIgnore]
        public DataColor ColorTableDataColor
        {
            get
            {
                // Returns DataColor.Empty when the table is not attached, the presenter is not
                // project data, or no color entry exists for the key.
                if (this.Table?.Presenter is IPatternProjectData patternProjectData &&
                    patternProjectData.TableColor.TryGetValue(this.ColorTableColorKey, out ITableItemRefColor colorItem))
                {
                    return colorItem.ItemColor;
                }
                else
                {
                    return DataColor.Empty;
                }
            }
            set
            {
                // The comparison uses the getter. When no color entry can be found, the getter
                // returns DataColor.Empty, so assigning Empty is a no-op, and any other value
                // passes this check but is then dropped by the lookup below.
                if (this.ColorTableDataColor != value)
                {
                    if (this.Table?.Presenter is IPatternProjectData patternProjectData &&
                        patternProjectData.TableColor.TryGetValue(this.ColorTableColorKey, out ITableItemRefColor colorItem))
                    {
                        // The undo task is recorded with the color read from the color table
                        // before it is overwritten, so Process can restore it through this same
                        // setter.
                        this.AddTransactionTask(this.ColorTableDataColor, value, TableItemRefJacquardProperties.ColorTableDataColor);
                        // The change is written into the shared color table entry, not into this
                        // item.
                        colorItem.ItemColor = value;
                        this.modifyParent?.SetModified();
                        this.FireTableItemChangedEvent(TableItemRefJacquardProperties.ColorTableDataColor);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description
        {
            get
            {
                return this.description;
            }

            set
            {
                // Plain string comparison is used here. IsEqual compares descriptions with
                // CompareDescriptions instead, so two items can differ by this test and still
                // count as equal there.
                if (this.description != value)
                {
                    // The task is recorded before the field changes, so it holds the true old
                    // value. Process later assigns either that old value or the new one back
                    // through this setter.
                    this.AddTransactionTask(this.description, value, TableItemRefJacquardProperties.Description);
                    this.description = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefJacquardProperties.Description);
                }
            }
        }

        /// <summary>
        /// Gets or sets the color usage.
        /// </summary>
        /// <value>The color usage.</value>
        public JacquardUseColors ColorUsage
        {
            get
            {
                return this.colorUsage;
            }

            set
            {
                if (this.colorUsage != value)
                {
                    this.AddTransactionTask(this.colorUsage, value, TableItemRefJacquardProperties.ColorUsage);
                    this.colorUsage = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefJacquardProperties.ColorUsage);
                }
            }
        }

        /// <summary>
        /// Gets or sets the jacquard knitting element.
        /// </summary>
        /// <value>The jacquard knitting element.</value>
        public UnionKeKeyOrId JacquardKnittingElement
        {
            get
            {
                return this.jacquardKnittingElement;
            }

            set
            {
                if (this.jacquardKnittingElement != value)
                {
                    this.AddTransactionTask(this.jacquardKnittingElement, value, TableItemRefJacquardProperties.JacquardKnittingElement);
                    // Usage bookkeeping moves from the old knitting element to the new one before
                    // the field is overwritten, so the old reference is still available to
                    // release.
                    this.UpdateModuleUsed(this.jacquardKnittingElement, value, this);
                    this.jacquardKnittingElement = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefJacquardProperties.JacquardKnittingElement);
                }
            }
        }

        /// <summary>
        /// Gets or sets the net back narrower knitting element.
        /// </summary>
        /// <value>The net back narrower knitting element.</value>
        public UnionKeKeyOrId NetBackNarrowerKnittingElement
        {
            get
            {
                return this.netBackNarrowerKnittingElement;
            }

            set
            {
                if (this.netBackNarrowerKnittingElement != value)
                {
                    this.AddTransactionTask(this.netBackNarrowerKnittingElement, value, TableItemRefJacquardProperties.NetBackNarrowerKnittingElement);
                    this.UpdateModuleUsed(this.netBackNarrowerKnittingElement, value, this);
                    this.netBackNarrowerKnittingElement = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefJacquardProperties.NetBackNarrowerKnittingElement);
                }
            }
        }

        /// <summary>
        /// -1 means no relief color; see the field. Within this class, this setter is called by
        /// UpdateRefliefColor, CopyTo and Process.
        /// </summary>
        public int IndexOfReliefColor
        {
            get { return this.indexOfReliefColor; }

            set
            {
                if (this.indexOfReliefColor != value)
                {
                    this.AddTransactionTask(this.indexOfReliefColor, value, TableItemRefJacquardProperties.IndexOfReliefColor);
                    this.indexOfReliefColor = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefJacquardProperties.IndexOfReliefColor);
                }
            }
        }

        /// <summary>
        /// Gets or sets the type of the jacquard.
        /// </summary>
        /// <value>The type of the jacquard.</value>
        public ModuleSubTypes JacquardType
        {
            get
            {
                return this.jacquardType;
            }

            set
            {
                if (this.jacquardType != value)
                {
                    this.AddTransactionTask(this.jacquardType, value, TableItemRefJacquardProperties.JacquardType);
                    this.jacquardType = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefJacquardProperties.JacquardType);
                }
            }
        }

        /// <summary>
        /// Gets or sets the knitting layer.
        /// </summary>
        /// <value>The knitting layer.</value>
        public KwLayer KnittingLayer
        {
            get
            {
                return this.knittingLayer;
            }

            set
            {
                if (this.knittingLayer != value)
                {
                    this.AddTransactionTask(this.knittingLayer, value, TableItemRefJacquardProperties.KnittingLayer);
                    this.knittingLayer = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefJacquardProperties.KnittingLayer);
                }
            }
        }

        /// <summary>
        /// Gets or sets the knitting technology.
        /// </summary>
        /// <value>The knitting technology.</value>
        public KnittingTechnology KnittingTechnology
        {
            get
            {
                return this.knittingTechnology;
            }

            set
            {
                if (this.knittingTechnology != value)
                {
                    this.AddTransactionTask(this.knittingTechnology, value, TableItemRefJacquardProperties.KnittingTechnology);
                    this.knittingTechnology = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefJacquardProperties.KnittingTechnology);
                }
            }
        }

        /// <summary>
        /// Gets or sets the width of the net back narrower.
        /// </summary>
        /// <value>The width of the net back narrower.</value>
        public int NetBackNarrowerWidth
        {
            get
            {
                return this.netBackNarrowerWidth;
            }

            set
            {
                if (this.netBackNarrowerWidth != value)
                {
                    this.AddTransactionTask(this.netBackNarrowerWidth, value, TableItemRefJacquardProperties.NetBackNarrowerWidth);
                    this.netBackNarrowerWidth = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefJacquardProperties.NetBackNarrowerWidth);
                }
            }
        }

        /// <summary>
        /// Gets or sets the offset.
        /// </summary>
        /// <value>The offset.</value>
        public Position<int> Offset
        {
            get
            {
                return this.offset;
            }

            set
            {
                // Position<int> is compared with its own != operator. Save treats
                // Position<int>.Empty as the default and does not write it.
                if (this.offset != value)
                {
                    this.AddTransactionTask(this.offset, value, TableItemRefJacquardProperties.Offset);
                    this.offset = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefJacquardProperties.Offset);
                }
            }
        }

        /// <summary>
        /// Gets or sets the offset transition start.
        /// </summary>
        /// <value>The offset transition start.</value>
        public int OffsetTransitionStart
        {
            get
            {
                return this.offsetTransitionStart;
            }

            set
            {
                if (this.offsetTransitionStart != value)
                {
                    this.AddTransactionTask(this.offsetTransitionStart, value, TableItemRefJacquardProperties.OffsetTransitionStart);
                    this.offsetTransitionStart = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefJacquardProperties.OffsetTransitionStart);
                }
            }
        }

        /// <summary>
        /// Gets or sets the picture side.
        /// </summary>
        /// <value>The picture side.</value>
        public JacquardPictureSide PictureSide
        {
            get
            {
                return this.pictureSide;
            }

            set
            {
                if (this.pictureSide != value)
                {
                    this.AddTransactionTask(this.pictureSide, value, TableItemRefJacquardProperties.PictureSide);
                    this.pictureSide = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefJacquardProperties.PictureSide);
                }
            }
        }

        /// <summary>
        /// Gets or sets the stitch length usage.
        /// </summary>
        /// <value>The stitch length usage.</value>
        public JacquardUseOfStitchLength StitchLengthUsage
        {
            get
            {
                return this.stitchLengthUsage;
            }

            set
            {
                if (this.stitchLengthUsage != value)
                {
                    this.AddTransactionTask(this.stitchLengthUsage, value, TableItemRefJacquardProperties.StitchLengthUsage);
                    this.stitchLengthUsage = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefJacquardProperties.StitchLengthUsage);
                }
            }
        }

        public UnionKeKeyOrId? NetPickupIntarsiaKnittingElement
        {
            get { return this.netPickupIntarsiaKnittingElement; }
            set
            {
                if (this.netPickupIntarsiaKnittingElement != value)
                {
                    this.AddTransactionTask(this.netPickupIntarsiaKnittingElement, value, TableItemRefJacquardProperties.NetPickupIntarsiaKnittingElement);
                    // A null old or new reference is passed to UpdateModuleUsed as KeKey16.Empty.
                    // Example: changing from null to a value registers the value with Empty as the
                    // old side, and setting it back to null releases the value with Empty as the
                    // new side.
                    this.UpdateModuleUsed(this.netPickupIntarsiaKnittingElement ?? KeKey16.Empty, value ?? KeKey16.Empty, this);
                    this.netPickupIntarsiaKnittingElement = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefJacquardProperties.NetPickupIntarsiaKnittingElement);
                }
            }
        }
        public UnionKeKeyOrId? NetPickupBlockKnittingElement
        {
            get { return this.netPickupBlockKnittingElement; }
            set
            {
                if (this.netPickupBlockKnittingElement != value)
                {
                    this.AddTransactionTask(this.netPickupBlockKnittingElement, value, TableItemRefJacquardProperties.NetPickupBlockKnittingElement);
                    this.UpdateModuleUsed(this.netPickupBlockKnittingElement ?? KeKey16.Empty, value ?? KeKey16.Empty, this);
                    this.netPickupBlockKnittingElement = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefJacquardProperties.NetPickupBlockKnittingElement);
                }
            }
        }
        public Key16 NetPickupBlockColorKey
        {
            get { return this.netPickupBlockColorKey; }
            set
            {
                // As with ColorTableColorKey, only the Key members are compared. Unlike that
                // property, this setter records an undo task, marks the parent modified and raises
                // an event.
                if (this.netPickupBlockColorKey.Key != value.Key)
                {
                    this.AddTransactionTask(this.netPickupBlockColorKey, value, TableItemRefJacquardProperties.NetPickupBlockColorKey);
                    this.netPickupBlockColorKey = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefJacquardProperties.NetPickupBlockColorKey);
                }
            }
        }
        public UnionKeKeyOrId? NetEndBlockKnittingElement
        {
            get { return this.netEndBlockKnittingElement; }
            set
            {
                if (this.netEndBlockKnittingElement != value)
                {
                    this.AddTransactionTask(this.netEndBlockKnittingElement, value, TableItemRefJacquardProperties.NetEndBlockKnittingElement);
                    this.UpdateModuleUsed(this.netEndBlockKnittingElement ?? KeKey16.Empty, value ?? KeKey16.Empty, this);
                    this.netEndBlockKnittingElement = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefJacquardProperties.NetEndBlockKnittingElement);
                }
            }
        }
        public Key16 NetEndBlockColorKey
        {
            get { return this.netEndBlockColorKey; }
            set
            {
                if (this.netEndBlockColorKey.Key != value.Key)
                {
                    this.AddTransactionTask(this.netEndBlockColorKey, value, TableItemRefJacquardProperties.NetEndBlockColorKey);
                    this.netEndBlockColorKey = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefJacquardProperties.NetEndBlockColorKey);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether to last or second color sequence shall be used.
        /// </summary>
        /// <value>the UseSecondColorSequence.</value>
        public bool UseSecondColorSequence
        {
            get
            {
                return this.useSecondColorSequence;
            }

            set
            {
                if (this.useSecondColorSequence != value)
                {
                    this.AddTransactionTask(this.useSecondColorSequence, value, TableItemRefJacquardProperties.UseSecondColorSequence);
                    this.useSecondColorSequence = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefJacquardProperties.UseSecondColorSequence);
                }
            }
        }

        /// <summary>
        /// Gets or sets the sort index.
        /// </summary>
        /// <value>The sort index.</value>
        [XmlIgnore]
        public ushort SortIndex
        {
            get
            {
                return this.sortIndex;
            }
            // This setter records an undo task and raises the event but does not call SetModified
            // on the parent. Save writes the value as the u7 attribute even though it is marked
            // XmlIgnore.
            set
            {
                if (this.sortIndex != value)
                {
                    this.AddTransactionTask(this.sortIndex, value, TableItemRefJacquardProperties.SortIndex);
                    this.sortIndex = value;
                    this.FireTableItemChangedEvent(TableItemRefJacquardProperties.SortIndex);
                }
            }
        }

        public ushort JacquardSystemWorkflow
        {
            get { return this.jacquardSystemWorkflow; }
            set
            {
                if (this.jacquardSystemWorkflow != value)
                {
                    this.AddTransactionTask(this.jacquardSystemWorkflow, value, TableItemRefJacquardProperties.JacquardSystemWorkflow);
                    this.jacquardSystemWorkflow = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefJacquardProperties.JacquardSystemWorkflow);
                }
            }
        }

        /// <summary>
        /// Evaluated lazily on each enumeration and sorted by SortIndexSequence1. Callers that
        /// change sort indices or the list while enumerating should take a snapshot with ToList
        /// first, as CopyTo and UpdateRefliefColor do.
        /// </summary>
        public IEnumerable<IJacquardColorItemRef> ColorSequence1Items
        {
            get
            {
                return this.colorItems.OrderBy(colorItemRef => colorItemRef.SortIndexSequence1);
            }
        }
        /// <summary>
        /// An iterator method: nothing, including the Any check, runs until the caller enumerates
        /// the result.
        /// </summary>
        public IEnumerable<IJacquardColorItemRef> ColorSequence2Items
        {
            get
            {
                // If no item has SortIndexSequence2 above 0, the second sequence counts as unused
                // and the result is empty. Otherwise every item is returned, sorted by
                // SortIndexSequence2, including items whose index is 0, which sort first.
                if (this.colorItems.Any(colorItemRef => colorItemRef.SortIndexSequence2 > 0)) // only return yield if sec. seq. is used
                {
                    foreach (JacquardColorItemRef ci in this.colorItems.OrderBy(ci => ci.SortIndexSequence2))
                    {
                        yield return ci;
                    }
                }
            }
        }

        /// <summary>
        /// Matches on the numeric Key and returns the first match, or null when the key is not
        /// present. Because AddJacquardColorItem rejects duplicate keys, at most one item should
        /// match among items added that way.
        /// </summary>
        public IJacquardColorItemRef GetColorItem(Key16 colorKey)
        {
            return this.colorItems.FirstOrDefault(colorItemRef => colorItemRef.ColorKey.Key == colorKey.Key);
        }
        /// <summary>
        /// The new item has no parent and is not in this entry's list. It must be filled in and
        /// passed to AddJacquardColorItem to become part of this entry.
        /// </summary>
        public IJacquardColorItemRef CreateJacquardColorItem()
        {
            return new JacquardColorItemRef(null);
        }

        /// <summary>
        /// Accepts only a JacquardColorItemRef, and the cast throws for any other implementation.
        /// Returns false, without changing anything, when the item is not bare or when its color
        /// key is already in the list. Returns true once the item has been added.
        /// </summary>
        public bool AddJacquardColorItem(IJacquardColorItemRef item)
        {
            JacquardColorItemRef jacquardColorItemRef = (JacquardColorItemRef)item;
            // An item that reports IsBare as false is rejected. Within this class, items come from
            // CreateJacquardColorItem, which builds them with a null parent, or from Process,
            // which re-adds items that RemoveJacquardColorItem had detached with Relocate(null).
            if (!jacquardColorItemRef.IsBare)
            {
                return false;
            }
            // Duplicates are detected by the numeric color key alone, so two items with the same
            // color but different stitch lengths cannot both be added.
            if (this.colorItems.Any(colorItemRef => colorItemRef.ColorKey.Key == item.ColorKey.Key))
            {
                // Color already included
                return false;
            }
            // The color key and both stitch-length keys are registered as used by the item itself,
            // each starting from Key16.Empty. RemoveJacquardColorItem releases the same three keys
            // in the same way.
            this.UpdateTableUsed(Key16.Empty, item.ColorKey, TableKind.Color, item);
            this.UpdateTableUsed(Key16.Empty, item.StitchLengthFrontKey, TableKind.StitchLength, item);
            this.UpdateTableUsed(Key16.Empty, item.StitchLengthRearKey, TableKind.StitchLength, item);
            // Relocate attaches the item to this entry before it is added to the list.
            jacquardColorItemRef.Relocate(this);
            // The null old value together with the Added change type is what Process uses to
            // replay this: on undo it removes the item, and on redo it adds it again.
            this.AddTransactionTask(null, jacquardColorItemRef, JacquardColorItemsCollectionChangeType.Added);
            this.colorItems.Add(jacquardColorItemRef);
            this.modifyParent?.SetModified();
            this.FireCollectionChangedEvent(JacquardColorItemsCollectionChangeType.Added, jacquardColorItemRef);
            return true;
        }

        /// <summary>
        /// Returns false for an item that is not in the list, and throws if the argument is not a
        /// JacquardColorItemRef. The removed item keeps its own sort indices, but the remaining
        /// items are renumbered.
        /// </summary>
        public bool RemoveJacquardColorItem(IJacquardColorItemRef item)
        {
            JacquardColorItemRef jacquardColorItemRef = (JacquardColorItemRef)item;
            // Contains uses the list's default equality for the item type, so the same item
            // instance must be passed, not an item that merely has the same color key.
            if (!this.colorItems.Contains(jacquardColorItemRef))
            {
                return false;
            }
            // The item is taken out of the list before renumbering, so the loop below touches only
            // the items that remain.
            this.colorItems.Remove(jacquardColorItemRef);
            int sort1 = jacquardColorItemRef.SortIndexSequence1;
            int sort2 = jacquardColorItemRef.SortIndexSequence2;
            // Closes the gap in both sort sequences. Example: items at sequence-1 indices 0, 1, 2,
            // 3; removing the one at 1 shifts 2 and 3 down to 1 and 2. The same happens
            // independently for sequence 2, using the removed item's sequence-2 index.
            foreach (JacquardColorItemRef colorItemRef in this.colorItems)
            {
                if (colorItemRef.SortIndexSequence1 > sort1)
                {
                    colorItemRef.SortIndexSequence1--;
                }
                if (colorItemRef.SortIndexSequence2 > sort2)
                {
                    colorItemRef.SortIndexSequence2--;
                }
            }
            // The undo task stores the removed item as the old value, so undo can add that very
            // instance back through AddJacquardColorItem.
            this.AddTransactionTask(jacquardColorItemRef, null, JacquardColorItemsCollectionChangeType.Removed);
            this.UpdateTableUsed(jacquardColorItemRef.ColorKey, Key16.Empty, TableKind.Color, item);
            this.UpdateTableUsed(jacquardColorItemRef.StitchLengthFrontKey, Key16.Empty, TableKind.StitchLength, item);
            this.UpdateTableUsed(jacquardColorItemRef.StitchLengthRearKey, Key16.Empty, TableKind.StitchLength, item);
            // Detaching the item from this entry happens after its usage has been released, so the
            // release calls above still see the item attached.
            jacquardColorItemRef.Relocate(null);
            this.modifyParent?.SetModified();
            this.FireCollectionChangedEvent(JacquardColorItemsCollectionChangeType.Removed, jacquardColorItemRef);
            return true;
        }

        /// <summary> '[mit Relief]' don't do this on Jacquard table item changes only when genrating workflow...</summary>
        public void UpdateRefliefColor(IJacquardColorItemRef reliefJacColorItem)
        {
            // Moves the given relief color to the end of color sequence 1 and points
            // IndexOfReliefColor at that last place. Nothing happens while IndexOfReliefColor is
            // negative, meaning no relief color is set.
            if (this.IndexOfReliefColor >= 0)
            {
                // If the relief item is not in sequence 1, the reordering is skipped, but
                // IndexOfReliefColor is still set to the last index below.
                if (this.ColorSequence1Items.Contains(reliefJacColorItem))
                {
                    // The current order is copied first, because the loop further down changes
                    // SortIndexSequence1, which the lazy ColorSequence1Items view sorts on.
                    List<IJacquardColorItemRef> colorItems1 = this.ColorSequence1Items.ToList();
                    List<Key16> colorKeysSequence1 = new List<Key16>();
                    for (int i = 0; i < colorItems1.Count; i++)
                    {
                        IJacquardColorItemRef f = colorItems1[i];
                        if (f.ColorKey.Key != reliefJacColorItem.ColorKey.Key)
                        {
                            colorKeysSequence1.Add(f.ColorKey);
                        }
                    }
                    // The relief color's key is appended after all other keys, so it ends up last.
                    // Example: order A, R, B with R as relief gives the keys A, B, R, so A gets
                    // index 0, B gets 1 and R gets 2.
                    if (colorItems1.Contains(reliefJacColorItem))
                    {
                        colorKeysSequence1.Add(reliefJacColorItem.ColorKey);
                    }
                    // Each item's new SortIndexSequence1 is the position of its color key in the
                    // rebuilt key list. The assignments go through the items' own setters.
                    foreach (IJacquardColorItemRef f in this.ColorSequence1Items)
                    {
                        f.SortIndexSequence1 = colorKeysSequence1.IndexOf(f.ColorKey);
                    }
                }
                // The count minus one is the last sequence-1 position, which is where the relief
                // color was moved. Example: three items give 2. With no items the result is -1,
                // the same as "no relief color".
                this.IndexOfReliefColor = this.ColorSequence1Items.Count() - 1;
            }
        }

        #endregion //ITableItemRef<out ITableRefJacquard>

        #region ITableItemRefBase

        /// <summary>
        /// Copies the content to the specified item.
        /// </summary>
        /// <param name="item">the item.</param>
        /// <param name="withKey">if set to <c>true</c>, [with key].</param>

        public override void CopyTo(ITableItemRefBase item, bool withKey)
        {
            // The cast throws when the target is not a TableItemRefJacquard, so only items of this
            // class can be copied into.
            this.CopyTo((TableItemRefJacquard)item, withKey);
        }
        public void CopyTo(TableItemRefJacquard target, bool withKey = false)
        {
            // The base copy runs first, and copies the key when withKey is true. The settings
            // below are then assigned through the target's public setters, so the target records
            // undo tasks, updates module usage and raises its own change events.
            base.CopyTo(target, withKey);
            // SortIndex and ColorTableColorKey are not assigned by this method.
            target.Description = this.description;
            target.ColorUsage = this.colorUsage;
            target.JacquardKnittingElement = this.jacquardKnittingElement;
            target.NetBackNarrowerKnittingElement = this.netBackNarrowerKnittingElement;
            target.IndexOfReliefColor = this.indexOfReliefColor;
            target.JacquardType = this.jacquardType;
            target.KnittingLayer = this.knittingLayer;
            target.KnittingTechnology = this.knittingTechnology;
            target.NetBackNarrowerWidth = this.netBackNarrowerWidth;
            target.Offset = this.offset;
            target.OffsetTransitionStart = this.offsetTransitionStart;
            target.PictureSide = this.pictureSide;
            target.StitchLengthUsage = this.stitchLengthUsage;
            target.UseSecondColorSequence = this.useSecondColorSequence;

            target.NetPickupIntarsiaKnittingElement = this.netPickupIntarsiaKnittingElement;
            target.NetPickupBlockKnittingElement = this.netPickupBlockKnittingElement;
            target.NetPickupBlockColorKey = this.netPickupBlockColorKey;
            target.NetEndBlockKnittingElement = this.netEndBlockKnittingElement;
            target.NetEndBlockColorKey = this.netEndBlockColorKey;
            target.JacquardSystemWorkflow = this.jacquardSystemWorkflow;
            // Every existing color item of the target is removed first. ToList takes a snapshot,
            // because RemoveJacquardColorItem changes the list that the lazy ColorSequence1Items
            // view reads from.
            target.ColorSequence1Items.ToList().ForEach(colorItemRef => target.RemoveJacquardColorItem(colorItemRef));
            // Each source item is copied into a new, unattached item, so the target never shares
            // color item instances with the source. Source items that repeat a color key would be
            // rejected by AddJacquardColorItem.
            foreach (JacquardColorItemRef source in this.colorItems)
            {
                IJacquardColorItemRef addColorItemRef = target.CreateJacquardColorItem();
                source.CopyTo(addColorItemRef);
                target.AddJacquardColorItem(addColorItemRef);
            }
        }

        /// <summary>
        /// Determines whether the specified item is equal to this instance.
        /// </summary>
        /// <param name="other">The other item.</param>
        /// <returns><c>true</c> if the specified item is equal; otherwise, <c>false</c>.</returns>
        public override bool IsEqual(ITableItemRefBase other)
        {
            // Returns false for any item that is not a TableItemRefJacquard. For a jacquard item,
            // the result depends only on the comparisons below.
            if (!(other is TableItemRefJacquard otherJac))
            {
                return false;
            }
            // Color items are compared pairwise in sequence-1 order with
            // JacquardColorItemRefComparer, so lists that hold the same items in a different
            // sequence-1 order are unequal. Color keys are compared by their Key members, and
            // SortIndex and ColorTableColorKey take no part.
            return otherJac.ColorSequence1Items.SequenceEqual(this.ColorSequence1Items, new JacquardColorItemRefComparer()) &&
            otherJac.colorUsage == this.colorUsage && otherJac.Description.CompareDescriptions(this.Description) &&
            otherJac.indexOfReliefColor == this.indexOfReliefColor &&
            otherJac.jacquardKnittingElement == this.jacquardKnittingElement &&
            otherJac.jacquardType == this.jacquardType &&
            otherJac.knittingLayer == this.knittingLayer &&
            otherJac.knittingTechnology == this.knittingTechnology &&
            otherJac.netBackNarrowerKnittingElement == this.netBackNarrowerKnittingElement &&
            otherJac.netBackNarrowerWidth == this.netBackNarrowerWidth &&
            otherJac.pictureSide == this.pictureSide &&
            otherJac.offset == this.offset &&
            otherJac.offsetTransitionStart == this.offsetTransitionStart &&
            otherJac.stitchLengthUsage == this.stitchLengthUsage &&
            otherJac.jacquardSystemWorkflow == this.jacquardSystemWorkflow &&
            otherJac.useSecondColorSequence == this.useSecondColorSequence &&

            otherJac.netPickupIntarsiaKnittingElement == this.netPickupIntarsiaKnittingElement &&
            otherJac.netPickupBlockKnittingElement == this.netPickupBlockKnittingElement &&
            otherJac.netEndBlockKnittingElement == this.netEndBlockKnittingElement &&
            otherJac.netPickupBlockColorKey.Key == this.netPickupBlockColorKey.Key &&
            otherJac.netEndBlockColorKey.Key == this.netEndBlockColorKey.Key;
        }

        #endregion

        #region IPatternData

        /// <summary>
        /// Fires the table item changed event.<br />
        /// This method has been implemented for inherited classes.
        /// </summary>
        /// <param name="property">The target property.</param>
        protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property)
        {
            // Maps a base property onto the jacquard property enum by name and raises
            // TableItemChanged with it. Enum.Parse throws an ArgumentException if the jacquard
            // enum has no member with that name.
            this.FireTableItemChangedEvent((TableItemRefJacquardProperties)Enum.Parse(typeof(TableItemRefJacquardProperties), property.ToString()));
        }

        #endregion

        /// <inheritdoc />
        internal override void Relocate(TableRefBase tableRefBase)
        {
            // After the base has attached this entry to the new table, every color item is pointed
            // back at this entry, so the items stay linked to their owner.
            base.Relocate(tableRefBase);

            foreach (JacquardColorItemRef colorItem in this.colorItems)
            {
                colorItem.Relocate(this);
            }
        }

        /// <summary>
        /// Fires the table item changed event.
        /// </summary>
        /// <param name="property">The target property.</param>
        private void FireTableItemChangedEvent(TableItemRefJacquardProperties property)
        {
            // Raises TableItemChanged through the WeakEvent, with this entry as the sender and the
            // changed property as the argument.
            this.tableItemChangedEvent.FireEvent(this, new EventArgs<TableItemRefJacquardProperties>(property));
        }
        private void FireCollectionChangedEvent(JacquardColorItemsCollectionChangeType changeType, IJacquardColorItemRef item)
        {
            // Raises ItemsCollectionChanged with this entry as the sender. The argument carries
            // the change type and the item that was added or removed.
            this.collectionChangedEvent.FireEvent(this, new EventArgs<JacquardColorItemsCollectionChangeType, IJacquardColorItemRef>(changeType, item));
        }

        /// <inheritdoc />
        public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // The base handles its own properties first. This override then handles tasks whose
            // Property is one of the jacquard enums; a task with any other kind of Property is
            // left to the base alone.
            base.Process(dataTaskRef, processType);
            // Each case casts the task to the generic task type matching the property's value
            // type, and picks OldValue for undo and NewValue otherwise. A task recorded with a
            // different value type would make the cast throw.
            if (dataTaskRef.Property is TableItemRefJacquardProperties)
            {
                switch ((TableItemRefJacquardProperties)dataTaskRef.Property)
                {
                    case TableItemRefJacquardProperties.ColorUsage:
                        // The value is assigned through the public setter, so replaying a task
                        // repeats the setter's side effects: the change event, SetModified and,
                        // for knitting elements, the module usage update.
                        this.ColorUsage = processType == ProcessType.Undo ? ((IDataTaskRef<JacquardUseColors>)dataTaskRef).OldValue : ((IDataTaskRef<JacquardUseColors>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefJacquardProperties.Description:
                        this.Description = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefJacquardProperties.IndexOfReliefColor:
                        this.IndexOfReliefColor = processType == ProcessType.Undo ? ((IDataTaskRef<int>)dataTaskRef).OldValue : ((IDataTaskRef<int>)dataTaskRef).NewValue;
                        break;

                    // Replaying this task writes the color into the color table entry through
                    // ColorTableDataColor. If that entry cannot be found at replay time, the
                    // setter leaves the color unchanged.
                    case TableItemRefJacquardProperties.ColorTableDataColor:
                        this.ColorTableDataColor = processType == ProcessType.Undo ? ((IDataTaskRef<DataColor>)dataTaskRef).OldValue : ((IDataTaskRef<DataColor>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefJacquardProperties.JacquardKnittingElement:
                        this.JacquardKnittingElement = processType == ProcessType.Undo ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefJacquardProperties.JacquardType:
                        this.JacquardType = processType == ProcessType.Undo ? ((IDataTaskRef<ModuleSubTypes>)dataTaskRef).OldValue : ((IDataTaskRef<ModuleSubTypes>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefJacquardProperties.KnittingLayer:
                        this.KnittingLayer = processType == ProcessType.Undo ? ((IDataTaskRef<KwLayer>)dataTaskRef).OldValue : ((IDataTaskRef<KwLayer>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefJacquardProperties.KnittingTechnology:
                        this.KnittingTechnology = processType == ProcessType.Undo ? ((IDataTaskRef<KnittingTechnology>)dataTaskRef).OldValue : ((IDataTaskRef<KnittingTechnology>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefJacquardProperties.NetBackNarrowerKnittingElement:
                        this.NetBackNarrowerKnittingElement = processType == ProcessType.Undo ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefJacquardProperties.NetBackNarrowerWidth:
                        this.NetBackNarrowerWidth = processType == ProcessType.Undo ? ((IDataTaskRef<int>)dataTaskRef).OldValue : ((IDataTaskRef<int>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefJacquardProperties.Offset:
                        this.Offset = processType == ProcessType.Undo ? ((IDataTaskRef<Position<int>>)dataTaskRef).OldValue : ((IDataTaskRef<Position<int>>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefJacquardProperties.OffsetTransitionStart:
                        this.OffsetTransitionStart = processType == ProcessType.Undo ? ((IDataTaskRef<int>)dataTaskRef).OldValue : ((IDataTaskRef<int>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefJacquardProperties.PictureSide:
                        this.PictureSide = processType == ProcessType.Undo ? ((IDataTaskRef<JacquardPictureSide>)dataTaskRef).OldValue : ((IDataTaskRef<JacquardPictureSide>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefJacquardProperties.SortIndex:
                        this.SortIndex = processType == ProcessType.Undo ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefJacquardProperties.StitchLengthUsage:
                        this.StitchLengthUsage = processType == ProcessType.Undo ? ((IDataTaskRef<JacquardUseOfStitchLength>)dataTaskRef).OldValue : ((IDataTaskRef<JacquardUseOfStitchLength>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefJacquardProperties.UseSecondColorSequence:
                        this.UseSecondColorSequence = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefJacquardProperties.NetPickupIntarsiaKnittingElement:
                        this.NetPickupIntarsiaKnittingElement = processType == ProcessType.Undo ? ((IDataTaskRef<UnionKeKeyOrId?>)dataTaskRef).OldValue : ((IDataTaskRef<UnionKeKeyOrId?>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefJacquardProperties.NetPickupBlockKnittingElement:
                        this.NetPickupBlockKnittingElement = processType == ProcessType.Undo ? ((IDataTaskRef<UnionKeKeyOrId?>)dataTaskRef).OldValue : ((IDataTaskRef<UnionKeKeyOrId?>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefJacquardProperties.NetPickupBlockColorKey:
                        this.NetPickupBlockColorKey = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefJacquardProperties.NetEndBlockColorKey:
                        this.NetEndBlockColorKey = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefJacquardProperties.NetEndBlockKnittingElement:
                        this.NetEndBlockKnittingElement = processType == ProcessType.Undo ? ((IDataTaskRef<UnionKeKeyOrId?>)dataTaskRef).OldValue : ((IDataTaskRef<UnionKeKeyOrId?>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefJacquardProperties.JacquardSystemWorkflow:
                        this.JacquardSystemWorkflow = processType == ProcessType.Undo ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
                        break;

                    default:
                        // A jacquard property without a case here throws. A new property that
                        // records undo tasks needs its own case, or undo and redo of that property
                        // fail.
                        throw new ArgumentOutOfRangeException();
                }
            }
            else if (dataTaskRef.Property is JacquardColorItemsCollectionChangeType)
            {
                switch ((JacquardColorItemsCollectionChangeType)dataTaskRef.Property)
                {
                    case JacquardColorItemsCollectionChangeType.Added:
                        // Added tasks carry the item as NewValue. Undo removes that instance, and
                        // redo adds it again through AddJacquardColorItem, which repeats the bare
                        // and duplicate checks.
                        if (((IDataTaskRef<JacquardColorItemRef>)dataTaskRef).NewValue != null)
                        {
                            if (processType == ProcessType.Undo)
                            {
                                // The return value is ignored: if the instance is no longer in the
                                // list, nothing changes.
                                RemoveJacquardColorItem(((IDataTaskRef<JacquardColorItemRef>)dataTaskRef).NewValue);
                            }
                            else
                            {
                                AddJacquardColorItem(((IDataTaskRef<JacquardColorItemRef>)dataTaskRef).NewValue);
                            }
                        }
                        break;

                    case JacquardColorItemsCollectionChangeType.Removed:
                        if (((IDataTaskRef<JacquardColorItemRef>)dataTaskRef).OldValue != null)
                        {
                            if (processType == ProcessType.Undo)
                            {
                                // Undoing a removal adds the same instance back. It goes to the
                                // end of the list, keeping its own sort indices, while the
                                // renumbering done during the removal is not reversed by this
                                // call.
                                AddJacquardColorItem(((IDataTaskRef<JacquardColorItemRef>)dataTaskRef).OldValue);
                            }
                            else
                            {
                                RemoveJacquardColorItem(((IDataTaskRef<JacquardColorItemRef>)dataTaskRef).OldValue);
                            }
                        }
                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Writes this entry into targetNode and returns it, or returns null when the schema gives
        /// -1 for the dataset or the node ends up with no attributes. Only dataset version 5 has a
        /// format here; any other version throws.
        /// </summary>
        public override System.Xml.Linq.YElement Save(IStorageSchema schema, System.Xml.Linq.YElement targetNode)
        {
            // The dataset160 entry of the schema selects the format. A value of -1 skips all
            // writing, and the method returns null.
            int dataSetVersion = schema[StorageDataIdentifier.dataset160];
            if (dataSetVersion != -1)
            {
                // Each supported dataset version gets its own case. Load reads versions 4 and 5,
                // but this method writes only version 5.
                switch (dataSetVersion)
                {
                    case 5:
                        // Most attributes are written only when they differ from their default, so
                        // Load leaves those fields at their initial values when the attribute is
                        // absent. An empty description is not written.
                        if (!string.IsNullOrEmpty(this.description))
                        {
                            targetNode.SetAttributeValue("t1", this.description);
                        }

                        // The t2, u0, u4 and u5 attributes are written unconditionally, whatever
                        // the enum value.
                        if (true /* this.colorUsage != JacquardUseColors.Undefined: other version, no such member here */)
                        {
                            targetNode.SetAttributeValue("t2", this.colorUsage);
                        }

                        // Empty knitting-element references are omitted, and Load then keeps the
                        // field's initial value.
                        if (!this.jacquardKnittingElement.IsEmpty)
                        {
                            targetNode.SetAttributeValue("t3", this.jacquardKnittingElement);
                        }

                        if (!this.netBackNarrowerKnittingElement.IsEmpty)
                        {
                            targetNode.SetAttributeValue("t4", this.netBackNarrowerKnittingElement);
                        }

                        // -1, the "no relief color" value, is not written, so Load keeps the
                        // field's initial -1.
                        if (this.indexOfReliefColor != -1)
                        {
                            targetNode.SetAttributeValue("t7", this.indexOfReliefColor);
                        }

                        if (this.jacquardType != ModuleSubTypes.Undefined)
                        {
                            targetNode.SetAttributeValue("t8", this.jacquardType);
                        }

                        if (this.knittingLayer != 0)
                        {
                            targetNode.SetAttributeValue("t9", this.knittingLayer);
                        }

                        if (true /* this.knittingTechnology != Data.PatternData.KnittingTechnology.Undefined: other version, no such member here */)
                        {
                            targetNode.SetAttributeValue("u0", this.knittingTechnology);
                        }

                        if (this.netBackNarrowerWidth != 0)
                        {
                            targetNode.SetAttributeValue("u1", this.netBackNarrowerWidth);
                        }

                        // The offset is written only when it differs from Position<int>.Empty.
                        // Load parses it back with Position<int>.TryParse.
                        if (this.offset != Position<int>.Empty)
                        {
                            targetNode.SetAttributeValue("u2", this.offset);
                        }

                        if (this.offsetTransitionStart != 0)
                        {
                            targetNode.SetAttributeValue("u3", this.offsetTransitionStart);
                        }

                        if (true /* this.pictureSide != JacquardPictureSide.Undefined: other version, no such member here */)
                        {
                            targetNode.SetAttributeValue("u4", this.pictureSide);
                        }

                        if (true /* this.stitchLengthUsage != JacquardUseOfStitchLength.Undefined: other version, no such member here */)
                        {
                            targetNode.SetAttributeValue("u5", this.stitchLengthUsage);
                        }

                        // Only true is written; false is represented by the attribute being
                        // absent.
                        if (this.useSecondColorSequence == true)
                        {
                            targetNode.SetAttributeValue("u6", this.useSecondColorSequence);
                        }

                        if (this.sortIndex != 0)
                        {
                            // The ushort values are widened to int before they are written, here
                            // and for the key and workflow attributes below.
                            targetNode.SetAttributeValue("u7", (int)this.sortIndex);
                        }

                        // Only the numeric Key of each Key16 is stored. A Key of 0 is treated as
                        // unset and omitted.
                        if (this.colorTableColorKey.Key != 0)
                        {
                            targetNode.SetAttributeValue("u8", (int)this.colorTableColorKey.Key);
                        }
                        // The nullable elements are written whenever they hold a value, even an
                        // empty one. Null values are omitted, and Load then leaves them null.
                        if (this.netPickupIntarsiaKnittingElement.HasValue)
                        {
                            targetNode.SetAttributeValue("u9", this.netPickupIntarsiaKnittingElement);
                        }
                        if (this.netPickupBlockKnittingElement.HasValue)
                        {
                            targetNode.SetAttributeValue("k0", this.netPickupBlockKnittingElement);
                        }
                        if (this.netPickupBlockColorKey.Key != 0)
                        {
                            targetNode.SetAttributeValue("k1", (int)this.netPickupBlockColorKey.Key);
                        }
                        if (this.netEndBlockKnittingElement.HasValue)
                        {
                            targetNode.SetAttributeValue("k2", this.netEndBlockKnittingElement);
                        }
                        if (this.netEndBlockColorKey.Key != 0)
                        {
                            targetNode.SetAttributeValue("k3", (int)this.netEndBlockColorKey.Key);
                        }
                        if (this.jacquardSystemWorkflow != 0)
                        {
                            targetNode.SetAttributeValue("k4", (int)this.jacquardSystemWorkflow);
                        }
                        // Each color item writes itself into its own n0 child element, in list
                        // order, not sorted by either sequence.
                        foreach (JacquardColorItemRef item in this.colorItems)
                        {
                            targetNode.Add(item.Save(schema, new System.Xml.Linq.YElement("n0")));
                        }

                        // The base data is nested in a pb child element rather than written onto
                        // this node, and Load reads it back from that child through base.Load.
                        targetNode.Add(base.Save(schema, new System.Xml.Linq.YElement("pb")));

                        // The version attribute v is added only when something else was written,
                        // so a node with nothing in it carries no version.
                        if (targetNode.HasAttributes || targetNode.HasElements)
                        {
                            targetNode.SetAttributeValue("v", dataSetVersion);
                        }
                        break;

                    default:
                        // Any dataset version other than 5 throws VersionNotFoundException with
                        // the type name and the version number.
                        throw new System.Data.VersionNotFoundException(this.GetType().FullName + ": " + dataSetVersion);
                }

                // A node that has child elements but no attributes is not returned; the method
                // falls through to return null.
                if (targetNode.HasAttributes)
                {
                    return targetNode;
                }
            }
            // Reached when the schema gives no dataset version, or when no attributes were
            // written.
            return null;
        }

        public override bool Load(System.Xml.Linq.YElement node)
        {
            // Reads the v attribute. Versions 4 and 5 are parsed, an unsupported version is
            // reported but still returns true, and a missing version returns false. Fields are
            // written directly, not through the setters, so loading records no undo tasks, raises
            // no events and does not update usage.
            int version = node.VersionAttribute();
            // Without a v attribute, nothing is read; the else branch reports a wrong node and
            // returns false.
            if (version != -1)
            {
                int dataSetVersion = version;
                switch (dataSetVersion)
                {
                    // Version 4 reads the same attributes and child elements as version 5, except
                    // that it has no k4 case. In version 4, a k4 attribute falls to the default
                    // branch and is ignored with a warning.
                    case 4:
                        // The iterator returns -1 when no attributes remain. Every case ends with
                        // continue, so each attribute is handled once, and a failed attribute does
                        // not stop the ones after it.
                        for (System.Xml.Linq.XmlKind attribColNameKind = node.AttribIteratorXmlKindFirst(); (int)attribColNameKind != -1; attribColNameKind = node.AttribIteratorXmlKindNext())
                        {
                            switch (attribColNameKind)
                            {
                                // The version attribute was already read by VersionAttribute and
                                // is skipped here.
                                case XmlKind.Version: // v
                                    continue;

                                case XmlKind.t1: // description
                                    // For the description, the error names the attribute with
                                    // AttribIteratorName, where the other cases pass the attribute
                                    // kind.
                                    if (!node.AttribIteratorValue(out this.description))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, false);
                                    }

                                    continue;

                                case XmlKind.t2: // color usage
                                    string colorUsageText;
                                    // Enum.TryParse accepts both names and numeric strings. On
                                    // failure it sets the field to the enum's default value, so a
                                    // bad value leaves the field at zero, not at the value it had
                                    // before Load.
                                    if (node.AttribIteratorValue(out colorUsageText) &&
                                        Enum.TryParse(colorUsageText, out this.colorUsage))
                                    {
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribColNameKind, FileReport.ErrorType.InvalidValue, false);
                                    }

                                    continue;

                                case XmlKind.t3: // knit. element
                                    string knittingElementText;
                                    if (node.AttribIteratorValue(out knittingElementText) &&
                                        UnionKeKeyOrId.TryParse(knittingElementText, out this.jacquardKnittingElement))
                                    {
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribColNameKind, FileReport.ErrorType.InvalidValue, false);
                                    }

                                    continue;

                                case XmlKind.t4: // net back narrower knitting element
                                    string netBackNarrowerKnittingElementText;
                                    if (node.AttribIteratorValue(out netBackNarrowerKnittingElementText) &&
                                        UnionKeKeyOrId.TryParse(netBackNarrowerKnittingElementText, out this.netBackNarrowerKnittingElement))
                                    {
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribColNameKind, FileReport.ErrorType.InvalidValue, false);
                                    }

                                    continue;

                                case XmlKind.t7: //  indexOfReliefColor
                                    // The integer is read straight into the field; the error is
                                    // reported when AttribIteratorValue returns false.
                                    if (node.AttribIteratorValue(out this.indexOfReliefColor))
                                    {
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribColNameKind, FileReport.ErrorType.InvalidValue, false);
                                    }

                                    continue;


                                case XmlKind.t8: // jac. type
                                    string jacquardTypeText;
                                    if (node.AttribIteratorValue(out jacquardTypeText) &&
                                       Enum.TryParse(jacquardTypeText, out this.jacquardType))
                                    {
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribColNameKind, FileReport.ErrorType.InvalidValue, false);
                                    }

                                    continue;

                                case XmlKind.t9: // knitting layer
                                    string knittingLayerText;
                                    if (node.AttribIteratorValue(out knittingLayerText) &&
                                        Enum.TryParse(knittingLayerText, out this.knittingLayer))
                                    {
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribColNameKind, FileReport.ErrorType.InvalidValue, false);
                                    }

                                    continue;

                                case XmlKind.u0: // knitting technology
                                    string knittingTechnologyText;
                                    if (node.AttribIteratorValue(out knittingTechnologyText) &&
                                        Enum.TryParse(knittingTechnologyText, out this.knittingTechnology))
                                    {
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribColNameKind, FileReport.ErrorType.InvalidValue, false);
                                    }

                                    continue;

                                case XmlKind.u1: // back narrower width
                                    if (node.AttribIteratorValue(out this.netBackNarrowerWidth))
                                    {
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribColNameKind, FileReport.ErrorType.InvalidValue, false);
                                    }

                                    continue;

                                case XmlKind.u2: // offset
                                    string offsetText;
                                    if (node.AttribIteratorValue(out offsetText) &&
                                        Position<int>.TryParse(offsetText, out this.offset))
                                    {
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribColNameKind, FileReport.ErrorType.InvalidValue, false);
                                    }

                                    continue;

                                case XmlKind.u3: // offset transition start
                                    if (node.AttribIteratorValue(out this.offsetTransitionStart))
                                    {
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribColNameKind, FileReport.ErrorType.InvalidValue, false);
                                    }

                                    continue;

                                case XmlKind.u4: // picture side
                                    string pictureSideText;
                                    if (node.AttribIteratorValue(out pictureSideText) &&
                                        Enum.TryParse(pictureSideText, out this.pictureSide))
                                    {
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribColNameKind, FileReport.ErrorType.InvalidValue, false);
                                    }

                                    continue;

                                case XmlKind.u5: // use stitch length
                                    string stitchLengthUsageText;
                                    if (node.AttribIteratorValue(out stitchLengthUsageText) &&
                                        Enum.TryParse(stitchLengthUsageText, out this.stitchLengthUsage))
                                    {
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribColNameKind, FileReport.ErrorType.InvalidValue, false);
                                    }

                                    continue;

                                case XmlKind.u6: // use second primary color sequence
                                    if (node.AttribIteratorValue(out this.useSecondColorSequence))
                                    {
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribColNameKind, FileReport.ErrorType.InvalidValue, false);
                                    }

                                    continue;

                                case XmlKind.u7: // sort index
                                    if (node.AttribIteratorValue(out this.sortIndex))
                                    {
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribColNameKind, FileReport.ErrorType.InvalidValue, false);
                                    }

                                    continue;

                                case XmlKind.u8: // color table color key
                                    if (node.AttribIteratorValue(out this.colorTableColorKey))
                                    {
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribColNameKind, FileReport.ErrorType.InvalidValue, false);
                                    }

                                    continue;

                                case XmlKind.u9: // knit element net pickup int.
                                    // The nullable field is assigned only when parsing succeeds,
                                    // by way of the local variable. On failure the field keeps its
                                    // previous value, which is null on a fresh item.
                                    string netPickupIntarsiaKnittingElementText;
                                    UnionKeKeyOrId netPickupIntarsiaKnittingElement;
                                    if (node.AttribIteratorValue(out netPickupIntarsiaKnittingElementText) &&
                                        UnionKeKeyOrId.TryParse(netPickupIntarsiaKnittingElementText, out netPickupIntarsiaKnittingElement))
                                    {
                                        this.netPickupIntarsiaKnittingElement = netPickupIntarsiaKnittingElement;
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribColNameKind, FileReport.ErrorType.InvalidValue, false);
                                    }

                                    continue;

                                case XmlKind.k0: // knit element net pickup block
                                    string netPickupBlockKnittingElementText;
                                    UnionKeKeyOrId netPickupBlockKnittingElement;
                                    if (node.AttribIteratorValue(out netPickupBlockKnittingElementText) &&
                                        UnionKeKeyOrId.TryParse(netPickupBlockKnittingElementText, out netPickupBlockKnittingElement))
                                    {
                                        this.netPickupBlockKnittingElement = netPickupBlockKnittingElement;
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribColNameKind, FileReport.ErrorType.InvalidValue, false);
                                    }

                                    continue;
                                // The Key16 is read directly into the field, the counterpart of
                                // Save writing only its numeric Key as k1.
                                case XmlKind.k1:
                                    if (node.AttribIteratorValue(out this.netPickupBlockColorKey))
                                    {
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribColNameKind, FileReport.ErrorType.InvalidValue, false);
                                    }
                                    continue;
                                case XmlKind.k2:
                                    string netEndBlockKnittingElementText;
                                    UnionKeKeyOrId netEndBlockKnittingElement;
                                    if (node.AttribIteratorValue(out netEndBlockKnittingElementText) &&
                                        UnionKeKeyOrId.TryParse(netEndBlockKnittingElementText, out netEndBlockKnittingElement))
                                    {
                                        this.netEndBlockKnittingElement = netEndBlockKnittingElement;
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribColNameKind, FileReport.ErrorType.InvalidValue, false);
                                    }

                                    continue;
                                case XmlKind.k3:
                                    if (node.AttribIteratorValue(out this.netEndBlockColorKey))
                                    {
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribColNameKind, FileReport.ErrorType.InvalidValue, false);
                                    }
                                    continue;

                                // Unknown attributes are reported as ignored. The break leaves
                                // only the switch, so the loop goes on to the next attribute, the
                                // same as continue.
                                default:
                                    FileReportWriter.AddWarning(node.Name.LocalName, attribColNameKind, FileReport.WarningType.ValueIgnored);
                                    break;
                            }
                        }
                        // Child elements are walked after all attributes. Each n0 child becomes a
                        // color item, and the pb child holds the base data.
                        for (System.Xml.Linq.XmlKind elColNameKind = node.ElementIteratorXmlKindFirst(out System.Xml.Linq.YElement elChild); (int)elColNameKind != -1; elColNameKind = node.ElementIteratorXmlKindNext(elChild))
                        {
                            switch (elColNameKind)
                            {
                                case XmlKind.n0: // color item
                                    // The item is built with this entry as its parent, so no
                                    // Relocate call is needed.
                                    JacquardColorItemRef colorItem = new JacquardColorItemRef(this);
                                    if (!colorItem.Load(elChild))
                                    {
                                        // A color item that fails to load aborts the whole load
                                        // and returns false. Items already added stay in the list,
                                        // and the rest of the elements are not read.
                                        return false;
                                    }

                                    // Loaded items are appended directly, without the
                                    // duplicate-key and bare checks and without usage
                                    // registration. Their sort indices come from their own saved
                                    // data.
                                    this.colorItems.Add(colorItem);
                                    continue;

                                // The base data is loaded from its own child element. A failure
                                // there returns false, as a failed color item does.
                                case XmlKind.pb: // jacquard settings
                                    if (!base.Load(elChild))
                                    {
                                        return false;
                                    }

                                    continue;

                                default:
                                    FileReportWriter.AddWarning(node.Name.LocalName, elChild.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                    break;
                            }
                        }
                        break;
                    // Version 5 matches version 4, with one more attribute: k4, the jacquard
                    // system workflow.
                    case 5:
                        for (System.Xml.Linq.XmlKind attribColNameKind = node.AttribIteratorXmlKindFirst(); (int)attribColNameKind != -1; attribColNameKind = node.AttribIteratorXmlKindNext())
                        {
                            switch (attribColNameKind)
                            {
                                case XmlKind.Version: // v
                                    continue;

                                case XmlKind.t1: // description
                                    if (node.AttribIteratorValue(out this.description))
                                    {
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, false);
                                    }

                                    continue;

                                case XmlKind.t2: // color usage
                                    string colorUsageText;
                                    if (node.AttribIteratorValue(out colorUsageText) &&
                                        Enum.TryParse(colorUsageText, out this.colorUsage))
                                    {
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribColNameKind, FileReport.ErrorType.InvalidValue, false);
                                    }

                                    continue;

                                case XmlKind.t3: // knit. element
                                    string knittingElementText;
                                    if (node.AttribIteratorValue(out knittingElementText) &&
                                        UnionKeKeyOrId.TryParse(knittingElementText, out this.jacquardKnittingElement))
                                    {
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribColNameKind, FileReport.ErrorType.InvalidValue, false);
                                    }

                                    continue;

                                case XmlKind.t4: // net back narrower knitting element
                                    string netBackNarrowerKnittingElementText;
                                    if (node.AttribIteratorValue(out netBackNarrowerKnittingElementText) &&
                                        UnionKeKeyOrId.TryParse(netBackNarrowerKnittingElementText, out this.netBackNarrowerKnittingElement))
                                    {
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribColNameKind, FileReport.ErrorType.InvalidValue, false);
                                    }

                                    continue;

                                case XmlKind.t7: //  indexOfReliefColor
                                    if (node.AttribIteratorValue(out this.indexOfReliefColor))
                                    {
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribColNameKind, FileReport.ErrorType.InvalidValue, false);
                                    }

                                    continue;


                                case XmlKind.t8: // jac. type
                                    string jacquardTypeText;
                                    if (node.AttribIteratorValue(out jacquardTypeText) &&
                                       Enum.TryParse(jacquardTypeText, out this.jacquardType))
                                    {
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribColNameKind, FileReport.ErrorType.InvalidValue, false);
                                    }

                                    continue;

                                case XmlKind.t9: // knitting layer
                                    string knittingLayerText;
                                    if (node.AttribIteratorValue(out knittingLayerText) &&
                                        Enum.TryParse(knittingLayerText, out this.knittingLayer))
                                    {
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribColNameKind, FileReport.ErrorType.InvalidValue, false);
                                    }

                                    continue;

                                case XmlKind.u0: // knitting technology
                                    string knittingTechnologyText;
                                    if (node.AttribIteratorValue(out knittingTechnologyText) &&
                                        Enum.TryParse(knittingTechnologyText, out this.knittingTechnology))
                                    {
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribColNameKind, FileReport.ErrorType.InvalidValue, false);
                                    }

                                    continue;

                                case XmlKind.u1: // back narrower width
                                    if (node.AttribIteratorValue(out this.netBackNarrowerWidth))
                                    {
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribColNameKind, FileReport.ErrorType.InvalidValue, false);
                                    }

                                    continue;

                                case XmlKind.u2: // offset
                                    string offsetText;
                                    if (node.AttribIteratorValue(out offsetText) &&
                                        Position<int>.TryParse(offsetText, out this.offset))
                                    {
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribColNameKind, FileReport.ErrorType.InvalidValue, false);
                                    }

                                    continue;

                                case XmlKind.u3: // offset transition start
                                    if (node.AttribIteratorValue(out this.offsetTransitionStart))
                                    {
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribColNameKind, FileReport.ErrorType.InvalidValue, false);
                                    }

                                    continue;

                                case XmlKind.u4: // picture side
                                    string pictureSideText;
                                    if (node.AttribIteratorValue(out pictureSideText) &&
                                        Enum.TryParse(pictureSideText, out this.pictureSide))
                                    {
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribColNameKind, FileReport.ErrorType.InvalidValue, false);
                                    }

                                    continue;

                                case XmlKind.u5: // use stitch length
                                    string stitchLengthUsageText;
                                    if (node.AttribIteratorValue(out stitchLengthUsageText) &&
                                        Enum.TryParse(stitchLengthUsageText, out this.stitchLengthUsage))
                                    {
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribColNameKind, FileReport.ErrorType.InvalidValue, false);
                                    }

                                    continue;

                                case XmlKind.u6: // use second primary color sequence
                                    if (node.AttribIteratorValue(out this.useSecondColorSequence))
                                    {
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribColNameKind, FileReport.ErrorType.InvalidValue, false);
                                    }

                                    continue;

                                case XmlKind.u7: // sort index
                                    if (node.AttribIteratorValue(out this.sortIndex))
                                    {
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribColNameKind, FileReport.ErrorType.InvalidValue, false);
                                    }

                                    continue;

                                case XmlKind.u8: // color table color key
                                    if (node.AttribIteratorValue(out this.colorTableColorKey))
                                    {
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribColNameKind, FileReport.ErrorType.InvalidValue, false);
                                    }

                                    continue;

                                case XmlKind.u9: // knit element net pickup int.
                                    string netPickupIntarsiaKnittingElementText;
                                    UnionKeKeyOrId netPickupIntarsiaKnittingElement;
                                    if (node.AttribIteratorValue(out netPickupIntarsiaKnittingElementText) &&
                                        UnionKeKeyOrId.TryParse(netPickupIntarsiaKnittingElementText, out netPickupIntarsiaKnittingElement))
                                    {
                                        this.netPickupIntarsiaKnittingElement = netPickupIntarsiaKnittingElement;
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribColNameKind, FileReport.ErrorType.InvalidValue, false);
                                    }

                                    continue;

                                case XmlKind.k0: // knit element net pickup block
                                    string netPickupBlockKnittingElementText;
                                    UnionKeKeyOrId netPickupBlockKnittingElement;
                                    if (node.AttribIteratorValue(out netPickupBlockKnittingElementText) &&
                                        UnionKeKeyOrId.TryParse(netPickupBlockKnittingElementText, out netPickupBlockKnittingElement))
                                    {
                                        this.netPickupBlockKnittingElement = netPickupBlockKnittingElement;
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribColNameKind, FileReport.ErrorType.InvalidValue, false);
                                    }

                                    continue;
                                case XmlKind.k1:
                                    if (node.AttribIteratorValue(out this.netPickupBlockColorKey))
                                    {
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribColNameKind, FileReport.ErrorType.InvalidValue, false);
                                    }
                                    continue;
                                case XmlKind.k2:
                                    string netEndBlockKnittingElementText;
                                    UnionKeKeyOrId netEndBlockKnittingElement;
                                    if (node.AttribIteratorValue(out netEndBlockKnittingElementText) &&
                                        UnionKeKeyOrId.TryParse(netEndBlockKnittingElementText, out netEndBlockKnittingElement))
                                    {
                                        this.netEndBlockKnittingElement = netEndBlockKnittingElement;
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribColNameKind, FileReport.ErrorType.InvalidValue, false);
                                    }

                                    continue;
                                case XmlKind.k3:
                                    if (node.AttribIteratorValue(out this.netEndBlockColorKey))
                                    {
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribColNameKind, FileReport.ErrorType.InvalidValue, false);
                                    }
                                    continue;
                                // k4 is read into jacquardSystemWorkflow as a ushort, matching the
                                // int value Save writes.
                                case XmlKind.k4:
                                    if (node.AttribIteratorValue(out this.jacquardSystemWorkflow))
                                    {
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribColNameKind, FileReport.ErrorType.InvalidValue, false);
                                    }

                                    continue;
                                default:
                                    FileReportWriter.AddWarning(node.Name.LocalName, attribColNameKind, FileReport.WarningType.ValueIgnored);
                                    break;
                            }
                        }
                        for (System.Xml.Linq.XmlKind elColNameKind = node.ElementIteratorXmlKindFirst(out System.Xml.Linq.YElement elChild); (int)elColNameKind != -1; elColNameKind = node.ElementIteratorXmlKindNext(elChild))
                        {
                            switch (elColNameKind)
                            {
                                case XmlKind.n0: // color item
                                    JacquardColorItemRef colorItem = new JacquardColorItemRef(this);
                                    if (!colorItem.Load(elChild))
                                    {
                                        return false;
                                    }

                                    this.colorItems.Add(colorItem);
                                    continue;

                                case XmlKind.pb: // jacquard settings
                                    if (!base.Load(elChild))
                                    {
                                        return false;
                                    }

                                    continue;
                                default:
                                    // Unknown child elements are reported by element name and
                                    // skipped; loading goes on.
                                    FileReportWriter.AddWarning(node.Name.LocalName, elChild.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                    break;
                            }
                        }
                        break;

                    default:
                        // An unsupported version is reported as an error, but the switch exits and
                        // the method returns true with no fields read.
                        FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                        break;

                }
            }
            else
            {
                // A node without a version is reported with the last argument set to true, unlike
                // the other reports here, which pass false, and the load fails.
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            }
            // Reached after a successful version 4 or 5 load, or after an unsupported version was
            // reported.
            return true;
        }
    }
}
