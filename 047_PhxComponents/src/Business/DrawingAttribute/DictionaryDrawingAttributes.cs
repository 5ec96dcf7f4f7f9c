/*
 * Keeps the set of drawing attributes active for one draw operation in a dictionary keyed by
 * DrawingAttributeKind, and keeps that set consistent as attributes are added, toggled, removed or
 * cleared. Each add first runs RemoveIncompatibleItems, then stores the value, subscribes to its
 * table's change notifications and recomputes the Has* flags. RemoveIncompatibleItems either drops
 * almost everything (plain click) or drops only the kinds that conflict with the new one, using
 * exclusion lists built in the constructor (Ctrl held without C or X, or an additive add).
 * PreviewChange is raised before each mutation and Changed after it, and factor changes of the
 * current repetition element are relayed. The class also maps between attribute, control-data,
 * needle-data and table kinds, turns stored table references into control-data objects, and can
 * park the whole set in numbered memory slots and bring it back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Extensions;

namespace Phx.Components.Business.DrawingAttribute
{
    // Enthält alle Zeichenattribute für einen Draw Vorgang
    internal class DictionaryDrawingAttributes : ViewModelBase, IDictionaryDrawingAttributes
    {
        #region Private Fields

        /// <summary>
        /// The live attribute set. Each kind holds at most one value, which may be a single table
        /// reference, a list of references, an attribute object or null. Every mutation goes
        /// through Add, AddAdditive, Remove or Clear so that events, flags and table subscriptions
        /// stay in step; writing to this dictionary directly would skip all of them.
        /// </summary>
        private readonly Dictionary<DrawingAttributeKind, object> activeDrawingAttributes
            = new Dictionary<DrawingAttributeKind, object>();

        /// <summary>
        /// Marker for "no layer". GetKwInfosOfComplexElement compares the drawing area's
        /// KwLayerMode against it to decide whether to project onto a layer. It also uses it as the
        /// start and end layer whenever the first design row carries no layer.
        /// </summary>
        private const KwLayer NoLayer = (KwLayer)0xFE; // KwLayer.Unknown (other version: no "no layer" member)

        /// <summary>
        /// Raised after a kind has been added or removed, once per former key on Clear, and for
        /// ShapeAttribute whenever RemoveIncompatibleItems rewrites form flags in place.
        /// </summary>
        private readonly WeakEvent changedEvent = new WeakEvent();

        /// <summary>
        /// Raised only by Add, for a knitting element that is not written into the dictionary
        /// because its module is not a form module. Listeners receive both the key and the value,
        /// since they cannot read the value back from this set.
        /// </summary>
        private readonly WeakEvent changedEventForTableGlobalStatus = new WeakEvent();
        /// <summary>
        /// Kinds removed when a row control-data attribute is added in targeted mode. Like the
        /// other exclusion lists, it is filled once in the constructor and only read afterwards.
        /// </summary>
        private readonly List<DrawingAttributeKind> excludedAttributesInControlData = new List<DrawingAttributeKind>();
        /// <summary>
        /// Kinds removed when a colour or a needle range mark is added in targeted mode. It is also
        /// the seed that the other needle-side lists copy.
        /// </summary>
        private readonly List<DrawingAttributeKind> excludedAttributesInNeedleData = new List<DrawingAttributeKind>();
        /// <summary>
        /// Targeted-mode removals for a new knitting element. It combines the needle-data list,
        /// almost all row control data and the other needle-side kinds.
        /// </summary>
        private readonly List<DrawingAttributeKind> excludedAttributesWithKe;
        /// <summary>
        /// Targeted-mode removals for new needle actions. They are derived from the needle-data
        /// list in the constructor.
        /// </summary>
        private readonly List<DrawingAttributeKind> excludedAttributesWithNeedleAction;
        /// <summary>
        /// Targeted-mode removals for a new pattern element. It is the knitting-element list with
        /// the two element kinds swapped.
        /// </summary>
        private readonly List<DrawingAttributeKind> excludedAttributesWithPe;
        /// <summary>
        /// Targeted-mode removals for a new shape attribute. The constructor replaces the empty
        /// initial list with a copy of the needle-data list plus extras.
        /// </summary>
        private readonly List<DrawingAttributeKind> excludedAttributesWithShapeAttribute = new List<DrawingAttributeKind>();
        /// <summary>
        /// Targeted-mode removals for a new symbol. They are derived from the needle-data list in
        /// the constructor.
        /// </summary>
        private readonly List<DrawingAttributeKind> excludedAttributesWithSymbolId;
        /// <summary>
        /// Row control-data kinds that cannot be combined with a knitting or pattern element. This
        /// list is only used to build excludedAttributesWithKe and, through it,
        /// excludedAttributesWithPe.
        /// </summary>
        private readonly List<DrawingAttributeKind> excludedControlDataAttributesWithKe = new List<DrawingAttributeKind>();
        /// <summary>
        /// Raised before any mutation with the affected key, or with None from Clear. Listeners can
        /// therefore capture the state before it changes.
        /// </summary>
        private readonly WeakEvent previewChangeEvent = new WeakEvent();
        /// <summary>
        /// Re-raised with this instance as sender, and empty arguments, whenever the current
        /// repetition element reports a changed repetition factor.
        /// </summary>
        private readonly WeakEvent repetitionElementFactorChanged = new WeakEvent("GlobalStatus.RepetitionElementFactor.Changed");
        /// <summary>
        /// Backing field for CurrentActiveRepetitionElement. Only the property setter assigns it,
        /// because the setter also moves the factor-change subscription.
        /// </summary>
        private IDrawingAttributeRepetitionElement currentActiveRepetitionElement;
        /// <summary>
        /// Parked copies of the attribute set, keyed by memory slot (0 by default). Each slot holds
        /// the same value references the live set had when it was stored, so later in-place changes
        /// to those objects are visible in the slot as well.
        /// </summary>
        private Dictionary<int, Dictionary<DrawingAttributeKind, object>> memorizedDrawingAttributes
            = new Dictionary<int, Dictionary<DrawingAttributeKind, object>>();

        #endregion

        #region Initialization

        /// <summary>
        /// Builds the exclusion lists. The base lists must be complete before the derived lists are
        /// made, because the derived lists are copies taken here; anything added to a base list
        /// afterwards would not reach them.
        /// </summary>
        public DictionaryDrawingAttributes()
        {
            // Einträge von ControlData
            // ControlBoxes
            excludedAttributesInControlData.Add(DrawingAttributeKind.KnittingElement);
            excludedAttributesInControlData.Add(DrawingAttributeKind.PatternElement);
            excludedAttributesInControlData.Add(DrawingAttributeKind.NeedleRangeMarks);
            excludedAttributesInControlData.Add(DrawingAttributeKind.Jacquard);
            excludedAttributesInControlData.Add(DrawingAttributeKind.GlobalControlData);
            excludedAttributesInControlData.Add(DrawingAttributeKind.JacquardTableItem);
            excludedAttributesInControlData.Add(DrawingAttributeKind.GlobalDelete);
            excludedAttributesInControlData.Add(DrawingAttributeKind.GlobalDeleteFinishingLayer);
            excludedAttributesInControlData.Add(DrawingAttributeKind.PendingFormTransparency);
            excludedAttributesInControlData.Add(DrawingAttributeKind.NdTransparency);
            excludedAttributesInControlData.Add(DrawingAttributeKind.ColumnCycle);
            excludedAttributesInControlData.Add(DrawingAttributeKind.Jacquard);

            // Einträge von NeedleData
            // ControlBoxes
            excludedAttributesInNeedleData.Add(DrawingAttributeKind.JacquardNumber);
            excludedAttributesInNeedleData.Add(DrawingAttributeKind.RowNumber);
            excludedAttributesInNeedleData.Add(DrawingAttributeKind.RowNumberVisual);
            excludedAttributesInNeedleData.Add(DrawingAttributeKind.RowUid);
            excludedAttributesInNeedleData.Add(DrawingAttributeKind.SintralRowNo);
            excludedAttributesInNeedleData.Add(DrawingAttributeKind.GlobalNeedleData);
            excludedAttributesInNeedleData.Add(DrawingAttributeKind.JacquardTableItem);
            excludedAttributesInNeedleData.Add(DrawingAttributeKind.GlobalDelete);
            excludedAttributesInNeedleData.Add(DrawingAttributeKind.GlobalDeleteFinishingLayer);
            excludedAttributesInNeedleData.Add(DrawingAttributeKind.PendingFormTransparency);
            excludedAttributesInNeedleData.Add(DrawingAttributeKind.NdTransparency);
            excludedAttributesInNeedleData.Add(DrawingAttributeKind.ColumnCycle);
            excludedAttributesInNeedleData.Add(DrawingAttributeKind.Jacquard);

            // Elementen
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.CarriageDirection);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.CarriageSpeed);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.CollectionChamberMonitoring);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.CollectionClamp);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.Comb);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.Cycle);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.ColumnCycle);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.HoldDownFront);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.HoldDownRear);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.IntarsiaBinding);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.JacquardNumber);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.KnittingInRacking);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.KnittingOut);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.KnittingSystem);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.KwLayer);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.KwNarrowingSequence);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.KwStructureTransferSequence);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.LockRearrangeRow);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.MA);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.MachineSlow);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.MachineStop);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.PresserFootW);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.PresserFootE);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.PresserFootS);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.PresserFootCorrection);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.RackingAdditionalFrontValue);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.RackingAdditionalRearValue);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.RackingCorrection);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.RackingRearType);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.RackingRearValue);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.ReclaimingFront);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.ReclaimingRear);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.RowNumber);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.RowNumberVisual);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.RowUid);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.SintralFunction);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.SintralPrint);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.RowRangeMark);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.Stroke);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.TakeDownAuxiliary);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.TakeDownFabricSensor);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.TakeDownMain);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.TakeDownMainOpen);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.TransferCastingOffCombine);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.TransferMultiSystem);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.TransferSeparateKw);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.TransferSurrounding);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.Yci);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.Ycli);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.Ycs);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.Ydi);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.Ypi);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.YcPreset);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.SintralRowNo);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.CheckAreaYcOffset);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.GlobalControlData);        // Globale ControlData jeglicher Art
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.JacquardTableItem);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.SystemFunction);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.LockBorderFixation);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.NdTransparency);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.WarpCamElementFront);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.WarpCamElementRear);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.NeedleBedDistance);
            excludedControlDataAttributesWithKe.Add(DrawingAttributeKind.Jacquard);

            // Needle actions drop the needle-data kinds plus knitting element, pattern element and
            // symbol. Colour is in none of these lists, so it survives here; the NeedleActions
            // case in RemoveIncompatibleItems then decides about colour separately.
            excludedAttributesWithNeedleAction = new List<DrawingAttributeKind>(excludedAttributesInNeedleData);
            excludedAttributesWithNeedleAction.Remove(DrawingAttributeKind.NeedleActions);
            excludedAttributesWithNeedleAction.Add(DrawingAttributeKind.KnittingElement);
            excludedAttributesWithNeedleAction.Add(DrawingAttributeKind.PatternElement);
            excludedAttributesWithNeedleAction.Add(DrawingAttributeKind.SymbolId);

            // A symbol drops the needle-data kinds plus knitting element, pattern element, needle
            // actions and shape attribute. This leaves colour as the only needle-side companion it
            // can keep.
            excludedAttributesWithSymbolId = new List<DrawingAttributeKind>(excludedAttributesInNeedleData);
            excludedAttributesWithSymbolId.Remove(DrawingAttributeKind.SymbolId);
            excludedAttributesWithSymbolId.Add(DrawingAttributeKind.KnittingElement);
            excludedAttributesWithSymbolId.Add(DrawingAttributeKind.PatternElement);
            excludedAttributesWithSymbolId.Add(DrawingAttributeKind.NeedleActions);
            excludedAttributesWithSymbolId.Add(DrawingAttributeKind.ShapeAttribute);

            // Starts from the needle-data list and adds every row control-data kind that conflicts
            // with an element, then the other needle-side kinds. Colour, the stitch-length kinds
            // and several others are not in the result, so they stay when a knitting element
            // arrives.
            excludedAttributesWithKe = new List<DrawingAttributeKind>(excludedAttributesInNeedleData);
            excludedAttributesWithKe.Remove(DrawingAttributeKind.KnittingElement);
            excludedAttributesWithKe.AddRange(excludedControlDataAttributesWithKe);
            excludedAttributesWithKe.Add(DrawingAttributeKind.NeedleActions);
            excludedAttributesWithKe.Add(DrawingAttributeKind.PatternElement);
            excludedAttributesWithKe.Add(DrawingAttributeKind.SymbolId);
            excludedAttributesWithKe.Add(DrawingAttributeKind.NeedleRangeMarks);

            // The copy is taken after the knitting-element list is complete. Swapping the two
            // element kinds makes a new pattern element evict a stored knitting element, while its
            // own kind is left for Add to overwrite.
            excludedAttributesWithPe = new List<DrawingAttributeKind>(excludedAttributesWithKe);
            excludedAttributesWithPe.Remove(DrawingAttributeKind.PatternElement);
            excludedAttributesWithPe.Add(DrawingAttributeKind.KnittingElement);

            // A shape attribute drops the needle-data kinds, the symbol and warp rotation. Colour
            // and needle actions are kept, so form data can be drawn together with them.
            excludedAttributesWithShapeAttribute = new List<DrawingAttributeKind>(excludedAttributesInNeedleData);
            excludedAttributesWithShapeAttribute.Add(DrawingAttributeKind.SymbolId);
            excludedAttributesWithShapeAttribute.Add(DrawingAttributeKind.WarpRotation);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The repetition element whose factor changes are relayed through
        /// RepetitionElementFactorChanged. Add, AddAdditive, Remove and Clear set or clear it as
        /// elements come and go.
        /// </summary>
        public IDrawingAttributeRepetitionElement CurrentActiveRepetitionElement
        {
            get => currentActiveRepetitionElement;
            set
            {
                // Assigning the instance that is already current does nothing: no resubscription
                // and no property-change notification.
                if (ReferenceEquals(currentActiveRepetitionElement, value))
                {
                    return;
                }

                // The old element is unsubscribed before it is replaced, so it stops reaching this
                // instance through CurrentActiveRepetitionElementOnChangedRepetitionFactor.
                if (currentActiveRepetitionElement != null)
                {
                    currentActiveRepetitionElement.ChangedRepetitionFactor -= CurrentActiveRepetitionElementOnChangedRepetitionFactor;
                }

                currentActiveRepetitionElement = value;

                // A null assignment only unsubscribes, which is how Remove and Clear stop the
                // relay.
                if (currentActiveRepetitionElement != null)
                {
                    currentActiveRepetitionElement.ChangedRepetitionFactor += CurrentActiveRepetitionElementOnChangedRepetitionFactor;
                }

                // Listeners bound to the property are notified after the subscription has moved,
                // so they see a consistent element.
                OnAutoPropertyChanged(nameof(CurrentActiveRepetitionElement));
            }
        }

        #endregion

        #region IDictionaryDrawingAttributes Members

        /// <summary>
        /// Subscriptions are kept in the WeakEvent fields rather than in delegate fields; the add
        /// and remove accessors forward to them.
        /// </summary>
        public event EventHandler RepetitionElementFactorChanged
        {
            add => repetitionElementFactorChanged.Add(value);
            remove => repetitionElementFactorChanged.Remove(value);
        }

        public event EventHandler<EventArgs<DrawingAttributeKind>> PreviewChange
        {
            add => previewChangeEvent.Add(value);
            remove => previewChangeEvent.Remove(value);
        }

        public event EventHandler<EventArgs<DrawingAttributeKind>> Changed
        {
            add => changedEvent.Add(value);
            remove => changedEvent.Remove(value);
        }

        public event EventHandler<EventArgs<DrawingAttributeKind, object>> ChangedForTableGlobalStatus
        {
            add => changedEventForTableGlobalStatus.Add(value);
            remove => changedEventForTableGlobalStatus.Remove(value);
        }

        /// <summary>
        /// Main add path, also reached through the indexer setter and through Toggle. Order:
        /// PreviewChange, removal of incompatible kinds (depends on keys held), repetition
        /// bookkeeping, detach of the old value, store, attach, flags, insert-mode updates, Changed
        /// and, for a non-form knitting element, ChangedForTableGlobalStatus. A later step relies
        /// on the earlier ones, such as the flags reading the stored key.
        /// </summary>
        public void Add(DrawingAttributeKind key, object value)
        {
            previewChangeEvent?.FireEvent(this, new EventArgs<DrawingAttributeKind>(key));

            // Runs before storing so the removals see the previous set. Each removal raises its
            // own PreviewChange and Changed pair, nested inside this add's pair.
            RemoveIncompatibleItems(key, value, false);

            var isLeadingDrawingAttribute = false;
            // A value that is a repetition element becomes the current one. A non-repetition
            // knitting or pattern element clears it, while any other kind leaves it as it is.
            if (value is IDrawingAttributeRepetitionElement repetitionElement)
            {
                CurrentActiveRepetitionElement = repetitionElement;
            }
            else if (CurrentActiveRepetitionElement != null)
            {
                if (key == DrawingAttributeKind.KnittingElement || key == DrawingAttributeKind.PatternElement)
                {
                    CurrentActiveRepetitionElement = null;
                }
            }

            // The old value's table subscription is released before the value is overwritten.
            // Without this, the handler stays on a table this set may no longer reference.
            if (activeDrawingAttributes.ContainsKey(key))
            {
                DetachEvents(activeDrawingAttributes[key]);
            }

            // A knitting element is written into the dictionary only when its module is a form
            // module. Otherwise it is flagged as leading and handed on through
            // ChangedForTableGlobalStatus at the end, without being stored.
            if (key == DrawingAttributeKind.KnittingElement)
            {
                // The cast throws InvalidCastException when the value is not a
                // DrawingAttributeKnittingElement, and a null value fails on the member access
                // that follows.
                var ke = (DrawingAttributeKnittingElement)value;
                if (false /* ke.ModuleRegionHost.Module.ModuleType == ModuleTypes.HalfGauge: other version */ ||
                    ke.ModuleRegionHost.Module.IsFormModule ||
                    false /* ke.ModuleRegionHost.Module.ModuleType == ModuleTypes.Terry: other version */ ||
                    false /* ke.ModuleRegionHost.Module.ModuleType == ModuleTypes.SpacerTemporary: other version */)
                {
                    activeDrawingAttributes[key] = value;
                }
                else
                {
                    isLeadingDrawingAttribute = true;
                }
            }
            else
            {
                // Every kind other than KnittingElement is stored as given, null included,
                // replacing any earlier value for the same key.
                activeDrawingAttributes[key] = value;
            }

            // Subscribes only when the value is a table reference with a table. This lets a later
            // removal of that item from its table remove the attribute as well.
            AttachEvents(value);
            // Flags are recomputed after the store so that HasComplexNeedleData and the other
            // flags reflect the new key.
            UpdateFlags();

            // Only a new pattern element changes the insert/replace display, so other keys skip
            // this call.
            if (key == DrawingAttributeKind.PatternElement)
            {
                UpdateDrawingInsertMode();
            }

            // When colour and pattern element are both present, the single-colour replacement
            // shown by the insert mode is refreshed, whichever of the two arrived last.
            if ((key == DrawingAttributeKind.Color && activeDrawingAttributes.ContainsKey(DrawingAttributeKind.PatternElement)) ||
                (key == DrawingAttributeKind.PatternElement && activeDrawingAttributes.ContainsKey(DrawingAttributeKind.Color)))
            {
                UpdateReplaceColorOfPatternElementWithOneColor();
            }

            // Changed is raised even for a knitting element that was not stored. Listeners
            // therefore cannot assume the key is present.
            changedEvent.FireEvent(this, new EventArgs<DrawingAttributeKind>(key));

            if (isLeadingDrawingAttribute)
            {
                // Carries the value as well, because for this case the value is only available
                // from the event.
                changedEventForTableGlobalStatus.FireEvent(this, new EventArgs<DrawingAttributeKind, object>(key, value));
            }
        }

        /// <summary>
        /// Additive add, used for example when restoring from memory. forceAdditive skips the
        /// replace-all path and the form-flag rewrites in RemoveIncompatibleItems, and the value is
        /// stored whatever its kind, including a knitting element of a module that is not a form
        /// module.
        /// </summary>
        public void AddAdditive(DrawingAttributeKind key, object value)
        {
            previewChangeEvent?.FireEvent(this, new EventArgs<DrawingAttributeKind>(key));

            // Even in additive mode, the targeted switch in RemoveIncompatibleItems still removes
            // the kinds listed for this key, so an additive add is not a plain insert.
            RemoveIncompatibleItems(key, value, true);

            if (activeDrawingAttributes.ContainsKey(key))
            {
                DetachEvents(activeDrawingAttributes[key]);
            }

            // Unlike Add, there is no knitting-element special case: the value is always stored
            // and ChangedForTableGlobalStatus is never raised from here.
            activeDrawingAttributes[key] = value;
            AttachEvents(value);
            UpdateFlags();

            if (key == DrawingAttributeKind.PatternElement)
            {
                UpdateDrawingInsertMode();
            }

            if ((key == DrawingAttributeKind.Color && activeDrawingAttributes.ContainsKey(DrawingAttributeKind.PatternElement)) ||
                (key == DrawingAttributeKind.PatternElement && activeDrawingAttributes.ContainsKey(DrawingAttributeKind.Color)))
            {
                UpdateReplaceColorOfPatternElementWithOneColor();
            }

            // The current repetition element is recomputed from scratch as the first repetition
            // element among the stored values, or null when there is none. With several stored,
            // the dictionary's enumeration order decides which one is chosen.
            CurrentActiveRepetitionElement = activeDrawingAttributes.Values.OfType<IDrawingAttributeRepetitionElement>().FirstOrDefault();

            changedEvent.FireEvent(this, new EventArgs<DrawingAttributeKind>(key));
        }

        /// <summary>
        /// Drawing with the same value again removes it; a different value, or a key not yet
        /// present, goes through Add. Equality uses the stored value's Equals, and two nulls count
        /// as equal. Example: Color holds colour A; Toggle(Color, A) removes it, and Toggle(Color,
        /// B) replaces it with B through Add.
        /// </summary>
        public void Toggle(DrawingAttributeKind key, object value)
        {
            if (activeDrawingAttributes.TryGetValue(key, out var val))
            {
                // A stored null matches only a null argument; a non-null stored value is compared
                // with Equals, so a null argument never matches it.
                if (val == null && value == null || val != null && val.Equals(value))
                {
                    Remove(key);
                    return;
                }
            }

            Add(key, value);
        }

        public bool ContainsKey(DrawingAttributeKind key)
        {
            return activeDrawingAttributes.ContainsKey(key);
        }

        /// <summary>
        /// Returns the dictionary's live key collection, not a copy, so it reflects later adds and
        /// removes.
        /// </summary>
        public ICollection<DrawingAttributeKind> Keys => activeDrawingAttributes.Keys;

        /// <summary>
        /// Returns false without raising any event when the key is absent. The exclusion loops
        /// depend on this to remove kinds without checking first.
        /// </summary>
        public bool Remove(DrawingAttributeKind key)
        {
            if (activeDrawingAttributes.ContainsKey(key))
            {
                // einleitende Informationen weitergeben
                previewChangeEvent?.FireEvent(this, new EventArgs<DrawingAttributeKind>(key));

                // The subscription is released while the value can still be reached by its key.
                DetachEvents(activeDrawingAttributes[key]);

                // eigentliche Aktion
                activeDrawingAttributes.Remove(key);

                // Losing the knitting or pattern element also drops the current repetition
                // element, whichever value it came from.
                if (key == DrawingAttributeKind.KnittingElement || key == DrawingAttributeKind.PatternElement)
                {
                    CurrentActiveRepetitionElement = null;
                }

                // Flags are recomputed before Changed so that listeners read values that match the
                // new set.
                UpdateFlags();

                // Removing the colour while a pattern element remains resets the single-colour
                // replacement to no colour.
                if (key == DrawingAttributeKind.Color && activeDrawingAttributes.ContainsKey(DrawingAttributeKind.PatternElement))
                {
                    UpdateReplaceColorOfPatternElementWithOneColor();
                }

                changedEvent.FireEvent(this, new EventArgs<DrawingAttributeKind>(key));

                return true;
            }

            return false;
        }

        /// <summary>
        /// Recomputed by UpdateFlags after each mutation. True when a needle-level kind such as
        /// Color, NeedleActions, SymbolId, ShapeAttribute, InsideOutsideForm or one of the global
        /// or delete kinds is stored.
        /// </summary>
        public bool HasSimpleNeedleData { get; private set; }

        /// <summary>
        /// True while a knitting element or a pattern element is stored.
        /// </summary>
        public bool HasComplexNeedleData { get; private set; }

        /// <summary>
        /// True while any kind that a ControlDataKind maps to is stored, or GlobalControlData.
        /// </summary>
        public bool HasControlData { get; private set; }

        /// <summary>
        /// True only for a pure form delete: the shape attribute is form needle data with DoDelete
        /// set, no form flags and no module host, and neither FormBorderColor nor FormMark is
        /// stored. A missing or non-form shape attribute gives false. Example: DoDelete with
        /// FormFlags.None, no host and no marks gives true; adding a FormMark makes it false.
        /// </summary>
        public bool HasBigFormDataDelete
        {
            get
            {
                // The return value is ignored; an absent key leaves attribute null, and the
                // as-cast below then yields null.
                TryGetValue(DrawingAttributeKind.ShapeAttribute, out var attribute);
                var formNeedleData = attribute as IDrawingAttributeFormNeedleData;
                var isFormData = formNeedleData != null;

                var hasBigFormDataDelete = false;

                if (!Keys.Contains(DrawingAttributeKind.FormBorderColor) &&
                    !Keys.Contains(DrawingAttributeKind.FormMark) &&
                    isFormData)
                {
                    hasBigFormDataDelete = formNeedleData.DoDelete && // die ABS/Fadenbruch-Information ist gesetzt
                                           formNeedleData.FormFlags == FormFlags.None && // sonst irgendeine Form-Information ist nicht gesetzt
                                           formNeedleData.ModuleRegionHost == null; // es muss sich wirklich nur um eine Form-Löschung handeln
                }

                return hasBigFormDataDelete;
            }
        }

        /// <summary>
        /// True when the shape attribute deletes (DoDelete) but carries something beyond the
        /// delete: form flags, a module host, a FormBorderColor or a FormMark. For form needle data
        /// with DoDelete set, the two properties are mutually exclusive. Example: DoDelete,
        /// FormFlags.None, no host and a stored FormMark gives small true and big false.
        /// </summary>
        public bool HasSmallFormDataDelete
        {
            get
            {
                TryGetValue(DrawingAttributeKind.ShapeAttribute, out var attribute);
                var formNeedleData = attribute as IDrawingAttributeFormNeedleData;
                var isFormData = formNeedleData != null;

                var hasSmallFormDataDelete = false;

                if (isFormData)
                {
                    ITableItemRefFormBorderColor formBorderColor = null;
                    if (Keys.Contains(DrawingAttributeKind.FormBorderColor))
                    {
                        // Only a value of the expected table-reference type counts; anything else
                        // stored under the key is treated as if it were absent.
                        formBorderColor = this[DrawingAttributeKind.FormBorderColor] as ITableItemRefFormBorderColor;
                    }

                    ITableItemRefFormMarks formMarks = null;
                    if (Keys.Contains(DrawingAttributeKind.FormMark))
                    {
                        formMarks = this[DrawingAttributeKind.FormMark] as ITableItemRefFormMarks;
                    }

                    if (formNeedleData.DoDelete) // die ABS/Fadenbruch-Information ist gesetzt
                    {
                        hasSmallFormDataDelete = formNeedleData.FormFlags != FormFlags.None ||
                                                 formNeedleData.ModuleRegionHost != null ||
                                                 formBorderColor != null ||
                                                 formMarks != null;
                    }
                }

                return hasSmallFormDataDelete;
            }
        }

        public bool TryGetValue(DrawingAttributeKind key, out object value)
        {
            return activeDrawingAttributes.TryGetValue(key, out value);
        }

        /// <summary>
        /// Returns true whenever the key is present, even when the stored value is null; value is
        /// then default(T). A stored value of another type makes the cast throw
        /// InvalidCastException instead of returning false, so T must match what the key holds.
        /// </summary>
        public bool TryGetValue<T>(DrawingAttributeKind key, out T value)
        {
            value = default;

            if (activeDrawingAttributes.TryGetValue(key, out var anyValue))
            {
                if (anyValue == null)
                {
                    return true;
                }

                value = (T)anyValue;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the stored value in control-data form. It returns false only when the key is
        /// absent; otherwise it returns true, converting value when the stored table reference, or
        /// list of them, matches controlDataKind, and leaving it unchanged otherwise.
        /// </summary>
        public bool TryGetValue(DrawingAttributeKind key, ControlDataKind controlDataKind, out object value)
        {
            if (!activeDrawingAttributes.TryGetValue(key, out value))
            {
                return false;
            }

            // Default, delete, transparent and options markers are returned as they are, whatever
            // controlDataKind asks for.
            if (value is IDrawingAttributeDefault ||
                value is IDrawingAttributeDelete ||
                value is IDrawingAttributeCdTransparent ||
                value is IDrawingAttributeCdOptions)
            {
                return true;
            }

            // Einzel-ControlData aus Data-Container-Sets erzeugen!
            switch (controlDataKind)
            {
                case ControlDataKind.Cycles:
                    // A list becomes one control-data object: the first reference is converted,
                    // and each further reference only contributes its key. Example: cycles [c1,
                    // c2, c3] gives the object built from c1 with c2.Key and c3.Key added. An
                    // empty list leaves value as the list itself.
                    if (value is List<ITableItemRefCycle> cycles)
                    {
                        var first = true;
                        // Iterates a snapshot of the list, so the stored list is only read here.
                        foreach (var cycle in cycles.ToArray())
                        {
                            if (first)
                            {
                                value = ConvertTable2ControlData.ConvertTableItem2ControlData<IControlDataCyclesRw>(TableKind.Cycle, cycle);
                                first = false;
                            }
                            else
                            {
                                ((IControlDataCyclesRw)value).Add(cycle.Key);
                            }
                        }
                    }
                    else
                    {
                        // A single cycle reference is converted on its own, with no keys added.
                        if (value is ITableItemRefCycle cycle)
                        {
                            value = ConvertTable2ControlData.ConvertTableItem2ControlData<IControlDataCyclesRw>(TableKind.Cycle, cycle);
                        }
                    }

                    break;
                case ControlDataKind.CarriageSpeed:
                    // The type test only checks ITableItemRefBase. The cast to the specific
                    // reference type that follows throws InvalidCastException when the stored
                    // reference belongs to another table. The cases below follow the same pattern.
                    if (value is ITableItemRefBase carriageSpeed)
                    {
                        value = ConvertTable2ControlData.ConvertTableItem2ControlData<IControlDataCarriageSpeedRw>(TableKind.CarriageSpeed, (ITableItemRefCarriageSpeed)carriageSpeed);
                    }

                    break;
                // The front and rear stitch lengths both convert from a StitchLength table
                // reference; only the target control-data interface differs.
                case ControlDataKind.StitchLengthFront:
                    if (value is ITableItemRefBase stitchLengthFront)
                    {
                        value = ConvertTable2ControlData.ConvertTableItem2ControlData<IControlDataStitchLengthFrontRw>(TableKind.StitchLength, (ITableItemRefStitchLength)stitchLengthFront);
                    }

                    break;
                case ControlDataKind.StitchLengthRear:
                    if (value is ITableItemRefBase stitchLengthRear)
                    {
                        value = ConvertTable2ControlData.ConvertTableItem2ControlData<IControlDataStitchLengthRearRw>(TableKind.StitchLength, (ITableItemRefStitchLength)stitchLengthRear);
                    }

                    break;
                // The second stitch lengths use the StitchLengthSecond table, again one table for
                // front and rear.
                case ControlDataKind.StitchLengthSecondFront:
                    if (value is ITableItemRefBase stitchLengthSecondFront)
                    {
                        value = ConvertTable2ControlData.ConvertTableItem2ControlData<IControlDataStitchLengthSecondFrontRw>(TableKind.StitchLengthSecond, (ITableItemRefStitchLengthSecond)stitchLengthSecondFront);
                    }

                    break;
                case ControlDataKind.StitchLengthSecondRear:
                    if (value is ITableItemRefBase stitchLengthSecondRear)
                    {
                        value = ConvertTable2ControlData.ConvertTableItem2ControlData<IControlDataStitchLengthSecondRearRw>(TableKind.StitchLengthSecond, (ITableItemRefStitchLengthSecond)stitchLengthSecondRear);
                    }

                    break;
                case ControlDataKind.TakeDownAuxiliary:
                    if (value is ITableItemRefBase takeDownAuxiliary)
                    {
                        value = ConvertTable2ControlData.ConvertTableItem2ControlData<IControlDataTakeDownAuxiliaryRw>(TableKind.TakeDownAuxiliary, (ITableItemRefTakeDownAuxiliary)takeDownAuxiliary);
                    }

                    break;
                case ControlDataKind.TakeDownMain:
                    if (value is ITableItemRefBase takeDownMain)
                    {
                        value = ConvertTable2ControlData.ConvertTableItem2ControlData<IControlDataTakeDownMainRw>(TableKind.TakeDownMain, (ITableItemRefTakeDownMain)takeDownMain);
                    }

                    break;
                case ControlDataKind.Yci:
                    if (value is ITableItemRefBase yci)
                    {
                        value = ConvertTable2ControlData.ConvertTableItem2ControlData<IControlDataYciRw>(TableKind.Yci, (ITableItemRefYci)yci);
                    }

                    break;
                case ControlDataKind.Ydi:
                    if (value is ITableItemRefBase ydi)
                    {
                        value = ConvertTable2ControlData.ConvertTableItem2ControlData<IControlDataYdiRw>(TableKind.Ydi, (ITableItemRefYdi)ydi);
                    }

                    break;
                case ControlDataKind.Ypi:
                    if (value is ITableItemRefBase ypi)
                    {
                        value = ConvertTable2ControlData.ConvertTableItem2ControlData<IControlDataYpiRw>(TableKind.Ypi, (ITableItemRefYpi)ypi);
                    }

                    break;
                case ControlDataKind.RackingCorrection:
                    if (value is ITableItemRefBase rackingCorrection)
                    {
                        value = ConvertTable2ControlData.ConvertTableItem2ControlData<IControlDataRackingCorrectionRw>(TableKind.RackingCorrection, (ITableItemRefRackingCorrection)rackingCorrection);
                    }

                    break;
                case ControlDataKind.PresserFootCorrection:
                    if (value is ITableItemRefBase presserFootCorrection)
                    {
                        value = ConvertTable2ControlData.ConvertTableItem2ControlData<IControlDataPresserFootCorrectionRw>(TableKind.PresserFootCorrection, (ITableItemRefPresserFootCorrection)presserFootCorrection);
                    }

                    break;
                case ControlDataKind.NeedleBedDistance:
                    if (value is ITableItemRefBase needleBedDistance)
                    {
                        value = ConvertTable2ControlData.ConvertTableItem2ControlData<IControlDataNeedleBedDistanceRw>(TableKind.NeedleBedDistance, (ITableItemRefNeedleBedDistance)needleBedDistance);
                    }

                    break;
                // The front and rear reclaiming values both come from the Reclaiming table.
                case ControlDataKind.ReclaimingFront:
                    if (value is ITableItemRefBase reclaimingFront)
                    {
                        value = ConvertTable2ControlData.ConvertTableItem2ControlData<IControlDataReclaimingFrontRw>(TableKind.Reclaiming, (ITableItemRefReclaiming)reclaimingFront);
                    }

                    break;
                case ControlDataKind.ReclaimingRear:
                    if (value is ITableItemRefBase reclaimingRear)
                    {
                        value = ConvertTable2ControlData.ConvertTableItem2ControlData<IControlDataReclaimingRearRw>(TableKind.Reclaiming, (ITableItemRefReclaiming)reclaimingRear);
                    }

                    break;
                // A sintral function is read from the row sintral function call table.
                case ControlDataKind.SintralFunction:
                    if (value is ITableItemRefBase sintralFunction)
                    {
                        value = ConvertTable2ControlData.ConvertTableItem2ControlData<IControlDataSintralFunctionRw>(TableKind.RowSintralFunctionCall, (ITableItemRefRowSintralFunctionCall)sintralFunction);
                    }

                    break;
                case ControlDataKind.SintralPrint:
                    // Sintral prints follow the same pattern as cycles: the first reference is
                    // converted and the rest add their keys.
                    if (value is List<ITableItemRefSintralPrint> prints)
                    {
                        var first = true;
                        foreach (var print in prints.ToArray())
                        {
                            if (first)
                            {
                                value = ConvertTable2ControlData.ConvertTableItem2ControlData<IControlDataSintralPrintRw>(TableKind.SintralPrint, print);
                                first = false;
                            }
                            else
                            {
                                ((IControlDataSintralPrintRw)value).Add(print.Key);
                            }
                        }
                    }
                    else
                    {
                        if (value is ITableItemRefSintralPrint print)
                        {
                            value = ConvertTable2ControlData.ConvertTableItem2ControlData<IControlDataSintralPrintRw>(TableKind.SintralPrint, print);
                        }
                    }

                    break;
                case ControlDataKind.RowRangeMarks:
                    // Row range marks merge into one IControlDataRowRangeMarksRw in the same way,
                    // first converted and rest added by key.
                    if (value is List<ITableItemRefRowRangeMark> rowRangeMarks)
                    {
                        var first = true;
                        foreach (var mark in rowRangeMarks.ToArray())
                        {
                            if (first)
                            {
                                value = ConvertTable2ControlData.ConvertTableItem2ControlData<IControlDataRowRangeMarksRw>(TableKind.RowRangeMark, mark);
                                first = false;
                            }
                            else
                            {
                                ((IControlDataRowRangeMarksRw)value).Add(mark.Key);
                            }
                        }
                    }
                    else
                    {
                        if (value is ITableItemRefRowRangeMark rowRangeMark)
                        {
                            value = ConvertTable2ControlData.ConvertTableItem2ControlData<IControlDataRowRangeMarksRw>(TableKind.RowRangeMark, rowRangeMark);
                        }
                    }

                    break;
            }

            // Reached for every present key, including kinds without a case above; those come back
            // exactly as stored.
            return true;
        }

        public bool ContainsValue(object item)
        {
            // Compares every stored value with its Equals; the search is linear in the number of
            // stored kinds.
            return activeDrawingAttributes.Values.Contains(item);
        }

        public ICollection<object> Values => activeDrawingAttributes.Values;

        /// <summary>
        /// The getter throws KeyNotFoundException for an absent key, unlike TryGetValue. The setter
        /// runs the full Add, including the removal of other attributes that depends on the keys
        /// currently held.
        /// </summary>
        public object this[DrawingAttributeKind key]
        {
            // Getter
            get => activeDrawingAttributes[key];

            // Add-Funktion, nicht Setter!
            set => Add(key, value);
        }

        #endregion

        #region ICollection<KeyValuePair<DrawingAttributeKind,object>> Members

        /// <summary>
        /// Adding a pair is not supported, so callers must use Add(key, value), where events and
        /// exclusions run.
        /// </summary>
        public void Add(KeyValuePair<DrawingAttributeKind, object> item)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Keys are copied first because the dictionary is emptied before Changed is raised for
        /// each former key. PreviewChange is raised once with None rather than once per key.
        /// </summary>
        public void Clear()
        {
            var keys = new List<DrawingAttributeKind>(activeDrawingAttributes.Keys);

            // einleitende Informationen weitergeben
            previewChangeEvent?.FireEvent(this, new EventArgs<DrawingAttributeKind>(DrawingAttributeKind.None));

            // DetachEvents does not modify the dictionary, so its live keys can be iterated here.
            foreach (var key in activeDrawingAttributes.Keys)
            {
                DetachEvents(activeDrawingAttributes[key]);
            }

            activeDrawingAttributes.Clear();

            // Flags are recomputed on the now empty set, which turns all three to false.
            UpdateFlags();

            // With no keys left, there can be no current repetition element, so its relay is
            // dropped as well.
            CurrentActiveRepetitionElement = null;

            // One Changed per key that was present. Clearing an empty set raises only the single
            // PreviewChange.
            foreach (var key in keys)
            {
                changedEvent.FireEvent(this, new EventArgs<DrawingAttributeKind>(key));
            }
        }

        /// <summary>
        /// Searching for a pair is not supported; ContainsKey or ContainsValue search by key or by
        /// value.
        /// </summary>
        public bool Contains(KeyValuePair<DrawingAttributeKind, object> item)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Copies a snapshot of the pairs starting at index. An array without room for Count
        /// entries from index throws IndexOutOfRangeException after copying what fits.
        /// </summary>
        public void CopyTo(KeyValuePair<DrawingAttributeKind, object>[] array, int index)
        {
            foreach (var kv in activeDrawingAttributes.ToArray())
            {
                array[index++] = new KeyValuePair<DrawingAttributeKind, object>(kv.Key, kv.Value);
            }
        }

        public int Count => activeDrawingAttributes.Count;

        /// <summary>
        /// Forwards to the dictionary's ICollection view, so the set reports itself as writable
        /// even though pair-based Add and Remove throw.
        /// </summary>
        public bool IsReadOnly => ((ICollection<KeyValuePair<DrawingAttributeKind, object>>)activeDrawingAttributes).IsReadOnly;

        /// <summary>
        /// Removing a pair is not supported; Remove(key) is the removal path that raises the
        /// events.
        /// </summary>
        public bool Remove(KeyValuePair<DrawingAttributeKind, object> item)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Enumerates the live dictionary rather than a snapshot, so changing the set during the
        /// enumeration can invalidate the enumerator.
        /// </summary>
        public IEnumerator<KeyValuePair<DrawingAttributeKind, object>> GetEnumerator()
        {
            return activeDrawingAttributes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return activeDrawingAttributes.GetEnumerator();
        }

        #endregion

        #region Table<-> ControlData Zusammenhang

        /// <summary>
        /// Maps a control-data kind to the attribute kind that stores it, mostly name for name.
        /// Plural control-data names map to singular attribute kinds: Cycles to Cycle,
        /// RowRangeMarks to RowRangeMark, ColumnCycles to ColumnCycle. UpdateFlags runs every
        /// ControlDataKind through this mapping to set HasControlData.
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
                case ControlDataKind.ColumnCycles:
                    return DrawingAttributeKind.ColumnCycle;
            }

            // Any control-data kind without a case returns None.
            return DrawingAttributeKind.None;
        }

        /// <summary>
        /// Maps a table to the attribute kind under which its references are stored. Tables shared
        /// by front and rear (Reclaiming, StitchLength, StitchLengthSecond) map to the Front kind,
        /// so Table_TableCollectionChanged only looks under that kind. Jacquard maps to
        /// JacquardTableItem and FournisseurIndex to Fournisseur.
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
            }

            // Tables without a case return None, which Table_TableCollectionChanged then looks up
            // as an ordinary key.
            return DrawingAttributeKind.None;
        }

        /// <summary>
        /// Inverse of the control-data mapping above for the same kinds. Attribute kinds without
        /// control data, such as Color or the element kinds, fall through to the default value at
        /// the end.
        /// </summary>
        public ControlDataKind GetControlDataKind(DrawingAttributeKind drawingAttribute)
        {
            switch (drawingAttribute)
            {
                case DrawingAttributeKind.CA:
                    return ControlDataKind.CA;
                case DrawingAttributeKind.CarriageDirection:
                    return ControlDataKind.CarriageDirection;
                case DrawingAttributeKind.CarriageSpeed:
                    return ControlDataKind.CarriageSpeed;
                case DrawingAttributeKind.CollectionChamberMonitoring:
                    return ControlDataKind.CollectionChamberMonitoring;
                case DrawingAttributeKind.CollectionClamp:
                    return ControlDataKind.CollectionClamp;
                case DrawingAttributeKind.Comb:
                    return ControlDataKind.Comb;
                case DrawingAttributeKind.Cycle:
                    return ControlDataKind.Cycles;
                case DrawingAttributeKind.HoldDownFront:
                    return ControlDataKind.HoldDownFront;
                case DrawingAttributeKind.HoldDownRear:
                    return ControlDataKind.HoldDownRear;
                case DrawingAttributeKind.IntarsiaBinding:
                    return ControlDataKind.IntarsiaBinding;
                case DrawingAttributeKind.JacquardNumber:
                    return ControlDataKind.JacquardNumber;
                case DrawingAttributeKind.KnittingInRacking:
                    return ControlDataKind.KnittingInRacking;
                case DrawingAttributeKind.KnittingOut:
                    return ControlDataKind.KnittingOut;
                case DrawingAttributeKind.KnittingSystem:
                    return ControlDataKind.KnittingSystem;
                case DrawingAttributeKind.KwLayer:
                    return ControlDataKind.KwLayer;
                case DrawingAttributeKind.KwNarrowingSequence:
                    return ControlDataKind.KwNarrowingSequence;
                case DrawingAttributeKind.KwStructureTransferSequence:
                    return ControlDataKind.KwStructureTransferSequence;
                case DrawingAttributeKind.LockRearrangeRow:
                    return ControlDataKind.LockRearrangeRow;
                case DrawingAttributeKind.MA:
                    return ControlDataKind.MA;
                case DrawingAttributeKind.MachineSlow:
                    return ControlDataKind.MachineSlow;
                case DrawingAttributeKind.MachineStop:
                    return ControlDataKind.MachineStop;
                case DrawingAttributeKind.PresserFootW:
                    return ControlDataKind.PresserFootW;
                case DrawingAttributeKind.PresserFootE:
                    return ControlDataKind.PresserFootE;
                case DrawingAttributeKind.PresserFootS:
                    return ControlDataKind.PresserFootS;
                case DrawingAttributeKind.PresserFootCorrection:
                    return ControlDataKind.PresserFootCorrection;
                case DrawingAttributeKind.RackingAdditionalFrontValue:
                    return ControlDataKind.RackingAdditionalFrontValue;
                case DrawingAttributeKind.RackingAdditionalRearValue:
                    return ControlDataKind.RackingAdditionalRearValue;
                case DrawingAttributeKind.RackingCorrection:
                    return ControlDataKind.RackingCorrection;
                case DrawingAttributeKind.RackingRearType:
                    return ControlDataKind.RackingRearType;
                case DrawingAttributeKind.RackingRearValue:
                    return ControlDataKind.RackingRearValue;
                case DrawingAttributeKind.ReclaimingFront:
                    return ControlDataKind.ReclaimingFront;
                case DrawingAttributeKind.ReclaimingRear:
                    return ControlDataKind.ReclaimingRear;
                case DrawingAttributeKind.SintralFunction:
                    return ControlDataKind.SintralFunction;
                case DrawingAttributeKind.SintralPrint:
                    return ControlDataKind.SintralPrint;
                case DrawingAttributeKind.RowRangeMark:
                    return ControlDataKind.RowRangeMarks;
                case DrawingAttributeKind.StitchLengthFront:
                    return ControlDataKind.StitchLengthFront;
                case DrawingAttributeKind.StitchLengthRear:
                    return ControlDataKind.StitchLengthRear;
                case DrawingAttributeKind.StitchLengthSecondFront:
                    return ControlDataKind.StitchLengthSecondFront;
                case DrawingAttributeKind.StitchLengthSecondRear:
                    return ControlDataKind.StitchLengthSecondRear;
                case DrawingAttributeKind.Stroke:
                    return ControlDataKind.Stroke;
                case DrawingAttributeKind.TakeDownAuxiliary:
                    return ControlDataKind.TakeDownAuxiliary;
                case DrawingAttributeKind.TakeDownFabricSensor:
                    return ControlDataKind.TakeDownFabricSensor;
                case DrawingAttributeKind.TakeDownMain:
                    return ControlDataKind.TakeDownMain;
                case DrawingAttributeKind.TakeDownMainOpen:
                    return ControlDataKind.TakeDownMainOpen;
                case DrawingAttributeKind.TransferCastingOffCombine:
                    return ControlDataKind.TransferCastingOffCombine;
                case DrawingAttributeKind.TransferMultiSystem:
                    return ControlDataKind.TransferMultiSystem;
                case DrawingAttributeKind.TransferSeparateKw:
                    return ControlDataKind.TransferSeparateKw;
                case DrawingAttributeKind.TransferSurrounding:
                    return ControlDataKind.TransferSurrounding;
                case DrawingAttributeKind.Yci:
                    return ControlDataKind.Yci;
                case DrawingAttributeKind.Ycli:
                    return ControlDataKind.Ycli;
                case DrawingAttributeKind.Ycs:
                    return ControlDataKind.Ycs;
                case DrawingAttributeKind.Ydi:
                    return ControlDataKind.Ydi;
                case DrawingAttributeKind.Ypi:
                    return ControlDataKind.Ypi;
                case DrawingAttributeKind.YcPreset:
                    return ControlDataKind.YcPreset;
                case DrawingAttributeKind.SintralRowNo:
                    return ControlDataKind.SintralRowNo;
                case DrawingAttributeKind.CheckAreaYcOffset:
                    return ControlDataKind.CheckAreaYcOffset;
                case DrawingAttributeKind.SystemFunction:
                    return ControlDataKind.SystemFunction;
                case DrawingAttributeKind.LockBorderFixation:
                    return ControlDataKind.LockBorderFixation;
                case DrawingAttributeKind.WarpCamElementFront:
                    return ControlDataKind.WarpCamElementFront;
                case DrawingAttributeKind.WarpCamElementRear:
                    return ControlDataKind.WarpCamElementRear;
                case DrawingAttributeKind.SeparateKnitAndTransfer:
                    return ControlDataKind.SeparateKnitAndTransfer;
                case DrawingAttributeKind.Fournisseur:
                    return ControlDataKind.Fournisseur;
                case DrawingAttributeKind.Ylc:
                    return ControlDataKind.Ylc;
                case DrawingAttributeKind.NeedleBedDistance:
                    return ControlDataKind.NeedleBedDistance;
                case DrawingAttributeKind.ColumnCycle:
                    return ControlDataKind.ColumnCycles;
            }

            // Every attribute kind not listed above ends here and gets the enum's default value.
            return (ControlDataKind)0; // ControlDataKind.None (other version): no member holds 0
        }

        /// <summary>
        /// Collects layer data for the element currently held, in PatternKw projects only; any
        /// other project kind returns Empty size, null layers, Empty position and false. A stored
        /// pattern element takes precedence over a knitting element. Size and rows are overwritten
        /// step by step, so the last step that produces something wins: first the drawing area's
        /// layer projection, then the copy chosen by kwLayerFilterType.
        /// </summary>
        public (Dimension<int> Dimension, List<KwLayer?> KwLayersWithoutMin, Position<KwLayer> MinValueKwLayer, bool IsInterpretedOnComplexElementLength) GetKwInfosOfComplexElement(KwLayerFilterType kwLayerFilterType)
        {
            // Project kind and the active drawing area's layer mode come from the global status,
            // so the result depends on application state as well as on this set.
            var globalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();

            var sizeChildModule = Dimension<int>.Empty;
            List<KwLayer?> kwLayers = null;
            var currentKwLayerWithMouse = Position<KwLayer>.Empty;
            // ok becomes true only after layer data has been read from at least one design row.
            var ok = false;

            if (globalStatus.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.PatternKw)
            {
                IReadOnlyList<IRowData> designRows = null;
                // TryGetValue<T> returns true for a stored null, hence the null-conditional access
                // on the next line.
                if (TryGetValue<IDrawingAttributePatternElement>(DrawingAttributeKind.PatternElement, out var patternElement))
                {
                    var pe = patternElement?.ActivePatternElementData;
                    if (pe != null)
                    {
                        // Start from the rows of the full pattern element; the filtered copies
                        // below may replace them.
                        designRows = pe.StateData.Rows;

                        var currentKwLayerProjection = globalStatus.CurrentActiveDrawingNdAreaViewModel.KwLayerMode;
                        // When the drawing area shows layer L0 or L1, a copy filtered to that
                        // layer supplies rows and size. Any other mode leaves the full element's
                        // rows in place and the size Empty.
                        if (currentKwLayerProjection != NoLayer)
                        {
                            IPatternElementData pe1 = null;
                            switch (currentKwLayerProjection)
                            {
                                case KwLayer.L0:
                                    pe1 = DependencyInjectionFactory.GetInstance<IKwFoldSleeve>().GetCopyOfPatternElement(pe, KwLayerFilterType.L0);
                                    break;
                                case KwLayer.L1:
                                    pe1 = DependencyInjectionFactory.GetInstance<IKwFoldSleeve>().GetCopyOfPatternElement(pe, KwLayerFilterType.L1);
                                    break;
                            }

                            if (pe1 != null)
                            {
                                designRows = pe1.StateData.Rows;

                                sizeChildModule = new Dimension<int>(pe1.StateData.NrOfNeedles, pe1.StateData.NrOfRows);
                            }
                        }

                        IPatternElementData pe2 = null;
                        // A filter type other than Position asks the fold-sleeve service directly.
                        // Position follows the drawing area's layer mode instead and gives no copy
                        // when that mode is neither L0 nor L1.
                        if (kwLayerFilterType != KwLayerFilterType.Position)
                        {
                            pe2 = DependencyInjectionFactory.GetInstance<IKwFoldSleeve>().GetCopyOfPatternElement(pe, kwLayerFilterType);
                        }
                        else
                        {
                            var layerWithMouse = globalStatus.CurrentActiveDrawingNdAreaViewModel.KwLayerMode;
                            switch (layerWithMouse)
                            {
                                case KwLayer.L0:
                                    pe2 = DependencyInjectionFactory.GetInstance<IKwFoldSleeve>().GetCopyOfPatternElement(pe, KwLayerFilterType.L0);
                                    break;
                                case KwLayer.L1:
                                    pe2 = DependencyInjectionFactory.GetInstance<IKwFoldSleeve>().GetCopyOfPatternElement(pe, KwLayerFilterType.L1);
                                    break;
                            }
                        }

                        // A filtered copy overrides the rows and size produced by the projection
                        // step.
                        if (pe2 != null)
                        {
                            sizeChildModule = new Dimension<int>(pe2.StateData.NrOfNeedles, pe2.StateData.NrOfRows);
                            designRows = pe2.StateData.Rows;                                                // neue Design-Zeilen
                        }
                    }
                }
                else
                {
                    // Reached only when no pattern element key is stored at all, whatever its
                    // value.
                    if (TryGetValue<IDrawingAttributeKnittingElement>(DrawingAttributeKind.KnittingElement, out var ke))
                    {
                        var regionizedModuleData = ke.ActiveRegionizedDesignModuleData;
                        if (regionizedModuleData != null)
                        {
                            designRows = regionizedModuleData.StateData.DesignRows;

                            // Position filtering gives no size for a knitting element. C0 and C1
                            // halve the needle count with integer division, for example 201
                            // needles give a width of 100, while other filters keep the full
                            // width.
                            if (kwLayerFilterType != KwLayerFilterType.Position)
                            {
                                sizeChildModule.Height = designRows.Count;
                                sizeChildModule.Width = regionizedModuleData.StateData.NrOfNeedles;
                                if (kwLayerFilterType == KwLayerFilterType.C0 || kwLayerFilterType == KwLayerFilterType.C1)
                                {
                                    sizeChildModule.Width = regionizedModuleData.StateData.NrOfNeedles / 2;
                                }
                            }
                        }
                    }
                }

                // With no rows, or no element at all, ok stays false and the size keeps whatever
                // was set above.
                if (designRows != null && designRows.Any())
                {
                    // KwLayer-Informationen der Design-Zeilen:
                    kwLayers = designRows.Select(a => a.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer).ToList();

                    var startKwLayer = NoLayer;
                    var endKwLayer = NoLayer;
                    // The start layer comes from the first column of the first row, the end layer
                    // from the first row's own KwLayer; either one falls back to NoLayer when
                    // null. The first row must have at least one column for the index to succeed.
                    var kwLayer = designRows[0].State.Columns[0].GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer).KnittingLayer;
                    if (kwLayer != null)
                    {
                        startKwLayer = kwLayer.Value;
                    }

                    kwLayer = designRows[0].GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer;
                    if (kwLayer != null)
                    {
                        endKwLayer = kwLayer.Value;
                    }

                    currentKwLayerWithMouse = new Position<KwLayer>(startKwLayer, endKwLayer);

                    ok = true;
                }
            }

            // The tuple element names come from the method signature; the layer list covers every
            // row and the position holds the start and end layers read above.
            return (sizeChildModule, kwLayers, currentKwLayerWithMouse, ok);
        }

        #endregion

        #region NeedleData <-> DrawingAttribute Zusammenhang

        /// <summary>
        /// Maps an attribute kind to the needle-data field it writes. The stitch lengths map to
        /// their index fields and KnittingElement maps to KeKey. Kinds without a case, Color and
        /// NeedleActions among them, return null.
        /// </summary>
        public NeedleDataKind? GetNeedleDataKind(DrawingAttributeKind drawingAttributeKind)
        {
            switch (drawingAttributeKind)
            {
                // case DrawingAttributeKind.Color: (other version: NeedleDataKind.Color; the colours are ColorIndexFront and ColorIndexRear here)
                    // return NeedleDataKind.Color;
                // case DrawingAttributeKind.NeedleActions: (other version: NeedleDataKind.KnittingProcess; the needle actions are NeedleActionFront and NeedleActionRear here)
                    // return NeedleDataKind.KnittingProcess;
                case DrawingAttributeKind.StitchLengthFront:
                    return NeedleDataKind.StitchLengthIndexFront;
                case DrawingAttributeKind.StitchLengthRear:
                    return NeedleDataKind.StitchLengthIndexRear;
                case DrawingAttributeKind.StitchLengthSecondFront:
                    return NeedleDataKind.StitchLengthSecondFront;
                case DrawingAttributeKind.StitchLengthSecondRear:
                    return NeedleDataKind.StitchLengthSecondRear;
                case DrawingAttributeKind.SymbolId:
                    return NeedleDataKind.SymbolId;
                case DrawingAttributeKind.ShapeAttribute:
                    return NeedleDataKind.FormFlags;
                case DrawingAttributeKind.KnittingElement:
                    return NeedleDataKind.KeKey;
                case DrawingAttributeKind.NeedleRangeMarks:
                    return NeedleDataKind.NeedleRangeMarks;
                case DrawingAttributeKind.WarpRotation:
                    return NeedleDataKind.WarpRotation;
                case DrawingAttributeKind.WarpYcColor:
                    return NeedleDataKind.WarpYcColorKey;
                // case DrawingAttributeKind.SystemModification: (other version: NeedleDataKind.PatternColorSystem; SystemModificationFront and SystemModificationRear here)
                    // return NeedleDataKind.PatternColorSystem;
                case DrawingAttributeKind.FormBorderColor:
                    return NeedleDataKind.FormBorderColorKey;
                case DrawingAttributeKind.FormMark:
                    return NeedleDataKind.FormMarkKey;
                // case DrawingAttributeKind.InsideOutsideForm: (other version: NeedleDataKind.InsideOutsideForm)
                    // return NeedleDataKind.InsideOutsideForm;
            }

            return null;
        }

        /// <summary>
        /// Front and rear variants share one table, so this mapping is many-to-one and
        /// GetDrawingAttributeKind(TableKind) can only give back the Front kind.
        /// </summary>
        public TableKind GetTableKind(DrawingAttributeKind drawingAttribute)
        {
            switch (drawingAttribute)
            {
                case DrawingAttributeKind.CarriageSpeed:
                    return TableKind.CarriageSpeed;
                case DrawingAttributeKind.Color:
                    return TableKind.Color;
                case DrawingAttributeKind.Cycle:
                    return TableKind.Cycle;
                case DrawingAttributeKind.RackingCorrection:
                    return TableKind.RackingCorrection;
                case DrawingAttributeKind.ReclaimingFront:
                    return TableKind.Reclaiming;
                case DrawingAttributeKind.ReclaimingRear:
                    return TableKind.Reclaiming;
                case DrawingAttributeKind.SintralFunction:
                    return TableKind.RowSintralFunctionCall;
                case DrawingAttributeKind.SintralPrint:
                    return TableKind.SintralPrint;
                case DrawingAttributeKind.RowRangeMark:
                    return TableKind.RowRangeMark;
                case DrawingAttributeKind.StitchLengthFront:
                    return TableKind.StitchLength;
                case DrawingAttributeKind.StitchLengthRear:
                    return TableKind.StitchLength;
                case DrawingAttributeKind.StitchLengthSecondFront:
                    return TableKind.StitchLengthSecond;
                case DrawingAttributeKind.StitchLengthSecondRear:
                    return TableKind.StitchLengthSecond;
                case DrawingAttributeKind.TakeDownAuxiliary:
                    return TableKind.TakeDownAuxiliary;
                case DrawingAttributeKind.TakeDownMain:
                    return TableKind.TakeDownMain;
                case DrawingAttributeKind.Yci:
                    return TableKind.Yci;
                case DrawingAttributeKind.Ycli:
                    return TableKind.Ycli;
                // case DrawingAttributeKind.Ycs: (other version: TableKind.TmYds)
                    // return TableKind.TmYds;
                case DrawingAttributeKind.Ydi:
                    return TableKind.Ydi;
                case DrawingAttributeKind.Ypi:
                    return TableKind.Ypi;
                case DrawingAttributeKind.JacquardTableItem:
                    return TableKind.Jacquard;
                case DrawingAttributeKind.Fournisseur:
                    return TableKind.FournisseurIndex;
                case DrawingAttributeKind.FormBorderColor:
                    return TableKind.FormBorderColor;
                case DrawingAttributeKind.FormMark:
                    return TableKind.FormMarks;
                case DrawingAttributeKind.NeedleBedDistance:
                    return TableKind.NeedleBedDistance;
                case DrawingAttributeKind.ColumnCycle:
                    return TableKind.ColumnCycle;
            }

            // Attribute kinds without a table end here and get the enum's default value.
            return (TableKind)0; // TableKind.TmNone (other version): no member holds 0
        }

        #endregion

        /// <summary>
        /// Drops the symbol and the row range mark, the kinds this method treats as drawable only
        /// inside knitting elements; each Remove does nothing when its kind is absent.
        /// </summary>
        public void RemoveAllDrawingAttributesWhichAreOnlyDrawableInKnittingElements()
        {
            Remove(DrawingAttributeKind.SymbolId);
            Remove(DrawingAttributeKind.RowRangeMark);

            // Beim Laden von Vorlagen-Elementen muss das PatternElement
            // im Vorlagen-Modus im Zeichner-Modus gelöscht werden!
            if (TryGetValue(DrawingAttributeKind.PatternElement, out IDrawingAttributePatternElement patternElement) && false /* patternElement.SourcePatternElementData.MetaData.SourceStateKind == StateKind.Pattern: other version */)
            {
                Remove(DrawingAttributeKind.PatternElement);
            }
        }

        /// <summary>
        /// Overwrites slot memoryKey with the current pairs, creating the slot the first time it is
        /// used. Storing raises no events. An empty live set leaves an empty slot, which
        /// SwapWithMemory treats as nothing to restore.
        /// </summary>
        public void StoreActiveDrawingAttributesToMemory(int memoryKey = 0)
        {
            if (!memorizedDrawingAttributes.ContainsKey(memoryKey))
            {
                memorizedDrawingAttributes[memoryKey] = new Dictionary<DrawingAttributeKind, object>();
            }

            // The slot is emptied before it is refilled, so kinds removed since the last store do
            // not linger in it.
            memorizedDrawingAttributes[memoryKey].Clear();

            activeDrawingAttributes.ForEach(a =>
            {
                memorizedDrawingAttributes[memoryKey].Add(a.Key, a.Value);
            });
        }

        /// <summary>
        /// Returns false and changes nothing when the slot was never created. Otherwise it clears
        /// the live set (raising its events) and re-adds each remembered pair through AddAdditive,
        /// so the targeted exclusion rules still apply among the restored values and each add
        /// raises its own events. The slot itself is kept.
        /// </summary>
        public bool RestoreActiveDrawingAttributesFromMemory(int memoryKey = 0)
        {
            if (!memorizedDrawingAttributes.ContainsKey(memoryKey))
            {
                return false;
            }

            Clear();

            memorizedDrawingAttributes[memoryKey].ForEach(a =>
            {
                // AddAdditive is used so the keys held at restore time cannot trigger the
                // replace-all path and wipe earlier restored pairs.
                AddAdditive(a.Key, a.Value);
            });

            return true;
        }

        /// <summary>
        /// Empties the slot but keeps it, so a later Restore on the same slot still returns true
        /// and simply clears the live set.
        /// </summary>
        public bool ResetMemory(int memoryKey = 0)
        {
            if (!memorizedDrawingAttributes.ContainsKey(memoryKey))
            {
                return false;
            }

            memorizedDrawingAttributes[memoryKey].Clear();
            return true;
        }

        /// <summary>
        /// Switches between the live set and one parked set. Example: with Color and Cycle active,
        /// the first call stores both and clears the set; the second call finds the set empty and
        /// the slot filled, restores both and empties the slot. When both are empty, nothing
        /// happens.
        /// </summary>
        public void SwapWithMemory(int memoryKey = 0)
        {
            if (activeDrawingAttributes.Any())
            {
                StoreActiveDrawingAttributesToMemory(memoryKey);
                Clear();
            }
            else
            {
                if (memorizedDrawingAttributes.TryGetValue(memoryKey, out var drawingAttributes) && drawingAttributes.Any())
                {
                    RestoreActiveDrawingAttributesFromMemory(memoryKey);
                    // Emptying the slot after restoring makes the next call with an empty live set
                    // do nothing rather than restore the same pairs again.
                    ResetMemory(memoryKey);
                }
            }
        }

        /// <summary>
        /// Raises Changed for a kind without adding or removing anything, for example after a
        /// stored value was altered in place.
        /// </summary>
        public void FireChangedEvent(DrawingAttributeKind kind)
        {
            changedEvent.FireEvent(this, new EventArgs<DrawingAttributeKind>(kind));
        }

        /// <summary>
        /// Handler subscribed by the CurrentActiveRepetitionElement setter; the original sender and
        /// arguments are replaced by this instance and empty arguments.
        /// </summary>
        private void CurrentActiveRepetitionElementOnChangedRepetitionFactor(object sender, EventArgs e)
        {
            repetitionElementFactorChanged.FireEvent(this, EventArgs.Empty);
        }

        /// <summary>
        /// Decides which stored attributes must go before newKind is stored. When not forced
        /// additive and Ctrl is not held, or C or X is held as well, it removes nearly everything;
        /// otherwise it removes only the kinds listed for newKind in the switch below. The keyboard
        /// is read on every call, so the same call can behave differently depending on which keys
        /// are down.
        /// </summary>
        private void RemoveIncompatibleItems(DrawingAttributeKind newKind, object value, bool forceAdditive)
        {
            var globalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
            // PatternKw projects allow mixed forms, so the ShapeAttribute and InsideOutsideForm
            // cases below branch on this.
            var isPatternProject = globalStatus.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.PatternKw;
            // Either Ctrl key selects the targeted path; holding C or X together with Ctrl still
            // selects the replace-all path.
            var isCtrlDown = Keyboard.IsKeyDown(Key.LeftCtrl);
            var isRightCtrlDown = Keyboard.IsKeyDown(Key.RightCtrl);
            var isCDown = Keyboard.IsKeyDown(Key.C);
            var isXDown = Keyboard.IsKeyDown(Key.X);

            // Keys are copied because Remove changes the dictionary while this loop walks over
            // them.
            var keysOfCurrentActiveDrawingAttributes = new List<DrawingAttributeKind>(activeDrawingAttributes.Keys);
            if (!forceAdditive)
            {
                if (!(isCtrlDown || isRightCtrlDown) || isCDown || isXDown)
                {
                    foreach (var kind in keysOfCurrentActiveDrawingAttributes)
                    {
                        // Every other stored kind is removed except these pairs, which may stay
                        // together: colour with needle actions, with a pattern element, with a
                        // knitting element, or with a system modification. Example: with Color,
                        // Cycle and PatternElement stored, adding a new PatternElement removes
                        // only Cycle; Color stays and Add overwrites the old element.
                        if (kind != newKind &&
                            !(newKind == DrawingAttributeKind.NeedleActions && kind == DrawingAttributeKind.Color ||
                              newKind == DrawingAttributeKind.Color && kind == DrawingAttributeKind.NeedleActions))
                        {
                            if (newKind == DrawingAttributeKind.PatternElement && kind == DrawingAttributeKind.Color)
                            {
                                continue;
                            }

                            if (newKind == DrawingAttributeKind.Color && kind == DrawingAttributeKind.PatternElement)
                            {
                                continue;
                            }

                            if ((newKind != DrawingAttributeKind.KnittingElement || kind != DrawingAttributeKind.Color) &&
                                (newKind != DrawingAttributeKind.Color || kind != DrawingAttributeKind.KnittingElement))
                            {
                                if ((newKind != DrawingAttributeKind.Color || kind != DrawingAttributeKind.SystemModification) &&
                                    (newKind != DrawingAttributeKind.SystemModification || kind != DrawingAttributeKind.Color))
                                {
                                    Remove(kind);
                                }
                            }
                        }

                        // The pairs kept above get a second, value-based check. A system
                        // modification and a colour stay together only when the colour key equals
                        // Key16.Empty and the system modification is a delete; any other
                        // combination removes the older one of the two.
                        if (kind != newKind)
                        {
                            if (newKind == DrawingAttributeKind.SystemModification && kind == DrawingAttributeKind.Color)
                            {
                                if (activeDrawingAttributes[kind] is ITableItemRefColor colorItemRef && value is IDrawingAttributeSystemModificationNeedleData systemModItem)
                                {
                                    // Keine Farbeinstellung, die die Lage ändert, darf ersetzt werden
                                    if (colorItemRef.Key.Key != Key16.Empty.Key || !systemModItem.DoDelete)
                                    {
                                        Remove(kind);
                                    }
                                }
                            }
                            else if (newKind == DrawingAttributeKind.Color && kind == DrawingAttributeKind.SystemModification)
                            {
                                if (value is ITableItemRefColor colorItemRef && activeDrawingAttributes[kind] is IDrawingAttributeSystemModificationNeedleData systemModItem)
                                {
                                    // Keine Farbeinstellung, die die Lage ändert, darf ersetzt werden
                                    if (colorItemRef.Key.Key != Key16.Empty.Key || !systemModItem.DoDelete)
                                    {
                                        Remove(kind);
                                    }
                                }
                            }
                        }

                        // Colour and needle actions stay together unless the colour key differs
                        // from Key16.Empty and either side's needle action is a transfer or a
                        // cast-off loop sinking; in that case the older of the two is removed.
                        if (newKind == DrawingAttributeKind.Color && kind == DrawingAttributeKind.NeedleActions)
                        {
                            if (activeDrawingAttributes[kind] is IDrawingAttributeNeedleActions na && value is ITableItemRefColor colorItemRef)
                            {
                                // Keine Farbeinstellung, die die Lage ändert, darf ersetzt werden
                                var containsNeedleAction = colorItemRef.Key.Key != Key16.Empty.Key;

                                var isRelevantNeedleAction = NeedleActionIdExtensionInData.IsTransfer(na.NeedleActionFront) || NeedleActionIdExtensionInData.IsTransfer(na.NeedleActionRear) || NeedleActionIdExtensionInData.IsCastOffLoopSinking(na.NeedleActionFront) || NeedleActionIdExtensionInData.IsCastOffLoopSinking(na.NeedleActionRear);

                                if (containsNeedleAction && isRelevantNeedleAction)
                                {
                                    Remove(kind);
                                }
                            }
                        }

                        // Mirror of the rule above for a new needle action meeting a stored
                        // colour; here the stored colour is removed.
                        if (newKind == DrawingAttributeKind.NeedleActions && kind == DrawingAttributeKind.Color)
                        {
                            if (value is IDrawingAttributeNeedleActions na && activeDrawingAttributes[kind] is ITableItemRefColor colorItemRef)
                            {
                                // Keine Farbeinstellung, die die Lage ändert, darf ersetzt werden
                                var containsNeedleAction = colorItemRef.Key.Key != Key16.Empty.Key;

                                // Übertragungen und Schließen sollen ersetzt werden dürfen
                                var isRelevantNeedleAction = NeedleActionIdExtensionInData.IsTransfer(na.NeedleActionFront) || NeedleActionIdExtensionInData.IsTransfer(na.NeedleActionRear) || NeedleActionIdExtensionInData.IsCastOffLoopSinking(na.NeedleActionFront) || NeedleActionIdExtensionInData.IsCastOffLoopSinking(na.NeedleActionRear);
                                if (containsNeedleAction && isRelevantNeedleAction)
                                {
                                    Remove(kind);
                                }
                            }
                        }
                    }

                    // The replace-all path ends here; the targeted switch runs only for additive
                    // adds or when Ctrl is held without C or X.
                    return;
                }
            }

            // Targeted removal by new kind. Removing kinds that are not stored does no harm,
            // because Remove returns false without raising events. Kinds without a case remove
            // nothing.
            switch (newKind)
            {
                // Row control data drops elements, needle range marks, the Jacquard kinds, the
                // global and delete modes and the transparency kinds, but keeps other row control
                // data, so several row settings can be combined in this mode.
                case DrawingAttributeKind.CA:
                case DrawingAttributeKind.CarriageDirection:
                case DrawingAttributeKind.CarriageSpeed:
                case DrawingAttributeKind.CollectionChamberMonitoring:
                case DrawingAttributeKind.CollectionClamp:
                case DrawingAttributeKind.Comb:
                case DrawingAttributeKind.Cycle:
                case DrawingAttributeKind.HoldDownFront:
                case DrawingAttributeKind.HoldDownRear:
                case DrawingAttributeKind.IntarsiaBinding:
                case DrawingAttributeKind.JacquardNumber:
                case DrawingAttributeKind.KnittingInRacking:
                case DrawingAttributeKind.KnittingOut:
                case DrawingAttributeKind.KnittingSystem:
                case DrawingAttributeKind.KwLayer:
                case DrawingAttributeKind.KwNarrowingSequence:
                case DrawingAttributeKind.KwStructureTransferSequence:
                case DrawingAttributeKind.LockRearrangeRow:
                case DrawingAttributeKind.MA:
                case DrawingAttributeKind.MachineSlow:
                case DrawingAttributeKind.MachineStop:
                case DrawingAttributeKind.PresserFootW:
                case DrawingAttributeKind.PresserFootS:
                case DrawingAttributeKind.PresserFootCorrection:
                case DrawingAttributeKind.RackingAdditionalFrontValue:
                case DrawingAttributeKind.RackingAdditionalRearValue:
                case DrawingAttributeKind.RackingCorrection:
                case DrawingAttributeKind.RackingRearType:
                case DrawingAttributeKind.RackingRearValue:
                case DrawingAttributeKind.ReclaimingFront:
                case DrawingAttributeKind.ReclaimingRear:
                case DrawingAttributeKind.RowNumber:
                case DrawingAttributeKind.RowNumberVisual:
                case DrawingAttributeKind.RowUid:
                case DrawingAttributeKind.SintralFunction:
                case DrawingAttributeKind.SintralPrint:
                case DrawingAttributeKind.Stroke:
                case DrawingAttributeKind.TakeDownAuxiliary:
                case DrawingAttributeKind.TakeDownFabricSensor:
                case DrawingAttributeKind.TakeDownMain:
                case DrawingAttributeKind.TakeDownMainOpen:
                case DrawingAttributeKind.TransferCastingOffCombine:
                case DrawingAttributeKind.TransferMultiSystem:
                case DrawingAttributeKind.TransferSeparateKw:
                case DrawingAttributeKind.TransferSurrounding:
                case DrawingAttributeKind.Yci:
                case DrawingAttributeKind.Ycs:
                case DrawingAttributeKind.Ydi:
                case DrawingAttributeKind.Ylc:
                case DrawingAttributeKind.Ypi:
                case DrawingAttributeKind.RowRangeMark:
                case DrawingAttributeKind.SintralRowNo:
                case DrawingAttributeKind.SystemFunction:
                case DrawingAttributeKind.LockBorderFixation:
                case DrawingAttributeKind.WarpCamElementFront:
                case DrawingAttributeKind.WarpCamElementRear:
                case DrawingAttributeKind.NeedleBedDistance:
                case DrawingAttributeKind.Ycli:
                case DrawingAttributeKind.ColumnCycle:
                    foreach (var kind in excludedAttributesInControlData)
                    {
                        Remove(kind);
                    }

                    break;
                // Colour drops the needle-data kinds, then applies the colour and needle-action
                // rule: stored needle actions are removed if they transfer or cast off and the new
                // colour key differs from Key16.Empty.
                case DrawingAttributeKind.Color:
                    foreach (var kind in excludedAttributesInNeedleData)
                    {
                        Remove(kind);
                    }

                    if (activeDrawingAttributes.TryGetValue(DrawingAttributeKind.NeedleActions, out var object1))
                    {
                        if (object1 is IDrawingAttributeNeedleActions na && value is ITableItemRefColor colorItemRef)
                        {
                            // Keine Farbeinstellung, die die Lage ändert, darf ersetzt werden
                            var containsNeedleAction = colorItemRef.Key.Key != Key16.Empty.Key;

                            var isRelevantNeedleAction = NeedleActionIdExtensionInData.IsTransfer(na.NeedleActionFront) || NeedleActionIdExtensionInData.IsTransfer(na.NeedleActionRear) || NeedleActionIdExtensionInData.IsCastOffLoopSinking(na.NeedleActionFront) || NeedleActionIdExtensionInData.IsCastOffLoopSinking(na.NeedleActionRear);

                            if (containsNeedleAction && isRelevantNeedleAction)
                            {
                                Remove(DrawingAttributeKind.NeedleActions);
                            }
                        }
                    }

                    break;
                // A knitting element drops nearly all row control data, needle actions, pattern
                // element, symbol and needle range marks; colour and the stitch lengths are not in
                // its list and survive.
                case DrawingAttributeKind.KnittingElement:
                    foreach (var kind in excludedAttributesWithKe)
                    {
                        Remove(kind);
                    }

                    break;
                // New needle actions drop their list, then remove a stored colour under the same
                // transfer and cast-off rule, seen from the other side.
                case DrawingAttributeKind.NeedleActions:
                    foreach (var kind in excludedAttributesWithNeedleAction)
                    {
                        Remove(kind);
                    }

                    if (activeDrawingAttributes.TryGetValue(DrawingAttributeKind.Color, out var object2))
                    {
                        if (value is IDrawingAttributeNeedleActions na && object2 is ITableItemRefColor colorItemRef)
                        {
                            // Keine Farbeinstellung, die die Lage ändert, darf ersetzt werden
                            var containsNeedleAction = colorItemRef.Key.Key != Key16.Empty.Key;

                            var isRelevantNeedleAction = NeedleActionIdExtensionInData.IsTransfer(na.NeedleActionFront) || NeedleActionIdExtensionInData.IsTransfer(na.NeedleActionRear) || NeedleActionIdExtensionInData.IsCastOffLoopSinking(na.NeedleActionFront) || NeedleActionIdExtensionInData.IsCastOffLoopSinking(na.NeedleActionRear);
                            if (containsNeedleAction && isRelevantNeedleAction)
                            {
                                Remove(DrawingAttributeKind.Color);
                            }
                        }
                    }

                    break;
                // Needle range marks drop the needle-data kinds; the NeedleActions test skips a
                // kind that list does not contain.
                case DrawingAttributeKind.NeedleRangeMarks:
                    foreach (var kind in excludedAttributesInNeedleData)
                    {
                        if (kind != DrawingAttributeKind.NeedleActions)
                        {
                            Remove(kind);
                        }
                    }

                    break;
                // A pattern element uses the knitting-element list with the element kinds swapped,
                // so a stored knitting element is dropped and colour can stay.
                case DrawingAttributeKind.PatternElement:
                    foreach (var kind in excludedAttributesWithPe)
                    {
                        Remove(kind);
                    }

                    break;
                // The front and rear stitch lengths keep knitting and pattern elements, unlike
                // other row control data. The second stitch lengths below keep neither element.
                case DrawingAttributeKind.StitchLengthFront:
                case DrawingAttributeKind.StitchLengthRear:
                    foreach (var kind in excludedAttributesInControlData)
                    {
                        if (kind != DrawingAttributeKind.NeedleActions &&
                            kind != DrawingAttributeKind.KnittingElement &&
                            kind != DrawingAttributeKind.PatternElement)
                        {
                            Remove(kind);
                        }
                    }

                    break;
                case DrawingAttributeKind.StitchLengthSecondFront:
                case DrawingAttributeKind.StitchLengthSecondRear:
                    foreach (var kind in excludedAttributesInControlData)
                    {
                        if (kind != DrawingAttributeKind.NeedleActions)
                        {
                            Remove(kind);
                        }
                    }

                    break;
                // A symbol drops its own list, which includes both element kinds, needle actions
                // and the shape attribute.
                case DrawingAttributeKind.SymbolId:
                    foreach (var kind in excludedAttributesWithSymbolId)
                    {
                        Remove(kind);
                    }

                    break;
                // A shape attribute drops its list, then reconciles the inside/outside marker,
                // then, in non-additive mode, rewrites the flags of the new form data.
                case DrawingAttributeKind.ShapeAttribute:
                    foreach (var kind in excludedAttributesWithShapeAttribute)
                    {
                        Remove(kind);
                    }

                    // Bei Übergang von outside form auf inside form muss outside form Eintrag entfernt werden
                    if (activeDrawingAttributes.ContainsKey(DrawingAttributeKind.InsideOutsideForm) &&
                        activeDrawingAttributes[DrawingAttributeKind.InsideOutsideForm] is IDrawingAttributeInsideOutsideForm insideOutside &&
                        value is IDrawingAttributeFormNeedleData newFormData)
                    {
                        // A stored outside-form marker is dropped when shape data arrives: in
                        // pattern projects always, elsewhere only if the new shape data is not a
                        // delete.
                        if (isPatternProject) // Zwickel sowie innen und außen geht in Mustern
                        {
                            if (insideOutside.IsOutsideForm && true /* (newFormData.FormFlags & (FormFlags.BlockDown | FormFlags.BlockUp | FormFlags.KeepNeedleBlock | FormFlags.ZigzagBottom)) == 0: other version's form flags, no such bits here */)
                            {
                                Remove(DrawingAttributeKind.InsideOutsideForm);
                            }
                        }
                        else
                        {
                            if (insideOutside.IsOutsideForm && !newFormData.DoDelete)
                            {
                                Remove(DrawingAttributeKind.InsideOutsideForm);
                            }
                        }
                    }

                    // Additive adds and values that are not form needle data stop here, before any
                    // flags are rewritten.
                    if (forceAdditive || !(value is IDrawingAttributeFormNeedleData valFormNeedleData))
                    {
                        return;
                    }

                    // Non-empty form flags are written back through CheckAndSetShapeFlags on the
                    // new value itself. The ShapeAttribute Changed raised next comes before Add
                    // has stored that value.
                    if (valFormNeedleData.FormFlags /* & ~(FormFlags.InsideForm | FormFlags.OutsideForm): other version's form flags, no such bits here */ != FormFlags.None)
                    {
                        // mehr als nur Innen- bzw. Außenform?
                        var formFlagsWithoutOutsideForm = valFormNeedleData.FormFlags; // & ~FormFlags.OutsideForm: other version's form flag, no such bit here
                        valFormNeedleData.CheckAndSetShapeFlags(formFlagsWithoutOutsideForm);

                        changedEvent.FireEvent(this, new EventArgs<DrawingAttributeKind>(DrawingAttributeKind.ShapeAttribute));
                    }
                    else if (false /* (valFormNeedleData.FormFlags & FormFlags.OutsideForm) == FormFlags.OutsideForm: other version's form flag */)
                    {
                        // outside form?

                        // Jetzt FormBorder und FormMarks entfernen, wenn es geht ...
                        if (activeDrawingAttributes.ContainsKey(DrawingAttributeKind.FormBorderColor))
                        {
                            Remove(DrawingAttributeKind.FormBorderColor);
                        }

                        if (activeDrawingAttributes.ContainsKey(DrawingAttributeKind.FormMark))
                        {
                            Remove(DrawingAttributeKind.FormMark);
                        }

                        // ... und jetzt den neuen Zustand im FormNeedleData speichern
                        valFormNeedleData.ModuleRegionHost = null;
                        var formFlagsInsideOutside = FormFlags.Empty; // valFormNeedleData.FormFlags & (FormFlags.InsideForm | FormFlags.OutsideForm): other version's form flags, no such bits here
                        valFormNeedleData.CheckAndSetShapeFlags(formFlagsInsideOutside);

                        changedEvent.FireEvent(this, new EventArgs<DrawingAttributeKind>(DrawingAttributeKind.ShapeAttribute));
                    }

                    break;
                // Global control data and global needle data may stay together, but every other
                // stored kind is removed.
                case DrawingAttributeKind.GlobalControlData:
                case DrawingAttributeKind.GlobalNeedleData:
                    activeDrawingAttributes.Keys.ToArray()
                        .Where(a => a != DrawingAttributeKind.GlobalNeedleData && a != DrawingAttributeKind.GlobalControlData)
                        .ForEach(a => Remove(a));

                    break;
                // A global delete stands alone: every other stored kind is removed.
                case DrawingAttributeKind.GlobalDelete:
                    activeDrawingAttributes.Keys.ToArray()
                        .Where(a => (a != DrawingAttributeKind.GlobalDelete))
                        .ForEach(a => Remove(a));

                    break;
                // Walks every enum member rather than the stored keys; since Remove ignores absent
                // kinds, the effect is the same as removing every other stored kind.
                case DrawingAttributeKind.JacquardTableItem:
                    foreach (DrawingAttributeKind kind in Enum.GetValues(typeof(DrawingAttributeKind)))
                    {
                        if (kind != DrawingAttributeKind.JacquardTableItem)
                        {
                            Remove(kind);
                        }
                    }

                    break;
                // The Jacquard attribute stands alone, like the other global modes.
                case DrawingAttributeKind.Jacquard:
                    activeDrawingAttributes.Keys.ToArray()
                        .Where(a => (a != DrawingAttributeKind.Jacquard))
                        .ForEach(a => Remove(a));

                    break;
                // A form border colour or form mark first drops an outside-form marker, because
                // these only belong to shapes inside the form.
                case DrawingAttributeKind.FormBorderColor:
                case DrawingAttributeKind.FormMark:
                    // wird outside form in der Gerätegrafik gesetzt, dann alle MD-Einträge entfernen
                    if (activeDrawingAttributes.ContainsKey(DrawingAttributeKind.InsideOutsideForm))
                    {
                        if (activeDrawingAttributes[DrawingAttributeKind.InsideOutsideForm] is IDrawingAttributeInsideOutsideForm currentInsideOutside && currentInsideOutside.IsOutsideForm)
                        {
                            Remove(DrawingAttributeKind.InsideOutsideForm);
                        }
                    }

                    // Only a non-additive add with form shape data already stored goes on to
                    // rewrite that data's flags and announce the change.
                    if (forceAdditive || !activeDrawingAttributes.ContainsKey(DrawingAttributeKind.ShapeAttribute))
                    {
                        return;
                    }

                    if (!(activeDrawingAttributes[DrawingAttributeKind.ShapeAttribute] is IDrawingAttributeFormNeedleData shapeFormNeedleData))
                    {
                        return;
                    }

                    var markFormFlagsinside = shapeFormNeedleData.FormFlags; // & ~FormFlags.OutsideForm: other version's form flag, no such bit here
                    shapeFormNeedleData.CheckAndSetShapeFlags(markFormFlagsinside);

                    changedEvent.FireEvent(this, new EventArgs<DrawingAttributeKind>(DrawingAttributeKind.ShapeAttribute));
                    break;
                // Only a new outside-form value removes anything; inside form, or a value of
                // another type, returns at once.
                case DrawingAttributeKind.InsideOutsideForm:
                    if (!(value is IDrawingAttributeInsideOutsideForm newInsideOutside) || !newInsideOutside.IsOutsideForm) // keine outside form gesetzt -> keine Dinge entfernen
                    {
                        return;
                    }

                    // Grafisch wird outside gesetzt - also alle GrafikMD-Informationen entfernen
                    Remove(DrawingAttributeKind.FormMark);
                    // After the graphic form marks are dropped, pattern projects keep the shape
                    // attribute with its flags reset to FormFlags.Empty, while other projects
                    // remove the shape attribute entirely.
                    Remove(DrawingAttributeKind.FormBorderColor);

                    // Falls es sich um ein Muster handelt, sind gemischte Formen möglich
                    if (isPatternProject)
                    {
                        // FormFlags "mit Rest" berücksichtigen
                        if (!activeDrawingAttributes.ContainsKey(DrawingAttributeKind.ShapeAttribute))
                        {
                            return;
                        }

                        if (!(activeDrawingAttributes[DrawingAttributeKind.ShapeAttribute] is IDrawingAttributeFormNeedleData patternFormNeedleData))
                        {
                            return;
                        }

                        var markFormFlagsWithRest = FormFlags.Empty; // patternFormNeedleData.FormFlags & (FormFlags.BlockDown | FormFlags.BlockUp | FormFlags.KeepNeedleBlock | FormFlags.ZigzagBottom): other version's form flags, no such bits here
                        patternFormNeedleData.CheckAndSetShapeFlags(markFormFlagsWithRest);

                        changedEvent.FireEvent(this, new EventArgs<DrawingAttributeKind>(DrawingAttributeKind.ShapeAttribute));
                    }
                    else
                    {
                        // Remove ShapeItem in drawings, as only the in/out flag can be changed now
                        Remove(DrawingAttributeKind.ShapeAttribute);
                    }

                    break;
                // The finishing-layer delete and the pending form transparency below each stand
                // alone like the other global modes: every other stored kind is removed.
                case DrawingAttributeKind.GlobalDeleteFinishingLayer:
                    activeDrawingAttributes.Keys.ToArray()
                        .Where(a => (a != DrawingAttributeKind.GlobalDeleteFinishingLayer))
                        .ForEach(a => Remove(a));
                    break;
                case DrawingAttributeKind.PendingFormTransparency:
                    activeDrawingAttributes.Keys.ToArray()
                        .Where(a => a != DrawingAttributeKind.PendingFormTransparency)
                        .ForEach(a => Remove(a));
                    break;
            }
        }

        /// <summary>
        /// Only the instance registered as the global DrawingAttributes drives the insert-mode
        /// display; any other instance changes nothing here. It passes the stored pattern element,
        /// or null when none is stored.
        /// </summary>
        private void UpdateDrawingInsertMode()
        {
            // update Anzeige für "einfügen/ersetzen" Farben bzw. "..." Elemente
            var globalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
            if (ReferenceEquals(globalStatus.DrawingAttributes, this))
            {
                if (TryGetValue(DrawingAttributeKind.PatternElement, out IDrawingAttributePatternElement pe))
                {
                    globalStatus.DrawingAttributeInsertMode.SetReplaceColorItems(pe);
                }
                else
                {
                    globalStatus.DrawingAttributeInsertMode.SetReplaceColorItems((IDrawingAttributePatternElement)null);
                }
            }
        }

        /// <summary>
        /// Recomputes all three flags from the current keys. It runs after every store, removal and
        /// clear, and before Changed is raised.
        /// </summary>
        private void UpdateFlags()
        {
            // Flags für den Löschvorgang setzen
            HasSimpleNeedleData = false;
            foreach (var kind in activeDrawingAttributes.Keys)
            {
                switch (kind)
                {
                    case DrawingAttributeKind.Color:
                    case DrawingAttributeKind.NeedleActions:
                    case DrawingAttributeKind.SymbolId:
                    case DrawingAttributeKind.ShapeAttribute:
                    case DrawingAttributeKind.GlobalNeedleData:
                    case DrawingAttributeKind.GlobalDelete:
                    case DrawingAttributeKind.GlobalDeleteFinishingLayer:
                    case DrawingAttributeKind.PendingFormTransparency:
                    case DrawingAttributeKind.InsideOutsideForm:
                        HasSimpleNeedleData = true;
                        break;
                }
            }

            HasComplexNeedleData = false;
            foreach (var kind in activeDrawingAttributes.Keys)
            {
                switch (kind)
                {
                    case DrawingAttributeKind.KnittingElement:
                    case DrawingAttributeKind.PatternElement:
                        HasComplexNeedleData = true;
                        break;
                }
            }

            HasControlData = false;
            // Each ControlDataKind is mapped and looked up, and the first hit ends the loop.
            // Attribute kinds without a control-data mapping, such as Color, never set this flag.
            foreach (ControlDataKind cdKind in Enum.GetValues(typeof(ControlDataKind)))
            {
                var attributeKind = GetDrawingAttributeKind(cdKind);
                if (activeDrawingAttributes.ContainsKey(attributeKind))
                {
                    HasControlData = true;
                    break;
                }
            }

            // GlobalControlData has no ControlDataKind counterpart, so it is checked on its own.
            if (!HasControlData)
            {
                HasControlData = activeDrawingAttributes.ContainsKey(DrawingAttributeKind.GlobalControlData);
            }
        }

        /// <summary>
        /// Runs only for the global instance, and only when the stored pattern element has exactly
        /// one colour. The stored colour, or null when none is stored, is then handed over as the
        /// replacement for that colour.
        /// </summary>
        private void UpdateReplaceColorOfPatternElementWithOneColor()
        {
            // update Anzeige für "einfügen/ersetzen" Farben bzw. "..." Elemente
            var globalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
            if (ReferenceEquals(globalStatus.DrawingAttributes, this) &&
                TryGetValue(DrawingAttributeKind.PatternElement, out IDrawingAttributePatternElement pe) &&
                pe.ActivePatternElementData.StateData.GetColors().Count == 1)
            {
                if (TryGetValue(DrawingAttributeKind.Color, out ITableItemRefColor color))
                {
                    globalStatus.DrawingAttributeInsertMode.SetReplaceColorItems(pe, color);
                }
                else
                {
                    globalStatus.DrawingAttributeInsertMode.SetReplaceColorItems(pe, (ITableItemRefColor)null);
                }
            }
        }

        #region table report enum / number

        /// <summary>
        /// Only table references that belong to a table subscribe. Attach and detach must stay
        /// paired for each stored value; otherwise handlers build up on tables this set no longer
        /// references.
        /// </summary>
        private void AttachEvents(object value)
        {
            if (value is ITableItemRefBase tableItemRefBase)
            {
                if (tableItemRefBase.Table != null)
                {
                    tableItemRefBase.Table.TableCollectionChanged += Table_TableCollectionChanged;
                }
            }
        }

        /// <summary>
        /// Mirror of AttachEvents. It must be called with the same value that was attached, before
        /// that value leaves the dictionary.
        /// </summary>
        private void DetachEvents(object value)
        {
            if (value is ITableItemRefBase tableItemRefBase)
            {
                if (tableItemRefBase.Table != null)
                {
                    tableItemRefBase.Table.TableCollectionChanged -= Table_TableCollectionChanged;
                }
            }
        }

        /// <summary>
        /// When an item is removed from a table referenced by this set, the attribute holding
        /// exactly that item is removed. Other change types, items reported for another table, and
        /// attributes holding a different item of the same table are ignored.
        /// </summary>
        private void Table_TableCollectionChanged(object sender, EventArgs<Enum, ITableItemRefBase> e)
        {
            if (e.FirstArgument is TableChangeType tableChangeType)
            {
                if (tableChangeType == TableChangeType.Removed)
                {
                    if (ReferenceEquals(e.SecondArgument.Table, sender) && e.SecondArgument.Table != null)
                    {
                        // Shared front/rear tables map to the Front kind, so only a reference
                        // stored under that kind is found by this lookup.
                        var kind = GetDrawingAttributeKind(e.SecondArgument.Table.Kind);
                        if (activeDrawingAttributes.TryGetValue(kind, out var value))
                        {
                            // Reference equality ensures that only the removed item itself
                            // triggers removal, not another item of the same table.
                            if (value is ITableItemRefBase tableItemRefBase && ReferenceEquals(tableItemRefBase, e.SecondArgument))
                            {
                                Remove(kind);
                            }
                        }
                    }
                }
            }
        }

        #endregion
    }
}
