/*
 * Keeps one yarn carrier entry of a pattern table: its carrier settings, a main node of default
 * values and a dictionary of override nodes, one for each single pattern. Each public setter
 * records an undo/redo task before it changes its field, marks the owning table modified and
 * raises TableItemChanged. Process replays those tasks back through the same setters. Node edits
 * go through AddNode and RemoveNode, which record tasks, relocate the node and raise
 * NodesCollectionChanged. Save writes only non-default settings as short attributes, plus child
 * elements for the base data, the carrier data and the nodes. Load reads schema versions 5 to 13
 * straight into the fields and bypasses the setters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Infrastructure;
using System.Xml.Linq;

namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// Yarn carrier table item. Members such as modifyParent, Key, AddTransactionTask,
    /// UpdateTableUsed and UpdateModuleUsed are not declared in this class; it only decides when
    /// they are called. Changes made through the public setters and through AddNode or RemoveNode
    /// keep undo tasks, modification marks and events in step with the stored values. Load, and the
    /// dictionary clearing inside CopyTo, write state directly and produce none of these side
    /// effects.
    /// </summary>
    [DebuggerDisplay("TableItemYc = {Key}, {YarnCarrierType}, {BasePosition}")]
    internal class TableItemRefYc : TableItemRefBase, ITableItemRefYc
    {
        #region Fields
        /// <summary>
        /// These hold the subscribers of TableItemChanged and NodesCollectionChanged. The event
        /// accessors forward to Add and Remove, and the private Fire methods call FireEvent on
        /// them, so no delegate field is kept in this class.
        /// </summary>
        private readonly WeakEvent tableItemChangedEvent = new WeakEvent();
        private readonly WeakEvent collectionChangedEvent = new WeakEvent();
        /// <summary>
        /// Filled only by Load, from an n1 child element. CopyTo copies it into the target's own
        /// instance and Reset clears it. Save never writes it back, so after a load it exists only
        /// in memory and does not reach the next saved file.
        /// </summary>
        private readonly TechnicYarnData technicYarnDataForConvertOlderFileFormats;
        /// <summary>
        /// Carrier data owned by this item and created with this as its owner. Its IsUsed flag is
        /// the first condition IsUsed checks. It is saved as the n2 child element, and Reset and
        /// CopyTo hand over to its own Reset and CopyTo.
        /// </summary>
        private readonly YcData ycData;
        /// <summary>
        /// Node with the empty single-pattern key. It holds the values used when no override exists
        /// for a pattern. It is kept out of the nodes dictionary, comes first when Nodes is
        /// enumerated, is saved as the n3 element and is read back from n3 by Load.
        /// </summary>
        private readonly TableItemRefNodeYc mainNode;
        /// <summary>
        /// Starts true. Save omits t0 while the value is true and Reset sets it back to true. A
        /// missing t0 on load therefore means true, and this initializer, the Save check and Reset
        /// must agree, or a save-and-load round trip would change the value.
        /// </summary>
        private bool isValidForCurrentMachine = true;
        private BasePosition basePosition;
        private YcType yarnCarrierType;
        /// <summary>
        /// The starting width of 90 is the same number Save compares against before it writes t2,
        /// and the one Reset assigns. A file without t2 leaves 90 in place. Changing it in only one
        /// of these places would make saved files read back differently.
        /// </summary>
        private int cabinetWidth = 90;
        private bool isFullyFashionBasePosition;
        private short engagingWidthLeft;
        private short engagingWidthRight;
        private short nccValue;
        private byte yarnMeasureWheelNumber;
        private KnitInSetting knitInSetting;
        private bool isForceUseForMachine;
        /// <summary>
        /// When assigned through the property, this holds the key normalized by
        /// GetColorKeyMainNumber. Load writes the value parsed from u2 straight into it without
        /// that normalization, and Save writes its Key number as u2 when it is non-zero.
        /// </summary>
        private Key16 assignedYarnColor;
        private byte railInSen2;
        private byte railInSen3;
        private byte railInSen4;
        private BasePosition basePositionSen2;
        private BasePosition basePositionSen3;
        private BasePosition basePositionSen4;
        /// <summary>
        /// This flag and isKnitToInterspace start true. Save writes p3 and p9 only when they are
        /// false, so an absent attribute on load must mean true. Reset also restores true for both.
        /// </summary>
        private bool isKnitInBeforeStart = true;
        private bool isKnitInOppositeSide;
        private bool isKnitToInterspace = true;
        private bool isFloatFfTransition;
        /// <summary>
        /// The starting distance of 10 is mirrored in the Save check for s2 and in Reset. A file
        /// without s2 therefore loads as 10.
        /// </summary>
        private ushort borderFixationDistance = 10;
        /// <summary>
        /// Null means no yarn type is set. Save writes p6 only for a non-null value. Load assigns
        /// it only after char.TryParse succeeds, which needs exactly one character: "A" gives 'A',
        /// while "AB" or an empty string fails, reports an error and leaves the field unchanged.
        /// </summary>
        private char? yarnType;
        /// <summary>
        /// The right and left elements each pass through UpdateModuleUsed when their setters change
        /// them. In files before version 13 only s1 exists, and Load copies that value into both
        /// fields. From version 13 on, the left element has its own s5 attribute.
        /// </summary>
        private UnionKeKeyOrId borderFixationRightKnittingElement;
        private UnionKeKeyOrId borderFixationLeftKnittingElement;
        private CollectionClampUnit clampUnit;
        /// <summary>
        /// Starts empty rather than null. Save treats null and empty alike and omits s4 for both.
        /// </summary>
        private string yarnCarrierSintralName = string.Empty;
        /// <summary>
        /// Override nodes keyed by single-pattern key, at most one per key. AddNode rejects a
        /// duplicate key with ArgumentException, while Load's indexer assignment replaces an
        /// existing entry. AddNode and the RemoveNode overloads change the dictionary inside a lock
        /// on the dictionary itself.
        /// </summary>
        private readonly Dictionary<Key16, TableItemRefNodeYc> nodes = new Dictionary<Key16, TableItemRefNodeYc>();
        /// <summary>
        /// Null means no group. The setter compares nullable values, so a change from null to a key
        /// counts as a change. Save writes u3 only when a value is present, and Load fills it from
        /// a temporary so that a failed parse keeps null.
        /// </summary>
        private Key16? fournisseurGroup;
        /// <summary>
        /// Both comment strings start empty. The setters compare with ordinary string equality, so
        /// null and empty count as different values there. Save uses IsNullOrEmpty and omits t4 and
        /// u4 for either.
        /// </summary>
        private string fournisseurComment = string.Empty;
        private string comment = string.Empty;
        private bool isYRall;
        private bool isExcludingYcForClamping;
        #endregion

        #region Constructor

        /// <summary>
        /// modifyParent may be null: PhxCloneIntern passes null and then fills the new item through
        /// CopyTo. The constructor runs without any transaction or event, because it assigns fields
        /// rather than properties.
        /// </summary>
        public TableItemRefYc(TableRefBase modifyParent) : base(modifyParent)
        {
            // Each item gets its own TechnicYarnData, YcData and main node. CopyTo and Load later
            // fill these instances in place rather than replacing them, so references obtained
            // from the properties keep pointing at the objects in use.
            technicYarnDataForConvertOlderFileFormats = new TechnicYarnData();
            this.ycData = new YcData(this);
            this.mainNode = new TableItemRefNodeYc(this, Key16.Empty);
            // The main node is created with this item as owner and the empty key, then given its
            // starting values. Reset calls InitDefaults again to return it to the same state.
            this.mainNode.InitDefaults();
        }

        
        #endregion
        #region PhxClone
        /// <summary>
        /// Builds a clone by creating an unparented item and copying everything into it, key
        /// included. While copying, IsLoadingOrCloningActive is forced true and
        /// IsSendModificationToOutOfDate false. The setters that CopyTo calls on the clone
        /// therefore publish no TableItemModifyMessage. Both flags are restored before the clone is
        /// returned.
        /// </summary>
        public override ITableItemRefBase PhxCloneIntern()
        {
            // falseKombi records whether loading or cloning was already active on entry. Only when
            // it was not does this method set the flag and clear it again at the end. A clone made
            // during a load therefore leaves the outer load's flag set when it returns.
            bool falseKombi = IoStatus.IsLoadingOrCloningActive;
            if (!falseKombi)
                IoStatus.IsLoadingOrCloningActive = true;

            // The previous send flag is kept so that it can be restored exactly, whether it was
            // true or false, after copying.
            bool oldIsSendModificationToOutOfDate = IoStatus.IsSendModificationToOutOfDate;
            IoStatus.IsSendModificationToOutOfDate = false;
            
            // The clone has no table, so its setters skip SetModified through the null-conditional
            // call, and TableTechnicColor would fail on it because it reads
            // modifyParent.Presenter.
            TableItemRefYc clone = new TableItemRefYc(null);
            // With a typed TableItemRefYc argument this binds to the typed CopyTo overload.
            // Passing true makes base.CopyTo copy the key as well, so the clone carries the same
            // Key as this item.
            CopyTo(clone, true);

            if (!falseKombi)
                IoStatus.IsLoadingOrCloningActive = false;

            // Restored after copying; the loading flag was handled just above, and only when this
            // call set it.
            IoStatus.IsSendModificationToOutOfDate = oldIsSendModificationToOutOfDate;
            return clone;
        }
        
        /// <summary>Create a clone of this item.</summary>
        /// <returns>The new clone.</returns>
        public ITableItemRefYc PhxClone()
        {
            // PhxCloneIntern always builds a TableItemRefYc, which implements ITableItemRefYc, so
            // this cast cannot fail.
            return (ITableItemRefYc)PhxCloneIntern();
        }
        #endregion

        #region Events

        /// <inheritdoc />
        public event EventHandler<EventArgs<TableItemRefYcProperties>> TableItemChanged
        {
            // Subscribers are stored in tableItemChangedEvent and are called by
            // FireTableItemChangedEvent after a setter has stored its new value.
            add => tableItemChangedEvent.Add(value);
            remove => tableItemChangedEvent.Remove(value);
        }
        
        /// <summary>
        /// Raised by AddNode and RemoveNode after the dictionary has changed, with the change type
        /// and the node. The direct dictionary clearing in CopyTo and the direct inserts in Load do
        /// not raise it.
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefNodesChangeType, ITableItemRefNodeYc>> NodesCollectionChanged
        {
            add => collectionChangedEvent.Add(value);
            remove => collectionChangedEvent.Remove(value);
        }

        #endregion
        
        #region Properties

        /// <summary>
        /// The item kind reported to the base class. GetLeftHomePosition and GetRightHomePosition
        /// also pass it into the exception they throw when no home position exists.
        /// </summary>
        public override TableKind Kind => TableKind.Yc;

        /// <summary>Gets the owner table.</summary>
        [CanBeNull]
        internal new TableRefYc Table => base.Table as TableRefYc;

        /// <summary>Gets the technic color table.</summary>
        public ITableRefTechnicColor TableTechnicColor => ((Contracts.ITableYcAndTechnicPresenter)modifyParent.Presenter).TableTechnicColor;

        /// <summary>Gets technic yarn data for convert older file formats.</summary>
        [NotNull]
        internal TechnicYarnData TechnicYarnDataForConvertOlderFileFormats => technicYarnDataForConvertOlderFileFormats;

        /// <summary>Gets the Yarn Carrier data (e.g. YC position).</summary>
        IYcData ITableItemRefYc.YcData => this.ycData;
        
        /// <summary>Gets the Yarn Carrier data (e.g. YC position).</summary>
        [NotNull]
        internal YcData YcData => this.ycData;

        /// <summary>Is the item used in this pattern?</summary>
        public bool IsUsed => ycData.IsUsed || this.isForceUseForMachine || TableTechnicColor.IsYarnCarrierUsedByUsedTechnicColor(Key);

        /// <summary>
        /// Moves the item to another table, or detaches it when given null, and takes the override
        /// nodes along. Each node is relocated to this item while a table is given and to null
        /// otherwise. The main node is not in the dictionary, so this loop does not reach it.
        /// </summary>
        internal override void Relocate(TableRefBase tableRefBase)
        {
            base.Relocate(tableRefBase);

            // Relocating a node does not change the dictionary, so the dictionary can be
            // enumerated directly here without a snapshot.
            foreach (var node in this.nodes)
                node.Value.Relocate(tableRefBase != null ? this : null);
        }
        #region Properties

        /// <summary>Gets or sets a value indicating whether [is valid for current machine].</summary>
        public bool IsValidForCurrentMachine
        {
            get => this.isValidForCurrentMachine;
            set
            {
                // This is the setter pattern used throughout the class. An equal value returns at
                // once, so no task, modification mark or event is produced. Otherwise the task is
                // recorded while the field still holds the old value, because undo needs it. The
                // field is then overwritten, the parent table is marked modified if there is one,
                // and TableItemChanged names the property.
                if (this.isValidForCurrentMachine != value)
                {
                    AddTransactionTask(this.isValidForCurrentMachine, value, TableItemRefYcProperties.IsValidForCurrentMachine);
                    this.isValidForCurrentMachine = value;
                    // The null-conditional call lets items without a table, such as a fresh clone,
                    // accept changes without failing.
                    this.modifyParent?.SetModified();
                    // Raised last, so handlers that read the property back already see the new
                    // value.
                    FireTableItemChangedEvent(TableItemRefYcProperties.IsValidForCurrentMachine);
                }
            }
        }

        /// <summary>
        /// Same setter pattern. This base position is saved as u8, while the three SEN positions
        /// have their own properties and are saved as u9, p0 and p1.
        /// </summary>
        public BasePosition BasePosition
        {
            get => this.basePosition;
            set
            {
                if (this.basePosition != value)
                {
                    AddTransactionTask(this.basePosition, value, TableItemRefYcProperties.BasePosition);
                    this.basePosition = value;
                    this.modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefYcProperties.BasePosition);
                }
            }
        }

        /// <summary>
        /// The setter is internal, so code outside this assembly cannot change the type.
        /// SetTypeAndCabinetWidth, CopyTo and Process use it. Load can also rewrite the type after
        /// reading, based on Track, for versions 5 to 9.
        /// </summary>
        public YcType YarnCarrierType
        {
            get => this.yarnCarrierType;
            internal set
            {
                if (this.yarnCarrierType != value)
                {
                    AddTransactionTask(this.yarnCarrierType, value, TableItemRefYcProperties.YarnCarrierType);
                    this.yarnCarrierType = value;
                    this.modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefYcProperties.YarnCarrierType);
                }
            }
        }

        /// <summary>
        /// Internal setter, with the same pattern as the others. It is set together with the type
        /// through SetTypeAndCabinetWidth, and its default of 90 is the value Save leaves out.
        /// </summary>
        public int CabinetWidth
        {
            get => this.cabinetWidth;
            internal set
            {
                if (this.cabinetWidth != value)
                {
                    AddTransactionTask(this.cabinetWidth, value, TableItemRefYcProperties.CabinetWidth);
                    this.cabinetWidth = value;
                    this.modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefYcProperties.CabinetWidth);
                }
            }
        }

        /// <summary>
        /// Assigns the type first and then the width through their setters. Each changed value
        /// records its own task and raises its own event, so the pair shows up as two separate
        /// changes rather than one combined one. A value that is already equal produces nothing.
        /// </summary>
        public void SetTypeAndCabinetWidth(YcType type, int cabWidth)
        {
            this.YarnCarrierType = type;
            this.CabinetWidth = cabWidth;
        }

        /// <summary>
        /// Same setter pattern, saved as t3 only when true.
        /// </summary>
        public bool IsFullyFashionBasePosition
        {
            get => isFullyFashionBasePosition;
            set
            {
                if (isFullyFashionBasePosition != value)
                {
                    AddTransactionTask(isFullyFashionBasePosition, value, TableItemRefYcProperties.IsFullyFashionBasePosition);
                    this.isFullyFashionBasePosition = value;
                    this.modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefYcProperties.IsFullyFashionBasePosition);
                }
            }
        }

        /// <summary>
        /// Besides the usual steps, this setter publishes a TableItemModifyMessage for the item
        /// when IoStatus.IsSendModificationToOutOfDate is set. PhxCloneIntern clears that flag, so
        /// filling a clone publishes nothing.
        /// </summary>
        public short EngagingWidthLeft
        {
            get => this.engagingWidthLeft;
            set
            {
                if (this.engagingWidthLeft != value)
                {
                    AddTransactionTask(this.engagingWidthLeft, value, TableItemRefYcProperties.EngagingWidthLeft);
                    this.engagingWidthLeft = value;
                    this.modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefYcProperties.EngagingWidthLeft);
                    // The message is published after the event, so subscribers to TableItemChanged
                    // have seen the new width before aggregator listeners do.
                    if (IoStatus.IsSendModificationToOutOfDate)
                        EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        /// <summary>
        /// Mirrors EngagingWidthLeft, including the TableItemModifyMessage when the send flag is
        /// set. Saved as t7 only when non-zero.
        /// </summary>
        public short EngagingWidthRight
        {
            get => this.engagingWidthRight;
            set
            {
                if (this.engagingWidthRight != value)
                {
                    AddTransactionTask(this.engagingWidthRight, value, TableItemRefYcProperties.EngagingWidthRight);
                    this.engagingWidthRight = value;
                    this.modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefYcProperties.EngagingWidthRight);
                    if (IoStatus.IsSendModificationToOutOfDate)
                        EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        /// <summary>
        /// Also publishes TableItemModifyMessage when the send flag is set. The short value is
        /// saved as t8 only when non-zero.
        /// </summary>
        public short NCCValue
        {
            get => nccValue;
            set
            {
                if (nccValue != value)
                {
                    AddTransactionTask(nccValue, value, TableItemRefYcProperties.NCCValue);
                    this.nccValue = value;
                    this.modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefYcProperties.NCCValue);
                    if (IoStatus.IsSendModificationToOutOfDate)
                        EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        /// <summary>
        /// Plain setter pattern. Load reads it from u1 only from version 7 on, so an item loaded
        /// from a version 5 or 6 file keeps whatever value it had before the load.
        /// </summary>
        public bool IsYRall
        {
            get => this.isYRall;
            set
            {
                if (this.isYRall != value)
                {
                    this.AddTransactionTask(this.isYRall, value, TableItemRefYcProperties.IsYRall);
                    this.isYRall = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefYcProperties.IsYRall);
                }
            }
        }

        /// <summary>
        /// Stored in files under t9 as the enum value and parsed back with Enum.TryParse. Reset
        /// assigns StopAtShapeEdge.
        /// </summary>
        public KnitInSetting KnitInSetting
        {
            get => this.knitInSetting;
            set
            {
                if (this.knitInSetting != value)
                {
                    AddTransactionTask(this.knitInSetting, value, TableItemRefYcProperties.KnitInSetting);
                    this.knitInSetting = value;
                    this.modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefYcProperties.KnitInSetting);
                }
            }
        }

        /// <summary>
        /// One of the three conditions checked by IsUsed. When it is true the item counts as used,
        /// and the check against the technic colour table is skipped by the short-circuiting or.
        /// </summary>
        public bool IsForceUseForMachine
        {
            get => this.isForceUseForMachine;
            set
            {
                if (this.isForceUseForMachine != value)
                {
                    AddTransactionTask(this.isForceUseForMachine, value, TableItemRefYcProperties.IsForceUseForMachine);
                    this.isForceUseForMachine = value;
                    this.modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefYcProperties.IsForceUseForMachine);
                }
            }
        }

        /// <summary>
        /// Saved as s0 only when true, and read back only by the version 12 and 13 branches of
        /// Load.
        /// </summary>
        public bool IsExcludingYcForClamping
        {
            get => this.isExcludingYcForClamping;
            set
            {
                if (this.isExcludingYcForClamping != value)
                {
                    AddTransactionTask(this.isExcludingYcForClamping, value, TableItemRefYcProperties.IsExcludingYcForClamping);
                    this.isExcludingYcForClamping = value;
                    this.modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefYcProperties.IsExcludingYcForClamping);
                }
            }
        }

        /// <summary>
        /// UpdateTableUsed receives the old and new wheel numbers wrapped as Key16 values, together
        /// with TableKind.YarnMeasureWheel and this item. It reads the field's old value, so it
        /// must run before the assignment. For example, changing 3 to 5 passes Key16(3) and
        /// Key16(5). Load writes the field directly and does not make this call.
        /// </summary>
        public byte YarnMeasureWheelNumber
        {
            get => this.yarnMeasureWheelNumber;
            set
            {
                if (yarnMeasureWheelNumber != value)
                {
                    AddTransactionTask(this.yarnMeasureWheelNumber, value, TableItemRefYcProperties.YarnMeasureWheelNumber);
                    UpdateTableUsed(new Key16(this.yarnMeasureWheelNumber), new Key16(value), TableKind.YarnMeasureWheel, this);
                    this.yarnMeasureWheelNumber = value;
                    this.modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefYcProperties.YarnMeasureWheelNumber);
                }
            }
        }

        /// <summary>
        /// Derived from Key and not stored. Keys 65 to 128 map to tracks numbered from 1 by
        /// dividing their offset from 65 by ValueRanges.Pattern_MaxCntYcPerTrack; any other key
        /// gives 0. Key 65 is track 1 whatever the per-track count is, while keys 64 and 129 give
        /// 0. Load uses this value to choose a carrier type after reading AutarcWarpHole.
        /// </summary>
        public byte Track
        {
            get
            {
                switch (Key.Key)
                {
                    case >= 65 and <= 128:
                        // Integer division groups consecutive keys into one track. The offset is
                        // at most 63, so the result fits in a byte for any positive per-track
                        // count.
                        return (byte)((Key.Key - 65) / ValueRanges.Pattern_MaxCntYcPerTrack + 1);
                    default:
                        return 0;
                }
            }
        }


        /// <inheritdoc />
        ITableRefYc ITableItemRefYc.Table => (ITableRefYc)this.modifyParent;

        /// <summary>Gets or sets the color.</summary>
        public Key16 AssignedYarnColor
        {
            get => assignedYarnColor;
            set
            {
                // Change detection compares the raw keys, but what is stored is a new Key16 built
                // from GetColorKeyMainNumber of the incoming value. That normalized key is also
                // the new value recorded in the task, so undo and redo replay the normalized key.
                if (assignedYarnColor.Key != value.Key)
                {
                    var tempValue = new Key16(value.GetColorKeyMainNumber());
                    AddTransactionTask(assignedYarnColor, tempValue, TableItemRefYcProperties.AssignedYarnColor);
                    assignedYarnColor = tempValue;
                    this.modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefYcProperties.AssignedYarnColor);
                }
            }
        }

        /// <summary>Gets or sets the Fournisseur Group.</summary>
        public Key16? FournisseurGroup
        {
            get => fournisseurGroup;
            set
            {
                // Lifted nullable comparison: null to a key, a key to null and one key to another
                // all count as changes. Like the engaging widths, this setter also publishes
                // TableItemModifyMessage when the send flag is set.
                if (fournisseurGroup != value)
                {
                    AddTransactionTask(fournisseurGroup, value, TableItemRefYcProperties.FournisseurGroup);
                    fournisseurGroup = value;
                    this.modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefYcProperties.FournisseurGroup);
                    if (IoStatus.IsSendModificationToOutOfDate)
                        EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        /// <summary>Gets or sets the Fournisseur Comment.</summary>
        public string FournisseurComment
        {
            get => fournisseurComment;
            set
            {
                // Ordinary string comparison, so replacing null with an empty string counts as a
                // change and records a task, even though Save writes nothing for either value.
                if (fournisseurComment != value)
                {
                    AddTransactionTask(fournisseurComment, value, TableItemRefYcProperties.FournisseurComment);
                    fournisseurComment = value;
                    this.modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefYcProperties.FournisseurComment);
                }
            }
        }

        /// <summary>Gets or sets the comment.</summary>
        public string Comment
        {
            get => comment;
            set
            {
                // Same string setter pattern as FournisseurComment. Saved as u4 when it is neither
                // null nor empty, and read back by Load from version 8 on.
                if (comment != value)
                {
                    AddTransactionTask(comment, value, TableItemRefYcProperties.Comment);
                    comment = value;
                    this.modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefYcProperties.Comment);
                }
            }
        }

        public byte RailInSEN2
        {
            get => railInSen2;
            set
            {
                // The rail numbers for SEN2 to SEN4 are bytes saved as u5, u6 and u7, each only
                // when non-zero. Every Load branch reads them.
                if (railInSen2 != value)
                {
                    AddTransactionTask(railInSen2, value, TableItemRefYcProperties.RailInSEN2);
                    railInSen2 = value;
                    this.modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefYcProperties.RailInSEN2);
                }
            }
        }

        public byte RailInSEN3
        {
            get => railInSen3;
            set
            {
                if (railInSen3 != value)
                {
                    AddTransactionTask(railInSen3, value, TableItemRefYcProperties.RailInSEN3);
                    railInSen3 = value;
                    this.modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefYcProperties.RailInSEN3);
                }
            }
        }

        public byte RailInSEN4
        {
            get => railInSen4;
            set
            {
                if (railInSen4 != value)
                {
                    AddTransactionTask(railInSen4, value, TableItemRefYcProperties.RailInSEN4);
                    railInSen4 = value;
                    this.modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefYcProperties.RailInSEN4);
                }
            }
        }

        public BasePosition BasePositionSEN2
        {
            get => basePositionSen2;
            set
            {
                // The SEN2 to SEN4 base positions are saved as u9, p0 and p1 when they differ from
                // the enum default, and parsed back by name through Enum.TryParse.
                if (basePositionSen2 != value)
                {
                    AddTransactionTask(basePositionSen2, value, TableItemRefYcProperties.BasePositionSEN2);
                    basePositionSen2 = value;
                    this.modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefYcProperties.BasePositionSEN2);
                }
            }
        }

        public BasePosition BasePositionSEN3
        {
            get => basePositionSen3;
            set
            {
                if (basePositionSen3 != value)
                {
                    AddTransactionTask(basePositionSen3, value, TableItemRefYcProperties.BasePositionSEN3);
                    basePositionSen3 = value;
                    this.modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefYcProperties.BasePositionSEN3);
                }
            }
        }

        public BasePosition BasePositionSEN4
        {
            get => basePositionSen4;
            set
            {
                if (basePositionSen4 != value)
                {
                    AddTransactionTask(basePositionSen4, value, TableItemRefYcProperties.BasePositionSEN4);
                    basePositionSen4 = value;
                    this.modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefYcProperties.BasePositionSEN4);
                }
            }
        }

        public bool IsKnitInOppositeSide
        {
            get => isKnitInOppositeSide;
            set
            {
                // Saved as p5 only when true. Every Load branch from version 5 on reads it.
                if (isKnitInOppositeSide != value)
                {
                    AddTransactionTask(isKnitInOppositeSide, value, TableItemRefYcProperties.IsKnitInOppositeSide);
                    isKnitInOppositeSide = value;
                    this.modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefYcProperties.IsKnitInOppositeSide);
                }
            }
        }

        public bool IsFloatFFTransition
        {
            get => isFloatFfTransition;
            set
            {
                // Saved as p4 only when true, using the same setter pattern.
                if (isFloatFfTransition != value)
                {
                    AddTransactionTask(isFloatFfTransition, value, TableItemRefYcProperties.IsFloatFFTransition);
                    isFloatFfTransition = value;
                    this.modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefYcProperties.IsFloatFFTransition);
                }
            }
        }

        public bool IsKnitInBeforeStart
        {
            get => this.isKnitInBeforeStart;
            set
            {
                // Starts true, and Reset restores true. Save writes p3 only when the value is
                // false.
                if (this.isKnitInBeforeStart != value)
                {
                    AddTransactionTask(this.isKnitInBeforeStart, value, TableItemRefYcProperties.IsKnitInBeforeStart);
                    this.isKnitInBeforeStart = value;
                    this.modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefYcProperties.IsKnitInBeforeStart);
                }
            }
        }

        public UnionKeKeyOrId BorderFixationRightKnittingElement
        {
            get => borderFixationRightKnittingElement;
            set
            {
                // UpdateModuleUsed receives the previous and new knitting element plus this item
                // before the field changes, because it needs the old value. Replaying undo through
                // Process runs the same call in the opposite direction.
                if (borderFixationRightKnittingElement != value)
                {
                    AddTransactionTask(borderFixationRightKnittingElement, value, TableItemRefYcProperties.BorderFixationRightKnittingElement);
                    UpdateModuleUsed(borderFixationRightKnittingElement, value, this);
                    borderFixationRightKnittingElement = value;
                    this.modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefYcProperties.BorderFixationRightKnittingElement);
                }
            }
        }

        public UnionKeKeyOrId BorderFixationLeftKnittingElement
        {
            get => borderFixationLeftKnittingElement;
            set
            {
                // Same steps as the right element, including UpdateModuleUsed. Save writes this
                // value as s5 only under schema version 13; under version 12 only the right
                // element is written, and loading copies it into both.
                if (borderFixationLeftKnittingElement != value)
                {
                    AddTransactionTask(borderFixationLeftKnittingElement, value, TableItemRefYcProperties.BorderFixationLeftKnittingElement);
                    UpdateModuleUsed(borderFixationLeftKnittingElement, value, this);
                    borderFixationLeftKnittingElement = value;
                    this.modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefYcProperties.BorderFixationLeftKnittingElement);
                }
            }
        }

        public ushort BorderFixationDistance
        {
            get => borderFixationDistance;
            set
            {
                // Saved as s2 only when it differs from 10, the field's starting value and Reset's
                // value.
                if (borderFixationDistance != value)
                {
                    AddTransactionTask(borderFixationDistance, value, TableItemRefYcProperties.BorderFixationDistance);
                    borderFixationDistance = value;
                    this.modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefYcProperties.BorderFixationDistance);

                }
            }
        }

        public char? YarnType
        {
            get => yarnType;
            set
            {
                // Nullable comparison, so null and a character, or two different characters, count
                // as a change.
                if (yarnType != value)
                {
                    AddTransactionTask(yarnType, value, TableItemRefYcProperties.YarnType);
                    yarnType = value;
                    this.modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefYcProperties.YarnType);
                }
            }
        }

        public CollectionClampUnit ClampUnit
        {
            get => clampUnit;
            set
            {
                // Saved as s3 when it is not the enum's default value, and parsed back by name
                // through Enum.TryParse.
                if (clampUnit != value)
                {
                    AddTransactionTask(clampUnit, value, TableItemRefYcProperties.ClampUnit);
                    clampUnit = value;
                    this.modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefYcProperties.ClampUnit);
                }
            }
        }

        public string YarnCarrierSintralName
        {
            get => yarnCarrierSintralName;
            set
            {
                // Saved as s4 when it is neither null nor empty, and read by Load from version 6
                // on.
                if (yarnCarrierSintralName != value)
                {
                    AddTransactionTask(yarnCarrierSintralName, value, TableItemRefYcProperties.YarnCarrierSintralName);
                    yarnCarrierSintralName = value;
                    this.modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefYcProperties.YarnCarrierSintralName);
                }
            }
        }

        public bool IsKnitToInterspace
        {
            get => this.isKnitToInterspace;
            set
            {
                // Starts true; Save writes p9 only when the value is false, and Load reads it only
                // from version 11 on.
                if (this.isKnitToInterspace != value)
                {
                    AddTransactionTask(this.isKnitToInterspace, value, TableItemRefYcProperties.IsKnitToInterspace);
                    this.isKnitToInterspace = value;
                    this.modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefYcProperties.IsKnitToInterspace);
                }
            }
        }

        #region Mainnode

        /// <inheritdoc />
        public IEnumerable<ITableItemRefNodeYc> Nodes
        {
            // Yields lazily: first the main node, then the override nodes in dictionary order.
            // Because the values are read only while the caller iterates, adding or removing nodes
            // during that enumeration makes the dictionary enumerator throw
            // InvalidOperationException.
            get
            {
                yield return this.mainNode;
                foreach (var node in this.nodes.Values)
                    yield return node;
            }
        }

        /// <inheritdoc />
        public ITableItemRefNodeYc MainNode => this.mainNode;

        #region CreateNode

        /// <inheritdoc />
        ITableItemRefNodeYc ITableItemRefNodesProviderBase<ITableItemRefNodeYc>.CreateNode(Key16 singlePatternKey)
        {
            // The factories create a node with no owner. It is tied to an item only when AddNode
            // relocates it, so a created node that is never passed to AddNode stays detached.
            return new TableItemRefNodeYc(null, singlePatternKey);
        }
        
        /// <inheritdoc />
        internal static TableItemRefNodeYc CreateNode(Key16 singlePatternKey)
        {
            // Static, so CopyTo and Load can call it by its simple name. That name binds here,
            // because the interface overload above is implemented explicitly and can't be called
            // by its simple name.
            return new TableItemRefNodeYc(null, singlePatternKey);
        }

        /// <inheritdoc />
        public ITableItemRefNodeYc CreateNode(Pattern.ISinglePatternData singlePattern)
        {
            // Uses only the key of the given single pattern. The node is detached until AddNode is
            // called.
            return new TableItemRefNodeYc(null, singlePattern.Key);
        }

        #endregion

        #region AddNode

        /// <inheritdoc />
        public void AddNode(ITableItemRefNodeYc node)
        {
            // The duplicate check runs before the type check, so even an unsupported node type
            // throws when its key is already taken. Only the dictionary is checked, so the main
            // node's empty key does not block an override that uses the empty key.
            if (this.nodes.ContainsKey(node.SinglePatternKey))
                throw new ArgumentException(@"Each single pattern can have only one node", nameof(node));

            // Nodes of any other ITableItemRefNodeYc implementation are ignored silently: no task,
            // no event and no exception.
            if (node is TableItemRefNodeYc refNodeYc)
            {
                // Relocated before insertion, so the node already points at this item when
                // handlers of the collection event see it.
                refNodeYc.Relocate(this);
                // Recording the task, inserting the node and marking the table modified happen
                // together under the dictionary lock. The event and the message come after the
                // lock is released, so handlers don't run while the lock is held.
                lock (this.nodes)
                {
                    AddTransactionTask(null, refNodeYc, TableItemRefNodesChangeType.Added);
                    this.nodes.Add(refNodeYc.SinglePatternKey, refNodeYc);
                    this.modifyParent?.SetModified();
                }

                FireCollectionChangedEvent(TableItemRefNodesChangeType.Added, refNodeYc);
                // Unlike RemoveNode, which publishes the message for the item, this publishes it
                // for the added node.
                if (IoStatus.IsSendModificationToOutOfDate)
                    EventAggregator.MultiPublish(new TableItemModifyMessage(node));
            }
        }

        #endregion

        #region RemoveNode

        /// <inheritdoc />
        public void RemoveNode(ITableItemRefNodeYc node)
        {
            // Removal uses the node's SinglePatternKey. If a different node object with the same
            // key is stored, that stored node is the one removed, while the task and event carry
            // the object that was passed in.
            if (!(node is TableItemRefNodeYc refNodeYc))
                return;

            bool remove;
            lock (this.nodes)
            {
                remove = this.nodes.Remove(refNodeYc.SinglePatternKey);
            }
            
            // A key that was not present produces no task, no event and no message, so removing
            // the same node a second time does nothing.
            if (!remove) return;
            AddTransactionTask(refNodeYc, null, TableItemRefNodesChangeType.Removed);
            // Detached after removal. Undo re-adds the node through AddNode, which relocates it
            // back to this item.
            refNodeYc.Relocate(null);
            this.modifyParent?.SetModified();

            FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, refNodeYc);
            if (IoStatus.IsSendModificationToOutOfDate)
                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
        }
        
        /// <inheritdoc />
        public void RemoveNode(Pattern.ISinglePatternData singlePattern)
        {
            // Looks up the stored node first, so that the task, the detaching and the event apply
            // to the node actually held. A pattern without an override returns at once.
            if (!this.nodes.TryGetValue(singlePattern.Key, out var refNodeYc))
                return;
            
            bool remove;
            lock (this.nodes)
            {
                remove = this.nodes.Remove(singlePattern.Key);
            }

            if (!remove) return;
            AddTransactionTask(refNodeYc, null, TableItemRefNodesChangeType.Removed);
            refNodeYc.Relocate(null);
            this.modifyParent?.SetModified();

            FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, refNodeYc);
            if (IoStatus.IsSendModificationToOutOfDate)
                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
        }

        /// <inheritdoc />
        public void RemoveNode(Key16 singlePatternKey)
        {
            // Same steps as the overload that takes a single pattern, but driven by a key alone.
            // An unknown key returns without a task or event.
            if (!this.nodes.TryGetValue(singlePatternKey, out var refNodeYc))
                return;

            bool remove;
            lock (this.nodes)
            {
                remove = this.nodes.Remove(singlePatternKey);
            }

            if (!remove) return;
            AddTransactionTask(refNodeYc, null, TableItemRefNodesChangeType.Removed);
            refNodeYc.Relocate(null);
            this.modifyParent?.SetModified();
            
            FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, refNodeYc);
            if (IoStatus.IsSendModificationToOutOfDate)
                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
        }
        
        /// <inheritdoc />
        public void RemoveInvalidNodes(Pattern.ISinglePatternData[] existingSinglePatterns)
        {
            // Keeps only overrides whose key matches an existing single pattern. Keys are compared
            // by their raw Key number, and key 0 is always kept. Example: with overrides keyed 0,
            // 3 and 7 and existing patterns 3 and 5, only the override keyed 7 is removed. Each
            // removal records its own task and raises its own event.
            var existingSinglePatternKeys = existingSinglePatterns.Select(sp => sp.Key.Key).ToHashSet();
            // ToList takes a snapshot because RemoveNode changes the dictionary, and changing a
            // dictionary while enumerating it directly would throw.
            foreach (var kvp in this.nodes.ToList())
                if (kvp.Key.Key != 0 && !existingSinglePatternKeys.Contains(kvp.Key.Key))
                    RemoveNode(kvp.Value);
        }

        #endregion

        #region node Get, Set

        /// <inheritdoc />
        public string GetDescription(Pattern.ISinglePatternData singlePattern)
        {
            // An override's description is used only when it is not null; an empty string still
            // overrides. Otherwise the main node's description is returned, which may itself be
            // null.
            return this.nodes.TryGetValue(singlePattern.Key, out var node) && node.Description != null ? node.Description : this.mainNode.Description;
        }

        /// <inheritdoc />
        public byte GetLeftHomePosition(Pattern.ISinglePatternData singlePattern)
        {
            // Lookup order: the pattern's override if it has a value, then the main node, and
            // otherwise a TableItemParameterItemValueException. Example: override without a value
            // and main node 12 returns 12; neither with a value throws. An override whose position
            // is null does not hide the main node.
            if (this.nodes.TryGetValue(singlePattern.Key, out var node))
                if (node.LeftHomePosition.HasValue)
                    return node.LeftHomePosition.Value;

            if (this.mainNode.LeftHomePosition.HasValue)
                return this.mainNode.LeftHomePosition.Value;

            throw new TableItemParameterItemValueException(this.Kind, "LeftHomePosition");
        }

        /// <inheritdoc />
        public byte GetRightHomePosition(Pattern.ISinglePatternData singlePattern)
        {
            // Same fallback as the left home position: the override's value first, then the main
            // node's, and otherwise the exception that names RightHomePosition.
            if (this.nodes.TryGetValue(singlePattern.Key, out var node))
                if (node.RightHomePosition.HasValue)
                    return node.RightHomePosition.Value;

            if (this.mainNode.RightHomePosition.HasValue)
                return this.mainNode.RightHomePosition.Value;

            throw new TableItemParameterItemValueException(this.Kind, "RightHomePosition");
        }

        /// <inheritdoc />
        public void SetDescription(Pattern.ISinglePatternData singlePattern, string value)
        {
            // An existing override is updated in place through the node's own Description setter,
            // so this item records no collection task. Otherwise a new node gets the value while
            // still detached and is then added, which records a single Added task that carries the
            // node with its value.
            if (this.nodes.TryGetValue(singlePattern.Key, out var node))
                node.Description = value;
            else
            {
                node = CreateNode(singlePattern.Key);
                // Setting a null description still creates an override. GetDescription then falls
                // back to the main node, because only non-null override descriptions win.
                node.Description = value;
                this.AddNode(node);
            }
        }

        /// <inheritdoc />
        public void SetLeftHomePosition(Pattern.ISinglePatternData singlePattern, byte value)
        {
            // An override is created whenever none exists, even if the value equals the main
            // node's. After that, GetLeftHomePosition returns the override's value for this
            // pattern.
            if (this.nodes.TryGetValue(singlePattern.Key, out var node))
                node.LeftHomePosition = value;
            else
            {
                node = CreateNode(singlePattern.Key);
                node.LeftHomePosition = value;
                this.AddNode(node);
            }
        }

        /// <inheritdoc />
        public void SetRightHomePosition(Pattern.ISinglePatternData singlePattern, byte value)
        {
            // Same create-or-update steps as SetLeftHomePosition, applied to RightHomePosition.
            if (this.nodes.TryGetValue(singlePattern.Key, out var node))
                node.RightHomePosition = value;
            else
            {
                node = CreateNode(singlePattern.Key);
                node.RightHomePosition = value;
                this.AddNode(node);
            }
        }
        #endregion
        #endregion

        #endregion

        #endregion
        
        #region Methodes

        /// <inheritdoc />
        /// <summary>Resets all properties.</summary>
        public void Reset()
        {
            // Assigns through the public setters, so each value that actually changes records its
            // own task, marks the table modified and raises its event. Values already at their
            // defaults produce nothing. The defaults used here match the field initializers and
            // the values Save leaves out, for example 90 for the cabinet width and 10 for the
            // distance.
            this.IsValidForCurrentMachine = true;
            this.BasePosition = BasePosition.Undefined;
            this.YarnCarrierType = YcType.Automatic;
            this.CabinetWidth = 90;
            this.IsFullyFashionBasePosition = false;
            this.EngagingWidthLeft = 0;
            this.EngagingWidthRight = 0;
            this.NCCValue = 0;
            this.IsYRall = false;
            this.YarnMeasureWheelNumber = 0;
            this.Comment = string.Empty;
            this.FournisseurGroup = null;
            this.fournisseurComment = string.Empty;
            this.KnitInSetting = KnitInSetting.StopAtShapeEdge;
            this.IsForceUseForMachine = false;
            // Goes through the normalizing setter; the change check compares raw keys, so an item
            // whose key is already empty records nothing.
            this.AssignedYarnColor = Key16.Empty;
            this.RailInSEN2 = 0;
            this.RailInSEN3 = 0;
            this.RailInSEN4 = 0;
            this.BasePositionSEN2 = BasePosition.Undefined;
            this.BasePositionSEN3 = BasePosition.Undefined;
            this.BasePositionSEN4 = BasePosition.Undefined;
            this.IsKnitInOppositeSide = false;
            this.IsFloatFFTransition = false;
            this.IsKnitInBeforeStart = true;
            this.IsKnitToInterspace = true;
            this.BorderFixationRightKnittingElement = KeKey16.Empty;
            this.BorderFixationLeftKnittingElement = KeKey16.Empty;
            this.BorderFixationDistance = 10;
            this.YarnType = null;
            this.clampUnit = CollectionClampUnit.Inside;
            this.IsExcludingYcForClamping = false;

            // After the item's own settings, the main node, the carrier data and the technic yarn
            // data reset themselves through their own methods.
            this.mainNode.InitDefaults();
            this.ycData.Reset();
            this.technicYarnDataForConvertOlderFileFormats.Reset();
        }

        /// <summary>
        /// The cast throws InvalidCastException when the target is not a TableItemRefYc, so only
        /// yarn carrier items can receive a copy.
        /// </summary>
        public override void CopyTo(ITableItemRefBase item, bool withKey)
        {
            this.CopyTo((TableItemRefYc)item, withKey);
        }

        /// <summary>Copies all properties to the target item.</summary>
        /// <param name="target">The target item.</param>
        /// <param name="withKey">Sets whether the copy command should also copy the key.</param>
        public void CopyTo(TableItemRefYc target, bool withKey = false)
        {
            // Copies in a fixed order: base data first, then the sub-objects, then every setting
            // through the target's setters. The target therefore records tasks, raises events and
            // runs UpdateTableUsed and UpdateModuleUsed for its own values. When called from
            // PhxCloneIntern, the IoStatus flags set there are still active.
            base.CopyTo(target, withKey);

            this.technicYarnDataForConvertOlderFileFormats.CopyTo(target.TechnicYarnDataForConvertOlderFileFormats);
            this.ycData.CopyTo(target.YcData);

            target.IsValidForCurrentMachine = this.isValidForCurrentMachine;
            target.IsValidForCurrentMachine = this.IsValidForCurrentMachine;
            // Type and width go together through SetTypeAndCabinetWidth, which assigns the type
            // before the width.
            target.SetTypeAndCabinetWidth(this.yarnCarrierType, this.cabinetWidth);
            target.BasePosition = this.basePosition;
            target.IsFullyFashionBasePosition = this.isFullyFashionBasePosition;
            target.EngagingWidthLeft = this.engagingWidthLeft;
            target.EngagingWidthRight = this.engagingWidthRight;
            target.NCCValue = this.nccValue;
            target.IsYRall = this.isYRall;
            // The target's setter runs UpdateTableUsed for the target, moving from its current
            // wheel number to the source's.
            target.YarnMeasureWheelNumber = this.yarnMeasureWheelNumber;
            target.KnitInSetting = this.knitInSetting;
            target.IsForceUseForMachine = this.isForceUseForMachine;
            // The target's setter normalizes the key again with GetColorKeyMainNumber, so a raw
            // key the source got through Load arrives normalized in the target.
            target.AssignedYarnColor = this.assignedYarnColor;
            target.RailInSEN2 = this.railInSen2;
            target.RailInSEN3 = this.railInSen3;
            target.RailInSEN4 = this.railInSen4;
            target.BasePositionSEN2 = this.basePositionSen2;
            target.BasePositionSEN3 = this.basePositionSen3;
            target.BasePositionSEN4 = this.basePositionSen4;
            target.IsKnitInBeforeStart = this.isKnitInBeforeStart;
            target.IsKnitToInterspace = this.isKnitToInterspace;
            target.IsFloatFFTransition = this.isFloatFfTransition;
            target.IsKnitInOppositeSide = this.isKnitInOppositeSide;
            target.BorderFixationRightKnittingElement = this.borderFixationRightKnittingElement;
            target.BorderFixationLeftKnittingElement = this.borderFixationLeftKnittingElement;
            target.BorderFixationDistance = this.borderFixationDistance;
            target.YarnType = this.yarnType;
            target.ClampUnit = this.clampUnit;
            target.YarnCarrierSintralName = this.yarnCarrierSintralName;
            target.FournisseurGroup = this.fournisseurGroup;
            target.FournisseurComment = this.fournisseurComment;
            target.Comment = this.comment;
            target.IsExcludingYcForClamping = this.isExcludingYcForClamping;

            // Copies into the target's existing main node instead of replacing it, so the target
            // keeps its own main node object.
            this.MainNode.CopyTo(target.MainNode);

            // The target's overrides are dropped straight from its dictionary over a ToList
            // snapshot. This bypasses RemoveNode, so the drop records no tasks, raises no events
            // and relocates nothing.
            target.nodes.ToList().ForEach(node => target.nodes.Remove(node.Key));
            foreach (var node in this.nodes)
            {
                // Each source override is rebuilt as a fresh node, so the source and the target
                // never share node objects. AddNode relocates the new node to the target and
                // records an Added task on the target.
                var newNode = CreateNode(node.Key);
                node.Value.CopyTo(newNode);
                target.AddNode(newNode);
            }
        }

        /// <inheritdoc />
        protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property)
        {
            // Maps a base property to the member of TableItemRefYcProperties with the same name
            // through Enum.Parse. A base property without a member of that name makes Enum.Parse
            // throw ArgumentException.
            this.FireTableItemChangedEvent((TableItemRefYcProperties)Enum.Parse(typeof(TableItemRefYcProperties), property.ToString()));
        }

        /// <summary>Raises the <see cref="TableItemChanged" /> event.</summary>
        /// <param name="property">The property that changed.</param>
        private void FireTableItemChangedEvent(TableItemRefYcProperties property)
        {
            // A new EventArgs is built for each change, with this item as the sender.
            this.tableItemChangedEvent.FireEvent(this, new EventArgs<TableItemRefYcProperties>(property));
        }

        private void FireCollectionChangedEvent(TableItemRefNodesChangeType type, TableItemRefNodeYc node)
        {
            // Carries the change type and the node, which is passed on typed as
            // ITableItemRefNodeYc.
            this.collectionChangedEvent.FireEvent(this, new EventArgs<TableItemRefNodesChangeType, ITableItemRefNodeYc>(type, node));
        }
        
        /// <inheritdoc />
        /// <summary>Processes the specified data task.</summary>
        /// <param name="dataTaskRef">The data task.</param>
        /// <param name="processType">Process direction/method.</param>
        public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // The base class processes the task first. This method then acts only on property
            // types it knows: a TableItemRefYcProperties value or a TableItemRefNodesChangeType
            // value. Tasks with any other property type fall through the outer switch and do
            // nothing here.
            base.Process(dataTaskRef, processType);

            switch (dataTaskRef.Property)
            {
                /* --------------------------------------------------------------------------- */
                case TableItemRefYcProperties tableItemProperty:
                {
                    switch (tableItemProperty)
                    {
                        case TableItemRefYcProperties.IsValidForCurrentMachine:
                            // Each case casts the task to IDataTaskRef of that property's own
                            // type, which is the type the setter passed to AddTransactionTask; a
                            // different type makes the cast throw InvalidCastException. Undo
                            // applies OldValue and every other ProcessType applies NewValue. The
                            // setter runs, so replay marks the table modified and raises
                            // TableItemChanged; if the value is already equal, it does nothing.
                            this.IsValidForCurrentMachine = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                            break;
                        case TableItemRefYcProperties.BasePosition:
                            this.BasePosition = processType == ProcessType.Undo ? ((IDataTaskRef<BasePosition>)dataTaskRef).OldValue : ((IDataTaskRef<BasePosition>)dataTaskRef).NewValue;
                            break;
                        case TableItemRefYcProperties.YarnCarrierType:
                            // The internal setter is reachable here, so an undo of a type change
                            // restores the type alone and leaves the cabinet width as it is.
                            this.YarnCarrierType = processType == ProcessType.Undo ? ((IDataTaskRef<YcType>)dataTaskRef).OldValue : ((IDataTaskRef<YcType>)dataTaskRef).NewValue;
                            break;
                        case TableItemRefYcProperties.CabinetWidth:
                            // The task must carry int values, matching the field's type.
                            this.CabinetWidth = processType == ProcessType.Undo ? ((IDataTaskRef<int>)dataTaskRef).OldValue : ((IDataTaskRef<int>)dataTaskRef).NewValue;
                            break;
                        case TableItemRefYcProperties.IsFullyFashionBasePosition:
                            this.IsFullyFashionBasePosition = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                            break;
                        case TableItemRefYcProperties.EngagingWidthLeft:
                            // Replaying through the setter also publishes TableItemModifyMessage
                            // when the send flag is set, exactly as a direct edit would.
                            this.EngagingWidthLeft = processType == ProcessType.Undo ? ((IDataTaskRef<short>)dataTaskRef).OldValue : ((IDataTaskRef<short>)dataTaskRef).NewValue;
                            break;
                        case TableItemRefYcProperties.EngagingWidthRight:
                            this.EngagingWidthRight = processType == ProcessType.Undo ? ((IDataTaskRef<short>)dataTaskRef).OldValue : ((IDataTaskRef<short>)dataTaskRef).NewValue;
                            break;
                        case TableItemRefYcProperties.NCCValue:
                            NCCValue = processType == ProcessType.Undo ? ((IDataTaskRef<short>)dataTaskRef).OldValue : ((IDataTaskRef<short>)dataTaskRef).NewValue;
                            break;
                        case TableItemRefYcProperties.IsYRall:
                            IsYRall = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                            break;
                        case TableItemRefYcProperties.YarnMeasureWheelNumber:
                            // The replay runs the setter, so UpdateTableUsed is told to go from
                            // the current wheel number back to the restored one.
                            this.YarnMeasureWheelNumber = processType == ProcessType.Undo ? ((IDataTaskRef<byte>)dataTaskRef).OldValue : ((IDataTaskRef<byte>)dataTaskRef).NewValue;
                            break;
                        case TableItemRefYcProperties.KnitInSetting:
                            this.KnitInSetting = processType == ProcessType.Undo ? ((IDataTaskRef<KnitInSetting>)dataTaskRef).OldValue : ((IDataTaskRef<KnitInSetting>)dataTaskRef).NewValue;
                            break;
                        case TableItemRefYcProperties.IsForceUseForMachine:
                            this.IsForceUseForMachine = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                            break;
                        case TableItemRefYcProperties.IsExcludingYcForClamping:
                            this.IsExcludingYcForClamping = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                            break;
                        case TableItemRefYcProperties.AssignedYarnColor:
                            // The recorded values were already normalized, and the setter
                            // normalizes again with GetColorKeyMainNumber before it stores the
                            // key.
                            AssignedYarnColor = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                            break;
                        case TableItemRefYcProperties.RailInSEN2:
                            RailInSEN2 = processType == ProcessType.Undo ? ((IDataTaskRef<byte>)dataTaskRef).OldValue : ((IDataTaskRef<byte>)dataTaskRef).NewValue;
                            break;
                        case TableItemRefYcProperties.RailInSEN3:
                            RailInSEN3 = processType == ProcessType.Undo ? ((IDataTaskRef<byte>)dataTaskRef).OldValue : ((IDataTaskRef<byte>)dataTaskRef).NewValue;
                            break;
                        case TableItemRefYcProperties.RailInSEN4:
                            RailInSEN4 = processType == ProcessType.Undo ? ((IDataTaskRef<byte>)dataTaskRef).OldValue : ((IDataTaskRef<byte>)dataTaskRef).NewValue;
                            break;
                        case TableItemRefYcProperties.BasePositionSEN2:
                            BasePositionSEN2 = processType == ProcessType.Undo ? ((IDataTaskRef<BasePosition>)dataTaskRef).OldValue : ((IDataTaskRef<BasePosition>)dataTaskRef).NewValue;
                            break;
                        case TableItemRefYcProperties.BasePositionSEN3:
                            BasePositionSEN3 = processType == ProcessType.Undo ? ((IDataTaskRef<BasePosition>)dataTaskRef).OldValue : ((IDataTaskRef<BasePosition>)dataTaskRef).NewValue;
                            break;
                        case TableItemRefYcProperties.BasePositionSEN4:
                            BasePositionSEN4 = processType == ProcessType.Undo ? ((IDataTaskRef<BasePosition>)dataTaskRef).OldValue : ((IDataTaskRef<BasePosition>)dataTaskRef).NewValue;
                            break;
                        case TableItemRefYcProperties.IsKnitInOppositeSide:
                            IsKnitInOppositeSide = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                            break;
                        case TableItemRefYcProperties.IsFloatFFTransition:
                            IsFloatFFTransition = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                            break;
                        case TableItemRefYcProperties.IsKnitInBeforeStart:
                            this.IsKnitInBeforeStart = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                            break;
                        case TableItemRefYcProperties.IsKnitToInterspace:
                            this.IsKnitToInterspace = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                            break;
                        case TableItemRefYcProperties.BorderFixationRightKnittingElement:
                            // The replay goes through UpdateModuleUsed in the setter, so the old
                            // and new elements swap roles compared with the original change.
                            BorderFixationRightKnittingElement = processType == ProcessType.Undo ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
                            break;
                        case TableItemRefYcProperties.BorderFixationLeftKnittingElement:
                            BorderFixationLeftKnittingElement = processType == ProcessType.Undo ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
                            break;
                        case TableItemRefYcProperties.BorderFixationDistance:
                            BorderFixationDistance = processType == ProcessType.Undo ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
                            break;
                        case TableItemRefYcProperties.YarnType:
                            // The nullable type must match exactly: a task typed
                            // IDataTaskRef<char> instead of IDataTaskRef<char?> would fail the
                            // cast.
                            YarnType = processType == ProcessType.Undo ? ((IDataTaskRef<char?>)dataTaskRef).OldValue : ((IDataTaskRef<char?>)dataTaskRef).NewValue;
                            break;
                        case TableItemRefYcProperties.ClampUnit:
                            ClampUnit = processType == ProcessType.Undo ? ((IDataTaskRef<CollectionClampUnit>)dataTaskRef).OldValue : ((IDataTaskRef<CollectionClampUnit>)dataTaskRef).NewValue;
                            break;
                        case TableItemRefYcProperties.YarnCarrierSintralName:
                            YarnCarrierSintralName = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                            break;
                        case TableItemRefYcProperties.FournisseurGroup:
                            // Cast as a nullable key, so undoing the first group assignment
                            // restores null.
                            FournisseurGroup = processType == ProcessType.Undo ? ((IDataTaskRef<Key16?>)dataTaskRef).OldValue : ((IDataTaskRef<Key16?>)dataTaskRef).NewValue;
                            break;
                        case TableItemRefYcProperties.FournisseurComment:
                            FournisseurComment = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                            break;
                        case TableItemRefYcProperties.Comment:
                            Comment = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                            break;
                        // A property this class doesn't replay ends here; base.Process has already
                        // run.
                        default: return;
                    }
                    break;
                }
                /* --------------------------------------------------------------------------- */
                case TableItemRefNodesChangeType collectionProperty:
                {
                    switch (collectionProperty)
                    {
                        case TableItemRefNodesChangeType.Added:
                            // An Added task holds the node in NewValue. Undo removes that node and
                            // redo adds it again. A task with a null node does nothing.
                            if (((IDataTaskRef<TableItemRefNodeYc>)dataTaskRef).NewValue != null)
                            {
                                if (processType == ProcessType.Undo)
                                    this.RemoveNode(((IDataTaskRef<TableItemRefNodeYc>)dataTaskRef).NewValue);
                                else
                                    this.AddNode(((IDataTaskRef<TableItemRefNodeYc>)dataTaskRef).NewValue);
                            }
                            break;
                        case TableItemRefNodesChangeType.Removed:
                            // A Removed task holds the node in OldValue. Undo puts it back through
                            // AddNode, which relocates it to this item, and redo removes it again.
                            if (((IDataTaskRef<TableItemRefNodeYc>)dataTaskRef).OldValue != null)
                            {
                                if (processType == ProcessType.Undo)
                                    this.AddNode(((IDataTaskRef<TableItemRefNodeYc>)dataTaskRef).OldValue);
                                else
                                    this.RemoveNode(((IDataTaskRef<TableItemRefNodeYc>)dataTaskRef).OldValue);
                            }
                            break;
                        // Only Added and Removed are handled; any other change type throws.
                        default: throw new ArgumentOutOfRangeException();
                    }
                    break;
                }
            }
        }

        /// <inheritdoc />
        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // The schema version for this data set decides the file layout. A value of -1 means
            // nothing is saved for this item and null is returned. Only versions 12 and 13 can be
            // written.
            int currentSchemaVersion = schema[StorageDataIdentifier.dataset241];
            if (currentSchemaVersion == -1)
                return null;
            // ========================================================================================================
            switch (currentSchemaVersion)
            {
                // Version 12 writes an attribute only when its value differs from the field's
                // starting value, so a freshly constructed item writes none of these. Example:
                // cabinet width 100 and everything else at default gives only t2 plus the version
                // attribute. The left border element is not written here.
                case 12:
                    if (this.isValidForCurrentMachine != true)
                        targetNode.SetAttributeValue("t0", this.isValidForCurrentMachine);
                    // Load parses t1 back with Enum.TryParse, which accepts the enum name and also
                    // plain numbers.
                    if (this.yarnCarrierType != default)
                        targetNode.SetAttributeValue("t1", this.yarnCarrierType);

                    // Compared with 90, the field's starting value, so a width of 90 is left out
                    // and reads back as 90.
                    if (this.cabinetWidth != 90)
                        targetNode.SetAttributeValue("t2", this.cabinetWidth);

                    if (this.isFullyFashionBasePosition != false)
                        targetNode.SetAttributeValue("t3", this.isFullyFashionBasePosition);

                    // IsNullOrEmpty covers both null and empty, so neither writes t4.
                    if (string.IsNullOrEmpty(this.fournisseurComment) == false)
                        targetNode.SetAttributeValue("t4", this.fournisseurComment);

                    if (this.yarnMeasureWheelNumber != 0)
                        targetNode.SetAttributeValue("t5", this.yarnMeasureWheelNumber);

                    // The comparison is with the field's start value of 0, so only a width of 0
                    // is left out.
                    if (this.engagingWidthLeft != 0)
                        targetNode.SetAttributeValue("t6", this.engagingWidthLeft);

                    if (this.engagingWidthRight != 0)
                        targetNode.SetAttributeValue("t7", this.engagingWidthRight);

                    if (this.nccValue != 0)
                        targetNode.SetAttributeValue("t8", this.nccValue);

                    if (this.knitInSetting != default)
                        targetNode.SetAttributeValue("t9", this.knitInSetting);

                    if (this.isForceUseForMachine != false)
                        targetNode.SetAttributeValue("u0", this.isForceUseForMachine);

                    if (this.isYRall != false)
                        targetNode.SetAttributeValue("u1", this.isYRall);

                    // The raw Key number is written, and Load reads u2 back into the field without
                    // normalization.
                    if (this.assignedYarnColor.Key != 0)
                        targetNode.SetAttributeValue("u2", this.assignedYarnColor.Key);

                    // Written only when the nullable group has a value; Load reads u3 through a
                    // temporary Key16.
                    if (this.fournisseurGroup != null)
                        targetNode.SetAttributeValue("u3", this.fournisseurGroup);

                    if (string.IsNullOrEmpty(this.comment) == false)
                        targetNode.SetAttributeValue("u4", this.comment);

                    if (this.railInSen2 != 0)
                        targetNode.SetAttributeValue("u5", this.railInSen2);

                    if (this.railInSen3 != 0)
                        targetNode.SetAttributeValue("u6", this.railInSen3);

                    if (this.railInSen4 != 0)
                        targetNode.SetAttributeValue("u7", this.railInSen4);

                    // The base position counts as default when it equals the enum's zero value,
                    // whatever that member is named.
                    if (this.basePosition != default)
                        targetNode.SetAttributeValue("u8", this.basePosition);

                    if (this.basePositionSen2 != default)
                        targetNode.SetAttributeValue("u9", this.basePositionSen2);

                    if (this.basePositionSen3 != default)
                        targetNode.SetAttributeValue("p0", this.basePositionSen3);

                    if (this.basePositionSen4 != default)
                        targetNode.SetAttributeValue("p1", this.basePositionSen4);

                    // These two flags start true, so they are written only when false.
                    if (this.isKnitInBeforeStart != true)
                        targetNode.SetAttributeValue("p3", this.isKnitInBeforeStart);

                    if (this.isFloatFfTransition != false)
                        targetNode.SetAttributeValue("p4", this.isFloatFfTransition);

                    if (this.isKnitInOppositeSide != false)
                        targetNode.SetAttributeValue("p5", this.isKnitInOppositeSide);

                    // A null yarn type writes nothing; Load parses p6 back with char.TryParse.
                    if (this.yarnType != null)
                        targetNode.SetAttributeValue("p6", this.yarnType);
                    if (this.isKnitToInterspace != true)
                        targetNode.SetAttributeValue("p9", this.isKnitToInterspace);

                    if (this.isExcludingYcForClamping != false)
                        targetNode.SetAttributeValue("s0", this.isExcludingYcForClamping);

                    // Under version 12 only the right element is written, as s1. Loading version
                    // 12 copies s1 into both the right and the left element, so a different left
                    // element does not survive this format.
                    if (this.borderFixationRightKnittingElement.IsEmpty == false)
                        targetNode.SetAttributeValue("s1", this.borderFixationRightKnittingElement);

                    // Compared with 10, matching the field initializer and Reset.
                    if (this.borderFixationDistance != 10)
                        targetNode.SetAttributeValue("s2", this.borderFixationDistance);

                    if (this.clampUnit != default)
                        targetNode.SetAttributeValue("s3", this.clampUnit);

                    if (string.IsNullOrEmpty(this.yarnCarrierSintralName) == false)
                        targetNode.SetAttributeValue("s4", this.yarnCarrierSintralName);

                    // Child elements come in the order pb, n2, n3, then one n4 for each override
                    // node. Load switches on the element kind, so it does not depend on this
                    // order.
                    targetNode.Add(base.Save(schema, new YElement("pb")));
                    targetNode.Add(this.ycData.Save(schema, new YElement("n2")));
                    targetNode.Add(this.mainNode.Save(schema, new YElement("n3")));
                    // Each override node saves itself into its own n4 element. Load reads the
                    // node's key from that element's t0 attribute.
                    foreach (var node in this.nodes.Values)
                        targetNode.Add(node.Save(schema, new YElement("n4")));

                    // The version attribute is added only when something else was written, so an
                    // item with nothing to save stays empty.
                    if (targetNode.HasAttributes || targetNode.HasElements)
                        targetNode.SetAttributeValue("v", currentSchemaVersion);
                    // ========================================================================================================
                    break;
                // Version 13 writes the same attributes as version 12, with the same comparisons
                // against default values, and adds s5 for the left border element.
                case 13:
                    if (this.isValidForCurrentMachine != true)
                        targetNode.SetAttributeValue("t0", this.isValidForCurrentMachine);
                    if (this.yarnCarrierType != default)
                        targetNode.SetAttributeValue("t1", this.yarnCarrierType);

                    if (this.cabinetWidth != 90)
                        targetNode.SetAttributeValue("t2", this.cabinetWidth);

                    if (this.isFullyFashionBasePosition != false)
                        targetNode.SetAttributeValue("t3", this.isFullyFashionBasePosition);

                    if (string.IsNullOrEmpty(this.fournisseurComment) == false)
                        targetNode.SetAttributeValue("t4", this.fournisseurComment);

                    if (this.yarnMeasureWheelNumber != 0)
                        targetNode.SetAttributeValue("t5", this.yarnMeasureWheelNumber);

                    if (this.engagingWidthLeft != 0)
                        targetNode.SetAttributeValue("t6", this.engagingWidthLeft);

                    if (this.engagingWidthRight != 0)
                        targetNode.SetAttributeValue("t7", this.engagingWidthRight);

                    if (this.nccValue != 0)
                        targetNode.SetAttributeValue("t8", this.nccValue);

                    if (this.knitInSetting != default)
                        targetNode.SetAttributeValue("t9", this.knitInSetting);

                    if (this.isForceUseForMachine != false)
                        targetNode.SetAttributeValue("u0", this.isForceUseForMachine);

                    if (this.isYRall != false)
                        targetNode.SetAttributeValue("u1", this.isYRall);

                    // As in version 12, the raw key number is written as u2 only when it is
                    // non-zero.
                    if (this.assignedYarnColor.Key != 0)
                        targetNode.SetAttributeValue("u2", this.assignedYarnColor.Key);

                    if (this.fournisseurGroup != null)
                        targetNode.SetAttributeValue("u3", this.fournisseurGroup);

                    if (string.IsNullOrEmpty(this.comment) == false)
                        targetNode.SetAttributeValue("u4", this.comment);

                    if (this.railInSen2 != 0)
                        targetNode.SetAttributeValue("u5", this.railInSen2);

                    if (this.railInSen3 != 0)
                        targetNode.SetAttributeValue("u6", this.railInSen3);

                    if (this.railInSen4 != 0)
                        targetNode.SetAttributeValue("u7", this.railInSen4);

                    if (this.basePosition != default)
                        targetNode.SetAttributeValue("u8", this.basePosition);

                    if (this.basePositionSen2 != default)
                        targetNode.SetAttributeValue("u9", this.basePositionSen2);

                    if (this.basePositionSen3 != default)
                        targetNode.SetAttributeValue("p0", this.basePositionSen3);

                    if (this.basePositionSen4 != default)
                        targetNode.SetAttributeValue("p1", this.basePositionSen4);

                    if (this.isKnitInBeforeStart != true)
                        targetNode.SetAttributeValue("p3", this.isKnitInBeforeStart);

                    if (this.isFloatFfTransition != false)
                        targetNode.SetAttributeValue("p4", this.isFloatFfTransition);

                    if (this.isKnitInOppositeSide != false)
                        targetNode.SetAttributeValue("p5", this.isKnitInOppositeSide);

                    if (this.yarnType != null)
                        targetNode.SetAttributeValue("p6", this.yarnType);
                    if (this.isKnitToInterspace != true)
                        targetNode.SetAttributeValue("p9", this.isKnitToInterspace);

                    if (this.isExcludingYcForClamping != false)
                        targetNode.SetAttributeValue("s0", this.isExcludingYcForClamping);

                    // Under version 13 the right element is written as s1 and read back into the
                    // right field only.
                    if (this.borderFixationRightKnittingElement.IsEmpty == false)
                        targetNode.SetAttributeValue("s1", this.borderFixationRightKnittingElement);

                    if (this.borderFixationDistance != 10)
                        targetNode.SetAttributeValue("s2", this.borderFixationDistance);

                    if (this.clampUnit != default)
                        targetNode.SetAttributeValue("s3", this.clampUnit);

                    if (string.IsNullOrEmpty(this.yarnCarrierSintralName) == false)
                        targetNode.SetAttributeValue("s4", this.yarnCarrierSintralName);

                    // Only version 13 writes the left element separately, so a left element that
                    // differs from the right one survives the round trip.
                    if (this.borderFixationLeftKnittingElement.IsEmpty == false)
                        targetNode.SetAttributeValue("s5", this.borderFixationLeftKnittingElement);

                    // Same child elements and order as in version 12: pb, n2, n3 and one n4 for
                    // each override.
                    targetNode.Add(base.Save(schema, new YElement("pb")));
                    targetNode.Add(this.ycData.Save(schema, new YElement("n2")));
                    targetNode.Add(this.mainNode.Save(schema, new YElement("n3")));
                    foreach (var node in this.nodes.Values)
                        targetNode.Add(node.Save(schema, new YElement("n4")));

                    if (targetNode.HasAttributes || targetNode.HasElements)
                        targetNode.SetAttributeValue("v", currentSchemaVersion);
                    // ========================================================================================================
                    break;

                // Any schema version other than 12, 13 or -1 throws, with the type name and the
                // version in the message.
                default:
                    throw new VersionNotFoundException(this.GetType().FullName + @": " + currentSchemaVersion);
            }

            // The version attribute is set whenever anything was written, so a non-null result
            // always has attributes. An item whose values are all defaults and whose child saves
            // add nothing returns null.
            return targetNode.HasAttributes ? targetNode : null;
        }

        /// <inheritdoc />
        public override bool Load(YElement node)
        {
            // The version attribute selects one of the branches for versions 5 to 13. Each branch
            // reads the attributes first, then the child elements. Values are written straight
            // into the fields, so loading records no tasks, raises no events, marks nothing
            // modified and skips UpdateTableUsed and UpdateModuleUsed. Attributes that are absent
            // leave their fields as they were.
            var version = node.VersionAttribute();
            switch (version)
            {
                #region v0-3
                // A version of -1 is reported as a wrong node and fails the load before any field
                // is touched.
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                #endregion

                #region case 5
                // Version 5 branch. It accepts t0 to t3, t6 to t9, u0, u2, u5 to u9, p0, p1, p3 to
                // p6 and s1 to s3. Any other attribute, including s4 and u1, only produces a
                // warning. Attribute errors are reported and skipped, while element errors abort
                // the load.
                case 5:
                    for (var att = node.AttribIteratorXmlKindFirst(); att != XmlKind.None; att = node.AttribIteratorXmlKindNext())
                    {
                        switch (att)
                        {
                            // The version attribute was already read before the switch, so it is
                            // skipped here.
                            case XmlKind.v:
                                continue;
                            case XmlKind.t0:
                                // Read into a temporary first, so a bad t0 value is reported and
                                // the field keeps its previous value.
                                if (!node.AttribIteratorValue(out bool tempIsValidForCurrentMachine))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                this.isValidForCurrentMachine = tempIsValidForCurrentMachine;
                                continue;
                            case XmlKind.t1:
                                // Enum.TryParse writes the enum's default value into the field
                                // when it fails, so a bad type name resets the type before the
                                // fallback below runs. If the iterator itself fails, TryParse
                                // isn't called at all, thanks to short-circuiting. The literal
                                // AutarcTypL is mapped to AutarcWarpHole, which is then resolved
                                // by track after the element loop.
                                if (!node.AttribIteratorValue(out string tempYarnCarrierType) ||
                                    !Enum.TryParse(tempYarnCarrierType, out this.yarnCarrierType))
                                {
                                    if (tempYarnCarrierType == "AutarcTypL")    // v5.5 - old 5S autarc hole for 1 inch & 2 inch is equal - now a new tyü for 2 inch, after check the track
                                        this.yarnCarrierType = YcType.AutarcWarpHole;
                                    else
                                        FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                }

                                continue;
                            case XmlKind.t2:
                                // Reads straight into the field through an out parameter. Whatever
                                // the iterator writes on failure becomes the width, and the error
                                // is reported.
                                if (!node.AttribIteratorValue(out this.cabinetWidth))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t3:
                                if (!node.AttribIteratorValue(out this.isFullyFashionBasePosition))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t6:
                                if (!node.AttribIteratorValue(out this.engagingWidthLeft))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t7:
                                if (!node.AttribIteratorValue(out this.engagingWidthRight))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t8:
                                if (!node.AttribIteratorValue(out this.nccValue))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t9:
                                if (!node.AttribIteratorValue(out string tempKnitInSetting) || !Enum.TryParse(tempKnitInSetting, out this.knitInSetting))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u0:
                                if (!node.AttribIteratorValue(out this.isForceUseForMachine))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u2:
                                // The colour key is stored exactly as read, without the
                                // normalization the AssignedYarnColor setter applies.
                                if (!node.AttribIteratorValue(out this.assignedYarnColor))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u5:
                                if (!node.AttribIteratorValue(out this.railInSen2))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u6:
                                if (!node.AttribIteratorValue(out this.railInSen3))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u7:
                                if (!node.AttribIteratorValue(out this.railInSen4))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u8:
                                // Base positions are parsed by name with Enum.TryParse. That
                                // overload is case-sensitive, and a numeric string succeeds even
                                // when it matches no defined member.
                                if (!node.AttribIteratorValue(out string tempBasePosition) || !Enum.TryParse(tempBasePosition, out this.basePosition))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u9:
                                if (!node.AttribIteratorValue(out string tempBasePositionSen2) || !Enum.TryParse(tempBasePositionSen2, out this.basePositionSen2))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p0:
                                if (!node.AttribIteratorValue(out string tempBasePositionSen3) || !Enum.TryParse(tempBasePositionSen3, out this.basePositionSen3))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p1:
                                if (!node.AttribIteratorValue(out string tempBasePositionSen4) || !Enum.TryParse(tempBasePositionSen4, out this.basePositionSen4))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p3:
                                if (!node.AttribIteratorValue(out this.isKnitInBeforeStart))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p4:
                                if (!node.AttribIteratorValue(out this.isFloatFfTransition))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p5:
                                if (!node.AttribIteratorValue(out this.isKnitInOppositeSide))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p6:
                                // char.TryParse succeeds only for a string of exactly one
                                // character. On failure the error is reported and yarnType keeps
                                // its previous value.
                                if (!node.AttribIteratorValue(out string tempYarnType) || !char.TryParse(tempYarnType, out var tempChar))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                else yarnType = tempChar;
                                continue;
                            case XmlKind.s1:
                                // Files of this version have no separate left element, so a
                                // successfully parsed s1 fills both the right and the left field.
                                // After a failed parse neither is copied.
                                if (!node.AttribIteratorValue(out string tempValue) ||
                                    !UnionKeKeyOrId.TryParse(tempValue, out borderFixationRightKnittingElement))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                else
                                    borderFixationLeftKnittingElement = borderFixationRightKnittingElement;
                                continue;
                            case XmlKind.s2:
                                if (!node.AttribIteratorValue(out this.borderFixationDistance))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.s3:
                                if (!node.AttribIteratorValue(out string tempClampUnit) || !Enum.TryParse(tempClampUnit, out this.clampUnit))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            default:
                                // The break leaves only the switch, not the loop, so after warning
                                // about an unknown attribute the iteration goes on with the next
                                // attribute.
                                FileReportWriter.AddWarning(node.Name.LocalName, att, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    // The element loop runs after all attributes have been read. Any child element
                    // that fails to load returns false immediately, leaving the item partly
                    // loaded.
                    for (var elementKind = node.ElementIteratorXmlKindFirst(out YElement element); elementKind != XmlKind.None; elementKind = node.ElementIteratorXmlKindNext(element))
                    {
                        switch (elementKind)
                        {
                            // n0 elements are skipped without a warning.
                            case XmlKind.n0:
                                continue;
                            case XmlKind.n1://compatibility 5.2
                                // Fills the technic yarn data, which Save never writes back.
                                if (!this.technicYarnDataForConvertOlderFileFormats.Load(element))
                                    return false;
                                continue;
                            case XmlKind.n2:
                                if (!this.ycData.Load(element))
                                    return false;
                                continue;
                            case XmlKind.n3:
                                if (!this.mainNode.Load(element))
                                    return false;
                                continue;
                            case XmlKind.n4:
                                // Each override element must carry a t0 key attribute. If the
                                // attribute is missing or unparsable, the whole load fails. When
                                // it is missing, null is passed to Key16.TryParse.
                                if (!Key16.TryParse(element.Attribute("t0")?.Value, out Key16 tempKey16))
                                    return false;

                                // The node is created detached with the parsed key, then loads its
                                // own content from the element.
                                TableItemRefNodeYc tempNode = CreateNode(tempKey16);
                                if (!tempNode.Load(element))
                                    return false;
                                // Stored through the indexer under the node's own
                                // SinglePatternKey, bypassing AddNode: no transaction, no event
                                // and no duplicate check. A repeated key replaces the earlier
                                // node.
                                this.nodes[tempNode.SinglePatternKey] = tempNode;
                                continue;
                            case XmlKind.pb:
                                // The pb element holds the base class data.
                                if (!base.Load(element))
                                    return false;
                                continue;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    // Runs after the element loop, so everything loaded from child elements,
                    // including pb through base.Load, is in place before Track reads Key. Tracks 5
                    // and 8 keep AutarcWarpHole, track 6 becomes AutarcWarp2Inch and track 7
                    // AutarcWarp1Inch. Any other track, including 0 for keys outside 65 to 128,
                    // falls back to Automatic.
                    if (this.yarnCarrierType == YcType.AutarcWarpHole)
                    {
                        // Example: a key whose offset from 65, divided by the per-track count,
                        // gives 5 lies on track 6, so the type becomes AutarcWarp2Inch.
                        switch (Track)
                        {
                            case 5:
                            case 8:
                                break;
                            case 6:
                                this.yarnCarrierType = YcType.AutarcWarp2Inch;
                                break;
                            case 7:
                                this.yarnCarrierType = YcType.AutarcWarp1Inch;
                                break;
                            default:
                                this.yarnCarrierType = YcType.Automatic;
                                break;
                        }
                    }
                    break;
                #endregion

                #region case 6
                // Version 6 branch. It is the same as version 5 except that it also reads the
                // carrier name from s4.
                case 6:
                    for (var att = node.AttribIteratorXmlKindFirst(); att != XmlKind.None; att = node.AttribIteratorXmlKindNext())
                    {
                        switch (att)
                        {
                            case XmlKind.v:
                                continue;
                            case XmlKind.t0:
                                if (!node.AttribIteratorValue(out bool tempIsValidForCurrentMachine))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                this.isValidForCurrentMachine = tempIsValidForCurrentMachine;
                                continue;
                            case XmlKind.t1:
                                if (!node.AttribIteratorValue(out string tempYarnCarrierType) ||
                                    !Enum.TryParse(tempYarnCarrierType, out yarnCarrierType))
                                {
                                    if (tempYarnCarrierType == "AutarcTypL")    // v5.5 - old 5S autarc hole for 1 inch & 2 inch is equal - now a new tyü for 2 inch, after check the track
                                        this.yarnCarrierType = YcType.AutarcWarpHole;
                                    else
                                        FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                }

                                // The AutarcTypL fallback above still applies in this version and
                                // is resolved by track after the element loop.
                                continue;
                            case XmlKind.t2:
                                if (!node.AttribIteratorValue(out this.cabinetWidth))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t3:
                                if (!node.AttribIteratorValue(out isFullyFashionBasePosition))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t6:
                                if (!node.AttribIteratorValue(out this.engagingWidthLeft))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t7:
                                if (!node.AttribIteratorValue(out this.engagingWidthRight))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t8:
                                if (!node.AttribIteratorValue(out this.nccValue))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t9:
                                if (!node.AttribIteratorValue(out string tempKnitInSetting) ||
                                    !Enum.TryParse(tempKnitInSetting, out knitInSetting))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u0:
                                if (!node.AttribIteratorValue(out isForceUseForMachine))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u2:
                                if (!node.AttribIteratorValue(out assignedYarnColor))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u5:
                                if (!node.AttribIteratorValue(out this.railInSen2))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u6:
                                if (!node.AttribIteratorValue(out this.railInSen3))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u7:
                                if (!node.AttribIteratorValue(out this.railInSen4))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u8:
                                if (!node.AttribIteratorValue(out string tempBasePosition) || !Enum.TryParse(tempBasePosition, out basePosition))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u9:
                                if (!node.AttribIteratorValue(out string tempBasePositionSen2) || !Enum.TryParse(tempBasePositionSen2, out basePositionSen2))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p0:
                                if (!node.AttribIteratorValue(out string tempBasePositionSen3) || !Enum.TryParse(tempBasePositionSen3, out this.basePositionSen3))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p1:
                                if (!node.AttribIteratorValue(out string tempBasePositionSen4) || !Enum.TryParse(tempBasePositionSen4, out this.basePositionSen4))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p3:
                                if (!node.AttribIteratorValue(out this.isKnitInBeforeStart))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p4:
                                if (!node.AttribIteratorValue(out this.isFloatFfTransition))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p5:
                                if (!node.AttribIteratorValue(out this.isKnitInOppositeSide))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p6:
                                if (!node.AttribIteratorValue(out string tempYarnType) || !char.TryParse(tempYarnType, out var tempChar))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                else yarnType = tempChar;
                                continue;
                            case XmlKind.s1:
                                if (!node.AttribIteratorValue(out string tempValue) ||
                                    !UnionKeKeyOrId.TryParse(tempValue, out borderFixationRightKnittingElement))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                else
                                    borderFixationLeftKnittingElement = borderFixationRightKnittingElement;
                                continue;
                            case XmlKind.s2:
                                if (!node.AttribIteratorValue(out this.borderFixationDistance))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.s3:
                                if (!node.AttribIteratorValue(out string tempClampUnit) || !Enum.TryParse(tempClampUnit, out this.clampUnit))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            // Reads the name straight into the field. The error report names the
                            // attribute through AttribIteratorName rather than the XmlKind value.
                            case XmlKind.s4:
                                if (!node.AttribIteratorValue(out this.yarnCarrierSintralName))
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                continue;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, att, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    // The element handling is the same as in version 5, including aborting the
                    // load when an n4 element has no key that can be parsed.
                    for (var elementKind = node.ElementIteratorXmlKindFirst(out YElement element); elementKind != XmlKind.None; elementKind = node.ElementIteratorXmlKindNext(element))
                    {
                        switch (elementKind)
                        {
                            case XmlKind.n0:
                                continue;
                            case XmlKind.n1://compatibility 5.2
                                if (!this.technicYarnDataForConvertOlderFileFormats.Load(element))
                                    return false;
                                continue;
                            case XmlKind.n2:
                                if (!this.ycData.Load(element))
                                    return false;
                                continue;
                            case XmlKind.n3:
                                if (!this.mainNode.Load(element))
                                    return false;
                                continue;
                            case XmlKind.n4:
                                if (!Key16.TryParse(element.Attribute("t0")?.Value, out Key16 tempKey16))
                                    return false;

                                TableItemRefNodeYc tempNode = CreateNode(tempKey16);
                                if (!tempNode.Load(element))
                                    return false;
                                this.nodes[tempNode.SinglePatternKey] = tempNode;
                                continue;
                            case XmlKind.pb:
                                if (!base.Load(element))
                                    return false;
                                continue;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    // Same resolution of AutarcWarpHole by track as in version 5, again run only
                    // after the child elements have loaded.
                    if (this.yarnCarrierType == YcType.AutarcWarpHole)
                    {
                        switch (Track)
                        {
                            case 5:
                            case 8:
                                break;
                            case 6:
                                this.yarnCarrierType = YcType.AutarcWarp2Inch;
                                break;
                            case 7:
                                this.yarnCarrierType = YcType.AutarcWarp1Inch;
                                break;
                            default:
                                this.yarnCarrierType = YcType.Automatic;
                                break;
                        }
                    }
                    break;
                #endregion

                #region case 7
                // Version 7 branch. It adds the u1 flag to the attributes that version 6 reads.
                case 7:
                    for (var att = node.AttribIteratorXmlKindFirst(); att != XmlKind.None; att = node.AttribIteratorXmlKindNext())
                    {
                        switch (att)
                        {
                            case XmlKind.v:
                                continue;
                            case XmlKind.t0:
                                if (!node.AttribIteratorValue(out bool tempIsValidForCurrentMachine))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                this.isValidForCurrentMachine = tempIsValidForCurrentMachine;
                                continue;
                            case XmlKind.t1:
                                if (!node.AttribIteratorValue(out string tempYarnCarrierType) ||
                                    !Enum.TryParse(tempYarnCarrierType, out yarnCarrierType))
                                {
                                    // The same AutarcTypL fallback as in versions 5 and 6.
                                    if (tempYarnCarrierType == "AutarcTypL")
                                        this.yarnCarrierType = YcType.AutarcWarpHole;
                                    else
                                        FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                }

                                continue;
                            case XmlKind.t2:
                                if (!node.AttribIteratorValue(out this.cabinetWidth))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t3:
                                if (!node.AttribIteratorValue(out isFullyFashionBasePosition))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t6:
                                if (!node.AttribIteratorValue(out this.engagingWidthLeft))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t7:
                                if (!node.AttribIteratorValue(out this.engagingWidthRight))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t8:
                                if (!node.AttribIteratorValue(out this.nccValue))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t9:
                                if (!node.AttribIteratorValue(out string tempKnitInSetting) ||
                                    !Enum.TryParse(tempKnitInSetting, out knitInSetting))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u0:
                                if (!node.AttribIteratorValue(out isForceUseForMachine))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            // First version whose branch reads u1 into isYRall.
                            case XmlKind.u1:
                                if (!node.AttribIteratorValue(out isYRall))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u2:
                                if (!node.AttribIteratorValue(out assignedYarnColor))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u5:
                                if (!node.AttribIteratorValue(out this.railInSen2))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u6:
                                if (!node.AttribIteratorValue(out this.railInSen3))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u7:
                                if (!node.AttribIteratorValue(out this.railInSen4))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u8:
                                if (!node.AttribIteratorValue(out string tempBasePosition) || !Enum.TryParse(tempBasePosition, out basePosition))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u9:
                                if (!node.AttribIteratorValue(out string tempBasePositionSen2) || !Enum.TryParse(tempBasePositionSen2, out basePositionSen2))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p0:
                                if (!node.AttribIteratorValue(out string tempBasePositionSen3) || !Enum.TryParse(tempBasePositionSen3, out basePositionSen3))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p1:
                                if (!node.AttribIteratorValue(out string tempBasePositionSen4) || !Enum.TryParse(tempBasePositionSen4, out basePositionSen4))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p3:
                                if (!node.AttribIteratorValue(out this.isKnitInBeforeStart))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p4:
                                if (!node.AttribIteratorValue(out this.isFloatFfTransition))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p5:
                                if (!node.AttribIteratorValue(out this.isKnitInOppositeSide))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p6:
                                if (!node.AttribIteratorValue(out string tempYarnType) || !char.TryParse(tempYarnType, out var tempChar))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                else yarnType = tempChar;
                                continue;
                            case XmlKind.s1:
                                if (!node.AttribIteratorValue(out string tempValue) ||
                                    !UnionKeKeyOrId.TryParse(tempValue, out borderFixationRightKnittingElement))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                else
                                    borderFixationLeftKnittingElement = borderFixationRightKnittingElement;
                                continue;
                            case XmlKind.s2:
                                if (!node.AttribIteratorValue(out this.borderFixationDistance))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.s3:
                                if (!node.AttribIteratorValue(out string tempClampUnit) || !Enum.TryParse(tempClampUnit, out this.clampUnit))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.s4:
                                if (!node.AttribIteratorValue(out this.yarnCarrierSintralName))
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                continue;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, att, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    // Elements are read as in the earlier branches; a failed child load makes Load
                    // return false.
                    for (var elementKind = node.ElementIteratorXmlKindFirst(out YElement element); elementKind != XmlKind.None; elementKind = node.ElementIteratorXmlKindNext(element))
                    {
                        switch (elementKind)
                        {
                            case XmlKind.n0:
                                continue;
                            case XmlKind.n1://compatibility 5.2
                                if (!this.technicYarnDataForConvertOlderFileFormats.Load(element))
                                    return false;
                                continue;
                            case XmlKind.n2:
                                if (!this.ycData.Load(element))
                                    return false;
                                continue;
                            case XmlKind.n3:
                                if (!this.mainNode.Load(element))
                                    return false;
                                continue;
                            case XmlKind.n4:
                                if (!Key16.TryParse(element.Attribute("t0")?.Value, out Key16 tempKey16))
                                    return false;

                                TableItemRefNodeYc tempNode = CreateNode(tempKey16);
                                if (!tempNode.Load(element))
                                    return false;
                                this.nodes[tempNode.SinglePatternKey] = tempNode;
                                continue;
                            case XmlKind.pb:
                                if (!base.Load(element))
                                    return false;
                                continue;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    // Same resolution by track, which version 7 still needs because its t1 may
                    // hold the AutarcTypL literal.
                    if (this.yarnCarrierType == YcType.AutarcWarpHole)
                    {
                        switch (Track)
                        {
                            case 5:
                            case 8:
                                break;
                            case 6:
                                this.yarnCarrierType = YcType.AutarcWarp2Inch;
                                break;
                            case 7:
                                this.yarnCarrierType = YcType.AutarcWarp1Inch;
                                break;
                            default:
                                this.yarnCarrierType = YcType.Automatic;
                                break;
                        }
                    }
                    break;
                #endregion

                #region case 8
                // Version 8 branch. It adds the fournisseur comment from t4, the fournisseur group
                // from u3 and the comment from u4.
                case 8:
                    for (var att = node.AttribIteratorXmlKindFirst(); att != XmlKind.None; att = node.AttribIteratorXmlKindNext())
                    {
                        switch (att)
                        {
                            case XmlKind.v:
                                continue;
                            case XmlKind.t0:
                                if (!node.AttribIteratorValue(out bool tempIsValidForCurrentMachine))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                this.isValidForCurrentMachine = tempIsValidForCurrentMachine;
                                continue;
                            case XmlKind.t1:
                                if (!node.AttribIteratorValue(out string tempYarnCarrierType) ||
                                    !Enum.TryParse(tempYarnCarrierType, out yarnCarrierType))
                                {
                                    if (tempYarnCarrierType == "AutarcTypL")    // v5.5 - old 5S autarc hole for 1 inch & 2 inch is equal - now a new tyü for 2 inch, after check the track
                                        this.yarnCarrierType = YcType.AutarcWarpHole;
                                    else
                                        FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                }

                                continue;
                            case XmlKind.t2:
                                if (!node.AttribIteratorValue(out this.cabinetWidth))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t3:
                                if (!node.AttribIteratorValue(out isFullyFashionBasePosition))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t4:
                                // The string is read straight into the field, with no
                                // IsNullOrEmpty handling on the way in.
                                if (!node.AttribIteratorValue(out this.fournisseurComment))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t6:
                                if (!node.AttribIteratorValue(out this.engagingWidthLeft))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t7:
                                if (!node.AttribIteratorValue(out this.engagingWidthRight))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t8:
                                if (!node.AttribIteratorValue(out this.nccValue))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t9:
                                if (!node.AttribIteratorValue(out string tempKnitInSetting) ||
                                    !Enum.TryParse(tempKnitInSetting, out knitInSetting))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u0:
                                if (!node.AttribIteratorValue(out isForceUseForMachine))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u1:
                                if (!node.AttribIteratorValue(out isYRall))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u2:
                                if (!node.AttribIteratorValue(out assignedYarnColor))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u3:
                                // Parsed into a temporary Key16 first, so a failure reports an
                                // error and leaves the group as it was. On success the key is
                                // wrapped into the nullable field.
                                if (!node.AttribIteratorValue(out Key16 tempFournisseurGroup))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                else
                                    fournisseurGroup = tempFournisseurGroup;
                                continue;
                            case XmlKind.u4:
                                // The comment is read straight into its field, bypassing the
                                // setter's transaction.
                                if (!node.AttribIteratorValue(out this.comment))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u5:
                                if (!node.AttribIteratorValue(out this.railInSen2))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u6:
                                if (!node.AttribIteratorValue(out this.railInSen3))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u7:
                                if (!node.AttribIteratorValue(out this.railInSen4))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u8:
                                if (!node.AttribIteratorValue(out string tempBasePosition) || !Enum.TryParse(tempBasePosition, out basePosition))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u9:
                                if (!node.AttribIteratorValue(out string tempBasePositionSen2) || !Enum.TryParse(tempBasePositionSen2, out basePositionSen2))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p0:
                                if (!node.AttribIteratorValue(out string tempBasePositionSen3) || !Enum.TryParse(tempBasePositionSen3, out basePositionSen3))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p1:
                                if (!node.AttribIteratorValue(out string tempBasePositionSen4) || !Enum.TryParse(tempBasePositionSen4, out basePositionSen4))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p3:
                                if (!node.AttribIteratorValue(out this.isKnitInBeforeStart))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p4:
                                if (!node.AttribIteratorValue(out this.isFloatFfTransition))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p5:
                                if (!node.AttribIteratorValue(out this.isKnitInOppositeSide))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p6:
                                if (!node.AttribIteratorValue(out string tempYarnType) || !char.TryParse(tempYarnType, out var tempChar))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                else yarnType = tempChar;
                                continue;
                            case XmlKind.s1:
                                if (!node.AttribIteratorValue(out string tempValue) ||
                                    !UnionKeKeyOrId.TryParse(tempValue, out borderFixationRightKnittingElement))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                else
                                    borderFixationLeftKnittingElement = borderFixationRightKnittingElement;
                                continue;
                            case XmlKind.s2:
                                if (!node.AttribIteratorValue(out this.borderFixationDistance))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.s3:
                                if (!node.AttribIteratorValue(out string tempClampUnit) || !Enum.TryParse(tempClampUnit, out this.clampUnit))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.s4:
                                if (!node.AttribIteratorValue(out this.yarnCarrierSintralName))
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                continue;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, att, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    // The element loop is unchanged from the earlier branches.
                    for (var elementKind = node.ElementIteratorXmlKindFirst(out YElement element); elementKind != XmlKind.None; elementKind = node.ElementIteratorXmlKindNext(element))
                    {
                        switch (elementKind)
                        {
                            case XmlKind.n0:
                                continue;
                            case XmlKind.n1://compatibility 5.2
                                if (!this.technicYarnDataForConvertOlderFileFormats.Load(element))
                                    return false;
                                continue;
                            case XmlKind.n2:
                                if (!this.ycData.Load(element))
                                    return false;
                                continue;
                            case XmlKind.n3:
                                if (!this.mainNode.Load(element))
                                    return false;
                                continue;
                            case XmlKind.n4:
                                if (!Key16.TryParse(element.Attribute("t0")?.Value, out Key16 tempKey16))
                                    return false;

                                TableItemRefNodeYc tempNode = CreateNode(tempKey16);
                                if (!tempNode.Load(element))
                                    return false;
                                this.nodes[tempNode.SinglePatternKey] = tempNode;
                                continue;
                            case XmlKind.pb:
                                if (!base.Load(element))
                                    return false;
                                continue;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    // Still resolved by track here, because version 8 files may carry the
                    // AutarcTypL literal.
                    if (this.yarnCarrierType == YcType.AutarcWarpHole)
                    {
                        switch (Track)
                        {
                            case 5:
                            case 8:
                                break;
                            case 6:
                                this.yarnCarrierType = YcType.AutarcWarp2Inch;
                                break;
                            case 7:
                                this.yarnCarrierType = YcType.AutarcWarp1Inch;
                                break;
                            default:
                                this.yarnCarrierType = YcType.Automatic;
                                break;
                        }
                    }
                    break;
                #endregion

                #region case 9
                // Version 9 branch. It adds the measure wheel number from t5 to the version 8
                // attribute set.
                case 9:
                    for (var att = node.AttribIteratorXmlKindFirst(); att != XmlKind.None; att = node.AttribIteratorXmlKindNext())
                    {
                        switch (att)
                        {
                            case XmlKind.v:
                                continue;
                            case XmlKind.t0:
                                if (!node.AttribIteratorValue(out bool tempIsValidForCurrentMachine))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                this.isValidForCurrentMachine = tempIsValidForCurrentMachine;
                                continue;
                            case XmlKind.t1:
                                if (!node.AttribIteratorValue(out string tempYarnCarrierType) ||
                                    !Enum.TryParse(tempYarnCarrierType, out yarnCarrierType))
                                {
                                    if (tempYarnCarrierType == "AutarcTypL")    // v5.5 - old 5S autarc hole for 1 inch & 2 inch is equal - now a new tyü for 2 inch, after check the track
                                        this.yarnCarrierType = YcType.AutarcWarpHole;
                                    else
                                        FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                }

                                continue;
                            case XmlKind.t2:
                                if (!node.AttribIteratorValue(out this.cabinetWidth))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t3:
                                if (!node.AttribIteratorValue(out isFullyFashionBasePosition))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t4:
                                if (!node.AttribIteratorValue(out this.fournisseurComment))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t5:
                                // Written directly, so UpdateTableUsed is not called for the
                                // loaded wheel number.
                                if (!node.AttribIteratorValue(out this.yarnMeasureWheelNumber))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t6:
                                if (!node.AttribIteratorValue(out this.engagingWidthLeft))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t7:
                                if (!node.AttribIteratorValue(out this.engagingWidthRight))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t8:
                                if (!node.AttribIteratorValue(out this.nccValue))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t9:
                                if (!node.AttribIteratorValue(out string tempKnitInSetting) ||
                                    !Enum.TryParse(tempKnitInSetting, out knitInSetting))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u0:
                                if (!node.AttribIteratorValue(out isForceUseForMachine))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u1:
                                if (!node.AttribIteratorValue(out isYRall))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u2:
                                if (!node.AttribIteratorValue(out assignedYarnColor))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u3:
                                if (!node.AttribIteratorValue(out Key16 tempFournisseurGroup))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                else
                                    fournisseurGroup = tempFournisseurGroup;
                                continue;
                            case XmlKind.u4:
                                if (!node.AttribIteratorValue(out this.comment))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u5:
                                if (!node.AttribIteratorValue(out this.railInSen2))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u6:
                                if (!node.AttribIteratorValue(out this.railInSen3))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u7:
                                if (!node.AttribIteratorValue(out this.railInSen4))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u8:
                                if (!node.AttribIteratorValue(out string tempBasePosition) || !Enum.TryParse(tempBasePosition, out basePosition))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u9:
                                if (!node.AttribIteratorValue(out string tempBasePositionSen2) || !Enum.TryParse(tempBasePositionSen2, out basePositionSen2))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p0:
                                if (!node.AttribIteratorValue(out string tempBasePositionSen3) || !Enum.TryParse(tempBasePositionSen3, out this.basePositionSen3))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p1:
                                if (!node.AttribIteratorValue(out string tempBasePositionSen4) || !Enum.TryParse(tempBasePositionSen4, out this.basePositionSen4))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p3:
                                if (!node.AttribIteratorValue(out this.isKnitInBeforeStart))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p4:
                                if (!node.AttribIteratorValue(out this.isFloatFfTransition))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p5:
                                if (!node.AttribIteratorValue(out this.isKnitInOppositeSide))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p6:
                                if (!node.AttribIteratorValue(out string tempYarnType) || !char.TryParse(tempYarnType, out var tempChar))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                else yarnType = tempChar;
                                continue;
                            case XmlKind.s1:
                                // The single s1 value still fills both border fixation elements in
                                // this version.
                                if (!node.AttribIteratorValue(out string tempValue) ||
                                    !UnionKeKeyOrId.TryParse(tempValue, out borderFixationRightKnittingElement))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                else
                                    borderFixationLeftKnittingElement = borderFixationRightKnittingElement;
                                continue;
                            case XmlKind.s2:
                                if (!node.AttribIteratorValue(out this.borderFixationDistance))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.s3:
                                if (!node.AttribIteratorValue(out string tempClampUnit) || !Enum.TryParse(tempClampUnit, out this.clampUnit))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.s4:
                                if (!node.AttribIteratorValue(out this.yarnCarrierSintralName))
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                continue;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, att, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    // The element loop matches the earlier versions.
                    for (var elementKind = node.ElementIteratorXmlKindFirst(out YElement element); elementKind != XmlKind.None; elementKind = node.ElementIteratorXmlKindNext(element))
                    {
                        switch (elementKind)
                        {
                            case XmlKind.n0:
                                continue;
                            case XmlKind.n1://compatibility 5.2
                                if (!this.technicYarnDataForConvertOlderFileFormats.Load(element))
                                    return false;
                                continue;
                            case XmlKind.n2:
                                if (!this.ycData.Load(element))
                                    return false;
                                continue;
                            case XmlKind.n3:
                                if (!this.mainNode.Load(element))
                                    return false;
                                continue;
                            case XmlKind.n4:
                                if (!Key16.TryParse(element.Attribute("t0")?.Value, out Key16 tempKey16))
                                    return false;

                                TableItemRefNodeYc tempNode = CreateNode(tempKey16);
                                if (!tempNode.Load(element))
                                    return false;
                                this.nodes[tempNode.SinglePatternKey] = tempNode;
                                continue;
                            case XmlKind.pb:
                                if (!base.Load(element))
                                    return false;
                                continue;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    // Version 9 is the last branch that resolves AutarcWarpHole by track.
                    if (this.yarnCarrierType == YcType.AutarcWarpHole)
                    {
                        switch (Track)
                        {
                            case 5:
                            case 8:
                                break;
                            case 6:
                                this.yarnCarrierType = YcType.AutarcWarp2Inch;
                                break;
                            case 7:
                                this.yarnCarrierType = YcType.AutarcWarp1Inch;
                                break;
                            default:
                                this.yarnCarrierType = YcType.Automatic;
                                break;
                        }
                    }
                    break;
                #endregion

                #region case 10
                // Version 10 branch. It reads the same attributes as version 9, but t1 no longer
                // falls back for the AutarcTypL literal, and no resolution by track follows the
                // element loop.
                case 10:
                    for (var att = node.AttribIteratorXmlKindFirst(); att != XmlKind.None; att = node.AttribIteratorXmlKindNext())
                    {
                        switch (att)
                        {
                            case XmlKind.v:
                                continue;
                            case XmlKind.t0:
                                if (!node.AttribIteratorValue(out bool tempIsValidForCurrentMachine))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                this.isValidForCurrentMachine = tempIsValidForCurrentMachine;
                                continue;
                            case XmlKind.t1:
                                // A name that Enum.TryParse rejects leaves the enum's default
                                // value in yarnCarrierType and is reported as an error, with no
                                // literal fallback.
                                if (!node.AttribIteratorValue(out string tempYarnCarrierType) ||
                                    !Enum.TryParse(tempYarnCarrierType, out yarnCarrierType))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t2:
                                if (!node.AttribIteratorValue(out this.cabinetWidth))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t3:
                                if (!node.AttribIteratorValue(out isFullyFashionBasePosition))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t4:
                                if (!node.AttribIteratorValue(out this.fournisseurComment))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t5:
                                if (!node.AttribIteratorValue(out this.yarnMeasureWheelNumber))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t6:
                                if (!node.AttribIteratorValue(out this.engagingWidthLeft))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t7:
                                if (!node.AttribIteratorValue(out this.engagingWidthRight))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t8:
                                if (!node.AttribIteratorValue(out this.nccValue))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t9:
                                if (!node.AttribIteratorValue(out string tempKnitInSetting) ||
                                    !Enum.TryParse(tempKnitInSetting, out knitInSetting))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u0:
                                if (!node.AttribIteratorValue(out isForceUseForMachine))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u1:
                                if (!node.AttribIteratorValue(out isYRall))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u2:
                                if (!node.AttribIteratorValue(out assignedYarnColor))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u3:
                                if (!node.AttribIteratorValue(out Key16 tempFournisseurGroup))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                else
                                    fournisseurGroup = tempFournisseurGroup;
                                continue;
                            case XmlKind.u4:
                                if (!node.AttribIteratorValue(out this.comment))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u5:
                                if (!node.AttribIteratorValue(out this.railInSen2))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u6:
                                if (!node.AttribIteratorValue(out this.railInSen3))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u7:
                                if (!node.AttribIteratorValue(out this.railInSen4))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u8:
                                if (!node.AttribIteratorValue(out string tempBasePosition) || !Enum.TryParse(tempBasePosition, out basePosition))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u9:
                                if (!node.AttribIteratorValue(out string tempBasePositionSen2) || !Enum.TryParse(tempBasePositionSen2, out basePositionSen2))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p0:
                                if (!node.AttribIteratorValue(out string tempBasePositionSen3) || !Enum.TryParse(tempBasePositionSen3, out basePositionSen3))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p1:
                                if (!node.AttribIteratorValue(out string tempBasePositionSen4) || !Enum.TryParse(tempBasePositionSen4, out basePositionSen4))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p3:
                                if (!node.AttribIteratorValue(out this.isKnitInBeforeStart))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p4:
                                if (!node.AttribIteratorValue(out this.isFloatFfTransition))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p5:
                                if (!node.AttribIteratorValue(out this.isKnitInOppositeSide))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p6:
                                if (!node.AttribIteratorValue(out string tempYarnType) || !char.TryParse(tempYarnType, out var tempChar))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                else yarnType = tempChar;
                                continue;
                            case XmlKind.s1:
                                if (!node.AttribIteratorValue(out string tempValue) ||
                                    !UnionKeKeyOrId.TryParse(tempValue, out borderFixationRightKnittingElement))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                else
                                    borderFixationLeftKnittingElement = borderFixationRightKnittingElement;
                                continue;
                            case XmlKind.s2:
                                if (!node.AttribIteratorValue(out this.borderFixationDistance))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.s3:
                                if (!node.AttribIteratorValue(out string tempClampUnit) || !Enum.TryParse(tempClampUnit, out this.clampUnit))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.s4:
                                if (!node.AttribIteratorValue(out this.yarnCarrierSintralName))
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                continue;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, att, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    // The element loop is the same as before; loading ends right after it, without
                    // a track conversion.
                    for (var elementKind = node.ElementIteratorXmlKindFirst(out YElement element); elementKind != XmlKind.None; elementKind = node.ElementIteratorXmlKindNext(element))
                    {
                        switch (elementKind)
                        {
                            case XmlKind.n0:
                                continue;
                            case XmlKind.n1://compatibility 5.2
                                if (!this.technicYarnDataForConvertOlderFileFormats.Load(element))
                                    return false;
                                continue;
                            case XmlKind.n2:
                                if (!this.ycData.Load(element))
                                    return false;
                                continue;
                            case XmlKind.n3:
                                if (!this.mainNode.Load(element))
                                    return false;
                                continue;
                            case XmlKind.n4:
                                if (!Key16.TryParse(element.Attribute("t0")?.Value, out Key16 tempKey16))
                                    return false;

                                TableItemRefNodeYc tempNode = CreateNode(tempKey16);
                                if (!tempNode.Load(element))
                                    return false;
                                this.nodes[tempNode.SinglePatternKey] = tempNode;
                                continue;
                            case XmlKind.pb:
                                if (!base.Load(element))
                                    return false;
                                continue;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    // Without a track conversion, a type loaded from a version 10 file is used
                    // exactly as parsed.
                    break;
                #endregion

                #region case 11
                // Version 11 branch. It adds p9, the knit-to-interspace flag, to the version 10
                // attributes.
                case 11:
                    for (var att = node.AttribIteratorXmlKindFirst(); att != XmlKind.None; att = node.AttribIteratorXmlKindNext())
                    {
                        switch (att)
                        {
                            case XmlKind.v:
                                continue;
                            case XmlKind.t0:
                                if (!node.AttribIteratorValue(out bool tempIsValidForCurrentMachine))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                this.isValidForCurrentMachine = tempIsValidForCurrentMachine;
                                continue;
                            case XmlKind.t1:
                                if (!node.AttribIteratorValue(out string tempYarnCarrierType) ||
                                    !Enum.TryParse(tempYarnCarrierType, out yarnCarrierType))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t2:
                                if (!node.AttribIteratorValue(out this.cabinetWidth))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t3:
                                if (!node.AttribIteratorValue(out isFullyFashionBasePosition))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t4:
                                if (!node.AttribIteratorValue(out this.fournisseurComment))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t5:
                                if (!node.AttribIteratorValue(out this.yarnMeasureWheelNumber))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t6:
                                if (!node.AttribIteratorValue(out this.engagingWidthLeft))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t7:
                                if (!node.AttribIteratorValue(out this.engagingWidthRight))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t8:
                                if (!node.AttribIteratorValue(out this.nccValue))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t9:
                                if (!node.AttribIteratorValue(out string tempKnitInSetting) ||
                                    !Enum.TryParse(tempKnitInSetting, out knitInSetting))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u0:
                                if (!node.AttribIteratorValue(out isForceUseForMachine))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u1:
                                if (!node.AttribIteratorValue(out isYRall))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u2:
                                if (!node.AttribIteratorValue(out assignedYarnColor))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u3:
                                if (!node.AttribIteratorValue(out Key16 tempFournisseurGroup))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                else
                                    fournisseurGroup = tempFournisseurGroup;
                                continue;
                            case XmlKind.u4:
                                if (!node.AttribIteratorValue(out this.comment))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u5:
                                if (!node.AttribIteratorValue(out this.railInSen2))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u6:
                                if (!node.AttribIteratorValue(out this.railInSen3))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u7:
                                if (!node.AttribIteratorValue(out this.railInSen4))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u8:
                                if (!node.AttribIteratorValue(out string tempBasePosition) || !Enum.TryParse(tempBasePosition, out basePosition))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u9:
                                if (!node.AttribIteratorValue(out string tempBasePositionSen2) || !Enum.TryParse(tempBasePositionSen2, out basePositionSen2))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p0:
                                if (!node.AttribIteratorValue(out string tempBasePositionSen3) || !Enum.TryParse(tempBasePositionSen3, out basePositionSen3))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p1:
                                if (!node.AttribIteratorValue(out string tempBasePositionSen4) || !Enum.TryParse(tempBasePositionSen4, out basePositionSen4))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p3:
                                if (!node.AttribIteratorValue(out this.isKnitInBeforeStart))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p4:
                                if (!node.AttribIteratorValue(out this.isFloatFfTransition))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p5:
                                if (!node.AttribIteratorValue(out this.isKnitInOppositeSide))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p6:
                                if (!node.AttribIteratorValue(out string tempYarnType) || !char.TryParse(tempYarnType, out var tempChar))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                else yarnType = tempChar;
                                continue;
                            case XmlKind.p9:
                                // First version whose branch reads p9. Earlier files leave the
                                // flag at its current value, true for a new item.
                                if (!node.AttribIteratorValue(out this.isKnitToInterspace))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.s1:
                                if (!node.AttribIteratorValue(out string tempValue) ||
                                    !UnionKeKeyOrId.TryParse(tempValue, out borderFixationRightKnittingElement))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                else
                                    borderFixationLeftKnittingElement = borderFixationRightKnittingElement;
                                continue;
                            case XmlKind.s2:
                                if (!node.AttribIteratorValue(out this.borderFixationDistance))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.s3:
                                if (!node.AttribIteratorValue(out string tempClampUnit) || !Enum.TryParse(tempClampUnit, out this.clampUnit))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.s4:
                                if (!node.AttribIteratorValue(out this.yarnCarrierSintralName))
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                continue;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, att, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    // The element loop is unchanged, including the n1 technic yarn data element.
                    for (var elementKind = node.ElementIteratorXmlKindFirst(out YElement element); elementKind != XmlKind.None; elementKind = node.ElementIteratorXmlKindNext(element))
                    {
                        switch (elementKind)
                        {
                            case XmlKind.n0:
                                continue;
                            case XmlKind.n1:
                                if (!this.technicYarnDataForConvertOlderFileFormats.Load(element))
                                    return false;
                                continue;
                            case XmlKind.n2:
                                if (!this.ycData.Load(element))
                                    return false;
                                continue;
                            case XmlKind.n3:
                                if (!this.mainNode.Load(element))
                                    return false;
                                continue;
                            case XmlKind.n4:
                                if (!Key16.TryParse(element.Attribute("t0")?.Value, out Key16 tempKey16))
                                    return false;

                                TableItemRefNodeYc tempNode = CreateNode(tempKey16);
                                if (!tempNode.Load(element))
                                    return false;
                                this.nodes[tempNode.SinglePatternKey] = tempNode;
                                continue;
                            case XmlKind.pb:
                                if (!base.Load(element))
                                    return false;
                                continue;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    break;
                #endregion

                #region case 12
                // Version 12 branch. It adds s0, the exclude-from-clamping flag, matching what
                // Save writes for version 12.
                case 12:
                    for (var att = node.AttribIteratorXmlKindFirst(); att != XmlKind.None; att = node.AttribIteratorXmlKindNext())
                    {
                        switch (att)
                        {
                            case XmlKind.v:
                                continue;
                            case XmlKind.t0:
                                if (!node.AttribIteratorValue(out bool tempIsValidForCurrentMachine))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                this.isValidForCurrentMachine = tempIsValidForCurrentMachine;
                                continue;
                            case XmlKind.t1:
                                if (!node.AttribIteratorValue(out string tempYarnCarrierType) ||
                                    !Enum.TryParse(tempYarnCarrierType, out yarnCarrierType))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t2:
                                if (!node.AttribIteratorValue(out this.cabinetWidth))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t3:
                                if (!node.AttribIteratorValue(out isFullyFashionBasePosition))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t4:
                                if (!node.AttribIteratorValue(out this.fournisseurComment))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t5:
                                if (!node.AttribIteratorValue(out this.yarnMeasureWheelNumber))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t6:
                                if (!node.AttribIteratorValue(out this.engagingWidthLeft))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t7:
                                if (!node.AttribIteratorValue(out this.engagingWidthRight))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t8:
                                if (!node.AttribIteratorValue(out this.nccValue))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t9:
                                if (!node.AttribIteratorValue(out string tempKnitInSetting) ||
                                    !Enum.TryParse(tempKnitInSetting, out knitInSetting))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u0:
                                if (!node.AttribIteratorValue(out isForceUseForMachine))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u1:
                                if (!node.AttribIteratorValue(out isYRall))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u2:
                                if (!node.AttribIteratorValue(out assignedYarnColor))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u3:
                                if (!node.AttribIteratorValue(out Key16 tempFournisseurGroup))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                else
                                    fournisseurGroup = tempFournisseurGroup;
                                continue;
                            case XmlKind.u4:
                                if (!node.AttribIteratorValue(out this.comment))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u5:
                                if (!node.AttribIteratorValue(out this.railInSen2))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u6:
                                if (!node.AttribIteratorValue(out this.railInSen3))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u7:
                                if (!node.AttribIteratorValue(out this.railInSen4))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u8:
                                if (!node.AttribIteratorValue(out string tempBasePosition) || !Enum.TryParse(tempBasePosition, out basePosition))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u9:
                                if (!node.AttribIteratorValue(out string tempBasePositionSen2) || !Enum.TryParse(tempBasePositionSen2, out basePositionSen2))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p0:
                                if (!node.AttribIteratorValue(out string tempBasePositionSen3) || !Enum.TryParse(tempBasePositionSen3, out basePositionSen3))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p1:
                                if (!node.AttribIteratorValue(out string tempBasePositionSen4) || !Enum.TryParse(tempBasePositionSen4, out basePositionSen4))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p3:
                                if (!node.AttribIteratorValue(out this.isKnitInBeforeStart))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p4:
                                if (!node.AttribIteratorValue(out this.isFloatFfTransition))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p5:
                                if (!node.AttribIteratorValue(out this.isKnitInOppositeSide))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p6:
                                if (!node.AttribIteratorValue(out string tempYarnType) || !char.TryParse(tempYarnType, out var tempChar))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                else yarnType = tempChar;
                                continue;
                            case XmlKind.p9:
                                if (!node.AttribIteratorValue(out this.isKnitToInterspace))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.s0:
                                // First version whose branch reads s0 into the exclusion flag.
                                if (!node.AttribIteratorValue(out this.isExcludingYcForClamping))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.s1:
                                // Version 12 still stores a single border fixation element, so s1
                                // fills both sides, which matches Save's version 12 output.
                                if (!node.AttribIteratorValue(out string tempValue) ||
                                    !UnionKeKeyOrId.TryParse(tempValue, out borderFixationRightKnittingElement))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                else
                                    borderFixationLeftKnittingElement = borderFixationRightKnittingElement;
                                continue;
                            case XmlKind.s2:
                                if (!node.AttribIteratorValue(out this.borderFixationDistance))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.s3:
                                if (!node.AttribIteratorValue(out string tempClampUnit) || !Enum.TryParse(tempClampUnit, out this.clampUnit))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.s4:
                                if (!node.AttribIteratorValue(out this.yarnCarrierSintralName))
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                continue;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, att, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    // The element loop reads what Save writes: pb, n2, n3 and the n4 overrides.
                    for (var elementKind = node.ElementIteratorXmlKindFirst(out YElement element); elementKind != XmlKind.None; elementKind = node.ElementIteratorXmlKindNext(element))
                    {
                        switch (elementKind)
                        {
                            case XmlKind.n0:
                                continue;
                            case XmlKind.n1:
                                if (!this.technicYarnDataForConvertOlderFileFormats.Load(element))
                                    return false;
                                continue;
                            case XmlKind.n2:
                                if (!this.ycData.Load(element))
                                    return false;
                                continue;
                            case XmlKind.n3:
                                if (!this.mainNode.Load(element))
                                    return false;
                                continue;
                            case XmlKind.n4:
                                if (!Key16.TryParse(element.Attribute("t0")?.Value, out Key16 tempKey16))
                                    return false;

                                TableItemRefNodeYc tempNode = CreateNode(tempKey16);
                                if (!tempNode.Load(element))
                                    return false;
                                this.nodes[tempNode.SinglePatternKey] = tempNode;
                                continue;
                            case XmlKind.pb:
                                if (!base.Load(element))
                                    return false;
                                continue;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    break;
                #endregion

                #region case 13
                // Version 13 branch. It matches Save's version 13 output, which reads the left
                // border fixation element from s5 instead of copying it from s1.
                case 13:
                    for (var att = node.AttribIteratorXmlKindFirst(); att != XmlKind.None; att = node.AttribIteratorXmlKindNext())
                    {
                        switch (att)
                        {
                            case XmlKind.v:
                                continue;
                            case XmlKind.t0:
                                if (!node.AttribIteratorValue(out bool tempIsValidForCurrentMachine))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }

                                this.isValidForCurrentMachine = tempIsValidForCurrentMachine;
                                continue;
                            case XmlKind.t1:
                                if (!node.AttribIteratorValue(out string tempYarnCarrierType) ||
                                    !Enum.TryParse(tempYarnCarrierType, out yarnCarrierType))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t2:
                                if (!node.AttribIteratorValue(out this.cabinetWidth))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t3:
                                if (!node.AttribIteratorValue(out isFullyFashionBasePosition))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t4:
                                if (!node.AttribIteratorValue(out this.fournisseurComment))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t5:
                                if (!node.AttribIteratorValue(out this.yarnMeasureWheelNumber))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t6:
                                if (!node.AttribIteratorValue(out this.engagingWidthLeft))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t7:
                                if (!node.AttribIteratorValue(out this.engagingWidthRight))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t8:
                                if (!node.AttribIteratorValue(out this.nccValue))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            // Same enum parsing as in the earlier branches; a failure leaves the
                            // enum's default in knitInSetting and is reported.
                            case XmlKind.t9:
                                if (!node.AttribIteratorValue(out string tempKnitInSetting) ||
                                    !Enum.TryParse(tempKnitInSetting, out this.knitInSetting))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u0:
                                if (!node.AttribIteratorValue(out this.isForceUseForMachine))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u1:
                                if (!node.AttribIteratorValue(out this.isYRall))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u2:
                                if (!node.AttribIteratorValue(out this.assignedYarnColor))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u3:
                                if (!node.AttribIteratorValue(out Key16 tempFournisseurGroup))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                else
                                    this.fournisseurGroup = tempFournisseurGroup;
                                continue;
                            case XmlKind.u4:
                                if (!node.AttribIteratorValue(out this.comment))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u5:
                                if (!node.AttribIteratorValue(out this.railInSen2))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u6:
                                if (!node.AttribIteratorValue(out this.railInSen3))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u7:
                                if (!node.AttribIteratorValue(out this.railInSen4))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u8:
                                if (!node.AttribIteratorValue(out string tempBasePosition) ||
                                    !Enum.TryParse(tempBasePosition, out this.basePosition)) 
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.u9:
                                if (!node.AttribIteratorValue(out string tempBasePositionSen2) || !Enum.TryParse(tempBasePositionSen2, out this.basePositionSen2))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p0:
                                if (!node.AttribIteratorValue(out string tempBasePositionSen3) || !Enum.TryParse(tempBasePositionSen3, out this.basePositionSen3))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p1:
                                if (!node.AttribIteratorValue(out string tempBasePositionSen4) || !Enum.TryParse(tempBasePositionSen4, out this.basePositionSen4))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p3:
                                if (!node.AttribIteratorValue(out this.isKnitInBeforeStart))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p4:
                                if (!node.AttribIteratorValue(out this.isFloatFfTransition))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p5:
                                if (!node.AttribIteratorValue(out this.isKnitInOppositeSide))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.p6:
                                if (!node.AttribIteratorValue(out string tempYarnType) ||
                                    !char.TryParse(tempYarnType, out var tempChar))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                else yarnType = tempChar;
                                continue;
                            case XmlKind.p9:
                                if (!node.AttribIteratorValue(out this.isKnitToInterspace))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.s0:
                                if (!node.AttribIteratorValue(out this.isExcludingYcForClamping))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.s1:
                                // From this version on, s1 fills only the right element.
                                if (!node.AttribIteratorValue(out string tempValue) ||
                                    !UnionKeKeyOrId.TryParse(tempValue, out this.borderFixationRightKnittingElement))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.s2:
                                if (!node.AttribIteratorValue(out this.borderFixationDistance))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.s3:
                                if (!node.AttribIteratorValue(out string tempClampUnit) ||
                                    !Enum.TryParse(tempClampUnit, out this.clampUnit))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.s4:
                                if (!node.AttribIteratorValue(out this.yarnCarrierSintralName))
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.s5:
                                // Reads the left element from s5. If s5 is absent, the left
                                // element keeps its previous value instead of copying the right
                                // one.
                                if (!node.AttribIteratorValue(out string tempValueLeft) ||
                                    !UnionKeKeyOrId.TryParse(tempValueLeft, out this.borderFixationLeftKnittingElement))
                                    FileReportWriter.AddError(node.Name.LocalName, att, FileReport.ErrorType.InvalidValue);
                                continue;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, att, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    // The element loop is the same as in every earlier branch.
                    for (var elementKind = node.ElementIteratorXmlKindFirst(out YElement element); elementKind != XmlKind.None; elementKind = node.ElementIteratorXmlKindNext(element))
                    {
                        switch (elementKind)
                        {
                            case XmlKind.n0:
                                continue;
                            case XmlKind.n1:
                                if (!this.technicYarnDataForConvertOlderFileFormats.Load(element))
                                    return false;
                                continue;
                            case XmlKind.n2:
                                if (!this.ycData.Load(element))
                                    return false;
                                continue;
                            case XmlKind.n3:
                                if (!this.mainNode.Load(element))
                                    return false;
                                continue;
                            case XmlKind.n4:
                                if (!Key16.TryParse(element.Attribute("t0")?.Value, out Key16 tempKey16))
                                    return false;

                                TableItemRefNodeYc tempNode = CreateNode(tempKey16);
                                if (!tempNode.Load(element))
                                    return false;
                                this.nodes[tempNode.SinglePatternKey] = tempNode;
                                continue;
                            case XmlKind.pb:
                                if (!base.Load(element))
                                    return false;
                                continue;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    break;
                #endregion

                // An unknown version is reported as unsupported, but the method still returns true
                // with the fields unchanged.
                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                    break;
            }

            // Returns true once a known version has been read; attribute errors went to the file
            // report and do not change this result.
            return true;
        }

        #endregion
    }
}
