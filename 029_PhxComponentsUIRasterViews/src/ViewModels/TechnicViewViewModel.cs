namespace Phx.Components.UI.RasterViews.ViewModels;

using System.Collections.Generic;
using System.Windows.Input;

using Phx.Components.Business;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.UI.RasterViews.ViewModels.Options;
using Phx.Components.ViewModelFactory.Base.State;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Ycs;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;

/// <summary>
/// The technic view view model.
/// </summary>
public class TechnicViewViewModel : PatternViewViewModel
{
    /// <summary>
    /// Initializes a new instance of the <see cref="TechnicViewViewModel"/> class.
    /// </summary>
    /// <param name="technicStateViewModel">
    /// The technic state view model.
    /// </param>
    /// <param name="vmfTechnicViewBaseOptionViewModel">
    /// The VMF technic view base option view model.
    /// </param>
    /// <param name="splitViewSide">
    /// The split view side.
    /// </param>
    public TechnicViewViewModel(ITechnicStateViewModel technicStateViewModel, IVmfTechnicViewOptionsViewModel vmfTechnicViewBaseOptionViewModel, SplitViewSides splitViewSide = SplitViewSides.LeftMaster)
        : base(technicStateViewModel, vmfTechnicViewBaseOptionViewModel, splitViewSide)
    {
        // The technic view always shows row separators in the raster image.
        this.IsRasterImageRowSeparatorVisible = true;
    }

    /// <summary>
    /// Gets the technic state data.
    /// </summary>
    public ITechnicStateData TechnicStateData => this.StateData as ITechnicStateData;

    /// <summary>
    /// Gets the technic state view model.
    /// </summary>
    public ITechnicStateViewModel TechnicStateViewModel => this.StateDataBaseViewModel as ITechnicStateViewModel;

    /// <summary>
    /// Gets or sets the technic view options.
    /// </summary>
    public TechnicViewOptionsViewModel TechnicViewOptionsViewModel
    {
        get => this.RasterViewOptionsViewModelBase as TechnicViewOptionsViewModel;

        set => this.RasterViewOptionsViewModelBase = value;
    }

    /// <summary>
    /// Gets or sets the technic rasterview view model right.
    /// </summary>
    public TechnicViewViewModel TechnicViewViewModel_Right
    {
        get => this.PatternViewViewModel_Right as TechnicViewViewModel;

        set => this.PatternViewViewModel_Right = value;
    }

    /// <summary>
    /// Gets the export view options base view model.
    /// </summary>
    public IVmfTechnicViewOptionsViewModel VmfRasterViewOptionsBaseViewModel => base.VmfRasterViewOptionsBaseViewModel as IVmfTechnicViewOptionsViewModel;

    /// <summary>
    /// Handles the key using the hotkey configuration.
    /// </summary>
    /// <param name="e">
    /// Input key event.
    /// </param>
    /// <returns>
    /// True if key was handled.
    /// </returns>
    public override bool HandleHotKey(KeyEventArgs e)
    {
        var hotKeyAction = HotkeyConfiguration.GetHotKeyAction(this, e);

        // The hotkey flips a shared option, so every view bound to the same options sees the
        // change; this assumes the technic options view model is already set.
        if (hotKeyAction == HotkeyActions.ToggleRasterformSymbolVisibility)
        {
            this.TechnicViewOptionsViewModel.VmfRasterViewBaseOptionsViewModel.ShowRasterformSymbols = !this.TechnicViewOptionsViewModel.VmfRasterViewBaseOptionsViewModel.ShowRasterformSymbols;
            return true;
        }

        return base.HandleHotKey(e);
    }

    /// <summary>
    /// Removes the selection.
    /// </summary>
    /// <returns>The <see cref="IReadOnlyList{T}"/>.</returns>
    public override IReadOnlyList<EvidenceMessage> HandleHotKeyRemoveSelection()
    {
        // In the Kw state a selection can be removed only when the state size may change;
        // otherwise an error message is shown and an empty list is returned.
        if (this.TechnicStateData.IsStateKw)
        {
            if (!this.CanChangeStateSizeKw())
            {
                this.ErrorMessage = this.Translation["RasterView_Error_Message_NoSizeChangeWhenFoldedInOrCollapsed"].ToString();
                return new List<EvidenceMessage>();
            }

            return this.OnRemoveSelectionKw();
        }

        return this.OnRemoveSelection();
    }

    /// <summary>
    /// Sets the view options view model.
    /// </summary>
    /// <param name="vmfRasterViewBaseOptionsViewModel">
    /// The export view options base view model.
    /// </param>
    public override void InitViewOptionsViewModel(IVmfRasterViewBaseOptionsViewModel vmfRasterViewBaseOptionsViewModel)
    {
        if (vmfRasterViewBaseOptionsViewModel is IVmfTechnicViewOptionsViewModel vmfTechnicViewOptionsViewModel)
        {
            this.TechnicViewOptionsViewModel = new TechnicViewOptionsViewModel(this, vmfTechnicViewOptionsViewModel);
        }

        base.InitViewOptionsViewModel(vmfRasterViewBaseOptionsViewModel);
    }

    /// <summary>
    /// Sets the raster image state or filter.
    /// </summary>
    /// <param name="stateDataBase">
    /// The state data base.
    /// </param>
    public override void SetRasterImageStateOrFilter(IStateDataBase stateDataBase)
    {
        base.SetRasterImageStateOrFilter(stateDataBase);
        // Both working states follow the new state so that drawing and display work on the same
        // data.
        this.UpdateWorkingStates(stateDataBase);
    }

    /// <summary>
    /// Sets the raster image zoom.
    /// </summary>
    /// <param name="srcZoomValue">
    /// The source zoom value.
    /// </param>
    /// <param name="kvZoomValue">
    /// KvZoomvalue.
    /// </param>
    public override void SetRasterImageZoom(out double srcZoomValue, int kvZoomValue)
    {
        base.SetRasterImageZoom(out srcZoomValue, kvZoomValue);

        // The warp rear bar height depends on the zoom, so it is refitted after every zoom change
        // while the warp needle bar is shown.
        if (this.TechnicViewOptionsViewModel is { VmfRasterViewBaseOptionsViewModel.ShowWarpNeedleBar: true })
        {
            this.FitWarpRearBarHeight();
        }
    }

    /// <summary>
    /// Sets the raster image states.
    /// </summary>
    /// <param name="stateDataBase">
    /// The state data base.
    /// </param>
    public void UpdateWorkingStates(IStateDataBase stateDataBase)
    {
        this.VisualWorkingState = stateDataBase;
        this.DrawingWorkingState = stateDataBase;
    }

    /// <summary>
    /// Creates view model for right side of split view.
    /// </summary>
    protected internal override void CreatePatternViewModel_Right()
    {
        // The right-hand side shares the state view model and options with this side and differs
        // only in its split side.
        this.TechnicViewViewModel_Right = new(this.TechnicStateViewModel, this.VmfRasterViewOptionsBaseViewModel, SplitViewSides.Right);
    }

    /// <summary>
    /// The create EvidenceMessage view model.
    /// </summary>
    /// <param name="rasterViewViewModel">
    /// The raster view view model.
    /// </param>
    protected override void CreateEvidenceMessageViewModel(RasterViewViewModel rasterViewViewModel)
    {
        base.CreateEvidenceMessageViewModel(rasterViewViewModel);
        // The casts assume the technic state data also implements the single-pattern interface and
        // is not null; otherwise an exception is thrown.
        this.EvidenceMessagesViewModel?.UpdateEvidenceMessagesOfExpandedState(((ISinglePatternStateDataBase)this.TechnicStateData).SinglePattern.ExpandedStateId, this.TechnicStateData.EvidenceMessagesOfExpandedState);
    }

    /// <summary>
    /// Occurs when one of the state data properties has changed.
    /// </summary>
    /// <param name="stateDataBase">
    /// The state data base.
    /// </param>
    protected override void StateDataProperty_HasChanged(IStateDataBase stateDataBase)
    {
        base.StateDataProperty_HasChanged(stateDataBase);
        // Warning messages for the expanded state are refreshed on every state property change,
        // after the base handler has run.
        this.EvidenceMessagesViewModel?.UpdateEvidenceMessagesOfExpandedState(((ISinglePatternStateDataBase)this.TechnicStateData).SinglePattern.ExpandedStateId, this.TechnicStateData.EvidenceMessagesOfExpandedState);
    }
}
