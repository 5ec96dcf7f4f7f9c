/*
 * Abstract read-only document window showing a single pattern's state data in a stitch notation
 * view resolved from the dependency injection factory. The constructor looks up the pattern's view
 * model and the view option, which supplies the initial floating size and later receives the saved
 * one, then creates and initializes the view and stores the state data. Navigation, mouse sync and
 * hot keys are forwarded to the view when it exists. Activation and selection are mirrored onto
 * the pattern view model. SetActiveAndCreateContent and SetInactiveAndCleanContent create and drop
 * the view and toggle CanClose, so the view can be null in between.
 */
using System.Windows.Input;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.Views;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.ViewModelFactory.Option.ViewOption.StitchNotation;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.StitchNotation;

public abstract class DocumentWindowStitchNotationViewViewModelBase : DocumentWindowViewModelBase, IDocumentWindowStitchNotationViewViewModelBase
{
    protected DocumentWindowStitchNotationViewViewModelBase(
        MainWindowViewModelBase mainWindowViewModel,
        DocumentWindowType documentWindowType,
        OpenStitchNotationViewParameterBase openStitchNotationViewParameter)
        : base(mainWindowViewModel, documentWindowType)
    {
        IsReadOnly = true;

        var singlePatternDataViewModel = mainWindowViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.GetSinglePatternViewModel(openStitchNotationViewParameter.StateData.SinglePattern);
        SinglePatternDataViewModel = singlePatternDataViewModel;

        OpenViewParameter             = openStitchNotationViewParameter;
        StitchNotationViewOptionViewModel = MainWindowViewModel.FileOptionViewModel.GetStitchNotationViewOptionViewModel(openStitchNotationViewParameter);

        InitialFloatingSize = StitchNotationViewOptionViewModel.InitialFloatingSize;

        StitchNotationView = DependencyInjectionFactory.GetInstance<IStitchNotationView>();
        // The factory result may be null, which is why every later use of the view is
        // null-guarded.
        StitchNotationView?.Init(openStitchNotationViewParameter.StateData);

        // Kept so SetActiveAndCreateContent can initialize a fresh view later.
        StateData = openStitchNotationViewParameter.StateData;
    }

    public new OpenStitchNotationViewParameterBase OpenViewParameter
    {
        get => (OpenStitchNotationViewParameterBase)base.OpenViewParameter;
        private set => base.OpenViewParameter = value;
    }

    public IStitchNotationViewOptionViewModel StitchNotationViewOptionViewModel { get; }

    public ISinglePatternDataViewModel SinglePatternDataViewModel { get; }

    public override void SaveLayout()
    {
        // Stores the window's current size in the view option, so the next window opened with that
        // option starts floating at this size.
        StitchNotationViewOptionViewModel.InitialFloatingSize = new System.Windows.Size(ActualWidth, ActualHeight);
        base.SaveLayout();
    }

    public ISinglePatternStateDataBase StateData { get; }

    public IStitchNotationView StitchNotationView { get; private set; }

    /// <summary>
    /// Explicit interface member returning the narrowed state data under the general interface.
    /// </summary>
    Phx.Components.Data.PatternData.State.IStateDataBase IDocumentWindowStateDataViewModelBase.StateData => StateData;

    public void CenterView(int columnIndex, uint rowId)
    {
        // Arguments go to the view as row then column, the reverse of this method's parameter
        // order.
        StitchNotationView?.CenterView(rowId,columnIndex);
    }

    public void SyncMousePosition(int columnIndex, uint rowId)
    {
        StitchNotationView?.SyncMousePosition(columnIndex, rowId);
    }

    public bool GetMouseOverStatePosition(out int columnIndex, out uint rowId)
    {
        if(StitchNotationView != null)
            return StitchNotationView.GetMouseOverStatePosition(out columnIndex, out rowId);
        // Without a view, reports no position as false with column 0 and row 0.
        columnIndex = 0;
        rowId = 0;
        return false;
    }

    #region Focus and Selection

    public override void OnActivated()
    {
        SinglePatternDataViewModel?.SetDocumentFocus(true);
        // Activation also makes this pattern the current one in its collection; the
        // null-conditional stops only on a null pattern view model, so OrderDataViewModel must be
        // non-null.
        SinglePatternDataViewModel?.OrderDataViewModel.PatternCollectionViewModel.SetCurrentSinglePattern(SinglePatternDataViewModel);

        base.OnActivated();
    }

    public override void OnDeactivated()
    {
        SinglePatternDataViewModel?.SetDocumentFocus(false);
        base.OnDeactivated();
    }

    public override void OnSelected()
    {
        SinglePatternDataViewModel?.SetDocumentSelection(true);
        base.OnSelected();
    }

    public override void OnDeselected()
    {
        SinglePatternDataViewModel?.SetDocumentSelection(false);
        base.OnDeselected();
    }

    #endregion

    #region Close

    /// <summary>
    /// Cleans up the view only if it implements ICleanup.
    /// </summary>
    public override void Cleanup()
    {
        (StitchNotationView as ICleanup)?.Cleanup();
    }

    #endregion

    #region MainWindowMenuView - Events

    public override bool HandleHotKey(KeyEventArgs e)
    {
        // Returns false without a view, but a view lacking IHotKeyClient makes the cast throw,
        // whereas the key up and down handlers skip such views.
        return StitchNotationView != null && ((IHotKeyClient)StitchNotationView).HandleHotKey(e);
    }

    public override void HandlePreviewKeyUp(KeyEventArgs e)
    {
        (StitchNotationView as IHotKeyClient)?.HandlePreviewKeyUp(e);
    }

    public override void HandlePreviewKeyDown(KeyEventArgs e)
    {
        (StitchNotationView as IHotKeyClient)?.HandlePreviewKeyDown(e);
    }

    #endregion

    /// <summary>
    /// A new view is resolved each time content is created, and the notification lets bindings pick
    /// it up.
    /// </summary>
    internal override void SetActiveAndCreateContent()
    {
        StitchNotationView = DependencyInjectionFactory.GetInstance<IStitchNotationView>();
        StitchNotationView?.Init(StateData);
        OnPropertyChanged(() => StitchNotationView);
        CanClose = true;
    }

    internal override void SetInactiveAndCleanContent()
    {
        // The size is saved before the view is cleaned up and released.
        SaveLayout();
        (StitchNotationView as ICleanup)?.Cleanup();
        StitchNotationView = null;
        OnPropertyChanged(() => StitchNotationView);
        CanClose = false;
    }
}
