/*
 * Lazily creates and caches emulated burn-in shape states of one design state, keeping separate
 * entries for the full emulation, the emulation without finishing state and the one without
 * pending form. The emulator is resolved once per instance, and each entry is built on first
 * request and reused afterwards. Any property change of the design state or change of its
 * pattern's pending forms drops all entries, so the next request rebuilds from current data.
 * Cleanup detaches these handlers and is to be called when the cache is no longer used.
 */
using System;
using Phx.Components.Business;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.UI.RasterViews.Common.Helpers;

/// <summary>
///     Chache for emulated burn in shape
/// </summary>
[Obsolete]
public class EmulatedBurnInShapeCache
{
    #region private fileds

    /// <summary>
    /// Resolved through the dependency injection factory when the instance is created, before the
    /// constructor body runs.
    /// </summary>
    private readonly Business.IBurnInShapeEmulator burnInShapeEmulator = DependencyInjectionFactory.GetInstance<Business.IBurnInShapeEmulator>();

    private readonly IDesignStateData designState;

    private IStateDataBase emulatedBurnInShapeState;

    private IStateDataBase emulatedBurnInShapeStateWithOutFinishingState;

    private IStateDataBase emulatedBurnInShapeStateWithoutForm;

    #endregion

    #region constructors and destructors

    /// <summary>
    /// Initializes a new instance of the <see cref="EmulatedBurnInShapeCache"/> class.
    /// </summary>
    public EmulatedBurnInShapeCache(IDesignStateData state)
    {
        designState = state;
        designState.PropertyChanged += DesignStateOnPropertyChanged;
        // Both subscriptions keep this cache reachable from the design state until Cleanup removes
        // them.
        designState.SinglePattern.PendingFormsCollectionChanged += SinglePattern_PendingFormsCollectionChanged;
    }

    #endregion

    #region public methods

    /// <summary>
    /// should be called after use of <see cref="EmulatedBurnInShapeCache"/>
    /// </summary>
    public void Cleanup()
    {
        this.designState.PropertyChanged -= this.DesignStateOnPropertyChanged;
        this.designState.SinglePattern.PendingFormsCollectionChanged -= this.SinglePattern_PendingFormsCollectionChanged;
    }


    /// <summary>
    /// Removes all state emulations from the cache.
    /// </summary>
    public void Clear()
    {
        this.emulatedBurnInShapeState = null;
        this.emulatedBurnInShapeStateWithOutFinishingState = null;
        this.emulatedBurnInShapeStateWithoutForm = null;
    }

    /// <summary>
    /// Gets the emulated burn in shape state.
    /// </summary>
    public IStateDataBase GetEmulatedBurnInShapeState(bool isIgnoringFinshingState = false, bool isIgnoringForm = false)
    {
        // Ignoring both returns the live design state itself, not a cached or emulated copy.
        if (isIgnoringFinshingState && isIgnoringForm)
        {
            return this.designState;
        }

        // With only one flag set, the matching variant is created on first call and cached; a null
        // entry, as left by Clear, triggers a rebuild.
        if (isIgnoringFinshingState)
        {
            if (this.emulatedBurnInShapeStateWithOutFinishingState is null)
            {
                this.emulatedBurnInShapeStateWithOutFinishingState = this.burnInShapeEmulator.CreateWithoutFinishingState(this.designState);
            }

            return this.emulatedBurnInShapeStateWithOutFinishingState;
        }

        if (isIgnoringForm)
        {
            if (this.emulatedBurnInShapeStateWithoutForm is null)
            {
                this.emulatedBurnInShapeStateWithoutForm = this.burnInShapeEmulator.CreateWithoutPendingForm(this.designState);
            }

            return this.emulatedBurnInShapeStateWithoutForm;
        }

        if (this.emulatedBurnInShapeState is null)
        {
            this.emulatedBurnInShapeState = this.burnInShapeEmulator.Create(this.designState);
        }

        return this.emulatedBurnInShapeState;
    }

    #endregion

    #region private methods

    /// <summary>
    /// Any property name clears the whole cache, not only properties that affect the emulation.
    /// </summary>
    private void DesignStateOnPropertyChanged(object sender, EventArgs<string> e)
    {
        this.Clear();
    }

    private void SinglePattern_PendingFormsCollectionChanged(object sender, EventArgs<PendingFormsChangeType, IPendingFormData> e)
    {
        Clear();
    }

    #endregion private methods
}
