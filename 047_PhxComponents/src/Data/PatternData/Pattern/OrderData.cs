/*
 * Keeps the data of one pattern order: its name, description, sort index, key and id, two recolor
 * settings, seven reference tables, an optional recolor slim state with a design state derived
 * from it, and the order's single patterns. Each scalar property setter records the old and new
 * value with the transaction manager, updates the field, usually marks the owning
 * PatternCollection modified and raises Changed. Process replays those recorded values for undo
 * and redo. UsedInformation collects the references reported through the Update…Used methods, and
 * it takes the UsedInformation of single patterns and of the slim state as children while they
 * belong to the order. Save writes only format version 6, while Load accepts versions 2 to 6 and
 * finishes each of them by building TechnicColor table entries from the yarn carrier table.
 */
namespace Phx.Components.Data.PatternData.Pattern {
    using NCalc;
    using Phx.Components.Infrastructure;
    using Phx.Translation;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Drawing.Drawing2D;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Security.Policy;
    using System.Threading;
    using System.Windows;
    using JetBrains.Annotations;
    using Phx.Components;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.PatternProject;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Data.PatternData.Tables;
    using Phx.Components.Data.PatternData.UsedFlags;
    using Phx.Components.Data.PatternData.Yarn;
    using System.Xml.Linq;
    using System.Xml.Serialization;

    /// <summary>
    /// Tables, single patterns and recolor states all receive this object as their owner, so this
    /// class acts as the reference target for everything beneath it. The seven tables live as long
    /// as the object does. Only the recolor states and the single-pattern list gain or lose members
    /// over time.
    /// </summary>
    internal class OrderData : IOrderData, IDataContractRef, IDataContract, IUsedInformationPresenter, Contracts.ITableYcAndTechnicPresenter, IModifyEnqueue {
        /// <summary>
        /// Back-reference to the owning collection. SetModified, the key search over all orders and
        /// the machine base data used while loading version 2 all go through it.
        /// </summary>
        [JetBrains.Annotations.NotNull] private readonly PatternCollection patternCollection;
        /// <summary>
        /// Aggregates references made from this order. Single patterns and the slim state add their
        /// own UsedInformation as children, so every add, move or remove of those objects must
        /// update this tree as well.
        /// </summary>
        [JetBrains.Annotations.NotNull] private readonly UsedInformation usedInformation;
        /// <summary>
        /// The tables are created once in the constructor and never replaced. CopyTo and Load fill
        /// the existing instances in place, so references handed out earlier stay valid.
        /// </summary>
        [JetBrains.Annotations.NotNull] private readonly TableRefYc tableYc;
        [JetBrains.Annotations.NotNull] private readonly TableRefTechnicColor tableTechnicColor;
        [JetBrains.Annotations.NotNull] private readonly TableRefYarnFeeding tableYarnFeeding;
        [JetBrains.Annotations.NotNull] private readonly TableRefPlatingYarnCarrier tablePlatingYarnCarrier;
        [JetBrains.Annotations.NotNull] private readonly TableRefMultiSystemYarnCarrier tableMultiSystemYarnCarrier;
        [JetBrains.Annotations.NotNull] private readonly TableRefYcTrack tableYcTrack;
        [JetBrains.Annotations.NotNull] private readonly TableRefFournisseurGroup tableFournisseurGroup;
        /// <summary>
        /// A numeric Key of 0 means "not provided" throughout this class; Save omits the t4
        /// attribute in that case.
        /// </summary>
        private Key16 key;
        /// <summary>
        /// A value of 0 is the default and is not written by Save.
        /// </summary>
        private ushort sortIndex;
        private bool isRecolorSecureYarnInsertion;
        private FancyStitchMode recolorFancyMode;
        /// <summary>
        /// Built from the slim state by CreateRecolorDesignState and set back to null whenever the
        /// slim state is replaced or removed, so it never outlives the slim state it was created
        /// from.
        /// </summary>
        private RecolorDesignStateData recolorDesignStateData;
        /// <summary>
        /// Null until CreateRecolorSlimState, CreateEmptyRecolorSlimState or the test loader sets
        /// it. CreateRecolorDesignState returns false while it is null.
        /// </summary>
        [CanBeNull] private RecolorSlimStateData recolorSlimStateData;
        [JetBrains.Annotations.NotNull] private readonly WeakEvent changedEvent = new();
        /// <summary>
        /// A new order starts with a localized caption from TranslationManager, looked up when the
        /// object is constructed. Load or the Name setter can replace it.
        /// </summary>
        [JetBrains.Annotations.NotNull] private string name = TranslationManager.Translation["RegionManagement_Column_Order"].ToString();
        [JetBrains.Annotations.NotNull] private string description = string.Empty;
        /// <summary>
        /// Every new instance gets a fresh Guid. The Id setter or Load may overwrite it, and Save
        /// skips Guid.Empty.
        /// </summary>
        private Guid id = Guid.NewGuid();
				[JetBrains.Annotations.NotNull] public ReaderWriterLockSlim LockForExpandedStates { get; } = new();
        [JetBrains.Annotations.NotNull] private readonly WeakEvent recolorSlimChangedEvent = new();
        /// <summary>
        /// Raises the Added, Removed and Moved notifications for the single-pattern list. Load
        /// fills the list without raising it.
        /// </summary>
        private readonly WeakEvent singlePatternsCollectionChangedEvent = new();
        /// <summary>
        /// The list order is the order in which Save writes the n0 children. OrderedSinglePatterns
        /// sorts a separate copy by SortIndexInOrder and leaves this list unchanged.
        /// </summary>
        private readonly List<SinglePatternData> singlePatterns = new();

		public OrderData([JetBrains.Annotations.NotNull] PatternCollection patternCollection, Key16 key) {
            this.patternCollection = patternCollection;
            // usedInformation is assigned before any table is constructed, so it is already set
            // when a table receives this as its owner.
            usedInformation = new UsedInformation(this);
            this.key = key;
            // recolorstate = no RecolorState => no Pattern-Data, no UsedInformation...
            tableYc = new TableRefYc(this, null);
            tableTechnicColor = new TableRefTechnicColor(this, null);
            tableYarnFeeding = new TableRefYarnFeeding(this);
            tablePlatingYarnCarrier = new TableRefPlatingYarnCarrier(this, null);
            tableMultiSystemYarnCarrier = new TableRefMultiSystemYarnCarrier(this, null);
            tableYcTrack = new TableRefYcTrack(this, null);
            tableFournisseurGroup = new TableRefFournisseurGroup(this);
        }

        /// <summary>
        /// The event argument names the OrderDataProperties member that changed. Setters raise it
        /// only when the new value differs, and only after the field has been updated.
        /// </summary>
        public event EventHandler<EventArgs<OrderDataProperties>> Changed {
            add => changedEvent.Add(value);
            remove => changedEvent.Remove(value);
        }

        /// <summary>
        /// The source order raises Moved, not the target order. Patterns added during Load produce
        /// no notification.
        /// </summary>
        public event EventHandler<EventArgs<SinglePatternsChangeType, ISinglePatternData>> SinglePatternsCollectionChanged {
            add => singlePatternsCollectionChangedEvent.Add(value);
            remove => singlePatternsCollectionChangedEvent.Remove(value);
        }

        /// <summary>
        /// Delegates to the owning collection, so a change anywhere in the order marks the whole
        /// collection modified.
        /// </summary>
        public void SetModified() {
            patternCollection.SetModified();
        }

        /// <summary>
        /// Works as a diff: the old reference is released and the new one recorded, and a key of 0
        /// on either side is skipped. For example, changing from key 5 to key 0 only removes the
        /// reference to 5, and changing from 0 to 7 only adds 7. If both keys are equal, the
        /// reference is removed and then added again.
        /// </summary>
        public void UpdateModuleUsed(UnionKeKeyOrId oldValue, UnionKeKeyOrId newValue, IDataContract source) {
            if (oldValue.Key.Key != 0 /*not provided*/)
                usedInformation.RemoveModuleReference(oldValue.Key, source);
            if (newValue.Key.Key != 0 /*not provided*/)
                usedInformation.AddModuleReference(newValue.Key, source);
        }

        /// <summary>
        /// Same diff rule as UpdateModuleUsed, applied to color arrangement references.
        /// </summary>
        public void UpdateColorArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source) {
            if (oldValue.Key.Key != 0 /*not provided*/)
                usedInformation.RemoveColorArrangementReference(oldValue.Key, source);
            if (newValue.Key.Key != 0 /*not provided*/)
                usedInformation.AddColorArrangementReference(newValue.Key, source);
        }

        /// <summary>
        /// Same diff rule, applied to module arrangement references.
        /// </summary>
        public void UpdateModuleArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source) {
            if (oldValue.Key.Key != 0 /*not provided*/)
                usedInformation.RemoveModuleArrangementReference(oldValue.Key, source);
            if (newValue.Key.Key != 0 /*not provided*/)
                usedInformation.AddModuleArrangementReference(newValue.Key, source);
        }

        /// <summary>
        /// Unlike the other updates, this one also requires IsKey. A value that holds an id instead
        /// of a key is never registered or released, even if its Key part is non-zero.
        /// </summary>
        public void UpdatePatternElementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source) {
            if (oldValue.IsKey && oldValue.Key.Key != 0 /*not provided*/)
                usedInformation.RemovePatternElementReference(oldValue.Key, source);
            if (newValue.IsKey && newValue.Key.Key != 0 /*not provided*/)
                usedInformation.AddPatternElementReference(newValue.Key, source);
        }

        /// <summary>
        /// The check uses the inner key, but the whole YarnKey is passed to UsedInformation, so its
        /// other parts take part in matching the reference.
        /// </summary>
        public void UpdateYarnElementUsed(YarnKey oldValue, YarnKey newValue, IDataContract source) {
            if (oldValue.Key.Key != 0 /*not provided*/)
                usedInformation.RemoveYarnElementReference(oldValue, source);
            if (newValue.Key.Key != 0 /*not provided*/)
                usedInformation.AddYarnElementReference(newValue, source);
        }

        /// <summary>
        /// targetTableKind selects which table the key belongs to. The same numeric key in two
        /// different tables counts as two separate references.
        /// </summary>
        public void UpdateTableUsed(Key16 oldKey, Key16 newKey, TableKind targetTableKind, IDataContract source) {
            if (oldKey.Key != 0 /*not provided*/)
                usedInformation.RemoveTableReference(targetTableKind, oldKey, source);
            if (newKey.Key != 0 /*not provided*/)
                usedInformation.AddTableReference(targetTableKind, newKey, source);
        }

	/// <inheritdoc />
	IPatternCollection IOrderData.PatternCollection => patternCollection;

        /// <summary>
        /// Kurzzugriff auf <see cref="PatternCollection"/>
        /// </summary>
        [NotNull] internal PatternCollection PatternCollection => patternCollection;

        /// <inheritdoc />
        IPatternProjectData IOrderData.PatternProject => patternCollection.PatternProject;

        /// <summary>
        /// Kurzzugriff auf <see cref="PatternProjectData"/>
        /// </summary>
        [NotNull] internal PatternProjectData PatternProject => patternCollection.PatternProject;

        /// <inheritdoc />
        IUsedInformation IUsedInformationPresenter.UsedInformation => UsedInformation;

        /// <summary>
        /// Von wo wird das <see cref="OrderData"/> verwendet
        /// </summary>
        [NotNull] internal UsedInformation UsedInformation => usedInformation;

        /// <summary>
        /// Explicit interface members return the same table instances as the internal properties,
        /// so changes through either path affect the same data.
        /// </summary>
        ITableRefYc Contracts.ITableYcAndTechnicPresenter.TableYc => tableYc;

        /// <summary>
        /// Tabelle Yarncarrier
        /// </summary>
        [NotNull] internal TableRefYc TableYc => tableYc;

        ITableRefTechnicColor Contracts.ITableYcAndTechnicPresenter.TableTechnicColor => tableTechnicColor;

        /// <summary>
        /// Tabelle TechnicColor
        /// </summary>
        [NotNull] internal TableRefTechnicColor TableTechnicColor => tableTechnicColor;

        /// <inheritdoc />
        ITableRefYarnFeeding IOrderData.TableYarnFeeding => tableYarnFeeding;

        /// <summary>
        /// Tabelle YarnFeeding
        /// </summary>
        [NotNull] internal TableRefYarnFeeding TableYarnFeeding => tableYarnFeeding;

        /// <inheritdoc />
        ITableRefPlatingYarnCarrier IOrderData.TablePlatingYarnCarrier => tablePlatingYarnCarrier;

        /// <summary>
        /// Tabelle PlatingYarnCarrier
        /// </summary>
        [NotNull] internal TableRefPlatingYarnCarrier TablePlatingYarnCarrier => tablePlatingYarnCarrier;

        /// <inheritdoc />
        ITableRefMultiSystemYarnCarrier IOrderData.TableMultiSystemYarnCarrier => tableMultiSystemYarnCarrier;

        /// <summary>
        /// Tabelle MultiSystemYarnCarrier
        /// </summary>
        [NotNull] internal TableRefMultiSystemYarnCarrier TableMultiSystemYarnCarrier => tableMultiSystemYarnCarrier;

        /// <inheritdoc />
        ITableRefYcTrack IOrderData.TableYcTrack => tableYcTrack;

        /// <summary>
        /// Tabelle YcTrack
        /// </summary>
        [NotNull] internal TableRefYcTrack TableYcTrack => tableYcTrack;

        /// <inheritdoc />
        ITableRefFournisseurGroup IOrderData.TableFournisseurGroup => tableFournisseurGroup;

        /// <summary>
        /// Tabelle FournisseurGroup
        /// </summary>
        [NotNull] internal TableRefFournisseurGroup TableFournisseurGroup => tableFournisseurGroup;

        /// <summary>
        /// Sortierindex des Auftrags im Musterauftragsmanagement
        /// </summary>
        public ushort SortIndex {
            get => sortIndex;
            // The old value is recorded before the field changes, so undo can restore it. This
            // setter raises Changed but does not call patternCollection.SetModified, unlike Name,
            // Description and the other setters.
            set {
                if (sortIndex != value) {
                    AddTransactionTask(sortIndex, value, OrderDataProperties.SortIndex);
                    sortIndex = value;
                    FireChangedEvent(OrderDataProperties.SortIndex);
                }
            }
        }

        /// <inheritdoc />
        public string Name {
            get => name;
            // Same order of steps as the other setters: record the transaction task with the old
            // value, assign, mark the collection modified, then notify. Listeners therefore read
            // the new value inside their Changed handler.
            set {
                if (name != value) {
                    AddTransactionTask(name, value, OrderDataProperties.Name);
                    name = value;
                    patternCollection.SetModified();
                    FireChangedEvent(OrderDataProperties.Name);
                }
            }
        }

        /// <inheritdoc />
        public Key16 Key {
            get => key;
            // Only the numeric Key part is compared. Two Key16 values with the same number count
            // as equal here, and the assignment is skipped. The setter is internal, so outside
            // code cannot renumber an order through this property.
            internal set {
                if (key.Key != value.Key) {
                    AddTransactionTask(key, value, OrderDataProperties.Key);
                    key = value;
                    patternCollection.SetModified();
                    FireChangedEvent(OrderDataProperties.Key);
                }
            }
        }

        /// <inheritdoc />
        public string Description {
            get => description;
            set {
                if (description != value) {
                    AddTransactionTask(description, value, OrderDataProperties.Description);
                    description = value;
                    patternCollection.SetModified();
                    FireChangedEvent(OrderDataProperties.Description);
                }
            }
        }

        /// <summary>
        /// GUID des Auftrags
        /// </summary>
        /// <remarks>wird nur beim kopieren von Mustern genutzt</remarks>
        [XmlIgnore]
        public Guid Id {
            get => id;
            // Changes to the Guid are recorded for undo like any other property, so Process can
            // restore an earlier id.
            set {
                if (id != value) {
                    AddTransactionTask(id, value, OrderDataProperties.Id);
                    id = value;
                    patternCollection.SetModified();
                    FireChangedEvent(OrderDataProperties.Id);
                }
            }
        }

        /// <inheritdoc />
        public bool IsRecolorSecureYarnInsertion {
            get => isRecolorSecureYarnInsertion;
            // Same pattern as Name: undo task, assignment, collection modified, Changed.
            set {
                if (isRecolorSecureYarnInsertion != value) {
                    AddTransactionTask(isRecolorSecureYarnInsertion, value, OrderDataProperties.IsRecolorSecureYarnInsertion);
                    isRecolorSecureYarnInsertion = value;
                    patternCollection.SetModified();
                    FireChangedEvent(OrderDataProperties.IsRecolorSecureYarnInsertion);
                }
            }
        }

        /// <inheritdoc />
        public FancyStitchMode RecolorFancyMode {
            get => recolorFancyMode;
            // Same pattern as Name for the fancy stitch mode.
            set {
                if (recolorFancyMode != value) {
                    AddTransactionTask(recolorFancyMode, value, OrderDataProperties.RecolorFancyMode);
                    recolorFancyMode = value;
                    patternCollection.SetModified();
                    FireChangedEvent(OrderDataProperties.RecolorFancyMode);
                }
            }
        }

        /// <inheritdoc />
        public void CopyTo(IOrderData item) => CopyTo((OrderData)item);

        /// <summary>
        /// Kopiert die Daten auf ein anderes Objekt
        /// </summary>
        /// <param name="target">Zielobjekt</param>
        /// <remarks>
        /// Wird genutzt um Offlinedaten auf andere Elemente zu kopieren
        /// </remarks>
        public void CopyTo(OrderData target) {
            // The flag stays set for the whole copy, including the nested single-pattern copies,
            // and is cleared at the end of the method. Code that checks IoStatus can tell cloning
            // apart from interactive edits.
            IoStatus.IsLoadingOrCloningActive = true;
            // 1. Yc und yarn feeding verankern
            tablePlatingYarnCarrier.CopyTo(target.TablePlatingYarnCarrier);
            tableMultiSystemYarnCarrier.CopyTo(target.TableMultiSystemYarnCarrier);
            tableYc.CopyTo(target.TableYc);
            tableTechnicColor.CopyTo(target.TableTechnicColor);
            tableFournisseurGroup.CopyTo(target.TableFournisseurGroup);
            tableYarnFeeding.CopyTo(target.TableYarnFeeding);
            // 2. alles andere
            target.Name = name;
            target.Description = description;
            target.SortIndex = sortIndex;
            target.IsRecolorSecureYarnInsertion = isRecolorSecureYarnInsertion;
            target.RecolorFancyMode = recolorFancyMode;
            // Existing target patterns are cleaned up and removed first. Each removal raises
            // Removed on the target.
            target.RemoveAllSinglePatterns();
            foreach (var singlePatternData in SinglePatterns) {
                // Each copy gets a new key, searched across all orders of the target's collection,
                // so source keys are not reused. For example, if the collection already holds keys
                // 1 and 2, the first copy receives 3.
                var singlePatternData2 = new SinglePatternData(target, target.GetNextFreeSinglePatternKey());
                singlePatternData.CopyTo(singlePatternData2);
                // AddSinglePattern only appends to the list and raises Added. It does not go
                // through CreateSinglePattern's UsedInformation and SetModified steps.
                target.AddSinglePattern(singlePatternData2);
            }
            IoStatus.IsLoadingOrCloningActive = false;
        }

        #region changed event
        /// <summary>
        /// Every property setter funnels its notification through this helper with the property
        /// that changed.
        /// </summary>
        private void FireChangedEvent(OrderDataProperties property) => changedEvent.FireEvent(this, new EventArgs<OrderDataProperties>(property));
        #endregion

        #region Single patterns collection changed event
        private void FireSinglePatternsCollectionChangedEvent(SinglePatternsChangeType changeType, ISinglePatternData item) {
            singlePatternsCollectionChangedEvent.FireEvent(this, new EventArgs<SinglePatternsChangeType, ISinglePatternData>(changeType, item));
        }
        #endregion

        /// <inheritdoc />
		public void Process(IDataTaskRef dataTaskRef, ProcessType processType) {
            // Undo applies OldValue and any other process type applies NewValue, both through the
            // public setters. The setters therefore compare, notify and mark modified again. A
            // task whose Property is not an OrderDataProperties value is ignored.
            if (dataTaskRef.Property is OrderDataProperties property) {
                switch (property) {
                    case OrderDataProperties.Name:
                        // Example: an edit from "A" to "B" recorded by the Name setter gives
                        // OldValue "A". Undo sets Name back to "A", and redo sets it to "B". The
                        // cast must match the type the setter recorded.
                        Name = (processType == ProcessType.Undo) ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                        break;
                    case OrderDataProperties.Key:
                        Key = (processType == ProcessType.Undo) ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;
                    case OrderDataProperties.Description:
                        Description = (processType == ProcessType.Undo) ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                        break;
                    case OrderDataProperties.SortIndex:
                        SortIndex = (processType == ProcessType.Undo) ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
                        break;
                    case OrderDataProperties.Id:
                        Id = (processType == ProcessType.Undo) ? ((IDataTaskRef<Guid>)dataTaskRef).OldValue : ((IDataTaskRef<Guid>)dataTaskRef).NewValue;
                        break;
                    case OrderDataProperties.IsRecolorSecureYarnInsertion:
                        IsRecolorSecureYarnInsertion = (processType == ProcessType.Undo) ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;
                    case OrderDataProperties.RecolorFancyMode:
                        RecolorFancyMode = (processType == ProcessType.Undo) ? ((IDataTaskRef<FancyStitchMode>)dataTaskRef).OldValue : ((IDataTaskRef<FancyStitchMode>)dataTaskRef).NewValue;
                        break;
                    default:
                        // Any OrderDataProperties member without a case here, for example one
                        // added later without handling, throws instead of being skipped silently.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// When no TransactionManagerAccess instance exists, nothing is recorded. Otherwise the
        /// task is added only if a transaction is open, so changes outside a transaction cannot be
        /// undone.
        /// </summary>
        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property) => TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);

        #region recolor

        /// <inheritdoc />
		public bool CreateRecolorDesignState() {
            // A design state can only be derived from an existing slim state. Without one, the
            // method returns false and any earlier design state is left unchanged.
            if (recolorSlimStateData == null)
                return false;
            // A new instance replaces any previous design state, and the defaults below are then
            // copied from the slim state.
            recolorDesignStateData = new RecolorDesignStateData(this);
            // Welche Werte vor recolor verwendet werden müssen
            recolorDesignStateData.DefaultControlData.InitFrom(recolorSlimStateData.DefaultControlData);
            recolorDesignStateData.DefaultNeedleData.InitFrom(recolorSlimStateData.DefaultNeedleData, true);
            // The needle action defaults keep the values copied from the slim state.
            // recolorDesignStateData.DefaultNeedleData.DefaultNeedleActionFrontValue = NeedleActionId.PartlyKnit; (other version: NeedleActionId holds no PartlyKnit)
            // recolorDesignStateData.DefaultNeedleData.DefaultNeedleActionRearValue = NeedleActionId.PartlyKnit; (other version: NeedleActionId holds no PartlyKnit)
            return true;
        }

        /// <inheritdoc />
        IRecolorDesignStateData IOrderData.RecolorDesignState => recolorDesignStateData;

        /// <summary>
        /// RecolorDesignState
        /// na umbenennung in RecolorState
        /// </summary>
        [CanBeNull] internal RecolorDesignStateData RecolorDesignState => recolorDesignStateData;

        /// <summary>
        /// Remove Recolor Design State
        /// </summary>
        public void RemoveRecolorDesignState() {
            // Only drops the reference. It raises no event and changes no UsedInformation, since
            // the design state is never registered there.
            recolorDesignStateData = null;
        }

        /// <summary>
        /// Anlegen wenig, von Design wird nicht "geerbt"
        /// </summary>
        internal void CreateEmptyRecolorSlimState() {
            // Creates a slim state without an earlier state to take tables from. Unlike
            // CreateRecolorSlimState, this neither registers its UsedInformation as a child, nor
            // removes the design state, nor raises RecolorSlimChanged.
            recolorSlimStateData = new RecolorSlimStateData(this, null);
        }

        /// <inheritdoc />
        public bool CreateRecolorSlimState(bool tryToKeepTables) {
            // A new slim state replaces the old one; with tryToKeepTables it takes over the old
            // state's yarn carrier and technic color tables.
            var previous = tryToKeepTables ? recolorSlimStateData : null;
            // The old slim state's UsedInformation is detached before the field is overwritten.
            // After the reassignment, the old reference would be lost and its child entry would
            // stay in the tree.
            if (recolorSlimStateData != null)
                usedInformation.RemoveChild(recolorSlimStateData.UsedInformation);
            // The design state is derived from the old slim state, so it is discarded before the
            // new slim state exists.
            RemoveRecolorDesignState();
            recolorSlimStateData = new RecolorSlimStateData(this, previous);
            // The new slim state's references count toward this order from now on. The method
            // never returns false.
            usedInformation.AddChild(recolorSlimStateData.UsedInformation);
            FireRecolorSlimStateChangedEvent();
            return true;
        }

        /// <inheritdoc />
        [Obsolete("Wird abgelöst durch RecolorState")]
        IRecolorSlimStateData IOrderData.RecolorSlimState => recolorSlimStateData;

        /// <summary>
        /// Nimmt jetzt eine neuere Rolle ein.
        /// Diente zum merken der Maschinenzustände im Musterauftrag.
        /// </summary>
        public RecolorSlimStateData RecolorSlimState => recolorSlimStateData;

        /// <summary>
        /// Remove RecolorSlimState
        /// </summary>
        public void RemoveRecolorSlimState() {
            // Detaches the child UsedInformation while the reference is still available, then
            // clears both states together, because the design state has the same lifetime.
            if (RecolorSlimState != null)
                usedInformation.RemoveChild(RecolorSlimState.UsedInformation);
            recolorSlimStateData = null;
            RemoveRecolorDesignState(); // selbe lebenszeit
            // Listeners receive null as the event argument, since RecolorSlimState is read after
            // it was cleared.
            FireRecolorSlimStateChangedEvent();
        }

        #region RecolorSlimChangedEvent
        public event EventHandler<EventArgs<IRecolorSlimStateData>> RecolorSlimChanged {
            add => recolorSlimChangedEvent.Add(value);
            remove => recolorSlimChangedEvent.Remove(value);
        }

        /// <summary>
        /// The argument is read from RecolorSlimState at the time of firing, so it reflects the
        /// state after the create or remove has finished.
        /// </summary>
        private void FireRecolorSlimStateChangedEvent() =>
            recolorSlimChangedEvent.FireEvent(this, new EventArgs<IRecolorSlimStateData>(RecolorSlimState));
        #endregion
        #endregion

        /// <inheritdoc />
        void IOrderData.SaveRecolorSlimStateForTest(string filename) {
            // Does nothing when there is no slim state. Otherwise the state is saved with the
            // latest schema, the same one a real save would use.
            if (recolorSlimStateData != null) {
                var schema = new StorageSchema();
                schema.LoadLatestSchema();
                // The slim state writes into a new element named "RSS". A null result means
                // nothing is written to the file.
                var rssNode = recolorSlimStateData.Save(schema, new("RSS"));
                rssNode?.Save(filename, YElementSaveFormat.Indented);
            }
        }

        /// <inheritdoc />
        void IOrderData.LoadRecolorSlimStateForTest(string filename) {
            // A fresh slim state replaces the current one without detaching the old
            // UsedInformation, without attaching the new one and without raising
            // RecolorSlimChanged.
            recolorSlimStateData = new(this, null);
            var rssNode = YElement.Load(filename);
            // On failure the field becomes null, so a partly loaded slim state is not kept.
            if (!recolorSlimStateData.Load(rssNode))
                recolorSlimStateData = null;
        }

        #region IStore<T>
        /// <inheritdoc />
        public YElement Save(IStorageSchema schema, YElement targetNode) {
            // A schema entry of -1 means this dataset is not part of the schema, so the order
            // produces no node and the caller gets null.
            if (schema[StorageDataIdentifier.dataset256] == -1)
                return null;
            var version = schema[StorageDataIdentifier.dataset256];
            // Only version 6 is written. Older versions can be read by Load but never produced
            // here.
            switch (version) {
                case 6:
                    // Attributes are written only for non-default values: an empty name or
                    // description, sort index 0, key 0, Guid.Empty and a false flag are left out.
                    // Load then keeps the field's current value for anything left out.
                    if (!string.IsNullOrEmpty(name))
                        targetNode.SetAttributeValue("t1", name);
                    if (!string.IsNullOrEmpty(description))
                        targetNode.SetAttributeValue("t2", description);
                    if (sortIndex != 0)
                        targetNode.SetAttributeValue("t3", sortIndex);
                    if (key.Key != 0)
                        targetNode.SetAttributeValue("t4", key.Key);
                    if (id != Guid.Empty)
                        targetNode.SetAttributeValue("t5", id);
                    if (isRecolorSecureYarnInsertion)
                        targetNode.SetAttributeValue("t6", isRecolorSecureYarnInsertion);
                    // The fancy mode is written unconditionally, so t7 exists even for the enum's
                    // default value.
                    if (true /* recolorFancyMode != FancyStitchMode.BlackOut: other version, no such member here */)
                        targetNode.SetAttributeValue("t7", recolorFancyMode);
                    // Single patterns are written as n0 children in list order, each with the same
                    // schema.
                    foreach (var singlePatternData in singlePatterns)
                        targetNode.Add(singlePatternData.Save(schema, new("n0")));
                    // Tables are written only when they hold entries. Element names t0 to t6 are
                    // separate from the attribute names of the same spelling, because one set
                    // names child elements and the other names attributes.
                    if (tableYc.Count > 0)
                        targetNode.Add(tableYc.Save(schema, new("t0")));
                    if (tablePlatingYarnCarrier.Count > 0)
                        targetNode.Add(tablePlatingYarnCarrier.Save(schema, new("t1")));
                    if (tableMultiSystemYarnCarrier.Count > 0)
                        targetNode.Add(tableMultiSystemYarnCarrier.Save(schema, new("t2")));
                    if (tableYcTrack.Count > 0)
                        targetNode.Add(tableYcTrack.Save(schema, new("t3")));
                    if (tableYarnFeeding.Count > 0)
                        targetNode.Add(tableYarnFeeding.Save(schema, new("t4")));
                    if (tableFournisseurGroup.Count > 0)
                        targetNode.Add(tableFournisseurGroup.Save(schema, new("t5")));
                    if (tableTechnicColor.Count > 0)
                        targetNode.Add(tableTechnicColor.Save(schema, new("t6")));
                    // In version 6, t7 is always set, so HasAttributes is true and the version
                    // attribute "v" is written every time this branch runs.
                    if (targetNode.HasAttributes || targetNode.HasElements)
                        targetNode.SetAttributeValue("v", version);
                    break;
                default:
                    // Any schema version other than -1 and 6 is treated as a programming error and
                    // throws instead of writing a partial node.
                    throw new VersionNotFoundException(GetType().FullName + ": " + version);
            }
            // A node without attributes is reported as null. In version 6 that cannot happen
            // because of t7, so targetNode is returned.
            return targetNode.HasAttributes ? targetNode : null;
        }

        /// <inheritdoc />
        public bool Load(YElement node) {
            // Each supported version reads attributes first and child elements second, then runs
            // ConvertToTableTechnicColor. Version 2 also runs an extra step before that. The
            // versions differ only in which attributes and tables they recognize.
            var version = node.VersionAttribute();
            switch (version) {
                // A node without a readable version attribute is reported as the wrong node, and
                // loading stops with false.
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                // Version 2 recognizes the yarn carrier, plating, multi-system and track tables as
                // children. Yarn feeding, supplier group and technic color tables fall through to
                // the ignored-value warning.
                case 2:
                    XmlKind attribKind;
                    // The iterator yields the kind of each attribute in turn and XmlKind.Void
                    // after the last one, which ends the loop.
                    for (attribKind = node.AttribIteratorXmlKindFirst(); attribKind != XmlKind.Void; attribKind = node.AttribIteratorXmlKindNext()) {
                        switch (attribKind) {
                            case XmlKind.XYursVersion:
                                break;
                            case XmlKind.XVersion:
                                break;
                            case XmlKind.XName:
                                // Values are written straight into the fields, so the setters,
                                // undo tasks and events are bypassed. A bad value is reported, and
                                // loading goes on with the next attribute.
                                if (!node.AttribIteratorValue(out name)) {
                                    FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XDescription:
                                if (!node.AttribIteratorValue(out description)) {
                                    FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XSortIndex:
                                if (!node.AttribIteratorValue(out sortIndex)) {
                                    FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XKey:
                                // In this version the key is stored as text and parsed with
                                // Key16.TryParse. A failure in either step is reported as an
                                // invalid value.
                                if (!node.AttribIteratorValue(out string s1) || !Key16.TryParse(s1, out key)) {
                                    FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XId:
                                if (!node.AttribIteratorValue(out string s2) || !Guid.TryParse(s2, out id)) {
                                    FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XRecolorFancyMode:
                                if (!node.AttribIteratorValue(out string s3) || !Enum.TryParse(s3, out recolorFancyMode)) {
                                    FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            default:
                                // Unknown attributes are reported as a warning and skipped, so
                                // newer files with extra attributes still load.
                                FileReportWriter.AddWarning(node.Name.LocalName, attribKind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    // The list is emptied without Cleanup or UsedInformation updates. Loaded
                    // patterns are then added directly, with no notification and no child
                    // registration.
                    singlePatterns.Clear();
                    XmlKind elementKind;
                    for (elementKind = node.ElementIteratorXmlKindFirst(out var childNode); elementKind != XmlKind.Void; elementKind = node.ElementIteratorXmlKindNext(childNode)) {
                        switch (elementKind) {
                            case XmlKind.XSinglePattern: {
                                    // Each loaded pattern is first constructed with a free key
                                    // taken from the whole collection. The pattern's own Load may
                                    // then replace it from the file.
                                    var singlePattern = new SinglePatternData(this, GetNextFreeSinglePatternKey());
                                    // The first child that fails to load ends Load with false.
                                    // Attributes and children read before it stay in place, and
                                    // later children are not read.
                                    if (!singlePattern.Load(childNode))
                                        return false;
                                    singlePatterns.Add(singlePattern);
                                }
                                break;
                            case XmlKind.XTableYc:
                                if (!tableYc.Load(childNode))
                                    return false;
                                break;
                            case XmlKind.XTablePlatingYarnCarrier:
                                if (!tablePlatingYarnCarrier.Load(childNode))
                                    return false;
                                break;
                            case XmlKind.XTableMultiSystemYarnCarrier:
                                if (!tableMultiSystemYarnCarrier.Load(childNode))
                                    return false;
                                break;
                            case XmlKind.XTableYcTrack:
                                if (!tableYcTrack.Load(childNode))
                                    return false;
                                break;
                            default:
                                // Children of unknown kind, including tables that this version
                                // does not recognize, produce a warning and are skipped.
                                FileReportWriter.AddWarning(node.Name.LocalName, childNode.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    // TechnicColor auch in Table:Yc vorhanden, für alte Schemata (Version vor 2023.1.1 von TableTechnic)
                    // hinzufügen in TableYc aller Knoten aus TechnicColorPresetObsoleteForLoadingOldFileFormat
                    var tableYarn = patternCollection.MachineData.Attrib.BaseData.TableYc;
                    foreach (var itemRefYc in tableYc.Cast<TableItemRefYc>()) {
                        // A carrier missing from the machine table is cloned, reset and added, so
                        // each key used by this order exists there afterwards.
                        if (!tableYarn.ContainsKey(itemRefYc.Key)) {
                            ITableItemRefYc itemRefYcCopy = itemRefYc.PhxClone();
                            itemRefYcCopy.Reset();
                            tableYarn.Add(itemRefYcCopy);
                        }
                        // TechnicColorPresetObsoleteForLoadingOldFileFormat nötig für ConvertToTableTechnicColor
                        (tableYarn[itemRefYc.Key] as TableItemRefYc)!.TechnicYarnDataForConvertOlderFileFormats.AssignedTechnicColor = itemRefYc.TechnicYarnDataForConvertOlderFileFormats.TechnicColorPresetObsoleteForLoadingOldFileFormat;
                    }
                    // Runs after all children are loaded, because it reads the complete yarn
                    // carrier table.
                    ConvertToTableTechnicColor();
                    break;
                // Version 3 adds the yarn feeding table and reads the key attribute directly as a
                // Key16 instead of parsing text.
                case 3:
                    for (attribKind = node.AttribIteratorXmlKindFirst(); attribKind != XmlKind.Void; attribKind = node.AttribIteratorXmlKindNext()) {
                        switch (attribKind) {
                            case XmlKind.XYursVersion:
                                break;
                            case XmlKind.XVersion:
                                break;
                            case XmlKind.XName:
                                if (!node.AttribIteratorValue(out name)) {
                                    FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XDescription:
                                if (!node.AttribIteratorValue(out description)) {
                                    FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XSortIndex:
                                if (!node.AttribIteratorValue(out sortIndex)) {
                                    FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XKey:
                                if (!node.AttribIteratorValue(out key)) {
                                    FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XId:
                                if (!node.AttribIteratorValue(out string s) || !Guid.TryParse(s, out id)) {
                                    FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XRecolorFancyMode:
                                if (!node.AttribIteratorValue(out string s1) || !Enum.TryParse(s1, out recolorFancyMode)) {
                                    FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, attribKind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    singlePatterns.Clear();
                    for (elementKind = node.ElementIteratorXmlKindFirst(out var childNode); elementKind != XmlKind.Void; elementKind = node.ElementIteratorXmlKindNext(childNode)) {
                        switch (elementKind) {
                            case XmlKind.XSinglePattern: {
                                    var singlePattern = new SinglePatternData(this, GetNextFreeSinglePatternKey());
                                    if (!singlePattern.Load(childNode))
                                        return false;
                                    singlePatterns.Add(singlePattern);
                                }
                                break;
                            case XmlKind.XTableYc:
                                if (!tableYc.Load(childNode))
                                    return false;
                                break;
                            case XmlKind.XTablePlatingYarnCarrier:
                                if (!tablePlatingYarnCarrier.Load(childNode))
                                    return false;
                                break;
                            case XmlKind.XTableMultiSystemYarnCarrier:
                                if (!tableMultiSystemYarnCarrier.Load(childNode))
                                    return false;
                                break;
                            case XmlKind.XTableYcTrack:
                                if (!tableYcTrack.Load(childNode))
                                    return false;
                                break;
                            // The yarn feeding table is first recognized in version 3.
                            case XmlKind.XTableYarnFeeding:
                                if (!tableYarnFeeding.Load(childNode))
                                    return false;
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, childNode.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    // Version 3 has no technic color table child, so every entry of that table
                    // comes from this conversion.
                    ConvertToTableTechnicColor();
                    break;
                // Version 4 adds the supplier group table. The attributes are the same as in
                // version 3.
                case 4:
                    for (attribKind = node.AttribIteratorXmlKindFirst(); attribKind != XmlKind.Void; attribKind = node.AttribIteratorXmlKindNext()) {
                        switch (attribKind) {
                            case XmlKind.XYursVersion:
                                break;
                            case XmlKind.XVersion:
                                break;
                            case XmlKind.XName:
                                if (!node.AttribIteratorValue(out name)) {
                                    FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XDescription:
                                if (!node.AttribIteratorValue(out description)) {
                                    FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XSortIndex:
                                if (!node.AttribIteratorValue(out sortIndex)) {
                                    FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XKey:
                                if (!node.AttribIteratorValue(out key)) {
                                    FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XId:
                                if (!node.AttribIteratorValue(out string s) || !Guid.TryParse(s, out id)) {
                                    FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XRecolorFancyMode:
                                if (!node.AttribIteratorValue(out string s1) || !Enum.TryParse(s1, out recolorFancyMode)) {
                                    FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, attribKind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    singlePatterns.Clear();
                    for (elementKind = node.ElementIteratorXmlKindFirst(out var childNodeVersion4); elementKind != XmlKind.Void; elementKind = node.ElementIteratorXmlKindNext(childNodeVersion4)) {
                        switch (elementKind) {
                            case XmlKind.XSinglePattern: {
                                    var singlePattern = new SinglePatternData(this, GetNextFreeSinglePatternKey());
                                    if (!singlePattern.Load(childNodeVersion4))
                                        return false;
                                    singlePatterns.Add(singlePattern);
                                }
                                break;
                            case XmlKind.XTableYc:
                                if (!tableYc.Load(childNodeVersion4))
                                    return false;
                                break;
                            case XmlKind.XTablePlatingYarnCarrier:
                                if (!tablePlatingYarnCarrier.Load(childNodeVersion4))
                                    return false;
                                break;
                            case XmlKind.XTableMultiSystemYarnCarrier:
                                if (!tableMultiSystemYarnCarrier.Load(childNodeVersion4))
                                    return false;
                                break;
                            case XmlKind.XTableYcTrack:
                                if (!tableYcTrack.Load(childNodeVersion4))
                                    return false;
                                break;
                            case XmlKind.XTableYarnFeeding:
                                if (!tableYarnFeeding.Load(childNodeVersion4))
                                    return false;
                                break;
                            // The supplier group table is first recognized in version 4.
                            case XmlKind.XTableFournisseurGroup:
                                if (!tableFournisseurGroup.Load(childNodeVersion4))
                                    return false;
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, childNodeVersion4.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    ConvertToTableTechnicColor();
                    break;
                // Version 5 adds a stored technic color table. The conversion that follows only
                // adds entries for colors that are still missing from it.
                case 5:
                    for (attribKind = node.AttribIteratorXmlKindFirst(); attribKind != XmlKind.Void; attribKind = node.AttribIteratorXmlKindNext()) {
                        switch (attribKind) {
                            case XmlKind.XYursVersion:
                                break;
                            case XmlKind.XVersion:
                                break;
                            case XmlKind.XName:
                                if (!node.AttribIteratorValue(out name)) {
                                    FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XDescription:
                                if (!node.AttribIteratorValue(out description)) {
                                    FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XSortIndex:
                                if (!node.AttribIteratorValue(out sortIndex)) {
                                    FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XKey:
                                if (!node.AttribIteratorValue(out key)) {
                                    FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XId:
                                if (!node.AttribIteratorValue(out string s) || !Guid.TryParse(s, out id)) {
                                    FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XRecolorFancyMode:
                                if (!node.AttribIteratorValue(out string s1) || !Enum.TryParse(s1, out recolorFancyMode)) {
                                    FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, attribKind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    singlePatterns.Clear();
                    for (elementKind = node.ElementIteratorXmlKindFirst(out var childNodeVersion5); elementKind != XmlKind.Void; elementKind = node.ElementIteratorXmlKindNext(childNodeVersion5)) {
                        switch (elementKind) {
                            case XmlKind.XSinglePattern: {
                                    var singlePattern = new SinglePatternData(this, GetNextFreeSinglePatternKey());
                                    if (!singlePattern.Load(childNodeVersion5))
                                        return false;
                                    singlePatterns.Add(singlePattern);
                                }
                                break;
                            case XmlKind.XTableYc:
                                if (!tableYc.Load(childNodeVersion5))
                                    return false;
                                break;
                            case XmlKind.XTablePlatingYarnCarrier:
                                if (!tablePlatingYarnCarrier.Load(childNodeVersion5))
                                    return false;
                                break;
                            case XmlKind.XTableMultiSystemYarnCarrier:
                                if (!tableMultiSystemYarnCarrier.Load(childNodeVersion5))
                                    return false;
                                break;
                            case XmlKind.XTableYcTrack:
                                if (!tableYcTrack.Load(childNodeVersion5))
                                    return false;
                                break;
                            case XmlKind.XTableYarnFeeding:
                                if (!tableYarnFeeding.Load(childNodeVersion5))
                                    return false;
                                break;
                            case XmlKind.XTableFournisseurGroup:
                                if (!tableFournisseurGroup.Load(childNodeVersion5))
                                    return false;
                                break;
                            // Entries loaded here take precedence: the conversion below skips any
                            // color key the table already contains.
                            case XmlKind.XTableTechnicColor:
                                if (!tableTechnicColor.Load(childNodeVersion5))
                                    return false;
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, childNodeVersion5.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    ConvertToTableTechnicColor();
                    break;
                // Version 6 matches version 5 plus the secure yarn insertion flag, the only
                // version that reads it. Older files leave the field at its current value.
                case 6:
                    for (attribKind = node.AttribIteratorXmlKindFirst(); attribKind != XmlKind.Void; attribKind = node.AttribIteratorXmlKindNext()) {
                        switch (attribKind) {
                            case XmlKind.XYursVersion:
                                break;
                            case XmlKind.XName:
                                if (!node.AttribIteratorValue(out name)) {
                                    FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XDescription:
                                if (!node.AttribIteratorValue(out description)) {
                                    FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XSortIndex:
                                if (!node.AttribIteratorValue(out sortIndex)) {
                                    FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XKey:
                                if (!node.AttribIteratorValue(out key)) {
                                    FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XId:
                                if (!node.AttribIteratorValue(out string s) || !Guid.TryParse(s, out id)) {
                                    FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XIsRecolorSecureYarnInsertion:
                                // Read directly into the field, so no transaction task or Changed
                                // event is created.
                                if (!node.AttribIteratorValue(out isRecolorSecureYarnInsertion)) {
                                    FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.XRecolorFancyMode:
                                if (!node.AttribIteratorValue(out string s1) || !Enum.TryParse(s1, out recolorFancyMode)) {
                                    FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, attribKind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    singlePatterns.Clear();
                    for (elementKind = node.ElementIteratorXmlKindFirst(out var childNodeVersion6); elementKind != XmlKind.Void; elementKind = node.ElementIteratorXmlKindNext(childNodeVersion6)) {
                        switch (elementKind) {
                            case XmlKind.XSinglePattern: {
                                    var singlePattern = new SinglePatternData(this, GetNextFreeSinglePatternKey());
                                    if (!singlePattern.Load(childNodeVersion6))
                                        return false;
                                    singlePatterns.Add(singlePattern);
                                }
                                break;
                            case XmlKind.XTableYc:
                                if (!tableYc.Load(childNodeVersion6))
                                    return false;
                                break;
                            case XmlKind.XTablePlatingYarnCarrier:
                                if (!tablePlatingYarnCarrier.Load(childNodeVersion6))
                                    return false;
                                break;
                            case XmlKind.XTableMultiSystemYarnCarrier:
                                if (!tableMultiSystemYarnCarrier.Load(childNodeVersion6))
                                    return false;
                                break;
                            case XmlKind.XTableYcTrack:
                                if (!tableYcTrack.Load(childNodeVersion6))
                                    return false;
                                break;
                            case XmlKind.XTableYarnFeeding:
                                if (!tableYarnFeeding.Load(childNodeVersion6))
                                    return false;
                                break;
                            case XmlKind.XTableFournisseurGroup:
                                if (!tableFournisseurGroup.Load(childNodeVersion6))
                                    return false;
                                break;
                            case XmlKind.XTableTechnicColor:
                                if (!tableTechnicColor.Load(childNodeVersion6))
                                    return false;
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, childNodeVersion6.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    ConvertToTableTechnicColor();
                    break;
                // An unsupported version is reported to the file report, but Load still returns
                // true with nothing read. Callers cannot tell this case from a successful load by
                // the return value.
                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                    break;
            }
            // Reached after any supported version has finished its attributes, children and
            // conversion without a child failing.
            return true;
        }

        /// <summary>
        /// TechnicColor in Table überführen
        /// TechnicColorPresetObsoleteForLoadingOldFileFormat muss vor dem Aufruf gesetzt sein
        ///
        /// Zugeordnete TechnicColor in TableTechnic hinzufügen
        /// Durch Laden in alte .data wurde nicht zwangläufig auch eine Tabelle TechnicColors geladen, die echten arbeitenden Dokumente mit TechnicColor sind aber immer v3 !!!
        /// deshalb hinzufügen in TableTechnicColor aller Knoten aus TechnicColorPresetObsoleteForLoadingOldFileFormat
        /// </summary>
        private void ConvertToTableTechnicColor() {
            // Builds technic color entries from the carrier table: each carrier with a non-zero
            // AssignedTechnicColor key adds an entry for that key unless one exists. For example,
            // if carriers 3 and 5 both point to color 9 and the table lacks 9, an entry 9 is
            // created from carrier 3 when it comes first in enumeration, and carrier 5 is then
            // skipped.
            foreach (var itemRefYc in tableYc.Cast<TableItemRefYc>()) {
                // A key of 0 means no technic color is assigned, so the carrier adds nothing.
                if (itemRefYc.TechnicYarnDataForConvertOlderFileFormats.AssignedTechnicColor.Key != 0) {
                    if (!tableTechnicColor.ContainsKey(itemRefYc.TechnicYarnDataForConvertOlderFileFormats.AssignedTechnicColor)) {
                        var itemRef = tableTechnicColor.CreateItem(itemRefYc.TechnicYarnDataForConvertOlderFileFormats.AssignedTechnicColor);
                        // The new entry points back to the carrier that introduced it and takes
                        // over its Sintral flag, usage flag, fixed state and yarn type.
                        itemRef.AssignedYarnCarrierKey = itemRefYc.Key;
                        itemRef.IsFromSintralFunction = itemRefYc.YcData.IsFromSintralFunction;
                        itemRef.IsUsedByTechnicalColor = itemRefYc.TechnicYarnDataForConvertOlderFileFormats.IsUsedByTechnicalColor;
                        itemRef.TechnicColorStateFixed = itemRefYc.TechnicYarnDataForConvertOlderFileFormats.TechnicColorStateFixed;
                        itemRef.YarnType = itemRefYc.YarnType;
                    }
                }
            }
        }
        #endregion

        #region SinglePatterns

        #region SinglePatterns
        /// <inheritdoc />
        IReadOnlyList<ISinglePatternData> IOrderData.SinglePatterns => singlePatterns;

        /// <summary>
        /// Einzelmuster
        /// </summary>
        public IReadOnlyList<SinglePatternData> SinglePatterns => singlePatterns;

        /// <inheritdoc />
        public IReadOnlyList<ISinglePatternData> OrderedSinglePatterns => singlePatterns.OrderBy(singlePatternData => singlePatternData.SortIndexInOrder).ToList();

        /// <inheritdoc />
        ISinglePatternData IOrderData.CreateSinglePattern(int nrOfNeedles, int nrOfRows) => CreateSinglePattern(nrOfNeedles, nrOfRows);

        /// <summary>
        /// Neues Single pattern zu Pattern add.
        /// </summary>
        /// <param name="nrOfNeedles">The nr of needles.</param>
        /// <param name="nrOfRows">The nr of rows.</param>
        /// <returns>SinglePatternData.</returns>
        public SinglePatternData CreateSinglePattern(int nrOfNeedles, int nrOfRows) {
            // Appends a pattern with the lowest key not used by any order, registers its
            // UsedInformation, marks the collection modified, then raises Added. The event comes
            // last, so listeners see a fully registered pattern.
            var newSinglePattern = new SinglePatternData(this, GetNextFreeSinglePatternKey(), nrOfNeedles, nrOfRows);
            singlePatterns.Add(newSinglePattern);
            usedInformation.AddChild(newSinglePattern.UsedInformation);
            SetModified();
            FireSinglePatternsCollectionChangedEvent(SinglePatternsChangeType.Added, newSinglePattern);
            return newSinglePattern;
        }

        /// <summary>
        /// Neues Single pattern zu Pattern add.
        /// </summary>
        /// <param name="newKey">Key einzelmuster</param>
        /// <param name="nrOfNeedles">Anzahl Nadeln</param>
        /// <param name="nrOfRows">Anzahl Reihen</param>
        /// <returns>SinglePatternData.</returns>
        public SinglePatternData CreateSinglePattern(Key16 newKey, int nrOfNeedles, int nrOfRows) {
            // Same steps as the other overload, but the key is taken as given. Nothing here checks
            // that it is free across the collection.
            var newSinglePattern = new SinglePatternData(this, newKey, nrOfNeedles, nrOfRows);
            singlePatterns.Add(newSinglePattern);
            usedInformation.AddChild(newSinglePattern.UsedInformation);
            SetModified();
            FireSinglePatternsCollectionChangedEvent(SinglePatternsChangeType.Added, newSinglePattern);
            return newSinglePattern;
        }

        /// <inheritdoc />
        ISinglePatternData IOrderData.DuplicateSinglePattern(ISinglePatternData sourceSinglePattern) => DuplicateSinglePattern(sourceSinglePattern);

        /// <summary>
        /// Kopiert ein bestehendes <see cref="SinglePatternData"/>
        /// </summary>
        /// <param name="sourceSinglePattern">Einzelmuster, das kopiert wird</param>
        /// <returns>Das SinglePattern wurde erzeugt</returns>
        public SinglePatternData DuplicateSinglePattern(ISinglePatternData sourceSinglePattern) {
            // The target starts with 1 needle and 1 row as placeholder dimensions, which CopyTo
            // then replaces with the source's data. This method does not call SetModified.
            var target = new SinglePatternData(this, GetNextFreeSinglePatternKey(), 1, 1);
            singlePatterns.Add(target);
            usedInformation.AddChild(target.UsedInformation);
            // The copy runs after the target is in the list and in the UsedInformation tree, so
            // references set during the copy are recorded for this order.
            sourceSinglePattern.CopyTo(target);
            FireSinglePatternsCollectionChangedEvent(SinglePatternsChangeType.Added, target);
            return target;
        }

        /// <inheritdoc />
        void IOrderData.MoveSinglePattern(ISinglePatternData singlePattern, IOrderData newOrder) => MoveSinglePattern((SinglePatternData)singlePattern, (OrderData)newOrder);

        /// <summary>
        /// Verschiebt SinglePattern in anderen Auftrag
        /// </summary>
        /// <param name="singlePattern">verschobenes SinglePattern</param>
        /// <param name="newOrder">neuer Order</param>
        internal void MoveSinglePattern(SinglePatternData singlePattern, OrderData newOrder) {
            // The pattern keeps its key. Because keys are chosen to be free across all orders of a
            // collection, moving between orders of the same collection does not create a
            // duplicate.
            singlePatterns.Remove(singlePattern);
            usedInformation.RemoveChild(singlePattern.UsedInformation);
            // Order is changed between removal here and insertion there, so the pattern points to
            // its new owner before the new order registers its UsedInformation.
            singlePattern.Order = newOrder;
            newOrder.singlePatterns.Add(singlePattern);
            newOrder.usedInformation.AddChild(singlePattern.UsedInformation);
            SetModified();
            // Only the source order marks itself modified and raises Moved. The target order
            // raises nothing. If newOrder is this order, the pattern is removed and appended again
            // at the end of the list.
            FireSinglePatternsCollectionChangedEvent(SinglePatternsChangeType.Moved, singlePattern);
        }

        /// <inheritdoc />
        void IOrderData.RemoveSinglePattern(ISinglePatternData singlePattern) => RemoveSinglePattern((SinglePatternData)singlePattern);

        /// <summary>
        /// Entfernt ein kompletttes Einzelmuster
        /// </summary>
        /// <param name="singlePattern">Einzelmuster, das entfernt wird</param>
        internal void RemoveSinglePattern([NotNull] SinglePatternData singlePattern) {
            // A pattern that is not in this order's list is ignored, so a repeated call does
            // nothing the second time.
            if (singlePatterns.Contains(singlePattern)) {
                // Cleanup runs while the pattern still belongs to the order, before its
                // UsedInformation is detached and Removed is raised.
                singlePattern.Cleanup();
                singlePatterns.Remove(singlePattern);
                usedInformation.RemoveChild(singlePattern.UsedInformation);
                SetModified();
                FireSinglePatternsCollectionChangedEvent(SinglePatternsChangeType.Removed, singlePattern);
            }
        }

        /// <summary>
        /// Removes each pattern through RemoveSinglePattern, so every one is cleaned up, detached,
        /// marks the collection modified and raises its own Removed event.
        /// </summary>
        internal void RemoveAllSinglePatterns() {
            // A snapshot array is iterated, because RemoveSinglePattern changes the list and
            // enumerating the list itself would fail.
            foreach (var pattern in singlePatterns.ToArray())
                RemoveSinglePattern(pattern);
        }

        /// <summary>
        /// Ermittelt einen im Musterauftrag in allen Einzelmustern freien Musterschlüssel für ein zu erzeugendes Einzelmuster
        /// </summary>
        /// <returns>freier Einzelmusterschlüssel</returns>
        private Key16 GetNextFreeSinglePatternKey() {
            // Linear search from 1 upward over the patterns of every order in the collection. For
            // example, with keys 1, 2 and 4 in use, it checks 1, then 2, then 3, and returns 3.
            // Key 0 is never returned, as it means "not provided".
            var newKey = new Key16(1);
            // Each step scans all patterns again, so cost grows with the number of patterns times
            // the number of steps.
            while (patternCollection.SinglePatternsOfAllOrders.Any(singlePatternData => singlePatternData.Key.Key == newKey.Key)) {
                newKey.Key++;
            }
            return newKey;
        }

        /// <summary>
        /// Used by CopyTo. It only appends and raises Added; the UsedInformation child and
        /// SetModified steps of CreateSinglePattern are not part of it.
        /// </summary>
        private void AddSinglePattern(SinglePatternData newSinglePattern) {
            singlePatterns.Add(newSinglePattern);
            FireSinglePatternsCollectionChangedEvent(SinglePatternsChangeType.Added, newSinglePattern);
        }
        #endregion

        #endregion
    }
}
