/*
 * View model of the selection-border dialog. It exposes the four border counts and five flags of
 * one SelectionBorderParameter, loads them from XML held by InterProcessData when created, and
 * writes them back in Cleanup. It follows the active drawing document window and subscribes to
 * that window's state and filter-option changes. On each change it recomputes whether a
 * needle-area, column or row selection exists and whether the global drawing attributes are
 * simple; both must hold for ApplyCommand to run. Applying validates drawing attributes, then
 * calls IStateSelection.ExecuteSelectionBorder on the design layer, the active filter or the whole
 * state, and shows the returned messages on the document window.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Xml.Linq;

using Phx.Components.Business;
using Phx.Components.Business.Drawing;
using Phx.Components.Data;
using Phx.Components.Data.Filters;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.ActiveDocumentWindowTitleControl;
using Phx.Components.ViewModelFactory.Option.ViewOption.Common;
using Phx.Translation;

namespace Phx.Components.UI.Dialogs.Common.SelectionBorder
{
    [HelpTopicAttribute(HelpTopicId.Dialog_SelectionBorder)]
    public class SelectionBorderDialogViewModel : DialogViewModelBase
    {
        #region Enums

        /// <summary>
        /// Root element name for Save and Load. Load parses the XML root name against this enum
        /// ignoring case and returns false when it does not match.
        /// </summary>
        private enum ElementName
        {
            SelectionBorderDialogViewModel
        }

        /// <summary>
        /// Attribute names come from these members through nameof, so renaming a member changes the
        /// stored XML and stops older data from loading that value.
        /// </summary>
        private enum Properties
        {
            Version,
            IsSymmetric,
            IsWithDiagonalCorner,
            IsDouble1x1,
            IsExtendSelection,
            IsSelectionInward,
            CountTop,
            CountBottom,
            CountLeft,
            CountRight
        }

        #endregion

        #region Private fields

        /// <summary>
        /// Parameter object passed directly to ExecuteSelectionBorder. Every count and flag
        /// property reads and writes it without a separate copy.
        /// </summary>
        private readonly SelectionBorderParameter selectionBorderParameter;
        /// <summary>
        /// Cached result of UpdateCanExecuteApplyCommand, which is returned by the command's
        /// can-execute callback.
        /// </summary>
        private bool canExecuteAppylCommand;
        /// <summary>
        /// Active drawing window, or null when the active view is not a drawing view. The event
        /// subscriptions follow this value, so it is replaced only through Update, which detaches
        /// from the old window first.
        /// </summary>
        private IDocumentWindowDrawingViewViewModelBase? currentActiveDocumentWindowDrawingViewViewModelBase;

        /// <summary>
        /// Result of the last drawing-attribute validation. It is empty when validation passed or
        /// when there is no active state. Process refuses to apply while it holds entries.
        /// </summary>
        private (DrawingAttributeKind DrawingAttributeKind, string ErrorMessage)[] InvalidDrawingAttributeErrorMessages = Array.Empty<(DrawingAttributeKind, string)>();
        private readonly IGlobalStatus globalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
        /// <summary>
        /// These three flags are set only by UpdateOnSelectionOrStateChanged and feed
        /// UpdateCanExecuteApplyCommand.
        /// </summary>
        private bool isSelectionInNeedleArea;
        private bool isSelectionInNeedles;
        private bool isSelectionInRows;
        /// <summary>
        /// Starts true, but the constructor always runs DrawingAttributes_Changed, which sets it
        /// from the global drawing attributes.
        /// </summary>
        private bool isSimpleDrawingAttribute = true;
        /// <summary>
        /// Written by Save; Load applies stored values only when their Version matches this one.
        /// </summary>
        private readonly int CurrentVersion = 1;

        #endregion

        #region Constructors

        public SelectionBorderDialogViewModel()
        {
            // Defaults used when nothing is stored or the stored version differs: one on each
            // side, with the diagonal corner on.
            selectionBorderParameter = new SelectionBorderParameter
            {
                CountBottom = 1,
                CountLeft = 1,
                CountRight = 1,
                CountTop = 1,
                IsDouble1x1 = false,
                IsExtendSelection = false,
                IsSelectionInward = false,
                IsSymmetric = false,
                IsWithDiagonalCorner = true
            };

            // Load goes through the property setters, so the symmetric rule also applies to stored
            // counts. It runs before ApplyCommand exists and before any document window is
            // attached.
            Load(InterProcessData.GetViewModelDataSelectionBorderSerializeV2());

            // Removed again in Cleanup.
            globalStatus.DrawingAttributes.Changed += DrawingAttributes_Changed;

            ApplyCommand = new ActionCommand(OnApplyCommandExecute, OnApplyCommandCanExecute, true);

            IDocumentWindowViewModelBase currentView = DependencyInjectionFactory.GetInstance<IApplicationService>().ViewManagerService.GetActiveView();
            // Update(null) would do nothing, because the field starts as null. For a non-drawing
            // view the flags are therefore computed and the attribute check run directly.
            if (currentView is IDocumentWindowDrawingViewViewModelBase view)
            {
                Update(view);
            }
            else
            {
                UpdateOnSelectionOrStateChanged();
                DrawingAttributes_Changed(null, null);
            }

            // The title shows the active view even when it is not a drawing view.
            ActiveDocumentWindowTitleControlViewModel = new ActiveDocumentWindowTitleControlViewModel
            {
                CurrentDocumentViewModelBase = currentView
            };
        }

        #endregion Constructors

        #region Public Properties

        public ActiveDocumentWindowTitleControlViewModel ActiveDocumentWindowTitleControlViewModel { get; }

        public ActionCommand ApplyCommand { get; }


        public int CountBottom
        {
            get => selectionBorderParameter.CountBottom;
            set
            {
                if (selectionBorderParameter.CountBottom != value)
                {
                    // In symmetric mode a change to any side sets all four sides. Example: all
                    // counts are 2 and CountBottom is set to 4; then all four become 4, and a
                    // change notice is raised for each of them.
                    if (IsSymmetric)
                    {
                        SetAndUpdateSymmetricCount(value);
                    }
                    else
                    {
                        selectionBorderParameter.CountBottom = value;
                        OnAutoPropertyChanged();
                    }
                }
            }
        }

        public int CountLeft
        {
            get => selectionBorderParameter.CountLeft;
            set
            {
                if (selectionBorderParameter.CountLeft != value)
                {
                    if (IsSymmetric)
                    {
                        SetAndUpdateSymmetricCount(value);
                    }
                    else
                    {
                        selectionBorderParameter.CountLeft = value;
                        OnAutoPropertyChanged();
                    }
                }
            }
        }

        public int CountRight
        {
            get => selectionBorderParameter.CountRight;
            set
            {
                if (selectionBorderParameter.CountRight != value)
                {
                    if (IsSymmetric)
                    {
                        SetAndUpdateSymmetricCount(value);
                    }
                    else
                    {
                        selectionBorderParameter.CountRight = value;
                        OnAutoPropertyChanged();
                    }
                }
            }
        }

        public int CountTop
        {
            get => selectionBorderParameter.CountTop;
            set
            {
                if (selectionBorderParameter.CountTop != value)
                {
                    if (IsSymmetric)
                    {
                        SetAndUpdateSymmetricCount(value);
                    }
                    else
                    {
                        selectionBorderParameter.CountTop = value;
                        OnAutoPropertyChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Null when there is no drawing window or when the window does not carry state data.
        /// </summary>
        public IStateDataBase? CurrentActiveState => (currentActiveDocumentWindowDrawingViewViewModelBase as IDocumentWindowStateDataViewModelBase)?.StateData;

        /// <summary>
        /// When set, the selection checks use only the filtered rows and columns, and Process
        /// borders the filter area unless the window is a design view.
        /// </summary>
        public IStateFilter? CurrentActiveFilter => currentActiveDocumentWindowDrawingViewViewModelBase?.NeedleExecutionAreaFilter;

        public bool IsDouble1x1
        {
            get => selectionBorderParameter.IsDouble1x1;
            set
            {
                if (selectionBorderParameter.IsDouble1x1 != value)
                {
                    selectionBorderParameter.IsDouble1x1 = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool IsExtendSelection
        {
            get => selectionBorderParameter.IsExtendSelection;
            set
            {
                if (selectionBorderParameter.IsExtendSelection != value)
                {
                    selectionBorderParameter.IsExtendSelection = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool IsSelectionInward
        {
            get => selectionBorderParameter.IsSelectionInward;
            set
            {
                if (selectionBorderParameter.IsSelectionInward != value)
                {
                    selectionBorderParameter.IsSelectionInward = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool IsSymmetric
        {
            get => selectionBorderParameter.IsSymmetric;
            set
            {
                if (selectionBorderParameter.IsSymmetric != value)
                {
                    selectionBorderParameter.IsSymmetric = value;
                    // Turning symmetry on copies CountTop to the other three sides; turning it off
                    // keeps the current values.
                    if (selectionBorderParameter.IsSymmetric)
                    {
                        SetAndUpdateSymmetricCount(CountTop);
                    }
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool IsWithDiagonalCorner
        {
            get => selectionBorderParameter.IsWithDiagonalCorner;
            set
            {
                if (selectionBorderParameter.IsWithDiagonalCorner != value)
                {
                    selectionBorderParameter.IsWithDiagonalCorner = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        #endregion

        #region Overrides

        public override void Cleanup()
        {
            // Saved first, while all values are still set. Handlers are detached before the field
            // is cleared, because DetachEventHandlers unsubscribes from whatever window the field
            // still holds.
            InterProcessData.SetViewModelDataSelectionBorderSerializeV2(Save());
            base.Cleanup();
            globalStatus.DrawingAttributes.Changed -= DrawingAttributes_Changed;
            DetachEventHandlers();
            currentActiveDocumentWindowDrawingViewViewModelBase = null;
        }

        /// <summary>
        /// OK performs no border operation; the border is applied only through ApplyCommand.
        /// </summary>
        protected override bool OnOk()
        {
            return true;
        }

        #endregion

        #region Internal & Private methods

        /// <summary>
        /// The title is updated even when the new window is not a drawing view. In that case Update
        /// gets null, detaches from the previous window and clears the selection flags.
        /// </summary>
        internal void OnDocumentChanged(IDocumentWindowViewModelBase newDocumentWindowBaseViewModel)
        {
            ActiveDocumentWindowTitleControlViewModel.CurrentDocumentViewModelBase = newDocumentWindowBaseViewModel;
            Update(newDocumentWindowBaseViewModel as IDocumentWindowDrawingViewViewModelBase);
        }

        /// <summary>
        /// Only changes in row selection, column selection or needle selection trigger a recount.
        /// Other state changes are ignored.
        /// </summary>
        private void CurrentActiveStateOnChanged(object? sender, EventArgs<StateDataChangedMessage> e)
        {
            if (e.Argument.ChangedRowDataProperty.Contains(RowDataProperty.IsRowSelected)
                || e.Argument.ChangedColumnDataProperty.Contains(ColumnDataProperty.IsColumnSelected)
                || e.Argument.ChangedNeedleData.Contains(NeedleDataKind.Selection))
            {
                UpdateOnSelectionOrStateChanged();
            }
        }

        /// <summary>
        /// Both arguments are unused, so the constructor and Update call it with nulls to re-run
        /// the check. Complex needle data make isSimpleDrawingAttribute false, which keeps apply
        /// disabled whatever is selected.
        /// </summary>
        private void DrawingAttributes_Changed(object? sender, EventArgs<DrawingAttributeKind>? e)
        {
            // Both values are reset first. A null attribute collection therefore leaves apply
            // disabled and drops stale error messages.
            isSimpleDrawingAttribute = false;
            InvalidDrawingAttributeErrorMessages = Array.Empty<(DrawingAttributeKind DrawingAttributeKind, string ErrorMessage)>();

            Phx.Components.Business.IDrawingAttribute.IDictionaryDrawingAttributes? globalStatus = this.globalStatus.DrawingAttributes;
            if (globalStatus != null)
            {
                isSimpleDrawingAttribute = !globalStatus.HasComplexNeedleData;

                if (CurrentActiveState != null && true /* CurrentActiveState.StateKind != StateKind.Pattern: other version */)
                {
                    // Validation runs only when a state is active; otherwise the error list stays
                    // empty.
                    IDrawingAttributesValidator drawingAttributesValidator = DependencyInjectionFactory.GetInstance<IDrawingAttributesValidator>();
                    InvalidDrawingAttributeErrorMessages = drawingAttributesValidator.FindInvalidDrawingAttributes(CurrentActiveState, null, globalStatus, this.globalStatus.DrawingAttributeInsertMode);
                }
            }

            UpdateCanExecuteApplyCommand();
        }

        private bool OnApplyCommandCanExecute(object? o)
        {
            return canExecuteAppylCommand;
        }

        private void OnApplyCommandExecute()
        {
            Process();
        }

        private void Process()
        {   
            // Without an active state nothing is applied and no message changes.
            if (CurrentActiveState == null)
            {
                return;
            }

            if (InvalidDrawingAttributeErrorMessages.Any())
            {                

                // Only the first validation error is shown, and no border operation runs.
                string text = InvalidDrawingAttributeErrorMessages[0].ErrorMessage;

                // When that error has no text, a translated generic message followed by the
                // attribute kind name is built instead.
                if (string.IsNullOrEmpty(text))
                {
                    text = $"{TranslationManager.Translation["RasterView_ErrorPopupMessage_GlobalStatusDrawingAttribut"]} " +
                        $"{InvalidDrawingAttributeErrorMessages[0].DrawingAttributeKind}";
                }
                currentActiveDocumentWindowDrawingViewViewModelBase!.SetErrorMessage(text.TrimEnd('\n', '\r'));   

                return;
            }

            DependencyInjectionFactory.GetInstance<ITransactionManager>().ActiveDataContract = CurrentActiveState;

            IStateSelection iStateSelection = DependencyInjectionFactory.GetInstance<IStateSelection>();

            Guid transactionGroupId = currentActiveDocumentWindowDrawingViewViewModelBase!.TransactionGroupId;
            // Racking counts as off when the window has no raster view options.
            bool showRacking = currentActiveDocumentWindowDrawingViewViewModelBase.VmfRasterViewOptionsBaseViewModel?.ShowRacking ?? false;

            if (currentActiveDocumentWindowDrawingViewViewModelBase is IDocumentWindowDesignViewViewModel designView)
            {                
                IStateDataBase? stateData = null;

                // In a design view the finishing layer's state is used when that layer is
                // selected, and the design's own state otherwise. The filter is not used for
                // design views.
                if (designView.IsFinishingLayerSelected)
                {
                    stateData = designView.StateData.FinishingState;
                }
                else
                {
                   
                    stateData = designView.StateData;
                }
                if (stateData != null)
                {
                    // If the finishing state is null, no border is executed, but the messages are
                    // still written below.
                    iStateSelection.ExecuteSelectionBorder(stateData.Rows, selectionBorderParameter, true, transactionGroupId, showRacking);
                }                
                
            }
            else if (CurrentActiveFilter != null)
            {                
                // With a filter the operation works on the filtered area; otherwise it works on
                // all rows of the active state.
                iStateSelection.ExecuteSelectionBorder(CurrentActiveFilter, selectionBorderParameter, true, transactionGroupId, showRacking);
            }
            else
            {                                
                iStateSelection.ExecuteSelectionBorder(CurrentActiveState.Rows, selectionBorderParameter, true, transactionGroupId, showRacking);
            }            

            // All messages from the operation are joined one per line. When there are none, an
            // empty string is passed to the window.
            StringBuilder sbErrorMessage = new StringBuilder();
            foreach (EvidenceMessage errorMessage in iStateSelection.ErrorMessages)
            {
                sbErrorMessage.AppendLine(errorMessage.TranslatedMessage);
            }
            currentActiveDocumentWindowDrawingViewViewModelBase!.SetErrorMessage(sbErrorMessage.ToString().TrimEnd('\n', '\r'));            

            if (!iStateSelection.ErrorMessages.Any())
            {
                // After a run without errors, a design view shown in the title control gets its
                // base layer made visible.
                if (ActiveDocumentWindowTitleControlViewModel.CurrentDocumentViewModelBase is IDocumentWindowDesignViewViewModel documentView)
                {
                    documentView.SetBaseLayerVisible();
                }
            }
        }

        /// <summary>
        /// The fields are written directly, not through the Count setters, which in symmetric mode
        /// would call back into this method. A change notice is then raised for all four sides.
        /// </summary>
        private void SetAndUpdateSymmetricCount(int value)
        {
            selectionBorderParameter.CountLeft = value;
            selectionBorderParameter.CountRight = value;
            selectionBorderParameter.CountTop = value;
            selectionBorderParameter.CountBottom = value;

            OnPropertyChanged(() => CountLeft);
            OnPropertyChanged(() => CountRight);
            OnPropertyChanged(() => CountTop);
            OnPropertyChanged(() => CountBottom);
        }
        

        /// <summary>
        /// Subscribes to the state's Changed event. Module, CA and MA windows that have raster view
        /// options also get a subscription to their knitting-element filter options.
        /// DetachEventHandlers mirrors this and must see the same window in the field.
        /// </summary>
        private void AttachEventHandlers()
        {
            if (CurrentActiveState != null)
            {
                CurrentActiveState.Changed += CurrentActiveStateOnChanged;
            }

            switch (currentActiveDocumentWindowDrawingViewViewModelBase)
            {
                case IDocumentWindowModuleViewViewModel documentWindowModuleViewViewModel:
                {
                    if (documentWindowModuleViewViewModel.VmfRasterViewOptionsBaseViewModel != null)
                    {
                        documentWindowModuleViewViewModel.VmfRasterViewOptionsBaseViewModel.VmfKnittingElementFilterOptionViewModel.Changed += KnittingElementFilterOptionViewModelOnChanged;
                    }
                    break;
                }
                case IDocumentWindowCaViewViewModel documentWindowCaViewViewModel:
                {
                    if (documentWindowCaViewViewModel.VmfRasterViewOptionsBaseViewModel != null)
                    {
                        documentWindowCaViewViewModel.VmfRasterViewOptionsBaseViewModel.VmfKnittingElementFilterOptionViewModel.Changed += KnittingElementFilterOptionViewModelOnChanged;
                    }
                    break;
                }
                case IDocumentWindowMaViewViewModel documentWindowMaViewViewModel:
                {
                    if (documentWindowMaViewViewModel.VmfRasterViewOptionsBaseViewModel != null)
                    {
                        documentWindowMaViewViewModel.VmfRasterViewOptionsBaseViewModel.VmfKnittingElementFilterOptionViewModel.Changed += KnittingElementFilterOptionViewModelOnChanged;
                    }
                    break;
                }
            }
        }

        private void DetachEventHandlers()
        {
            if (CurrentActiveState != null)
            {
                CurrentActiveState.Changed -= CurrentActiveStateOnChanged;
            }

            switch (currentActiveDocumentWindowDrawingViewViewModelBase)
            {
                case IDocumentWindowModuleViewViewModel documentWindowModuleViewViewModel:
                {
                    if (documentWindowModuleViewViewModel.VmfRasterViewOptionsBaseViewModel != null)
                    {
                        documentWindowModuleViewViewModel.VmfRasterViewOptionsBaseViewModel.VmfKnittingElementFilterOptionViewModel.Changed -= KnittingElementFilterOptionViewModelOnChanged;
                    }
                    break;
                }
                case IDocumentWindowCaViewViewModel documentWindowCaViewViewModel:
                {
                    if (documentWindowCaViewViewModel.VmfRasterViewOptionsBaseViewModel != null)
                    {
                        documentWindowCaViewViewModel.VmfRasterViewOptionsBaseViewModel.VmfKnittingElementFilterOptionViewModel.Changed -= KnittingElementFilterOptionViewModelOnChanged;
                    }
                    break;
                }
                case IDocumentWindowMaViewViewModel documentWindowMaViewViewModel:
                {
                    if (documentWindowMaViewViewModel.VmfRasterViewOptionsBaseViewModel != null)
                    {
                        documentWindowMaViewViewModel.VmfRasterViewOptionsBaseViewModel.VmfKnittingElementFilterOptionViewModel.Changed -= KnittingElementFilterOptionViewModelOnChanged;
                    }
                    break;
                }
            }
        }

        private void Update(IDocumentWindowDrawingViewViewModelBase? documentWindowDrawingViewViewModelBase)
        {
            // Acts only when the window really changes. Detaching from the old window, swapping
            // the field and attaching to the new one keeps exactly one set of subscriptions.
            if (currentActiveDocumentWindowDrawingViewViewModelBase != documentWindowDrawingViewViewModelBase)
            {
                DetachEventHandlers();

                currentActiveDocumentWindowDrawingViewViewModelBase = documentWindowDrawingViewViewModelBase;

                AttachEventHandlers();

                // Both checks are re-run, because the state, the filter and the validation result
                // all depend on the window.
                UpdateOnSelectionOrStateChanged();
                DrawingAttributes_Changed(null, null);
            }
        }

        private void KnittingElementFilterOptionViewModelOnChanged(object? sender, EventArgs<KnittingElementFilterOptionProperties> e)
        {
            // Any change to the filter options recounts the selection flags.
            UpdateOnSelectionOrStateChanged();
        }
        

        private void UpdateCanExecuteApplyCommand()
        {
            // Example: a row is selected but the global attributes have complex needle data; this
            // gives true && false, so apply stays disabled.
            canExecuteAppylCommand = (isSelectionInNeedleArea || isSelectionInNeedles || isSelectionInRows) && isSimpleDrawingAttribute;
        }

        private void UpdateOnSelectionOrStateChanged()
        {
            if (CurrentActiveState != null && CurrentActiveFilter == null)
            {
                // The mask test is true when the Selection bit is set, whatever other flags are
                // combined with it.
                isSelectionInNeedleArea = CurrentActiveState.Rows.Any(row => row.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection)
                                                                                 .Occurrences.Any(selection => (selection & SelectionKind.Selection) == SelectionKind.Selection));

                isSelectionInNeedles = CurrentActiveState.Columns.Any(d => d.IsColumnSelected);

                isSelectionInRows = CurrentActiveState.Rows.Any(d => d.IsRowSelected);
            }
            else if (CurrentActiveFilter != null)
            {
                // This branch runs whenever a filter exists, even without an active state, and
                // looks only at the rows and columns the filter yields.
                isSelectionInNeedleArea = CurrentActiveFilter.GetFilteredRows().Any(row => row.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection)
                                                                                               .Occurrences.Any(selection => (selection & SelectionKind.Selection) == SelectionKind.Selection));

                isSelectionInNeedles = CurrentActiveFilter.GetFilteredColumns().Any(d => d.IsColumnSelected);

                isSelectionInRows = CurrentActiveFilter.GetFilteredRows().Any(d => d.IsRowSelected);                
            }
            else
            {
                // With neither a state nor a filter, nothing counts as selected, so apply is
                // disabled.
                isSelectionInNeedleArea = false;
                isSelectionInNeedles = false;
                isSelectionInRows = false;
            }

            UpdateCanExecuteApplyCommand();
        }

        #endregion


        #region Serialization support

        /// <summary>
        /// Returns false for a null or unrecognized root. Returns true for a recognized root even
        /// when the version differs and no value is applied.
        /// </summary>
        public bool Load(XElement rootElement)
        {
            if (rootElement == null)
            {
                return false;
            }

            // Check if element name is correct
            if (!Enum.TryParse(rootElement.Name.ToString(), true, out ElementName elementName))
            {
                return false;
            }
            if (elementName == ElementName.SelectionBorderDialogViewModel)
            {
                // A missing or unreadable Version parses as 0. That never equals CurrentVersion,
                // so no stored value is applied.
                int.TryParse(rootElement.Attribute(nameof(Properties.Version))?.Value, out int version);

                if (version == CurrentVersion)
                {
                    // Each value is applied only if its attribute parses; missing ones keep the
                    // current value. IsSymmetric is set before the counts. With symmetry on,
                    // stored counts Top 2, Bottom 3, Left 4 and Right 5 therefore all end as 5,
                    // the last one loaded.
                    if (bool.TryParse(rootElement.Attribute(nameof(Properties.IsSymmetric))?.Value, out bool isSymmetric))
                    {
                        IsSymmetric = isSymmetric;
                    }
                    if (bool.TryParse(rootElement.Attribute(nameof(Properties.IsExtendSelection))?.Value, out bool isExtendSelection))
                    {
                        IsExtendSelection = isExtendSelection;
                    }
                    if (bool.TryParse(rootElement.Attribute(nameof(Properties.IsDouble1x1))?.Value, out bool isDouble1x1))
                    {
                        IsDouble1x1 = isDouble1x1;
                    }
                    if (bool.TryParse(rootElement.Attribute(nameof(Properties.IsSelectionInward))?.Value, out bool isSelectionInward))
                    {
                        IsSelectionInward = isSelectionInward;
                    }
                    if (bool.TryParse(rootElement.Attribute(nameof(Properties.IsWithDiagonalCorner))?.Value, out bool isWithDiagonalCorner))
                    {
                        IsWithDiagonalCorner = isWithDiagonalCorner;
                    }
                    if (int.TryParse(rootElement.Attribute(nameof(Properties.CountTop))?.Value, out int top))
                    {
                        CountTop = top;
                    }
                    if (int.TryParse(rootElement.Attribute(nameof(Properties.CountBottom))?.Value, out int bottom))
                    {
                        CountBottom = bottom;
                    }
                    if (int.TryParse(rootElement.Attribute(nameof(Properties.CountLeft))?.Value, out int left))
                    {
                        CountLeft = left;
                    }
                    if (int.TryParse(rootElement.Attribute(nameof(Properties.CountRight))?.Value, out int right))
                    {
                        CountRight = right;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Writes the version and all nine values as attributes of one root element. Booleans are
        /// written as text that bool.TryParse in Load reads back.
        /// </summary>
        public XElement Save()
        {
            XElement xmlElement = new XElement(nameof(ElementName.SelectionBorderDialogViewModel));  

            xmlElement.SetAttributeValue(nameof(Properties.Version), CurrentVersion);          

            xmlElement.SetAttributeValue(nameof(Properties.IsSymmetric), IsSymmetric);  
            xmlElement.SetAttributeValue(nameof(Properties.IsWithDiagonalCorner), IsWithDiagonalCorner);  
            xmlElement.SetAttributeValue(nameof(Properties.IsExtendSelection), IsExtendSelection); 
            xmlElement.SetAttributeValue(nameof(Properties.IsSelectionInward), IsSelectionInward);
            xmlElement.SetAttributeValue(nameof(Properties.IsDouble1x1), IsDouble1x1);
            xmlElement.SetAttributeValue(nameof(Properties.CountTop), CountTop);
            xmlElement.SetAttributeValue(nameof(Properties.CountBottom), CountBottom);
            xmlElement.SetAttributeValue(nameof(Properties.CountLeft), CountLeft);
            xmlElement.SetAttributeValue(nameof(Properties.CountRight), CountRight);

            return xmlElement;
        }

        #endregion
    }

}
