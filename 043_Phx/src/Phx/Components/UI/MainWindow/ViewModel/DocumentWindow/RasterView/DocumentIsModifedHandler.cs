/*
 * Tracks whether the raster view's document has changed since a baseline, by comparing the state
 * data's watermark with a stored startup watermark. The result is pushed into the knitting action
 * view model's IsModifiedInRasterView flag. The constructor subscribes to the state data's
 * property changes, and only a change named Watermark triggers a new comparison. Cleanup
 * unsubscribes and resets the flag to false.
 */
using System;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;


namespace Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView;

public class DocumentIsModifedHandler : ICleanup
{
    public DocumentIsModifedHandler(IStateDataBase stateData, IKnittingActionViewModelBase knittingActionViewModelBase)
    {
        StateData                = stateData;
        StartupWatermark         = 0;
        StateData.PropertyChanged += OnStateDataPropertyChanged;

        // The baseline is read after subscribing, and nothing is evaluated here, so the flag stays
        // untouched until the first watermark change or UpdateStartupWatermark call.
        StartupWatermark = StateData.Watermark;

        KnittingActionViewModelBase = knittingActionViewModelBase;
    }

    public IStateDataBase StateData { get; }

    public ulong StartupWatermark { get; private set; }

    public IKnittingActionViewModelBase KnittingActionViewModelBase { get; }

    /// <summary>
    /// Moving the baseline re-evaluates at once, so with watermark 7 and a new baseline of 7 the
    /// flag becomes false.
    /// </summary>
    public void UpdateStartupWatermark(ulong newWatermark)
    {
        StartupWatermark = newWatermark;

        UpdateIsModifed();
    }

    public void Cleanup()
    {
        StateData.PropertyChanged -= OnStateDataPropertyChanged;

        KnittingActionViewModelBase.IsModifiedInRasterView = false;
    }

    void OnStateDataPropertyChanged(object sender, EventArgs<string> e)
    {
        if (e.Argument == nameof(StateDataBaseProperties.Watermark))
            UpdateIsModifed();
    }

    void UpdateIsModifed()
    {
        // The comparison is strict: with baseline 5, watermark 5 reads as unmodified and 6 as
        // modified, and a watermark below the baseline also reads as unmodified.
        KnittingActionViewModelBase.IsModifiedInRasterView = StateData.Watermark > StartupWatermark;
    }
}
