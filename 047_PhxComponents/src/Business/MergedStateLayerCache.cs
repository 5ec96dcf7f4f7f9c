/*
 * Caches merged pattern state layers, one per display-option key, and drops them when the data
 * they were built from changes. A caller binds a single pattern through the constructor or Init,
 * which subscribes to the pattern's pending forms, its design state and that design state's
 * finishing state. The GetMergedState overloads reduce a view mode or a set of layer flags to a
 * mode that leaves out absent layers, map it to a DisplayOptions key, and build missing entries
 * through the state-layer merger. Change handlers either empty the cache or, for selection-only
 * design changes, patch the cached entries in place. Cleanup detaches the handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using JetBrains.Annotations;

using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Native;

namespace Phx.Components.Business
{
    public sealed class MergedStateLayerCache : IMergedStateLayerCache, ICleanup
    {
        /// <summary>
        /// Builds every merged state that goes into the cache; it is resolved once, when the
        /// instance is created.
        /// </summary>
        private readonly IStateLayerMerger stateLayerMerger = DependencyInjectionFactory.GetInstance<IStateLayerMerger>();
        /// <summary>
        /// Keyed by the DisplayOptions derived from the adjusted view mode plus the form-symbol
        /// flag, so two requested modes that adjust to the same mode share one entry.
        /// </summary>
        private readonly Dictionary<DisplayOptions, IPatternElementStateData> cache = new Dictionary<DisplayOptions, IPatternElementStateData>();
        /// <summary>
        /// Re-raises the design state's Changed event to subscribers of DesignStateDataChanged,
        /// keeping the original sender and arguments.
        /// </summary>
        [NotNull]
        private readonly WeakEvent designStateDataChanged = new WeakEvent("DesignStateDataChanged");
        /// <summary>
        /// Raised whenever an entry is added or the cache is cleared, including a Clear on a cache
        /// that is already empty.
        /// </summary>
        [NotNull]
        private readonly WeakEvent cacheChanged = new WeakEvent("MergedStateLayerChanged");
        /// <summary>
        /// Bound from the single pattern's DesignState; when null, all GetMergedState overloads
        /// return null.
        /// </summary>
        private IDesignStateData designState;
        /// <summary>
        /// Tracked only so its change events can be detached or rebound; the merge code reads the
        /// finishing state through designState instead.
        /// </summary>
        private IFinishingStateData finishingState;
        private ISinglePatternData singlePattern;

        /// <summary>
        /// With null and no pattern bound yet, InitSinglePattern returns at its equality check, so
        /// the cache starts empty and no event is raised.
        /// </summary>
        public MergedStateLayerCache()
        {
            this.InitSinglePattern(null);
        }

        public MergedStateLayerCache(ISinglePatternData singlePatternData)
        {
            this.InitSinglePattern(singlePatternData);
        }

        public event EventHandler<EventArgs<StateDataChangedMessage>> DesignStateDataChanged
        {
            add { this.designStateDataChanged.Add(value); }
            remove { this.designStateDataChanged.Remove(value); }
        }

        public event EventHandler CacheChanged
        {
            add { this.cacheChanged.Add(value); }
            remove { this.cacheChanged.Remove(value); }
        }

        /// <summary>
        /// Null is returned only when no design state is bound. Otherwise the entry is built at
        /// most once per key and reused until the next Clear.
        /// </summary>
        public IPatternElementStateData GetMergedState(RasterImageDesignViewMode designViewMode, bool showFormSymbols = false)
        {
            // If no state design, return null
            if (this.designState == null)
            {
                return null;
            }

            // The mode is lowered to one whose layers all exist before the key is built, so a
            // request for forms on a pattern without pending forms reuses the form-free entry.
            RasterImageDesignViewMode rasterImageDesignViewModeCopy = designViewMode;

            // Ajust design view but don't changed it for return value
            rasterImageDesignViewModeCopy = this.AdjustRasterImageDesignViewMode(rasterImageDesignViewModeCopy);

            DisplayOptions optionsCaching = rasterImageDesignViewModeCopy.ConvertToDisplayOption(showFormSymbols);

            if (!this.cache.ContainsKey(optionsCaching))
            {
                // Merges from the design state's own SinglePattern, not from the singlePattern
                // field.
                var mergedState = stateLayerMerger.CreateMergedState(this.designState.SinglePattern, rasterImageDesignViewModeCopy, showFormSymbols);
                this.cache[optionsCaching] = mergedState;
                this.cacheChanged.FireEvent(this, EventArgs.Empty);
            }

            return this.cache[optionsCaching];
        }

        /// <summary>
        /// Returns whichever entry exists for the adjusted mode, with form symbols or without, and
        /// builds one only if neither does. Example: if only the entry for showFormSymbols false is
        /// cached, that one comes back; if none is cached, a state with symbols is built and stored
        /// under the true key.
        /// </summary>
        public IPatternElementStateData GetMergedStateWithIgnoringFormSymbols(RasterImageDesignViewMode designViewMode)
        {
            // If no cache or state design, return null
            if (cache == null || this.designState == null)
            {
                return null;
            }

            RasterImageDesignViewMode rasterImageDesignViewModeCopy = designViewMode;

            // Ajust design view but don't changed it for return value
            rasterImageDesignViewModeCopy = this.AdjustRasterImageDesignViewMode(rasterImageDesignViewModeCopy);

            DisplayOptions optionsTrue = rasterImageDesignViewModeCopy.ConvertToDisplayOption(true);
            DisplayOptions optionsFalse = rasterImageDesignViewModeCopy.ConvertToDisplayOption(false);

            if (this.cache.ContainsKey(optionsTrue))
            {
                return cache[optionsTrue];
            }

            if (this.cache.ContainsKey(optionsFalse))
            {
                return cache[optionsFalse];
            }

            // A new entry is built with form symbols on, so a later GetMergedState call asking for
            // symbols finds it under the same key.
            var mergedState = this.stateLayerMerger.CreateMergedState(this.designState.SinglePattern, rasterImageDesignViewModeCopy, true);
            this.cache[optionsTrue] = mergedState;
            this.cacheChanged.FireEvent(this, EventArgs.Empty);

            return this.cache[optionsTrue];
        }

        /// <summary>
        /// Builds the view mode from three layer flags instead of taking one. A flag is dropped
        /// when its layer has nothing to show, so the key matches the one the mode-based overload
        /// would use.
        /// </summary>
        public IPatternElementStateData GetMergedState(bool withBaseLayer = true, bool withPendingForm = true, bool withFinishingLayer = true, bool showFormSymbols = false)
        {
            // If no singlePattern or state design, return null
            if (this.singlePattern == null || this.designState == null)
            {
                return null;
            }

            // Adjust bool if nothing to merge
            if (!this.singlePattern.PendingForms.Any() && withPendingForm == true)
            {
                withPendingForm = false;
            }

            if (this.designState.FinishingState == null && withFinishingLayer == true)
            {
                withFinishingLayer = false;
            }

            // Set RasterImageDesignViewMode
            RasterImageDesignViewMode designViewMode;

            // The three flags select one of eight modes. Example: base true, pending forms
            // requested but none exist (so false), finishing true with a finishing state present
            // gives DesignStateWithTransparentFormAndOverlay.
            if (withBaseLayer == true)
            {
                if (withPendingForm == true)
                {
                    designViewMode = withFinishingLayer == true ? RasterImageDesignViewMode.DesignStateWithFormAndOverlay : RasterImageDesignViewMode.DesignStateWithForm;
                }
                else
                {
                    designViewMode = withFinishingLayer == true ? RasterImageDesignViewMode.DesignStateWithTransparentFormAndOverlay : RasterImageDesignViewMode.DesignStateOnly;
                }
            }
            else
            {
                if (withPendingForm == true)
                {
                    designViewMode = withFinishingLayer == true ? RasterImageDesignViewMode.OnlyFormsAndOverlay : RasterImageDesignViewMode.OnlyForms;
                }
                else
                {
                    designViewMode = withFinishingLayer == true ? RasterImageDesignViewMode.OnlyOverlay : RasterImageDesignViewMode.None;
                }
            }

            // Get Output Options for caching
            DisplayOptions optionsCaching = designViewMode.ConvertToDisplayOption(showFormSymbols);

            if (!this.cache.ContainsKey(optionsCaching))
            {
                var mergedState = this.stateLayerMerger.CreateMergedState(this.designState.SinglePattern, designViewMode, showFormSymbols);
                this.cache[optionsCaching] = mergedState;
                this.cacheChanged.FireEvent(this, EventArgs.Empty);
            }

            return this.cache[optionsCaching];
        }

        /// <summary>
        /// A pattern that is the same reference as the one already bound is ignored, so the cache
        /// and subscriptions survive repeated Init calls.
        /// </summary>
        public void Init([CanBeNull] ISinglePatternData singlePatternData)
        {
            if (this.singlePattern != singlePatternData)
            {
                this.InitSinglePattern(singlePatternData);
            }
        }

        /// <summary>
        /// Only removes handlers. The cache contents and the bound references stay as they are, so
        /// the getters still return cached entries afterwards.
        /// </summary>
        public void Cleanup()
        {
            if (this.singlePattern != null)
            {
                this.singlePattern.PendingFormsCollectionChanged -= this.OnPendingFormsCollectionChanged;
                foreach (var pendingForm in this.singlePattern.PendingForms)
                {
                    pendingForm.Changed -= this.OnPendingFormChanged;
                }
            }

            if (this.designState != null)
            {
                this.designState.PropertyChanged -= this.OnDesignStatePropertyChanged;
                this.designState.Changed -= this.OnDesignStateChanged;
                this.designState.SinglePattern.PendingFormsCollectionChanged -= this.OnPendingFormsCollectionChanged;
            }

            if (this.finishingState != null)
            {
                this.finishingState.PropertyChanged -= this.OnFinishingStatePropertyChanged;
                this.finishingState.Changed -= this.OnFinishingStateChanged;
            }
        }

        /// <summary>
        /// Every invalidation path ends here; entries are rebuilt lazily on the next GetMergedState
        /// call.
        /// </summary>
        public void Clear()
        {
            this.cache.Clear();
            this.cacheChanged.FireEvent(this, EventArgs.Empty);
        }

        /// <summary>
        /// Requires a non-null design state, which both callers check first. The first pass strips
        /// forms when there are no pending forms, the second strips the overlay when there is no
        /// finishing state, and the second pass sees the result of the first. Example:
        /// DesignStateWithFormAndOverlay with neither layer present becomes
        /// DesignStateWithTransparentFormAndOverlay, then DesignStateOnly; OnlyFormsAndOverlay
        /// becomes OnlyOverlay, then None. Other modes pass through unchanged.
        /// </summary>
        private RasterImageDesignViewMode AdjustRasterImageDesignViewMode(RasterImageDesignViewMode designViewModeLocal)
        {
            if (!this.designState.SinglePattern.PendingForms.Any())
            {
                switch (designViewModeLocal)
                {
                    case RasterImageDesignViewMode.DesignStateWithForm:
                        designViewModeLocal = RasterImageDesignViewMode.DesignStateOnly;
                        break;
                    case RasterImageDesignViewMode.DesignStateWithFormAndOverlay:
                        designViewModeLocal = RasterImageDesignViewMode.DesignStateWithTransparentFormAndOverlay;
                        break;
                    case RasterImageDesignViewMode.OnlyForms:
                        designViewModeLocal = RasterImageDesignViewMode.None;
                        break;
                    case RasterImageDesignViewMode.OnlyFormsAndOverlay:
                        designViewModeLocal = RasterImageDesignViewMode.OnlyOverlay;
                        break;
                }
            }

            if (this.designState.FinishingState == null)
            {
                switch (designViewModeLocal)
                {
                    case RasterImageDesignViewMode.DesignStateWithFormAndOverlay:
                        designViewModeLocal = RasterImageDesignViewMode.DesignStateWithForm;
                        break;
                    case RasterImageDesignViewMode.DesignStateWithTransparentFormAndOverlay:
                        designViewModeLocal = RasterImageDesignViewMode.DesignStateOnly;
                        break;
                    case RasterImageDesignViewMode.OnlyFormsAndOverlay:
                        designViewModeLocal = RasterImageDesignViewMode.OnlyForms;
                        break;
                    case RasterImageDesignViewMode.OnlyOverlay:
                        designViewModeLocal = RasterImageDesignViewMode.None;
                        break;
                }
            }

            return designViewModeLocal;
        }

        private void InitDesignState([CanBeNull] IDesignStateData state)
        {
            // Returning on the same reference keeps the handlers from being attached twice to one
            // design state.
            if (this.designState == state)
            {
                return;
            }

            // Handlers are moved off the old state before the field is replaced, so events from a
            // detached design state no longer reach this cache.
            if (this.designState != null)
            {
                this.designState.PropertyChanged -= this.OnDesignStatePropertyChanged;
                this.designState.Changed -= this.OnDesignStateChanged;
            }

            this.designState = state;

            if (this.designState != null)
            {
                this.designState.PropertyChanged += this.OnDesignStatePropertyChanged;
                this.designState.Changed += this.OnDesignStateChanged;
            }
        }

        /// <summary>
        /// Follows the same detach, replace and attach order as InitDesignState, for the finishing
        /// state's two events.
        /// </summary>
        private void InitFinishingState([CanBeNull] IFinishingStateData state)
        {
            if (this.finishingState == state)
            {
                return;
            }

            if (this.finishingState != null)
            {
                this.finishingState.PropertyChanged -= this.OnFinishingStatePropertyChanged;
                this.finishingState.Changed -= this.OnFinishingStateChanged;
            }

            this.finishingState = state;

            if (this.finishingState != null)
            {
                this.finishingState.PropertyChanged += this.OnFinishingStatePropertyChanged;
                this.finishingState.Changed += this.OnFinishingStateChanged;
            }
        }

        private void InitSinglePattern([CanBeNull] ISinglePatternData singlePatternData)
        {
            if (this.singlePattern == singlePatternData)
            {
                return;
            }

            // Per-form Changed handlers are removed from the forms the old pattern holds now;
            // forms added or removed later are kept in step by OnPendingFormsCollectionChanged.
            if (this.singlePattern != null)
            {
                this.singlePattern.PendingFormsCollectionChanged -= this.OnPendingFormsCollectionChanged;
                foreach (var pendingForm in this.singlePattern.PendingForms)
                {
                    pendingForm.Changed -= this.OnPendingFormChanged;
                }
            }

            this.singlePattern = singlePatternData;

            // Runs after the field is replaced but before the new handlers and design state are
            // bound, and it raises CacheChanged.
            this.Clear();

            if (this.singlePattern != null)
            {
                this.singlePattern.PendingFormsCollectionChanged += this.OnPendingFormsCollectionChanged;
                foreach (var pendingForm in this.singlePattern.PendingForms)
                {
                    pendingForm.Changed += this.OnPendingFormChanged;
                }
            }
            
            // A null pattern or a pattern without a design state leaves the design state null. The
            // finishing state is rebound only when a design state exists.
            this.InitDesignState(this.singlePattern?.DesignState);
            if (this.singlePattern?.DesignState != null)
            {
                this.InitFinishingState(this.singlePattern?.DesignState.FinishingState);
            }
        }

        /// <summary>
        /// A change counts as structural if it has one of the three listed kinds, or if any changed
        /// column, row or needle entry lacks its selection bit; structural changes empty the cache.
        /// An entry with its selection bit set counts as selection-only, even if other bits are set
        /// as well.
        /// </summary>
        private void OnDesignStateChanged(object sender, EventArgs<StateDataChangedMessage> e)
        {
            if (e.Argument.Kind.HasFlag(StateDataChangedMessage.ChangeKind.ControlDataChanged) ||
                e.Argument.Kind.HasFlag(StateDataChangedMessage.ChangeKind.DefaultControlDataChanged) ||
                e.Argument.Kind.HasFlag(StateDataChangedMessage.ChangeKind.SizeChanged) ||
                e.Argument.ChangedColumnDataProperty.Any(property => (property & ColumnDataProperty.IsColumnSelected) == 0) ||
                e.Argument.ChangedRowDataProperty.Any(property => (property & RowDataProperty.IsRowSelected) == 0) ||
                e.Argument.ChangedNeedleData.Any(property => ((long)property & (long)NeedleDataKind.Selection) == 0))
            {
                this.Clear();
            }
            else if (e.Argument.ChangedNeedleData.Any(ndk => ((long)ndk & (long)NeedleDataKind.Selection) == (long)NeedleDataKind.Selection) ||
                     e.Argument.ChangedColumnDataProperty.Any(property => (property & ColumnDataProperty.IsColumnSelected) == ColumnDataProperty.IsColumnSelected) ||
                     e.Argument.ChangedRowDataProperty.Any(property => (property & RowDataProperty.IsRowSelected) == RowDataProperty.IsRowSelected))
            {
                // The patch runs only for events from the bound design state. It copies selection
                // into every cached entry by index and relies on each entry having the design
                // state's row and column indexes.
                if (sender == this.designState)
                {
                    foreach (IPatternElementStateData state in this.cache.Values)
                    {
                        for (int i = 0; i < this.designState.Rows.Count; i++)
                        {
                            var rowState = this.designState.GetRowByIndex(i);
                            var cacheRwState = state.GetRowByIndex(i);
                            cacheRwState.Set(
                                NeedleDataKind.Selection,
                                rowState.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection).GetWriteable());
                            cacheRwState.IsRowSelected = rowState.IsRowSelected;
                        }

                        for (int i = 0; i < this.designState.Columns.Count; i++)
                        {
                            var columnState = this.designState.GetColumnByIndex(i);
                            var cacheCwState = state.GetColumnByIndex(i);
                            cacheCwState.IsColumnSelected = columnState.IsColumnSelected;
                        }
                    }
                }
            }

            // Forwarded whichever branch ran, and after the cache update, so subscribers see
            // merged states that already reflect the change.
            this.designStateDataChanged.FireEvent(sender, e);
        }

        private void OnDesignStatePropertyChanged(object sender, EventArgs<string> e)
        {
            // When the design state swaps its finishing state, the handlers move to the new one; a
            // sender that is not an IDesignStateData skips the rebind but still clears.
            if (e.Argument == DesignStateDataProperties.FinishingState.ToString())
            {
                var state = sender as IDesignStateData;
                if (state != null)
                {
                    this.InitFinishingState(state.FinishingState);
                }
            }

            // Clears because AdjustRasterImageDesignViewMode and the flag overload depend on
            // whether a finishing state exists.
            if (string.Equals(e.Argument, DesignStateDataProperties.FinishingState.ToString()))
            {
                this.Clear();
            }
        }

        /// <summary>
        /// Any finishing-state change, whatever its kind, invalidates every cached entry.
        /// </summary>
        private void OnFinishingStateChanged(object sender, EventArgs<StateDataChangedMessage> e)
        {
            this.Clear();
        }

        private void OnFinishingStatePropertyChanged(object sender, EventArgs<string> e)
        {
            this.Clear();
        }

        /// <summary>
        /// Any change to a single pending form invalidates the whole cache, not just the entries
        /// that show forms.
        /// </summary>
        private void OnPendingFormChanged(object sender, EventArgs<PendingFormDataProperties> e)
        {
            this.Clear();
        }

        /// <summary>
        /// Keeps the per-form subscriptions in step with the collection: added forms are attached
        /// and removed forms detached. Other change types only clear, which also covers the case
        /// where the collection becomes empty or non-empty and the adjusted modes change.
        /// </summary>
        private void OnPendingFormsCollectionChanged(object sender, EventArgs<PendingFormsChangeType, IPendingFormData> e)
        {
            switch (e.FirstArgument)
            {
                case PendingFormsChangeType.Added:
                    e.SecondArgument.Changed += this.OnPendingFormChanged;
                    break;
                case PendingFormsChangeType.Removed:
                    e.SecondArgument.Changed -= this.OnPendingFormChanged;
                    break;
            }

            this.Clear();
        }
    }
}
