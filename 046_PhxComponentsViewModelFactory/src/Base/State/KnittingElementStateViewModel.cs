/*
 * Exposes a module's state to the UI, adding technical and design row counts and a document title.
 * It reacts to state-data change messages: the base handler runs first, then the message's kind
 * flags are tested on the UI thread. A row change makes the owning module reload its regions, and
 * a size change re-announces both row counts.
 */
using System;
using System.Linq;

using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.Infrastructure;

namespace Phx.Components.ViewModelFactory.Base.State;

public class KnittingElementStateViewModel : StateBaseViewModel, IKnittingElementStateViewModel
{
    public KnittingElementStateViewModel(
        ModuleLocalViewModel parentViewModel, 
        IModuleStateData stateData) : base(stateData)
    {
        ParentViewModel = parentViewModel;
    }
    /// <summary>
    /// A hard cast, so a state that is not module state throws InvalidCastException instead of
    /// giving null.
    /// </summary>
    public IModuleStateData ModuleState => (IModuleStateData)State;

    public int TechnicalRows => ModuleState.TechnicalRows.Count;
    public int DesignRows
    {
        get
        {
            // Takes the visual number of the last row; with no rows the null falls through to -1.
            var visibleRow = State.Rows.LastOrDefault();
            return visibleRow?.VisualRowNumber ?? -1;
        }
    }
    protected override void OnStateDataChanged(object sender, EventArgs<StateDataChangedMessage> e)
    {
        base.OnStateDataChanged(sender, e);
        ThreadingHelper.SyncToUiThread(() =>
        {
            // The flags are checked separately (a message carrying both RowModified and
            // another version's AllRowsInitialized reloaded the regions twice).
            if (e.Argument.Kind.HasFlag(StateDataChangedMessage.ChangeKind.RowChanged))
            {
                ParentViewModel.ReloadRegions();
            }
            if (false /* e.Argument.Kind.HasFlag(StateDataChangedMessage.ChangeKind.AllRowsInitialized): other version */)
            {
                ParentViewModel.ReloadRegions();
            }
            if (e.Argument.Kind.HasFlag(StateDataChangedMessage.ChangeKind.SizeChanged))
            {
                OnPropertyChanged(() => TechnicalRows);
                OnPropertyChanged(() => DesignRows);
            }
        });
    }
    public ModuleLocalViewModel ParentViewModel { get; }
    /// <summary>
    /// For example, a module named Sleeve with 200 needles and 300 rows gives "Sleeve [200 x 300]".
    /// </summary>
    public string DocumentTitle => $"{ParentViewModel.Name} [{Needles} x {Rows}]";
}
