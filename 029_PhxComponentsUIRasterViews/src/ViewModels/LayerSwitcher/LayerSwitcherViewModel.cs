using IDrawingAttribute = Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.RasterViews.ViewModels.SingleShape;
using Phx.Components.UI.VmControls.Common.GlobalDeleteDefault;
using Phx.Components.ViewModelFactory.Drawing;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.PendingForm;
using ActiproSoftware.Windows.Controls.Navigation.Primitives;
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using System;
using System.Windows;
using System.Windows.Input;

namespace Phx.Components.UI.RasterViews.ViewModels.LayerSwitcher;

/// <summary>
/// Collects the properties and commands for switching the display of the rasterview layers
/// </summary>
public class LayerSwitcherViewModel : ViewModelBase
{
    private static readonly Thickness LayerSwitcherDefaultMargin = new Thickness(20, 20, 26, 0);

    private readonly WeakEvent shapeEditModeChangedEvent = new WeakEvent();

    private ActionRibbonCommand alignLayerSwitcherLeftCommand;

    private ActionRibbonCommand alignLayerSwitcherRightCommand;

    private ActionRibbonCommand createFinishingLayerCommand;

    private ActionRibbonCommand hideLayerSwitcherCommand;

    private bool isBaseLayerLocked;

    /// <summary>
    /// Status of the display for the pattern base layer = harness layer (display of cross intersections)
    /// </summary>
    private bool isBaseLayerSelected;

    private bool isBaseLayerVisible = true;

    private bool isFinishingLayerAvailable;

    private bool isFinishingLayerLocked;

    /// <summary>
    /// Status of display for pattern finishing layer
    /// </summary>
    private bool isFinishingLayerSelected;

    private bool isFinishingLayerVisible;

    private bool isLayerSwitcherAutoHide;

    private bool isLayerSwitcherHalfAutoHide;

    /// <summary>
    /// Status of the display for the shape layer (display of cross points)
    /// </summary>
    private bool isShapeLayerSelected;

    private bool isShapeLayerVisible;

    private HorizontalAlignment layerSwitcherSerializableHorizontalAlignment = HorizontalAlignment.Right;

    private VerticalAlignment layerSwitcherSerializableVerticalAlignment;

    /// <summary>
    /// The layerswitcher position. Used by LayerSwitcherAlignXCommands and saving settings
    /// </summary>
    private Thickness layerSwitcherSerializableMargin = LayerSwitcherDefaultMargin;

    private ActionRibbonCommand removeFinishingLayerCommand;

    public IGlobalStatus GlobalStatus { get; } = DependencyInjectionFactory.GetInstance<IGlobalStatus>();

    /// <summary>
    /// The tmp current design view image mode.
    /// </summary>
    private string tmpCurrentDesignViewImageMode;

    /// <summary>Initializes a new instance of the LayerSwitcherViewModel class.</summary>
    ///
    /// <param name="designViewViewModel">The design view viewmodel</param>
    public LayerSwitcherViewModel(DesignViewViewModel designViewViewModel)
    {
        DesignViewViewModel = designViewViewModel;

        GlobalDeleteDefaultControlViewModel = new GlobalDeleteDefaultControlViewModel(DesignViewViewModel.PatternProjectDataViewModel);

        // Subscribe
        GlobalStatus.DrawingAttributes.Changed += OnGlobalStatusDrawingAttributesChanged;
        GlobalStatus.CurrentDrawingToolChangeRequestChanged += OnGlobalStatusCurrentDrawingToolChangeRequestChanged;

        IsFinishingLayerAvailable = DesignViewViewModel.DesignStateData.FinishingState != null;

        isLayerSwitcherAutoHide = false;
        isLayerSwitcherHalfAutoHide = false;
        ShapeEditModeChangedEvent += LayerSwitcherViewModel_ShapeEditModeChangedEvent;
        // Only the left master view applies the startup defaults; a right view receives its layer
        // state through the setters of the left view, which forward every change to it.
        if (designViewViewModel.SplitViewSide.Equals(RasterViewViewModel.SplitViewSides.LeftMaster))
        {
            if (isFinishingLayerAvailable)
            {
                // Finishing visibility is set before shape visibility so that each setter
                // recomputes the image mode with the finishing layer already counted in.
                IsFinishingLayerVisible = true; // Has to be first, because next is..
            }

            IsShapeLayerVisible = true;    // .. Base Layer!
            // Selecting the base layer also makes it visible, deselects the other two layers and
            // makes the design state the active transaction contract.
            IsBaseLayerSelected = true;
        }

        // Reads the saved position last, so a stored margin and alignment override the field
        // defaults.
        LoadLastSettings();
    }

    /// <summary>Gets the align layer switcher left command.</summary>
    ///
    /// <value>The align layer switcher left command.</value>
    public ActionRibbonCommand AlignLayerSwitcherLeftCommand => alignLayerSwitcherLeftCommand ??=
           new ActionRibbonCommand(LayerSwitcherAlignLeft)
           {
               // Translation
               LabelTranslationKey = "LayerSwitcher_AlignLeftCommand",
           };

    /// <summary>Gets the align layer switcher right command.</summary>
    ///
    /// <value>The align layer switcher right command.</value>
    public ActionRibbonCommand AlignLayerSwitcherRightCommand => alignLayerSwitcherRightCommand ??=
           new ActionRibbonCommand(LayerSwitcherAlignRight)
           {
               // Translation
               LabelTranslationKey = "LayerSwitcher_AlignRightCommand",
           };

    /// <summary>Gets create finishing layer command</summary>
    public ActionRibbonCommand CreateFinishingLayerCommand => createFinishingLayerCommand ??=
                                                                      new ActionRibbonCommand(OnCreateFinishingLayerCommandExecute)
                                                                      {
                                                                          ImageSourceSmallKey = "AddFinishingLayer16_White",
                                                                      };

    /// <summary>
    /// Gets the design view viewmodel
    /// </summary>
    public DesignViewViewModel DesignViewViewModel { get; }

    public GlobalDeleteDefaultControlViewModel GlobalDeleteDefaultControlViewModel { get; }

    /// <summary>Gets the hide layer switcher command.</summary>
    ///
    /// <value>The hide layer switcher command.</value>
    public ActionRibbonCommand HideLayerSwitcherCommand => hideLayerSwitcherCommand ??=
           new ActionRibbonCommand(
               () => IsLayerSwitcherAutoHide = !IsLayerSwitcherAutoHide,
               OnHideLayerSwitcherCommand_CanExecute,
               true)
           {
               // translation
               LabelTranslationKey = "RasterView_ToggleLayerSwitcherVisibilityCommand_Tooltip",
           };

    /// <summary>
    /// Gets or sets the IsBaseLayerLocked
    /// </summary>
    public bool IsBaseLayerLocked
    {
        get
        {
            return isBaseLayerLocked;
        }

        set
        {
            DesignViewViewModel designViewViewModelRight =
                DesignViewViewModel.PatternViewViewModel_Right as DesignViewViewModel;
            if (designViewViewModelRight != null)
            {
                // Every layer setter first forwards the value to the right split view's switcher,
                // before its own equality check, so the right view is pushed even when the left
                // value is unchanged.
                designViewViewModelRight.LayerSwitcherViewModel.IsBaseLayerLocked = value;
            }

            if (value == isBaseLayerLocked)
            {
                return;
            }

            isBaseLayerLocked = value;
            OnAutoPropertyChanged("IsBaseLayerLocked");
        }
    }

    /// <summary>
    /// Gets or sets the status of the display of layer 1 = pattern base layer = harness (display of intersections)
    /// </summary>
    public bool IsBaseLayerSelected
    {
        get
        {
            return isBaseLayerSelected;
        }

        set
        {
            DesignViewViewModel designViewViewModelRight =
                DesignViewViewModel.PatternViewViewModel_Right as DesignViewViewModel;
            if (designViewViewModelRight != null)
            {
                designViewViewModelRight.LayerSwitcherViewModel.IsBaseLayerSelected = value;
            }

            // There is no equality guard here. The field is written before the cascade, so the
            // nested setters, which read IsBaseLayerSelected, see the new value and do not bounce
            // back.
            isBaseLayerSelected = value;

            // These things are important for working-states and other stuff
            if (IsBaseLayerSelected)
            {
                IsBaseLayerVisible = true;
                IsFinishingLayerSelected = false;
                IsShapeLayerSelected = false;
                // The transaction manager's active contract follows the selected layer, so edits
                // are recorded against the base design state.
                DependencyInjectionFactory.GetInstance<ITransactionManager>().ActiveDataContract = DesignViewViewModel.DesignStateData;
            }

            // exit from Single Shape Edit Mode
            SingleShapeViewModel singleShapeViewModel = DesignViewViewModel.CurrentSelectedSingleShapeViewModel;
            if (singleShapeViewModel != null && IsBaseLayerSelected)
            {
                singleShapeViewModel.IsInSingleShapeEditMode = false;
            }

            DesignViewViewModel.UpdateWorkingStates();
            OnAutoPropertyChanged("IsBaseLayerSelected");
        }
    }

    /// <summary>
    /// Gets or sets the IsBaseLayerVisible
    /// </summary>
    public bool IsBaseLayerVisible
    {
        get
        {
            return isBaseLayerVisible;
        }

        set
        {
            DesignViewViewModel designViewViewModelRight =
               DesignViewViewModel.PatternViewViewModel_Right as DesignViewViewModel;
            if (designViewViewModelRight != null)
            {
                designViewViewModelRight.LayerSwitcherViewModel.IsBaseLayerVisible = value;
            }

            if (value == isBaseLayerVisible)
            {
                return;
            }

            isBaseLayerVisible = value;
            UpdatelDesignViewImageModeDependentProperties();
            OnAutoPropertyChanged("IsBaseLayerVisible");
        }
    }

    /// <summary>
    /// Gets or sets the IsFinishingLayerAvailable
    /// </summary>
    public bool IsFinishingLayerAvailable
    {
        get
        {
            return isFinishingLayerAvailable;
        }

        set
        {
            isFinishingLayerAvailable = value;
            OnAutoPropertyChanged("IsFinishingLayerAvailable");
        }
    }

    /// <summary>
    /// Gets or sets the IsFinishingLayerLocked
    /// </summary>
    public bool IsFinishingLayerLocked
    {
        get
        {
            return isFinishingLayerLocked;
        }

        set
        {
            DesignViewViewModel designViewViewModelRight =
                DesignViewViewModel.PatternViewViewModel_Right as DesignViewViewModel;
            if (designViewViewModelRight != null)
            {
                designViewViewModelRight.LayerSwitcherViewModel.IsFinishingLayerLocked = value;
            }

            if (value == isFinishingLayerLocked)
            {
                return;
            }

            isFinishingLayerLocked = value;
            OnAutoPropertyChanged("IsFinishingLayerLocked");
        }
    }

    /// <summary>
    /// Gets or sets the status of the display of layer 4 = Finishing layer
    /// </summary>
    public bool IsFinishingLayerSelected
    {
        get
        {
            return isFinishingLayerSelected;
        }

        set
        {
            DesignViewViewModel designViewViewModelRight =
                DesignViewViewModel.PatternViewViewModel_Right as DesignViewViewModel;
            if (designViewViewModelRight != null)
            {
                designViewViewModelRight.LayerSwitcherViewModel.IsFinishingLayerSelected = value;
            }

            // Selecting the finishing layer when it does not exist yet creates it first, inside a
            // redoable transaction.
            if (value && DesignViewViewModel.DesignStateData.FinishingState == null)
            {
                using (TransactionUnit transactionStart =
                    new TransactionUnit(TransactionId.CreateFinishingLayer, Transaction.RedoEnabled))
                {
                    DesignViewViewModel.DesignStateData.CreateFinishingState();
                }

                // The field is set directly, so no IsFinishingLayerAvailable change notification
                // is raised here.
                isFinishingLayerAvailable = true; // Silent set -> otherwise raise event is needed before exit
            }

            // The field is set before the cascade. Setting the other two selections to false then
            // re-enters this setter only through their own mutual-exclusion paths, without
            // switching this one off again.
            isFinishingLayerSelected = value; // IsShapeLayerSelected, IsBaseLayerSelected is invoked from here

            // These things are important for working-states and other stuff
            if (IsFinishingLayerSelected)
            {
                IsFinishingLayerVisible = true;  // .. Finishing Layer!
                IsBaseLayerSelected = false;
                IsShapeLayerSelected = false;
                // Edits made while the finishing layer is selected go against FinishingState.
                DependencyInjectionFactory.GetInstance<ITransactionManager>().ActiveDataContract = DesignViewViewModel.DesignStateData.FinishingState;
            }
            else
            {
                // Check current DrawingAttributes als leftover
                // (other version: DrawingAttributeKind holds no LeftoverSelection/LeftoverDelete)
                // if (GlobalStatus.DrawingAttributes.ContainsKey(DrawingAttributeKind.LeftoverSelection))
                // {
                //     _ = GlobalStatus.DrawingAttributes.Remove(DrawingAttributeKind.LeftoverSelection);
                // }

                // if (GlobalStatus.DrawingAttributes.ContainsKey(DrawingAttributeKind.LeftoverDelete))
                // {
                //     _ = GlobalStatus.DrawingAttributes.Remove(DrawingAttributeKind.LeftoverDelete);
                // }
            }

            // exit from Single Shape Edit Mode
            SingleShapeViewModel singleShapeViewModel = DesignViewViewModel.CurrentSelectedSingleShapeViewModel;
            if (singleShapeViewModel != null && IsFinishingLayerSelected)
            {
                singleShapeViewModel.IsInSingleShapeEditMode = false;
            }

            DesignViewViewModel.UpdateWorkingStates();
            OnAutoPropertyChanged("IsFinishingLayerSelected");
        }
    }

    /// <summary>
    /// Gets or sets the IsFinishingLayerVisible
    /// </summary>
    public bool IsFinishingLayerVisible
    {
        get
        {
            return isFinishingLayerVisible;
        }

        set
        {
            DesignViewViewModel designViewViewModelRight =
                DesignViewViewModel.PatternViewViewModel_Right as DesignViewViewModel;
            if (designViewViewModelRight != null)
            {
                designViewViewModelRight.LayerSwitcherViewModel.IsFinishingLayerVisible = value;
            }

            if (value == isFinishingLayerVisible)
            {
                return;
            }

            isFinishingLayerVisible = value;
            UpdatelDesignViewImageModeDependentProperties();
            OnAutoPropertyChanged("IsFinishingLayerVisible");
        }
    }

    /// <summary>Gets or sets the IsLayerSwitcherAutoHide</summary>
    public bool IsLayerSwitcherAutoHide
    {
        get
        {
            return isLayerSwitcherAutoHide;
        }

        set
        {
            isLayerSwitcherAutoHide = value;
            OnAutoPropertyChanged("IsLayerSwitcherAutoHide");
        }
    }

    /// <summary>Gets or sets the IsLayerSwitcherHalfAutoHide</summary>
    public bool IsLayerSwitcherHalfAutoHide
    {
        get
        {
            return isLayerSwitcherHalfAutoHide;
        }

        set
        {
            isLayerSwitcherHalfAutoHide = value;
            OnAutoPropertyChanged("IsLayerSwitcherHalfAutoHide");
        }
    }

    /// <summary>
    /// Gets or sets a IsPanPadLocked. The PanPad can be locked to avoid a iteration.
    /// </summary>
    public bool IsPanPadLocked { get; set; }   // This is done because of the PanPad iteration when Finishing Layer is locked

    /// <summary>
    /// Gets or sets the status of the display of layer 2 = shape layer
    /// </summary>
    public bool IsShapeLayerSelected
    {
        get
        {
            return isShapeLayerSelected;
        }

        set
        {
            DesignViewViewModel designViewViewModelRight =
                DesignViewViewModel.PatternViewViewModel_Right as DesignViewViewModel;
            if (designViewViewModelRight != null)
            {
                designViewViewModelRight.LayerSwitcherViewModel.IsShapeLayerSelected = value;
            }

            // There is no equality guard, so every assignment, even a repeated false, re-runs the
            // edit-mode switch, the drawing tool refresh and the event.
            isShapeLayerSelected = value;

            // These things are important for working-states and other stuff
            if (IsShapeLayerSelected)
            {
                IsBaseLayerSelected = false;
                IsFinishingLayerSelected = false;
                IsShapeLayerVisible = true;  // Show Controlpoints at generic
            }

            // entry and exit to/from Single Shape Edit Mode
            SingleShapeViewModel singleShapeViewModel = DesignViewViewModel.CurrentSelectedSingleShapeViewModel;
            if (singleShapeViewModel != null)
            {
                if (IsShapeLayerSelected)
                {
                    singleShapeViewModel.IsInSingleShapeEditMode = true;
                }
                else
                {
                    // The part selection is cleared before edit mode is left, so no part selection
                    // survives outside the shape layer.
                    singleShapeViewModel.ClearSingleShapePartSelection();
                    singleShapeViewModel.IsInSingleShapeEditMode = false;
                }
            }

            // The active drawing tool is re-chosen after each change, so that shape and shape-part
            // selection tools match the new layer.
            DesignViewViewModel.DrawingToolsControllerViewModel.SetCurrentActiveNdAreaDrawingToolInDrawingToolsController();    // Activate of Shape, ShapePart Selection

            FireShapeEditModeChangedEvent(new EventArgs<string>("IsShapeLayerSelected"));
            DesignViewViewModel.UpdateWorkingStates();
            OnAutoPropertyChanged("IsShapeLayerSelected");
        }
    }

    /// <summary>
    /// Gets or sets the IsShapeLayerVisible
    /// </summary>
    public bool IsShapeLayerVisible
    {
        get
        {
            return isShapeLayerVisible;
        }

        set
        {
            DesignViewViewModel designViewViewModelRight =
                DesignViewViewModel.PatternViewViewModel_Right as DesignViewViewModel;
            if (designViewViewModelRight != null)
            {
                designViewViewModelRight.LayerSwitcherViewModel.IsShapeLayerVisible = value;
            }

            // This compares through the property, unlike the other visibility setters, but it
            // reads the same field.
            if (value == IsShapeLayerVisible)
            {
                return;
            }

            isShapeLayerVisible = value;
            UpdatelDesignViewImageModeDependentProperties();
            OnAutoPropertyChanged("IsShapeLayerVisible");
        }
    }

    /// <summary>
    /// Gets or sets the LayerSwitcherSerializableHorizontalAlignment
    /// </summary>
    public HorizontalAlignment LayerSwitcherSerializableHorizontalAlignment
    {
        get
        {
            return layerSwitcherSerializableHorizontalAlignment;
        }

        set
        {
            // Each position setter saves the settings on every real change, so the align commands,
            // which set three properties, save up to three times.
            if (layerSwitcherSerializableHorizontalAlignment.Equals(value))
            {
                return;
            }

            layerSwitcherSerializableHorizontalAlignment = value;
            SaveLastSettings();
            OnAutoPropertyChanged("LayerSwitcherSerializableHorizontalAlignment");
        }
    }

    public Thickness LayerSwitcherSerializableMargin
    {
        get
        {
            return layerSwitcherSerializableMargin;
        }

        set
        {
            if (layerSwitcherSerializableMargin.Equals(value))
            {
                return;
            }

            layerSwitcherSerializableMargin = value;
            SaveLastSettings();
            OnAutoPropertyChanged("LayerSwitcherSerializableMargin");
        }
    }

    public VerticalAlignment LayerSwitcherSerializableVerticalAlignment
    {
        get
        {
            return layerSwitcherSerializableVerticalAlignment;
        }

        set
        {
            if (layerSwitcherSerializableVerticalAlignment.Equals(value))
            {
                return;
            }

            layerSwitcherSerializableVerticalAlignment = value;
            SaveLastSettings();
            OnAutoPropertyChanged("LayerSwitcherSerializableVerticalAlignment");
        }
    }

    public ActionRibbonCommand RemoveFinishingLayerCommand => removeFinishingLayerCommand ??=
                                                                      new ActionRibbonCommand(() => OnRemoveFinishingLayerCommandExecute())
                                                                      {
                                                                          ImageSourceSmallKey = "Delete16",
                                                                          LabelTranslationKey = "RemoveFinishingLayer",
                                                                      };

    public string TmpCurrentDesignViewImageMode
    {
        get
        {
            return tmpCurrentDesignViewImageMode;
        }

        set
        {
            tmpCurrentDesignViewImageMode = value;
            OnAutoPropertyChanged("TmpCurrentDesignViewImageMode");
        }
    }

    /// <summary>
    /// Clean up
    /// </summary>
    public override void Cleanup()
    {
        GlobalStatus.DrawingAttributes.Changed -= OnGlobalStatusDrawingAttributesChanged;
        GlobalStatus.CurrentDrawingToolChangeRequestChanged -= OnGlobalStatusCurrentDrawingToolChangeRequestChanged;
        GlobalDeleteDefaultControlViewModel.Cleanup();
        ShapeEditModeChangedEvent -= LayerSwitcherViewModel_ShapeEditModeChangedEvent;
        base.Cleanup();
    }

    public override void OnLanguageChanged()
    {
        base.OnLanguageChanged();
        GlobalDeleteDefaultControlViewModel.ChangeLanguage();
    }

    public void OnPanPadMouseUp()
    {
        IsPanPadLocked = false;
    }

    /// <summary>Handles PanPad points selection.</summary>
    ///
    /// <param name="sender">Source of the event</param>
    /// <param name="e">PanEventArgs</param>
    public void OnPanPadPan(object sender, PanEventArgs e)
    {
        if (DesignViewViewModel.CurrentSelectedSingleShapeViewModel == null)
        {
            return;
        }

        // The lock lets only one step through per press until OnPanPadMouseUp clears it, so a
        // continuous drag does not keep moving the anchor.
        if (IsPanPadLocked)
        {
            return;
        }

        IsPanPadLocked = true;
        // The pad axes are swapped. A mostly vertical pan moves the row (Xmove), a mostly
        // horizontal pan moves the column (Ymove), and exactly one of the two is non-zero. When
        // both offsets are zero, Xmove becomes -1, because equal magnitudes fall through to the
        // vertical branch.
        int Xmove = Math.Abs(e.XOffset) > Math.Abs(e.YOffset) ? 0 : (e.YOffset > 0 ? 1 : -1);    // 1=Left, -1=Right
        int Ymove = Xmove != 0 ? 0 : (e.XOffset > 0 ? 1 : -1);   // 1=Up, -1=Down

        // For 2nd Bar Pattern
        if (DesignViewViewModel.StateData is ISinglePatternStateDataBase stateData &&
            false /* other version: stateData.SinglePattern.KnittingTechnology == KnittingTechnology.SPX (no such technology here) */)
        {
            // With SPX technology the column step is doubled, so one pad step moves the anchor two
            // needles.
            Ymove *= 2;
        }

        // The modifiers must equal Control alone; Control combined with Shift or another key does
        // not multiply. Example: an SPX column step becomes 1*2*10 = 20.
        if (Keyboard.Modifiers == ModifierKeys.Control)  // Multiple PanPad steps
        {
            Ymove *= 10;
            Xmove *= 10;
        }

        // Move new AnchorPoint
        IPendingFormDataViewModel pendingFormDataViewModel = DesignViewViewModel.CurrentSelectedSingleShapeViewModel.PendingFormDataViewModel;
        if (pendingFormDataViewModel != null)
        {
            int columnIndex = pendingFormDataViewModel.ColumnIndexOfAnchor;

            // The column is clamped to 0..NrOfNeedles-1, so overshooting by a multiplied step
            // stops at the edge.
            columnIndex += Ymove;   // 0="WickelbereichEnde", Max="WickelbereichOben"
            if (columnIndex < 0)
            {
                columnIndex = 0;
            }

            if (columnIndex >= DesignViewViewModel.StateData.NrOfNeedles)
            {
                columnIndex = DesignViewViewModel.StateData.NrOfNeedles - 1;
            }

            IColumnData columnData = DesignViewViewModel.DesignStateData.GetColumnByIndex(columnIndex);

            int rowIndex = pendingFormDataViewModel.RowIndexOfAnchor;

            // Rows are clamped against the count of visible rows in the execution area. If that
            // count is 0, the upper clamp yields -1.
            rowIndex -= Xmove;  // 0="Abschlagseite", Max="Anschlagseite"
            if (rowIndex < 0)
            {
                rowIndex = 0;
            }

            if (rowIndex >= DesignViewViewModel.VisibleRowsInExecutionArea.Count)
            {
                rowIndex = DesignViewViewModel.VisibleRowsInExecutionArea.Count - 1;
            }

            IRowData rowData = DesignViewViewModel.DesignStateData.GetRowByIndex(rowIndex);

            // Each pad step is its own redoable transaction, so one undo reverts a single step.
            using (TransactionUnit transactionAnchor = new TransactionUnit(TransactionId.PendingFormMoveAnchor, Transaction.RedoEnabled))
            {
                pendingFormDataViewModel.SetLocation(columnData, rowData);
            }
        }
    }

    /// <summary>
    /// Handlers are held in a WeakEvent, so subscribers are not kept alive by this view model.
    /// </summary>
    public event EventHandler<EventArgs<string>> ShapeEditModeChangedEvent
    {
        add => shapeEditModeChangedEvent.Add(value);

        remove => shapeEditModeChangedEvent.Remove(value);
    }

    /// <summary>Align the LayerSwitcher to the left side.</summary>
    internal void LayerSwitcherAlignLeft()
    {
        LayerSwitcherSerializableHorizontalAlignment = HorizontalAlignment.Left;
        LayerSwitcherSerializableVerticalAlignment = VerticalAlignment.Top;
        LayerSwitcherSerializableMargin = LayerSwitcherDefaultMargin;
    }

    /// <summary>Align the LayerSwitcher to the right side.</summary>
    internal void LayerSwitcherAlignRight()
    {
        LayerSwitcherSerializableHorizontalAlignment = HorizontalAlignment.Right;
        LayerSwitcherSerializableVerticalAlignment = VerticalAlignment.Top;
        LayerSwitcherSerializableMargin = LayerSwitcherDefaultMargin;
    }

    private void FireShapeEditModeChangedEvent(EventArgs<string> e)
    {
        shapeEditModeChangedEvent.FireEvent(this, e);
    }

    /// <summary>
    /// Event handler. Called by LayerSwitcherViewModel_ShapeEditModeChangedEvent event.
    /// </summary>
    /// <param name="sender">Source of the event</param>
    /// <param name="e">Event information. Never null.</param>
    private void LayerSwitcherViewModel_ShapeEditModeChangedEvent(object sender, EventArgs<string> e)
    {
        DesignViewViewModel.ExternalDrawingComponentsManagementViewModel.UpdateDrawingAttributesInRasterImageEchoBusiness();
        DesignViewViewModel.CursorEchoViewModel.UpdateGlobalStatusDrawingDependentElements();
    }

    /// <summary>Loads last settings.</summary>
    private void LoadLastSettings()
    {
        // Load LayerSwitcher Position
        string layerSwitcherSettings = InterProcessData.GetDesignViewLayerSwitcherPanelPosition();
        if (!string.IsNullOrEmpty(layerSwitcherSettings))
        {
            string[] saveLayerSwitcherSettings = layerSwitcherSettings.Split(';');
            // The expected format is "left,top,right,bottom;horizontal;vertical", as written by
            // SaveLastSettings. Any other part count leaves the defaults in place.
            if (saveLayerSwitcherSettings.Length == 3)
            {
                // If the margin part does not have exactly four values, the margin falls back to a
                // zero Thickness rather than the default margin.
                Thickness margin = new Thickness();
                string[] savedMargin = saveLayerSwitcherSettings[0].Split(',');
                if (savedMargin.Length == 4)
                {
                    margin.Left = Convert.ToDouble(savedMargin[0]);
                    margin.Top = Convert.ToDouble(savedMargin[1]);
                    margin.Right = Convert.ToDouble(savedMargin[2]);
                    margin.Bottom = Convert.ToDouble(savedMargin[3]);
                }

                layerSwitcherSerializableMargin = margin;

                if (Enum.TryParse(saveLayerSwitcherSettings[1], out HorizontalAlignment savedHorizontalAlignment))
                {
                    layerSwitcherSerializableHorizontalAlignment = savedHorizontalAlignment;
                }

                if (Enum.TryParse(saveLayerSwitcherSettings[2], out VerticalAlignment savedVerticalAlignment))
                {
                    layerSwitcherSerializableVerticalAlignment = savedVerticalAlignment;
                }
            }
        }
    }

    /// <summary>Executes the "create finished layer" command.</summary>
    private void OnCreateFinishingLayerCommandExecute()
    {
        // When a finishing layer already exists, it is removed first, so the command always ends
        // with a freshly created, empty finishing layer. Removal and creation are separate undo
        // steps.
        if (DesignViewViewModel.DesignStateData.FinishingState != null)
        {
            using (TransactionUnit transactionStart =
                new TransactionUnit(TransactionId.RemoveFinishingLayer, Transaction.RedoEnabled))
            {
                DesignViewViewModel.DesignStateData.RemoveFinishingState();
            }
        }

        if (DesignViewViewModel.DesignStateData.FinishingState == null)
        {
            using (TransactionUnit transactionStart =
                new TransactionUnit(TransactionId.CreateFinishingLayer, Transaction.RedoEnabled))
            {
                DesignViewViewModel.DesignStateData.CreateFinishingState();
            }

            IsFinishingLayerAvailable = true;

            // Selecting the new layer makes it visible and makes it the active transaction
            // contract.
            IsFinishingLayerSelected = true;
        }
    }

    /// <summary>
    /// Event handler. Called by OnGlobalStatusCurrentDrawingToolChangeRequestChanged event.
    /// </summary>
    /// <param name="sender">Source of the event</param>
    /// <param name="e">Event information. Never null.</param>
    private void OnGlobalStatusCurrentDrawingToolChangeRequestChanged(object sender, EventArgs<IDrawingNdAreaBaseViewModel> e)
    {
        // Any request to change the drawing tool moves the selection away from the shape layer to
        // the base layer, which ends single shape edit mode.
        if (IsShapeLayerSelected)
        {
            IsBaseLayerSelected = true;  // => Working States will be updated ..
        }
    }

    /// <summary>
    /// Event handler. Called by OnGlobalStatusDrawingAttributesChanged event.
    /// </summary>
    /// <param name="sender">Source of the event</param>
    /// <param name="e">Event information. Never null.</param>
    private void OnGlobalStatusDrawingAttributesChanged(object sender, EventArgs<DrawingAttributeKind> e)
    {
        switch (e.Argument)
        {
            // case DrawingAttributeKind.LeftoverSelection: (other version)
                // // Setting a leftover delete attribute switches to the finishing layer, but only
                // // when that layer exists, because the selection setter would otherwise create one.
                // if (GlobalDeleteDefaultControlViewModel.GlobalStatus.DrawingAttributes.ContainsKey(e.Argument) &&
                    // GlobalDeleteDefaultControlViewModel.GlobalStatus.DrawingAttributes[e.Argument] is IDrawingAttribute.IDrawingAttributeDelete &&
                    // IsFinishingLayerAvailable == true)
                // {
                    // IsFinishingLayerSelected = true; // => Working States will be updated ..
                // }

                // break;

            // case DrawingAttributeKind.LeftoverDelete: (other version)
                // if (GlobalDeleteDefaultControlViewModel.GlobalStatus.DrawingAttributes.ContainsKey(e.Argument) &&
                    // GlobalDeleteDefaultControlViewModel.GlobalStatus.DrawingAttributes[e.Argument] is IDrawingAttribute.IDrawingAttributeDelete &&
                    // IsFinishingLayerAvailable == true)
                // {
                    // IsFinishingLayerSelected = true; // => Working States will be updated ..
                // }

                // break;
        }
    }

    /// <summary>Executes the "hide layer switcher" command.</summary>
    ///
    /// <param name="obj">Information describing the object.</param>
    ///
    /// <returns>Success/Failure.</returns>
    private bool OnHideLayerSwitcherCommand_CanExecute(object obj)
    {
        ICheckableCommandParameter checkableCommandParameter = obj as ICheckableCommandParameter;
        if (checkableCommandParameter != null)
        {
            // This reports the auto-hide state as the checked state of the ribbon toggle. The
            // command stays enabled.
            checkableCommandParameter.IsChecked = IsLayerSwitcherAutoHide;
            checkableCommandParameter.Handled = true;
        }

        return true;
    }

    /// <summary>Executes the remove finishing layer command.</summary>
    private void OnRemoveFinishingLayerCommandExecute()
    {
        if (DesignViewViewModel.DesignStateData.FinishingState != null)
        {
            using (TransactionUnit transactionStart =
                new TransactionUnit(TransactionId.RemoveFinishingLayer, Transaction.RedoEnabled))
            {
                DesignViewViewModel.DesignStateData.RemoveFinishingState();
            }
        }

        IsFinishingLayerAvailable = false;

        // Hiding the layer recomputes the image mode only when visibility actually changes.
        IsFinishingLayerVisible = false;

        // Check if there's no more visible "interactive" layer available
        if (IsFinishingLayerSelected)
        {
            // If the removed layer was selected, the selection falls back to the base layer.
            // Otherwise the image mode is refreshed directly.
            IsBaseLayerSelected = true;  // => Working States will be updated ..
        }
        else
        {
            // Invoke then ..
            UpdatelDesignViewImageModeDependentProperties();
        }
    }

    /// <summary>Executes the "show/hide shape layer" command.</summary>
    ///
    /// <param name="obj">Information describing the object.</param>
    ///
    /// <returns>Success/Failure.</returns>
    private bool OnShapeLayerCommand_CanExecute(object obj)
    {
        ICheckableCommandParameter checkableCommandParameter = obj as ICheckableCommandParameter;
        if (checkableCommandParameter != null)
        {
            checkableCommandParameter.IsChecked = IsShapeLayerSelected;
            checkableCommandParameter.Handled = true;
        }

        return true;
    }

    /// <summary>Saves the last settings.</summary>
    private void SaveLastSettings()
    {
        // Save LayerSwitcher Position
        IInterProcessData interProcessData = InterProcessData;
        // The text is parsed by LoadLastSettings; the three parts must stay in this order and be
        // separated by ';'.
        interProcessData.SetDesignViewLayerSwitcherPanelPosition(
            $"{LayerSwitcherSerializableMargin.Left},{LayerSwitcherSerializableMargin.Top},{LayerSwitcherSerializableMargin.Right},{LayerSwitcherSerializableMargin.Bottom};{LayerSwitcherSerializableHorizontalAlignment};{LayerSwitcherSerializableVerticalAlignment}");
    }

    /// <summary>Sets the raster image and drawing tool design view image mode.</summary>
    private void SetRasterImageAndDrawingToolDesignViewImageMode()
    {
        // Without a raster image, neither the image mode nor the drawing tool mode is updated.
        if (DesignViewViewModel.RasterImage is not IRasterImage rasterImage)
        {
            return;
        }

        // Set Title
        if (IsBaseLayerVisible && !IsShapeLayerVisible && !IsFinishingLayerVisible)
        {
            // Layer 1
            rasterImage.DesignViewImageMode = RasterImageDesignViewMode.BaseLayer;
        }
        else if (IsBaseLayerVisible && IsShapeLayerVisible && !IsFinishingLayerVisible)
        {
            // Layer 1 + 2
            rasterImage.DesignViewImageMode = RasterImageDesignViewMode.BaseAndControlLayer;
        }
        else if (IsBaseLayerVisible && !IsShapeLayerVisible && IsFinishingLayerVisible)
        {
            // Layer 1 + 4
            rasterImage.DesignViewImageMode = RasterImageDesignViewMode.BaseAndFinishingLayer;
        }
        else if (IsBaseLayerVisible && IsShapeLayerVisible && IsFinishingLayerVisible)
        {
            // Layer 1 + 2 + 4
            rasterImage.DesignViewImageMode = RasterImageDesignViewMode.BaseAndControlAndFinishingLayer;
        }
        else if (!IsBaseLayerVisible && IsShapeLayerVisible && !IsFinishingLayerVisible)
        {
            // Layer 2
            rasterImage.DesignViewImageMode = RasterImageDesignViewMode.ControlLayer;
        }
        else if (!IsBaseLayerVisible && !IsShapeLayerVisible && IsFinishingLayerVisible)
        {
            // Layer 4
            rasterImage.DesignViewImageMode = RasterImageDesignViewMode.FinishingLayer;
        }
        else if (!IsBaseLayerVisible && IsShapeLayerVisible && IsFinishingLayerVisible)
        {
            // Layer 2 + 4
            rasterImage.DesignViewImageMode = RasterImageDesignViewMode.ControlAndFinishingLayer;
        }
        else if (!IsBaseLayerVisible && !IsShapeLayerVisible && !IsFinishingLayerVisible)
        {
            // None
            rasterImage.DesignViewImageMode = RasterImageDesignViewMode.AllLayersInvisible;
        }

        // Set RasterView Title and DrawingTool
        DesignViewViewModel.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdArea.DrawingBusinessNdAreaViewModel.DesignViewMode  = rasterImage.DesignViewImageMode;
        TmpCurrentDesignViewImageMode = rasterImage.DesignViewImageMode.ToString();
    }

    /// <summary>
    /// Updates the l design view image mode dependent properties.
    /// </summary>
    private void UpdatelDesignViewImageModeDependentProperties()
    {
        // The mode must be set before the working states are updated, so that the update reads the
        // new mode.
        SetRasterImageAndDrawingToolDesignViewImageMode();
        DesignViewViewModel.UpdateWorkingStates();
    }
}
