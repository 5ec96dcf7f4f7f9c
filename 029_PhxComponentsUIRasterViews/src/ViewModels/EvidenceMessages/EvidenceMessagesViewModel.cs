using System.Threading.Tasks;
namespace Phx.Components.UI.RasterViews.ViewModels.EvidenceMessages;

using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Input;
using ActiproSoftware.Windows.Extensions;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.Filters;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Interna.StateDataService.StateBackReferenceService;
using Phx.Components.Native;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.RasterViews.ViewModels.Models.PinModels;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Extensions;
using ActionCommands = Phx.Components.UI.BasicControls.ActionCommands;
using OpenViewParameter = Phx.Components.ViewModelFactory.Option.OpenViewParameter;

/// <summary>
/// The evidence message popup.
/// </summary>
public class EvidenceMessagesViewModel : PopupViewModelBase
{
    /// <summary>
    /// Gets the selected evidence message item view models.
    /// </summary>
    protected readonly IList<EvidenceMessageItemViewModel> SelectedEvidenceMessageItems =
        new List<EvidenceMessageItemViewModel>();
    private readonly UiWeakEvent selectedPinsUiWeakEvent = new("SelectedPinsChanged");

    private bool isShowDebugInfo;
    private bool isTechnicOutOfState;
    private bool isVisible;
    private IReadOnlyCollection<EvidencePinModelBase> selectedEvidencePinModelBases;
    private ITechnicStateData technicState;
    private Position<int> visualOffsetInNeedles;

    /// <summary>
    /// Gets the evidence message item view models.
    /// </summary>
    public ObservableCollection<EvidenceMessageItemViewModel> EvidenceMessageItemViewModels { get; } = new();

    /// <summary>
    /// Initializes a new instance of the <see cref="EvidenceMessagesViewModel"/> class.
    /// </summary>
    /// <param name="host">The view model supporting evidence messages.</param>
    public EvidenceMessagesViewModel(IEvidenceMessageHostBase host)
    {
        this.Host = host;

        this.ClosePopupCommand = new ActionCommands.ActionCommand(this.OnClosePopupCommandExecute);

        if (this.Host is TechnicViewViewModel technicViewViewModel)
        {
            technicViewViewModel.PropertyChanged += this.OnTechnicViewPropertyChanged;
            this.TechnicState = technicViewViewModel.TechnicStateData;
        }
    }

    /// <summary>
    /// Occurs when the selected pins changed.
    /// </summary>
    public event EventHandler SelectedPinsChanged
    {
        add => this.selectedPinsUiWeakEvent.Add(value);
        remove => this.selectedPinsUiWeakEvent.Remove(value);
    }

    /// <summary>
    /// Gets the close popup command.
    /// </summary>
    public ActionCommands.ActionCommand ClosePopupCommand { get; }

    /// <summary>
    /// Gets the current selected message view model.
    /// </summary>
    public EvidenceMessageItemViewModel CurrentSelectedMessageItem =>
        this.SelectedEvidenceMessageItems.LastOrDefault();

    /// <summary>
    /// Gets or sets a value indicating whether the popup shall be visible.
    /// </summary>
    public bool IsVisible
    {
        get => this.isVisible;
        set
        {
            if (this.isVisible == value)
            {
                return;
            }

            this.isVisible = value;
            this.OnAutoPropertyChanged(nameof(this.IsVisible));
        }
    }

    /// <summary>
    /// Gets a value indicating whether to can switch between displaying the debug- or the normal info.
    /// </summary>
    public bool CanSwitchOnOffDebugInfo =>
        AccessSecurity.IsRightGranted(SecurityRights.DebugInfoEvidenceMessage);

    /// <summary>
    /// Gets or sets a value indicating whether to show or hide the debug info.
    /// </summary>
    public bool IsShowDebugInfo
    {
        get => this.isShowDebugInfo;
        set
        {
            if (this.isShowDebugInfo == value)
            {
                return;
            }

            this.isShowDebugInfo = value;
            this.OnAutoPropertyChanged(nameof(this.IsShowDebugInfo));
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the technic state is out of date.
    /// </summary>
    public bool IsTechnicStateOutOfDate
    {
        get => this.isTechnicOutOfState;
        set
        {
            if (this.isTechnicOutOfState != value)
            {
                this.isTechnicOutOfState = value;
                this.OnAutoPropertyChanged(nameof(this.IsTechnicStateOutOfDate));
            }
        }
    }

    /// <summary>
    /// Gets the view model supporting evidence messages.
    /// </summary>
    public IEvidenceMessageHostBase Host { get; }

    /// <summary>
    /// Gets or sets the selected evidence NeedleModelBase items of a evidence message.
    /// </summary>
    public IReadOnlyCollection<EvidencePinModelBase> SelectedEvidencePinModelBases
    {
        get => this.selectedEvidencePinModelBases;
        set
        {
            if (Equals(this.selectedEvidencePinModelBases, value))
            {
                return;
            }

            this.selectedEvidencePinModelBases = value;
            this.selectedPinsUiWeakEvent.FireEvent(this, EventArgs.Empty);
            this.OnAutoPropertyChanged(nameof(this.SelectedEvidencePinModelBases));
            this.OnPropertyChanged(() => this.SelectedEvidenceControlDataPinModelsCdArea);
            this.OnPropertyChanged(() => this.SelectedEvidenceNeedlePinModelsNdArea);
        }
    }

    /// <summary>
    /// Gets the selected EvidenceControlDataPinModel items of the CD area of a evidence message.
    /// </summary>
    public IReadOnlyCollection<EvidenceUiControlDataPinModel> SelectedEvidenceControlDataPinModelsCdArea =>
        this.SelectedEvidencePinModelBases?.OfType<EvidenceUiControlDataPinModel>().ToList();

    /// <summary>
    /// Gets the selected EvidenceUiNeedlePinModel items of the ND area of a evidence message.
    /// </summary>
    public IReadOnlyCollection<EvidenceUiNeedlePinModel> SelectedEvidenceNeedlePinModelsNdArea =>
        this.SelectedEvidencePinModelBases?.OfType<EvidenceUiNeedlePinModel>().ToList();

    /// <summary>
    /// Gets the data of the shown state.
    /// </summary>
    public IStateDataBase StateData => this.Host.StateData;

    /// <summary>
    /// Gets or sets the technic state element of this pattern.
    /// </summary>
    public ITechnicStateData TechnicState
    {
        get => this.technicState;
        set
        {
            if (this.technicState != value)
            {
                if (this.technicState != null)
                {
                    this.technicState.PropertyChanged -= this.OnTechnicStatePropertyChanged;
                }

                this.technicState = value;

                if (this.technicState != null)
                {
                    this.IsTechnicStateOutOfDate = this.technicState.IsOutOfDate;
                    this.technicState.PropertyChanged += this.OnTechnicStatePropertyChanged;
                }

                this.OnAutoPropertyChanged(nameof(this.TechnicState));
            }
        }
    }

    /// <summary>
    /// Gets or sets the visual offset in needles.
    /// </summary>
    public Position<int> VisualOffsetInNeedles
    {
        get => this.visualOffsetInNeedles;
        set
        {
            if (this.visualOffsetInNeedles != value)
            {
                this.visualOffsetInNeedles = value;

                this.DoForcedUpdateOfFormEvidenceMessages();

                this.OnAutoPropertyChanged(nameof(this.VisualOffsetInNeedles));
            }
        }
    }

    /// <inheritdoc />
    public override void Cleanup()
    {
        this.SelectedEvidencePinModelBases = null;

        if (this.Host is TechnicViewViewModel technicViewViewModel)
        {
            technicViewViewModel.PropertyChanged -= this.OnTechnicViewPropertyChanged;
        }

        if (this.technicState != null)
        {
            this.technicState.PropertyChanged -= this.OnTechnicStatePropertyChanged;
        }

        this.Clear();

        base.Cleanup();
    }

    /// <summary>
    /// Clears all messages.
    /// </summary>
    public void Clear()
    {
        ThreadingHelper.SyncToUiThread(() =>
        {
            foreach (var messageItemViewModel in this.EvidenceMessageItemViewModels)
            {
                messageItemViewModel.Cleanup();
            }

            this.EvidenceMessageItemViewModels.Clear();

            this.IsVisible = false;
        });
    }

    /// <summary>
    /// Adds the evidence messages of the created or updated expanded state.
    /// If there exists a message with the same <paramref name="expandedStateId"/> the message is removed.
    /// </summary>
    /// <param name="expandedStateId">The state data base identifier.</param>
    /// <param name="evidenceMessagesOfExpandedState">The evidence messages of the state data base.</param>
    public void UpdateEvidenceMessagesOfExpandedState(
        Guid expandedStateId,
        IEvidenceMessageData[] evidenceMessagesOfExpandedState)
    {
        ThreadingHelper.SyncToUiThread(() =>
        {
            // Every message of this expanded state is dropped before any are re-added, so a
            // message no longer reported disappears and an empty array just clears this state's
            // entries.
            this.EvidenceMessageItemViewModels.RemoveAll(d => d.SourceStateId == expandedStateId);

            var firstEvidenceMessage = 0;
            foreach (var evidenceMessageData in evidenceMessagesOfExpandedState)
            {
                // While the technic state is out of date, no messages are added for a technic view
                // host; they are only removed, and the popup may hide if nothing else remains.
                if (this.Host is not TechnicViewViewModel { TechnicStateData.IsOutOfDate: true })
                {
                    var evidenceMessageItemViewModel =
                        this.CreateEvidenceMessageItemViewModel(expandedStateId, evidenceMessageData);
                    // The counter keeps the incoming order at the top of the list: with messages
                    // A, B, C they land at index 0, 1, 2 ahead of all older entries.
                    this.EvidenceMessageItemViewModels.Insert(firstEvidenceMessage++, evidenceMessageItemViewModel);
                }
            }

            // Visibility always follows the list after an update: it is shown when at least one
            // message remains and hidden when none do.
            this.IsVisible = this.EvidenceMessageItemViewModels.Any();
        });
    }

    /// <summary>
    /// Updates the current received evidence messages of expanded states.
    /// Creates new view model instances and inserts them on first position in messages collection.
    /// </summary>
    /// <param name="evidenceMessagesOfExpandedStates">The state data base identifier, and the evidence messages of the state data base.</param>
    public void UpdateEvidenceMessagesOfExpandedStatesForYcView(
        (Guid StateId, IEvidenceMessageData[] MessageDatas)[] evidenceMessagesOfExpandedStates)
    {
        ThreadingHelper.SyncToUiThread(() =>
        {
            // first remove all tuple entries with newest message datas
            if (evidenceMessagesOfExpandedStates.Any())
                foreach (var evidenceMessagesOfExpandedState in evidenceMessagesOfExpandedStates)
                {
                    this.EvidenceMessageItemViewModels.RemoveAll(d =>
                        d.SourceStateId == evidenceMessagesOfExpandedState.StateId);
                }

            // as new insert the updated messages
            foreach (var messagesOfExpandedState in evidenceMessagesOfExpandedStates)
            {
                foreach (var evidenceMessageData in messagesOfExpandedState.MessageDatas)
                {
                    var evidenceMessageItemViewModel =
                        this.CreateEvidenceMessageItemViewModel(messagesOfExpandedState.StateId, evidenceMessageData);

                    // Each message goes to index 0, so within a state the order is reversed and
                    // later states end up above earlier ones: for states S1 {a, b} and S2 {c}, the
                    // list starts c, b, a.
                    this.EvidenceMessageItemViewModels.Insert(0, evidenceMessageItemViewModel);
                }
            }

            this.IsVisible = this.EvidenceMessageItemViewModels.Any();
        });
    }

    /// <summary>
    /// Updates the current received evidence messages.
    /// Creates new view model instances and inserts them.
    /// </summary>
    /// <param name="stateDataBaseId">The state data base identifier.</param>
    /// <param name="evidenceMessages">The evidence messages of the state data base.</param>
    /// <param name="doForceUpdate">If true the messages will be updated imperatively, otherwise there will be only a non-forced update
    /// (those messages will be updated where the evidence message data are collection changed (result in non-imperative update of shown evidence messages).</param>
    public void UpdateMessages(Guid stateDataBaseId, IEvidenceMessageData[] evidenceMessages, bool doForceUpdate = false)
    {
        ThreadingHelper.SyncToUiThread(() =>
        {
            if (doForceUpdate)
            {
                // Remove all messages with source state guid empty. Either user or MIE2 messages.
                this.EvidenceMessageItemViewModels.RemoveAll(d => d.SourceStateId == Guid.Empty);
            }

            // Get the evidence messages which are shown, selected and belong to the state
            // (both inclusive user messages and messages received from MIE2).
            var nonSelectedEvidenceMessageDataViewModels = this.EvidenceMessageItemViewModels
                .Where(d => d.IsSelected && d.SourceStateId == stateDataBaseId)
                .ToArray();

            var comparer = new EvidenceMessageDataComparer();
            var existingMessages =
                this.EvidenceMessageItemViewModels
                    .Where(d => d.SourceStateId == stateDataBaseId).ToArray();

            var existingMessagesStillPresent = new List<EvidenceMessageItemViewModel>();
            var newMessages = new List<IEvidenceMessageData>();

            // Check if messages are already present in collection, if yes, add existing messages to list,
            // otherwise add the new messages to list.
            foreach (var message in evidenceMessages)
            {
                var isMatchWithExistingMessages = false;
                // The inner loop does not stop at the first hit, so several equal existing items
                // are all kept, and one incoming message may match more than one of them.
                foreach (var existingMessage in existingMessages)
                {
                    var existingMessageData = existingMessage.EvidenceMessageData;
                    if (!comparer.Equals(existingMessageData, message))
                    {
                        continue;
                    }

                    existingMessagesStillPresent.Add(existingMessage);
                    isMatchWithExistingMessages = true;
                }

                if (!isMatchWithExistingMessages)
                {
                    newMessages.Add(message);
                }
            }

            // Remove messages that are not longer present.
            existingMessages.Except(existingMessagesStillPresent).ToArray()
                .ForEach(d => this.EvidenceMessageItemViewModels.Remove(d));

            // Add new messages.
            foreach (var evidenceMessage in newMessages)
            {
                var evidenceMessageItemViewModel =
                    this.CreateEvidenceMessageItemViewModel(stateDataBaseId, evidenceMessage);

                // Selection carries over only when the old item holds the very same data instance
                // (reference equality), not just data the comparer calls equal.
                if (nonSelectedEvidenceMessageDataViewModels.Any(d =>
                        ReferenceEquals(d.EvidenceMessageData, evidenceMessage)))
                {
                    evidenceMessageItemViewModel.IsSelected = true;
                }

                // New items are appended at the end, unlike the expanded-state updates, which
                // insert at the top.
                this.EvidenceMessageItemViewModels.Add(evidenceMessageItemViewModel);
            }

            this.IsVisible = this.EvidenceMessageItemViewModels.Any();
        });
    }

    /// <summary>
    /// Shows the current pin model of the current selected message.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The event arguments.</param>
    public void OnGotoCurrentPinModel(object sender, MouseButtonEventArgs e)
    {
        if (this.SelectedEvidencePinModelBases == null)
        {
            return;
        }

        // A message from an expanded state shown in a technic or YC view has its own view opened
        // instead of being centred here.
        if (this.CurrentSelectedMessageItem?.IsFromExpandedStateAndShownInTechnicOrYcView ?? false)
        {
            this.CurrentSelectedMessageItem.OnShowView(null, null);
            return;
        }

        if (this.CurrentSelectedMessageItem != null)
        {
            this.CenterAndSetStateSelectionOfItem(this.CurrentSelectedMessageItem);
        }
    }

    /// <summary>
    /// Navigates to the previous pin model of the current selected message.
    /// </summary>
    /// <returns>True if the navigation was done, otherwise false.</returns>
    public bool OnNeedlePinNavigateBackwards()
    {
        if (this.CurrentSelectedMessageItem == null || !this.CurrentSelectedMessageItem.HasManyPinModels)
        {
            return false;
        }

        // The null check above already covers this, so the conditional access never takes effect.
        this.CurrentSelectedMessageItem?.OnPinModelNavigateBackwards(null, null);
        return true;
    }

    /// <summary>
    /// Navigates to the next pin model of the current selected message.
    /// </summary>
    /// <returns>True if the navigation was done, otherwise false.</returns>
    public bool OnNeedlePinNavigateForewards()
    {
        if (this.CurrentSelectedMessageItem == null || !this.CurrentSelectedMessageItem.HasManyPinModels)
        {
            return false;
        }

        this.CurrentSelectedMessageItem?.OnPinModelNavigateForewards(null, null);
        return true;
    }

    /// <summary>
    /// Handles the selection change.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The event arguments.</param>
    public void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        this.UpdateSelection(e.RemovedItems, e.AddedItems);
    }

    /// <summary>
    /// Opens the corresponding state in a separate document window for the expanded state, even if the message is from the current state.
    /// </summary>
    public async void OpenExpandedView()
    {
        if (this.Host is TechnicViewViewModel technicViewViewModel)
        {
            // A null message opens the expanded view without preselecting or locating any message.
            await OpenExpandedView(technicViewViewModel.SinglePatternDataViewModel, null);
        }
    }

    /// <summary>
    /// Called if the raster image stateFilter was changed.
    /// </summary>
    /// <param name="stateFilter">The state filter.</param>
    public void RasterImageStateOrFilter_HasChanged(IStateFilter stateFilter)
    {
        if (stateFilter != null)
        {
            // A non-null filter clears every selection, because the selected pins may now sit in
            // hidden rows. A null filter only rebuilds the pin models.
            this.DeselectAllEvidenceMessageItems();
        }

        // If the rows or columns are changed via filter, the pin position is changed, too.
        // Create new pin models, because every position is noted inside the row and column model.
        this.UpdateShownUiPinModelsEvidenceMessageModels();
    }

    /// <summary>
    /// Removes the given message from the state which owns the message.
    /// </summary>
    /// <param name="evidenceMessageItemViewModelToRemove">The evidence message data viewModel to remove.</param>
    public void RemoveEvidenceMessageFromState(EvidenceMessageItemViewModel evidenceMessageItemViewModelToRemove)
    {
        if (evidenceMessageItemViewModelToRemove == null)
        {
            return;
        }

        var comparer = new EvidenceMessageDataComparer();
        var evidenceMessageToRemove = evidenceMessageItemViewModelToRemove.EvidenceMessageData;

        if (this.Host is TechnicViewViewModel technicViewViewModel)
        {
            // A null StateData is handled like an expanded-state message here, so on a technic
            // view host it never reaches the general path below.
            if (evidenceMessageToRemove.StateData is IExpandedStateData or null)
            {
                // For expanded state, remove evidence message data from corresponding data base stateData.
                var evidenceMessagesOfExpandedState =
                    technicViewViewModel.TechnicStateData.EvidenceMessagesOfExpandedState
                        .Where(d => d != evidenceMessageToRemove);

                technicViewViewModel.TechnicStateData.EvidenceMessagesOfExpandedState =
                    evidenceMessagesOfExpandedState.ToArray();

                // Update corresponding evidence message data view models with reference to removed message model
                this.UpdateEvidenceMessagesOfExpandedState(
                    technicViewViewModel.TechnicStateData.SinglePattern.ExpandedStateId,
                    technicViewViewModel.TechnicStateData.EvidenceMessagesOfExpandedState);

                return;
            }
        }

        // For other states, remove evidence message data from corresponding data base stateData.
        var evidenceMessages = evidenceMessageToRemove.StateData?.EvidenceMessages
            .Where(d => !comparer.Equals(d, evidenceMessageToRemove));

        if (evidenceMessageToRemove.StateData != null)
        {
            evidenceMessageToRemove.StateData.EvidenceMessages = evidenceMessages.ToArray();

            // update of shown messages in design view
            // -> if the current (not mapped) design messages are removed directly on design view
            //    the current state will be set to the list as temporary design state for immediate update of design view
            if (evidenceMessageItemViewModelToRemove.SourceStateId == Guid.Empty
                && this.Host is DesignViewViewModel designViewViewModel)
            {
                // The visual working state gets the same filtered messages only when it is the
                // merged shape state, so the design view updates at once instead of waiting for
                // the next merge.
                if (designViewViewModel.VisualWorkingState ==
                    designViewViewModel.GetMergedShapeState())
                {
                    designViewViewModel.VisualWorkingState.EvidenceMessages = evidenceMessages.ToArray();
                }
            }
        }
    }

    /// <summary>
    /// Removes evidence message items which are from the expanded state and are out of date.
    /// If expanded state data are changed, also the messages need to be updated.
    /// </summary>
    public void RemoveMessagesWithAreFromExpandedStateAndOutOfDate()
    {
        // The candidates are copied to an array first, because removing from the state updates the
        // observable collection through UpdateEvidenceMessagesOfExpandedState.
        var messageItems = this.EvidenceMessageItemViewModels.Where(d =>
                d.IsFromExpandedStateAndShownInTechnicOrYcView
                && d.IsTechnicStateOutOfDate)
            .ToArray();

        foreach (var messageItem in messageItems)
        {
            this.RemoveEvidenceMessageFromState(messageItem);
        }
    }

    /// <summary>
    /// Updates the selection to the new items and corresponding pin model view models. Has no side effects when called directly.
    /// </summary>
    /// <param name="eRemovedItems">The removed items.</param>
    /// <param name="eAddedItems">The added items.</param>
    public void UpdateSelection(IList eRemovedItems, IList eAddedItems)
    {
        // The wait cursor is put back to the earlier override at the end; if a step in between
        // throws, it stays set.
        var currentCursor = Mouse.OverrideCursor;
        Mouse.OverrideCursor = Cursors.Wait;

        var sw = new Stopwatch();
        sw.Start();

        // Removals are applied before additions, so an item that is both removed and added in one
        // change ends up selected and last in the list.
        foreach (EvidenceMessageItemViewModel removedItem in eRemovedItems)
        {
            this.SelectedEvidenceMessageItems.Remove(removedItem);
        }

        foreach (EvidenceMessageItemViewModel addedItem in eAddedItems)
        {
            // The list acts as an ordered set: re-adding an existing item keeps its old place, so
            // CurrentSelectedMessageItem, which is the last entry, does not change.
            if (!this.SelectedEvidenceMessageItems.Contains(addedItem))
            {
                this.SelectedEvidenceMessageItems.Add(addedItem);
            }
        }

        // The pins must be rebuilt before highlighting and centring, because centring reads the
        // pin models of the selected items.
        this.UpdateShownUiPinModelsEvidenceMessageModels();
        this.SetSelectionOfSelectedMessagesInStateData();

        var notCurrentStateMessageViewModels =
            this.SelectedEvidenceMessageItems.Where(d => this.StateData.Id != d.SourceStateId).ToArray();

        if (notCurrentStateMessageViewModels.Any())
        {
            notCurrentStateMessageViewModels.GroupBy(d => d.SourceStateId).ForEach(group =>
            {
                group.ForEach(message =>
                {
                });
            });
        }

        // The last added selection counts as current and is centred after the state highlight has
        // been set for all selected items.
        if (this.CurrentSelectedMessageItem != null)
        {
            this.CenterAndSetStateSelectionOfItem(this.CurrentSelectedMessageItem);
        }

        // The current item is derived from the list and has no setter, so bindings must be told of
        // it by hand after each selection change.
        this.OnPropertyChanged(() => this.CurrentSelectedMessageItem);

        if (this.CurrentSelectedMessageItem?.IsFromExpandedStateAndShownInTechnicOrYcView ?? false)
        {
            this.CurrentSelectedMessageItem.OnShowView(null, null);
        }

        sw.Stop();
        Mouse.OverrideCursor = currentCursor;
    }

    /// <summary>
    /// Updates the shown UI pin model evidence message models.
    /// </summary>
    public virtual void UpdateShownUiPinModelsEvidenceMessageModels()
    {
        var allEvidenceVoPinModels = new List<EvidencePinModelBase>();

        // Get all current pinModels from selected messages.
        var evidenceMessageModelBase = this.SelectedEvidenceMessageItems
            .Where(d => d.ArePinModelsVisible)
            .ToArray();

        foreach (var evidenceMessageData in evidenceMessageModelBase)
        {
            // Only pins of the first raster image are collected, and only for messages whose pins
            // are visible.
            var evidenceUiPinModels = evidenceMessageData.CreateEvidenceUiPinModelsOfFirstRasterImage();
            allEvidenceVoPinModels.AddRange(evidenceUiPinModels);
        }

        // Create new instances so that the position can be updated even in the case that the same state has been set into another cd area.
        var newEvidenceUiDataPinModels = new List<EvidencePinModelBase>();
        foreach (var pinModel in allEvidenceVoPinModels)
        {
            switch (pinModel)
            {
                // Needle and control-data pins are copied, carrying the highlight over. Setting
                // the property to a new list then always raises SelectedPinsChanged, so the
                // positions are read afresh.
                case EvidenceUiNeedlePinModel needleModel:
                    newEvidenceUiDataPinModels.Add(new EvidenceUiNeedlePinModel(
                        needleModel.UiNeedlePosition,
                        needleModel.StateNeedlePositionById,
                        needleModel.PinClassification,
                        needleModel.Comment,
                        needleModel.EvidenceMessageDataBackReferenceRectangles)
                    {
                        IsHighlighted = needleModel.IsHighlighted
                    });
                    break;
                case EvidenceUiControlDataPinModel controlDataModel:
                    newEvidenceUiDataPinModels.Add(new EvidenceUiControlDataPinModel(
                        controlDataModel.UiRowPosition,
                        controlDataModel.StateRowPositionById,
                        controlDataModel.PinClassification,
                        controlDataModel.Comment,
                        controlDataModel.RasterImageControlDataKind,
                        controlDataModel.EvidenceMessageDataBackReferenceRectangles)
                    {
                        IsHighlighted = controlDataModel.IsHighlighted
                    });
                    break;
                // Recolor slim-state pins are passed on as the same instance. Any other pin kind
                // is dropped.
                case EvidenceNeedlePinRecolorSlimStateModel evidenceNeedlePinRecolorSlimStateModel:
                    newEvidenceUiDataPinModels.Add(evidenceNeedlePinRecolorSlimStateModel);
                    break;
            }
        }

        this.SelectedEvidencePinModelBases = newEvidenceUiDataPinModels;
    }

    /// <summary>
    /// Creates the evidence message item view model for the given evidence message.
    /// </summary>
    /// <param name="stateDataBaseId">The state data base identifier.</param>
    /// <param name="evidenceMessage">The evidence message, which shall generate an evidence message item view model.</param>
    protected virtual EvidenceMessageItemViewModel CreateEvidenceMessageItemViewModel(
        Guid stateDataBaseId,
        IEvidenceMessageData evidenceMessage)
    {
        return new EvidenceMessageItemViewModel(this, stateDataBaseId, evidenceMessage);
    }

    internal static async Task OpenExpandedView(ISinglePatternDataViewModel singlePatternDataViewModel,
        IEvidenceMessageData messageData)
    {
        // Open expanded state view and shown evidence message if is opened before.
        // Otherwise just open them
        var singlePatternToShow = singlePatternDataViewModel.SinglePattern;
        // The state is registered before the null check, so the service may create the expanded
        // state that is checked next.
        var updateExpandedStateRegisterToken = await DependencyInjectionFactory.GetInstance<IUpdateExpandedStateService>()
            .RegisterExpandedState(singlePatternToShow);

        // Without an expanded state there is nothing to show.
        if (singlePatternToShow.ExpandedState == null)
        {
            return;
        }

        Position<ushort>? offset = null;
        IEvidenceMessageData evidenceMessageData = messageData;
        // The message is looked up again by MessageCode and ShortSign, because the instance passed
        // in may come from another state. The first match is used.
        if (messageData != null && singlePatternToShow.ExpandedState.EvidenceMessages.Any(d =>
                d.MessageCode == messageData.MessageCode && d.ShortSign == messageData.ShortSign))
        {
            evidenceMessageData = singlePatternToShow.ExpandedState.EvidenceMessages
                .FirstOrDefault(d => d.MessageCode == messageData.MessageCode && d.ShortSign == messageData.ShortSign);
        }

        if (evidenceMessageData != null &&
            evidenceMessageData.BackReferencePins.PinPositions.Any() &&
            evidenceMessageData.BackReferencePins.PinPositions.FirstOrDefault() is
                {
                    // An offset is only computed when the first back-reference pin has a column
                    // uid and both its row and column are found; otherwise the view opens without
                    // an offset.
                    x: not null, y: var rowUid
                } firstBackReferencePins)
        {
            IColumnData columnData = null;
            IRowData rowData = singlePatternToShow.ExpandedState.GetRowByUid(rowUid);

            if (firstBackReferencePins.x is { } columnUid)
            {
                columnData = singlePatternToShow.ExpandedState.GetColumnByUid(columnUid);
            }

            if (rowData != null && columnData != null)
            {
                // The ids are narrowed to ushort without a check, so values above 65535 wrap
                // around.
                offset = new Position<ushort>((ushort)columnData.ColumnId, (ushort)rowData.RowId);
            }
        }

        var openViewParameter = new OpenViewParameter.OpenRasterViewSinglePatternExpandedViewParameter
        {
            SinglePatternDataViewModel = singlePatternDataViewModel,
            Offset = offset,
            StateData = singlePatternToShow.ExpandedState,
            UpdateExpandedStateRegisterToken = updateExpandedStateRegisterToken
        };
        if (EvidenceMessageItemViewModel.ApplicationService.ViewManagerService.OpenView(openViewParameter) is
            IDocumentWindowExpandedViewViewModel expandedViewViewModel)
        {
            // The original messageData is passed here, not the one found in the expanded state.
            expandedViewViewModel.SelectEvidenceMessage(messageData);
        }
    }

    private void CenterAndSetStateSelectionOfItem(EvidenceMessageItemViewModel evidenceMessageItemViewModel)
    {
        // Only a highlighted pin is centred on. Without one, every selected message is highlighted
        // with centring turned on instead.
        var evidencePinModelBase = evidenceMessageItemViewModel.AllEvidencePinModels.FirstOrDefault(d => d.IsHighlighted);
        if (evidencePinModelBase != null)
        {
            // Set view and selection of raster image.
            var selectedRasterImageKinds = this.SelectedEvidenceMessageItems
                .Where(d => d.ArePinModelsVisible)
                .SelectMany(d => d.AllEvidencePinModels)
                .OfType<EvidenceControlDataPinModel>()
                .ToList()
                .Select(d => d.RasterImageControlDataKind)
                .ToHashSet();

            foreach (var selectedRasterImageKind in selectedRasterImageKinds)
            {
                if (this.Host is IEvidenceMessageHostWithControlData evidenceMessageHostWithControlData)
                {
                    evidenceMessageHostWithControlData.SetVisibilityOfRasterImageControlDataKind(
                        selectedRasterImageKind,
                        true);
                }
            }

            evidenceMessageItemViewModel.SetAndScrollToCurrentPinModel(evidencePinModelBase);

            // The single-message highlight only runs for items that are still selected, so
            // deselecting one leaves the multi-highlight set earlier in place.
            if (evidenceMessageItemViewModel.IsSelected)
            {
                // only if an (de)selection is done by user action (mouse-click)
                // set the highlight marking of the message on the corresponding state (only one message will be highlighted)
                DependencyInjectionFactory.GetInstance<IApplicationService>().EvidenceMessageService
                    .HighlightMessage(evidenceMessageItemViewModel.EvidenceMessageData,
                        centerSelectionInView: false);
            }
        }
        else
        {
            this.SetSelectionOfSelectedMessagesInStateData(true);
        }
    }

    private void CheckSelectionInStateAndDeactivateFilter()
    {
        if (this.Host is IEvidenceMessageHostWithFilter hostWithFilter &&
            hostWithFilter.RasterImageStateFilter != null)
        {
            var rowsAndColumns = hostWithFilter.RasterImageStateFilter.GetFilteredRowsAndColumns();

            // Any row that the filter hides and that carries a non-default selection counts as a
            // hidden selected message, and the whole filter is then turned off.
            var isFilterHidesSelectedMessages =
                hostWithFilter.RasterImageStateFilter.StateData.Rows.Except(rowsAndColumns.rows)
                    .Any(d => !d.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection).IsDefault);

            if (isFilterHidesSelectedMessages)
            {
                this.DeactivateFilterOfHost(hostWithFilter);
            }
        }
    }

    /// <summary>
    /// Deactivates the filter of the given host and shows a corresponding error message.
    /// </summary>
    /// <param name="hostWithFilter">The host with filter.</param>
    public void DeactivateFilterOfHost(IEvidenceMessageHostWithFilter hostWithFilter)
    {
        hostWithFilter.DeactivateFilter();

        this.Host.ErrorMessage =
            this.Translation["RasterView_ErrorMessage_FilterDeactivatedForDisplayingPins"].ToString();
    }

    /// <summary>
    /// Deselects all evidence message items.
    /// </summary>
    public void DeselectAllEvidenceMessageItems()
    {
        this.EvidenceMessageItemViewModels.ForEach(d => { d.IsSelected = false; });
    }

    private void DoForcedUpdateOfFormEvidenceMessages()
    {
        // Only messages with an empty source id are refreshed when the offset changes, because
        // only their pins depend on the visual offset.
        var messages = this.EvidenceMessageItemViewModels
            .Where(d => d.SourceStateId == Guid.Empty)
            .Select(d => d.EvidenceMessageData)
            .ToArray();

        this.UpdateMessages(Guid.Empty, messages, doForceUpdate: true);
    }

    private void OnClosePopupCommandExecute()
    {
        this.IsVisible = false;
    }

    private void OnTechnicStatePropertyChanged(object sender, EventArgs<string> e)
    {
        if (e.Argument == TechnicStateDataProperties.IsOutOfDate.ToString())
        {
            // When the state goes out of date, expanded-state messages are removed from the data.
            // They are not restored when it becomes current again; new data has to arrive through
            // the update methods.
            this.IsTechnicStateOutOfDate = this.TechnicState.IsOutOfDate;

            if (this.isTechnicOutOfState)
            {
                this.RemoveMessagesWithAreFromExpandedStateAndOutOfDate();
            }
        }
    }

    private void OnTechnicViewPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(TechnicViewViewModel.StateData))
        {
            if (this.Host is TechnicViewViewModel technicViewViewModel)
            {
                // Reassigning the property moves the PropertyChanged subscription from the old
                // technic state to the new one.
                this.TechnicState = technicViewViewModel.TechnicStateData;
            }
        }
    }

    private void SetSelectionOfSelectedMessagesInStateData(bool doCenterSelectionInView = false)
    {
        // This reads IsSelected on all items, not SelectedEvidenceMessageItems, so items selected
        // in code are highlighted as well.
        var selectedMessageDatas = this.EvidenceMessageItemViewModels.Where(d => d.IsSelected)
            .Select(d => d.EvidenceMessageData)
            .ToList();

        DependencyInjectionFactory.GetInstance<IApplicationService>().EvidenceMessageService
            .HighlightMessages(selectedMessageDatas, centerSelectionInView: doCenterSelectionInView);

        this.CheckSelectionInStateAndDeactivateFilter();
    }
}
