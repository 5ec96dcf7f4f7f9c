/*
 * Holds the start-tube settings of one pattern: a tube link index, start-width reductions, an
 * insert offset, the doubling and inverse-doubling parameters, and two ordered lists of multi-step
 * narrowing and widening items. Every property setter follows the same sequence: ignore an equal
 * value, record the old and new value with the transaction manager, store it, flag the owning
 * pattern as modified and raise Changed. Process replays a recorded task for undo or redo by
 * sending it back through those setters or through the Add/Delete item methods. Save writes only
 * non-default values as short attributes and writes the items as child elements. Load reads them
 * straight into the fields, without recording transactions or raising events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Infrastructure;
using System.Xml.Linq;

namespace Phx.Components.Data.PatternData.Start
{
    /// <summary>
    /// Represents the data of a knit & wide start tube.
    /// </summary>
    internal class KwStartTubeData : IKwStartTubeData, IModifyEnqueue
    {
        /// <summary>
        /// Backing store for Changed. FireChangedEvent raises it with the affected property enum,
        /// so one listener can tell which of the many values moved.
        /// </summary>
        [NotNull] private readonly WeakEvent changedEvent = new WeakEvent();

        /// <summary>
        /// Owning pattern, or null for an instance built with the parameterless constructor until
        /// Relocate sets it. Every forwarding method uses ?. on it, so a detached instance silently
        /// drops modified flags and usage updates instead of throwing.
        /// </summary>
        private SinglePatternData singlePattern;

        /// <summary>
        /// Creates a detached instance with no owning pattern. PhxClone uses it, so a clone never
        /// marks any pattern as modified.
        /// </summary>
        public KwStartTubeData() : this(null)
        {
        }

        /// <summary>
        /// The pattern given here receives SetModified and the Update...Used calls. Items added
        /// later are relocated to it.
        /// </summary>
        public KwStartTubeData( SinglePatternData singlePattern )
        {
            this.singlePattern = singlePattern;
        }


        /// <summary>
        /// Occurs when our data has been changed.
        /// </summary>
        public event EventHandler<EventArgs<KwStartTubeDataProperties>> Changed
        {
            add { this.changedEvent.Add( value ); }
            remove { this.changedEvent.Remove( value ); }
        }


        #region IKwStartTubeData Members

        /// <summary>
        /// -1 is the unlinked default. Save skips "s5" while the value is -1, so a fresh instance
        /// that loads a node without that attribute stays at -1.
        /// </summary>
        private int tubeDataLinkIndex = -1;

        /// <summary>
        /// Gets or sets an index of the tube data this data is linked with.
        /// </summary>
        public int TubeDataLinkIndex
        {
            get { return this.tubeDataLinkIndex; }
            set
            {
                // The equality guard makes a repeated assignment a complete no-op: nothing is
                // recorded, the pattern is not flagged and no event fires. Process relies on this
                // when it replays a value that is already current.
                if( this.tubeDataLinkIndex != value )
                {
                    // The old value is taken from the field before the assignment below. The type
                    // argument inferred here (int) must match the IDataTaskRef<int> cast in
                    // Process, or replaying the task throws InvalidCastException.
                    AddTransactionTask( tubeDataLinkIndex, value, KwStartTubeDataProperties.TubeDataLinkIndex );

                    this.tubeDataLinkIndex = value;
                    SetModified();
                    FireChangedEvent( KwStartTubeDataProperties.TubeDataLinkIndex );
                }
            }
        }

        /// <summary>
        /// Stored as short. Save writes it as "s6" only when it is non-zero, so zero is what a
        /// fresh instance keeps when the attribute is absent.
        /// </summary>
        private short reduceWidthOfFirstStart;

        /// <summary>
        /// Gets or sets the value which indicates how much the width of the first start row. 
		/// The second start and all following start rows are not changed.
        /// </summary>
        public short ReduceWidthOfFirstStart
        {
            get { return this.reduceWidthOfFirstStart; }
            set
            {
                if( this.reduceWidthOfFirstStart != value )
                {
                    // Recorded as short. Process casts this property's task to IDataTaskRef<short>
                    // to match.
                    AddTransactionTask( reduceWidthOfFirstStart, value,
                                        KwStartTubeDataProperties.ReduceWidthOfFirstStart );

                    this.reduceWidthOfFirstStart = value;
                    SetModified();
                    FireChangedEvent( KwStartTubeDataProperties.ReduceWidthOfFirstStart );
                }
            }
        }

        /// <summary>
        /// Stored as short. Save writes "s7" only when the value is non-zero. The setter performs
        /// no range check, so values outside 0 to 100 are stored as given.
        /// </summary>
        private short suspendedRowsInPercent;

        /// <summary>
        /// Gets or sets the shortening (in %) of the width of the start tube in comparison to the original pattern.
        /// </summary>
        public short SuspendedRowsInPercent
        {
            get { return this.suspendedRowsInPercent; }
            set
            {
                if( this.suspendedRowsInPercent != value )
                {
                    AddTransactionTask( suspendedRowsInPercent, value, KwStartTubeDataProperties.SuspendedRowsInPercent );

                    this.suspendedRowsInPercent = value;
                    SetModified();
                    FireChangedEvent( KwStartTubeDataProperties.SuspendedRowsInPercent );
                }
            }
        }

        /// <summary>
        /// Signed short, so the negative values that count from the end of the row fit. Zero is
        /// both the default and the value Save omits for "s8".
        /// </summary>
        private short moveInsertPositionStartElementOffset;

        /// <summary>
        /// Gets or sets the position of the start element where pattern insertion is executed.
        /// 0 means first element of the start row is taken to execute insert, normal => 1 = second element will be taken, -1 => last element of 
        /// start row, -2 => next to last element of start row etc.
        /// </summary>
        public short MoveInsertPositionStartElementOffset
        {
            get { return moveInsertPositionStartElementOffset; }
            set
            {
                if (moveInsertPositionStartElementOffset != value)
                {
                    AddTransactionTask(moveInsertPositionStartElementOffset, value,
                                        KwStartTubeDataProperties.MoveInsertPositionStartElementOffset);

                    moveInsertPositionStartElementOffset = value;
                    SetModified();
                    FireChangedEvent(KwStartTubeDataProperties.MoveInsertPositionStartElementOffset);
                }
            }
        }

        /// <summary>
        /// The clone starts detached, so the property sets done in CopyTo change only the clone and
        /// reach no pattern. If a transaction is open, those sets are still offered to the
        /// transaction manager.
        /// </summary>
        public IKwStartTubeData PhxClone()
        {
            IKwStartTubeData clone = new KwStartTubeData();

            CopyTo( clone );
 
            return clone;
        }
 
        /// <summary>
        /// Copies through the target's public setters rather than its fields. A target value that
        /// already matches is therefore skipped by that setter's equality guard, and only real
        /// differences are recorded or announced on the target.
        /// </summary>
        public void CopyTo( IKwStartTubeData target )
        { 
            target.TubeDataLinkIndex = this.TubeDataLinkIndex;
            target.ReduceWidthOfFirstStart = this.ReduceWidthOfFirstStart;
            target.SuspendedRowsInPercent = this.SuspendedRowsInPercent;
            target.MoveInsertPositionStartElementOffset = this.MoveInsertPositionStartElementOffset;

            target.DoublingElementKeyOrId = this.DoublingElementKeyOrId;
            target.InverseDoublingElementKeyOrId = this.InverseDoublingElementKeyOrId;
            target.DoublingWidthLeft = this.DoublingWidthLeft;
            target.DoublingWidthRight = this.DoublingWidthRight;
            target.DoublingDistanceToMiddleMode = this.DoublingDistanceToMiddleMode;
            target.DoublingDistanceToMiddleFixedValue = this.DoublingDistanceToMiddleFixedValue;
            target.DoublingDistanceToEachOtherMode = this.DoublingDistanceToEachOtherMode;
            target.DoublingDistanceToEachOtherFixedValue = this.DoublingDistanceToEachOtherFixedValue;
            target.DoublingShapeNarrowingLook = this.DoublingShapeNarrowingLook;
            target.DoublingShapeOverlapWidthNarrowing = this.DoublingShapeOverlapWidthNarrowing;
            target.DoublingStepAutoMoveMode = this.DoublingStepAutoMoveMode;
            target.InverseDoublingWidthLeft = this.InverseDoublingWidthLeft;
            target.InverseDoublingWidthRight = this.InverseDoublingWidthRight;
            // Reads the two flags from the fields instead of the properties. The getters return
            // the same fields, so the values are identical.
            target.UseDoubling = useDoubling;
            target.UseInverseDoubling = useInverseDoubling;

            // Brings the target's narrowing list to the same length as ours before copying values.
            // Example: with 2 source items and 5 target items, the second loop deletes the last
            // target item three times, and the per-index loop then overwrites items 0 and 1.
            while( target.MultiStepNarrowingItems.Count < multiStepNarrowingItems.Count )
            {
                // New target items go through the target's own Create/Add pair, so they are
                // relocated to the target's pattern and recorded like any user addition.
                IMultiStepNarrowingItemRef newItem = target.CreateMultiStepNarrowingItem();
                target.AddMultiStepNarrowingItem( newItem );
            }
 
            while( target.MultiStepNarrowingItems.Count > multiStepNarrowingItems.Count )
            {
                // Always deletes from the end, so the surviving target items keep their positions,
                // and the index-by-index copy below lines them up with the source.
                target.DeleteMultiStepNarrowingItem( target.MultiStepNarrowingItems.Last() );
            }
 
            // Existing target items are reused and overwritten in place, not replaced. References
            // held elsewhere to those items therefore stay valid.
            for( int index = 0; index < multiStepNarrowingItems.Count; index++ )
            {
                MultiStepNarrowingItemRef sourceItem = multiStepNarrowingItems[ index ];
                IMultiStepNarrowingItemRef targetItem = target.MultiStepNarrowingItems.ElementAt( index );
 
                ( (IMultiStepNarrowingItemRef) sourceItem ).CopyTo( targetItem );
            }
            // Same length synchronisation and per-index copy as for the narrowing items, applied
            // to the widening list.
            while( target.MultiStepWideningItems.Count < multiStepWideningItems.Count )
            {
                IMultiStepWideningItemRef newItem = target.CreateMultiStepWideningItem();
                target.AddMultiStepWideningItem( newItem );
            }
 
            while( target.MultiStepWideningItems.Count > multiStepWideningItems.Count )
            {
                target.DeleteMultiStepWideningItem( target.MultiStepWideningItems.Last() );
            }
 
            for( int index = 0; index < multiStepWideningItems.Count; index++ )
            {
                MultiStepWideningItemRef sourceItem = multiStepWideningItems[ index ];
                IMultiStepWideningItemRef targetItem = target.MultiStepWideningItems.ElementAt( index );
 
                ( (IMultiStepWideningItemRef) sourceItem ).CopyTo( targetItem );
            }
		}

        #endregion

        /// <summary>
        /// Builds a fresh EventArgs for each raise, carrying only the property that changed. The
        /// new value itself is not included, so listeners read it back from the property.
        /// </summary>
        private void FireChangedEvent(KwStartTubeDataProperties property)
        {
            this.changedEvent.FireEvent( this, new EventArgs<KwStartTubeDataProperties>( property ) );
        }

        /// <summary>
        /// Forwards to the owning pattern. It does nothing while the instance is detached.
        /// </summary>
        public void SetModified()
        {
            this.singlePattern?.SetModified();
        }

        /// <summary>
        /// Forwards usage bookkeeping for module keys to the owning pattern. The two element-key
        /// setters and Load call it; without an owner the update is lost.
        /// </summary>
        public void UpdateModuleUsed( UnionKeKeyOrId oldValue, UnionKeKeyOrId newValue, IDataContract source )
        {
            this.singlePattern?.UpdateModuleUsed( oldValue, newValue, source );
        }

        /// <summary>
        /// This method and the three forwarders below pass the change on to the owning pattern
        /// unchanged. None of them keeps any state here.
        /// </summary>
        public void UpdateColorArrangementUsed( UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source )
        {
            this.singlePattern?.UpdateColorArrangementUsed( oldValue, newValue , source);
        }

        public void UpdateModuleArrangementUsed( UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source )
        {
            this.singlePattern?.UpdateModuleArrangementUsed( oldValue, newValue, source );
        }

        public void UpdatePatternElementUsed( UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source )
        {
            this.singlePattern?.UpdatePatternElementUsed( oldValue, newValue, source );
        }

        public void UpdateYarnElementUsed( YarnKey oldValue, YarnKey newValue, IDataContract source )
        {
            singlePattern?.UpdateYarnElementUsed( oldValue, newValue, source );
        }

        public void UpdateTableUsed( Key16 oldKey, Key16 newKey, TableKind targetTableKind, IDataContract source )
        {
            this.singlePattern?.UpdateTableUsed( oldKey, newKey, targetTableKind, source );
        }

        /// <summary>
        /// Replaces only this object's owner reference. Items already in the two lists keep
        /// whatever owner they were given when they were added.
        /// </summary>
        public void Relocate( SinglePatternData newSinglePattern )
        {
            this.singlePattern = newSinglePattern;
        }

        /// <summary>
        /// Backing store for MultiStepNarrowingItemsCollectionChanged. It is raised after every
        /// successful add or delete, with the change type and the item.
        /// </summary>
        [NotNull] private readonly WeakEvent multiStepNarrowingItemsCollectionChangedEvent = new WeakEvent();

        /// <summary>
        /// Occurs when the collection of multi step narrowing items has changed.
        /// </summary>
        public event EventHandler<EventArgs<MultiStepNarrowingItemsChangeType, IMultiStepNarrowingItemRef>>
            MultiStepNarrowingItemsCollectionChanged
        {
            add { this.multiStepNarrowingItemsCollectionChangedEvent.Add( value ); }
            remove { this.multiStepNarrowingItemsCollectionChangedEvent.Remove( value ); }
        }

        /// <summary>
        /// Save writes "s1" only when the flag is true, so false is the value a fresh instance
        /// keeps after Load.
        /// </summary>
        private bool useDoubling;

        /// <summary>
        /// Gets or sets a value indicating whether to use the doubling instead of the normal narrowing or not.
        /// </summary>
        public bool UseDoubling
        {
            get { return useDoubling; }
            set
            {
                if (useDoubling != value)
                {
                    AddTransactionTask(useDoubling, value, KwStartTubeDataProperties.UseDoubling);

                    useDoubling = value;
                    SetModified();
                    FireChangedEvent(KwStartTubeDataProperties.UseDoubling);
                }
            }
        }

        /// <summary>
        /// Starts as the struct's default value. Save checks IsEmpty and omits "s2" for an empty
        /// key.
        /// </summary>
        private UnionKeKeyOrId doublingElementKeyOrId;

        /// <summary>
        /// Gets or sets the base module or module arrangement to use for the doubling or an empty value if none is set.
        /// </summary>
        public UnionKeKeyOrId DoublingElementKeyOrId
        {
            get { return this.doublingElementKeyOrId; }
            set
            {
                if (this.doublingElementKeyOrId != value)
                {
                    // Recorded with UnionKeKeyOrId as the type argument, which matches the cast in
                    // the DoublingElementKeyOrId case of Process.
                    AddTransactionTask(doublingElementKeyOrId, value, KwStartTubeDataProperties.DoublingElementKeyOrId);

                    // Runs while the field still holds the old key, so the owner can move usage
                    // from the old key to the new one. The owning pattern itself is passed as the
                    // source.
                    UpdateModuleUsed( this.doublingElementKeyOrId, value, singlePattern );

                    this.doublingElementKeyOrId = value;
                    SetModified();
                    FireChangedEvent(KwStartTubeDataProperties.DoublingElementKeyOrId);
                }
            }
        }

        /// <summary>
        /// Save writes "s3" only when the width is non-zero.
        /// </summary>
        private ushort doublingWidthLeft;

        /// <summary>
        /// Gets or sets the width of doubling the start from the first start row on the left side.
        /// </summary>
        public ushort DoublingWidthLeft
        {
            get { return this.doublingWidthLeft; }
            set
            {
                if (this.doublingWidthLeft != value)
                {
                    AddTransactionTask(doublingWidthLeft, value, KwStartTubeDataProperties.DoublingWidthLeft);

                    this.doublingWidthLeft = value;
                    SetModified();
                    FireChangedEvent(KwStartTubeDataProperties.DoublingWidthLeft);
                }
            }
        }

        private ushort doublingWidthRight;

        /// <summary>
        /// Gets or sets the width of doubling the start from the first start row on the right side.
        /// </summary>
        public ushort DoublingWidthRight
        {
            get { return this.doublingWidthRight; }
            set
            {
                if (this.doublingWidthRight != value)
                {
                    AddTransactionTask(doublingWidthRight, value, KwStartTubeDataProperties.DoublingWidthRight);

                    this.doublingWidthRight = value;
                    SetModified();
                    FireChangedEvent(KwStartTubeDataProperties.DoublingWidthRight);
                }
            }
        }

        /// <summary>
        /// Save compares the enum with 0 and writes "t3" only for a non-zero mode.
        /// </summary>
        private DistanceMode doublingDistanceToMiddleMode;

        /// <summary>
        /// Gets or sets the mode how to calculate the distance of the doubled strips to the middle.
        /// </summary>
        public DistanceMode DoublingDistanceToMiddleMode
        {
            get { return this.doublingDistanceToMiddleMode; }
            set
            {
                if (this.doublingDistanceToMiddleMode != value)
                {
                    AddTransactionTask(doublingDistanceToMiddleMode, value, KwStartTubeDataProperties.DoublingDistanceToMiddleMode);

                    this.doublingDistanceToMiddleMode = value;
                    SetModified();
                    FireChangedEvent(KwStartTubeDataProperties.DoublingDistanceToMiddleMode);
                }
            }
        }

        /// <summary>
        /// Defaults to 1, not 0. Save omits "t4" exactly when the value is 1, so a missing
        /// attribute on Load yields 1 for a fresh instance.
        /// </summary>
        private ushort doublingDistanceToMiddleFixedValue = 1;

        /// <summary>
        /// Gets or sets the distance (number of modules or table entries) of to the middle.
        /// </summary>
        public ushort DoublingDistanceToMiddleFixedValue
        {
            get { return this.doublingDistanceToMiddleFixedValue; }
            set
            {
                if (this.doublingDistanceToMiddleFixedValue != value)
                {
                    AddTransactionTask(doublingDistanceToMiddleFixedValue, value, KwStartTubeDataProperties.DoublingDistanceToMiddleFixedValue);

                    this.doublingDistanceToMiddleFixedValue = value;
                    SetModified();
                    FireChangedEvent(KwStartTubeDataProperties.DoublingDistanceToMiddleFixedValue);
                }
            }
        }

        /// <summary>
        /// Save writes "t5" only when the mode is not the enum's zero value.
        /// </summary>
        private DistanceMode doublingDistanceToEachOtherMode;

        /// <summary>
        /// Gets and sets the distance mode to the otherside.
        /// </summary>
        public DistanceMode DoublingDistanceToEachOtherMode
        {
            get { return this.doublingDistanceToEachOtherMode; }
            set
            {
                if (this.doublingDistanceToEachOtherMode != value)
                {
                    AddTransactionTask(doublingDistanceToEachOtherMode, value, KwStartTubeDataProperties.DoublingDistanceToEachOtherMode);

                    this.doublingDistanceToEachOtherMode = value;
                    SetModified();
                    FireChangedEvent(KwStartTubeDataProperties.DoublingDistanceToEachOtherMode);
                }
            }
        }

        /// <summary>
        /// Defaults to 1 like the distance to the middle. Save writes "t6" only when the value
        /// differs from 1.
        /// </summary>
        private ushort doublingDistanceToEachOtherFixedValue = 1;

        /// <summary>
        /// Gets or sets the distance (number of rows or table entries) to the otherside.
        /// </summary>
        public ushort DoublingDistanceToEachOtherFixedValue
        {
            get { return this.doublingDistanceToEachOtherFixedValue; }
            set
            {
                if (this.doublingDistanceToEachOtherFixedValue != value)
                {
                    AddTransactionTask(doublingDistanceToEachOtherFixedValue, value, KwStartTubeDataProperties.DoublingDistanceToEachOtherFixedValue);

                    this.doublingDistanceToEachOtherFixedValue = value;
                    SetModified();
                    FireChangedEvent(KwStartTubeDataProperties.DoublingDistanceToEachOtherFixedValue);
                }
            }
        }
        /// <summary>
        /// Save writes "t7" only when the look is not the enum's zero value.
        /// </summary>
        private ShapeNarrowingLook doublingShapeNarrowingLook;

        /// <summary>
        /// Gets or sets the narrowing look for the doubling.
        /// </summary>
        public ShapeNarrowingLook DoublingShapeNarrowingLook
        {
            get { return this.doublingShapeNarrowingLook; }
            set
            {
                if (this.doublingShapeNarrowingLook != value)
                {
                    AddTransactionTask(doublingShapeNarrowingLook, value, KwStartTubeDataProperties.DoublingShapeNarrowingLook);

                    this.doublingShapeNarrowingLook = value;
                    SetModified();
                    FireChangedEvent(KwStartTubeDataProperties.DoublingShapeNarrowingLook);
                }
            }
        }

        /// <summary>
        /// Save writes "t8" only when the value is not the enum's zero value.
        /// </summary>
        private ShapeOverlapWidthNarrowing doublingShapeOverlapWidthNarrowing;

        /// <summary>
        /// Gets or sets the doubling mode for the shape overlap width narrowing look.
        /// </summary>
        public ShapeOverlapWidthNarrowing DoublingShapeOverlapWidthNarrowing
        {
            get { return this.doublingShapeOverlapWidthNarrowing; }
            set
            {
                if (this.doublingShapeOverlapWidthNarrowing != value)
                {
                    AddTransactionTask(doublingShapeOverlapWidthNarrowing, value, KwStartTubeDataProperties.DoublingShapeOverlapWidthNarrowing);

                    this.doublingShapeOverlapWidthNarrowing = value;
                    SetModified();
                    FireChangedEvent(KwStartTubeDataProperties.DoublingShapeOverlapWidthNarrowing);
                }
            }
        }
   
        /// <summary>
        /// Save writes "t9" only when the mode is not the enum's zero value.
        /// </summary>
        private StepAutoMoveMode doublingStepAutoMoveMode;

        /// <summary>
        /// Gets or sets the move mode for the doubling.
        /// </summary>
        public StepAutoMoveMode DoublingStepAutoMoveMode
        {
            get { return this.doublingStepAutoMoveMode; }
            set
            {
                if (this.doublingStepAutoMoveMode != value)
                {
                    AddTransactionTask(doublingStepAutoMoveMode, value, KwStartTubeDataProperties.DoublingStepAutoMoveMode);

                    this.doublingStepAutoMoveMode = value;
                    SetModified();
                    FireChangedEvent(KwStartTubeDataProperties.DoublingStepAutoMoveMode);
                }
            }
        }

        /// <summary>
        /// Keeps the concrete item type so that Save, Load and the casts in Add and Delete can use
        /// MultiStepNarrowingItemRef directly. It changes only through AddMultiStepNarrowingItem,
        /// DeleteMultiStepNarrowingItem and Load.
        /// </summary>
        [NotNull] private readonly List<MultiStepNarrowingItemRef> multiStepNarrowingItems
            = new List<MultiStepNarrowingItemRef>();

        /// <summary>
        /// Gets a read only list of multi step narrowing items.
        /// </summary>
        public IReadOnlyList<IMultiStepNarrowingItemRef> MultiStepNarrowingItems
        {
            // Returns the live list itself, typed as read-only. A caller holding it sees every
            // later add and delete.
            get { return multiStepNarrowingItems; }
        }

        /// <summary>
        /// Creates and returns a new multi step narrowing item.
        /// </summary>
        public IMultiStepNarrowingItemRef CreateMultiStepNarrowingItem()
        {
            // The new item is not yet in the list and has no owner. AddMultiStepNarrowingItem
            // relocates it and inserts it.
            return new MultiStepNarrowingItemRef( null );
        }

        /// <summary>
        /// Adds a new multi step narrowing item created by <see cref="CreateMultiStepNarrowingItem"/>.
        /// </summary>
        public void AddMultiStepNarrowingItem( IMultiStepNarrowingItemRef item )
        {
            // The cast requires a MultiStepNarrowingItemRef, such as one from
            // CreateMultiStepNarrowingItem. Any other implementation of the interface throws
            // InvalidCastException here, before anything is changed.
            MultiStepNarrowingItemRef multiStepNarrowingItem = (MultiStepNarrowingItemRef) item;
            // The item is attached to this pattern before it is recorded or listed, so it reports
            // to the right owner from the moment it becomes visible.
            multiStepNarrowingItem.Relocate( this.singlePattern );

            // Recorded with a null old value and the item as new value, with the type argument
            // MultiStepNarrowingItemRef. The Added branch of CheckAndProcessNarrowing reads
            // NewValue with exactly that cast.
            AddTransactionTask( null, multiStepNarrowingItem, MultiStepNarrowingItemsChangeType.Added );

            // There is no duplicate check, so adding an item that is already present lists it
            // twice.
            this.multiStepNarrowingItems.Add( multiStepNarrowingItem );

            SetModified();
            FireMultiStepNarrowingItemsCollectionChangedEvent( MultiStepNarrowingItemsChangeType.Added,
                                                               multiStepNarrowingItem );
        }

        /// <summary>
        /// Deletes a narrowing table item.
        /// </summary>
        public void DeleteMultiStepNarrowingItem( IMultiStepNarrowingItemRef item )
        {
            // An item that is not in the list is ignored completely: nothing is recorded, flagged
            // or raised. This makes a replayed delete of an already removed item harmless.
            if( multiStepNarrowingItems.Contains( item ) )
            {
                MultiStepNarrowingItemRef multiStepNarrowingItem = (MultiStepNarrowingItemRef) item;
                this.multiStepNarrowingItems.Remove( multiStepNarrowingItem );

                // Recorded with the item as old value and null as new value, which the Removed
                // branch of CheckAndProcessNarrowing expects.
                AddTransactionTask( multiStepNarrowingItem, null, MultiStepNarrowingItemsChangeType.Removed );
                // Detached only after removal and recording. The item object itself stays alive in
                // the transaction task, so an undo can add it back.
                multiStepNarrowingItem.Relocate( null );

                SetModified();
                FireMultiStepNarrowingItemsCollectionChangedEvent( MultiStepNarrowingItemsChangeType.Removed,
                                                                   multiStepNarrowingItem );
            }
        }

        /// <summary>
        /// Raised only after the list and the modified flag have been updated, so listeners see the
        /// new collection state.
        /// </summary>
        private void FireMultiStepNarrowingItemsCollectionChangedEvent( MultiStepNarrowingItemsChangeType changeType, IMultiStepNarrowingItemRef item )
        {
            this.multiStepNarrowingItemsCollectionChangedEvent.FireEvent(
                this, new EventArgs<MultiStepNarrowingItemsChangeType, IMultiStepNarrowingItemRef>( changeType, item ) );
        }

        /// <summary>
        /// Backing store for MultiStepWideningItemsCollectionChanged. It is raised after every
        /// successful add or delete of a widening item.
        /// </summary>
        [NotNull] private readonly WeakEvent multiStepWideningItemsCollectionChangedEvent = new WeakEvent();

        /// <summary>
        /// Occurs when the collection of multi step widening items has changed.
        /// </summary>
        public event EventHandler<EventArgs<MultiStepWideningItemsChangeType, IMultiStepWideningItemRef>>
            MultiStepWideningItemsCollectionChanged
        {
            add { this.multiStepWideningItemsCollectionChangedEvent.Add( value ); }
            remove { this.multiStepWideningItemsCollectionChangedEvent.Remove( value ); }
        }

        /// <summary>
        /// Save writes "s0" only when this flag is true.
        /// </summary>
        private bool useInverseDoubling;

        /// <summary>
        /// Gets or sets a value indicating whether to use the inverse doubling instead of the normal widening or not.
        /// </summary>
        public bool UseInverseDoubling
        {
            get { return useInverseDoubling; }
            set
            {
                if (useInverseDoubling != value)
                {
                    AddTransactionTask(useInverseDoubling, value, KwStartTubeDataProperties.UseInverseDoubling);

                    useInverseDoubling = value;
                    SetModified();
                    FireChangedEvent(KwStartTubeDataProperties.UseInverseDoubling);
                }
            }
        }

        /// <summary>
        /// Save writes "t0" only when this key is not empty.
        /// </summary>
        private UnionKeKeyOrId inverseDoublingElementKeyOrId;

        /// <summary>
        /// Gets or sets the base module or module arrangement to use for the inverse doubling or an empty value if none is set.
        /// </summary>
        public UnionKeKeyOrId InverseDoublingElementKeyOrId
        {
            get { return this.inverseDoublingElementKeyOrId; }
            set
            {
                if (this.inverseDoublingElementKeyOrId != value)
                {
                    AddTransactionTask(inverseDoublingElementKeyOrId, value,
                                       KwStartTubeDataProperties.InverseDoublingElementKeyOrId);

                    // As with the doubling key, usage moves from the old key to the new one before
                    // the field changes.
                    UpdateModuleUsed( this.inverseDoublingElementKeyOrId, value, singlePattern );

                    this.inverseDoublingElementKeyOrId = value;
                    SetModified();
                    FireChangedEvent(KwStartTubeDataProperties.InverseDoublingElementKeyOrId);
                }
            }
        }

        /// <summary>
        /// Save writes "t1" only when the width is non-zero.
        /// </summary>
        private ushort inverseDoublingWidthLeft;

        /// <summary>
        /// Gets or sets the width of doubling the start from the first start row on the left side.
        /// </summary>
        public ushort InverseDoublingWidthLeft
        {
            get { return this.inverseDoublingWidthLeft; }
            set
            {
                if (this.inverseDoublingWidthLeft != value)
                {
                    AddTransactionTask(inverseDoublingWidthLeft, value, KwStartTubeDataProperties.InverseDoublingWidthLeft);

                    this.inverseDoublingWidthLeft = value;
                    SetModified();
                    FireChangedEvent(KwStartTubeDataProperties.InverseDoublingWidthLeft);
                }
            }
        }

        /// <summary>
        /// Save writes "t2" only when the width is non-zero.
        /// </summary>
        private ushort inverseDoublingWidthRight;

        /// <summary>
        /// Gets or sets the width of doubling the start from the first start row on the right side.
        /// </summary>
        public ushort InverseDoublingWidthRight
        {
            get { return this.inverseDoublingWidthRight; }
            set
            {
                if (this.inverseDoublingWidthRight != value)
                {
                    AddTransactionTask(inverseDoublingWidthRight, value, KwStartTubeDataProperties.InverseDoublingWidthRight);

                    this.inverseDoublingWidthRight = value;
                    SetModified();
                    FireChangedEvent(KwStartTubeDataProperties.InverseDoublingWidthRight);
                }
            }
        }

        /// <summary>
        /// Widening counterpart of the narrowing list. It changes only through
        /// AddMultiStepWideningItem, DeleteMultiStepWideningItem and Load.
        /// </summary>
        [NotNull] private readonly List<MultiStepWideningItemRef> multiStepWideningItems = new List<MultiStepWideningItemRef>();

        /// <summary>
        /// Gets a read only list of multi step widening items.
        /// </summary> 
        public IReadOnlyList<IMultiStepWideningItemRef> MultiStepWideningItems
        {
            // Returns the live list, so callers observe later changes.
            get { return multiStepWideningItems; }
        }


        /// <summary>
        /// Creates and returns a new multi step widening item.
        /// </summary>
        public IMultiStepWideningItemRef CreateMultiStepWideningItem()
        {
            // The new widening item has no owner until AddMultiStepWideningItem relocates it.
            return new MultiStepWideningItemRef( null );
        }

        /// <summary>
        /// Adds a new multi step widening item created by <see cref="CreateMultiStepWideningItem"/>.
        /// </summary>
        public void AddMultiStepWideningItem( IMultiStepWideningItemRef item )
        {
            // Only a MultiStepWideningItemRef passes this cast. Any other implementation throws
            // before anything changes.
            MultiStepWideningItemRef multiStepWideningItem = (MultiStepWideningItemRef) item;
            multiStepWideningItem.Relocate( this.singlePattern );

            // The type argument is MultiStepWideningItemRef, which matches the cast in
            // CheckAndProcessWidening.
            AddTransactionTask( null, multiStepWideningItem, MultiStepWideningItemsChangeType.Added );

            this.multiStepWideningItems.Add( multiStepWideningItem );

            SetModified();
            FireMultiStepWideningItemsCollectionChangedEvent( MultiStepWideningItemsChangeType.Added,
                                                               multiStepWideningItem );
        }

        /// <summary>
        /// Deletes a widening table item.
        /// </summary>
        public void DeleteMultiStepWideningItem( IMultiStepWideningItemRef item )
        {
            // Items not in the list are ignored without recording anything or raising an event.
            if( multiStepWideningItems.Contains( item ) )
            {
                MultiStepWideningItemRef multiStepWideningItem = (MultiStepWideningItemRef) item;
                this.multiStepWideningItems.Remove( multiStepWideningItem );

                // Old value is the item, new value is null. The task keeps the item so that an
                // undo can add it back.
                AddTransactionTask( multiStepWideningItem, null, MultiStepWideningItemsChangeType.Removed );
                multiStepWideningItem.Relocate( null );

                SetModified();
                FireMultiStepWideningItemsCollectionChangedEvent( MultiStepWideningItemsChangeType.Removed,
                                                                   multiStepWideningItem );
            }
        }

        /// <summary>
        /// Raised last, after the list and the modified flag are updated.
        /// </summary>
        private void FireMultiStepWideningItemsCollectionChangedEvent( MultiStepWideningItemsChangeType changeType, IMultiStepWideningItemRef item )
        {
            this.multiStepWideningItemsCollectionChangedEvent.FireEvent(
                this, new EventArgs<MultiStepWideningItemsChangeType, IMultiStepWideningItemRef>( changeType, item ) );
        }

        /// <summary>
        /// Replays one recorded task. Undo applies OldValue; any other ProcessType applies
        /// NewValue. Values go back through the public setters, so a replay marks the pattern
        /// modified, raises Changed and updates module usage just like a user edit. A task whose
        /// property is not a KwStartTubeDataProperties is offered to both collection handlers. Each
        /// handler ignores property kinds other than its own, so an unrelated task does nothing.
        /// </summary>
        public virtual void Process( IDataTaskRef dataTaskRef, ProcessType processType )
        {
            if( !( dataTaskRef.Property is KwStartTubeDataProperties ) )
            {
                CheckAndProcessNarrowing( dataTaskRef, processType );
                CheckAndProcessWidening( dataTaskRef, processType );
                return;
            }

            // Every case below casts to the same value type the setter used when it recorded the
            // task. For example, ReduceWidthOfFirstStart is recorded as short, so casting that
            // task to IDataTaskRef<int> would throw.
            switch( (KwStartTubeDataProperties) dataTaskRef.Property )
            {
                case KwStartTubeDataProperties.TubeDataLinkIndex:
                    TubeDataLinkIndex = (processType == ProcessType.Undo)
                        ? ( (IDataTaskRef< int >) dataTaskRef ).OldValue
                        : ( (IDataTaskRef< int >) dataTaskRef ).NewValue;
                    return;
                case KwStartTubeDataProperties.ReduceWidthOfFirstStart:
                    ReduceWidthOfFirstStart = ( processType == ProcessType.Undo )
                        ? ((IDataTaskRef<short>)dataTaskRef).OldValue
                        : ((IDataTaskRef<short>)dataTaskRef).NewValue;
                    return;
                case KwStartTubeDataProperties.SuspendedRowsInPercent:
                    SuspendedRowsInPercent = ( processType == ProcessType.Undo )
                        ? ((IDataTaskRef<short>)dataTaskRef).OldValue
                        : ((IDataTaskRef<short>)dataTaskRef).NewValue;
                    return;
                case KwStartTubeDataProperties.MoveInsertPositionStartElementOffset:
                    MoveInsertPositionStartElementOffset = (processType == ProcessType.Undo)
                        ? ((IDataTaskRef<short>)dataTaskRef).OldValue
                        : ((IDataTaskRef<short>)dataTaskRef).NewValue;
                    return;
                // Undoing a key change through the setter also calls UpdateModuleUsed in reverse,
                // so usage moves back to the earlier key.
                case KwStartTubeDataProperties.DoublingElementKeyOrId:
                    DoublingElementKeyOrId = (processType == ProcessType.Undo)
                        ? ((IDataTaskRef<UnionKeKeyOrId>) dataTaskRef).OldValue
                        : ((IDataTaskRef<UnionKeKeyOrId>) dataTaskRef).NewValue;
                    return;
                case KwStartTubeDataProperties.InverseDoublingElementKeyOrId:
                    InverseDoublingElementKeyOrId = (processType == ProcessType.Undo)
                        ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue
                        : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
                    return;
                case KwStartTubeDataProperties.DoublingWidthLeft:
                    DoublingWidthLeft = (processType == ProcessType.Undo)
                        ? ( (IDataTaskRef< ushort >) dataTaskRef ).OldValue
                        : ( (IDataTaskRef< ushort >) dataTaskRef ).NewValue;
                    return;
                case KwStartTubeDataProperties.DoublingWidthRight:
                    DoublingWidthRight = (processType == ProcessType.Undo)
                        ? ( (IDataTaskRef< ushort >) dataTaskRef ).OldValue
                        : ( (IDataTaskRef< ushort >) dataTaskRef ).NewValue;
                    return;
                case KwStartTubeDataProperties.DoublingDistanceToMiddleMode:
                    DoublingDistanceToMiddleMode = (processType == ProcessType.Undo)
                        ? ((IDataTaskRef<DistanceMode>)dataTaskRef).OldValue
                        : ((IDataTaskRef<DistanceMode>)dataTaskRef).NewValue;
                    return;                
                case KwStartTubeDataProperties.DoublingDistanceToMiddleFixedValue:
                    DoublingDistanceToMiddleFixedValue = ( processType == ProcessType.Undo )
                        ? ( (IDataTaskRef< ushort >) dataTaskRef ).OldValue
                        : ( (IDataTaskRef< ushort >) dataTaskRef ).NewValue;
                    return;
                case KwStartTubeDataProperties.DoublingDistanceToEachOtherMode:
                    DoublingDistanceToEachOtherMode = (processType == ProcessType.Undo)
                        ? ((IDataTaskRef<DistanceMode>)dataTaskRef).OldValue
                        : ((IDataTaskRef<DistanceMode>)dataTaskRef).NewValue;
                    return;                    
                case KwStartTubeDataProperties.DoublingDistanceToEachOtherFixedValue:
                    DoublingDistanceToEachOtherFixedValue = ( processType == ProcessType.Undo )
                        ? ( (IDataTaskRef< ushort >) dataTaskRef ).OldValue
                        : ( (IDataTaskRef< ushort >) dataTaskRef ).NewValue;
                    return;
                case KwStartTubeDataProperties.DoublingShapeNarrowingLook:
                    DoublingShapeNarrowingLook = (processType == ProcessType.Undo)
                        ? ((IDataTaskRef<ShapeNarrowingLook>)dataTaskRef).OldValue
                        : ((IDataTaskRef<ShapeNarrowingLook>)dataTaskRef).NewValue;
                    return;
                case KwStartTubeDataProperties.DoublingShapeOverlapWidthNarrowing:
                    DoublingShapeOverlapWidthNarrowing = (processType == ProcessType.Undo)
                        ? ((IDataTaskRef<ShapeOverlapWidthNarrowing>)dataTaskRef).OldValue
                        : ((IDataTaskRef<ShapeOverlapWidthNarrowing>)dataTaskRef).NewValue;
                    return;
                case KwStartTubeDataProperties.DoublingStepAutoMoveMode:
                    DoublingStepAutoMoveMode = (processType == ProcessType.Undo)
                        ? ((IDataTaskRef<StepAutoMoveMode>)dataTaskRef).OldValue
                        : ((IDataTaskRef<StepAutoMoveMode>)dataTaskRef).NewValue;
                    return;
                case KwStartTubeDataProperties.InverseDoublingWidthLeft:
                    InverseDoublingWidthLeft = (processType == ProcessType.Undo)
                        ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue
                        : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
                    return;
                case KwStartTubeDataProperties.InverseDoublingWidthRight:
                    InverseDoublingWidthRight = (processType == ProcessType.Undo)
                        ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue
                        : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
                    return;
                case KwStartTubeDataProperties.UseDoubling:
                    UseDoubling = (processType == ProcessType.Undo)
                        ? ( (IDataTaskRef< bool>) dataTaskRef ).OldValue
                        : ( (IDataTaskRef< bool>) dataTaskRef ).NewValue;
                    return;
                case KwStartTubeDataProperties.UseInverseDoubling:
                    UseInverseDoubling = (processType == ProcessType.Undo)
                        ? ((IDataTaskRef<bool>)dataTaskRef).OldValue
                        : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                    return;
                // Reached for a KwStartTubeDataProperties value that has no case above. Any new
                // property needs its own case here.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// For Added, undo deletes the recorded item and redo adds it again. For Removed it is the
        /// other way round. A task whose item slot is null is skipped. Delete ignores an item that
        /// is not listed, so replaying a removal twice does no harm, whereas Add has no such guard.
        /// </summary>
        private void CheckAndProcessNarrowing( IDataTaskRef dataTaskRef, ProcessType processType )
        {
            if( !( dataTaskRef.Property is MultiStepNarrowingItemsChangeType ) )
            {
                return;
            }

            switch( (MultiStepNarrowingItemsChangeType) dataTaskRef.Property )
            {
                case MultiStepNarrowingItemsChangeType.Added:
                    // The Added task carries the item in NewValue; OldValue was recorded as null.
                    if( ( (IDataTaskRef< MultiStepNarrowingItemRef >) dataTaskRef ).NewValue != null )
                    {
                        if( processType == ProcessType.Undo )
                        {
                            DeleteMultiStepNarrowingItem( ( (IDataTaskRef< MultiStepNarrowingItemRef >) dataTaskRef ).NewValue );
                        }
                        else
                        {
                            AddMultiStepNarrowingItem( ( (IDataTaskRef< MultiStepNarrowingItemRef >) dataTaskRef ).NewValue );
                        }
                    }

                    return;
                case MultiStepNarrowingItemsChangeType.Removed:
                    // The Removed task carries the item in OldValue; NewValue was recorded as
                    // null.
                    if( ( (IDataTaskRef< MultiStepNarrowingItemRef >) dataTaskRef ).OldValue != null )
                    {
                        if( processType == ProcessType.Undo )
                        {
                            AddMultiStepNarrowingItem( ( (IDataTaskRef< MultiStepNarrowingItemRef >) dataTaskRef ).OldValue );
                        }
                        else
                        {
                            DeleteMultiStepNarrowingItem( ( (IDataTaskRef< MultiStepNarrowingItemRef >) dataTaskRef ).OldValue );
                        }
                    }

                    return;
                default:
                    // Reached for a narrowing change type other than Added or Removed.
                    throw new ArgumentOutOfRangeException();
            }

        }
        /// <summary>
        /// Mirror of CheckAndProcessNarrowing for the widening list, using
        /// MultiStepWideningItemsChangeType and MultiStepWideningItemRef.
        /// </summary>
        private void CheckAndProcessWidening( IDataTaskRef dataTaskRef, ProcessType processType )
        {
            if( !( dataTaskRef.Property is MultiStepWideningItemsChangeType ) )
            {
                return;
            }

            switch( (MultiStepWideningItemsChangeType) dataTaskRef.Property )
            {
                case MultiStepWideningItemsChangeType.Added:
                    if( ( (IDataTaskRef<MultiStepWideningItemRef>) dataTaskRef ).NewValue != null )
                    {
                        if( processType == ProcessType.Undo )
                        {
                            DeleteMultiStepWideningItem( ( (IDataTaskRef<MultiStepWideningItemRef>) dataTaskRef ).NewValue );
                        }
                        else
                        {
                            AddMultiStepWideningItem( ( (IDataTaskRef<MultiStepWideningItemRef>) dataTaskRef ).NewValue );
                        }
                    }

                    return;
                case MultiStepWideningItemsChangeType.Removed:
                    if( ( (IDataTaskRef<MultiStepWideningItemRef>) dataTaskRef ).OldValue != null )
                    {
                        if( processType == ProcessType.Undo )
                        {
                            AddMultiStepWideningItem( ( (IDataTaskRef<MultiStepWideningItemRef>) dataTaskRef ).OldValue );
                        }
                        else
                        {
                            DeleteMultiStepWideningItem( ( (IDataTaskRef<MultiStepWideningItemRef>) dataTaskRef ).OldValue );
                        }
                    }

                    return;
                default:
                    // Reached for a widening change type other than Added or Removed.
                    throw new ArgumentOutOfRangeException();
            }

        }
        /// <summary>
        /// The property parameter is typed as Enum so that both the property enum and the two
        /// collection change enums fit. Process later tells them apart by their runtime type. When
        /// TransactionManagerAccess.Instance is null, nothing is recorded and the change cannot be
        /// undone.
        /// </summary>
        private void AddTransactionTask<T>( T oldValue, T newValue, Enum property )
        {
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen( this, oldValue, newValue, property );
        }
        /// <summary>
        /// The schema decides the format version. -1 returns null without touching targetNode, and
        /// an unknown version throws. Attribute names are fixed short codes that Load maps back
        /// through XmlKind, so renaming one here breaks reading existing files.
        /// </summary>
        public YElement Save( IStorageSchema schema, YElement targetNode )
        {
            int version = schema[StorageDataIdentifier.dataset373];
            switch (version)
            {
                case -1:
                    return null;

                case 1:
                    // The flags are written only when true, so a false flag leaves no attribute at
                    // all.
                    if (useInverseDoubling)
                    {
                        targetNode.SetAttributeValue("s0", useInverseDoubling);
                    }

                    if (useDoubling)
                    {
                        targetNode.SetAttributeValue("s1", useDoubling);
                    }

                    // Empty keys are omitted. Load therefore registers module usage only for keys
                    // that were actually written.
                    if (!doublingElementKeyOrId.IsEmpty)
                    {
                        targetNode.SetAttributeValue("s2", doublingElementKeyOrId);
                    }

                    if (doublingWidthLeft != 0)
                    {
                        targetNode.SetAttributeValue("s3", doublingWidthLeft);
                    }

                    if (doublingWidthRight != 0)
                    {
                        targetNode.SetAttributeValue("s4", doublingWidthRight);
                    }

                    // -1 is the unlinked default and is never written.
                    if (this.tubeDataLinkIndex != -1)
                    {
                        targetNode.SetAttributeValue("s5", this.tubeDataLinkIndex);
                    }

                    if (this.reduceWidthOfFirstStart != 0)
                    {
                        targetNode.SetAttributeValue("s6", this.reduceWidthOfFirstStart);
                    }

                    if (this.suspendedRowsInPercent != 0)
                    {
                        targetNode.SetAttributeValue("s7", this.suspendedRowsInPercent);
                    }

                    if (this.moveInsertPositionStartElementOffset != 0)
                    {
                        targetNode.SetAttributeValue("s8", this.moveInsertPositionStartElementOffset);
                    }

                    if (!inverseDoublingElementKeyOrId.IsEmpty)
                    {
                        targetNode.SetAttributeValue("t0", inverseDoublingElementKeyOrId);
                    }

                    if (inverseDoublingWidthLeft  != 0)
                    {
                        targetNode.SetAttributeValue("t1",  inverseDoublingWidthLeft );
                    }

                    if (inverseDoublingWidthRight != 0)
                    {
                        targetNode.SetAttributeValue("t2", inverseDoublingWidthRight);
                    }


                    // Enum fields are compared with 0, so the enum member with value zero acts as
                    // the unwritten default.
                    if (doublingDistanceToMiddleMode != 0)
                    {
                        targetNode.SetAttributeValue("t3", doublingDistanceToMiddleMode);
                    }

                    // 1 is the default for both fixed distances and is not written.
                    if (doublingDistanceToMiddleFixedValue != 1)
                    {
                        targetNode.SetAttributeValue("t4", doublingDistanceToMiddleFixedValue);
                    }

                    if (doublingDistanceToEachOtherMode != 0)
                    {
                        targetNode.SetAttributeValue("t5", doublingDistanceToEachOtherMode);
                    }

                    if (doublingDistanceToEachOtherFixedValue != 1)
                    {
                        targetNode.SetAttributeValue("t6", doublingDistanceToEachOtherFixedValue);
                    }


                    if (doublingShapeNarrowingLook != 0)
                    {
                        targetNode.SetAttributeValue("t7", doublingShapeNarrowingLook);
                    }

                    if (doublingShapeOverlapWidthNarrowing != 0)
                    {
                        targetNode.SetAttributeValue("t8", doublingShapeOverlapWidthNarrowing);
                    }

                    if (doublingStepAutoMoveMode != 0)
                    {
                        targetNode.SetAttributeValue("t9", doublingStepAutoMoveMode);
                    }


                    // Each item is saved into its own new child element, in list order. Load
                    // appends the children in document order, so the order of the items is
                    // preserved.
                    foreach (MultiStepNarrowingItemRef obj in this.multiStepNarrowingItems)
                    {
                        targetNode.Add(obj.Save(schema, new YElement("n0")));
                    }

                    foreach (MultiStepWideningItemRef obj in this.multiStepWideningItems)
                    {
                        targetNode.Add(obj.Save(schema, new YElement("n1")));
                    }

                    // The version attribute is added only when there is some content. Example:
                    // with all values at their defaults and both lists empty, nothing is written
                    // and the method returns null. With a single narrowing item and no attributes,
                    // "v" is added, so the node is returned.
                    if (targetNode.HasAttributes || targetNode.HasElements)
                    {
                        targetNode.SetAttributeValue("v", version);
                    }
                    break;

                default:
                    // The exception message is the type name and the unsupported version number.
                    throw new System.Data.VersionNotFoundException(this.GetType().FullName + ": " + version.ToString());
            }

            // Because "v" is set whenever a child element exists, HasAttributes is also true for a
            // node that holds only items.
            return targetNode.HasAttributes ? targetNode : null;
        }
        /// <summary>
        /// Fields are written directly, so no transaction is recorded, no Changed event fires and
        /// the pattern is not flagged; only module usage is registered. Fields whose attribute is
        /// missing keep their current value, so the defaults come from construction. Only format
        /// version 1 is read.
        /// </summary>
        public bool Load(YElement node)
        {
            switch (node.VersionAttribute())
            {
                case 1:
                    {
                        // The loop walks the node's attributes as XmlKind values until
                        // XmlKind.NULL. Each kind fills the matching field, which makes the order
                        // of attributes irrelevant.
                        for (XmlKind iterationKind = node.AttribIteratorXmlKindFirst(); iterationKind != XmlKind.NULL; iterationKind = node.AttribIteratorXmlKindNext())
                        {
                            switch (iterationKind)
                            {
                                // The version attribute has already been checked by the outer
                                // switch.
                                case XmlKind.version:
                                    continue;


                                case XmlKind.useInverseDoubling:
                                    // A bad value is reported and skipped. Later attributes are
                                    // still read, so one faulty attribute does not abort the load.
                                    if (!node.AttribIteratorValue(out this.useInverseDoubling))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, iterationKind, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    continue;

                                case XmlKind.useDoubling:
                                    if (!node.AttribIteratorValue(out this.useDoubling))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, iterationKind, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    continue;

                                case XmlKind.doublingElementKeyOrId:
                                    // The key parse runs only if the raw string was read. If the
                                    // read fails, the && short-circuits and
                                    // UnionKeKeyOrId.TryParse is never called.
                                    if (!(node.AttribIteratorValue(out string doublingElementKeyOrIdstring)
                                        && UnionKeKeyOrId.TryParse(doublingElementKeyOrIdstring, out this.doublingElementKeyOrId)))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, iterationKind, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }

                                    // Registers the loaded key as a change from the empty key. The
                                    // owner can then count it as used without ever having seen a
                                    // previous value.
                                    UpdateModuleUsed((UnionKeKeyOrId)KeKey16.Empty, this.doublingElementKeyOrId, singlePattern);
                                    continue;

                                case XmlKind.doublingWidthLeft:
                                    if (!node.AttribIteratorValue(out this.doublingWidthLeft))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, iterationKind, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    continue;

                                case XmlKind.doublingWidthRight:
                                    if (!node.AttribIteratorValue(out this.doublingWidthRight))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, iterationKind, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    continue;

                                case XmlKind.tubeDataLinkIndex:
                                    if (!node.AttribIteratorValue(out this.tubeDataLinkIndex))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, iterationKind, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    continue;

                                case XmlKind.reduceWidthOfFirstStart:
                                    if (!node.AttribIteratorValue(out this.reduceWidthOfFirstStart))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, iterationKind, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    continue;

                                case XmlKind.suspendedRowsInPercent:
                                    if (!node.AttribIteratorValue(out this.suspendedRowsInPercent))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, iterationKind, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    continue;

                                case XmlKind.moveInsertPositionStartElementOffset:
                                    if (!node.AttribIteratorValue(out this.moveInsertPositionStartElementOffset))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, iterationKind, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    continue;

                                case XmlKind.inverseDoublingElementKeyOrId:
                                    if (!(node.AttribIteratorValue(out string doublingElementKeyOrId2string)
                                        && UnionKeKeyOrId.TryParse(doublingElementKeyOrId2string, out this.inverseDoublingElementKeyOrId)))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, iterationKind, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }

                                    // Same usage registration for the inverse-doubling key,
                                    // starting again from the empty key.
                                    UpdateModuleUsed((UnionKeKeyOrId)KeKey16.Empty, this.inverseDoublingElementKeyOrId, singlePattern);
                                    continue;

                                case XmlKind.inverseDoublingWidthLeft:
                                    if (!node.AttribIteratorValue(out this.inverseDoublingWidthLeft))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, iterationKind, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    continue;

                                case XmlKind.inverseDoublingWidthRight:
                                    if (!node.AttribIteratorValue(out this.inverseDoublingWidthRight))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, iterationKind, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    continue;



                                case XmlKind.doublingDistanceToMiddleMode:
                                    // Enum.TryParse writes straight into the field. On a failed
                                    // parse, .NET sets its out argument to the default enum value,
                                    // so a bad attribute resets this field to the zero mode
                                    // instead of leaving the previous value.
                                    if (!(node.AttribIteratorValue(out string doublingDistanceToMiddleModestring)
                                        && Enum.TryParse(doublingDistanceToMiddleModestring, out this.doublingDistanceToMiddleMode)))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, iterationKind, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    continue;

                                case XmlKind.doublingDistanceToMiddleFixedValue:
                                    if (!node.AttribIteratorValue(out this.doublingDistanceToMiddleFixedValue))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, iterationKind, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    continue;

                                case XmlKind.doublingDistanceToEachOtherMode:
                                    // Parses into the field directly, so a failed parse leaves the
                                    // zero mode, as with the distance-to-middle mode.
                                    if (!(node.AttribIteratorValue(out string doublingDistanceToEachOthermodestring)
                                        && Enum.TryParse(doublingDistanceToEachOthermodestring, out this.doublingDistanceToEachOtherMode)))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, iterationKind, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    continue;

                                case XmlKind.doublingDistanceToEachOtherFixedValue:
                                    if (!node.AttribIteratorValue(out this.doublingDistanceToEachOtherFixedValue))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, iterationKind, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    continue;


                                case XmlKind.doublingShapeNarrowingLook:
                                    // Parses into a local variable first. The field is assigned
                                    // only after success, so an invalid attribute leaves the
                                    // previous look in place.
                                    if (!(node.AttribIteratorValue(out string doublingShapeNarrowingLookstring)
                                        && Enum.TryParse(doublingShapeNarrowingLookstring, out ShapeNarrowingLook doublingshapenarrowinglook)))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, iterationKind, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    this.doublingShapeNarrowingLook = doublingshapenarrowinglook;
                                    continue;

                                case XmlKind.doublingShapeOverlapWidthNarrowing:
                                    // Same local-then-assign pattern: a failed parse keeps the
                                    // current value.
                                    if (!(node.AttribIteratorValue(out string doublingShapeOverlapWidthNarrowingstring)
                                        && Enum.TryParse(doublingShapeOverlapWidthNarrowingstring, out ShapeOverlapWidthNarrowing doublingshapeoverlapwidthnarrowing)))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, iterationKind, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    this.doublingShapeOverlapWidthNarrowing = doublingshapeoverlapwidthnarrowing;
                                    continue;

                                case XmlKind.doublingStepAutoMoveMode:
                                    // Parses into the field directly. A failed parse therefore
                                    // leaves the enum's zero value, not the previous mode.
                                    if (!(node.AttribIteratorValue(out string doublingStepAutoMoveModestring)
                                        && Enum.TryParse(doublingStepAutoMoveModestring, out this.doublingStepAutoMoveMode)))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, iterationKind, FileReport.ErrorType.InvalidValue);
                                        continue;
                                    }
                                    continue;


                                // Unrecognised attributes produce a warning and are skipped, not
                                // treated as errors.
                                default:
                                    FileReportWriter.AddWarning(node.Name.LocalName, iterationKind, FileReport.WarningType.ValueIgnored);
                                    continue;
                            }
                        }

                        // Second pass over the child elements. Each recognised child becomes one
                        // list item, appended in document order.
                        for (XmlKind subKind = node.ElementIteratorXmlKindFirst(out YElement sub); subKind != XmlKind.NULL; subKind = node.ElementIteratorXmlKindNext(sub))
                        {
                            switch (subKind)
                            {
                                case XmlKind.multiStepNarrowingItem:
                                    // Loaded items are appended directly, without Relocate,
                                    // recording or a collection event, unlike
                                    // AddMultiStepNarrowingItem.
                                    MultiStepNarrowingItemRef narrowingItem = new MultiStepNarrowingItemRef(this);
                                    if (!narrowingItem.Load(sub))
                                    {
                                        // A failing child aborts the whole load with false.
                                        // Attributes and items read before it stay applied to this
                                        // object.
                                        return false;
                                    }
                                    this.multiStepNarrowingItems.Add(narrowingItem);
                                    continue;

                                case XmlKind.multiStepWideningItem:
                                    // The widening item is built and appended the same way as the
                                    // narrowing item, and a failure also ends the load with false.
                                    MultiStepWideningItemRef wideningItem = new MultiStepWideningItemRef(this);
                                    if (!wideningItem.Load(sub))
                                    {
                                        return false;
                                    }
                                    this.multiStepWideningItems.Add(wideningItem);
                                    continue;


                                // Unknown child elements are reported as a warning by their
                                // element name and then skipped.
                                default:
                                    FileReportWriter.AddWarning(node.Name.LocalName, sub.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                    continue;
                            }
                        }

                        return true;
                    }

                // A -1 version is reported as a wrong node, and the load fails.
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                // Any other version is reported as unsupported, but true is returned, so the
                // caller goes on with this object's values unchanged.
                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                    return true;
            }
        }
    }
}
