using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Components.Business;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using static Phx.Components.UI.MainWindow.Service.ViewManagerService;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.UI.RasterViews.ViewModels.EvidenceMessages;

namespace Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView;

public class DocumentWindowPartlyExpandedViewViewModel : DocumentWindowPatternViewViewModel, IDocumentWindowPartlyExpandedViewViewModel
{
    private readonly IVmfPartlyExpandedViewOptionsViewModel viewOptionBackup;

    internal DocumentWindowPartlyExpandedViewViewModel(MainWindowViewModelBase mainWindowViewModel, OpenRasterViewSinglePatternPartlyExpandedViewParameter openRasterViewSinglePatternPartlyExpandedViewParameter, SourceInformation sourceInfos) : base(mainWindowViewModel, DocumentWindowType.PartlyExpandedView, openRasterViewSinglePatternPartlyExpandedViewParameter.SinglePatternDataViewModel)
    {
        PartialExpanderService = openRasterViewSinglePatternPartlyExpandedViewParameter.PartialExpanderService;
        Icon16 = "SymbolViewExp16";
        IsReadOnly = true;
        OpenViewParameter = openRasterViewSinglePatternPartlyExpandedViewParameter;

        var rasterViewOptionsBaseViewModelX = MainWindowViewModel.FileOptionViewModel.GetRasterViewSinglePatternPartlyExpandedOptionViewModel(openRasterViewSinglePatternPartlyExpandedViewParameter);

        if (sourceInfos.HasInformation)
        {
            // Zoom from the source overrides the stored option; if that zoom is zero, the default
            // below still applies.
            rasterViewOptionsBaseViewModelX.Zoom = sourceInfos.Zoom;
        }

        // A zoom of zero counts as unset, whether it came from the stored options or from
        // sourceInfos, and falls back to 15.
        if (rasterViewOptionsBaseViewModelX.Zoom == 0d)
        {
            // So soll fürs Neuterinal eine Einheitliche Zoomstufe
            rasterViewOptionsBaseViewModelX.Zoom = 15d;
        }

        var expandedStateViewModelX = openRasterViewSinglePatternPartlyExpandedViewParameter.SinglePatternDataViewModel.CreatePartlyExpandedStateDataViewModel(openRasterViewSinglePatternPartlyExpandedViewParameter.StateData);

        PartlyExpandedViewViewModel = new PartlyExpandedViewViewModel(expandedStateViewModelX, rasterViewOptionsBaseViewModelX, RasterViewViewModel.SplitViewSides.LeftMaster);
        // Kept so SetActiveAndCreateContent can rebuild the view later with the same option
        // object.
        viewOptionBackup = rasterViewOptionsBaseViewModelX;
        InitialFloatingSize = viewOptionBackup.InitialFloatingSize;
        // Unsubscribed again in Cleanup.
        OnWindowsClosing += OnOnWindowsClosing;
    }
    /// <summary>
    /// Gets or sets the partial expander service.
    /// </summary>
    /// <value>
    /// The partial expander service.
    /// </value>
    internal IPartialExpanderService PartialExpanderService { get; set; }

    /// <summary>
    /// Gets or sets the partly expanded view view model.
    /// </summary>
    /// <value>
    /// The expanded view view model.
    /// </value>
    [CanBeNull]
    public PartlyExpandedViewViewModel PartlyExpandedViewViewModel
    {
        get => DrawingViewViewModelBase as PartlyExpandedViewViewModel;
        set => DrawingViewViewModelBase = value;
    }

    /// <summary>
    /// Gets or sets the open view parameter.
    /// </summary>
    /// <value>
    /// The open view parameter.
    /// </value>
    public new OpenRasterViewSinglePatternPartlyExpandedViewParameter OpenViewParameter
    {
        get => (OpenRasterViewSinglePatternPartlyExpandedViewParameter)base.OpenViewParameter;
        protected set => base.OpenViewParameter = value;
    }

    /// <summary>
    /// Gets the visibility options view view model.
    /// </summary>
    /// <value>
    /// The visibility options view view model.
    /// </value>
    [CanBeNull]
    public IVmfPartlyExpandedViewOptionsViewModel VmfRasterViewOptionsBaseViewModel
    {
        get
        {
            return PartlyExpandedViewViewModel?.VmfRasterViewOptionsBaseViewModel;
        }
    }

    /// <summary>
    /// Gets the StateData.
    /// </summary>
    /// <value>
    /// The StateData.
    /// </value>
    public new IExpandedStateData StateData => (IExpandedStateData)base.StateData;

    /// <summary>
    /// If we want to have the EvidenceMessageList-ListBoxItem be selected if we only have the EvidenceMesageItemViewModel,
    /// we only have one option - search the ViewModel for an item that equals the given EvidenceMessageData
    /// </summary>
    /// <param name="messageData"></param>
    public new void SelectEvidenceMessage(IEvidenceMessageData messageData)
    {
        EvidenceMessageDataComparer comparer = new EvidenceMessageDataComparer();
        // Items are matched by EvidenceMessageDataComparer rather than reference, since only the
        // message data is known. Yields null when there is no view, no message list or no match,
        // and then nothing changes.
        var evidenceMessageItemViewModel = PartlyExpandedViewViewModel?.EvidenceMessagesViewModel?.EvidenceMessageItemViewModels.FirstOrDefault(d => comparer.Equals(d.EvidenceMessageData, messageData));

        if (evidenceMessageItemViewModel != null)
        {
            var deselectedItems = new List<EvidenceMessageItemViewModel>();
            var selectedItems = new List<EvidenceMessageItemViewModel>();
            // Exactly one item ends up selected. Only items whose state actually changes go into
            // the lists, so an item that was already selected is reported in neither list.
            foreach (var item in PartlyExpandedViewViewModel.EvidenceMessagesViewModel.EvidenceMessageItemViewModels)
            {
                if (item == evidenceMessageItemViewModel)
                {
                    if (!item.IsSelected)
                    {
                        selectedItems.Add(evidenceMessageItemViewModel);
                    }

                    item.IsSelected = true;
                }
                else
                {
                    if (item.IsSelected)
                    {
                        deselectedItems.Add(item);
                    }

                    item.IsSelected = false;
                }
            }

            // The list's view model is told the changes after all IsSelected flags are set, so it
            // sees the final selection.
            evidenceMessageItemViewModel.EvidenceMessagesViewModel.UpdateSelection(deselectedItems, selectedItems);
        }
    }
    /// <summary>
    /// Cleans up the view model.
    /// </summary>
    public override void Cleanup()
    {
        //das hier ist unschön
        ((IDisposable)PartialExpanderService)?.Dispose();
        // Unsubscribing before base cleanup stops a closing event from saving layout for a
        // disposed window.
        OnWindowsClosing -= OnOnWindowsClosing;
        base.Cleanup();
    }
    #region Overviewdocumentwindow Abhängigkeit

    /// <summary>
    /// Diese Methode muss beim Initialisieren des ViewModels aufgerufen werden, und sollte von außen nur bei zustandsändernden Prozessen aufgerufen werden (z.B. wenn der OverviewGrahpicView wieder aktiv werden kann). Diese Methode hängt den GraphicView an das Pattern an wenn die View noch nicht initialisiert ist
    /// Dadurch werden auch andere Elemente, wie zum Beispiel das Overview und die Eingriffsleiste mit initialisiert 
    /// </summary>
    internal override void SetActiveAndCreateContent()
    {
        // The view is built only once per activation; IsViewInitialized guards against creating a
        // second PartlyExpandedViewViewModel while one is already attached.
        if (IsViewInitialized == false)
        {
            //sollte dieser Fall zum ersten mal eintreten, wird das PartlyExpadnedViewViewModel erst jetzt initialisiert
            if (SinglePatternDataViewModel.ExpandedState == null)
            {
                // Without an expanded state there is nothing to show, so the window is closed
                // instead of being left open and empty; IsViewInitialized stays false.
                IsOpen = false;
                return;
            }

            // The saved viewOptionBackup is reused so zoom and other view options survive a
            // deactivate/activate cycle, since the previous view model was cleaned up on
            // deactivation.
            PartlyExpandedViewViewModel = new PartlyExpandedViewViewModel(SinglePatternDataViewModel.ExpandedStateViewModel, viewOptionBackup, RasterViewViewModel.SplitViewSides.LeftMaster);

            // The null check above makes the null-forgiving operator hold here.
            UpdateStateData(SinglePatternDataViewModel.ExpandedState!);

            IsViewInitialized = true;
            CanClose = true;

            // The overview window is refreshed only after the new view model exists and the state
            // data is updated, so it binds to the current view.
            RefreshOverviewWindow();
        }
    }

    /// <summary>
    /// Sets the inactive and clean.
    /// </summary>
    internal override void SetInactiveAndCleanContent()
    {
        if (IsViewInitialized)
        {
            // The layout is saved before cleanup, while the view still exists to read it from.
            SaveLayout();
            IsViewInitialized = false;
            CanClose = false;
            // DrawingViewViewModelBase is the same backing value PartlyExpandedViewViewModel
            // reads, so this cleans up the view built on activation.
            DrawingViewViewModelBase?.Cleanup();
            ClearOverviewWindow();
        }
    }
    #endregion

    #region callbacks
    /// <summary>
    /// Called when [called when windows is closing].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void OnOnWindowsClosing(object? sender, EventArgs e)
    {
        // The active layout is saved before the container layout.
        DocumentWindowViewModelBaseLayoutHelper.SetLastActiveLayout();
        DocumentWindowViewModelBaseLayoutHelper.SetLastContainerLayout();
    }

    #endregion
}
