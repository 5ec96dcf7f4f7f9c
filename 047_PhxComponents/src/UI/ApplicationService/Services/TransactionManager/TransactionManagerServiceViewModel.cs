/*
 * Mirrors the transaction manager's undo and redo history as two bindable lists of task view
 * models and describes the data object the manager is currently working on. The constructor
 * subscribes to the manager's undo, redo and context events. Each change to either stack updates
 * the matching list and then recomputes the context view model, the context text and every
 * wrapper's IsInCurrentContext flag. When the user selects an entry, a callback highlights the
 * entries above it and stores its task, so the two multiple-execute commands know which task to
 * pass back to the manager. Cleanup must run before the instance is dropped, because it is the
 * only place the event handlers are removed.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Diamond;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Extensions;
using Phx.Translation;

namespace Phx.Components.UI.ApplicationService.Services.TransactionManager;

/// <summary>
/// Bindable front end for the undo/redo history: it turns manager events into list updates and
/// turns the active data contract into an icon, name and text for display.
/// </summary>
public class TransactionManagerServiceViewModel : BindingBase, ITransactionManagerServiceViewModel, ICleanup
{
    /// <summary>
    /// Resolved once from the dependency injection container when the instance is created; every
    /// handler and both commands read from and call into this same manager.
    /// </summary>
    public ITransactionManager TransactionManager { get; }
        = DependencyInjectionFactory.GetInstance<ITransactionManager>();

    /// <summary>
    /// Newest entry sits at index 0, because added tasks are inserted at the front rather than
    /// appended.
    /// </summary>
    public ObservableCollection<ITaskViewModel> UndoStack { get; }
        = new ObservableCollection<ITaskViewModel>();
    /// <summary>
    /// Kept in the same newest-first order as UndoStack, with wrappers created with the undo flag
    /// set to false.
    /// </summary>
    public ObservableCollection<ITaskViewModel> RedoStack { get; }
        = new ObservableCollection<ITaskViewModel>();

    /// <summary>
    /// Subscribes to three manager events; until Cleanup removes them, the manager holds references
    /// to this instance and keeps updating its lists.
    /// </summary>
    public TransactionManagerServiceViewModel()
    {
        this.TransactionManager.UndoCollectionChanged += OnUndoCollectionChanged;
        this.TransactionManager.RedoCollectionChanged += OnRedoCollectionChanged;

        this.TransactionManager.ContextChanged += OnUndoRedoContextChanged;

        // Starts the combo text at the "no actions selected" translation; SelectedItemChanged
        // resets it to this same text before it works out a new count.
        this.ActiveUndoRedoActions = this.Translation["MainWindow_UndoRedoCombo_ActionCountNull"].ToString();
    }

    #region Multiple Execute Commands

    /// <summary>
    /// Created lazily on first read and cached, so bindings always receive the same command
    /// instance.
    /// </summary>
    private ActionCommand executeMultipleUndo;
    public ICommand ExecuteMultipleUndo
    {
        get
        {
            if (executeMultipleUndo == null)
            {
                executeMultipleUndo = new ActionCommand(() =>
                {
                    // Nothing happens until SelectedItemChanged has stored a task. The stored task
                    // stays in place after execution, so a later run reuses it.
                    if (this.selectedTask != null)
                    {
                        this.TransactionManager.ExecuteUndoInclusive(this.selectedTask);
                    }
                });
            }

            return executeMultipleUndo;
        }
    }

    /// <summary>
    /// Same lazy, cached pattern as the undo command, but it forwards to the manager's redo call.
    /// </summary>
    private ActionCommand executeMultipleRedo;
    public ICommand ExecuteMultipleRedo
    {
        get
        {
            if (executeMultipleRedo == null)
            {
                executeMultipleRedo = new ActionCommand(() =>
                {
                    // Uses the same selectedTask field as the undo command. Which command is
                    // meaningful depends on which list the last selected entry came from.
                    if (this.selectedTask != null)
                    {
                        this.TransactionManager.ExecuteRedoInclusive(this.selectedTask);
                    }
                });
            }

            return executeMultipleRedo;
        }
    }
    #endregion

    #region ActiveUndoRedoActions

    /// <summary>
    /// Set only by SelectedItemChanged when the loop reaches the changed entry; it is read by both
    /// multiple-execute commands.
    /// </summary>
    private ITransactionTask? selectedTask;

    /// <summary>
    /// Holds the localized count text shown for the undo/redo selection, such as the formatted "3
    /// actions" string built in SelectedItemChanged.
    /// </summary>
    private string? activeUndoRedoActions;
    public string? ActiveUndoRedoActions
    {
        get
        {
            return this.activeUndoRedoActions;
        }
        set
        {
            // String comparison by value, so assigning identical text raises no change
            // notification.
            if (this.activeUndoRedoActions != value)
            {

                this.activeUndoRedoActions = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Holds the view model describing the active data contract, or null when no branch of
    /// GetViewModelOfDataContract matches.
    /// </summary>
    private IRepositoryBindingBase? currentTransactionContextViewModel;
    public IRepositoryBindingBase? CurrentTransactionContextViewModel
    {
        get
        {
            return this.currentTransactionContextViewModel;
        }
        set
        {
            // Reference comparison. Branches that build a new
            // SimpleTransactionContextInfoViewModel on each call therefore raise a notification on
            // every context update, even for the same contract.
            if (this.currentTransactionContextViewModel != value)
            {

                this.currentTransactionContextViewModel = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Holds the display text for the active context, produced by GetTextOfDataContract in parallel
    /// with the view model above.
    /// </summary>
    private string? currentTransactionContextText;
    public string? CurrentTransactionContextText
    {
        get
        {
            return this.currentTransactionContextText;
        }
        set
        {
            if (this.currentTransactionContextText != value)
            {
                this.currentTransactionContextText = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// True only when the operating system user name matches one of four fixed names exactly, using
    /// case-sensitive ordinal equality.
    /// </summary>
    public bool IsInvolvedUser
    {
        get
        {
            return System.Environment.UserName.Equals("developer1")
                || System.Environment.UserName.Equals("developer2")
                || System.Environment.UserName.Equals("developer3")
                || System.Environment.UserName.Equals("developer4");
        }
    }

    /// <summary>
    /// Maps the active data contract to something displayable. State data returns the existing view
    /// model found in the pattern project's collections. Property-dialog objects, collections and
    /// tables get a new SimpleTransactionContextInfoViewModel carrying an icon key, a translation
    /// key and, where available, a name. The checks run in order and the first matching interface
    /// wins, so a contract that implements several of them is handled by the earliest one. A null
    /// contract matches no pattern and yields null.
    /// </summary>
    private static IRepositoryBindingBase? GetViewModelOfDataContract(IDataContract currentActiveDataContract)
    {
        // Color and module arrangement state resolve to the arrangement's in-edit-mode view model,
        // not the plain local one used further down.
        if (currentActiveDataContract is IColorArrangementStateData colorArrangementStateData)
        {
            return ViewModel.Factory.GetPatternProjectDataViewModel(colorArrangementStateData.PatternProject).ColorArrangementCollectionViewModel.GetColorArrangementLocalInEditModeViewModel(colorArrangementStateData.ColorArrangement);
        }

        if (currentActiveDataContract is IModuleArrangementStateData moduleArrangementStateData)
        {
            return ViewModel.Factory.GetPatternProjectDataViewModel(moduleArrangementStateData.PatternProject).ModuleArrangementCollectionViewModel.GetModuleArrangementLocalInEditModeViewModel(moduleArrangementStateData.ModuleArrangement);
        }

        // The design filter and finishing states identify their pattern through the DesignState
        // they carry. A null PatternCollectionViewModel short-circuits the chain to null.
        if (currentActiveDataContract is IDesignFilterStateData designFilterState)
        {
            return ViewModel.Factory.GetPatternProjectDataViewModel(designFilterState.PatternProject).PatternCollectionViewModel?.AllSinglePatternCollection.FirstOrDefault(n => n.DesignState.Id == designFilterState.DesignState.Id);
        }

        if (currentActiveDataContract is IFinishingStateData finishingStateData)
        {
            return ViewModel.Factory.GetPatternProjectDataViewModel(finishingStateData.PatternProject).PatternCollectionViewModel?.AllSinglePatternCollection.FirstOrDefault(n => n.DesignState.Id == finishingStateData.DesignState.Id);
        }

        // Here the contract is itself the design state, so its own Id is compared, unlike the two
        // branches above.
        if (currentActiveDataContract is IDesignStateData designStateData)
        {
            return ViewModel.Factory.GetPatternProjectDataViewModel(designStateData.PatternProject).PatternCollectionViewModel?.AllSinglePatternCollection.FirstOrDefault(n => n.DesignState.Id == designStateData.Id);
        }

        // Expanded state is matched by the single pattern's ExpandedStateId, while technic state
        // below is matched by reference to the TechnicState object.
        if (currentActiveDataContract is IExpandedStateData expandedStateData)
        {
            return ViewModel.Factory.GetPatternProjectDataViewModel(expandedStateData.PatternProject).PatternCollectionViewModel?.AllSinglePatternCollection.FirstOrDefault(n => n.ExpandedStateId == expandedStateData.Id);
        }

        if (currentActiveDataContract is ITechnicStateData technicStateData)
        {
            return ViewModel.Factory.GetPatternProjectDataViewModel(technicStateData.PatternProject).PatternCollectionViewModel?.AllSinglePatternCollection.FirstOrDefault(n => n.TechnicState == technicStateData);
        }

        // Module and pattern element state look up the element by comparing the inner Key.Key
        // values, not by object reference.
        if (currentActiveDataContract is IModuleStateData moduleStateData)
        {
            return ViewModel.Factory.GetPatternProjectDataViewModel(moduleStateData.PatternProject).ModuleCollectionViewModel.Collection.FirstOrDefault(n => n.Key.Key == moduleStateData.Module.Key.Key);
        }

        if (currentActiveDataContract is IPatternElementStateData patternElementStateData)
        {
            return ViewModel.Factory.GetPatternProjectDataViewModel(patternElementStateData.PatternProject).PatternElementCollectionViewModel.Collection.FirstOrDefault(n => n.Key.Key == patternElementStateData.PatternElement.Key.Key);
        }

        // The collection branches carry no name, only fixed icon and title keys.
        // GetTextOfDataContract translates the same title keys for its text.
        if (currentActiveDataContract is IPatternCollection)
        {
            return new SimpleTransactionContextInfoViewModel { IconResourceKey = "Order16", DescriptionTranslationKey = "OrderManagementRibbonCommand" };
        }

        if (currentActiveDataContract is IModuleCollection)
        {
            return new SimpleTransactionContextInfoViewModel { IconResourceKey = "KnittingElement16", DescriptionTranslationKey = "KeToolwinTitle" };
        }

        if (currentActiveDataContract is IPatternElementCollection)
        {
            return new SimpleTransactionContextInfoViewModel { IconResourceKey = "PatternElement16", DescriptionTranslationKey = "PatternElements_ToolWindowTitle" };
        }

        if (currentActiveDataContract is IShapeCollection)
        {
            return new SimpleTransactionContextInfoViewModel { IconResourceKey = "ShapeCollection16", DescriptionTranslationKey = "ShapeToolwinTitle" };
        }

        if (currentActiveDataContract is IConfigurationData)
        {
            return new SimpleTransactionContextInfoViewModel { IconResourceKey = "Configuration16", DescriptionTranslationKey = "MainWindow_ToolwindowConfiguration_Title" };
        }

        // Table references depend on GetTableResources. An unlisted TableKind comes back as two
        // empty strings and ends in null instead of an info object.
        if (currentActiveDataContract is ITableRefBase tableRefBase)
        {
            var resources = GetTableResources(tableRefBase.Kind);
            if (!string.IsNullOrEmpty(resources.IconResourceKey) && !string.IsNullOrEmpty(resources.DescriptionTranslationKey))
            {
                return new SimpleTransactionContextInfoViewModel { IconResourceKey = resources.IconResourceKey, DescriptionTranslationKey = resources.DescriptionTranslationKey };
            }

            return null;
        }

        // Searches every single shape view model for one that wraps this exact shape object. If
        // none is found, Name stays null while the icon and title are still returned.
        if (currentActiveDataContract is ISingleShapeData shapeViewModel)
        {
            var singleShape = ViewModel.Factory.GetPatternProjectDataViewModel(shapeViewModel.PatternProject).ShapeCollectionViewModel.GetAllSingleShapeViewModels().FirstOrDefault(n => n.SingleShape == shapeViewModel);
            return new SimpleTransactionContextInfoViewModel { IconResourceKey = "FileProperties16", DescriptionTranslationKey = "SingleShapePropertiesDialog_Title", Name = singleShape?.FabricPieceViewModel.Name };
        }

        if (currentActiveDataContract is ISinglePatternData singlePatternViewModel)
        {
            var singlePattern = ViewModel.Factory.GetPatternProjectDataViewModel(singlePatternViewModel.PatternProject).PatternCollectionViewModel?.AllSinglePatternCollection.FirstOrDefault(n => n.SinglePattern == singlePatternViewModel);
            return new SimpleTransactionContextInfoViewModel { IconResourceKey = "FileProperties16", DescriptionTranslationKey = "SinglePatternPropertiesDialog_Title", Name = singlePattern?.Name };
        }

        if (currentActiveDataContract is IOrderData orderViewModel)
        {
            var orderDataViewModel = ViewModel.Factory.GetPatternProjectDataViewModel(orderViewModel.PatternProject).PatternCollectionViewModel?.OrderCollection.FirstOrDefault(n => n.OrderData == orderViewModel);
            return new SimpleTransactionContextInfoViewModel { IconResourceKey = "FileProperties16", DescriptionTranslationKey = "OrderPropertiesDialog_Title", Name = orderDataViewModel?.Name };
        }

        // Flattens the single shapes of every shape size with SelectMany. It then picks the one
        // whose fabric piece wraps this table item, reaching the pattern project through the
        // table's grading data.
        if (currentActiveDataContract is ITableItemRefFabricPiece fabricPieceTableItemViewModel)
        {
            var singleShapeViewModel = ViewModel.Factory.GetPatternProjectDataViewModel(fabricPieceTableItemViewModel.Table.GradingData.PatternProject).ShapeCollectionViewModel.ShapeSizeCollection.SelectMany(static a => a.SingleShapeCollection).FirstOrDefault(a => a.FabricPieceViewModel.DataItem == fabricPieceTableItemViewModel);
            return new SimpleTransactionContextInfoViewModel { IconResourceKey = "FileProperties16", DescriptionTranslationKey = "SingleShapeTypePropertiesDialog_Title", Name = singleShapeViewModel?.FabricPieceViewModel.Name };
        }

        if (currentActiveDataContract is IModuleData moduleViewModel)
        {
            var moduleVM = ViewModel.Factory.GetPatternProjectDataViewModel(moduleViewModel.PatternProject).ModuleCollectionViewModel.Collection.FirstOrDefault(a => a.Key.Key == moduleViewModel.Key.Key);
            return new SimpleTransactionContextInfoViewModel { IconResourceKey = "FileProperties16", DescriptionTranslationKey = "KnittingElementPropertiesDialog_Title", Name = moduleVM?.Name };
        }

        if (currentActiveDataContract is IPatternElementData patternElementViewModel)
        {
            var patternElement = ViewModel.Factory.GetPatternProjectDataViewModel(patternElementViewModel.PatternProject).PatternElementCollectionViewModel.Collection.FirstOrDefault(a => a.Key.Key == patternElementViewModel.Key.Key);
            return new SimpleTransactionContextInfoViewModel { IconResourceKey = "FileProperties16", DescriptionTranslationKey = "PatternElementPropertiesDialog_Title", Name = patternElement?.Name };
        }

        // Color and module arrangement data share the generic property dialog title. They use the
        // local view model, not the in-edit-mode one used for their state counterparts.
        if (currentActiveDataContract is IColorArrangementData colorArrangementData)
        {
            var colorArrangementViewModel = ViewModel.Factory.GetPatternProjectDataViewModel(colorArrangementData.PatternProject).ColorArrangementCollectionViewModel.GetColorArrangementLocalViewModel(colorArrangementData);
            return new SimpleTransactionContextInfoViewModel { IconResourceKey = "FileProperties16", DescriptionTranslationKey = "Dialogs_PropertyDialog_Title", Name = colorArrangementViewModel?.Name };
        }

        if (currentActiveDataContract is IModuleArrangementData moduleArrangementViewModel)
        {
            var moduleArrangementVM = ViewModel.Factory.GetPatternProjectDataViewModel(moduleArrangementViewModel.PatternProject).ModuleArrangementCollectionViewModel.GetModuleArrangementLocalViewModel(moduleArrangementViewModel);
            return new SimpleTransactionContextInfoViewModel { IconResourceKey = "FileProperties16", DescriptionTranslationKey = "Dialogs_PropertyDialog_Title", Name = moduleArrangementVM?.Name };
        }

        // Uses a fixed icon and title with an explicitly empty name, because no view model is
        // looked up for this contract.
        if (currentActiveDataContract is IDiamondData)
        {
            return new SimpleTransactionContextInfoViewModel { IconResourceKey = "Argyle16", DescriptionTranslationKey = "Dialog_Argyle_Title", Name = "" };
        }

        // Reached for any contract type not listed above, including null.
        return null;
    }
    /// <summary>
    /// Pairs each table kind with an icon resource key and a title translation key. Both view-model
    /// and text lookups treat the empty pair returned for unlisted kinds as "unknown table".
    /// </summary>
    private static (string? IconResourceKey, string DescriptionTranslationKey) GetTableResources(TableKind tableKind)
    {
        switch (tableKind)
        {
            case TableKind.CarriageSpeed:
                return ("CarriageSpeed16", "MSECTableTitle");
            case TableKind.ColorParameter:
                return ("ColorParameter16", "ColorParameterToolWindowTitle");
            case TableKind.Cycle:
                return ("Cycle16", "RSTableTitle");
            case TableKind.ColumnCycle:
                return ("ColumnCycles16", "ColumnCyleTableTitle");
            case TableKind.PlatingColor:
                return ("PlatingColorBase16", "PlatingColorTextColorTool");
            case TableKind.RackingCorrection:
                return ("RackingCorrection16", "VcVciTableTitle");
            case TableKind.Reclaiming:
                return ("Reclaiming16", "PnpTableTitle");
            case TableKind.StitchLength:
                return ("StitchLength16", "NPTableTitle");
            case TableKind.StitchLengthSecond:
                return ("StitchLengthSecond16", "NpsTableTitle");
            case TableKind.TakeDownAuxiliary:
                return ("AuxTakeDown16", "WPlusTableTitle");
            case TableKind.TakeDownMain:
                return ("MainTakeDown16", "SymbolView_Tooltip_TitleWazTypeUndefined");
            case TableKind.Yci:
                return ("YarnCarrierCorrectionYCI16", "YcYciTableTitle");
            case TableKind.Ydi:
                return ("YarnCarrierStaggeringYDI16", "YdYdiTableTitle");
            case TableKind.Ypi:
                return ("YarnCarrierPlatingYPI16", "YpiTableTitle");
            case TableKind.SintralPrint:
                return ("SintralPrint16", "PrintTableTitle");
            case TableKind.RowRangeMark:
                return ("RowRangeMark16", "RowRangeMark_ToolWindowTitle");
            case TableKind.MultiSystemColor:
                return ("MultiSystemColorBase16", "ShowTableMultiSystemColorRibbonCommandTooltipHeader");
            case TableKind.RowSintralFunctionCall:
                return ("SintralFunction16", "SintralFunctionsCall");
            case TableKind.GlobalSintralFunctionCall:
                return ("SintralFunction16", "ShowGlobalSintralFunctionCallTableToolwindow");
            case TableKind.Jacquard:
                return ("Jacquard16", "JacquardTable_ToolWindow_Title");
            case TableKind.Color:
                return ("YarnColors16", "PatternColor_TitleColorTool");
            case TableKind.Yarn:
                return ("ShowYarnTable16", "Tables_YarnDefinition_Title");
            case TableKind.YarnToColorAssignment:
                return ("ShowYarnToColorTable16", "Tables_YarnToColorAssignment_Title");
            case TableKind.YarnMeasureWheel:
                return ("YlcWheel16", "Tables_YarnMeasureWheel_Title");
            case TableKind.StitchDensity:
                return ("ShowStitchDensityTable16", "Tables_ShapeStitchDensityTable_ToolwindowName");
        }

        // Kinds without a case fall through to here. The callers test both parts for emptiness and
        // return null.
        return (string.Empty, string.Empty);
    }
    /// <summary>
    /// Builds the context text with the same branch order and lookups as
    /// GetViewModelOfDataContract; new contract types have to be added to both methods to stay in
    /// step. State branches return the found view model's name or display name, or an empty string
    /// when the lookup fails. Property branches return "Title - Name". When that lookup fails, C#
    /// concatenates the null name as nothing, so the result is "Title - " with a trailing
    /// separator. An unmatched or null contract returns null.
    /// </summary>
    private static string? GetTextOfDataContract(IDataContract currentActiveDataContract)
    {
        // The ?? string.Empty means a missing in-edit-mode view model yields empty text while the
        // view-model method yields null, so the two properties can disagree on emptiness.
        if (currentActiveDataContract is IColorArrangementStateData colorArrangementStateData)
        {
            return ViewModel.Factory.GetPatternProjectDataViewModel(colorArrangementStateData.PatternProject).ColorArrangementCollectionViewModel.GetColorArrangementLocalInEditModeViewModel(colorArrangementStateData.ColorArrangement)?.Name ?? string.Empty;
        }

        if (currentActiveDataContract is IModuleArrangementStateData moduleArrangementStateData)
        {
            return ViewModel.Factory.GetPatternProjectDataViewModel(moduleArrangementStateData.PatternProject).ModuleArrangementCollectionViewModel.
                GetModuleArrangementLocalInEditModeViewModel(moduleArrangementStateData.ModuleArrangement)?.Name ?? string.Empty;
        }

        // These pattern-based states show the single pattern's DisplayName, whereas the module and
        // pattern element states further down show Name.
        if (currentActiveDataContract is IDesignFilterStateData designFilterState)
        {
            return ViewModel.Factory.GetPatternProjectDataViewModel(designFilterState.PatternProject).
                PatternCollectionViewModel?.AllSinglePatternCollection.FirstOrDefault(n => n.DesignState.Id == designFilterState.DesignState.Id)?.DisplayName ?? string.Empty;
        }

        if (currentActiveDataContract is IFinishingStateData finishingStateData)
        {
            return ViewModel.Factory.GetPatternProjectDataViewModel(finishingStateData.PatternProject).
                PatternCollectionViewModel?.AllSinglePatternCollection.FirstOrDefault(n => n.DesignState.Id == finishingStateData.DesignState.Id)?.DisplayName ?? string.Empty;
        }

        if (currentActiveDataContract is IDesignStateData designStateData)
        {
            return ViewModel.Factory.GetPatternProjectDataViewModel(designStateData.PatternProject).
                PatternCollectionViewModel?.AllSinglePatternCollection.FirstOrDefault(n => n.DesignState.Id == designStateData.Id)?.DisplayName ?? string.Empty;
        }

        if (currentActiveDataContract is IExpandedStateData expandedStateData)
        {
            return ViewModel.Factory.GetPatternProjectDataViewModel(expandedStateData.PatternProject).
                PatternCollectionViewModel?.AllSinglePatternCollection.FirstOrDefault(n => n.ExpandedStateId == expandedStateData.Id)?.DisplayName ?? string.Empty;
        }

        if (currentActiveDataContract is ITechnicStateData technicStateData)
        {
            return ViewModel.Factory.GetPatternProjectDataViewModel(technicStateData.PatternProject).
                PatternCollectionViewModel?.AllSinglePatternCollection.FirstOrDefault(n => n.TechnicState == technicStateData)?.DisplayName ?? string.Empty;
        }

        if (currentActiveDataContract is IModuleStateData moduleStateData)
        {
            return ViewModel.Factory.GetPatternProjectDataViewModel(moduleStateData.PatternProject).ModuleCollectionViewModel.Collection.FirstOrDefault(n => n.Key.Key == moduleStateData.Module.Key.Key)?.Name ?? string.Empty;
        }

        if (currentActiveDataContract is IPatternElementStateData patternElementStateData)
        {
            return ViewModel.Factory.GetPatternProjectDataViewModel(patternElementStateData.PatternProject).PatternElementCollectionViewModel.Collection.FirstOrDefault(n => n.Key.Key == patternElementStateData.PatternElement.Key.Key)?.Name ?? string.Empty;
        }

        // Collection contexts show only the translated tool window title, from the same keys the
        // view-model method passes as DescriptionTranslationKey.
        if (currentActiveDataContract is IPatternCollection)
        {
            return TranslationManager.Translation["OrderManagementRibbonCommand"].ToString();
        }

        if (currentActiveDataContract is IModuleCollection)
        {
            return TranslationManager.Translation["KeToolwinTitle"].ToString();
        }

        if (currentActiveDataContract is IPatternElementCollection)
        {
            return TranslationManager.Translation["PatternElements_ToolWindowTitle"].ToString();
        }

        if (currentActiveDataContract is IShapeCollection)
        {
            return TranslationManager.Translation["ShapeToolwinTitle"].ToString();
        }

        if (currentActiveDataContract is IConfigurationData)
        {
            return TranslationManager.Translation["MainWindow_ToolwindowConfiguration_Title"].ToString();
        }

        // Uses only the translation key from GetTableResources, but still requires the icon key to
        // be non-empty, matching the view-model branch so both properties go null together.
        if (currentActiveDataContract is ITableRefBase tableRefBase)
        {
            var resources = GetTableResources(tableRefBase.Kind);
            if (!string.IsNullOrEmpty(resources.IconResourceKey) && !string.IsNullOrEmpty(resources.DescriptionTranslationKey))
            {
                return TranslationManager.Translation[resources.DescriptionTranslationKey].ToString() ?? string.Empty;
            }

            return null;
        }

        if (currentActiveDataContract is ISingleShapeData shapeViewModel)
        {
            var singleShape = ViewModel.Factory.GetPatternProjectDataViewModel(shapeViewModel.PatternProject).ShapeCollectionViewModel.GetAllSingleShapeViewModels().FirstOrDefault(n => n.SingleShape == shapeViewModel);
            // Example: for a matched shape whose fabric piece is named "Front", the text is the
            // translated dialog title followed by " - Front".
            return TranslationManager.Translation["SingleShapePropertiesDialog_Title"].ToString() + " - " + singleShape?.FabricPieceViewModel.Name;
        }

        if (currentActiveDataContract is ISinglePatternData singlePatternViewModel)
        {
            var singlePattern = ViewModel.Factory.GetPatternProjectDataViewModel(singlePatternViewModel.PatternProject).PatternCollectionViewModel?.AllSinglePatternCollection.FirstOrDefault(n => n.SinglePattern == singlePatternViewModel);
            // Shows DisplayName here, whereas the view-model branch for the same contract sets
            // Name.
            return TranslationManager.Translation["SinglePatternPropertiesDialog_Title"].ToString() + " - " + singlePattern?.DisplayName;
        }

        if (currentActiveDataContract is IOrderData orderViewModel)
        {
            var orderDataViewModel = ViewModel.Factory.GetPatternProjectDataViewModel(orderViewModel.PatternProject).PatternCollectionViewModel?.OrderCollection.FirstOrDefault(n => n.OrderData == orderViewModel);
            return TranslationManager.Translation["OrderPropertiesDialog_Title"].ToString() + " - " + orderDataViewModel?.Name;
        }

        if (currentActiveDataContract is ITableItemRefFabricPiece fabricPieceTableItemViewModel)
        {
            var singleShapeViewModel = ViewModel.Factory.GetPatternProjectDataViewModel(fabricPieceTableItemViewModel.Table.GradingData.PatternProject).ShapeCollectionViewModel.ShapeSizeCollection.SelectMany(static a => a.SingleShapeCollection).FirstOrDefault(a => a.FabricPieceViewModel.DataItem == fabricPieceTableItemViewModel);
            return TranslationManager.Translation["SingleShapeTypePropertiesDialog_Title"].ToString() + " - " + singleShapeViewModel?.FabricPieceViewModel.Name;

        }

        if (currentActiveDataContract is IModuleData moduleViewModel)
        {
            var moduleVM = ViewModel.Factory.GetPatternProjectDataViewModel(moduleViewModel.PatternProject).ModuleCollectionViewModel.Collection.FirstOrDefault(a => a.Key.Key == moduleViewModel.Key.Key);
            return TranslationManager.Translation["KnittingElementPropertiesDialog_Title"].ToString() + " - " + moduleVM?.Name;
        }

        if (currentActiveDataContract is IPatternElementData patternElementViewModel)
        {
            var patternElement = ViewModel.Factory.GetPatternProjectDataViewModel(patternElementViewModel.PatternProject).PatternElementCollectionViewModel.Collection.FirstOrDefault(a => a.Key.Key == patternElementViewModel.Key.Key);
            return TranslationManager.Translation["PatternElementPropertiesDialog_Title"].ToString() + " - " + patternElement?.Name;
        }

        if (currentActiveDataContract is IColorArrangementData colorArrangementData)
        {
            var colorArrangementViewModel = ViewModel.Factory.GetPatternProjectDataViewModel(colorArrangementData.PatternProject).ColorArrangementCollectionViewModel.GetColorArrangementLocalViewModel(colorArrangementData);
            return TranslationManager.Translation["Dialogs_PropertyDialog_Title"].ToString() + " - " + colorArrangementViewModel?.Name;
        }

        if (currentActiveDataContract is IModuleArrangementData moduleArrangementViewModel)
        {
            var moduleArrangementVM = ViewModel.Factory.GetPatternProjectDataViewModel(moduleArrangementViewModel.PatternProject).ModuleArrangementCollectionViewModel.GetModuleArrangementLocalViewModel(moduleArrangementViewModel);
            return TranslationManager.Translation["Dialogs_PropertyDialog_Title"].ToString() + " - " + moduleArrangementVM?.Name;
        }

        if (currentActiveDataContract is IDiamondData)
        {
            return TranslationManager.Translation["Dialog_Argyle_Title"].ToString() ?? string.Empty;
        }

        // Same fallthrough as the view-model method, so both properties become null for an
        // unrecognized or null contract.
        return null;
    }

    #endregion

    /// <summary>
    /// Removes exactly the three handlers added in the constructor. The bound lists keep their
    /// current contents and are not cleared here.
    /// </summary>
    public void Cleanup()
    {
        this.TransactionManager.UndoCollectionChanged -= OnUndoCollectionChanged;
        this.TransactionManager.RedoCollectionChanged -= OnRedoCollectionChanged;

        this.TransactionManager.ContextChanged -= OnUndoRedoContextChanged;
    }

    /// <summary>
    /// Applies one undo-stack change from the manager to the bound list, then refreshes the context
    /// state, since a new or removed task can change which entries match the active contract.
    /// </summary>
    private void OnUndoCollectionChanged(object sender, System.EventArgs<UndoRedoCollectionChangeType, ITransactionTask> e)
    {
        switch (e.FirstArgument)
        {
            case UndoRedoCollectionChangeType.Added:
                // The wrapper receives SelectedItemChanged as its callback, which is how a
                // selection in the list reaches this class.
                this.UndoStack.Insert(0, new TaskViewModel(e.SecondArgument, true, this.SelectedItemChanged));
                break;

            case UndoRedoCollectionChangeType.Removed:
                {
                    // Finds the wrapper whose Task is the same object as the removed task, using
                    // reference equality on the interface. An unknown task leaves the list
                    // unchanged.
                    var taskViewModel = this.UndoStack.FirstOrDefault(n => ((TaskViewModel)n).Task == e.SecondArgument);

                    if (taskViewModel != null)
                    {
                        this.UndoStack.Remove(taskViewModel);
                    }
                }
                break;

            case UndoRedoCollectionChangeType.Cleared:
                this.UndoStack.Clear();
                break;

            // Rebuilds the list from the manager's current undo stack instead of patching it.
            case UndoRedoCollectionChangeType.Rearranged:
                this.UndoStack.Clear();
                // Each item is inserted at index 0, so the item the manager enumerates last ends
                // up first, reversing the enumeration order.
                this.TransactionManager.UndoStack.ForEach(n => { this.UndoStack.Insert(0, new TaskViewModel(n, true, this.SelectedItemChanged)); });
                break;
        }

        this.UpdateContextStateOnTaskViewModels();
    }

    /// <summary>
    /// Mirror of the undo handler for the redo stack. Wrappers are created with the undo flag
    /// false, which SelectedItemChanged uses to pick the list to walk.
    /// </summary>
    private void OnRedoCollectionChanged(object sender, System.EventArgs<UndoRedoCollectionChangeType, ITransactionTask> e)
    {
        switch (e.FirstArgument)
        {
            case UndoRedoCollectionChangeType.Added:
                this.RedoStack.Insert(0, new TaskViewModel(e.SecondArgument, false, this.SelectedItemChanged));
                break;

            case UndoRedoCollectionChangeType.Removed:
                {
                    var taskViewModel = this.RedoStack.FirstOrDefault(n => ((TaskViewModel)n).Task == e.SecondArgument);

                    if (taskViewModel != null)
                    {
                        this.RedoStack.Remove(taskViewModel);
                    }
                }
                break;

            case UndoRedoCollectionChangeType.Cleared:
                this.RedoStack.Clear();
                break;

            case UndoRedoCollectionChangeType.Rearranged:
                this.RedoStack.Clear();
                // Same front insertion as the undo rebuild, so the manager's enumeration order is
                // reversed in the bound list.
                this.TransactionManager.RedoStack.ForEach(n => { this.RedoStack.Insert(0, new TaskViewModel(n, false, this.SelectedItemChanged)); });
                break;
        }

        this.UpdateContextStateOnTaskViewModels();
    }

    /// <summary>
    /// The event's contract argument is ignored, and the refresh reads ActiveDataContract from the
    /// manager instead.
    /// </summary>
    private void OnUndoRedoContextChanged(object sender, System.EventArgs<IDataContract> e)
    {
        this.UpdateContextStateOnTaskViewModels();
    }

    /// <summary>
    /// Runs after every stack change and every context change, so the two context properties and
    /// all flags always reflect the manager's current ActiveDataContract.
    /// </summary>
    private void UpdateContextStateOnTaskViewModels()
    {
        this.CurrentTransactionContextViewModel = GetViewModelOfDataContract(this.TransactionManager.ActiveDataContract);
        this.CurrentTransactionContextText = GetTextOfDataContract(this.TransactionManager.ActiveDataContract);

        // OfType skips any ITaskViewModel that is not a TaskViewModel, so only wrappers created by
        // this class get their context flag updated.
        foreach (var taskViewModel in this.UndoStack.OfType<TaskViewModel>())
        {
            taskViewModel.IsInCurrentContext = taskViewModel.Task.HasSameContextForUndoRedo(this.TransactionManager.ActiveDataContract);
        }

        foreach (var taskViewModel in this.RedoStack.OfType<TaskViewModel>())
        {
            taskViewModel.IsInCurrentContext = taskViewModel.Task.HasSameContextForUndoRedo(this.TransactionManager.ActiveDataContract);
        }
    }

    /// <summary>
    /// Called by a wrapper when its selection changes. It walks that wrapper's list from the newest
    /// entry down. While the target is being selected, every entry above it is highlighted and
    /// counted. At the target it stores the task, writes the count text and clears the target's own
    /// highlight. It then clears old highlights below the target until it meets an entry that was
    /// not highlighted, and stops there.
    /// </summary>
    private void SelectedItemChanged(TaskViewModel taskViewModel)
    {
        // Reset first, so a deselection or an early return leaves the "no actions" text showing.
        this.ActiveUndoRedoActions = this.Translation["MainWindow_UndoRedoCombo_ActionCountNull"].ToString();

        // The undo flag given when the wrapper was created decides which list is walked, so
        // highlights never spill into the other stack.
        var observableCollection = taskViewModel.IsUndoItem ? this.UndoStack : this.RedoStack;
        // Captured before the loop because it doubles as the highlight value for entries above the
        // target and is switched to false once the target is passed.
        var isSelected = taskViewModel.IsSelected;
        // One-based position. Example: selecting the third entry highlights entries 1 and 2, count
        // reaches 3 at the target, and the formatted text reports 3.
        var count = 1;
        foreach (var task in observableCollection)
        {
            // Reference comparison of wrappers, so only the exact instance that raised the
            // callback counts as the target.
            if (task == taskViewModel)
            {
                this.selectedTask = taskViewModel.Task;
                // On deselection the task is still stored, but the text stays at the "no actions"
                // value set above.
                if (isSelected)
                {
                    this.ActiveUndoRedoActions = taskViewModel.IsUndoItem
                        ? string.Format(this.Translation["MainWindow_UndoCombo_ActionCount"].ToString(), count)
                        : string.Format(this.Translation["MainWindow_RedoCombo_ActionCount"].ToString(), count);
                }

                // From here on, entries are only cleared, and the target itself also gets
                // IsHighlighted false from the assignment below.
                isSelected = false;
            }
            else if (!isSelected && !task.IsHighlighted)
            {
                // Stops at the first entry that is neither to be highlighted nor already
                // highlighted. On a deselection this can happen before the target is reached, in
                // which case selectedTask keeps its previous value.
                return;
            }

            // Above the target this applies the selection state. At and below it this clears
            // highlights left over from an earlier, deeper selection.
            task.IsHighlighted = isSelected;
            count++;
        }
    }
}
