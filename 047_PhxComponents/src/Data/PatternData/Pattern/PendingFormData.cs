/*
 * Holds where a shape form is anchored on a single pattern's design grid, the rastered form placed
 * there, and the start settings used to rasterize it, and keeps the pattern's derived data in step
 * with them. Setters record old and new values with the transaction manager and fire Changed with
 * the property that moved. Location and form changes also mark the technic state and knit program
 * out of date. Process replays recorded values on undo and redo. Init hooks the fabric piece's
 * change events and the selected start data's change event so that outside edits invalidate the
 * same derived data, and Cleanup unhooks them. Load reads file versions 1 to 6 and then calls
 * Init, while Save writes only version 6.
 */
using System;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;


namespace Phx.Components.Data.PatternData.Pattern
{
    /// <summary> For pending changes in patterned form. </summary>
    internal class PendingFormData
        :
        IPendingFormData,
        IDataContractRef,
        IDataContract,
        ICleanup
    {
        //----------------------------------------------------------------------
        #region Fields

        /// <summary> "Enclosing" element, to get set by ctor. </summary>
        private readonly SinglePatternData singlePattern;

        /// <summary> Set 'true' on "Form" change when (only) start data did change, 'false' on read access. </summary>
        private bool isStartChanged;

        /// <summary>
        /// Holds the subscribers of the public Changed event. Every notification in this class
        /// reaches it through FireChangedEvent, with a PendingFormDataProperties value naming what
        /// changed.
        /// </summary>
        private readonly WeakEvent changedEvent = new();

        /// <summary>
        /// The start data object whose Changed event Init subscribes to. After Init with source
        /// FabricPiece or SinglePattern, this is the fabric piece's or the pattern's own StartData
        /// object rather than a separate one, so edits made there reach OnStartDataChanged.
        /// </summary>
        private StartData? startDataForRasterizeReference;
        /// <summary>
        /// Init passes this value back in unchanged, so it survives re-initialisation. It holds the
        /// type's default until a constructor or the property sets it. Load does not read it.
        /// </summary>
        private UnionKeKeyOrId pickupAfterPressOffForRasterize;

        /// <summary>
        /// Raster-Muster, das als Bezugsgröße für die Ausrichtung auf der Nadelbettmitte genommen wird.
        /// Der Moduldesigner gibt für die Modulausrichtung den Spiegelstab und die erste Füllreihe vor.
        /// Dies ist ein PiP-Zeiger (PiP = Pattern-in-Pattern).
        /// </summary>
        private PatternElementData? rasteredForm;

        /// <summary> Temporäre Nadelspiel-Erzeugung, (ohne Undo/Redo/Localize) </summary>
        private PatternElementData? temporaryForm;

        /// <summary>
        /// Starts as Position&lt;int&gt;.Empty and changes only through VirtualAnchorPosition. Save
        /// and Load never touch it.
        /// </summary>
        private Position<int> virtualAnchorPosition = Position<int>.Empty;

        /// <summary>
        /// FabricPiece is both the initial value and the value Load forces for file versions 1 to
        /// 4. Init chooses which start data to use from this field, and Save leaves it out of the
        /// file when it equals the enum default.
        /// </summary>
        private StartDataSource startDataForRasterizeSource = StartDataSource.FabricPiece;

        #endregion Fields

        //----------------------------------------------------------------------
        #region Ctors

        internal PendingFormData([NotNull] SinglePatternData singlePattern, Key16 singleShapeKey)
        {
            // The anchor column and row stay unset here and are filled later by SetLocation or
            // Load. Init runs last, so the start data matching the initial FabricPiece source is
            // picked and subscribed.
            this.singlePattern = singlePattern;
            SingleShapeKey = singleShapeKey;
            Init();
        }

        /// <summary>
        /// Anchors at a needle and row index and seeds the rasterize start settings from the
        /// caller. SetStartDataForRasterize runs before Init, so its setters already record
        /// transaction tasks and fire Changed. Init then replaces the start data with the fabric
        /// piece's or pattern's StartData when the source is one of those two, and keeps the
        /// caller's object only for other sources.
        /// </summary>
        internal PendingFormData([NotNull] SinglePatternData singlePattern, Key16 singleShapeKey, int needle, int row, StartDataSource source, IStartData startData)
        {
            this.singlePattern = singlePattern;
            SingleShapeKey = singleShapeKey;

            // Only indexes at or past the needle count are clamped: with 200 needles, needle 250
            // becomes 199. Negative indexes are not clamped here and depend on the lookup fallback
            // below.
            if (needle >= singlePattern.DesignState.NrOfNeedles)
            {
                // Should not happen, but if we drag into shape boarder, it is possible. There is some unknown problem, so we fix it here.
                needle = singlePattern.DesignState.NrOfNeedles - 1;
            }
            // If the column lookup yields null, the anchor falls back to the middle needle, index
            // NrOfNeedles / 2 (100 for 200 needles). An unresolved row falls back to row index 0.
            ColumnOfAnchor = singlePattern.DesignState.GetColumnByIndex(needle) ?? singlePattern.DesignState.GetColumnByIndex(singlePattern.DesignState.NrOfNeedles / 2);
            RowOfAnchor = singlePattern.DesignState.GetRowByIndex(row) ?? singlePattern.DesignState.GetRowByIndex(0);

            SetStartDataForRasterize(source, startData, this.singlePattern.PickingUpElementKeyOrId);

            Init();
        }

        /// <summary>
        /// Anchors the same way as the previous constructor, but the start settings keep their
        /// field defaults, so Init alone selects the fabric piece's start data.
        /// </summary>
        internal PendingFormData([NotNull] SinglePatternData singlePattern, Key16 singleShapeKey, int needle, int row)
        {
            this.singlePattern = singlePattern;
            SingleShapeKey = singleShapeKey;

            if (needle >= singlePattern.DesignState.NrOfNeedles)
            {
                // Should not happen, but if we drag into shape boarder, it is possible. There is some unknown problem, so we fix it here.
                needle = singlePattern.DesignState.NrOfNeedles - 1;
            }
            ColumnOfAnchor = singlePattern.DesignState.GetColumnByIndex(needle) ?? singlePattern.DesignState.GetColumnByIndex(singlePattern.DesignState.NrOfNeedles / 2);
            RowOfAnchor = singlePattern.DesignState.GetRowByIndex(row) ?? singlePattern.DesignState.GetRowByIndex(0);

            Init();
        }

        /// <summary>
        /// Leaves the anchor, the form and the event hooks empty and does not call Init. Load fills
        /// the fields and calls Init at the end of each version it supports.
        /// </summary>
        internal PendingFormData([NotNull] SinglePatternData singlePattern)
        {
            this.singlePattern = singlePattern;
        }

        /// <summary>
        /// Each call adds the handlers with +=, and Cleanup removes one registration of each, so
        /// every Init call needs its own Cleanup call to leave no handler behind. SingleShape is
        /// resolved from SingleShapeKey at call time, which is why Load sets the key before it
        /// calls Init.
        /// </summary>
        internal void Init()
        {
            // Register to Changed-Event of FabricPieceData (to get messages on DistanceOfShapePartsInNeedles change or ProtectionRows change).
            SingleShape.TableItemFabricPiece.TableItemChanged += OnTableItemFabricPieceChanged;
            SingleShape.TableItemFabricPiece.ProtectionRowsRef.Changed += OnProtectionRowsRefChanged;

            // Re-applies the current source. The selected StartData object becomes the held
            // reference, or is copied onto it if it is already held, and the pickup value is
            // passed back unchanged. For any source other than these two the method returns before
            // subscribing to start data changes.
            switch (startDataForRasterizeSource)
            {
                case StartDataSource.FabricPiece:
                    SetStartDataForRasterize(startDataForRasterizeSource, SingleShape.TableItemFabricPiece.StartData, pickupAfterPressOffForRasterize);
                    break;
                case StartDataSource.SinglePattern:
                    SetStartDataForRasterize(startDataForRasterizeSource, SinglePattern.StartData, pickupAfterPressOffForRasterize);
                    break;
                default:
                    return;
            }
            // Subscribing after the switch attaches the handler to whichever object the switch
            // left in startDataForRasterizeReference.
            if (startDataForRasterizeReference != null)
            {
                startDataForRasterizeReference.Changed += OnStartDataChanged;
            }
        }

        #endregion Ctors

        //----------------------------------------------------------------------
        #region IPendingFormData - common stuff

        ISinglePatternData IPendingFormData.SinglePattern => singlePattern;

        /// <summary> "Enclosing" element, get only. </summary>
        internal SinglePatternData SinglePattern => singlePattern;

        /// <summary>
        /// Replaced by Load from s0 and by ExchangeSingleShapeKeyByLocalizing. SingleShape lookups
        /// and Save always use the current value.
        /// </summary>
        public Key16 SingleShapeKey { get; private set; }

        /// <summary>
        /// Only the key is replaced, with no transaction task and no Changed event. SingleShape
        /// resolves the shape anew from the key on each access.
        /// </summary>
        void IPendingFormData.ExchangeSingleShapeKeyByLocalizing(Key16 newKey)
        {
            SingleShapeKey = newKey;
        }

        /// <summary>
        /// Resolved on every call through the pattern's order and project. Yields null when the
        /// project has no shape collection.
        /// </summary>
        ISingleShapeData? IPendingFormData.SingleShape => singlePattern.Order.PatternCollection.PatternProject.ShapeCollection?.GetSingleShape(SingleShapeKey);

        /// <summary> SingleShape bzw. der SingleShapeNode mit dem LookupKey (Key16) des formbestimmenden
        /// SingleShapes im ShapeCollectionNode (Umsortieren wirkt sich also nicht aus). </summary>
        internal SingleShapeData? SingleShape => singlePattern.Order.PatternCollection.PatternProject.ShapeCollection?.GetSingleShape(SingleShapeKey);

        /// <summary>
        /// Add and remove pass straight to changedEvent. Handlers receive the
        /// PendingFormDataProperties value that changed.
        /// </summary>
        public event EventHandler<EventArgs<PendingFormDataProperties>>? Changed
        {
            add => changedEvent.Add(value);
            remove => changedEvent.Remove(value);
        }

        /// <summary>
        /// Always set the value, so we fire always anyway. This will force the GUI to update the form.
        /// </summary>
        public void UpdateForm()
        {
            // Fires UpdateForm without changing any state or recording a transaction, and Process
            // ignores UpdateForm tasks.
            FireChangedEvent(PendingFormDataProperties.UpdateForm);
        }

        private void OnProtectionRowsRefChanged(object? sender, EventArgs<ProtectionRowsRefProperties> e)
        {
            // Only the counts of protection rows at begin and end make technic state and knit
            // program outdated.
            // switch (e.Argument) (other version: ProtectionRowsRef fires no NrOfProtectionRowsAtBegin/End)
            // {
                // case ProtectionRowsRefProperties.NrOfProtectionRowsAtBegin:
                // case ProtectionRowsRefProperties.NrOfProtectionRowsAtEnd:
                    // if (singlePattern.TechnicState != null)
                    // {
                        // singlePattern.TechnicState.IsOutOfDate = true;
                    // }
                    // singlePattern.KnitProgram.IsKnitProgramOutOfDate = true;
                    // break;
            // }
        }

        /// <summary>
        /// Only changes to the start element, doubling on or off, the doubling element and the left
        /// doubling width set isStartChanged and invalidate the technic state and knit program.
        /// Inverse doubling and every other property leave both untouched. The next SetRasteredForm
        /// consumes isStartChanged.
        /// </summary>
        private void OnStartDataChanged(object? sender, EventArgs<StartDataProperties> e)
        {
            switch (e.Argument)
            {
                case StartDataProperties.StartElementKeyOrId:
                case StartDataProperties.UseDoubling:
                case StartDataProperties.DoublingElementKeyOrId:
                case StartDataProperties.DoublingWidthLeft:
                    isStartChanged = true;
                    if (singlePattern.TechnicState != null)
                    {
                        singlePattern.TechnicState.IsOutOfDate = true;
                    }
                    singlePattern.KnitProgram.IsKnitProgramOutOfDate = true;
                    break;
                case StartDataProperties.UseInverseDoubling:
                case StartDataProperties.InverseDoublingElementKeyOrId:
                default:
                    // do not update
                    break;
            }
        }

        /// <summary>
        /// Changes to the distance between shape parts and to uneven width invalidate the derived
        /// data without setting isStartChanged. A following SetRasteredForm therefore fires no
        /// VirtualColumnIndexOfAnchor event for them. Other properties are ignored.
        /// </summary>
        private void OnTableItemFabricPieceChanged(object? sender, EventArgs<TableItemRefFabricPieceProperties> e)
        {
            switch (e.Argument)
            {
                case TableItemRefFabricPieceProperties.DistanceOfShapePartsInNeedles:
                case TableItemRefFabricPieceProperties.IsUnevenNumberedWidth:
                // case TableItemRefFabricPieceProperties.RightPartShiftRows: (other version: no such property here)
                // case TableItemRefFabricPieceProperties.LeftPartShiftRows:
                    if (singlePattern.TechnicState != null)
                        singlePattern.TechnicState.IsOutOfDate = true;
                    singlePattern.KnitProgram.IsKnitProgramOutOfDate = true;
                    break;
            } /* switch ( e.Argument ) */
        }

        #endregion IPendingFormData - common stuff

        //----------------------------------------------------------------------
        #region IPendingFormData

        /// <summary> Wrapper IPendingFormData, to keep OO. </summary>
        public int ColumnIndexOfAnchor => ColumnOfAnchor.ColumnNumber - 1;

        /// <summary> Virtual quarter position for the design window of the pattern preview.
        /// This virtual position is only used to show the quarter in the design window. It is not saved in the file and has no influence of the test run. </summary>
        public Position<int> VirtualAnchorPosition
        {
            get => virtualAnchorPosition;
            set
            {
                // Compared by value, so an equal position fires nothing. The change is not
                // recorded as a transaction task and does not mark the pattern modified, so undo
                // and redo never replay it.
                if (virtualAnchorPosition != value)
                {
                    virtualAnchorPosition = value;
                    FireChangedEvent(PendingFormDataProperties.VirtualColumnIndexOfAnchor);
                }
            }
        }

        /// <summary> Wrapper IPendingFormData, to keep OO. </summary>
        public int RowIndexOfAnchor => RowOfAnchor.RowIndex;

        /// <summary>
        /// Column numbers are 1-based: ColumnIndexOfAnchor subtracts one, so ColumnNumber 51 gives
        /// index 50, which is the value Save writes. RowIndexOfAnchor passes RowIndex through
        /// unchanged.
        /// </summary>
        public IColumnData ColumnOfAnchor { get; private set; }
        public IRowData RowOfAnchor { get; private set; }

        public void SetLocation(IColumnData column, IRowData row)
        {
            // Compared by reference, so passing the same column and row objects does nothing.
            // Otherwise the old and new pair are recorded as one transaction task before the
            // properties change. The pattern is then marked modified, Location is fired, and the
            // technic state (if any) and the knit program are marked out of date.
            if (!ReferenceEquals(RowOfAnchor, row) || !ReferenceEquals(ColumnOfAnchor, column))
            {
                // Process replays this task by calling SetLocation again with the stored tuple.
                // That call records a further task only if the transaction manager accepts one at
                // that moment.
                this.AddTransactionTask(new Tuple<IColumnData, IRowData>(ColumnOfAnchor, RowOfAnchor), new Tuple<IColumnData, IRowData>(column, row), PendingFormDataProperties.Location);
                RowOfAnchor = row;
                ColumnOfAnchor = column;

                singlePattern.SetModified();
                FireChangedEvent(PendingFormDataProperties.Location);

                // TechnicState may be null and is then skipped. KnitProgram is dereferenced
                // without a check, here and in every other invalidation in this class.
                if (singlePattern.TechnicState != null)
                {
                    singlePattern.TechnicState.IsOutOfDate = true;
                }
                singlePattern.KnitProgram.IsKnitProgramOutOfDate = true;
            }
        }

        /// <summary>
        /// Left (in Phx viewer) bottom location (column-index, row-index) of rastered form on knitting body.
        /// </summary>
        public Position<int> LeftBottomFormLocation
        {
            get
            {
                // Subtracts the form's fix point from the anchor. For example, an anchor at column
                // index 50 and row index 20 with fix point (10, 3) gives (40, 17). Without a
                // rastered form or a FormInfoCenter it returns Position<int>.Empty. A temporary
                // form, when set, is the one measured.
                if (RasteredForm?.FormInfoCenter != null)
                {
                    var formWidthIndex = ColumnIndexOfAnchor - RasteredForm.FormInfoCenter.FixPoint.X;
                    var formHeightIndex = RowIndexOfAnchor - RasteredForm.FormInfoCenter.FixPoint.Y;

                    return new(formWidthIndex, formHeightIndex);
                }
                return Position<int>.Empty;
            }
        }

        /// <summary>
        /// Middle (in Phx viewer) of bottom (of the form; i.e. RowIndex == 0) row on knitting body.
        /// </summary>
        public int MiddleOfBaseRow
        {
            get
            {
                if (RasteredForm?.FormInfoCenter != null)
                {
                    // Takes half the width of the first inside-shape span of the form's first row,
                    // using integer division, so a span of 31 needles gives 15. First() throws if
                    // the form has no rows or that row has no span. The value 0 is returned only
                    // when there is no form or no FormInfoCenter.
                    return RasteredForm.StateData.Rows.First().GetInsideShapeSpans().First().Count / 2;
                }
                return 0;
            }
        }
        #region IPendingFormData - recipe to rasterize

        /// <summary>
        /// This data is saved to file as xml node tree.
        /// </summary>
        public StartDataSource StartDataForRasterizeSource
        {
            get => startDataForRasterizeSource;
            private set
            {
                // Acts only on a different value. The transaction task captures the old value
                // before the field is overwritten, and then StartDataForRasterizeSource is fired.
                // Because the setter is private, the source changes only through
                // SetStartDataForRasterize or through undo and redo in Process.
                if (startDataForRasterizeSource != value)
                {
                    this.AddTransactionTask(startDataForRasterizeSource, value, PendingFormDataProperties.StartDataForRasterizeSource);
                    startDataForRasterizeSource = value;
                    FireChangedEvent(PendingFormDataProperties.StartDataForRasterizeSource);
                }
            }
        }

        /// <summary>
        /// This data is saved to file as xml node tree.
        /// </summary>
        public IStartData? StartDataForRasterize
        {
            get => startDataForRasterizeReference;
            set
            {
                // Identity decides, not content: an equal but distinct StartData counts as a
                // change. The value must be a StartData or null, because the cast throws
                // InvalidCastException for any other IStartData. Subscription to start data events
                // happens only in Init, not here.
                if (!ReferenceEquals(startDataForRasterizeReference, value))
                {
                    this.AddTransactionTask<IStartData?>(startDataForRasterizeReference, value, PendingFormDataProperties.StartDataForRasterize);
                    startDataForRasterizeReference = (StartData?)value;
                    FireChangedEvent(PendingFormDataProperties.StartDataForRasterize);
                }
            }
        }

        /// <summary>
        /// This data is saved to file as xml node tree.
        /// </summary>
        public UnionKeKeyOrId PickupAfterPressOffForRasterize
        {
            get => pickupAfterPressOffForRasterize;
            set
            {
                // Uses UnionKeKeyOrId's own != operator, so an equal value records nothing and
                // fires nothing.
                if (pickupAfterPressOffForRasterize != value)
                {
                    this.AddTransactionTask(pickupAfterPressOffForRasterize, value, PendingFormDataProperties.PickupAfterPressOffForRasterize);
                    pickupAfterPressOffForRasterize = value;
                    FireChangedEvent(PendingFormDataProperties.PickupAfterPressOffForRasterize);
                }
            }
        }

        /// <summary>
        /// Sets the source, then the pickup, then the start data, each through its property. Each
        /// change therefore records its own transaction task and fires its own Changed event, up to
        /// three events per call, while unchanged parts fire nothing.
        /// </summary>
        public void SetStartDataForRasterize(StartDataSource source, IStartData startData, UnionKeKeyOrId pickupKeyOrId)
        {
            // We copy the start assembly data into us, so _different_ pending forms differ in start settings when clicking around in PatternElementsExplorer.
            StartDataForRasterizeSource = source;
            PickupAfterPressOffForRasterize = pickupKeyOrId;
            // When the same non-null object is already held, it is not replaced and CopyTo is
            // called with the held object as target. A different object, or null, replaces the
            // reference through the setter.
            if (ReferenceEquals(StartDataForRasterize, startData) && startData != null)
            {
                startData.CopyTo(startDataForRasterizeReference);
            }
            else
            {
                StartDataForRasterize = (StartData?)startData;
            }
        }

        #endregion

        #region IPendingFormData - helper methods
        /// <summary>
        /// Every Changed notification of this class passes through here, with this instance as the
        /// sender.
        /// </summary>
        private void FireChangedEvent(PendingFormDataProperties property)
        {
            changedEvent.FireEvent(this, new EventArgs<PendingFormDataProperties>(property));
        }

        /// <summary> Deregister event handling, referred objects may live longer. Must be public. </summary>
        public void Cleanup()
        {
            // Removes the handlers Init added. SingleShape is resolved again from the current
            // SingleShapeKey, and the fabric piece handlers are removed only when that shape and
            // its fabric piece exist.
            if (startDataForRasterizeReference != null)
            {
                startDataForRasterizeReference.Changed -= OnStartDataChanged;
            }
            if (SingleShape?.TableItemFabricPiece != null)
            {
                SingleShape.TableItemFabricPiece.TableItemChanged -= OnTableItemFabricPieceChanged;
                SingleShape.TableItemFabricPiece.ProtectionRowsRef.Changed -= OnProtectionRowsRefChanged;
            }
        }
        #endregion

        #endregion IPendingFormData

        //----------------------------------------------------------------------
        #region IDataContractRef

        public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // Tasks whose property is not a PendingFormDataProperties value are ignored. Undo
            // applies the recorded old value, and any other process type applies the new one. Both
            // go through the same setters used for edits, so Changed events fire again. Form and
            // UpdateForm need no replay because this class never records them.
            if (dataTaskRef.Property is PendingFormDataProperties pendingFormDataProperties)
            {
                switch (pendingFormDataProperties)
                {
                    case PendingFormDataProperties.Form:
                        break;
                    case PendingFormDataProperties.UpdateForm: break;
                    case PendingFormDataProperties.Location:
                        // The stored tuple holds the column first and the row second, matching the
                        // order SetLocation builds.
                        var location = processType == ProcessType.Undo ? ((IDataTaskRef<Tuple<IColumnData, IRowData>>)dataTaskRef).OldValue : ((IDataTaskRef<Tuple<IColumnData, IRowData>>)dataTaskRef).NewValue;
                        SetLocation(location.Item1, location.Item2);
                        break;
                    case PendingFormDataProperties.StartDataForRasterize:
                        StartDataForRasterize = processType == ProcessType.Undo ? ((IDataTaskRef<IStartData>)dataTaskRef).OldValue : ((IDataTaskRef<IStartData>)dataTaskRef).NewValue;
                        break;
                    case PendingFormDataProperties.StartDataForRasterizeSource:
                        StartDataForRasterizeSource = processType == ProcessType.Undo ? ((IDataTaskRef<StartDataSource>)dataTaskRef).OldValue : ((IDataTaskRef<StartDataSource>)dataTaskRef).NewValue;
                        break;
                    case PendingFormDataProperties.PickupAfterPressOffForRasterize:
                        PickupAfterPressOffForRasterize = processType == ProcessType.Undo ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
                        break;
                    // Also reached for VirtualColumnIndexOfAnchor, but that property is only ever
                    // fired, never recorded, so no task carries it.
                    default: throw new ArgumentOutOfRangeException("Missing case in switch");
                }
            }
        }

        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            // Without a TransactionManagerAccess instance nothing is recorded and the change
            // happens without undo history. Otherwise AddDataTaskElementIfTransactionIsOpen
            // decides whether to record it.
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }

        #endregion IDataContractRef

        //----------------------------------------------------------------------
        #region Additional properties

        IPatternElementData IPendingFormData.RasteredForm { get => temporaryForm ?? rasteredForm; set => SetRasteredForm((PatternElementData)value); }

        /// <summary> Raster-Muster; Bezugsgröße für die Ausrichtung
        /// auf der Nadelbettmitte. Der Moduldesigner gibt für die
        /// Modulausrichtung den Spiegelstab und die erste Füllreihe vor.
        /// Mit der Verschiebung des Anfangs eines Moduls wird gleichzeitig
        /// das patternedForm-Attribut am PendingFormData-Objektzeiger neu gesetzt.
        /// Dies ist ein PiP-Zeiger (PiP = Pattern-in-Pattern).
        /// </summary>
        [CanBeNull]
        internal PatternElementData? RasteredForm { get => temporaryForm ?? rasteredForm; set => SetRasteredForm(value); }
        /// <summary>
        /// Compares only with the persistent form, so a set temporary form does not affect the
        /// check and still takes precedence in the getter. The steps are: detach the old form's
        /// usage information, then refresh and attach the new one's, then store the form. Next it
        /// stamps the watermark unless loading or cloning, invalidates derived data and marks the
        /// design state modified. Finally it fires VirtualColumnIndexOfAnchor if the start data
        /// changed, dirties the thumbnail, clears the flag and fires Form. Null is accepted and
        /// only detaches the old form.
        /// </summary>
        private void SetRasteredForm(PatternElementData? newForm)
        {
            if (ReferenceEquals(newForm, rasteredForm))
            {
                return;
            }

            if (rasteredForm != null)
            {
                singlePattern.UsedInformation.RemoveChild(rasteredForm.UsedInformation);
            }
            if (newForm != null)
            {
                // Since on load, we would have no usage information for ConvertToTemplateId_04, etc.
                newForm.StateData.UpdateUsedInformation();
                singlePattern.UsedInformation.AddChild(newForm.UsedInformation);
            }
            rasteredForm = newForm;

            // While loading or cloning is active, the form keeps whatever watermark it already
            // carries. At other times it is stamped with the shape collection's current
            // modification watermark.
            if (newForm != null && !IoStatus.IsLoadingOrCloningActive)
            {
                rasteredForm.StateData.Watermark = SingleShape.ShapeCollection.ModificationWatermark;
            }

            if (singlePattern.TechnicState != null)
            {
                singlePattern.TechnicState.IsOutOfDate = true;
            }
            singlePattern.KnitProgram.IsKnitProgramOutOfDate = true;

            singlePattern.DesignState.SetModified();
            // isStartChanged is cleared after this point, so each run of start data changes
            // triggers at most one VirtualColumnIndexOfAnchor event, and that event arrives before
            // the Form event.
            if (isStartChanged)
            {
                FireChangedEvent(PendingFormDataProperties.VirtualColumnIndexOfAnchor);
            }

            singlePattern.DesignStateThumbnail.SetDirty();
            isStartChanged = false;

            FireChangedEvent(PendingFormDataProperties.Form);
        }

        #endregion Additional properties

        //----------------------------------------------------------------------
        #region Methods

        /// <summary> Save Xml data. </summary>
        public YElement? Save(IStorageSchema schema, YElement targetNode)
        {
            // Only schema version 6 writes data. A schema value of -1 returns null so no node is
            // produced, and any other value throws VersionNotFoundException.
            switch (schema[StorageDataIdentifier.dataset089])
            {
                case 6:
                    // The key is written as its integer value, and the anchor as 0-based column
                    // and row indexes, which Load turns back into column and row objects.
                    targetNode.SetAttributeValue("s0", (int)SingleShapeKey.Key);
                    targetNode.SetAttributeValue("s1", ColumnIndexOfAnchor);
                    targetNode.SetAttributeValue("s2", RowIndexOfAnchor);
                    // Only the persistent form is written, so a form set through SetTemporaryForm
                    // is never saved.
                    if (rasteredForm != null)
                    {
                        targetNode.Add(rasteredForm.Save(schema, new YElement("n0")));
                    }
                    if (startDataForRasterizeSource != default)
                    {
                        targetNode.SetAttributeValue("s6", startDataForRasterizeSource); // enum, default value should not be saved, for compatibility reasons
                    }
                    // The version attribute goes in last, and Load dispatches on it to the version
                    // 6 reader.
                    targetNode.SetAttributeValue("v", 6);
                    break;
                default:
                    {
                        if (schema[StorageDataIdentifier.dataset089] == -1)
                        {
                            return null;
                        }
                        else
                        {
                            throw new VersionNotFoundException(GetType().FullName + ": " + schema[StorageDataIdentifier.dataset089]);
                        }
                    }
            }
            return targetNode;
        }

        /// <summary> Load Xml contents. </summary>
        public bool Load(YElement node)
        {
            // Returns false only when the version attribute yields -1, after reporting a wrong
            // node. An unsupported version is reported but still returns true, with the fields
            // untouched and Init not called. Versions 1 to 6 all read the anchor attributes and
            // the optional n0 child, then call Init.
            switch (node.VersionAttribute())
            {
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                // Version 1 reads the key, the anchor and the fade-out flag, skips s4, and
                // converts the loaded form's symbol ids. When the file holds no form, it falls
                // back to a clone from SingleShapeData.FormConverterDictionary. The form is stored
                // in the field directly, so its usage information is not added as a child here.
                case 1:
                    for (XmlKind xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != XmlKind.Invalid; xmlKind = node.AttribIteratorXmlKindNext())
                    {
                        switch (xmlKind)
                        {
                            case XmlKind.__Version:
                            case XmlKind.s4:
                                break;
                            case XmlKind.s0:
                                // An unreadable key is reported, and the SingleShapeKey set
                                // earlier is kept.
                                if (!node.AttribIteratorValue(out string str) || !Key16.TryParse(str, out Key16 key))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    break;
                                }
                                SingleShapeKey = key;
                                break;
                            case XmlKind.s1:
                                if (!node.AttribIteratorValue(out int intValue))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    break;
                                }
                                // When the lookup yields null, the anchor falls back to the last
                                // column here, and to the last row for s2. The constructors fall
                                // back to the middle needle and row 0 instead.
                                ColumnOfAnchor = singlePattern.DesignState.GetColumnByIndex(intValue) ?? singlePattern.DesignState.Columns.Last();
                                break;
                            case XmlKind.s2:
                                if (!node.AttribIteratorValue(out int value))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    break;
                                }
                                RowOfAnchor = singlePattern.DesignState.GetRowByIndex(value) ?? singlePattern.DesignState.Rows.Last();
                                break;
                            case XmlKind.s3:
                                if (node.AttribIteratorValue(out bool fadeOutValue))
                                {
                                    // The flag is not kept in this object but mapped onto the
                                    // pattern configuration: true gives CuttedAllFadeOut and false
                                    // gives NoFadeout.
                                    SinglePattern.Configuration.CuttedModuleFadeout = fadeOutValue ? Config.CuttedModuleFadeoutKind.CuttedAllFadeOut : Config.CuttedModuleFadeoutKind.NoFadeout;
                                }
                                else
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                                break;
                        } /* switch ( xmlKind ) */
                    }

                    for (XmlKind xmlKind = node.ElementIteratorXmlKindFirst(out YElement element1);
                        xmlKind != XmlKind.Invalid; xmlKind = node.ElementIteratorXmlKindNext(element1))
                    {
                        switch (xmlKind)
                        {
                            case XmlKind.n0:
                                // A fresh element is created from the project's collection for
                                // each n0 child. A failed load is reported and leaves the current
                                // form in place, and a later n0 child replaces an earlier one.
                                PatternElementData newForm = singlePattern.PatternProject.PatternElementCollection.CreatePatternElement();
                                if (!newForm.Load(element1))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, element1.Name.LocalName, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    rasteredForm = newForm;

                                    // old file version contain symbol ids that are not used (38 and 39) for patterns
                                    ConvertFormForSymbolIdsAndNeedleActionCorrectness();
                                }
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, element1.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                        } /* switch ( xmlKind ) */
                    }

                    // Looks up a converter drawing by the shape key paired with false. The
                    // watermark is copied explicitly after PhxClone.
                    if (this.rasteredForm == null && SingleShapeData.FormConverterDictionary.TryGetValue((SingleShapeKey, false /* singlePattern.KnittingTechnology == KnittingTechnology.Circular: other version, no such member here */), out var shapeDrawing))
                    {
                        this.rasteredForm = (PatternElementData)shapeDrawing.PhxClone();
                        this.rasteredForm.StateData.Watermark = shapeDrawing.StateData.Watermark;
                    }

                    // Version 1 files carry no source, so it is reset to FabricPiece before Init
                    // selects start data from it.
                    startDataForRasterizeSource = StartDataSource.FabricPiece;

                    Init();
                    break;
                // Version 2 reads like version 1 and also skips s5, but has no converter fallback
                // when no form is present.
                case 2:
                    for (XmlKind xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != XmlKind.Invalid; xmlKind = node.AttribIteratorXmlKindNext())
                    {
                        switch (xmlKind)
                        {
                            case XmlKind.__Version:
                            case XmlKind.s4:
                            case XmlKind.s5:
                                break;
                            case XmlKind.s0:
                                if (!node.AttribIteratorValue(out string str) || !Key16.TryParse(str, out Key16 key))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    break;
                                }
                                SingleShapeKey = key;
                                break;
                            case XmlKind.s1:
                                if (!node.AttribIteratorValue(out int intValue))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    break;
                                }
                                ColumnOfAnchor = singlePattern.DesignState.GetColumnByIndex(intValue) ?? singlePattern.DesignState.Columns.Last();
                                break;
                            case XmlKind.s2:
                                if (!node.AttribIteratorValue(out int value))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    break;
                                }
                                RowOfAnchor = singlePattern.DesignState.GetRowByIndex(value) ?? singlePattern.DesignState.Rows.Last();
                                break;
                            case XmlKind.s3:
                                if (node.AttribIteratorValue(out bool fadeOutValue))
                                {
                                    SinglePattern.Configuration.CuttedModuleFadeout = fadeOutValue ? Config.CuttedModuleFadeoutKind.CuttedAllFadeOut : Config.CuttedModuleFadeoutKind.NoFadeout;
                                }
                                else
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                                break;
                        } /* switch ( xmlKind ) */
                    }

                    for (XmlKind xmlKind = node.ElementIteratorXmlKindFirst(out YElement element1);
                        xmlKind != XmlKind.Invalid; xmlKind = node.ElementIteratorXmlKindNext(element1))
                    {
                        switch (xmlKind)
                        {
                            case XmlKind.n0:
                                PatternElementData newForm = singlePattern.PatternProject.PatternElementCollection.CreatePatternElement();
                                if (!newForm.Load(element1))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, element1.Name.LocalName, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    rasteredForm = newForm;

                                    // old file version contain symbol ids that are not used (38 and 39) for patterns
                                    ConvertFormForSymbolIdsAndNeedleActionCorrectness();
                                }
                                if (rasteredForm != null && false /* singlePattern.KnittingTechnology == KnittingTechnology.Circular: other version, no such member here */ && (SingleShape.TableItemFabricPiece.StartData.UseDoubling || SingleShape.TableItemFabricPiece.StartData.UseInverseDoubling))
                                {
                                    rasteredForm = null; // recreate it on lazy load, since we have doubling
                                }
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, element1.Name.LocalName,
                                    FileReport.WarningType.ValueIgnored);
                                break;
                        } /* switch ( xmlKind ) */
                    }

                    startDataForRasterizeSource = StartDataSource.FabricPiece;

                    Init();
                    break;
                // Version 3 reads the same attributes as version 2, converts the loaded form the
                // same way, and forces the FabricPiece source.
                case 3:
                    for (XmlKind xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != XmlKind.Invalid; xmlKind = node.AttribIteratorXmlKindNext())
                    {
                        switch (xmlKind)
                        {
                            case XmlKind.__Version:
                            case XmlKind.s4:
                            case XmlKind.s5:
                                break;
                            case XmlKind.s0:
                                if (!node.AttribIteratorValue(out string str) || !Key16.TryParse(str, out Key16 key))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    break;
                                }
                                SingleShapeKey = key;
                                break;
                            case XmlKind.s1:
                                if (!node.AttribIteratorValue(out int intValue))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    break;
                                }
                                ColumnOfAnchor = singlePattern.DesignState.GetColumnByIndex(intValue) ?? singlePattern.DesignState.Columns.Last();
                                break;
                            case XmlKind.s2:
                                if (!node.AttribIteratorValue(out int value))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    break;
                                }
                                RowOfAnchor = singlePattern.DesignState.GetRowByIndex(value) ?? singlePattern.DesignState.Rows.Last();
                                break;
                            case XmlKind.s3:
                                if (node.AttribIteratorValue(out bool fadeOutValue))
                                {
                                    SinglePattern.Configuration.CuttedModuleFadeout = fadeOutValue ? Config.CuttedModuleFadeoutKind.CuttedAllFadeOut : Config.CuttedModuleFadeoutKind.NoFadeout;
                                }
                                else
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                                break;
                        } /* switch ( xmlKind ) */
                    }

                    for (XmlKind xmlKind = node.ElementIteratorXmlKindFirst(out YElement element1);
                        xmlKind != XmlKind.Invalid; xmlKind = node.ElementIteratorXmlKindNext(element1))
                    {
                        switch (xmlKind)
                        {
                            case XmlKind.n0:
                                PatternElementData newForm = singlePattern.PatternProject.PatternElementCollection.CreatePatternElement();
                                if (!newForm.Load(element1))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, element1.Name.LocalName, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    rasteredForm = newForm;

                                    // old file version contain symbol ids that are not used (38 and 39) for patterns
                                    ConvertFormForSymbolIdsAndNeedleActionCorrectness();
                                }
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, element1.Name.LocalName,
                                    FileReport.WarningType.ValueIgnored);
                                break;
                        } /* switch ( xmlKind ) */
                    }

                    startDataForRasterizeSource = StartDataSource.FabricPiece;

                    Init();
                    break;
                // From version 4 on, the loaded form is no longer converted for symbol ids.
                // Instead its usage information is added as a child of the pattern's, as
                // SetRasteredForm does. The source is still forced to FabricPiece.
                case 4:
                    for (XmlKind xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != XmlKind.Invalid; xmlKind = node.AttribIteratorXmlKindNext())
                    {
                        switch (xmlKind)
                        {
                            case XmlKind.__Version:
                            case XmlKind.s4:
                            case XmlKind.s5:
                                break;
                            case XmlKind.s0:
                                if (!node.AttribIteratorValue(out string str) || !Key16.TryParse(str, out Key16 key))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    break;
                                }
                                SingleShapeKey = key;
                                break;
                            case XmlKind.s1:
                                if (!node.AttribIteratorValue(out int intValue))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    break;
                                }
                                ColumnOfAnchor = singlePattern.DesignState.GetColumnByIndex(intValue) ?? singlePattern.DesignState.Columns.Last();
                                break;
                            case XmlKind.s2:
                                if (!node.AttribIteratorValue(out int value))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    break;
                                }
                                RowOfAnchor = singlePattern.DesignState.GetRowByIndex(value) ?? singlePattern.DesignState.Rows.Last();
                                break;
                            case XmlKind.s3:
                                if (node.AttribIteratorValue(out bool fadeOutValue))
                                {
                                    SinglePattern.Configuration.CuttedModuleFadeout = fadeOutValue ? Config.CuttedModuleFadeoutKind.CuttedAllFadeOut : Config.CuttedModuleFadeoutKind.NoFadeout;
                                }
                                else
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                                break;
                        } /* switch ( xmlKind ) */
                    }

                    for (XmlKind xmlKind = node.ElementIteratorXmlKindFirst(out YElement element1);
                        xmlKind != XmlKind.Invalid; xmlKind = node.ElementIteratorXmlKindNext(element1))
                    {
                        switch (xmlKind)
                        {
                            case XmlKind.n0:
                                PatternElementData newForm = singlePattern.PatternProject.PatternElementCollection.CreatePatternElement();
                                if (!newForm.Load(element1))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, element1.Name.LocalName, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    rasteredForm = newForm;
                                    singlePattern.UsedInformation.AddChild(newForm.UsedInformation);
                                }
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, element1.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                        } /* switch ( xmlKind ) */
                    }

                    startDataForRasterizeSource = StartDataSource.FabricPiece;

                    Init();
                    break;
                // Version 5 no longer skips s4 and s5, so they now draw a value-ignored warning,
                // and it adds s6 for the source. Without s6 the source keeps its current value.
                case 5:
                    for (XmlKind xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != XmlKind.Invalid; xmlKind = node.AttribIteratorXmlKindNext())
                    {
                        switch (xmlKind)
                        {
                            case XmlKind.__Version:
                                break;
                            case XmlKind.s0:
                                if (!node.AttribIteratorValue(out string str) || !Key16.TryParse(str, out Key16 key))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    break;
                                }
                                SingleShapeKey = key;
                                break;
                            case XmlKind.s1:
                                if (!node.AttribIteratorValue(out int intValue))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    break;
                                }
                                ColumnOfAnchor = singlePattern.DesignState.GetColumnByIndex(intValue) ?? singlePattern.DesignState.Columns.Last();
                                break;
                            case XmlKind.s2:
                                if (!node.AttribIteratorValue(out int value))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    break;
                                }
                                RowOfAnchor = singlePattern.DesignState.GetRowByIndex(value) ?? singlePattern.DesignState.Rows.Last();
                                break;
                            case XmlKind.s3:
                                if (node.AttribIteratorValue(out bool someValue))
                                {
                                    SinglePattern.Configuration.CuttedModuleFadeout = someValue ? Config.CuttedModuleFadeoutKind.CuttedAllFadeOut : Config.CuttedModuleFadeoutKind.NoFadeout;
                                }
                                else
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.s6:
                                // Enum.TryParse writes into the field directly. On failure it sets
                                // the field to the enum's default value before the error is
                                // reported.
                                if (!node.AttribIteratorValue(out string str2) || !Enum.TryParse(str2, out startDataForRasterizeSource))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    break;
                                }
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                                break;
                        } /* switch ( xmlKind ) */
                    }

                    for (XmlKind xmlKind = node.ElementIteratorXmlKindFirst(out YElement element1);
                        xmlKind != XmlKind.Invalid; xmlKind = node.ElementIteratorXmlKindNext(element1))
                    {
                        switch (xmlKind)
                        {
                            case XmlKind.n0:
                                PatternElementData newForm = singlePattern.PatternProject.PatternElementCollection.CreatePatternElement();
                                if (!newForm.Load(element1))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, element1.Name.LocalName, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    rasteredForm = newForm;
                                    singlePattern.UsedInformation.AddChild(newForm.UsedInformation);
                                }
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, element1.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                        } /* switch ( xmlKind ) */
                    }

                    // Unlike versions 1 to 4, the source is not reset here, so Init uses the value
                    // read from s6.
                    Init();
                    break;
                // Version 6 matches version 5 but drops the fade-out attribute s3, which is now
                // reported as ignored. This is the layout Save writes.
                case 6:
                    for (XmlKind xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != XmlKind.Invalid; xmlKind = node.AttribIteratorXmlKindNext())
                    {
                        switch (xmlKind)
                        {
                            case XmlKind.__Version:
                                break;
                            case XmlKind.s0:
                                if (!node.AttribIteratorValue(out string str) || !Key16.TryParse(str, out Key16 key))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    break;
                                }
                                SingleShapeKey = key;
                                break;
                            case XmlKind.s1:
                                if (!node.AttribIteratorValue(out int intValue))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    break;
                                }
                                ColumnOfAnchor = singlePattern.DesignState.GetColumnByIndex(intValue) ?? singlePattern.DesignState.Columns.Last();
                                break;
                            case XmlKind.s2:
                                if (!node.AttribIteratorValue(out int value))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    break;
                                }
                                RowOfAnchor = singlePattern.DesignState.GetRowByIndex(value) ?? singlePattern.DesignState.Rows.Last();
                                break;
                            case XmlKind.s6:
                                if (!node.AttribIteratorValue(out string str2) || !Enum.TryParse(str2, out startDataForRasterizeSource))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    break;
                                }
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                                break;
                        } /* switch ( xmlKind ) */
                    }

                    for (XmlKind xmlKind = node.ElementIteratorXmlKindFirst(out YElement element1);
                        xmlKind != XmlKind.Invalid; xmlKind = node.ElementIteratorXmlKindNext(element1))
                    {
                        switch (xmlKind)
                        {
                            case XmlKind.n0:
                                PatternElementData newForm = singlePattern.PatternProject.PatternElementCollection.CreatePatternElement();
                                if (!newForm.Load(element1))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, element1.Name.LocalName, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    rasteredForm = newForm;
                                    singlePattern.UsedInformation.AddChild(newForm.UsedInformation);
                                }
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, element1.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                        } /* switch ( xmlKind ) */
                    }

                    Init();
                    break;
                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                    break;
            } /* switch ( xmlVersion ) */

            return true;
        }

        /// <summary>
        /// The patternedForm on load may be a previous form version, due to formReference -- maybe an older version,
        /// e.g. in designShape of an old series.
        /// Since, an old pattern may not be able to node.Load() correctly.
        /// </summary>
        private void ConvertFormForSymbolIdsAndNeedleActionCorrectness()
        {
            // unused symbol ids are converted to id 'no pattern'
            foreach (RowData row in rasteredForm!.StateData.Rows)
            {
                // Rows whose symbol id data is still in its default state are skipped without
                // touching their needle actions.
                if (!row.IsDefault(NeedleDataKind.KeKey))
                {
                    // Unused symbol ids are 38 and 39; every needle holding one gets both front
                    // and rear action reset, so a row without any such id keeps its actions and
                    // is not rewritten.
                    row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).TryGetInternalBuffer(out var symbolIds);
                    // Writable buffers are taken for both sides, and the loop indexes them with
                    // the symbol buffer's positions, so all three per-needle buffers are expected
                    // to be the same length.
                    var needleActionFront = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                    var needleActionRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                    for (int nIndex = 0; nIndex < symbolIds.Length; ++nIndex)
                    {
                        if (symbolIds[nIndex].Key == 38 || symbolIds[nIndex].Key == 39)
                        {
                            // unused symbols become patternedNot
                            needleActionFront[nIndex] = NeedleActionId.Not;
                            needleActionRear[nIndex] = NeedleActionId.Not;
                        }
                    }
                    // Each side is written back only when the loop changed it, so front and rear
                    // are stored independently of each other.
                    if (needleActionFront.IsModified)
                    {
                        row.Set(NeedleDataKind.NeedleActionFront, needleActionFront);
                    }
                    if (needleActionRear.IsModified)
                    {
                        row.Set(NeedleDataKind.NeedleActionRear, needleActionRear);
                    }
                }
            }
        }

        #endregion Methods

        //----------------------------------------------------------------------
        #region Methods for PipCalculationSun32Prepare

        /// <summary>
        /// Use only for transient (feedback form while drag-and-drop of design shape into  pattern element in StainlessGraph.xaml.ModuleDrawingArea.IsMouseOver())
        /// or iterative (feedback form while mouse + shift drag of design) moves.
        /// The form is not saved to file.
        /// The changes design window dirty flag on first touch only.
        /// The file can be modified by undo-/redo-/localize-commands in transient state.
        /// Use null to exit transient state regularily.
        /// </summary>
        internal void SetTemporaryForm([CanBeNull] PatternElementData? newForm)
        {
            // Only the field changes: no usage information, no invalidation, no modification flag
            // and no Changed event. While it is non-null it hides rasteredForm in both
            // RasteredForm getters and in LeftBottomFormLocation and MiddleOfBaseRow. Passing null
            // shows the persistent form again.
            temporaryForm = newForm;
        }

        #endregion Methods for PipCalculationSun32Prepare
    }
}
