/*
 * Wraps one evidence message as a list-item view model and turns the message's back-reference data
 * into pin models that point at needle and row positions in the parent's state. The constructor
 * stores the parent EvidenceMessagesViewModel and the message data. It subscribes to technic state
 * changes when the parent holds technic state. It then builds the pins from index offsets, id
 * positions or the first back-reference rectangle, and makes the first pin current. Mouse handlers
 * cycle the current pin, toggle pin visibility, remove the message or open an expanded view, and
 * several of them pass the work to the parent, whose Host maps pins to virtual UI positions and
 * scrolls to them. Cleanup removes the technic state subscription.
 */
namespace Phx.Components.UI.RasterViews.ViewModels.EvidenceMessages
{
    using Data;
    using Data.PatternData;
    using Data.PatternData.KnittingElements;
    using Data.PatternData.State;
    using Infrastructure;
    using ApplicationService;
    using Base;
    using BasicControls.BaseClasses;
    using Models.PinModels;
    using Phx.Converters;
    using Phx.Extensions.UI;
    using Native;
    using ViewModelFactory.Base;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using UI;

    /// <summary>
    /// View Model for one Message of a Message List Control 
    /// (see EvidenceMessageListBoxControl.xaml, a ListBox of EvidenceMessageItemViewModels)
    /// </summary>
    public class EvidenceMessageItemViewModel : ViewModelBase
    {
        /// <summary>
        /// Creates a new instance of type <see cref="EvidenceMessageItemViewModel"/>.
        /// </summary>
        public EvidenceMessageItemViewModel(
            EvidenceMessagesViewModel parentViewModel, Guid sourceStateId, IEvidenceMessageData evidenceMessageData)
        {
            // These assignments come first because everything after them reads through them: the
            // parent's StateData, SourceStateId, and the message's IsError, TranslatedMessage and
            // back-reference lists.
            this.EvidenceMessagesViewModel = parentViewModel;
            this.SourceStateId = sourceStateId;
            this.EvidenceMessageData = evidenceMessageData;

            if (this.EvidenceMessageData.StateData is IPatternElementStateData patternElementStateData && false /* patternElementStateData.PatternElement.MetaData.Source == PatternElementSource.Rasterizer (other version) */)
            {
                this.IsFromRasterizedForm = true;

                if (this.EvidenceMessagesViewModel.StateData is IDesignStateData designStateData)
                {
                    var pendingForm = designStateData.SinglePattern.PendingForms.FirstOrDefault(d => d.RasteredForm == patternElementStateData.PatternElement);
                    if (pendingForm != null)
                    {
                        this.pendingFormLocation = pendingForm.LeftBottomFormLocation;
                    }
                }
            }

            // Technic state is taken from the parent, not from the message. Assigning it through
            // the TechnicState property subscribes to its PropertyChanged and copies IsOutOfDate
            // at once. For any other kind of parent state, TechnicState stays null and
            // IsFromExpandedStateAndShownInTechnicOrYcView stays false, which makes OnShowView do
            // nothing.
            if (this.EvidenceMessagesViewModel.StateData is ITechnicStateData technicStateData)
            {
                this.TechnicState = technicStateData;

                // A message that has no state data of its own is also treated as coming from the
                // expanded state.
                if (this.EvidenceMessageData.StateData is IExpandedStateData || (this.EvidenceMessageData.StateData) == null)
                {
                    this.IsFromExpandedStateAndShownInTechnicOrYcView = true;
                }
            }

            // Pins are built before a current pin is chosen, because the first pin of the new list
            // becomes current and is highlighted by the CurrentPinModel setter. With no pins,
            // FirstOrDefault gives null and nothing is highlighted.
            this.CreateAndSetEvidencePinModels();

            // Raised by hand because HasAnyPinModels is computed from the pin list, and
            // SetEvidencePinModelsInternal only notifies the two list properties.
            this.OnPropertyChanged(() => this.HasAnyPinModels);

            this.CurrentPinModel = this.AllEvidencePinModels.FirstOrDefault();
        }

        /// <summary>
        /// <see cref="IApplicationService"/> Implementation
        /// </summary>
        public static IApplicationService ApplicationService => DependencyInjectionFactory.GetInstance<IApplicationService>();

        /// <summary>
        /// Gets a List of all the <see cref="EvidencePinModelBase"/>,
        /// which every backreferences all represented at the Message.
        /// Independently, if a Pin is visible or not.
        /// </summary>
        public IReadOnlyList<EvidencePinModelBase> AllEvidencePinModels => (IReadOnlyList<EvidencePinModelBase>)this.EvidencePinModelsInternal;

        /// <summary>
        /// Gets or sets a value that is set, if the Visualization of this Backreference Pins
        /// in the Pane in the TechnicView or YckView is shown.
        /// Used for switching the visualization on and off.
        /// </summary>
        public bool ArePinModelsVisible
        {
            get => this.arePinModelsVisible;
            set
            {
                // Only a real change does anything: the field is stored, the parent refreshes the
                // pins it shows, and only then is the change notification raised. Setting the
                // current value again neither refreshes nor notifies.
                if (this.arePinModelsVisible != value)
                {
                    this.arePinModelsVisible = value;
                    this.EvidenceMessagesViewModel.UpdateShownUiPinModelsEvidenceMessageModels();

                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets the Backreference rectangles and Nr of mounted Elements.
        /// </summary>
        public IEvidenceMessageDataBackReferenceRectangles BackReferenceRectangles => this.EvidenceMessageData.BackReferenceRectangles;

        /// <summary>
        /// Gest the Backreference rectangles
        /// </summary>
        public IList<BackReferenceRectangle> Rectangles => this.EvidenceMessageData.BackReferenceRectangles.Rectangles;

        /// <summary>
        /// Gets a number and a description of the currently <see cref="EvidencePinModelBase"/> of a <see cref="EvidenceMessageItemViewModel"/>.
        /// </summary>
        public string CurrentPinDescription => $"{this.EvidencePinModelsInternal.IndexOf(this.CurrentPinModel) + 1}. {this.Translation["RasterView_EvidenceMessageListBox_Of"]} {this.EvidencePinModelsInternal.Count}";

        /// <summary>
        /// Gets or sets the selected <see cref="EvidencePinModelBase"/> of a <see cref="EvidenceMessageItemViewModel"/>.
        /// </summary>
        public EvidencePinModelBase CurrentPinModel
        {
            get => this.currentPinModel;
            set
            {
                // Assigning the pin that is already current is a no-op, so highlight flags and
                // notifications change only on a real switch.
                if (this.CurrentPinModel != value)
                {
                    // The old pin loses its highlight before the new one gains it, so this setter
                    // leaves only the current pin highlighted. Null is accepted on either side and
                    // is simply skipped.
                    if (this.currentPinModel != null)
                    {
                        this.currentPinModel.IsHighlighted = false;
                    }

                    this.currentPinModel = value;

                    if (this.currentPinModel != null)
                    {
                        this.currentPinModel.IsHighlighted = true;
                    }

                    this.OnAutoPropertyChanged();
                    // The description is derived from the current pin's position in the list. For
                    // example, the second of three pins gives "2. ", the translated
                    // RasterView_EvidenceMessageListBox_Of text and "3". With no current pin,
                    // IndexOf returns -1, so the number shown is 0.
                    this.OnPropertyChanged(() => this.CurrentPinDescription);
                }
            }
        }

        /// <summary>
        /// Gets debug information: all Pin Positions (Id and index based).
        /// </summary>
        public string DebugInfoPositions
        {
            get
            {
                // Builds a multi-section text dump. Each section is written only when its source
                // list has entries, and a pin line ends with INVALID! when a column or row it
                // names cannot be found in the parent's state.
                var sb = new StringBuilder();

                sb.AppendLine($"-- IsFromRasterizedForm: {this.IsFromRasterizedForm}  IsError: {IsError}");
                if (this.pendingFormLocation != Position<int>.Empty)
                    sb.AppendLine($"-- PendingFormLocation: x{this.pendingFormLocation.X}  y{this.pendingFormLocation.Y}");

                // The counter i is reused as the running number of every section and reset before
                // each later one.
                var i = 0;
                if (this.PinOffsets.Any())
                {
                    sb.AppendLine();
                    sb.AppendLine($"-- PinOffsets -- Index-based -- Count={this.PinOffsets.Count} --");
                    foreach (var (offsetX, offsetY, additonalVisualPinProperty1) in this.PinOffsets)
                    {
                        var validState = true;

                        // A null offsetX marks a row-only entry, so no column is checked or
                        // printed for it.
                        if (offsetX is { } offsetXvalue)
                        {
                            if (this.EvidenceMessagesViewModel.StateData.GetColumnByIndex(offsetXvalue) == null)
                                validState = false;

                            sb.AppendFormat("{0,2}. {1,5}x", i++, offsetX);
                        }

                        // The row index is checked for every entry, with or without a column, and
                        // a missing row marks the line invalid.
                        if (this.EvidenceMessagesViewModel.StateData.GetRowByIndex(offsetY) == null)
                            validState = false;

                        sb.AppendFormat(" {0,5}y", offsetY);

                        if (additonalVisualPinProperty1 is { } additonalVisualPinProperty1Value)
                            sb.AppendFormat(" {0}", additonalVisualPinProperty1Value);

                        if (this.pendingFormLocation != Position<int>.Empty)
                        {
                            sb.AppendLine($"  => : x{this.pendingFormLocation.X + offsetX}  y{this.pendingFormLocation.Y + offsetY}");

                            if (this.EvidenceMessagesViewModel.StateData.GetColumnByIndex(this.pendingFormLocation.X + offsetX.GetValueOrDefault()) == null)
                                validState = false;

                            if (this.EvidenceMessagesViewModel.StateData.GetRowByIndex(this.pendingFormLocation.Y + offsetY) == null)
                                validState = false;
                        }

                        if (!validState)
                        {
                            sb.AppendFormat(" INVALID!");
                        }
                        else
                        {
                            // For a valid line, the column and row found at these indexes are
                            // printed by their ids. GetValueOrDefault turns a null column offset
                            // into 0 for this lookup.
                            var column = this.EvidenceMessagesViewModel.StateData.GetColumnByIndex(this.pendingFormLocation.X + offsetX.GetValueOrDefault());
                            var row = this.EvidenceMessagesViewModel.StateData.GetRowByIndex(this.pendingFormLocation.Y + offsetY);
                            sb.AppendLine($"  [Id: {column.ColumnId}x {row.RowId}y]");
                        }

                        sb.AppendLine();
                    }
                }

                if (this.PinPositions.Any())
                {
                    i = 0;
                    sb.AppendLine();
                    sb.AppendLine($"-- PinPositions -- Id-based -- Count={this.PinPositions.Count} --");
                    foreach (var (pinPositionX, pinPositionY, additonalVisualPinProperty1) in this.PinPositions)
                    {
                        var validState = true;

                        // Id-based entries are numbered before anything else is written, so every
                        // entry gets a number whether or not it has a column id.
                        sb.AppendFormat("{0,3}. ", i++);
                        if (pinPositionX is { } pinPositionXValue)
                        {
                            // Here the entries hold uids, not indexes, so existence is checked
                            // with GetColumnByUid and GetRowByUid.
                            if (this.EvidenceMessagesViewModel.StateData.GetColumnByUid(pinPositionXValue) == null)
                                validState = false;

                            sb.AppendFormat("{0,5}x", pinPositionX);
                        }

                        if (this.EvidenceMessagesViewModel.StateData.GetRowByUid(pinPositionY) == null)
                            validState = false;

                        sb.AppendFormat(" {0,5}y", pinPositionY);

                        if (additonalVisualPinProperty1 is { } additonalVisualPinProperty1Value)
                            sb.AppendFormat(" {0}", additonalVisualPinProperty1Value);

                        if (!validState)
                        {
                            sb.AppendFormat(" INVALID!");
                        }
                        else
                        {
                            // Valid entries are translated back to indexes. A row-only pin prints
                            // "-" for its column; otherwise both the column and the row are looked
                            // up by uid again for their indexes.
                            if (pinPositionX == null)
                            {
                                var row = this.EvidenceMessagesViewModel.StateData.GetRowByUid(pinPositionY);
                                sb.AppendLine($"  [Index: -x {row.RowIndex}y]");
                            }
                            else if (pinPositionX is { } columnUid)
                            {
                                var column = this.EvidenceMessagesViewModel.StateData.GetColumnByUid(columnUid);
                                var row = this.EvidenceMessagesViewModel.StateData.GetRowByUid(pinPositionY);
                                sb.AppendLine($"  [Index: {column.ColumnIndex}x {row.RowIndex}y]");
                            }
                        }

                        sb.AppendLine();
                    }
                }

                if (this.SelectionQueries.Any())
                {
                    i = 0;
                    sb.AppendLine();
                    sb.AppendLine($"-- SelectionQueries -- Count={this.SelectionQueries.Count} -- ");
                    // Selection queries are listed as stored text, one numbered line each.
                    foreach (var q in this.SelectionQueries)
                        sb.AppendLine($"{i++,2}.  " + q);
                }

                // Only the key list of the back-reference table is dumped, under a header naming
                // the table kind.
                if (this.BackReferenceTable.Keys.Any())
                {
                    i = 0;
                    sb.AppendLine();
                    sb.AppendLine($"-- BackReferenceTable Kind:{this.BackReferenceTable.TableKind} -- ");
                    foreach (var k in this.BackReferenceTable.Keys)
                        sb.AppendLine($"{i++,2}. Key:  {k,5}");
                }

                if (this.BackReferenceRectangles.Rectangles.Any())
                {
                    i = 0;
                    sb.AppendLine();
                    sb.AppendLine($"-- BackReferenceRectangles Nr of Rectangles:{this.BackReferenceRectangles.Rectangles.Count} -- ");
                    // Each rectangle is written with its own string form, numbered from 0.
                    foreach (var r in this.BackReferenceRectangles.Rectangles)
                        sb.AppendLine($"{i++,2}.  {r}");
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// Gets the underlying <see cref="IEvidenceMessageData"/> Message Model Data.
        /// </summary>
        public IEvidenceMessageData EvidenceMessageData { get; }

        /// <summary>
        /// Gets the parent <see cref="EvidenceMessagesViewModel"/>.
        /// </summary>
        public EvidenceMessagesViewModel EvidenceMessagesViewModel { get; }

        /// <summary>
        /// Gets a value indicating that this instance has any <see cref="EvidencePinModelBase"/>s.
        /// </summary>
        public bool HasAnyPinModels => this.EvidencePinModelsInternal.Any();

        /// <summary>
        /// Gets a value indicating that this instance has more than one <see cref="EvidencePinModelBase"/>s.
        /// </summary>
        public bool HasManyPinModels => this.EvidencePinModelsInternal.Count > 1;

        /// <summary>
        /// Gets a value indicating whether this message of a <see cref="EvidenceMessageItemViewModel"/>
        /// is a error or an info.
        /// </summary>
        public bool IsError => this.EvidenceMessageData.IsError;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is <see cref="EvidenceMessageItemViewModel"/>
        /// of a Message from a Expanded State and show in Techic View or YcView;
        /// </summary>
        public bool IsFromExpandedStateAndShownInTechnicOrYcView
        {
            get => this.isFromExpandedState;
            set
            {
                if (this.isFromExpandedState != value)
                {
                    this.isFromExpandedState = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is having a RasteredForm
        /// in a <see cref="IDesignStateData"/> State.
        /// </summary>
        public bool IsFromRasterizedForm
        {
            get => this.isFromRasterizedForm;
            set
            {
                if (this.isFromRasterizedForm != value)
                {
                    this.isFromRasterizedForm = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether all Selected Backreference pins
        /// belong to this Message.
        /// </summary>
        public bool IsSelected
        {
            get => this.isSelected;
            set
            {
                if (this.isSelected == value)
                    return;

                this.isSelected = value;
                this.OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets a value indicating whether the State from the Backreference <see cref="EvidenceMessageDataBase.StateData"/> contained into <see cref="EvidenceMessageDataBase"/>
        /// is out of Date.
        /// </summary>
        public bool IsTechnicStateOutOfDate
        {
            get => this.isTechnicOutOfState;
            set
            {
                if (this.isTechnicOutOfState != value)
                {
                    this.isTechnicOutOfState = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets the internal message code of the message of a <see cref="EvidenceMessageItemViewModel"/>.
        /// </summary>
        public int MessageCode => this.EvidenceMessageData.MessageCode;

        /// <summary>
        /// Gets a List of all Pins with offset position by index.
        /// </summary>
        public IList<(int? offsetX, int offsetY, ControlDataKind? additonalVisualPinProperty1)> PinOffsets =>
            this.EvidenceMessageData.BackReferencePins.PinOffsets;

        /// <summary>
        /// Gets a List of all Pins with PinPosition by Id.
        /// </summary>
        public IList<(uint? needleId, uint rowId, ControlDataKind? additonalVisualPinProperty1)> PinPositions =>
            this.EvidenceMessageData.BackReferencePins.PinPositions;

        /// <summary>
        /// Gets a List with SelectionQueries (enlightened Elements in the LineMap).
        /// </summary>
        public IList<string> SelectionQueries => EvidenceMessageData.BackReferenceStateSelections.SelectionQueries;

        /// <summary>
        /// Gets a <see cref="IEvidenceMessageDataBackReferenceTable"/> Table, containing all Atrophy Table Keys, as sparse matrix.
        /// </summary>
        public IEvidenceMessageDataBackReferenceTable BackReferenceTable => this.EvidenceMessageData.BackReferenceTable;

        /// <summary>
        /// Gets the <see cref="EvidenceMessageKind"/> of the message of a <see cref="EvidenceMessageItemViewModel"/>.
        /// </summary>
        public EvidenceMessageKind ShortSign => this.EvidenceMessageData.ShortSign;

        /// <summary>
        /// Gets the Source/Origin State of the Backreference data, containes in <see cref="EvidencePinModelBase"/>.
        /// </summary>
        public Guid SourceStateId { get; }

        /// <summary>
        /// Gets or sets the <see cref="ITechnicStateData"/> handing over from <see cref="IHostModelForEvidenceMessages"/>.
        /// </summary>
        public ITechnicStateData TechnicState
        {
            get => this.technicState;
            set
            {
                // Assigning the same instance again does nothing, so the handler is never attached
                // twice to one state.
                if (this.technicState != value)
                {
                    // The handler is detached from the old state before the field is replaced, so
                    // a state that has been swapped out no longer updates this item.
                    if (this.technicState != null)
                        this.TechnicState.PropertyChanged -= this.TechnicState_PropertyChanged;

                    this.technicState = value;

                    if (this.technicState != null)
                    {
                        // The out-of-date flag is copied right away because
                        // TechnicState_PropertyChanged only reacts to changes that happen after
                        // subscribing.
                        this.IsTechnicStateOutOfDate = TechnicState.IsOutOfDate;
                        this.TechnicState.PropertyChanged += this.TechnicState_PropertyChanged;
                    }

                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets the Message of a <see cref="EvidenceMessageItemViewModel"/>, translated in the current culture.
        /// </summary>
        public string TranslatedMessage => this.EvidenceMessageData.TranslatedMessage;

        /// <summary>
        /// Cleans up the View Model.
        /// </summary>
        public override void Cleanup()
        {
            // Removes the subscription made in the TechnicState setter. Without this, the technic
            // state's event would keep a reference to this item through the handler after the list
            // drops it.
            if (this.technicState is not null)
            {
                this.technicState.PropertyChanged -= this.TechnicState_PropertyChanged;
            }

            base.Cleanup();
        }

        /// <summary>
        /// Creates a new instance of <see cref="IList{T}" />.
        /// </summary>
        public virtual IList<EvidencePinModelBase> CreateEvidenceUiPinModelsOfFirstRasterImage()
        {
            // Converts the state-based pins into UI pins placed on the host's virtual grid. Each
            // pin keeps its classification, comment and highlight flag. Pins whose type matches
            // none of the three cases are not added.
            var pinViewModels = new List<EvidencePinModelBase>();
            // Control data pins carry only a row id, so the host state's first column id is paired
            // with it to form a full position for the virtual lookup.
            var uid = this.EvidenceMessagesViewModel.Host.StateData.FirstColumn.ColumnId;

            foreach (var pin in this.EvidencePinModelsInternal)
            {
                switch (pin)
                {
                    case EvidenceNeedlePinModel evidenceNeedlePinModel:
                        {
                            // A null result means the host could not map this state position to a
                            // virtual position.
                            var virtualPosition = this.EvidenceMessagesViewModel.Host.GetVirtualPositionByUniqueStatePosition(evidenceNeedlePinModel.StateNeedlePositionById);
                            if (virtualPosition != null)
                            {
                                var ui = new EvidenceUiNeedlePinModel(
                                    virtualPosition.ToPoint(),
                                    evidenceNeedlePinModel.StateNeedlePositionById,
                                    evidenceNeedlePinModel.PinClassification,
                                    evidenceNeedlePinModel.Comment,
                                    evidenceNeedlePinModel.EvidenceMessageDataBackReferenceRectangles)
                                {
                                    IsHighlighted = evidenceNeedlePinModel.IsHighlighted,
                                };

                                pinViewModels.Add(ui);
                            }
                            else
                            {
                                // If the host supports a filter, one unmappable pin makes the
                                // whole method switch the host's filter off and return an empty
                                // list. If it does not, the break leaves only the switch, so this
                                // pin is skipped and the loop continues with the next one.
                                if (this.EvidenceMessagesViewModel.Host is not IEvidenceMessageHostWithFilter evidenceMessageHostWithFilter)
                                    break;

                                this.EvidenceMessagesViewModel.DeactivateFilterOfHost(evidenceMessageHostWithFilter);
                                return new List<EvidencePinModelBase>();
                            }

                            break;
                        }

                    case EvidenceControlDataPinModel evidenceControlDataPinModel:
                        {
                            var rowVirtualPosition = this.EvidenceMessagesViewModel.Host.GetVirtualPositionByUniqueStatePosition(
                                new Position<uint>(uid, evidenceControlDataPinModel.StateRowPositionById));
                            // Only the row coordinate of the mapped position is used. The
                            // null-conditional keeps a failed lookup as null, which sends it to
                            // the else branch.
                            int? virtualRowPositionY = rowVirtualPosition?.Y;

                            if (virtualRowPositionY is { } yRowVirtualPosition)
                            {
                                var ui = new EvidenceUiControlDataPinModel(
                                    yRowVirtualPosition,
                                    evidenceControlDataPinModel.StateRowPositionById,
                                    evidenceControlDataPinModel.PinClassification,
                                    evidenceControlDataPinModel.Comment,
                                    evidenceControlDataPinModel.RasterImageControlDataKind)
                                {
                                    IsHighlighted = evidenceControlDataPinModel.IsHighlighted,
                                };

                                pinViewModels.Add(ui);
                            }
                            else
                            {
                                if (this.EvidenceMessagesViewModel.Host is not IEvidenceMessageHostWithFilter evidenceMessageHostWithFilter)
                                    break;

                                this.EvidenceMessagesViewModel.DeactivateFilterOfHost(evidenceMessageHostWithFilter);
                                return new List<EvidencePinModelBase>();
                            }

                            break;
                        }

                    // Recolor slim-state pins already hold an index position, so the same instance
                    // is added unchanged.
                    case EvidenceNeedlePinRecolorSlimStateModel evidenceNeedlePinRecolorSlimStateModel:
                        pinViewModels.Add(evidenceNeedlePinRecolorSlimStateModel);
                        break;
                }
            }

            return pinViewModels;
        }

        /// <summary>
        /// Handles a change of the <see cref="ILanguageProvider"/>.
        /// </summary>
        public override void OnLanguageChanged()
        {
            // After the base handling, TranslatedMessage is raised again so bindings re-read the
            // message text from the message data.
            base.OnLanguageChanged();
            this.OnPropertyChanged(() => this.TranslatedMessage);
        }

        /// <summary>
        /// Shows the <see cref="IHelpPage"/> on the Message Code of the message from a <see cref="EvidenceMessageItemViewModel"/>.
        /// </summary>
        public void OnOpenNeedlePositionOnlineHelp(object sender, MouseButtonEventArgs e)
        {
            // The help system is resolved from dependency injection on every click and receives
            // the whole message data.
            DependencyInjectionFactory.GetInstance<IHelpSystem>().ShowMessageHelp(this.EvidenceMessageData);

            // Marking the routed event handled keeps later handlers along its route from reacting
            // to this click.
            e.Handled = true;
        }

        /// <summary>
        /// Handles a Navigation on Pin Icon 
        /// </summary>
        public void OnPinModelNavigateBackwards(object sender, MouseButtonEventArgs e)
        {
            // Moves one pin back with wraparound: with three pins, going back from index 0 lands
            // on index 2. The new pin goes through SetAndScrollToCurrentPinModel, so the host
            // scrolls only when this message is selected.
            var index = this.EvidencePinModelsInternal.IndexOf(this.CurrentPinModel);
            index--;
            if (index < 0)
            {
                index = this.EvidencePinModelsInternal.Count - 1;
            }

            this.SetAndScrollToCurrentPinModel(this.EvidencePinModelsInternal[index]);

            // The event is marked handled only for a selected message, so on an unselected item
            // the click can still reach other handlers.
            if (e != null && this.isSelected)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Handles a Navigation on Pin Icon 
        /// </summary>
        public void OnPinModelNavigateForewards(object sender, MouseButtonEventArgs e)
        {
            // Moves one pin forward with wraparound: with three pins, going forward from index 2
            // lands on index 0.
            var index = this.EvidencePinModelsInternal.IndexOf(this.CurrentPinModel);
            index++;
            if (index >= this.EvidencePinModelsInternal.Count)
            {
                index = 0;
            }

            this.SetAndScrollToCurrentPinModel(this.EvidencePinModelsInternal[index]);

            if (e != null && this.isSelected)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Handles a Close on Button Click event.
        /// </summary>
        public void OnRemoveMessage(object sender, MouseButtonEventArgs e)
        {
            // The parent performs the removal; this item changes none of its own state here.
            this.EvidenceMessagesViewModel.RemoveEvidenceMessageFromState(this);
            if (e != null)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Handles the Show Pin ModelÂ´s Button command.
        /// </summary>
        public void OnShowPinModel(object sender, MouseButtonEventArgs e)
        {
            // Toggling through the property instead of the field makes the parent refresh the pins
            // it shows.
            this.ArePinModelsVisible = !this.ArePinModelsVisible;

            if (e != null)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Handles the Show View Button command.
        /// </summary>
        public void OnShowView(object sender, MouseButtonEventArgs e)
        {
            // OnShowViewCommandExecute is async void and is not awaited, so this handler returns
            // and marks the event handled while the expanded view may still be opening.
            this.OnShowViewCommandExecute();

            if (e != null)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Sets the current <see cref="EvidencePinModelBase"/>.
        /// </summary>
        /// <param name="newCurrentPinModel">The new current PinModel.</param>
        public void SetAndScrollToCurrentPinModel(EvidencePinModelBase newCurrentPinModel)
        {
            // The current pin always changes. Only a selected message refreshes the parent's shown
            // pins and scrolls the host, so navigating an unselected item only changes its
            // highlight and description.
            this.CurrentPinModel = newCurrentPinModel;

            if (this.isSelected)
            {
                this.EvidenceMessagesViewModel.UpdateShownUiPinModelsEvidenceMessageModels();
                this.ScrollToPinModel(this.CurrentPinModel);
            }
        }

        /// <summary>
        /// Builds the pin list from the back-reference data and stores it through
        /// SetEvidencePinModelsInternal, which raises the list change notifications.
        /// </summary>
        private void CreateAndSetEvidencePinModels()
        {
            var evidencePinModels = this.CreateEvidencePinModels();

            this.SetEvidencePinModelsInternal(evidencePinModels);
        }

        private List<EvidencePinModelBase> CreateEvidencePinModels()
        {
            // Pins are only built against the state the message was made for. If the parent shows
            // a different state, the list is empty. A SourceStateId equal to Guid.Empty skips this
            // check.
            if (this.EvidenceMessagesViewModel.StateData.Id != this.SourceStateId && this.SourceStateId != Guid.Empty)
            {
                return new List<EvidencePinModelBase>();
            }

            var evidencePinModels = new List<EvidencePinModelBase>();

            // The three sources are tried in turn and only the first non-empty one is used: index
            // offsets first, then id positions, then rectangles.
            if (this.PinOffsets.Any())
            {
                foreach (var (offsetColumn, offsetRow, controlDataKind) in this.PinOffsets)
                {
                    EvidencePinModelBase pinModel = null;

                    // Needles
                    if (offsetColumn is { } offsetColumnValue)
                    {
                        // One entry can yield two pins: a needle pin when it has a column offset,
                        // and a control data pin for its row when it has a control data kind.
                        // Entries whose column or row cannot be resolved are dropped without
                        // notice.
                        pinModel = this.CreateEvidenceNeedlePinModelByIndex(new Position<int>(offsetColumnValue, offsetRow));
                        if (pinModel != null)
                        {
                            evidencePinModels.Add(pinModel);
                        }
                    }

                    // ControlData
                    if (controlDataKind != null)
                    {
                        pinModel = this.CreateEvidenceControlDataPinModelByIndex(offsetRow, controlDataKind.Value.ToRasterImageControlDataKind());
                        if (pinModel != null)
                        {
                            evidencePinModels.Add(pinModel);
                        }
                    }
                }
            }
            else if (this.PinPositions.Any())
            {
                foreach (var (positionX, positionY, controlDataKind) in this.PinPositions)
                {
                    EvidencePinModelBase pinModel;

                    // Needles
                    if (positionX is { } positionXValue)
                    {
                        // Same pattern as the offset loop, but the entries are uids, so the
                        // id-based factories validate them.
                        pinModel = this.CreateEvidenceNeedlePinModelById(new Position<uint>(positionXValue, positionY));
                        if (pinModel != null)
                        {
                            evidencePinModels.Add(pinModel);
                        }
                    }

                    // ControlData
                    if (controlDataKind != null)
                    {
                        pinModel = this.CreateEvidenceControlDataPinModelById(positionY, controlDataKind.Value.ToRasterImageControlDataKind());
                        if (pinModel != null)
                        {
                            evidencePinModels.Add(pinModel);
                        }
                    }
                }
            }
            else if (this.EvidenceMessageData.BackReferenceRectangles.Rectangles.Any())
            {
                // Only the first rectangle becomes a pin, placed at its centre using integer
                // halves. For example, X 4, Width 5, Y 10 and Height 2 give index (6, 11).
                var evidenceMessageDataBackReferenceRectangle = this.EvidenceMessageData.BackReferenceRectangles.Rectangles.FirstOrDefault();
                var rowColumnIndex = new Position<int>((int)evidenceMessageDataBackReferenceRectangle.X + (evidenceMessageDataBackReferenceRectangle.Width / 2), (int)evidenceMessageDataBackReferenceRectangle.Y + (evidenceMessageDataBackReferenceRectangle.Height / 2));
                var pinModel = this.CreateEvidenceNeedlePinModelRecolorSlimState(rowColumnIndex);

                if (pinModel != null)
                {
                    evidencePinModels.Add(pinModel);
                }
            }

            return evidencePinModels;
        }

        /// <summary>
        /// Keeps the index position as given and only checks that a column and a row exist at those
        /// indexes in the parent's state. It returns null if either is missing.
        /// </summary>
        private EvidenceNeedlePinRecolorSlimStateModel CreateEvidenceNeedlePinModelRecolorSlimState(Position<int> rowColumnIndex)
        {
            var column = this.EvidenceMessagesViewModel.StateData.GetColumnByIndex(rowColumnIndex.X);
            var row = this.EvidenceMessagesViewModel.StateData.GetRowByIndex(rowColumnIndex.Y);
            if (column == null || row == null)
            {
                return null;
            }

            return new EvidenceNeedlePinRecolorSlimStateModel(
                rowColumnIndex,
                this.IsError ? PinModelBase.PinClassificationKind.Error : PinModelBase.PinClassificationKind.Info,
                this.TranslatedMessage,
                this.BackReferenceRectangles);
        }

        /// <summary>
        /// Validates the column and row uids against the parent's state and stores the id pair
        /// unchanged. Like the other factories here, it classifies the pin as Error for error
        /// messages and Info otherwise, and uses the translated message as the pin's comment.
        /// </summary>
        private EvidenceNeedlePinModel CreateEvidenceNeedlePinModelById(Position<uint> pinRowColumnId)
        {
            var column = this.EvidenceMessagesViewModel.StateData.GetColumnByUid(pinRowColumnId.X);
            var row = this.EvidenceMessagesViewModel.StateData.GetRowByUid(pinRowColumnId.Y);
            if (column == null || row == null)
            {
                return null;
            }

            return new EvidenceNeedlePinModel(
                pinRowColumnId,
                this.IsError ? PinModelBase.PinClassificationKind.Error : PinModelBase.PinClassificationKind.Info,
                this.TranslatedMessage,
                this.BackReferenceRectangles);
        }

        /// <summary>
        /// Index offsets are relative to the parent's VisualOffsetInNeedles. An offset of (3, 2)
        /// with a visual offset of (10, 5) looks up column index 13 and row index 7. The pin stores
        /// the ids of the column and row found there, not the indexes.
        /// </summary>
        private EvidenceNeedlePinModel CreateEvidenceNeedlePinModelByIndex(Position<int> pinOffset)
        {
            var virtualOffset = new Position<int>(
                this.EvidenceMessagesViewModel.VisualOffsetInNeedles.X + pinOffset.X,
                this.EvidenceMessagesViewModel.VisualOffsetInNeedles.Y + pinOffset.Y);

            var column = this.EvidenceMessagesViewModel.StateData.GetColumnByIndex(virtualOffset.X);
            var row = this.EvidenceMessagesViewModel.StateData.GetRowByIndex(virtualOffset.Y);
            if (column == null || row == null)
            {
                return null;
            }

            return new EvidenceNeedlePinModel(
                new Position<uint>(column.ColumnId, row.RowId),
                this.IsError ? PinModelBase.PinClassificationKind.Error : PinModelBase.PinClassificationKind.Info,
                this.TranslatedMessage,
                this.BackReferenceRectangles);
        }

        /// <summary>
        /// Only the row uid is checked, because a control data pin names no column.
        /// </summary>
        private EvidenceControlDataPinModel CreateEvidenceControlDataPinModelById(uint rowId, RasterImageControlDataKind toRasterImageControlDataKind)
        {
            var row = this.EvidenceMessagesViewModel.StateData.GetRowByUid(rowId);
            if (row == null)
            {
                return null;
            }

            return new EvidenceControlDataPinModel(
                rowId,
                this.IsError ? PinModelBase.PinClassificationKind.Error : PinModelBase.PinClassificationKind.Info,
                this.TranslatedMessage,
                toRasterImageControlDataKind,
                this.BackReferenceRectangles);
        }

        /// <summary>
        /// Only the vertical visual offset applies. A row offset of 2 with VisualOffsetInNeedles.Y
        /// of 5 resolves row index 7, and the pin stores that row's id.
        /// </summary>
        private EvidenceControlDataPinModel CreateEvidenceControlDataPinModelByIndex(int rowIndex, RasterImageControlDataKind toRasterImageControlDataKind)
        {
            var offsetY = this.EvidenceMessagesViewModel.VisualOffsetInNeedles.Y + rowIndex;
            var row = this.EvidenceMessagesViewModel.StateData.GetRowByIndex(offsetY);
            if (row == null)
            {
                return null;
            }

            return new EvidenceControlDataPinModel(
                row.RowId,
                this.IsError ? PinModelBase.PinClassificationKind.Error : PinModelBase.PinClassificationKind.Info,
                this.TranslatedMessage,
                toRasterImageControlDataKind,
                this.BackReferenceRectangles);
        }

        /// <summary>
        /// Acts only for messages from an expanded state and only when the host is a
        /// TechnicViewViewModel. taskOpenExpandedView is non-null while an open is pending, so
        /// repeated clicks do not start a second open. It is cleared after the await completes.
        /// </summary>
        private async void OnShowViewCommandExecute()
        {
            if (!this.IsFromExpandedStateAndShownInTechnicOrYcView)
            {
                return;
            }

            var technicViewModel = this.EvidenceMessagesViewModel.Host as TechnicViewViewModel;
            if (technicViewModel != null && this.IsFromExpandedStateAndShownInTechnicOrYcView && this.taskOpenExpandedView == null)
            {
                this.taskOpenExpandedView = EvidenceMessagesViewModel.OpenExpandedView(technicViewModel.SinglePatternDataViewModel, this.EvidenceMessageData);
                await this.taskOpenExpandedView;
                this.taskOpenExpandedView = null;
            }
        }

        /// <summary>
        /// The first matching case is taken, so the order of the cases decides the branch for any
        /// pin that matches more than one type.
        /// </summary>
        private void ScrollToPinModel(EvidencePinModelBase pinModel)
        {
            switch (pinModel)
            {
                case EvidenceUiNeedlePinModel evidenceUiNeedlePinModel:
                    // UI needle pins already hold their virtual position, so no state lookup is
                    // needed.
                    this.EvidenceMessagesViewModel.Host.ScrollToVirtualNeedlePositionIndexRequest(evidenceUiNeedlePinModel.UiNeedlePosition.ToPositionInt());
                    break;

                case EvidenceUiControlDataPinModel evidenceUiControlDataPinModel:
                    // The host is first asked to show this control data kind, when it supports
                    // that. The scroll then keeps the virtual column of the currently centred
                    // state position and moves only to the pin's row.
                    if (this.EvidenceMessagesViewModel.Host is IEvidenceMessageHostWithControlData evidenceMessageHostWithControlData)
                        evidenceMessageHostWithControlData.SetVisibilityOfRasterImageControlDataKind(evidenceUiControlDataPinModel.RasterImageControlDataKind, true);
                    var centeredPosition = this.EvidenceMessagesViewModel.Host.GetCenteredVisibleStateDataPositionIndex();
                    var virtualPosition = this.EvidenceMessagesViewModel.Host.GetVirtualPositionByStateIndexes(centeredPosition.X, centeredPosition.Y);
                    if (virtualPosition is { } virtualPositionValue)
                    {
                        this.EvidenceMessagesViewModel.Host.ScrollToVirtualNeedlePositionIndexRequest(new Position<int>(virtualPositionValue.X, evidenceUiControlDataPinModel.UiRowPosition));
                    }

                    break;

                case EvidenceNeedlePinModel evidenceNeedlePinModel:
                    // State-based needle pins are mapped from their id position at scroll time,
                    // and no scroll happens when the host cannot map it.
                    var newVitualPosition = this.EvidenceMessagesViewModel.Host.GetVirtualPositionByUniqueStatePosition(evidenceNeedlePinModel.StateNeedlePositionById);
                    if (newVitualPosition != null)
                    {
                        this.EvidenceMessagesViewModel.Host.ScrollToVirtualNeedlePositionIndexRequest(newVitualPosition.Value);
                    }

                    break;

                case EvidenceNeedlePinRecolorSlimStateModel evidenceNeedlePinRecolorSlimStateModel:
                    // The stored index position is passed to the host as it is.
                    this.EvidenceMessagesViewModel.Host.ScrollToVirtualNeedlePositionIndexRequest(evidenceNeedlePinRecolorSlimStateModel.StateNeedlePositionByIndex);
                    break;

                // State-based control data pins carry a row id. The row is looked up in the
                // parent's state, mapped to a virtual row through state column index 0, and
                // combined with the centred column. If either mapping fails, nothing scrolls.
                case EvidenceControlDataPinModel evidenceControlDataPinModel:
                    if (this.EvidenceMessagesViewModel.Host is IEvidenceMessageHostWithControlData messageHostWithControlData)
                        messageHostWithControlData.SetVisibilityOfRasterImageControlDataKind(evidenceControlDataPinModel.RasterImageControlDataKind, true);
                    var centeredPosition1 = this.EvidenceMessagesViewModel.Host.GetCenteredVisibleStateDataPositionIndex();
                    var virtualPosition1 = this.EvidenceMessagesViewModel.Host.GetVirtualPositionByStateIndexes(centeredPosition1.X, centeredPosition1.Y);
                    Position<int>? virtualRowPosition = default;
                    var rowStatePosition = this.EvidenceMessagesViewModel.StateData.GetRowByUid(evidenceControlDataPinModel.StateRowPositionById);
                    if (rowStatePosition is not null)
                    {
                        virtualRowPosition = this.EvidenceMessagesViewModel.Host.GetVirtualPositionByStateIndexes(0, rowStatePosition.RowIndex);
                    }

                    if (virtualPosition1 is { } virtualPositionValue1 &&
                        virtualRowPosition is { } virtualRowPositionValue)
                    {
                        this.EvidenceMessagesViewModel.Host.ScrollToVirtualNeedlePositionIndexRequest(
                            new Position<int>(virtualPositionValue1.X, virtualRowPositionValue.Y));
                    }

                    break;
            }
        }

        /// <summary>
        /// For List instances, Equals compares references, so a freshly built list replaces the
        /// stored one and both list properties are raised. Passing the stored list itself does
        /// nothing.
        /// </summary>
        private void SetEvidencePinModelsInternal(IList<EvidencePinModelBase> pins)
        {
            if (Equals(this.EvidencePinModelsInternal, pins))
            {
                return;
            }

            this.EvidencePinModelsInternal = pins;

            this.OnPropertyChanged(() => this.EvidencePinModelsInternal);
            this.OnPropertyChanged(() => this.AllEvidencePinModels);
        }

        private void TechnicState_PropertyChanged(object sender, EventArgs<string> e)
        {
            // Only changes to the IsOutOfDate property affect the out-of-date flag. All other property
            // names are ignored.
            if (e.Argument == TechnicStateDataProperties.IsOutOfDate.ToString())
            {
                this.IsTechnicStateOutOfDate = TechnicState.IsOutOfDate;
            }
        }

        /// <summary>
        /// Holds a value indicating whether the Visualization of this Backreference Pins
        /// in the <see cref="EvidenceMessageListBoxControl"/> of a Pane in the TechnicView or YckView is shown.
        /// Used for switching the visualization on and off.
        /// </summary>
        private bool arePinModelsVisible = true;

        /// <summary>
        /// Holds the left bottom location of the pending form of a rasterized form.
        /// </summary>
        private readonly Position<int> pendingFormLocation = Position<int>.Empty;

        /// <summary>
        /// Holds the <see cref="EvidencePinModelBase"/> of Backreference pins for this Message.
        /// </summary>
        protected IList<EvidencePinModelBase> EvidencePinModelsInternal { get; set; } = new List<EvidencePinModelBase>();

        /// <summary>
        /// Holds the currently selected <see cref="EvidencePinModelBase"/>.
        /// </summary>
        private EvidencePinModelBase currentPinModel;

        /// <summary>
        /// Hold a value indicating that the state data the picture pin models
        /// are from, is an expanded state.
        /// </summary>
        private bool isFromExpandedState;

        /// <summary>
        /// Holds a value indicating whether this instance is having a RasteredForm
        /// in a <see cref="IDesignStateData"/> State.
        /// </summary>
        private bool isFromRasterizedForm;

        /// <summary>
        /// Holds a value indicating whether the Backreference pins
        /// belong to this message.
        /// </summary>
        private bool isSelected;

        /// <summary>
        /// Holds a value indicating whether the State from the Backreference <see cref="EvidenceMessageDataBase.StateData"/>
        /// contained into <see cref="EvidenceMessageDataBase"/> is out of Date.
        /// </summary>
        private bool isTechnicOutOfState;

        /// <summary>
        /// Holds the <see cref="ITechnicStateData"/> handing over from <see cref="IHostModelForEvidenceMessages"/>.
        /// </summary>
        private ITechnicStateData technicState;

        /// <summary>
        /// Holds the <see cref="Task"/> opening the expanded view.
        /// </summary>
        private Task taskOpenExpandedView;
    }
}
