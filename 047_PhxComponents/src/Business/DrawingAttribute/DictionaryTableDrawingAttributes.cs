/*
 * Keeps the drawing attributes currently chosen, one value per DrawingAttributeKind, and decides
 * which kinds may stay active together. Every change goes through Add, AddAdditive, Toggle,
 * Remove, Clear or the indexer. Each of these raises PreviewChange before touching the store,
 * prunes incompatible kinds through RemoveIncompatibleItems, and keeps a subscription to the
 * owning table of each stored table item reference. It then recomputes the HasSimpleNeedleData,
 * HasComplexNeedleData and HasControlData flags and raises Changed. The exclusion lists built in
 * the constructor drive the additive pruning path, while a plain Add without Ctrl held drops
 * nearly every other kind. TryGetValue with a ControlDataKind turns stored table item references
 * into control data objects, the Get...Kind switches translate between drawing attribute, control
 * data, needle data and table kinds, and an entry is dropped when the table item it references is
 * removed from its table.
 */
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Phx.Components.Business.DrawingAttribute
{
    using Phx.Extensions;
    // IDrawingAttribute.DrawingAttributeKind: the kinds stand in Phx.Components.Business (DrawingAttributeKind.cs).
    using IDrawingAttribute = Phx.Components.Business;

    /// <summary>
    /// A dictionary-like wrapper over the active attributes. Reads pass straight to the inner
    /// dictionary. Writes through Add, the indexer, Toggle, Remove and Clear raise events and apply
    /// the compatibility rules. The KeyValuePair forms of Add, Contains and Remove throw
    /// NotSupportedException instead of working on the store.
    /// </summary>
    internal class DictionaryTableDrawingAttributes : ViewModelBase, IDictionaryTableDrawingAttributes
    {
        /// <summary>
        /// The backing store. Values differ in runtime type: single table item references, lists of
        /// references (cycles, Sintral prints, row range marks), IDrawingAttribute... models, or
        /// null. TryGetValue with a ControlDataKind, AttachEvents and the table removal handler all
        /// branch on these runtime types rather than on the key.
        /// </summary>
        private readonly Dictionary<IDrawingAttribute.DrawingAttributeKind, object> activeTableDrawingAttributes = new Dictionary<IDrawingAttribute.DrawingAttributeKind, object>();
        /// <summary>
        /// Raised after a key was added, replaced or removed, always after the flags were
        /// recomputed, so handlers read the final state. It is also raised for ShapeAttribute when
        /// stored shape flags are rewritten, and on demand by FireChangedEvent.
        /// </summary>
        private readonly WeakEvent changedEvent = new WeakEvent();
        /// <summary>
        /// Kinds removed in the additive path when any control data kind is added, and, with some
        /// entries spared, when a stitch length kind is added. They are the knitting and pattern
        /// elements, needle range marks, Jacquard, the global entries, and the delete and
        /// transparency kinds.
        /// </summary>
        private readonly List<IDrawingAttribute.DrawingAttributeKind> excludedAttributesInControlData = new List<IDrawingAttribute.DrawingAttributeKind>();
        /// <summary>
        /// Kinds removed in the additive path when Color or NeedleRangeMarks is added: row
        /// numbering, row uid, Sintral row number, Jacquard number, global needle data, Jacquard
        /// table item, global delete and needle data transparency. It is also the starting copy for
        /// the needle action, symbol and knitting element lists.
        /// </summary>
        private readonly List<IDrawingAttribute.DrawingAttributeKind> excludedAttributesInNeedleData = new List<IDrawingAttribute.DrawingAttributeKind>();
        /// <summary>
        /// Filled in the constructor from the needle data list, every kind of
        /// excludedControlDataAttributesWithKe, and the other needle-level element kinds. Adding a
        /// knitting element additively therefore clears control data but leaves Color and
        /// ShapeAttribute in place, because neither is listed.
        /// </summary>
        private readonly List<IDrawingAttribute.DrawingAttributeKind> excludedAttributesWithKe;
        /// <summary>
        /// Filled in the constructor from the needle data list plus knitting element, pattern
        /// element, symbol, Jacquard table item and transparency. Color is not listed, so the
        /// NeedleActions case handles colour separately through the transfer rule.
        /// </summary>
        private readonly List<IDrawingAttribute.DrawingAttributeKind> excludedAttributesWithNeedleAction;
        /// <summary>
        /// Filled in the constructor as a copy of the finished knitting element list with
        /// PatternElement swapped for KnittingElement, so a pattern element excludes the same
        /// control data kinds as a knitting element.
        /// </summary>
        private readonly List<IDrawingAttribute.DrawingAttributeKind> excludedAttributesWithPe;
        /// <summary>
        /// Short list used when a shape attribute is added additively. It keeps colours, needle
        /// actions and elements, and drops only symbol, global needle data, Jacquard table item,
        /// global delete, transparency and WarpRotation.
        /// </summary>
        private readonly List<IDrawingAttribute.DrawingAttributeKind> excludedAttributesWithShapeAttribute = new List<IDrawingAttribute.DrawingAttributeKind>();
        /// <summary>
        /// Filled in the constructor from the needle data list plus the element kinds, needle
        /// actions, shape attribute and the global and delete kinds. Adding a symbol additively
        /// therefore leaves Color as the only needle-level companion among these.
        /// </summary>
        private readonly List<IDrawingAttribute.DrawingAttributeKind> excludedAttributesWithSymbolId;
        /// <summary>
        /// Control data kinds that a knitting element excludes. It is read in one place only: it is
        /// appended to excludedAttributesWithKe, and through that copy it also reaches
        /// excludedAttributesWithPe.
        /// </summary>
        private readonly List<IDrawingAttribute.DrawingAttributeKind> excludedControlDataAttributesWithKe = new List<IDrawingAttribute.DrawingAttributeKind>();
        /// <summary>
        /// Raised before a change, while the old values are still stored. Add, AddAdditive and
        /// Remove pass the affected kind. Clear raises it once with DrawingAttributeKind.None
        /// instead of once per key.
        /// </summary>
        private readonly WeakEvent previewChangeEvent = new WeakEvent();
        /// <summary>
        /// Backing field of TableSpecificDrawingAttribute. It changes only through the property
        /// setter, which also empties the store.
        /// </summary>
        private TableSpecificDrawingAttribute tableSpecificDrawingAttribute;

        /// <summary>
        /// Fills the exclusion lists, and the order of the statements matters. The derived lists
        /// are copied from excludedAttributesInNeedleData and excludedAttributesWithKe with the
        /// List copy constructor, which takes only the elements present at that moment. An entry
        /// must therefore be in a source list before that list is copied. excludedAttributesWithPe
        /// is copied after the knitting element block is complete, so it holds every kind in
        /// excludedAttributesWithKe.
        /// </summary>
        public DictionaryTableDrawingAttributes()
        {
            // Each kind added from here on is removed whenever a control data kind is added
            // additively (first case of the switch in RemoveIncompatibleItems). The stitch length
            // cases reuse the same list with some kinds spared.
            this.excludedAttributesInControlData.Add(IDrawingAttribute.DrawingAttributeKind.KnittingElement);
            this.excludedAttributesInControlData.Add(IDrawingAttribute.DrawingAttributeKind.PatternElement);
            this.excludedAttributesInControlData.Add(IDrawingAttribute.DrawingAttributeKind.NeedleRangeMarks);
            this.excludedAttributesInControlData.Add(IDrawingAttribute.DrawingAttributeKind.Jacquard);
            this.excludedAttributesInControlData.Add(IDrawingAttribute.DrawingAttributeKind.GlobalControlData);
            this.excludedAttributesInControlData.Add(IDrawingAttribute.DrawingAttributeKind.JacquardTableItem);
            this.excludedAttributesInControlData.Add(IDrawingAttribute.DrawingAttributeKind.GlobalDelete);
            this.excludedAttributesInControlData.Add(IDrawingAttribute.DrawingAttributeKind.GlobalDeleteFinishingLayer);
            this.excludedAttributesInControlData.Add(IDrawingAttribute.DrawingAttributeKind.PendingFormTransparency);
            this.excludedAttributesInControlData.Add(IDrawingAttribute.DrawingAttributeKind.NdTransparency);
            // Needle data exclusions. None of them is a needle-level element, so an additive Color
            // keeps knitting elements, pattern elements, needle actions and symbols.
            this.excludedAttributesInNeedleData.Add(IDrawingAttribute.DrawingAttributeKind.JacquardNumber);
            this.excludedAttributesInNeedleData.Add(IDrawingAttribute.DrawingAttributeKind.RowNumber);
            this.excludedAttributesInNeedleData.Add(IDrawingAttribute.DrawingAttributeKind.RowNumberVisual);
            this.excludedAttributesInNeedleData.Add(IDrawingAttribute.DrawingAttributeKind.RowUid);
            this.excludedAttributesInNeedleData.Add(IDrawingAttribute.DrawingAttributeKind.SintralRowNo);
            this.excludedAttributesInNeedleData.Add(IDrawingAttribute.DrawingAttributeKind.GlobalNeedleData);
            this.excludedAttributesInNeedleData.Add(IDrawingAttribute.DrawingAttributeKind.JacquardTableItem);
            this.excludedAttributesInNeedleData.Add(IDrawingAttribute.DrawingAttributeKind.GlobalDelete);
            this.excludedAttributesInControlData.Add(IDrawingAttribute.DrawingAttributeKind.GlobalDeleteFinishingLayer);
            this.excludedAttributesInControlData.Add(IDrawingAttribute.DrawingAttributeKind.PendingFormTransparency);
            this.excludedAttributesInNeedleData.Add(IDrawingAttribute.DrawingAttributeKind.NdTransparency);
            // These control data kinds take effect only through AddRange into the knitting element
            // list below; on its own this list drives no removal.
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.CarriageDirection);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.CarriageSpeed);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.CollectionChamberMonitoring);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.CollectionClamp);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.Comb);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.Cycle);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.ColumnCycle);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.HoldDownFront);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.HoldDownRear);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.IntarsiaBinding);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.JacquardNumber);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.KnittingInRacking);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.KnittingOut);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.KnittingSystem);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.KwLayer);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.KwNarrowingSequence);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.KwStructureTransferSequence);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.LockRearrangeRow);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.MA);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.MachineSlow);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.MachineStop);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.PresserFootW);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.PresserFootE);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.PresserFootS);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.PresserFootCorrection);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.RackingAdditionalFrontValue);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.RackingAdditionalRearValue);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.RackingCorrection);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.RackingRearType);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.RackingRearValue);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.ReclaimingFront);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.ReclaimingRear);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.RowNumber);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.RowNumberVisual);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.RowUid);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.SintralFunction);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.SintralPrint);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.RowRangeMark);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.Stroke);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.TakeDownAuxiliary);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.TakeDownFabricSensor);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.TakeDownMain);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.TakeDownMainOpen);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.TransferCastingOffCombine);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.TransferMultiSystem);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.TransferSeparateKw);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.TransferSurrounding);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.Yci);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.Ycli);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.Ycs);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.Ydi);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.Ypi);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.YcPreset);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.SintralRowNo);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.CheckAreaYcOffset);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.GlobalControlData);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.JacquardTableItem);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.SystemFunction);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.LockBorderFixation);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.NdTransparency);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.WarpCamElementFront);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.WarpCamElementRear);
            this.excludedControlDataAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.NeedleBedDistance);
            // Copies the needle data list as it stands now, then adds the element kinds that clash
            // with needle actions.
            this.excludedAttributesWithNeedleAction = new List<IDrawingAttribute.DrawingAttributeKind>(this.excludedAttributesInNeedleData);
            this.excludedAttributesWithNeedleAction.Remove(IDrawingAttribute.DrawingAttributeKind.NeedleActions);
            this.excludedAttributesWithNeedleAction.Add(IDrawingAttribute.DrawingAttributeKind.KnittingElement);
            this.excludedAttributesWithNeedleAction.Add(IDrawingAttribute.DrawingAttributeKind.PatternElement);
            this.excludedAttributesWithNeedleAction.Add(IDrawingAttribute.DrawingAttributeKind.SymbolId);
            this.excludedAttributesWithNeedleAction.Add(IDrawingAttribute.DrawingAttributeKind.JacquardTableItem);
            this.excludedAttributesWithNeedleAction.Add(IDrawingAttribute.DrawingAttributeKind.NdTransparency);
            // Copies the needle data list and adds the element, needle action, shape and global
            // kinds. An additive symbol therefore replaces whatever element or action was chosen.
            this.excludedAttributesWithSymbolId = new List<IDrawingAttribute.DrawingAttributeKind>(this.excludedAttributesInNeedleData);
            this.excludedAttributesWithSymbolId.Remove(IDrawingAttribute.DrawingAttributeKind.SymbolId);
            this.excludedAttributesWithSymbolId.Add(IDrawingAttribute.DrawingAttributeKind.KnittingElement);
            this.excludedAttributesWithSymbolId.Add(IDrawingAttribute.DrawingAttributeKind.PatternElement);
            this.excludedAttributesWithSymbolId.Add(IDrawingAttribute.DrawingAttributeKind.NeedleActions);
            this.excludedAttributesWithSymbolId.Add(IDrawingAttribute.DrawingAttributeKind.ShapeAttribute);
            this.excludedAttributesWithSymbolId.Add(IDrawingAttribute.DrawingAttributeKind.GlobalNeedleData);
            this.excludedAttributesWithSymbolId.Add(IDrawingAttribute.DrawingAttributeKind.JacquardTableItem);
            this.excludedAttributesWithSymbolId.Add(IDrawingAttribute.DrawingAttributeKind.GlobalDelete);
            this.excludedAttributesInControlData.Add(IDrawingAttribute.DrawingAttributeKind.GlobalDeleteFinishingLayer);
            this.excludedAttributesInControlData.Add(IDrawingAttribute.DrawingAttributeKind.PendingFormTransparency);
            this.excludedAttributesWithSymbolId.Add(IDrawingAttribute.DrawingAttributeKind.NdTransparency);
            // Built last among the copies of the needle data list, because
            // excludedAttributesWithPe is derived from it right after.
            this.excludedAttributesWithKe = new List<IDrawingAttribute.DrawingAttributeKind>(this.excludedAttributesInNeedleData);
            this.excludedAttributesWithKe.Remove(IDrawingAttribute.DrawingAttributeKind.KnittingElement);
            // AddRange appends every control data kind at once, so a knitting element added
            // additively clears all the control data kinds listed above.
            this.excludedAttributesWithKe.AddRange(this.excludedControlDataAttributesWithKe);
            this.excludedAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.NeedleActions);
            this.excludedAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.PatternElement);
            this.excludedAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.SymbolId);
            this.excludedAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.NeedleRangeMarks);
            this.excludedAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.GlobalNeedleData);
            this.excludedAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.JacquardTableItem);
            this.excludedAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.GlobalDelete);
            this.excludedAttributesInControlData.Add(IDrawingAttribute.DrawingAttributeKind.GlobalDeleteFinishingLayer);
            this.excludedAttributesInControlData.Add(IDrawingAttribute.DrawingAttributeKind.PendingFormTransparency);
            this.excludedAttributesWithKe.Add(IDrawingAttribute.DrawingAttributeKind.NdTransparency);
            // Starts from the finished knitting element list and takes out PatternElement, so a
            // pattern element never removes itself. Kinds already in the copy, such as
            // NeedleActions, are added again. A second Remove of an absent key returns false and
            // raises nothing, so listing a kind twice changes no outcome.
            this.excludedAttributesWithPe = new List<IDrawingAttribute.DrawingAttributeKind>(this.excludedAttributesWithKe);
            this.excludedAttributesWithPe.Remove(IDrawingAttribute.DrawingAttributeKind.PatternElement);
            this.excludedAttributesWithPe.Add(IDrawingAttribute.DrawingAttributeKind.KnittingElement);
            this.excludedAttributesWithPe.Add(IDrawingAttribute.DrawingAttributeKind.NeedleActions);
            this.excludedAttributesWithPe.Add(IDrawingAttribute.DrawingAttributeKind.SymbolId);
            this.excludedAttributesWithPe.Add(IDrawingAttribute.DrawingAttributeKind.NeedleRangeMarks);
            this.excludedAttributesWithPe.Add(IDrawingAttribute.DrawingAttributeKind.GlobalNeedleData);
            this.excludedAttributesWithPe.Add(IDrawingAttribute.DrawingAttributeKind.GlobalDelete);
            this.excludedAttributesInControlData.Add(IDrawingAttribute.DrawingAttributeKind.GlobalDeleteFinishingLayer);
            this.excludedAttributesInControlData.Add(IDrawingAttribute.DrawingAttributeKind.PendingFormTransparency);
            this.excludedAttributesWithPe.Add(IDrawingAttribute.DrawingAttributeKind.JacquardTableItem);
            this.excludedAttributesWithPe.Add(IDrawingAttribute.DrawingAttributeKind.NdTransparency);
            // Only these six kinds give way to a shape attribute. The ShapeAttribute case
            // additionally handles InsideOutsideForm by looking at the value.
            this.excludedAttributesWithShapeAttribute.Add(IDrawingAttribute.DrawingAttributeKind.SymbolId);
            this.excludedAttributesWithShapeAttribute.Add(IDrawingAttribute.DrawingAttributeKind.GlobalNeedleData);
            this.excludedAttributesWithShapeAttribute.Add(IDrawingAttribute.DrawingAttributeKind.JacquardTableItem);
            this.excludedAttributesWithShapeAttribute.Add(IDrawingAttribute.DrawingAttributeKind.GlobalDelete);
            this.excludedAttributesWithShapeAttribute.Add(IDrawingAttribute.DrawingAttributeKind.NdTransparency);
            this.excludedAttributesInControlData.Add(IDrawingAttribute.DrawingAttributeKind.GlobalDeleteFinishingLayer);
            this.excludedAttributesInControlData.Add(IDrawingAttribute.DrawingAttributeKind.PendingFormTransparency);
            this.excludedAttributesWithShapeAttribute.Add(IDrawingAttribute.DrawingAttributeKind.WarpRotation);
        }

        /// <summary>
        /// Subscriptions are kept by the previewChangeEvent instance; add and remove only forward
        /// the handler to it.
        /// </summary>
        public event EventHandler<EventArgs<IDrawingAttribute.DrawingAttributeKind>> PreviewChange
        {
            add => this.previewChangeEvent.Add(value);
            remove => this.previewChangeEvent.Remove(value);
        }

        /// <summary>
        /// Subscriptions are kept by the changedEvent instance. Handlers receive the affected kind,
        /// or each formerly stored kind in turn after Clear.
        /// </summary>
        public event EventHandler<EventArgs<IDrawingAttribute.DrawingAttributeKind>> Changed
        {
            add => this.changedEvent.Add(value);
            remove => this.changedEvent.Remove(value);
        }

        /// <summary>
        /// Inserts or replaces the value for key in a fixed order. First PreviewChange for key,
        /// then pruning of incompatible kinds, where each removal raises its own PreviewChange and
        /// Changed. Then the table subscription of a replaced value is detached, the value is
        /// stored and attached to its table, the flags are recomputed, and Changed for key is
        /// raised last.
        /// </summary>
        public void Add(IDrawingAttribute.DrawingAttributeKind key, object value)
        {
            this.previewChangeEvent.FireEvent(this, new EventArgs<IDrawingAttribute.DrawingAttributeKind>(key));
            // Passing false selects the exclusive mode, unless a Ctrl key is held at this moment;
            // in that case the per-kind exclusion lists are used instead.
            this.RemoveIncompatibleItems(key, value, false);

            if (this.activeTableDrawingAttributes.ContainsKey(key))
            {
                // Unsubscribes the previous value before it is overwritten. Otherwise its table's
                // event would keep pointing at this object, and a later removal in that table
                // would still reach the removal handler.
                this.DetachEvents(this.activeTableDrawingAttributes[key]);
            }

            // The inner indexer inserts or overwrites, so a repeated key raises no duplicate-key
            // exception. A null value is stored like any other.
            this.activeTableDrawingAttributes[key] = value;
            // Subscribes only when value is a single table item reference that has a table.
            this.AttachEvents(value);
            // Flags are refreshed before Changed, so handlers that read HasControlData or the
            // needle data flags see the new state.
            this.UpdateFlags();
            // Carries key only. Kinds removed during pruning have already raised their own
            // Changed.
            this.changedEvent.FireEvent(this, new EventArgs<IDrawingAttribute.DrawingAttributeKind>(key));
        }

        /// <summary>
        /// Same sequence as Add, but pruning always uses the per-kind exclusion lists, whatever the
        /// keyboard state. It also skips the shape flag rewriting that the Ctrl path of
        /// RemoveIncompatibleItems performs for ShapeAttribute, FormBorderColor and FormMark.
        /// </summary>
        public void AddAdditive(IDrawingAttribute.DrawingAttributeKind key, object value)
        {
            this.previewChangeEvent.FireEvent(this, new EventArgs<IDrawingAttribute.DrawingAttributeKind>(key));
            this.RemoveIncompatibleItems(key, value, true);

            if (this.activeTableDrawingAttributes.ContainsKey(key))
            {
                this.DetachEvents(this.activeTableDrawingAttributes[key]);
            }

            this.activeTableDrawingAttributes[key] = value;
            this.AttachEvents(value);
            this.UpdateFlags();
            this.changedEvent.FireEvent(this, new EventArgs<IDrawingAttribute.DrawingAttributeKind>(key));
        }

        /// <summary>
        /// Removes key when it already holds an equal value, and otherwise adds value through Add.
        /// Example: on an empty store Toggle(Color, c) adds c; a second Toggle(Color, c) finds c
        /// and removes it. Toggle(Color, d) while c is stored replaces c with d and applies Add's
        /// pruning.
        /// </summary>
        public void Toggle(IDrawingAttribute.DrawingAttributeKind key, object value)
        {
            if (this.activeTableDrawingAttributes.TryGetValue(key, out object currentValue))
            {
                // Null-aware equality: two nulls match. Otherwise the stored object's Equals
                // decides, so a type with value equality matches a distinct but equal instance.
                if ((currentValue == null && value == null) || (currentValue != null && currentValue.Equals(value)))
                {
                    // The removal path does not run RemoveIncompatibleItems; only the toggled key
                    // goes.
                    this.Remove(key);

                    return;
                }
            }

            this.Add(key, value);
        }

        public bool ContainsKey(IDrawingAttribute.DrawingAttributeKind key)
        {
            return this.activeTableDrawingAttributes.ContainsKey(key);
        }

        /// <summary>
        /// Live key collection of the inner dictionary. It reflects later changes, cannot be used
        /// to add keys, and enumerating it while the store changes throws
        /// InvalidOperationException.
        /// </summary>
        public ICollection<IDrawingAttribute.DrawingAttributeKind> Keys => this.activeTableDrawingAttributes.Keys;

        /// <summary>
        /// Returns false without any event when key is absent. RemoveIncompatibleItems relies on
        /// this to call it for whole lists of kinds. For a present key the order is PreviewChange,
        /// detach from the value's table, removal, flag refresh, then Changed.
        /// </summary>
        public bool Remove(IDrawingAttribute.DrawingAttributeKind key)
        {
            if (this.activeTableDrawingAttributes.ContainsKey(key))
            {
                this.previewChangeEvent.FireEvent(this, new EventArgs<IDrawingAttribute.DrawingAttributeKind>(key));
                this.DetachEvents(this.activeTableDrawingAttributes[key]);
                this.activeTableDrawingAttributes.Remove(key);

                this.UpdateFlags();

                this.changedEvent.FireEvent(this, new EventArgs<IDrawingAttribute.DrawingAttributeKind>(key));

                return true;
            }

            return false;
        }

        /// <summary>
        /// Set only by UpdateFlags. True when any of Color, NeedleActions, SymbolId,
        /// ShapeAttribute, GlobalNeedleData, GlobalDelete, GlobalDeleteFinishingLayer,
        /// PendingFormTransparency or InsideOutsideForm is stored, whatever its value.
        /// </summary>
        public bool HasSimpleNeedleData { get; private set; }

        /// <summary>
        /// Set only by UpdateFlags. True when WarpRotation or WarpYcColor is stored.
        /// </summary>
        public bool HasComplexNeedleData { get; private set; }

        /// <summary>
        /// Setting a different value empties the whole store through Clear before the property
        /// change is announced, so property listeners already see an empty store. Assigning the
        /// current value again does nothing, not even Clear.
        /// </summary>
        public TableSpecificDrawingAttribute TableSpecificDrawingAttribute
        {
            get => this.tableSpecificDrawingAttribute;

            set
            {
                // Uses the != operator of TableSpecificDrawingAttribute, which is reference
                // inequality unless that type overloads the operator.
                if (this.TableSpecificDrawingAttribute != value)
                {
                    this.tableSpecificDrawingAttribute = value;

                    // Tricky, when loading the knitting system from a new table source, we also
                    // must clear the old (global) attributes
                    this.Clear();

                    this.OnAutoPropertyChanged(nameof(this.TableSpecificDrawingAttribute));
                }
            }
        }

        /// <summary>
        /// Set only by UpdateFlags. True when a stored key is the counterpart of some
        /// ControlDataKind, or when GlobalControlData is stored.
        /// </summary>
        public bool HasControlData { get; private set; }

        /// <summary>
        /// Returns the stored object as it is. Unlike the ControlDataKind overload, it performs no
        /// conversion.
        /// </summary>
        public bool TryGetValue(IDrawingAttribute.DrawingAttributeKind key, out object value)
        {
            return this.activeTableDrawingAttributes.TryGetValue(key, out value);
        }

        /// <summary>
        /// Typed lookup. An absent key returns false with default(T), and a stored null returns
        /// true with default(T). Otherwise the stored object is cast to T, which throws
        /// InvalidCastException for another runtime type (for example a
        /// List&lt;ITableItemRefCycle&gt; requested as ITableItemRefCycle). Callers must know what
        /// runtime type is kept under the key.
        /// </summary>
        public bool TryGetValue<T>(IDrawingAttribute.DrawingAttributeKind key, out T value)
        {
            value = default;

            object helpValue;

            if (this.activeTableDrawingAttributes.TryGetValue(key, out helpValue))
            {
                if (helpValue == null)
                {
                    return true;
                }
                else
                {
                    value = (T)helpValue;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Looks up key and, for the ControlDataKind cases below, turns a stored table item
        /// reference into the matching read-write control data object through
        /// ConvertTable2ControlData. Callers thus get control data even when a table entry was
        /// chosen. Marker models and kinds without a case come back as stored. The result is true
        /// whenever key exists, whether or not a conversion took place.
        /// </summary>
        public bool TryGetValue(DrawingAttributeKind key, ControlDataKind controlDataKind, out object value)
        {
            if (!this.activeTableDrawingAttributes.TryGetValue(key, out value))
            {
                return false;
            }
            
            // These marker models carry no table reference, so they skip conversion and are handed
            // back unchanged.
            if (value is IDrawingAttributeDefault || value is IDrawingAttributeDelete || value is IDrawingAttributeCdTransparent || value is IDrawingAttributeCdOptions)
            {
                return true;
            }

            switch (controlDataKind)
            {
                // Cycles may be stored as one reference or as a list. Example for a list [c1, c2,
                // c3]: c1 is converted to a new IControlDataCyclesRw, then the keys of c2 and c3
                // are appended, giving one control data object with three keys. An empty list
                // leaves value as the list itself.
                case ControlDataKind.Cycles:
                    if (value is List<ITableItemRefCycle>)
                    {
                        // Marks the first list element, which creates the control data object that
                        // the keys of the later elements are appended to.
                        var isFirstFailsafeImplementation = true;

                        // The foreach expression is evaluated once on a copy made by ToArray, so
                        // reassigning value to the control data object inside the loop does not
                        // change what is iterated.
                        foreach (var cycle in ((List<ITableItemRefCycle>)value).ToArray())
                        {
                            if (isFirstFailsafeImplementation)
                            {
                                value = ConvertTable2ControlData.ConvertTableItem2ControlData<IControlDataCyclesRw>(TableKind.Cycle, cycle);
                                isFirstFailsafeImplementation = false;
                            }
                            else
                            {
                                ((IControlDataCyclesRw)value).Add(((ITableItemRefBase)cycle).Key);
                            }
                        }
                    }
                    else if (value is ITableItemRefCycle)
                    {
                        // A single cycle reference becomes a control data object holding that one
                        // cycle.
                        value = ConvertTable2ControlData.ConvertTableItem2ControlData<IControlDataCyclesRw>(TableKind.Cycle, (ITableItemRefCycle)value);
                    }

                    break;

                case ControlDataKind.CarriageSpeed:
                    // Single-reference kinds: a table item reference is converted, and any other
                    // stored object passes through unchanged. The stitch length, take-down, Yci,
                    // Ydi, Ypi, racking, presser foot, reclaiming and Sintral function cases below
                    // follow the same pattern.
                    if (value is ITableItemRefBase)
                    {
                        value = ConvertTable2ControlData.ConvertTableItem2ControlData<IControlDataCarriageSpeedRw>(TableKind.CarriageSpeed, (ITableItemRefCarriageSpeed)value);
                    }

                    break;

                case ControlDataKind.StitchLengthFront:
                    if (value is ITableItemRefBase)
                    {
                        // Front and rear stitch length read from the same TableKind.StitchLength.
                        // They differ only in the control data interface requested from the
                        // converter.
                        value = ConvertTable2ControlData.ConvertTableItem2ControlData<IControlDataStitchLengthFrontRw>(TableKind.StitchLength, (ITableItemRefStitchLength)value);
                    }

                    break;

                case ControlDataKind.StitchLengthRear:
                    if (value is ITableItemRefBase)
                    {
                        value = ConvertTable2ControlData.ConvertTableItem2ControlData<IControlDataStitchLengthRearRw>(TableKind.StitchLength, (ITableItemRefStitchLength)value);
                    }

                    break;

                case ControlDataKind.StitchLengthSecondFront:
                    if (value is ITableItemRefBase)
                    {
                        // The second stitch length has its own table kind, StitchLengthSecond,
                        // shared again by the front and rear cases.
                        value = ConvertTable2ControlData.ConvertTableItem2ControlData<IControlDataStitchLengthSecondFrontRw>(TableKind.StitchLengthSecond,
                                                                                                                             (ITableItemRefStitchLengthSecond)value);
                    }

                    break;

                case ControlDataKind.StitchLengthSecondRear:
                    if (value is ITableItemRefBase)
                    {
                        value = ConvertTable2ControlData.ConvertTableItem2ControlData<IControlDataStitchLengthSecondRearRw>(TableKind.StitchLengthSecond,
                                                                                                                             (ITableItemRefStitchLengthSecond)value);
                    }

                    break;

                case ControlDataKind.TakeDownAuxiliary:
                    if (value is ITableItemRefBase)
                    {
                        value = ConvertTable2ControlData.ConvertTableItem2ControlData<IControlDataTakeDownAuxiliaryRw>(TableKind.TakeDownAuxiliary,
                                                                                                                        (ITableItemRefTakeDownAuxiliary)
                                                                                                                        value);
                    }

                    break;

                case ControlDataKind.TakeDownMain:
                    if (value is ITableItemRefBase)
                    {
                        value = ConvertTable2ControlData.ConvertTableItem2ControlData<IControlDataTakeDownMainRw>(TableKind.TakeDownMain,
                                                                                                                   (ITableItemRefTakeDownMain)value);
                    }

                    break;

                case ControlDataKind.Yci:
                    if (value is ITableItemRefBase)
                    {
                        value = ConvertTable2ControlData.ConvertTableItem2ControlData<IControlDataYciRw>(TableKind.Yci, (ITableItemRefYci)value);
                    }

                    break;

                case ControlDataKind.Ydi:
                    if (value is ITableItemRefBase)
                    {
                        value = ConvertTable2ControlData.ConvertTableItem2ControlData<IControlDataYdiRw>(TableKind.Ydi, (ITableItemRefYdi)value);
                    }

                    break;

                case ControlDataKind.Ypi:
                    if (value is ITableItemRefBase)
                    {
                        value = ConvertTable2ControlData.ConvertTableItem2ControlData<IControlDataYpiRw>(TableKind.Ypi, (ITableItemRefYpi)value);
                    }

                    break;

                case ControlDataKind.RackingCorrection:
                    if (value is ITableItemRefBase)
                    {
                        value = ConvertTable2ControlData.ConvertTableItem2ControlData<IControlDataRackingCorrectionRw>(TableKind.RackingCorrection,
                                                                                                                       (ITableItemRefRackingCorrection)value);
                    }

                    break;

                case ControlDataKind.PresserFootCorrection:
                    if (value is ITableItemRefBase)
                    {
                        value = ConvertTable2ControlData.ConvertTableItem2ControlData<IControlDataPresserFootCorrectionRw>(TableKind.PresserFootCorrection,
                                                                                                                            (ITableItemRefPresserFootCorrection)value);
                    }

                    break;

                case ControlDataKind.ReclaimingFront:
                    if (value is ITableItemRefBase)
                    {
                        // Front and rear reclaiming also share one table, TableKind.Reclaiming,
                        // and differ only in the requested interface.
                        value = ConvertTable2ControlData.ConvertTableItem2ControlData<IControlDataReclaimingFrontRw>(TableKind.Reclaiming,
                                                                                                                     (ITableItemRefReclaiming)value);
                    }

                    break;

                case ControlDataKind.ReclaimingRear:
                    if (value is ITableItemRefBase)
                    {
                        value = ConvertTable2ControlData.ConvertTableItem2ControlData<IControlDataReclaimingRearRw>(TableKind.Reclaiming,
                                                                                                                    (ITableItemRefReclaiming)value);
                    }

                    break;

                case ControlDataKind.SintralFunction:
                    if (value is ITableItemRefBase)
                    {
                        // The Sintral function attribute is read from the row Sintral function
                        // call table.
                        value = ConvertTable2ControlData.ConvertTableItem2ControlData<IControlDataSintralFunctionRw>(TableKind.RowSintralFunctionCall,
                                                                                                                     (ITableItemRefRowSintralFunctionCall)
                                                                                                                     value);
                    }

                    break;

                case ControlDataKind.SintralPrint:
                    // Same list merging as for cycles: the first print reference becomes an
                    // IControlDataSintralPrintRw, and the keys of the remaining references are
                    // added to it.
                    if (value is List<ITableItemRefSintralPrint>)
                    {
                        var isFirstFailsafeImplementation = true;

                        foreach (var sintralPrint in ((List<ITableItemRefSintralPrint>)value).ToArray())
                        {
                            if (isFirstFailsafeImplementation)
                            {
                                value = ConvertTable2ControlData.ConvertTableItem2ControlData<IControlDataSintralPrintRw>(TableKind.SintralPrint,
                                                                                                                          sintralPrint);
                                isFirstFailsafeImplementation = false;
                            }
                            else
                            {
                                ((IControlDataSintralPrintRw)value).Add(((ITableItemRefBase)sintralPrint).Key);
                            }
                        }
                    }
                    else if (value is ITableItemRefSintralPrint)
                    {
                        // A single print reference is converted on its own.
                        value = ConvertTable2ControlData.ConvertTableItem2ControlData<IControlDataSintralPrintRw>(TableKind.SintralPrint,
                                                                                                                  (ITableItemRefSintralPrint)value);
                    }

                    break;

                case ControlDataKind.RowRangeMarks:
                    // Same list merging again: the first row range mark creates the control data
                    // object and the later marks contribute their keys.
                    if (value is List<ITableItemRefRowRangeMark>)
                    {
                        var isFirstFailsafeImplementation = true;

                        foreach (var rowRangeMark in ((List<ITableItemRefRowRangeMark>)value).ToArray())
                        {
                            if (isFirstFailsafeImplementation)
                            {
                                value = ConvertTable2ControlData.ConvertTableItem2ControlData<IControlDataRowRangeMarksRw>(TableKind.RowRangeMark,
                                                                                                                           rowRangeMark);
                                isFirstFailsafeImplementation = false;
                            }
                            else
                            {
                                ((IControlDataRowRangeMarksRw)value).Add(((ITableItemRefBase)rowRangeMark).Key);
                            }
                        }
                    }
                    else if (value is ITableItemRefRowRangeMark)
                    {
                        value = ConvertTable2ControlData.ConvertTableItem2ControlData<IControlDataRowRangeMarksRw>(TableKind.RowRangeMark,
                                                                                                                   (ITableItemRefRowRangeMark)value);
                    }

                    break;

            }

            // Reached for every existing key, converted or not, so true means found, not
            // converted.
            return true;
        }

        /// <summary>
        /// Linear search over all stored values using each value's Equals, so its cost grows with
        /// the number of active kinds.
        /// </summary>
        public bool ContainsValue(object item)
        {
            return this.activeTableDrawingAttributes.Values.Contains(item);
        }

        /// <summary>
        /// Live value collection of the inner dictionary, reflecting later changes.
        /// </summary>
        public ICollection<object> Values => this.activeTableDrawingAttributes.Values;

        /// <summary>
        /// Reading an absent key throws KeyNotFoundException. Writing goes through Add, so an
        /// indexer assignment raises events and may remove other kinds, unlike a plain dictionary
        /// store.
        /// </summary>
        public object this[IDrawingAttribute.DrawingAttributeKind key]
        {
            get => this.activeTableDrawingAttributes[key];

            set => this.Add(key, value);
        }

        /// <summary>
        /// Not supported. Pairs must be added through Add(key, value), which applies the events and
        /// compatibility rules.
        /// </summary>
        public void Add(KeyValuePair<IDrawingAttribute.DrawingAttributeKind, object> item)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Empties the store with a single PreviewChange carrying DrawingAttributeKind.None. It
        /// then detaches every stored value from its table, clears, refreshes the flags and raises
        /// Changed once for each key that was present. The key list is copied first because the
        /// dictionary is already empty when Changed fires. On an empty store PreviewChange still
        /// fires, but no Changed follows.
        /// </summary>
        public void Clear()
        {
            var oldKeys = new List<IDrawingAttribute.DrawingAttributeKind>(this.activeTableDrawingAttributes.Keys);

            this.previewChangeEvent.FireEvent(this, new EventArgs<IDrawingAttribute.DrawingAttributeKind>(IDrawingAttribute.DrawingAttributeKind.None));

            // Enumerating the live Keys works here because DetachEvents only unsubscribes and
            // never changes the dictionary.
            foreach (var attribute in this.activeTableDrawingAttributes.Keys)
            {
                this.DetachEvents(this.activeTableDrawingAttributes[attribute]);
            }

            this.activeTableDrawingAttributes.Clear();

            this.UpdateFlags();

            foreach (var key in oldKeys)
            {
                this.changedEvent.FireEvent(this, new EventArgs<IDrawingAttribute.DrawingAttributeKind>(key));
            }
        }

        /// <summary>
        /// Not supported; use ContainsKey or ContainsValue.
        /// </summary>
        public bool Contains(KeyValuePair<IDrawingAttribute.DrawingAttributeKind, object> item)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Copies from a snapshot of the entries, starting at index. The array needs room for Count
        /// entries from index on; otherwise the runtime throws IndexOutOfRangeException after the
        /// entries that fit have been written.
        /// </summary>
        public void CopyTo(KeyValuePair<IDrawingAttribute.DrawingAttributeKind, object>[] array, int index)
        {
            foreach (var item in this.activeTableDrawingAttributes.ToArray())
            {
                array[index++] = new KeyValuePair<IDrawingAttribute.DrawingAttributeKind, object>(item.Key, item.Value);
            }
        }

        public int Count => this.activeTableDrawingAttributes.Count;

        /// <summary>
        /// Reports the inner Dictionary's ICollection value, which is false.
        /// </summary>
        public bool IsReadOnly => ((IDictionary<IDrawingAttribute.DrawingAttributeKind, object>)this.activeTableDrawingAttributes).IsReadOnly;

        /// <summary>
        /// Not supported; removal goes through Remove(key), which raises the events.
        /// </summary>
        public bool Remove(KeyValuePair<IDrawingAttribute.DrawingAttributeKind, object> item)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Enumerates the live inner dictionary. Calling Add, Remove, Toggle or Clear during
        /// enumeration changes it, and the enumerator then throws InvalidOperationException on its
        /// next step.
        /// </summary>
        public IEnumerator<KeyValuePair<IDrawingAttribute.DrawingAttributeKind, object>> GetEnumerator()
        {
            return this.activeTableDrawingAttributes.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.activeTableDrawingAttributes.GetEnumerator();
        }

        /// <summary>
        /// Maps a control data kind to the drawing attribute kind that stores it; unmapped kinds
        /// yield DrawingAttributeKind.None. UpdateFlags calls this for every ControlDataKind value
        /// to decide HasControlData, so a kind without a case here is never counted there. Cycles,
        /// ColumnCycles and RowRangeMarks map to the singular attribute names; the rest map name
        /// for name.
        /// </summary>
        public DrawingAttributeKind GetDrawingAttributeKind(ControlDataKind cdKind)
        {
            switch (cdKind)
            {
                case ControlDataKind.CA:
                    return DrawingAttributeKind.CA;
                case ControlDataKind.CarriageDirection:
                    return DrawingAttributeKind.CarriageDirection;
                case ControlDataKind.CarriageSpeed:
                    return DrawingAttributeKind.CarriageSpeed;
                case ControlDataKind.CollectionChamberMonitoring:
                    return DrawingAttributeKind.CollectionChamberMonitoring;
                case ControlDataKind.CollectionClamp:
                    return DrawingAttributeKind.CollectionClamp;
                case ControlDataKind.Comb:
                    return DrawingAttributeKind.Comb;
                case ControlDataKind.Cycles:
                    return DrawingAttributeKind.Cycle;
                case ControlDataKind.ColumnCycles:
                    return DrawingAttributeKind.ColumnCycle;
                case ControlDataKind.HoldDownFront:
                    return DrawingAttributeKind.HoldDownFront;
                case ControlDataKind.HoldDownRear:
                    return DrawingAttributeKind.HoldDownRear;
                case ControlDataKind.IntarsiaBinding:
                    return DrawingAttributeKind.IntarsiaBinding;
                case ControlDataKind.JacquardNumber:
                    return DrawingAttributeKind.JacquardNumber;
                case ControlDataKind.KnittingInRacking:
                    return DrawingAttributeKind.KnittingInRacking;
                case ControlDataKind.KnittingOut:
                    return DrawingAttributeKind.KnittingOut;
                case ControlDataKind.KnittingSystem:
                    return DrawingAttributeKind.KnittingSystem;
                case ControlDataKind.KwLayer:
                    return DrawingAttributeKind.KwLayer;
                case ControlDataKind.KwNarrowingSequence:
                    return DrawingAttributeKind.KwNarrowingSequence;
                case ControlDataKind.KwStructureTransferSequence:
                    return DrawingAttributeKind.KwStructureTransferSequence;
                case ControlDataKind.LockRearrangeRow:
                    return DrawingAttributeKind.LockRearrangeRow;
                case ControlDataKind.MA:
                    return DrawingAttributeKind.MA;
                case ControlDataKind.MachineSlow:
                    return DrawingAttributeKind.MachineSlow;
                case ControlDataKind.MachineStop:
                    return DrawingAttributeKind.MachineStop;
                case ControlDataKind.PresserFootW:
                    return DrawingAttributeKind.PresserFootW;
                case ControlDataKind.PresserFootE:
                    return DrawingAttributeKind.PresserFootE;
                case ControlDataKind.PresserFootS:
                    return DrawingAttributeKind.PresserFootS;
                case ControlDataKind.PresserFootCorrection:
                    return DrawingAttributeKind.PresserFootCorrection;
                case ControlDataKind.RackingAdditionalFrontValue:
                    return DrawingAttributeKind.RackingAdditionalFrontValue;
                case ControlDataKind.RackingAdditionalRearValue:
                    return DrawingAttributeKind.RackingAdditionalRearValue;
                case ControlDataKind.RackingCorrection:
                    return DrawingAttributeKind.RackingCorrection;
                case ControlDataKind.RackingRearType:
                    return DrawingAttributeKind.RackingRearType;
                case ControlDataKind.RackingRearValue:
                    return DrawingAttributeKind.RackingRearValue;
                case ControlDataKind.ReclaimingFront:
                    return DrawingAttributeKind.ReclaimingFront;
                case ControlDataKind.ReclaimingRear:
                    return DrawingAttributeKind.ReclaimingRear;
                case ControlDataKind.SintralFunction:
                    return DrawingAttributeKind.SintralFunction;
                case ControlDataKind.SintralPrint:
                    return DrawingAttributeKind.SintralPrint;
                case ControlDataKind.RowRangeMarks:
                    return DrawingAttributeKind.RowRangeMark;
                case ControlDataKind.StitchLengthFront:
                    return DrawingAttributeKind.StitchLengthFront;
                case ControlDataKind.StitchLengthRear:
                    return DrawingAttributeKind.StitchLengthRear;
                case ControlDataKind.StitchLengthSecondFront:
                    return DrawingAttributeKind.StitchLengthSecondFront;
                case ControlDataKind.StitchLengthSecondRear:
                    return DrawingAttributeKind.StitchLengthSecondRear;
                case ControlDataKind.Stroke:
                    return DrawingAttributeKind.Stroke;
                case ControlDataKind.TakeDownAuxiliary:
                    return DrawingAttributeKind.TakeDownAuxiliary;
                case ControlDataKind.TakeDownFabricSensor:
                    return DrawingAttributeKind.TakeDownFabricSensor;
                case ControlDataKind.TakeDownMain:
                    return DrawingAttributeKind.TakeDownMain;
                case ControlDataKind.TakeDownMainOpen:
                    return DrawingAttributeKind.TakeDownMainOpen;
                case ControlDataKind.TransferCastingOffCombine:
                    return DrawingAttributeKind.TransferCastingOffCombine;
                case ControlDataKind.TransferMultiSystem:
                    return DrawingAttributeKind.TransferMultiSystem;
                case ControlDataKind.TransferSeparateKw:
                    return DrawingAttributeKind.TransferSeparateKw;
                case ControlDataKind.TransferSurrounding:
                    return DrawingAttributeKind.TransferSurrounding;
                case ControlDataKind.Yci:
                    return DrawingAttributeKind.Yci;
                case ControlDataKind.Ycli:
                    return DrawingAttributeKind.Ycli;
                case ControlDataKind.Ycs:
                    return DrawingAttributeKind.Ycs;
                case ControlDataKind.Ydi:
                    return DrawingAttributeKind.Ydi;
                case ControlDataKind.Ylc:
                    return DrawingAttributeKind.Ylc;
                case ControlDataKind.Ypi:
                    return DrawingAttributeKind.Ypi;
                case ControlDataKind.YcPreset:
                    return DrawingAttributeKind.YcPreset;
                case ControlDataKind.SintralRowNo:
                    return DrawingAttributeKind.SintralRowNo;
                case ControlDataKind.CheckAreaYcOffset:
                    return DrawingAttributeKind.CheckAreaYcOffset;
                case ControlDataKind.SystemFunction:
                    return DrawingAttributeKind.SystemFunction;
                case ControlDataKind.LockBorderFixation:
                    return DrawingAttributeKind.LockBorderFixation;
                case ControlDataKind.WarpCamElementFront:
                    return DrawingAttributeKind.WarpCamElementFront;
                case ControlDataKind.WarpCamElementRear:
                    return DrawingAttributeKind.WarpCamElementRear;
                case ControlDataKind.SeparateKnitAndTransfer:
                    return DrawingAttributeKind.SeparateKnitAndTransfer;
                case ControlDataKind.Fournisseur:
                    return DrawingAttributeKind.Fournisseur;
                case ControlDataKind.NeedleBedDistance:
                    return DrawingAttributeKind.NeedleBedDistance;
                default:
                    return DrawingAttributeKind.None;
            }
        }

        /// <summary>
        /// Reverse lookup used by Table_TableCollectionChanged. Tables shared by both sides map to
        /// the front kind only: Reclaiming gives ReclaimingFront, StitchLength gives
        /// StitchLengthFront, and StitchLengthSecond gives StitchLengthSecondFront. Table kinds
        /// without a case give None.
        /// </summary>
        public DrawingAttributeKind GetDrawingAttributeKind(TableKind tableKind)
        {
            switch (tableKind)
            {
                case TableKind.CarriageSpeed:
                    return DrawingAttributeKind.CarriageSpeed;
                case TableKind.Color:
                    return DrawingAttributeKind.Color;
                case TableKind.Cycle:
                    return DrawingAttributeKind.Cycle;
                case TableKind.ColumnCycle:
                    return DrawingAttributeKind.ColumnCycle;
                case TableKind.RackingCorrection:
                    return DrawingAttributeKind.RackingCorrection;
                case TableKind.PresserFootCorrection:
                    return DrawingAttributeKind.PresserFootCorrection;
                case TableKind.Reclaiming:
                    return DrawingAttributeKind.ReclaimingFront;
                case TableKind.RowSintralFunctionCall:
                    return DrawingAttributeKind.SintralFunction;
                case TableKind.SintralPrint:
                    return DrawingAttributeKind.SintralPrint;
                case TableKind.RowRangeMark:
                    return DrawingAttributeKind.RowRangeMark;
                case TableKind.StitchLength:
                    return DrawingAttributeKind.StitchLengthFront;
                case TableKind.StitchLengthSecond:
                    return DrawingAttributeKind.StitchLengthSecondFront;
                case TableKind.TakeDownAuxiliary:
                    return DrawingAttributeKind.TakeDownAuxiliary;
                case TableKind.TakeDownMain:
                    return DrawingAttributeKind.TakeDownMain;
                case TableKind.Yci:
                    return DrawingAttributeKind.Yci;
                case TableKind.Ycli:
                    return DrawingAttributeKind.Ycli;
                case TableKind.Ydi:
                    return DrawingAttributeKind.Ydi;
                case TableKind.Ypi:
                    return DrawingAttributeKind.Ypi;
                case TableKind.Jacquard:
                    return DrawingAttributeKind.JacquardTableItem;
                case TableKind.FournisseurIndex:
                    return DrawingAttributeKind.Fournisseur;
                case TableKind.FormBorderColor:
                    return DrawingAttributeKind.FormBorderColor;
                case TableKind.FormMarks:
                    return DrawingAttributeKind.FormMark;
                case TableKind.NeedleBedDistance:
                    return DrawingAttributeKind.NeedleBedDistance;
                default:
                    return DrawingAttributeKind.None;
            }
        }

        /// <summary>
        /// Inverse of GetDrawingAttributeKind(ControlDataKind) for the control data kinds. Every
        /// drawing attribute kind without a control data counterpart falls to the default branch.
        /// </summary>
        public ControlDataKind GetControlDataKind(IDrawingAttribute.DrawingAttributeKind drawingAttribute)
        {
            switch (drawingAttribute)
            {
                case IDrawingAttribute.DrawingAttributeKind.CA:
                    return ControlDataKind.CA;
                case IDrawingAttribute.DrawingAttributeKind.CarriageDirection:
                    return ControlDataKind.CarriageDirection;
                case IDrawingAttribute.DrawingAttributeKind.CarriageSpeed:
                    return ControlDataKind.CarriageSpeed;
                case IDrawingAttribute.DrawingAttributeKind.CollectionChamberMonitoring:
                    return ControlDataKind.CollectionChamberMonitoring;
                case IDrawingAttribute.DrawingAttributeKind.CollectionClamp:
                    return ControlDataKind.CollectionClamp;
                case IDrawingAttribute.DrawingAttributeKind.Comb:
                    return ControlDataKind.Comb;
                case IDrawingAttribute.DrawingAttributeKind.Cycle:
                    return ControlDataKind.Cycles;
                case IDrawingAttribute.DrawingAttributeKind.ColumnCycle:
                    return ControlDataKind.ColumnCycles;
                case IDrawingAttribute.DrawingAttributeKind.HoldDownFront:
                    return ControlDataKind.HoldDownFront;
                case IDrawingAttribute.DrawingAttributeKind.HoldDownRear:
                    return ControlDataKind.HoldDownRear;
                case IDrawingAttribute.DrawingAttributeKind.IntarsiaBinding:
                    return ControlDataKind.IntarsiaBinding;
                case IDrawingAttribute.DrawingAttributeKind.JacquardNumber:
                    return ControlDataKind.JacquardNumber;
                case IDrawingAttribute.DrawingAttributeKind.KnittingInRacking:
                    return ControlDataKind.KnittingInRacking;
                case IDrawingAttribute.DrawingAttributeKind.KnittingOut:
                    return ControlDataKind.KnittingOut;
                case IDrawingAttribute.DrawingAttributeKind.KnittingSystem:
                    return ControlDataKind.KnittingSystem;
                case IDrawingAttribute.DrawingAttributeKind.KwLayer:
                    return ControlDataKind.KwLayer;
                case IDrawingAttribute.DrawingAttributeKind.KwNarrowingSequence:
                    return ControlDataKind.KwNarrowingSequence;
                case IDrawingAttribute.DrawingAttributeKind.KwStructureTransferSequence:
                    return ControlDataKind.KwStructureTransferSequence;
                case IDrawingAttribute.DrawingAttributeKind.LockRearrangeRow:
                    return ControlDataKind.LockRearrangeRow;
                case IDrawingAttribute.DrawingAttributeKind.MA:
                    return ControlDataKind.MA;
                case IDrawingAttribute.DrawingAttributeKind.MachineSlow:
                    return ControlDataKind.MachineSlow;
                case IDrawingAttribute.DrawingAttributeKind.MachineStop:
                    return ControlDataKind.MachineStop;
                case IDrawingAttribute.DrawingAttributeKind.PresserFootW:
                    return ControlDataKind.PresserFootW;
                case IDrawingAttribute.DrawingAttributeKind.PresserFootE:
                    return ControlDataKind.PresserFootE;
                case IDrawingAttribute.DrawingAttributeKind.PresserFootS:
                    return ControlDataKind.PresserFootS;
                case IDrawingAttribute.DrawingAttributeKind.PresserFootCorrection:
                    return ControlDataKind.PresserFootCorrection;
                case IDrawingAttribute.DrawingAttributeKind.RackingAdditionalFrontValue:
                    return ControlDataKind.RackingAdditionalFrontValue;
                case IDrawingAttribute.DrawingAttributeKind.RackingAdditionalRearValue:
                    return ControlDataKind.RackingAdditionalRearValue;
                case IDrawingAttribute.DrawingAttributeKind.RackingCorrection:
                    return ControlDataKind.RackingCorrection;
                case IDrawingAttribute.DrawingAttributeKind.RackingRearType:
                    return ControlDataKind.RackingRearType;
                case IDrawingAttribute.DrawingAttributeKind.RackingRearValue:
                    return ControlDataKind.RackingRearValue;
                case IDrawingAttribute.DrawingAttributeKind.ReclaimingFront:
                    return ControlDataKind.ReclaimingFront;
                case IDrawingAttribute.DrawingAttributeKind.ReclaimingRear:
                    return ControlDataKind.ReclaimingRear;
                case IDrawingAttribute.DrawingAttributeKind.SintralFunction:
                    return ControlDataKind.SintralFunction;
                case IDrawingAttribute.DrawingAttributeKind.SintralPrint:
                    return ControlDataKind.SintralPrint;
                case IDrawingAttribute.DrawingAttributeKind.RowRangeMark:
                    return ControlDataKind.RowRangeMarks;
                case IDrawingAttribute.DrawingAttributeKind.StitchLengthFront:
                    return ControlDataKind.StitchLengthFront;
                case IDrawingAttribute.DrawingAttributeKind.StitchLengthRear:
                    return ControlDataKind.StitchLengthRear;
                case IDrawingAttribute.DrawingAttributeKind.StitchLengthSecondFront:
                    return ControlDataKind.StitchLengthSecondFront;
                case IDrawingAttribute.DrawingAttributeKind.StitchLengthSecondRear:
                    return ControlDataKind.StitchLengthSecondRear;
                case IDrawingAttribute.DrawingAttributeKind.Stroke:
                    return ControlDataKind.Stroke;
                case IDrawingAttribute.DrawingAttributeKind.TakeDownAuxiliary:
                    return ControlDataKind.TakeDownAuxiliary;
                case IDrawingAttribute.DrawingAttributeKind.TakeDownFabricSensor:
                    return ControlDataKind.TakeDownFabricSensor;
                case IDrawingAttribute.DrawingAttributeKind.TakeDownMain:
                    return ControlDataKind.TakeDownMain;
                case IDrawingAttribute.DrawingAttributeKind.TakeDownMainOpen:
                    return ControlDataKind.TakeDownMainOpen;
                case IDrawingAttribute.DrawingAttributeKind.TransferCastingOffCombine:
                    return ControlDataKind.TransferCastingOffCombine;
                case IDrawingAttribute.DrawingAttributeKind.TransferMultiSystem:
                    return ControlDataKind.TransferMultiSystem;
                case IDrawingAttribute.DrawingAttributeKind.TransferSeparateKw:
                    return ControlDataKind.TransferSeparateKw;
                case IDrawingAttribute.DrawingAttributeKind.TransferSurrounding:
                    return ControlDataKind.TransferSurrounding;
                case IDrawingAttribute.DrawingAttributeKind.Yci:
                    return ControlDataKind.Yci;
                case IDrawingAttribute.DrawingAttributeKind.Ycli:
                    return ControlDataKind.Ycli;
                case IDrawingAttribute.DrawingAttributeKind.Ycs:
                    return ControlDataKind.Ycs;
                case IDrawingAttribute.DrawingAttributeKind.Ydi:
                    return ControlDataKind.Ydi;
                case IDrawingAttribute.DrawingAttributeKind.Ypi:
                    return ControlDataKind.Ypi;
                case IDrawingAttribute.DrawingAttributeKind.YcPreset:
                    return ControlDataKind.YcPreset;
                case IDrawingAttribute.DrawingAttributeKind.SintralRowNo:
                    return ControlDataKind.SintralRowNo;
                case IDrawingAttribute.DrawingAttributeKind.CheckAreaYcOffset:
                    return ControlDataKind.CheckAreaYcOffset;
                case IDrawingAttribute.DrawingAttributeKind.SystemFunction:
                    return ControlDataKind.SystemFunction;
                case IDrawingAttribute.DrawingAttributeKind.LockBorderFixation:
                    return ControlDataKind.LockBorderFixation;
                case IDrawingAttribute.DrawingAttributeKind.WarpCamElementFront:
                    return ControlDataKind.WarpCamElementFront;
                case IDrawingAttribute.DrawingAttributeKind.WarpCamElementRear:
                    return ControlDataKind.WarpCamElementRear;
                case IDrawingAttribute.DrawingAttributeKind.SeparateKnitAndTransfer:
                    return ControlDataKind.SeparateKnitAndTransfer;
                case IDrawingAttribute.DrawingAttributeKind.Fournisseur:
                    return ControlDataKind.Fournisseur;
                case IDrawingAttribute.DrawingAttributeKind.Ylc:
                    return ControlDataKind.Ylc;
                case IDrawingAttribute.DrawingAttributeKind.NeedleBedDistance:
                    return ControlDataKind.NeedleBedDistance;
                default:
                    return (ControlDataKind)0; // ControlDataKind.None (other version): no member holds 0
            }
        }

        /// <summary>
        /// Maps needle-level drawing attributes to the needle data field they write. It returns
        /// null for every other kind, including Color, NeedleActions and SystemModification, which
        /// have no case, and for all control data kinds. Front and rear stitch length map to
        /// separate index fields, while ShapeAttribute maps to FormFlags and KnittingElement to
        /// KeKey.
        /// </summary>
        public NeedleDataKind? GetNeedleDataKind(IDrawingAttribute.DrawingAttributeKind drawingAttributeKind)
        {
            switch (drawingAttributeKind)
            {
                // case IDrawingAttribute.DrawingAttributeKind.Color: (other version: NeedleDataKind.Color; the colours are ColorIndexFront and ColorIndexRear here)
                    // return NeedleDataKind.Color;
                // case IDrawingAttribute.DrawingAttributeKind.NeedleActions: (other version: NeedleDataKind.NeedleActions; NeedleActionFront and NeedleActionRear here)
                    // return NeedleDataKind.NeedleActions;
                case IDrawingAttribute.DrawingAttributeKind.StitchLengthFront:
                    return NeedleDataKind.StitchLengthIndexFront;
                case IDrawingAttribute.DrawingAttributeKind.StitchLengthRear:
                    return NeedleDataKind.StitchLengthIndexRear;
                case IDrawingAttribute.DrawingAttributeKind.StitchLengthSecondFront:
                    return NeedleDataKind.StitchLengthSecondFront;
                case IDrawingAttribute.DrawingAttributeKind.StitchLengthSecondRear:
                    return NeedleDataKind.StitchLengthSecondRear;
                case IDrawingAttribute.DrawingAttributeKind.SymbolId:
                    return NeedleDataKind.SymbolId;
                case IDrawingAttribute.DrawingAttributeKind.ShapeAttribute:
                    return NeedleDataKind.FormFlags;
                case IDrawingAttribute.DrawingAttributeKind.KnittingElement:
                    return NeedleDataKind.KeKey;
                case IDrawingAttribute.DrawingAttributeKind.NeedleRangeMarks:
                    return NeedleDataKind.NeedleRangeMarks;
                case IDrawingAttribute.DrawingAttributeKind.WarpRotation:
                    return NeedleDataKind.WarpRotation;
                case IDrawingAttribute.DrawingAttributeKind.WarpYcColor:
                    return NeedleDataKind.WarpYcColorKey;
                // case IDrawingAttribute.DrawingAttributeKind.SystemModification: (other version: NeedleDataKind.SystemModification; SystemModificationFront and SystemModificationRear here)
                    // return NeedleDataKind.SystemModification;
                case IDrawingAttribute.DrawingAttributeKind.FormBorderColor:
                    return NeedleDataKind.FormBorderColorKey;
                case IDrawingAttribute.DrawingAttributeKind.FormMark:
                    return NeedleDataKind.FormMarkKey;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Names the table an attribute's values come from. Front and rear variants share one table
        /// (Reclaiming, StitchLength, StitchLengthSecond). Kinds without a table, Ycs among them,
        /// fall to the default branch.
        /// </summary>
        public TableKind GetTableKind(IDrawingAttribute.DrawingAttributeKind drawingAttribute)
        {
            switch (drawingAttribute)
            {
                case IDrawingAttribute.DrawingAttributeKind.CarriageSpeed:
                    return TableKind.CarriageSpeed;
                case IDrawingAttribute.DrawingAttributeKind.Color:
                    return TableKind.Color;
                case IDrawingAttribute.DrawingAttributeKind.Cycle:
                    return TableKind.Cycle;
                case IDrawingAttribute.DrawingAttributeKind.ColumnCycle:
                    return TableKind.ColumnCycle;
                case IDrawingAttribute.DrawingAttributeKind.RackingCorrection:
                    return TableKind.RackingCorrection;
                case IDrawingAttribute.DrawingAttributeKind.ReclaimingFront:
                    return TableKind.Reclaiming;
                case IDrawingAttribute.DrawingAttributeKind.ReclaimingRear:
                    return TableKind.Reclaiming;
                case IDrawingAttribute.DrawingAttributeKind.SintralFunction:
                    return TableKind.RowSintralFunctionCall;
                case IDrawingAttribute.DrawingAttributeKind.SintralPrint:
                    return TableKind.SintralPrint;
                case IDrawingAttribute.DrawingAttributeKind.RowRangeMark:
                    return TableKind.RowRangeMark;
                case IDrawingAttribute.DrawingAttributeKind.StitchLengthFront:
                    return TableKind.StitchLength;
                case IDrawingAttribute.DrawingAttributeKind.StitchLengthRear:
                    return TableKind.StitchLength;
                case IDrawingAttribute.DrawingAttributeKind.StitchLengthSecondFront:
                    return TableKind.StitchLengthSecond;
                case IDrawingAttribute.DrawingAttributeKind.StitchLengthSecondRear:
                    return TableKind.StitchLengthSecond;
                case IDrawingAttribute.DrawingAttributeKind.TakeDownAuxiliary:
                    return TableKind.TakeDownAuxiliary;
                case IDrawingAttribute.DrawingAttributeKind.TakeDownMain:
                    return TableKind.TakeDownMain;
                case IDrawingAttribute.DrawingAttributeKind.Yci:
                    return TableKind.Yci;
                case IDrawingAttribute.DrawingAttributeKind.Ycli:
                    return TableKind.Ycli;
                // case IDrawingAttribute.DrawingAttributeKind.Ycs: (other version: TableKind.Ycs)
                    // return TableKind.Ycs;
                case IDrawingAttribute.DrawingAttributeKind.Ydi:
                    return TableKind.Ydi;
                case IDrawingAttribute.DrawingAttributeKind.Ypi:
                    return TableKind.Ypi;
                case IDrawingAttribute.DrawingAttributeKind.JacquardTableItem:
                    return TableKind.Jacquard;
                case IDrawingAttribute.DrawingAttributeKind.Fournisseur:
                    return TableKind.FournisseurIndex;
                case IDrawingAttribute.DrawingAttributeKind.FormBorderColor:
                    return TableKind.FormBorderColor;
                case IDrawingAttribute.DrawingAttributeKind.FormMark:
                    return TableKind.FormMarks;
                case IDrawingAttribute.DrawingAttributeKind.NeedleBedDistance:
                    return TableKind.NeedleBedDistance;
                default:
                    return (TableKind)0; // TableKind.None (other version): no member holds 0
            }
        }

        /// <summary>
        /// Raises Changed for kind without touching the store or the flags. A stored object changed
        /// in place needs this call for listeners to learn of the change.
        /// </summary>
        public void FireChangedEvent(IDrawingAttribute.DrawingAttributeKind kind)
        {
            this.changedEvent.FireEvent(this, new EventArgs<IDrawingAttribute.DrawingAttributeKind>(kind));
        }

        // Oberste Priorität im Aufruf der Methode haben immer die als Methodenparameter übergebenen Werte
        private void RemoveIncompatibleItems(IDrawingAttribute.DrawingAttributeKind newKind, object value, bool forceAdditive)
        {
            // Two modes. When forceAdditive is false and no Ctrl key is held, the new kind
            // replaces almost everything. The keyboard state is read live from the WPF keyboard,
            // so the keys held at call time decide the mode. In that case the loop below drops
            // every other key except Color paired with needle actions, pattern element, knitting
            // element, Jacquard or system modification, then settles those pairs. Otherwise the
            // switch further down removes only the kinds its exclusion lists name for newKind.
            if (!forceAdditive && (!Keyboard.IsKeyDown(Key.LeftCtrl)) && (!Keyboard.IsKeyDown(Key.RightCtrl)))
            {
                // Iterates a copy of the keys because Remove changes the dictionary; enumerating
                // Keys directly would throw InvalidOperationException at the first removal.
                foreach (var kind in new List<IDrawingAttribute.DrawingAttributeKind>(this.activeTableDrawingAttributes.Keys))
                {
                    // Removes kind unless it is newKind itself or one of the five Color pairings,
                    // in either order. Example: with {Color, Cycle, SymbolId} stored,
                    // Add(NeedleActions) without Ctrl removes Cycle and SymbolId and keeps Color
                    // for the checks below.
                    if (
                        (kind != newKind) &&
                        !((newKind == IDrawingAttribute.DrawingAttributeKind.NeedleActions) && (kind == IDrawingAttribute.DrawingAttributeKind.Color)) &&
                        !((newKind == IDrawingAttribute.DrawingAttributeKind.Color) && (kind == IDrawingAttribute.DrawingAttributeKind.NeedleActions)) &&
                        !((newKind == IDrawingAttribute.DrawingAttributeKind.PatternElement) && (kind == IDrawingAttribute.DrawingAttributeKind.Color)) &&
                        !((newKind == IDrawingAttribute.DrawingAttributeKind.Color) && (kind == IDrawingAttribute.DrawingAttributeKind.PatternElement)) &&
                        !((newKind == IDrawingAttribute.DrawingAttributeKind.KnittingElement) && (kind == IDrawingAttribute.DrawingAttributeKind.Color)) &&
                        !((newKind == IDrawingAttribute.DrawingAttributeKind.Color) && (kind == IDrawingAttribute.DrawingAttributeKind.KnittingElement)) &&
                        !((newKind == IDrawingAttribute.DrawingAttributeKind.Jacquard) && (kind == IDrawingAttribute.DrawingAttributeKind.Color)) &&
                        !((newKind == IDrawingAttribute.DrawingAttributeKind.Color) && (kind == IDrawingAttribute.DrawingAttributeKind.Jacquard)) &&
                        !((newKind == IDrawingAttribute.DrawingAttributeKind.Color) && (kind == IDrawingAttribute.DrawingAttributeKind.SystemModification)) &&
                        !((newKind == IDrawingAttribute.DrawingAttributeKind.SystemModification) && (kind == IDrawingAttribute.DrawingAttributeKind.Color))
                       )
                    {
                        this.Remove(kind);
                    }

                    if (kind != newKind)
                    {
                        // A system modification may stay beside a colour only when the colour key
                        // is empty and the modification deletes; any other combination removes the
                        // stored colour.
                        if ((newKind == IDrawingAttribute.DrawingAttributeKind.SystemModification) && (kind == IDrawingAttribute.DrawingAttributeKind.Color))
                        {
                            // The indexer cannot throw here: this pair was exempted above, so kind
                            // is still stored.
                            if (this.activeTableDrawingAttributes[kind] is ITableItemRefColor oldColor)
                            {
                                if (value is IDrawingAttributeSystemModificationNeedleData model)
                                {
                                    // Example: a stored colour with an empty key and a new
                                    // modification with DoDelete true make both tests false, so
                                    // the colour stays. A stored colour with a non-empty key is
                                    // removed whatever DoDelete says.
                                    if (oldColor.Key.Key != Key16.Empty.Key || (!model.DoDelete))
                                    {
                                        this.Remove(kind);
                                    }
                                }
                            }
                        }
                        else if ((newKind == IDrawingAttribute.DrawingAttributeKind.Color) && (kind == IDrawingAttribute.DrawingAttributeKind.SystemModification))
                        {
                            // Mirror case: a new colour removes a stored system modification
                            // unless the new colour key is empty and the modification deletes.
                            if (value is ITableItemRefColor color)
                            {
                                if (this.activeTableDrawingAttributes[kind] is IDrawingAttributeSystemModificationNeedleData model)
                                {
                                    if (color.Key.Key != Key16.Empty.Key || (!model.DoDelete))
                                    {
                                        this.Remove(kind);
                                    }
                                }
                            }
                        }
                    }

                    // A colour with a non-empty key cannot stay beside needle actions that
                    // transfer or cast off by loop sinking on either bed; here the stored needle
                    // actions are removed. An empty colour key, or needle actions without those
                    // moves, keep both.
                    if (
                        ((newKind == IDrawingAttribute.DrawingAttributeKind.Color) && (kind == IDrawingAttribute.DrawingAttributeKind.NeedleActions))
                       )
                    {
                        if (this.activeTableDrawingAttributes[kind] is IDrawingAttributeNeedleActions needleAction)
                        {
                            if (value is ITableItemRefColor color)
                            {
                                // A colour counts as present when its key differs from
                                // Key16.Empty's key. An empty key never clashes with transfers.
                                var isColorPresent = !(color.Key.Key == Key16.Empty.Key);

                                // A transfer or cast-off loop sinking on either the front or the
                                // rear needle action is enough.
                                var hasTransfer = needleAction.NeedleActionFront.IsTransfer() ||
                                                  needleAction.NeedleActionRear.IsTransfer() ||
                                                  needleAction.NeedleActionFront.IsCastOffLoopSinking() ||
                                                  needleAction.NeedleActionRear.IsCastOffLoopSinking();

                                if (isColorPresent && hasTransfer)
                                {
                                    this.Remove(kind);
                                }
                            }
                        }
                    }

                    // Mirror case: new needle actions with a transfer or cast-off loop sinking
                    // remove a stored colour whose key is not empty.
                    if (
                        ((newKind == IDrawingAttribute.DrawingAttributeKind.NeedleActions) && (kind == IDrawingAttribute.DrawingAttributeKind.Color))
                       )
                    {
                        if (value is IDrawingAttributeNeedleActions needleAction)
                        {
                            if (this.activeTableDrawingAttributes[kind] is ITableItemRefColor color)
                            {
                                bool isColorPresent = !(color.Key.Key == Key16.Empty.Key);

                                var hasTransfer = needleAction.NeedleActionFront.IsTransfer() ||
                                                  needleAction.NeedleActionRear.IsTransfer() ||
                                                  needleAction.NeedleActionFront.IsCastOffLoopSinking() ||
                                                  needleAction.NeedleActionRear.IsCastOffLoopSinking();

                                if (isColorPresent && hasTransfer)
                                {
                                    this.Remove(kind);
                                }
                            }
                        }
                    }
                }

                // Exclusive mode ends here, so the switch below runs only for additive calls.
                return;
            }

            // Additive mode. Each case removes the kinds that cannot accompany newKind, calling
            // Remove for every listed kind and relying on it to ignore absent ones. A kind without
            // a case removes nothing, and everything else already stored stays.
            switch (newKind)
            {
                case IDrawingAttribute.DrawingAttributeKind.CA:
                case IDrawingAttribute.DrawingAttributeKind.CarriageDirection:
                case IDrawingAttribute.DrawingAttributeKind.CarriageSpeed:
                case IDrawingAttribute.DrawingAttributeKind.CollectionChamberMonitoring:
                case IDrawingAttribute.DrawingAttributeKind.CollectionClamp:
                case IDrawingAttribute.DrawingAttributeKind.Comb:
                case IDrawingAttribute.DrawingAttributeKind.Cycle:
                case IDrawingAttribute.DrawingAttributeKind.HoldDownFront:
                case IDrawingAttribute.DrawingAttributeKind.HoldDownRear:
                case IDrawingAttribute.DrawingAttributeKind.IntarsiaBinding:
                case IDrawingAttribute.DrawingAttributeKind.JacquardNumber:
                case IDrawingAttribute.DrawingAttributeKind.KnittingInRacking:
                case IDrawingAttribute.DrawingAttributeKind.KnittingOut:
                case IDrawingAttribute.DrawingAttributeKind.KnittingSystem:
                case IDrawingAttribute.DrawingAttributeKind.KwLayer:
                case IDrawingAttribute.DrawingAttributeKind.KwNarrowingSequence:
                case IDrawingAttribute.DrawingAttributeKind.KwStructureTransferSequence:
                case IDrawingAttribute.DrawingAttributeKind.LockRearrangeRow:
                case IDrawingAttribute.DrawingAttributeKind.MA:
                case IDrawingAttribute.DrawingAttributeKind.MachineSlow:
                case IDrawingAttribute.DrawingAttributeKind.MachineStop:
                case IDrawingAttribute.DrawingAttributeKind.PresserFootW:
                case IDrawingAttribute.DrawingAttributeKind.PresserFootS:
                case IDrawingAttribute.DrawingAttributeKind.PresserFootCorrection:
                case IDrawingAttribute.DrawingAttributeKind.RackingAdditionalFrontValue:
                case IDrawingAttribute.DrawingAttributeKind.RackingAdditionalRearValue:
                case IDrawingAttribute.DrawingAttributeKind.RackingCorrection:
                case IDrawingAttribute.DrawingAttributeKind.RackingRearType:
                case IDrawingAttribute.DrawingAttributeKind.RackingRearValue:
                case IDrawingAttribute.DrawingAttributeKind.ReclaimingFront:
                case IDrawingAttribute.DrawingAttributeKind.ReclaimingRear:
                case IDrawingAttribute.DrawingAttributeKind.RowNumber:
                case IDrawingAttribute.DrawingAttributeKind.RowNumberVisual:
                case IDrawingAttribute.DrawingAttributeKind.RowUid:
                case IDrawingAttribute.DrawingAttributeKind.SintralFunction:
                case IDrawingAttribute.DrawingAttributeKind.SintralPrint:
                case IDrawingAttribute.DrawingAttributeKind.Stroke:
                case IDrawingAttribute.DrawingAttributeKind.TakeDownAuxiliary:
                case IDrawingAttribute.DrawingAttributeKind.TakeDownFabricSensor:
                case IDrawingAttribute.DrawingAttributeKind.TakeDownMain:
                case IDrawingAttribute.DrawingAttributeKind.TakeDownMainOpen:
                case IDrawingAttribute.DrawingAttributeKind.TransferCastingOffCombine:
                case IDrawingAttribute.DrawingAttributeKind.TransferMultiSystem:
                case IDrawingAttribute.DrawingAttributeKind.TransferSeparateKw:
                case IDrawingAttribute.DrawingAttributeKind.TransferSurrounding:
                case IDrawingAttribute.DrawingAttributeKind.Yci:
                case IDrawingAttribute.DrawingAttributeKind.Ycs:
                case IDrawingAttribute.DrawingAttributeKind.Ydi:
                case IDrawingAttribute.DrawingAttributeKind.Ylc:
                case IDrawingAttribute.DrawingAttributeKind.Ypi:
                case IDrawingAttribute.DrawingAttributeKind.RowRangeMark:
                case IDrawingAttribute.DrawingAttributeKind.SintralRowNo:
                case IDrawingAttribute.DrawingAttributeKind.SystemFunction:
                case IDrawingAttribute.DrawingAttributeKind.LockBorderFixation:
                case IDrawingAttribute.DrawingAttributeKind.WarpCamElementFront:
                case IDrawingAttribute.DrawingAttributeKind.WarpCamElementRear:
                case IDrawingAttribute.DrawingAttributeKind.NeedleBedDistance:
                case IDrawingAttribute.DrawingAttributeKind.Ycli:
                case IDrawingAttribute.DrawingAttributeKind.ColumnCycle:   
                    {
                        // Any control data kind clears the element, Jacquard, global, delete and
                        // transparency choices. It keeps other control data kinds and needle data
                        // such as Color, so control data kinds accumulate with each other.
                        foreach (var item in this.excludedAttributesInControlData)
                        {
                            this.Remove(item);
                        }

                        break;
                    }

                // Keeps elements, needle actions and symbols, and drops the row and table level
                // kinds of the needle data list.
                case IDrawingAttribute.DrawingAttributeKind.Color:
                    {
                        foreach (var item in this.excludedAttributesInNeedleData)
                        {
                            this.Remove(item);
                        }

                        // Same transfer rule as in exclusive mode: a present colour and needle
                        // actions with a transfer or cast-off loop sinking on either bed cannot
                        // both stay, and here the stored needle actions give way to the new
                        // colour.
                        if (this.activeTableDrawingAttributes.TryGetValue(IDrawingAttribute.DrawingAttributeKind.NeedleActions, out var needleAction))
                        {
                            if (needleAction is IDrawingAttributeNeedleActions needleActions)
                            {
                                if (value is ITableItemRefColor color)
                                {
                                    var isColorPresent = !(color.Key.Key == Key16.Empty.Key);

                                    var hasTransfer = needleActions.NeedleActionFront.IsTransfer() ||
                                                      needleActions.NeedleActionRear.IsTransfer() ||
                                                      needleActions.NeedleActionFront.IsCastOffLoopSinking() ||
                                                      needleActions.NeedleActionRear.IsCastOffLoopSinking();

                                    if (isColorPresent && hasTransfer)
                                    {
                                        this.Remove(IDrawingAttribute.DrawingAttributeKind.NeedleActions);
                                    }
                                }
                            }
                        }

                        break;
                    }

                // Clears the needle data list, all control data kinds and the other element kinds,
                // while Color and ShapeAttribute stay. Example: with {Color, Cycle, SymbolId}
                // stored, AddAdditive(KnittingElement) removes Cycle and SymbolId and keeps Color.
                case IDrawingAttribute.DrawingAttributeKind.KnittingElement:
                    {
                        foreach (var item in this.excludedAttributesWithKe)
                        {
                            this.Remove(item);
                        }

                        break;
                    }

                // Clears the needle data list and the element, symbol, Jacquard table item and
                // transparency kinds, then checks the stored colour.
                case IDrawingAttribute.DrawingAttributeKind.NeedleActions:
                    {
                        foreach (var item in this.excludedAttributesWithNeedleAction)
                        {
                            this.Remove(item);
                        }

                        // Mirror rule: the new needle actions win, and a stored colour with a
                        // non-empty key is removed when they transfer or cast off by loop sinking.
                        if (this.activeTableDrawingAttributes.TryGetValue(IDrawingAttribute.DrawingAttributeKind.Color, out var color))
                        {
                            if (value is IDrawingAttributeNeedleActions needleActions)
                            {
                                if (color is ITableItemRefColor colorItem)
                                {
                                    var isColorPresent = !(colorItem.Key.Key == Key16.Empty.Key);

                                    var hasTransfer = needleActions.NeedleActionFront.IsTransfer() ||
                                                      needleActions.NeedleActionRear.IsTransfer() ||
                                                      needleActions.NeedleActionFront.IsCastOffLoopSinking() ||
                                                      needleActions.NeedleActionRear.IsCastOffLoopSinking();

                                    if (isColorPresent && hasTransfer)
                                    {
                                        this.Remove(IDrawingAttribute.DrawingAttributeKind.Color);
                                    }
                                }
                            }
                        }

                        break;
                    }

                // Removes the kinds in the needle data list. Control data and element choices stay
                // beside the new needle range marks.
                case IDrawingAttribute.DrawingAttributeKind.NeedleRangeMarks:
                    {
                        foreach (var item in this.excludedAttributesInNeedleData)
                        {
                            if (item != IDrawingAttribute.DrawingAttributeKind.NeedleActions)
                            {
                                this.Remove(item);
                            }
                        }

                        break;
                    }

                // Same removals as for a knitting element, except that a stored knitting element
                // is removed too and the pattern element itself is not.
                case IDrawingAttribute.DrawingAttributeKind.PatternElement:
                    {
                        foreach (var item in this.excludedAttributesWithPe)
                        {
                            this.Remove(item);
                        }

                        break;
                    }

                // Front and rear stitch length remove the control data exclusion kinds but spare
                // knitting and pattern elements, so a stitch length can be layered on an element.
                // Example: with {KnittingElement, Jacquard} stored, AddAdditive(StitchLengthFront)
                // keeps KnittingElement and removes Jacquard.
                case IDrawingAttribute.DrawingAttributeKind.StitchLengthFront:
                case IDrawingAttribute.DrawingAttributeKind.StitchLengthRear:
                    {
                        foreach (var item in this.excludedAttributesInControlData)
                        {
                            if (!(
                                (item == IDrawingAttribute.DrawingAttributeKind.NeedleActions) ||
                                (item == IDrawingAttribute.DrawingAttributeKind.KnittingElement) ||
                                 (item == IDrawingAttribute.DrawingAttributeKind.PatternElement)
                                ))
                            {
                                this.Remove(item);
                            }
                        }

                        break;
                    }

                // Unlike the case above, knitting and pattern elements are removed here, and only
                // NeedleActions is spared. Example: with {KnittingElement} stored,
                // AddAdditive(StitchLengthSecondFront) removes it.
                case IDrawingAttribute.DrawingAttributeKind.StitchLengthSecondFront:
                case IDrawingAttribute.DrawingAttributeKind.StitchLengthSecondRear:
                    {
                        foreach (var item in this.excludedAttributesInControlData)
                        {
                            if (!(
                                (item == IDrawingAttribute.DrawingAttributeKind.NeedleActions)
                                ))
                            {
                                this.Remove(item);
                            }
                        }

                        break;
                    }

                // A symbol removes the needle data list, the element and needle action kinds, the
                // shape attribute and the global and delete kinds.
                case IDrawingAttribute.DrawingAttributeKind.SymbolId:
                    {
                        foreach (var item in this.excludedAttributesWithSymbolId)
                        {
                            this.Remove(item);
                        }

                        break;
                    }

                // Drops the symbol, global, delete, transparency and warp rotation kinds. It then
                // settles the inside/outside form choice against the new value and, on the Ctrl
                // path only, writes the shape flags back.
                case IDrawingAttribute.DrawingAttributeKind.ShapeAttribute:
                    {
                        foreach (var item in this.excludedAttributesWithShapeAttribute)
                        {
                            this.Remove(item);
                        }

                        // An outside-form choice and a shape assignment that does not delete
                        // exclude each other. An inside-form choice is never removed here.
                        if (this.activeTableDrawingAttributes.ContainsKey(IDrawingAttribute.DrawingAttributeKind.InsideOutsideForm))
                        {
                            if (this.activeTableDrawingAttributes[IDrawingAttribute.DrawingAttributeKind.InsideOutsideForm] is IDrawingAttributeInsideOutsideForm inOut)
                            {
                                // The "as" cast yields null when value is not form needle data;
                                // such a value leaves the outside-form choice in place, as in
                                // DictionaryDrawingAttributes.
                                var model = value as IDrawingAttributeFormNeedleData;

                                if (inOut.IsOutsideForm && model != null && !model.DoDelete)
                                {
                                    this.Remove(IDrawingAttribute.DrawingAttributeKind.InsideOutsideForm);
                                }
                            }
                        }

                        // Beyond this point only the Ctrl-held path of Add continues; AddAdditive
                        // stops after the removals.
                        if (forceAdditive)
                        {
                            return;
                        }

                        // Values that are not form needle data need no flag handling.
                        if (!(value is IDrawingAttributeFormNeedleData model1))
                        {
                            return;
                        }

                        // A non-empty flag set is written back through CheckAndSetShapeFlags and
                        // announced as a ShapeAttribute change. This Changed fires before Add
                        // stores the new value, and Add raises Changed for ShapeAttribute again
                        // afterwards. An empty flag set skips both steps.
                        if (model1.FormFlags /* & (~(FormFlags.AntiClipping | FormFlags.ModuleRegion)): other version's form flags, no such bits here */ != 0)
                        {
                            // Sonderbehandlung ModuleRegion gemischt wegfiltern
                            // darauf achten, dass alles andere bereits wegasugefiltert worden ist
                            var formFlags = model1.FormFlags; // & (~(FormFlags.ModuleRegion)): other version's form flag, no such bit here
                            model1.CheckAndSetShapeFlags(formFlags);
                            this.changedEvent.FireEvent(this, new EventArgs<IDrawingAttribute.DrawingAttributeKind>(IDrawingAttribute.DrawingAttributeKind.ShapeAttribute));
                        }
                        else if (false /* (model1.FormFlags & (FormFlags.ModuleRegion)) == (FormFlags.ModuleRegion): other version's form flag */)
                        {
                            if (this.activeTableDrawingAttributes.ContainsKey(IDrawingAttribute.DrawingAttributeKind.FormBorderColor))
                            {
                                this.Remove(IDrawingAttribute.DrawingAttributeKind.FormBorderColor);
                            }

                            if (this.activeTableDrawingAttributes.ContainsKey(IDrawingAttribute.DrawingAttributeKind.FormMark))
                            {
                                this.Remove(IDrawingAttribute.DrawingAttributeKind.FormMark);
                            }

                            model1.ModuleRegionHost = null;

                            // Wenn der Shape Anteil Modulregion ist, möchte der Anwender in der Regel auch gleich die Modulregion sehen
                            // Weil die im Hand Renderer aber nur bei Vergabe der Formarkierung aufgegriffen wird, wird an dieser Stelle in der Methode
                            // ein CheckAndSetShapeFlags durchgeführt
                            var formFlags = FormFlags.Empty; // model1.FormFlags & ((FormFlags.AntiClipping | FormFlags.ModuleRegion)): other version's form flags, no such bits here
                            model1.CheckAndSetShapeFlags(formFlags);
                            this.changedEvent.FireEvent(this, new EventArgs<IDrawingAttribute.DrawingAttributeKind>(IDrawingAttribute.DrawingAttributeKind.ShapeAttribute));
                        }

                        break;
                    }

                // ToArray fixes the key list before Where and ForEach run. Where is lazy, so
                // filtering the live Keys would enumerate while Remove changes the dictionary and
                // would throw. Example: with {Color, Cycle, GlobalControlData} stored,
                // AddAdditive(GlobalNeedleData) removes Color and Cycle and keeps
                // GlobalControlData.
                case IDrawingAttribute.DrawingAttributeKind.GlobalControlData:
                case IDrawingAttribute.DrawingAttributeKind.GlobalNeedleData:
                    {
                        // Workaround:
                        // Löscht immer alle globalen Nadel- bzw. Maschinenbefehle. Achtung, wenn wir jemals die Annahme aufgeben, dass
                        // sowohl GlobalNeedleData und GlobalControlData nur als einzelnes Item der ToolboxList auftreten, dann
                        // ist die enumerable.Where-Anweisung neu zu schreiben
                        activeTableDrawingAttributes.Keys.ToArray().Where(a => ((a != IDrawingAttribute.DrawingAttributeKind.GlobalNeedleData) &&
                                                                                (a != IDrawingAttribute.DrawingAttributeKind.GlobalControlData)))
                                                                   .ForEach(a => this.Remove(a));

                        break;
                    }

                // Walks every DrawingAttributeKind value instead of the stored keys, removing all
                // but JacquardTableItem. Absent kinds cost only a lookup, and no snapshot is
                // needed because the loop enumerates enum values, not the dictionary.
                case IDrawingAttribute.DrawingAttributeKind.JacquardTableItem:
                    {
                        foreach (IDrawingAttribute.DrawingAttributeKind attribute in Enum.GetValues(typeof(IDrawingAttribute.DrawingAttributeKind)))
                        {
                            if (attribute != IDrawingAttribute.DrawingAttributeKind.JacquardTableItem)
                            {
                                this.Remove(attribute);
                            }
                        }

                        break;
                    }

                // A form border colour or form mark drops an outside-form choice. On the Ctrl
                // path, with a stored shape model, that model's flags are written back and a
                // ShapeAttribute Changed fires before Add stores the new mark.
                case IDrawingAttribute.DrawingAttributeKind.FormBorderColor:
                case IDrawingAttribute.DrawingAttributeKind.FormMark:
                    {
                        if (this.activeTableDrawingAttributes.ContainsKey(IDrawingAttribute.DrawingAttributeKind.InsideOutsideForm))
                        {
                            if (this.activeTableDrawingAttributes[IDrawingAttribute.DrawingAttributeKind.InsideOutsideForm] is IDrawingAttributeInsideOutsideForm inOut)
                            {
                                if (inOut.IsOutsideForm)
                                {
                                    this.Remove(IDrawingAttribute.DrawingAttributeKind.InsideOutsideForm);
                                }
                            }
                        }

                        // AddAdditive, or a store without ShapeAttribute, ends here.
                        if ((forceAdditive) || (!this.activeTableDrawingAttributes.ContainsKey(IDrawingAttribute.DrawingAttributeKind.ShapeAttribute)))
                        {
                            return;
                        }

                        // A stored ShapeAttribute that is not form needle data leaves nothing to
                        // rewrite.
                        if (!(this.activeTableDrawingAttributes[IDrawingAttribute.DrawingAttributeKind.ShapeAttribute] is IDrawingAttributeFormNeedleData model))
                        {
                            return;
                        }

                        var formFlags = model.FormFlags; // & (~(FormFlags.ModuleRegion)): other version's form flag, no such bit here

                        model.CheckAndSetShapeFlags(formFlags);
                        this.changedEvent.FireEvent(this, new EventArgs<IDrawingAttribute.DrawingAttributeKind>(IDrawingAttribute.DrawingAttributeKind.ShapeAttribute));

                        break;
                    }

                // Choosing inside form removes nothing. Choosing outside form removes the form
                // mark, the form border colour and the shape attribute, the counterpart of the
                // removals in the ShapeAttribute and form mark cases.
                case IDrawingAttribute.DrawingAttributeKind.InsideOutsideForm:
                    {
                        if (!(value is IDrawingAttributeInsideOutsideForm inOut))
                        {
                            return;
                        }

                        if (!inOut.IsOutsideForm)
                        {
                            return;
                        }

                        this.Remove(IDrawingAttribute.DrawingAttributeKind.FormMark);
                        this.Remove(IDrawingAttribute.DrawingAttributeKind.FormBorderColor);
                        this.Remove(IDrawingAttribute.DrawingAttributeKind.ShapeAttribute);

                        break;
                    }

                // GlobalDeleteFinishingLayer and PendingFormTransparency exclude each other:
                // adding either one removes the other.
                case IDrawingAttribute.DrawingAttributeKind.GlobalDeleteFinishingLayer:
                    {
                        this.Remove(IDrawingAttribute.DrawingAttributeKind.PendingFormTransparency);

                        break;
                    }

                case IDrawingAttribute.DrawingAttributeKind.PendingFormTransparency:
                    {
                        this.Remove(IDrawingAttribute.DrawingAttributeKind.GlobalDeleteFinishingLayer);

                        break;
                    }
            }
        }

        /// <summary>
        /// Recomputes all three flags from scratch from the current keys after every change, so no
        /// earlier state lingers. Only the presence of a key counts, not its value, so a null
        /// stored under Color still sets HasSimpleNeedleData.
        /// </summary>
        private void UpdateFlags()
        {
            this.HasSimpleNeedleData = false;

            foreach (var attribute in this.activeTableDrawingAttributes.Keys)
            {
                switch (attribute)
                {
                    case IDrawingAttribute.DrawingAttributeKind.Color:
                    case IDrawingAttribute.DrawingAttributeKind.NeedleActions:
                    case IDrawingAttribute.DrawingAttributeKind.SymbolId:
                    case IDrawingAttribute.DrawingAttributeKind.ShapeAttribute:
                    case IDrawingAttribute.DrawingAttributeKind.GlobalNeedleData:
                    case IDrawingAttribute.DrawingAttributeKind.GlobalDelete:
                    case IDrawingAttribute.DrawingAttributeKind.GlobalDeleteFinishingLayer:
                    case IDrawingAttribute.DrawingAttributeKind.PendingFormTransparency:
                    case IDrawingAttribute.DrawingAttributeKind.InsideOutsideForm:

                        this.HasSimpleNeedleData = true;
                        break;
                }
            }

            this.HasComplexNeedleData = false;

            // Stays true once set; the loop has no early exit but changes nothing after the first
            // match.
            foreach (var attribute in this.activeTableDrawingAttributes.Keys)
            {
                if (
                    (attribute == IDrawingAttribute.DrawingAttributeKind.WarpRotation) ||
                    (attribute == IDrawingAttribute.DrawingAttributeKind.WarpYcColor)
                   )
                {
                    this.HasComplexNeedleData = true;
                }
            }

            this.HasControlData = false;

            // Scans every ControlDataKind, maps it through GetDrawingAttributeKind and stops at
            // the first stored match. Example: with {Cycle} stored, ControlDataKind.Cycles maps to
            // Cycle, the key is found, and HasControlData becomes true.
            foreach (ControlDataKind controlDataKind in Enum.GetValues(typeof(ControlDataKind)))
            {
                var kind = this.GetDrawingAttributeKind(controlDataKind);

                if (this.activeTableDrawingAttributes.ContainsKey(kind))
                {
                    this.HasControlData = true;
                    break;
                }
            }

            // No ControlDataKind maps to GlobalControlData, so that key is checked on its own.
            if (!this.HasControlData)
            {
                this.HasControlData = this.activeTableDrawingAttributes.ContainsKey(IDrawingAttribute.DrawingAttributeKind.GlobalControlData);
            }
        }

        /// <summary>
        /// Subscribes to the owning table of a single table item reference, so the removal of that
        /// item can drop the entry. Lists of references, models and null are not ITableItemRefBase
        /// and get no subscription. Each attach is paired with DetachEvents on replace, Remove and
        /// Clear; while subscribed, the table's event keeps a reference to this object.
        /// </summary>
        private void AttachEvents(object value)
        {
            if (value is ITableItemRefBase iTree)
            {
                if (iTree.Table != null)
                {
                    iTree.Table.TableCollectionChanged += this.Table_TableCollectionChanged;
                }
            }
        }

        /// <summary>
        /// Undoes AttachEvents for the same value. It must see the same Table as at attach time, or
        /// the handler stays on the old table.
        /// </summary>
        private void DetachEvents(object value)
        {
            if (value is ITableItemRefBase iTree)
            {
                if (iTree.Table != null)
                {
                    iTree.Table.TableCollectionChanged -= this.Table_TableCollectionChanged;
                }
            }
        }

        /// <summary>
        /// Drops the stored entry when the very item it references is removed from its table. Only
        /// a Removed change whose item belongs to the raising table counts. The table kind is
        /// mapped back to a drawing attribute kind, and the entry is removed only when its value is
        /// that same instance, so an entry holding another item of the same table survives. Remove
        /// in turn detaches the subscription.
        /// </summary>
        private void Table_TableCollectionChanged(object sender, EventArgs<Enum, ITableItemRefBase> e)
        {
            if (e.FirstArgument is TableChangeType)
            {
                var tableChangeType = (TableChangeType)(object)e.FirstArgument;

                if ((tableChangeType == TableChangeType.Removed) && (e.SecondArgument.Table == sender) && (e.SecondArgument.Table != null))
                {
                    // First of all, determine the kind of the belonging drawing attribute (table kind is not sufficient here!)
                    // stitchLengthTable, needle * stitchLength....!
                    var kind = this.GetDrawingAttributeKind(e.SecondArgument.Table.Kind);

                    // Because of the needles itself have no drawing attribute, we have to use fortunately the needle item (and the based table item) as drawing attribute within this list.
                    if (this.activeTableDrawingAttributes.TryGetValue(kind, out var currentDrawingAttribute))
                    {
                        // Lists of references are not ITableItemRefBase, so an entry holding a
                        // list is never dropped here.
                        if (currentDrawingAttribute is ITableItemRefBase itemRef)
                        {
                            // ReferenceEquals rather than Equals: an equal but distinct item does
                            // not trigger removal.
                            if (ReferenceEquals(itemRef, e.SecondArgument))
                            {
                                this.Remove(kind);
                            }
                        }
                    }
                }
            }
        }
    }
}
