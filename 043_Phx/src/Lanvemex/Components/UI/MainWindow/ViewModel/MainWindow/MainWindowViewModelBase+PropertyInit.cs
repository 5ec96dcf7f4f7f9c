/*
 * Builds the main window's dockable tool windows, one protected initializer per window, each run
 * once by the deriving main window during setup. Every initializer creates a tool window view
 * model owned by this instance and gives it either a factory delegate that builds its content or,
 * for the configuration windows, the data source itself. It sets the icon, title key,
 * serialization id and sometimes the bound data. It then stores the window in its typed property
 * and appends it to ToolWindowItems, so ToolWindowItems lists windows in the order the
 * initializers were called. Initializers that return early on a null source leave both the
 * property and ToolWindowItems untouched.
 */
using Phx.Components.Infrastructure;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.ModuleArrangementList;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.PatternElementList;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent;
using Phx.Components.UI.VmControls.Common.ColorSelection.Pattern;
using Phx.Components.UI.VmControls.Common.NeedleActionSymbols;
using Phx.Components.UI.VmControls.Common.Output;
using Phx.Components.UI.VmControls.Common.SetupEditor;
using Phx.Components.UI.VmControls.Common.ShapeAttributeSymbols;
using Phx.Components.UI.VmControls.Common.Tables.Measurement;
using Phx.Components.UI.VmControls.Common.Tables.MultiSystemColor;
using Phx.Components.UI.VmControls.Common.Tables.PlatingColor;
using Phx.Components.UI.VmControls.Common.Tables.PresserFootCorrection;
using Phx.Components.UI.VmControls.Common.Tables.RackingCorrection;
using Phx.Components.UI.VmControls.Common.Tables.RowSintralFunctionCall;
using Phx.Components.UI.VmControls.Common.Tables.SintralPrint;
using Phx.Components.UI.VmControls.Pattern.PatternManagement;
using Phx.Components.UI.VmControls.Shape.ShapeElementProperties;
using Phx.Components.UI.VmControls.Shape.ShapeLineAttribute;
using Phx.Components.UI.VmControls.Shape.ShapeLineProperties;
using Phx.Components.UI.VmControls.Shape.ShapeList;
using System;
using System.Windows;
using System.Windows.Threading;
using Phx.Components.UI.VmControls.Shape.ShapeMarkProperties;
using System.Collections.ObjectModel;

namespace Phx.Components.UI.MainWindow.ViewModel.MainWindow;

/// 每个ToolWindowViewModel都应具有唯一不变的SerializationId，一旦确定绝不改变！！！

public abstract partial class MainWindowViewModelBase
{
    #region Property

    // PatternProjectDataViewModel, OptionManagementViewModel, ShapeAttributeSymbolsViewModel and
    // ToolWindowOutputMessagesViewModel are declared by the other pieces of this class.

    #region Toolwindow - Module Arrangement List

    /// <summary>
    ///     初始化模块排列工具窗口
    /// </summary>
    protected void InitToolWindowMaViewModel()
    {
        // The lambda reads PatternProjectDataViewModel only when it is invoked, so it sees
        // whatever the property holds then. DataContract reads the same property right away, so it
        // must already be set when this method runs; if it is null, the object initializer throws
        // and no window is added.
        ToolWindowMaViewModel toolWindowViewModel = new(this, () => new ModuleArrangementListViewModel(PatternProjectDataViewModel))
        {
            Icon16 = "KaCdSubContextRowBar16",
            TitleTranslationKey = "Toolwindow_MA_Title",
            SerializationId = new("90FBA24362D248C49A337A1DEB9BDDA9"),
            DataContract = PatternProjectDataViewModel.ModuleCollectionViewModel.ModuleCollection
        };

        // The typed property is set before the window joins ToolWindowItems. Anything that reacts
        // to the collection change can therefore already reach the window through its property.
        ToolWindowMaViewModel = toolWindowViewModel;
        // ToolWindowItems is the shared list of every window these initializers create; calling an
        // initializer twice adds a second entry and the property keeps only the newer one.
        ToolWindowItems.Add(toolWindowViewModel);
    }

    #endregion Toolwindow - Module Arrangement List

    #region Toolwindow - Measurement List

    /// <summary>
    ///     初始化测量表工具窗口
    /// </summary>
    protected void InitToolWindowMeasurementViewModel(Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.IShapeCollectionViewModel shapeCollectionViewModel)
    {
        // Unlike the other measurement-free windows, the shape collection comes in as a parameter
        // captured by the lambda, not from a property. A null argument throws while reading
        // ShapeCollection for DataContract, before the property is assigned.
        ToolWindowMeasurementViewModel toolWindowViewModel = new(this, () => new TableMeasurementControlViewModel(shapeCollectionViewModel))
        {
            Icon16 = "ShowMeasureTable16",
            TitleTranslationKey = "Tables_ShapeMeasureTable_ToolwindowName",
            SerializationId = new("23C9F6EE154C476586418C907A4D40CF"),
            DataContract = shapeCollectionViewModel.ShapeCollection
        };

        ToolWindowMeasurementViewModel = toolWindowViewModel;
        ToolWindowItems.Add(toolWindowViewModel);
    }

    #endregion Toolwindow - Measurement List

    #region Toolwindow - Multi System Color

    /// <summary>
    ///     初始化颜色分配工具窗口
    /// </summary>
    protected void InitToolWindowMultiSystemColorViewModel(Phx.Components.ViewModelFactory.PatternProject.IPatternProjectDataViewModel tablePresenterViewModel, bool supportGlobalStatus)
    {
        // Both tablePresenterViewModel and supportGlobalStatus are captured as passed, so later
        // changes to the caller's variables do not reach the content. DataContract is bound to
        // TableMultiSystemColorViewModel.DataTable, so a null argument or table view model throws
        // here.
        ToolWindowMultiSystemColorViewModel toolWindowViewModel = new(this, () => new TableMultiSystemColorControlViewModel(tablePresenterViewModel, supportGlobalStatus))
        {
            Icon16 = "MultiSystemColorBase16",
            TitleTranslationKey = "MultiSystemColorTextColorTool",
            SerializationId = new("EDE0FE8D076F4BE19246F8F8CE1ECB0C"),
            DataContract = tablePresenterViewModel.TableMultiSystemColorViewModel.DataTable
        };

        ToolWindowMultiSystemColorViewModel = toolWindowViewModel;
        ToolWindowItems.Add(toolWindowViewModel);
    }

    #endregion Toolwindow - Multi System Color

    #region Toolwindow - Needle Action Symbols

    /// <summary>
    /// There is no null guard and no DataContract here, so a null patternProjectDataViewModel is
    /// not caught by this method and is only handed on to the content constructor when the factory
    /// runs.
    /// </summary>
    protected void InitToolWindowNeedleActionViewModel(Phx.Components.ViewModelFactory.PatternProject.IPatternProjectDataViewModel patternProjectDataViewModel)
    {
        // OptionManagementViewModel is read inside the lambda, so GeneralOptionViewModel is taken
        // at the moment the content is built, not when this initializer runs.
        ToolWindowNeedleActionViewModel toolWindowViewModel = new(this, () => new NeedleActionSymbolsViewModel(OptionManagementViewModel.GeneralOptionViewModel, patternProjectDataViewModel))
        {
            Icon16 = "NeedleActionToolwindow16",
            TitleTranslationKey = "NeedleActionSymbols_ToolWindowTitle",
            SerializationId = new("7540F4B7C1F64297829CFF988CDDEF2E"),
        };

        ToolWindowNeedleActionViewModel = toolWindowViewModel;
        ToolWindowItems.Add(toolWindowViewModel);
    }

    #endregion Toolwindow - Needle Action Symbols

    #region Toolwindow - Pattern Manage

    /// <summary>
    ///     初始化花型排列工具窗口
    /// </summary>
    protected void InitToolWindowOrderViewModel(Phx.Components.ViewModelFactory.PatternProject.PatternCollection.IPatternCollectionViewModel patternCollectionViewModel)
    {
        // DataContract uses a null-conditional read, so a null collection still produces a window,
        // with a null DataContract. The lambda would then pass null to PatternManagementViewModel.
        ToolWindowOrderViewModel toolWindowViewModel = new(this, () => new PatternManagementViewModel(patternCollectionViewModel))
        {
            Icon16 = "Order16",
            TitleTranslationKey = "MainWindow_ToolWindowOrderView_Title",
            SerializationId = new("B8CAB42408ED4023868CFE6A05A6082B"),
            DataContract = patternCollectionViewModel?.PatternCollection
        };

        ToolWindowOrderViewModel = toolWindowViewModel;
        ToolWindowItems.Add(toolWindowViewModel);
    }

    #endregion Toolwindow - Pattern Manage

    #region Toolwindow - Overview

    /// <summary>
    ///     Initializes the overview tool window.
    /// </summary>
    protected void InitToolWindowOverviewViewModel()
    {
        // The content takes no arguments and no DataContract is set. CanBecomeDocument is false,
        // so this window is marked as one that cannot be turned into a document tab.
        ToolWindowOverviewViewModel toolWindowViewModel = new(this, () => new OverviewContainerViewModel())
        {
            Icon16 = "ShowFabricPiece16",
            TitleTranslationKey = "Ribbon_ShowOverviewWindow_Label",
            SerializationId = new("E5A542EF285D460B969CF22A3AED8D38"),
            CanBecomeDocument = false
        };

        ToolWindowOverviewViewModel = toolWindowViewModel;
        ToolWindowItems.Add(toolWindowViewModel);
    }

    #endregion Toolwindow - Overview

    #region Toolwindow - Pattern Color

    /// <summary>
    ///     初始化颜色分配工具窗口
    /// </summary>
    protected void InitToolWindowPatternColorViewModel(Phx.Components.ViewModelFactory.PatternProject.IPatternProjectDataViewModel tablePresenterViewModel)
    {
        // The table view model is reached directly through
        // tablePresenterViewModel.TableColorViewModel, so both must be non-null or the initializer
        // throws before anything is stored.
        ToolWindowPatternColorViewModel toolWindowViewModel = new(this, () => new PatternColorControlViewModel(tablePresenterViewModel))
        {
            Icon16 = "YarnColors16",
            TitleTranslationKey = "PatternColor_TitleColorTool",
            SerializationId = new("0E8434B3F1D5454CA1A763CEA59E8CF0"),
            DataContract = tablePresenterViewModel.TableColorViewModel.DataTable
        };

        ToolWindowPatternColorViewModel = toolWindowViewModel;
        ToolWindowItems.Add(toolWindowViewModel);
    }

    #endregion Toolwindow - Pattern Color

    #region Toolwindow - Pattern Element

    /// <summary>
    ///     初始化花纹模块工具窗口
    /// </summary>
    protected void InitToolWindowPatternElementViewModel(Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection.IPatternElementCollectionViewModel dataSource)
    {
        // A null source means no pattern element window exists at all.
        // ToolWindowPatternElementViewModel keeps its earlier value, which is null if it was never
        // set, and callers must allow for that.
        if (dataSource is null)
        {
            return;
        }

        // After the guard, dataSource is known non-null, so both the captured lambda argument and
        // PatternElementCollection are read without further checks.
        ToolWindowPatternElementViewModel toolWindowViewModel = new(this, () => new PatternElementListViewModel(dataSource))
        {
            Icon16 = "PatternElement16",
            TitleTranslationKey = "MainWindow_ToolWindowPatternElements_Title",
            SerializationId = new("48825386F4964E7283ADAC3E9F70B1DC"),
            DataContract = dataSource.PatternElementCollection
        };

        ToolWindowPatternElementViewModel = toolWindowViewModel;
        ToolWindowItems.Add(toolWindowViewModel);
    }

    #endregion Toolwindow - Pattern Element

    #region Toolwindow - Plating Color

    /// <summary>
    ///     初始化颜色分配工具窗口
    /// </summary>
    protected void InitToolWindowPlatingColorViewModel(Phx.Components.ViewModelFactory.PatternProject.IPatternProjectDataViewModel patternProjectDataViewModel, bool supportGlobalStatus)
    {
        // other version: the plating colour tool window holds another version's plating colour table
        // (TablePlatingColorControlViewModel, left out for good), so no such tool window is made here:
        // ToolWindowPlatingColorViewModel toolWindowViewModel = new(this, () => new TablePlatingColorControlViewModel(patternProjectDataViewModel, supportGlobalStatus))
        // {
        //     Icon16 = "PlatingColorBase16",
        //     TitleTranslationKey = "PlatingColorTextColorTool",
        //     SerializationId = new("F6D56D6AEC2D49588E76E786F61DB179"),
        //     DataContract = patternProjectDataViewModel.TablePlatingColorViewModel.DataTable
        // };
        //
        // ToolWindowPlatingColorViewModel = toolWindowViewModel;
        // ToolWindowItems.Add(toolWindowViewModel);
    }

    #endregion Toolwindow - Plating Color

    #region Toolwindow - Presser Foot Correction

    /// <summary>
    ///     初始化压脚纠正工具窗口
    /// </summary>
    protected void InitToolWindowPresserFootCorrectionViewModel(Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PresserFootCorrection.ITablePresserFootCorrectionViewModel dataSource)
    {
        // As with the other guarded initializers, a null table view model skips creation entirely
        // instead of producing an empty window.
        if (dataSource is null)
        {
            return;
        }

        // No DataContract is assigned for this window, unlike the Sintral tables, so its bound
        // data stays at whatever the tool window type defaults to.
        ToolWindowPresserFootCorrectionViewModel toolWindowViewModel = new(this, () => new TablePresserFootCorrectionControlViewModel(dataSource))
        {
            Icon16 = "PresserFootCorrection16",
            TitleTranslationKey = "PresserFootCorrection",
            SerializationId = new("E635B160618E422D94378D163F4BCEB6"),
        };

        ToolWindowPresserFootCorrectionViewModel = toolWindowViewModel;
        ToolWindowItems.Add(toolWindowViewModel);
    }

    #endregion Toolwindow - Presser Foot Correction

    #region Toolwindow - Racking Correction

    /// <summary>
    ///     初始化四归纠正工具窗口
    /// </summary>
    protected void InitToolWindowRackingCorrectionViewModel(Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RackingCorrectionRef.ITableRackingCorrectionViewModel dataSource)
    {
        // A null correction table silently leaves ToolWindowRackingCorrectionViewModel unchanged
        // and ToolWindowItems one entry shorter.
        if (dataSource is null)
        {
            return;
        }

        // The title key is the table's own title key, not a racking-specific window key. Renaming
        // it in the translations affects this window's caption.
        ToolWindowRackingCorrectionViewModel toolWindowViewModel = new(this, () => new TableRackingCorrectionControlViewModel(dataSource))
        {
            Icon16 = "RackingCorrection16",
            TitleTranslationKey = "VcVciTableTitle",
            SerializationId = new("4A6969AE4DD7471A921B0CDB3480F91F"),
        };

        ToolWindowRackingCorrectionViewModel = toolWindowViewModel;
        ToolWindowItems.Add(toolWindowViewModel);
    }

    #endregion Toolwindow - Racking Correction

    #region Toolwindow - Row Sintral Function Call

    /// <summary>
    ///     初始化Sintral函数调用工具窗口
    /// </summary>
    protected void InitToolWindowRowSintralFunctionCallViewModel(Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RowSintralFunctionCallRef.ITableRowSintralFunctionCallViewModel dataSource)
    {
        // Null guard: without a function call table there is no window and nothing is added to
        // ToolWindowItems.
        if (dataSource is null)
        {
            return;
        }

        // DataContract is the same DataTable the content view model will wrap, read once here
        // after the null check above.
        ToolWindowRowSintralFunctionCallViewModel toolWindowViewModel = new(this, () => new TableRowSintralFunctionCallControlViewModel(dataSource))
        {
            Icon16 = "SintralFunction16",
            TitleTranslationKey = "SintralFunctionsCall",
            SerializationId = new("5BDB2505F0214D0CB7E7B746CE8DC3E8"),
            DataContract = dataSource.DataTable
        };

        ToolWindowRowSintralFunctionCallViewModel = toolWindowViewModel;
        ToolWindowItems.Add(toolWindowViewModel);
    }

    #endregion Toolwindow - Row Sintral Function Call

    #region Toolwindow - Setup Data

    /// <summary>
    /// This is the only initializer that also initialises its window right away instead of leaving
    /// all work to the factory.
    /// </summary>
    protected void InitToolWindowSetupDataViewModel(Phx.Components.ViewModelFactory.PatternProject.IPatternProjectDataViewModel patternProjectDataViewModel)
    {
        // The second constructor argument is fixed to false for this window, so every setup editor
        // built by this factory gets the same flag.
        ToolWindowSetupEditorViewModel toolWindowViewModel = new(this, () => new SetupEditorViewModel(patternProjectDataViewModel, false))
        {
            Icon16 = "SetupEditor16",
            TitleTranslationKey = "MainWindow_ToolwindowPatternParameter_Title",
            SerializationId = new("C0018EFE-9603-4B4E-B275-BDE2D2B2537A"),
        };

        // The window is stored and listed before InitViewModel is scheduled, so the idle callback
        // below works on a window already in ToolWindowItems.
        ToolWindowSetupEditorViewModel = toolWindowViewModel;
        ToolWindowItems.Add(toolWindowViewModel);

        // Dispatcher.Invoke is synchronous: this method returns only after InitViewModel has run
        // on the UI dispatcher at ApplicationIdle priority. That priority is below input, layout
        // and render work already queued. Calling this from a thread other than the UI thread
        // blocks that thread until the dispatcher becomes idle.
        ApplicationSettings.UIDispatcher.Invoke(DispatcherPriority.ApplicationIdle, new Action(() => toolWindowViewModel.InitViewModel()));
    }

    #endregion Toolwindow - Setup Data

    #region Toolwindow - Output Messages

    /// <summary>
    ///     初始化消息输出工具窗口
    /// </summary>
    protected void InitToolWindowOutputMessagesViewModel(Phx.Components.ViewModelFactory.PatternProject.IPatternProjectDataViewModel patternProjectDataViewModel)
    {
        // The output window is the only one here configured as floating, with a default docked
        // size given as 700 by 200. It also cannot become a document.
        ToolWindowOutputMessagesViewModel toolWindowViewModel = new(this, () => new OutputControlViewModel(patternProjectDataViewModel))
        {
            Icon16 = "OutputToolwindow16",
            TitleTranslationKey = "MainWindow_ToolwindowOutputMessages_Title",
            SerializationId = new("EDF64002-5A03-48E5-A99D-E2D41F214F2D"),
            CanBecomeDocument = false,
            IsFloating = true,
            ContainerDockedSize = new(700, 200)
        };

        ToolWindowOutputMessagesViewModel = toolWindowViewModel;
        ToolWindowItems.Add(toolWindowViewModel);
    }

    #endregion Toolwindow - Output Messages

    #region Toolwindow - Shape Attribute

    /// <summary>
    /// The parameter is used only for DataContract. The content comes from a shared property
    /// instead of a new instance.
    /// </summary>
    protected void InitToolWindowShapeAttributeViewModel(Phx.Components.ViewModelFactory.PatternProject.IPatternProjectDataViewModel patternProjectDataViewModel)
    {
        // The factory returns the current ShapeAttributeSymbolsViewModel property each time it is
        // invoked, so every use gets that same shared instance, or null if the property is unset.
        // DataContract tolerates a null ShapeCollectionViewModel through the null-conditional read
        // but not a null patternProjectDataViewModel.
        ToolWindowShapeAttributeViewModel toolWindowViewModel = new(this, () => ShapeAttributeSymbolsViewModel)
        {
            Icon16 = "Shape16",
            TitleTranslationKey = "ShapeAttributeSymbols_ToolWindowTitle",
            SerializationId = new("A964D42845FA46CFBC783E3D92FC3A50"),
            DataContract = patternProjectDataViewModel.ShapeCollectionViewModel?.ShapeCollection
        };

        ToolWindowShapeAttributeViewModel = toolWindowViewModel;
        ToolWindowItems.Add(toolWindowViewModel);
    }

    #endregion Toolwindow - Shape Attribute

    #region Toolwindow - Shape Configruation

    protected void InitToolWindowShapeConfigurationViewModel(Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.IShapeCollectionViewModel shapeCollectionViewModel)
    {
        // The collection view model is handed straight to the tool window constructor rather than
        // through a factory, so the window holds the source from the start.
        ToolWindowShapeConfigurationViewModel toolWindowViewModel = new(this, shapeCollectionViewModel)
        {
            Icon16 = "Configuration16",
            TitleTranslationKey = "ToolWindowShapeConfiguration",
            SerializationId = new("C7DFA468-1F3E-4D0B-BFD1-9758BB657A92")
        };

        ToolWindowShapeConfigurationViewModel = toolWindowViewModel;
        ToolWindowItems.Add(toolWindowViewModel);
    }

    #endregion Toolwindow - Shape Configruation

    #region Toolwindow - Shape KW Configruation

    protected void InitToolWindowShapeKwConfigurationViewModel(Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.IShapeCollectionViewModel shapeCollectionViewModel)
    {
        // This window shares its icon and title key with the shape configuration window above;
        // only its type and serialization id tell the two apart.
        ToolWindowShapeKwConfigurationViewModel toolWindowViewModel = new(this, shapeCollectionViewModel)
        {
            Icon16 = "Configuration16",
            TitleTranslationKey = "ToolWindowShapeConfiguration",
            SerializationId = new("A1A28E69-0F57-4F23-B71C-D5876D1BECFC")
        };

        ToolWindowShapeKwConfigurationViewModel = toolWindowViewModel;
        ToolWindowItems.Add(toolWindowViewModel);
    }

    #endregion Toolwindow - Shape KW Configruation

    #region Toolwindow - Machine Configruation

    protected void InitToolWindowMachineConfigurationViewModel(Phx.Components.ViewModelFactory.PatternProject.IPatternProjectDataViewModel patternProjectDataViewModel)
    {
        // Like the shape configuration windows, the project data is passed in directly rather than
        // wrapped in a factory lambda.
        ToolWindowMachineConfigurationViewModel toolWindowViewModel = new(this, patternProjectDataViewModel)
        {
            Icon16 = "MachineConfiguration16",
            TitleTranslationKey = "ShowMachineConfigurationRibbonCommandTooltipHeader",
            SerializationId = new("246A93EC-0E68-4EB4-8944-E0DFB94878B2")
        };

        ToolWindowMachineConfigurationViewModel = toolWindowViewModel;
        ToolWindowItems.Add(toolWindowViewModel);
    }

    #endregion

    #region Toolwindow - Shape Element Property

    protected void InitToolWindowShapeElementPropertyViewModel()
    {
        // The lambda reads the PatternProjectDataViewModel property at invocation time, not the
        // value it had when this initializer ran.
        ToolWindowShapeElementPropertyViewModel toolWindowViewModel = new(this, () => new ShapeElementPropertiesViewModel(PatternProjectDataViewModel))
        {
            Icon16 = "DartShapeElement16",
            TitleTranslationKey = "ShapeElementPropertiesDialog_Title",
            SerializationId = new("BDCB62E6030646589ED2BCF3240B2B95")
        };

        ToolWindowShapeElementPropertyViewModel = toolWindowViewModel;
        ToolWindowItems.Add(toolWindowViewModel);
    }

    #endregion Toolwindow - Shape Element Property

    #region Toolwindow - Shape Grading Configruation

    protected void InitToolWindowShapeGradingConfigurationViewModel(Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.IShapeCollectionViewModel shapeCollectionViewModel)
    {
        // This grading window reuses the Configuration16 icon of the two shape configuration
        // windows but has its own title key.
        ToolWindowShapeGradingConfigurationViewModel toolWindowViewModel = new(this, shapeCollectionViewModel)
        {
            Icon16 = "Configuration16",
            TitleTranslationKey = "MainWindow_ToolwindowConfiguration_Title",
            SerializationId = new("C7DFA468-1F3E-4D0B-BFD1-9758BB657A93")
        };

        ToolWindowShapeGradingConfigurationViewModel = toolWindowViewModel;
        ToolWindowItems.Add(toolWindowViewModel);
    }

    #endregion Toolwindow - Shape Grading Configruation

    #region Toolwindow - Shape Line Attribute

    protected void InitToolWindowShapeLineAttributeViewModel(Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.IShapeCollectionViewModel shapeCollectionViewModel)
    {
        // The window type's name is plural, while the content and method names are singular; all
        // three refer to this one line attribute window.
        ToolWindowShapeLineAttributesViewModel toolWindowViewModel = new(this, () => new ShapeLineAttributeViewModel(shapeCollectionViewModel))
        {
            Icon16 = "ShapeLineProperties16",
            TitleTranslationKey = "ToolWindowShapeLineAttributes",
            SerializationId = new("70c4e79f-409f-4385-b7fb-e71750e3eefe")
        };

        ToolWindowShapeLineAttributesViewModel = toolWindowViewModel;
        ToolWindowItems.Add(toolWindowViewModel);
    }

    #endregion

    #region Toolwindow - Shape Line Detail

    /// <summary>
    ///     Initializes the shape line details tool window.
    /// </summary>
    protected void InitToolWindowShapeLineDetailViewModel()
    {
        // Each invocation resolves the controller from the dependency injection container and
        // calls Init on it before returning. The tool window therefore only ever receives an
        // initialised controller.
        Func<Views.IShapeLineDetailsViewController> controllerFactory = () =>
        {
            var controller = DependencyInjectionFactory.GetInstance<Views.IShapeLineDetailsViewController>();
            // Init runs inside the factory, so it happens whenever the tool window asks for its
            // content, not when this initializer runs.
            controller.Init();
            return controller;
        };

        // This is the only window here built from a typed controller factory resolved through
        // dependency injection rather than from a directly constructed view model.
        ToolWindowShapeLineDetailViewModel toolWindowViewModel = new(this, controllerFactory)
        {
            Icon16 = "ShapeLineDetailView16",
            TitleTranslationKey = "ShapeLineDetailsView",
            SerializationId = new("52014165E6D84B7BAF60F1D03CC4254F")
        };

        ToolWindowShapeLineDetailViewModel = toolWindowViewModel;
        ToolWindowItems.Add(toolWindowViewModel);
    }

    #endregion

    #region Toolwindow - Shape Line Property

    protected void InitToolWindowShapeLinePropertyViewModel(Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.IShapeCollectionViewModel shapeCollectionViewModel)
    {
        // It shares the ShapeLineProperties16 icon with the shape line attribute window; the title
        // keys differ.
        ToolWindowShapeLinePropertyViewModel toolWindowViewModel = new(this, () => new ShapeLinePropertiesControlViewModel(shapeCollectionViewModel))
        {
            Icon16 = "ShapeLineProperties16",
            TitleTranslationKey = "ShapeLineProperties_Title",
            SerializationId = new("DF3682E5D87A4A6BA246BB0B81DD9432")
        };

        ToolWindowShapeLinePropertyViewModel = toolWindowViewModel;
        ToolWindowItems.Add(toolWindowViewModel);
    }

    #endregion Toolwindow - Shape Line Property

    #region Toolwindow - Shape Mark Property

    protected void InitToolWindowShapeMarkPropertyViewModel(Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.IShapeCollectionViewModel shapeCollectionViewModel, bool isGks)
    {
        // isGks is captured with its value at call time and passed to every content instance this
        // factory creates.
        ToolWindowShapeMarkPropertyViewModel toolWindowViewModel = new(
            this,
            () => new ShapeMarkPropertiesViewModel(shapeCollectionViewModel, isGks)
        )
        {
            Icon16 = "MarkingPointProperties16",
            Title = "Title TODO",
            SerializationId = new("D8AEDDC08E6346A2B6ECE72E5A13E341")
        };

        ToolWindowShapeMarkPropertyViewModel = toolWindowViewModel;
        ToolWindowItems.Add(toolWindowViewModel);
    }

    #endregion Toolwindow - Shape Mark Property

    #region Toolwindow - Shape Collection

    /// <summary>
    ///     Initializes the shape list tool window.
    /// </summary>
    protected void InitToolWindowShapeViewModel(Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.IShapeCollectionViewModel collectionSource)
    {
        // A null shape collection leaves ToolWindowShapeViewModel unset, unlike the measurement
        // and shape line initializers, which take the same type of argument without a guard.
        if (collectionSource is null)
        {
            return;
        }

        // ShapeCollection is read once for DataContract, and the same collectionSource is captured
        // for the ShapeListViewModel the factory creates later.
        ToolWindowShapeViewModel toolWindowViewModel = new(this, () => new ShapeListViewModel(collectionSource))
        {
            Icon16 = "ShapeCollection16",
            TitleTranslationKey = "ShapeToolwinTitle",
            SerializationId = new("0525CE9C942A4063818B8591FF6A269E"),
            DataContract = collectionSource.ShapeCollection
        };

        ToolWindowShapeViewModel = toolWindowViewModel;
        ToolWindowItems.Add(toolWindowViewModel);
    }

    #endregion Toolwindow - Shape Collection

    #region Toolwindow - Sintral Print

    /// <summary>
    ///     初始化印花表格工具窗口
    /// </summary>
    protected void InitToolWindowSintralPrintViewModel(Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SintralPrintRef.ITableSintralPrintViewModel dataSource)
    {
        // Null guard: no print table means no print window, and ToolWindowSintralPrintViewModel
        // keeps its previous value.
        if (dataSource is null)
        {
            return;
        }

        // DataContract binds the print table's DataTable, read after the guard so dataSource is
        // non-null.
        ToolWindowSintralPrintViewModel toolWindowViewModel = new(this, () => new TableSintralPrintControlViewModel(dataSource))
        {
            Icon16 = "SintralPrint16",
            TitleTranslationKey = "PrintTableTitle",
            SerializationId = new("869AA249F883447BBC7C15FC130021A4"),
            DataContract = dataSource.DataTable
        };

        // This is the last window appended by this file's initializers when they run in the order
        // written here; the actual order in ToolWindowItems follows the order in which the
        // deriving class calls them.
        ToolWindowSintralPrintViewModel = toolWindowViewModel;
        ToolWindowItems.Add(toolWindowViewModel);
    }

    #endregion Toolwindow - Sintral Print

    #endregion Property
}
