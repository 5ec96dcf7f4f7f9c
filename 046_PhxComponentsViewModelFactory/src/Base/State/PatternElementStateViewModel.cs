/*
 * Presents a pattern element's state as a document whose title combines the element's name with
 * its needle and row counts, and refreshes that title when the state reports a size change.
 */
using System;

using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Phx.Components.Infrastructure;

namespace Phx.Components.ViewModelFactory.Base.State;

public class PatternElementStateViewModel : StateBaseViewModel, IPatternElementStateViewModel
{
    public PatternElementStateViewModel(
        PatternElementLocalViewModel parentViewModel,
        IPatternElementStateData stateData) : base(stateData)
    {
        ParentViewModel = parentViewModel;
    }
    public PatternElementLocalViewModel ParentViewModel { get; }
    /// <summary>
    /// The same object as ParentViewModel, typed as the interface.
    /// </summary>
    public IPatternElementLocalViewModel PatternElementLocalViewModel => ParentViewModel;
    public string DocumentTitle => $"{ParentViewModel.Name} [{Needles} x {Rows}]";
    /// <summary>
    /// Raises a change notification so that bound views re-read DocumentTitle.
    /// </summary>
    public void UpdateTitle()
    {
        OnPropertyChanged(() => DocumentTitle);
    }

    protected override void OnStateDataChanged(object sender, EventArgs<StateDataChangedMessage> e)
    {
        base.OnStateDataChanged(sender, e);
        ThreadingHelper.SyncToUiThread(() =>
        {
            // Other change kinds leave the title alone, because it depends only on the name, the
            // needles and the rows.
            if (e.Argument.Kind.HasFlag(StateDataChangedMessage.ChangeKind.SizeChanged))
            {
                UpdateTitle();
            }
        });
    }
}
