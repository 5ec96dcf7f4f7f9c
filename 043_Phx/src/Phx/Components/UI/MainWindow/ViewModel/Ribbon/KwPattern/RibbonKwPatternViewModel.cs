namespace Phx.Components.UI.MainWindow.ViewModel.Ribbon.KwPattern;

using System;
using System.Linq;
using System.Windows;
using Phx.Components.Business;
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Business.Importers.M1Import;
using Phx.Components.Business.Localizing;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.Dialogs.Common.Container;
using Phx.Components.UI.MainWindow.BusinessLogic.Base;
using Phx.Components.UI.MainWindow.Resources;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow.KwPattern;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.Base;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon.Pattern;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.TabControls;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Order;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormBorderColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormPieceRef;

/// <summary>
/// ViewModel of the Ribbon
/// </summary>
public class RibbonKwPatternViewModel : RibbonPatternViewModelBase
{
    /// <summary>
    /// Init
    /// </summary>
    public RibbonKwPatternViewModel(MainWindowKwPatternViewModel parentViewModel)
        : base(parentViewModel)
    {
        this.ImportKwPatternCommand = new ActionRibbonCommand(this.OnImportKwPatternCommandExecute)
        {
            LabelTranslationKey = nameof(Translations.UI.ImportKwPatternCommand),
            ScreenTipDescriptionTranslationKey = $"{nameof(Translations.UI.ImportKwPatternCommand)}_Tooltip",
            ScreenTipHeaderTranslationKey = nameof(Translations.UI.ImportKwPatternCommand),
            ImageSourceSmallKey = nameof(Theme.Images.ImportSpfM1_V216),
            ImageSourceLargeKey = nameof(Theme.Images.ImportSpfM1_V216),
        };

        this.ImportShapeKwCommand = new ActionRibbonCommand(this.OnImportShapeKwCommandExecute)
        {
            ImageSourceSmallKey = nameof(Theme.Images.LoadShapeFile16),
            ImageSourceLargeKey = nameof(Theme.Images.LoadShapeFile16),
            LabelTranslationKey = nameof(Translations.UI.ApplicationMenu_ImportShape_Label),
            ScreenTipHeaderTranslationKey = nameof(Translations.UI.ApplicationMenu_ImportShape_Title),
            ScreenTipDescriptionTranslationKey = nameof(Translations.UI.ApplicationMenu_ImportShape_ToolTip),
        };

        this.TestMethodPattern1Command = new ActionCommand(this.OnTestMethodPattern1CommandExecute);
        this.TestMethodPattern2Command = new ActionCommand(this.OnTestMethodPattern2CommandExecute);
        this.TestMethodPattern3Command = new ActionCommand(this.OnTestMethodPattern3CommandExecute);
        this.TestMethodPattern4Command = new ActionCommand(this.OnTestMethodPattern4CommandExecute);
        this.TestMethodPattern5Command = new ActionCommand(this.OnTestMethodPattern5CommandExecute);
        this.TestMethodPattern6Command = new ActionCommand(this.OnTestMethodPattern6CommandExecute);
        this.TestMethodPattern7Command = new ActionCommand(this.OnTestMethodPattern7CommandExecute);
        this.TestMethodPattern8Command = new ActionCommand(this.OnTestMethodPattern8CommandExecute);
        this.TestMethodPattern9Command = new ActionCommand(this.OnTestMethodPattern9CommandExecute);
        this.TestMethodPattern10Command = new ActionCommand(this.OnTestMethodPattern10CommandExecute);
    }

    /// <summary>
    /// IRelayCommand for ImportShapeKw
    /// </summary>
    public ActionRibbonCommand ImportShapeKwCommand
    {
        get;
        private set;
    }

    /// <summary>
    /// IRelayCommand for  ImportKwPattern
    /// </summary>
    public ActionRibbonCommand ImportKwPatternCommand
    {
        get;
    }

    /// <summary>
    /// Gets relay command for testmethods
    /// </summary>
    public ActionCommand TestMethodPattern10Command
    {
        get;
    }

    /// <summary>
    /// Gets relay command for testmethods
    /// </summary>
    public ActionCommand TestMethodPattern1Command
    {
        get;
    }

    /// <summary>
    /// Gets relay command for testmethods
    /// </summary>
    public ActionCommand TestMethodPattern2Command
    {
        get;
    }

    /// <summary>
    /// Gets relay command for testmethods
    /// </summary>
    public ActionCommand TestMethodPattern3Command
    {
        get;
    }

    /// <summary>
    /// Gets relay command for testmethods
    /// </summary>
    public ActionCommand TestMethodPattern4Command
    {
        get;
    }

    /// <summary>
    /// Gets relay command for testmethods
    /// </summary>
    public ActionCommand TestMethodPattern5Command
    {
        get;
    }

    /// <summary>
    /// Gets relay command for testmethods
    /// </summary>
    public ActionCommand TestMethodPattern6Command
    {
        get;
    }

    /// <summary>
    /// Gets relay command for testmethods
    /// </summary>
    public ActionCommand TestMethodPattern7Command
    {
        get;
    }

    /// <summary>
    /// Gets relay command for testmethods
    /// </summary>
    public ActionCommand TestMethodPattern8Command
    {
        get;
    }

    /// <summary>
    /// Gets relay command for testmethods
    /// </summary>
    public ActionCommand TestMethodPattern9Command
    {
        get;
    }

    /// <summary>
    /// Methode, that is executed when RelayCommand for "Save as..." item is clicked
    /// </summary>
    protected override void OnSaveAsCommandExecute()
    {
        // Saving goes through the project service with the whole project view model. Save and Save
        // As differ only in the service method called.
        this.ApplicationService.ProjectService.SaveFileAs(this.PatternProjectDataViewModel);
    }

    /// <summary>
    /// Methode, that is executed when RelayCommand for "Save" item is clicked
    /// </summary>
    protected override void OnSaveCommandExecute()
    {
        this.ApplicationService.ProjectService.SaveFile(this.PatternProjectDataViewModel);
    }

    /// <summary>
    /// Methode, that is executed when RelayCommand for "Import Shape Kw" item is clicked
    /// </summary>
    private void OnImportShapeKwCommandExecute()
    {
        // Imported shapes go into the shape collection of the parent's project.
        this.ApplicationService.ShapeService.ImportShapeKw(this.ParentViewModel.PatternProjectDataViewModel.ShapeCollectionViewModel);
    }

    /// <summary>
    /// Methode, that is executed when RelayCommand for "Import Kw-Pattern" item is clicked
    /// </summary>
    private void OnImportKwPatternCommandExecute()
    {
        // The KW patterns are imported into the current project through the order service.
        this.ApplicationService.OrderService.ImportKwPatterns(this.PatternProjectDataViewModel);
    }

    /// <summary>
    /// Methode, that is executed when RelayCommand for an TestMethodPattern item is clicked
    /// </summary>
    private void OnTestMethodPattern10CommandExecute()
    {
        var setModuleGuid = new Guid("3D77B1BE-153C-11D4-801D-00A0C9ED0767");
        var isolatedSelection = default(NeedleDataKind); // other version: NeedleDataKind.None
        isolatedSelection |= NeedleDataKind.KeKey; // other version: | NeedleDataKind.IsolatedPatternElements
        // other version (no such needle data kinds here):
        // isolatedSelection |= NeedleDataKind.ColorKey;
        // isolatedSelection &= ~NeedleDataKind.StitchData;
        // isolatedSelection |= NeedleDataKind.IfDotKey;
        // isolatedSelection |= NeedleDataKind.TransferData;
        var insertRow = 3;
        var insertNeedle = 3;

        IStateDataBase? state = (this.ParentViewModel.CurrentActiveDocumentWindow as IDocumentWindowStateDataViewModelBase)
            ?.StateData;
        if (state == null)
        {
            return;
        }

        IRowData? lastSelectedRow = state.Rows
            .Where(rowData => !((INeedleDataBase)rowData.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection)).IsDefault)
            .LastOrDefault();

        if (lastSelectedRow != null)
        {
            // Insert an edging to an existing developed pattern
            insertRow = (lastSelectedRow.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection))
                .IndexOf(SelectionKind.Selection);
            // The row number of the selected row is stored in insertNeedle, while the chain index
            // is stored in insertRow.
            insertNeedle = lastSelectedRow.RowNumber;
        }

        IModuleCollection collection = state.FindModulesDataPresenter();

        IModuleData? targetModuleData = null;

        // When a knitting-element drawing attribute is active, its module is inserted. Otherwise
        // the fixed repository module is looked up by GUID, and the method leaves silently if it
        // is not found.
        if (DependencyInjectionFactory.GetInstance<IGlobalStatus>().DrawingAttributes.TryGetValue(DrawingAttributeKind.KnittingElement, out IDrawingAttributeKnittingElement? keDrawingAttribute))
        {
            targetModuleData = keDrawingAttribute.ModuleRegionHost.Module;
        }
        else
        {
            var repositoryModule = DependencyInjectionFactory.GetInstance<IRepositoryProvider>().GetItem(setModuleGuid) as IRepositoryModule;
            if (repositoryModule == null)
            {
                return;
            }

            targetModuleData = repositoryModule.ModuleData;
        }

        IKEInsert insert = DependencyInjectionFactory.GetInstance<IKEInsert>();
        insert.IsTechnicMode = true;

        // The module is localized against the modules of the target state before insertion. The
        // localized state then supplies the span length.
        DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizeKnittingElement(targetModuleData, collection, out IModuleRegionHost localizedKeRegionHost);
        IRegionizedModuleData localizedKe = localizedKeRegionHost.GetRegionizedModule(ModuleRegionKind.RegionStandardLeft);

        IKEIPositions kei = DependencyInjectionFactory.GetInstance<IKEIPositions>();
        kei.XYFrom = new Position<int>(0, 0);
        // Here the insert range ends at (-1, -1) and its span length is the localized element's
        // full needle count.
        kei.XYTo = new Position<int>(-1, -1);
        kei.SpanLength = localizedKe.StateData.NrOfNeedles;

        IKEIStruct ikei = DependencyInjectionFactory.GetInstance<IKEIStruct>();
        ikei.DestStateData = state;
        ikei.KEStateData = localizedKe.StateData;

        ikei.KEIPosInsert = [kei];
        ikei.DefKEIPosInsert = [];

        // set starting needle and row for the insert
        ikei.XYTo = new Position<int>(insertRow, insertNeedle);

        // The unit is opened just before the insert and is disposed when the method returns, so
        // the insert falls in one transaction.
        using var unit = new TransactionUnit(TransactionId.Undefined);
        insert.InsertTo(ikei, 1, isolatedSelection, false /*, EdgingType.Default - other version: no such edging here */);
    }

    /// <summary>
    /// Methode, that is executed when RelayCommand for an TestMethodPattern item is clicked
    /// </summary>
    private void OnTestMethodPattern1CommandExecute()
    {
        // The layout file name is appended straight to the application directory, so that
        // directory string has to end with a path separator.
        this.ParentViewModel.GetToolWindowLayout().Save(ApplicationSettings.Directories.ApplicationDirectory + "ToolWindowLayout.xml");
    }

    /// <summary>
    /// Methode, that is executed when RelayCommand for an TestMethodPattern item is clicked
    /// </summary>
    private void OnTestMethodPattern2CommandExecute()
    {
        IKwUnFoldJag unfoldSvc = DependencyInjectionFactory.GetInstance<IKwUnFoldJag>();

        IDesignStateData? designState = (this.ParentViewModel.CurrentActiveDocumentWindow as IDocumentWindowDesignViewViewModel)?.StateData;
        // Both an active design view and loaded project data are required, because the unfold call
        // needs both.
        if (designState == null || this.ParentViewModel.PatternProjectDataViewModel.PatternProjectData == null)
        {
            return;
        }

        if (designState.SinglePattern.PendingForms.Any())
        {
            // Unit has to be disposed with out every scope exit, so the updated area of the KW is written. Otherwise
            // the logic in the UI thread containing `ISinglePatternViewModel.OnKnittingElementCollectionChanged()` won't
            // work as it assume the length has changed.
            using var unit = new TransactionUnit(TransactionId.Undefined);
            foreach (IPendingFormData singlePendingForm in designState.SinglePattern.PendingForms)
            {
                if (singlePendingForm.RasteredForm != null)
                {
                    // other version (another version's unfold API: fitting run, unfold-jag and Kwp technology flags; the unfold here takes selection/raster form/1x1 flags):
                    // unfoldSvc.UnFoldJag(
                    // this.ParentViewModel.PatternProjectDataViewModel.PatternProjectData,
                    // singlePendingForm.RasteredForm.StateData,
                    // isFittingRun: false,
                    // isUnFoldJag: true,
                    // designState.SinglePattern.KnittingTechnology == KnittingTechnology.Kwp,
                    // isPendingForm: true,
                    // singleShape: singlePendingForm.SingleShape);
                }
            }
        }
        else
        {
            // Unit has to be disposed with out every scope exit, so the updated area of the KW is written. Otherwise
            // the logic in the UI thread containing `ISinglePatternViewModel.OnKnittingElementCollectionChanged()` won't
            // work as it assume the length has changed.
            using var unit = new TransactionUnit(TransactionId.Undefined);
            // other version (another version's unfold API: fitting run, unfold-jag and Kwp technology flags; the unfold here takes selection/raster form/1x1 flags):
            // unfoldSvc.UnFoldJag(
            //     this.ParentViewModel.PatternProjectDataViewModel.PatternProjectData,
            //     designState,
            //     isFittingRun: false,
            //     isUnFoldJag: true,
            //     designState.SinglePattern.KnittingTechnology == KnittingTechnology.Kwp,
            //     isPendingForm: false,
            //     singleShape: null);
        }
    }

    /// <summary>
    /// Methode, that is executed when RelayCommand for an TestMethodPattern item is clicked
    /// </summary>
    private void OnTestMethodPattern3CommandExecute()
    {
        if ((this.ParentViewModel.CurrentActiveDocumentWindow as IDocumentWindowDesignViewViewModel)?.StateData is not IDesignStateData designState)
        {
            return;
        }

        IPatternElementTransformation patternElementTransformation = DependencyInjectionFactory.GetInstance<IPatternElementTransformation>();
        // Suspended rows are deleted on the calling thread. The transaction client is then
        // refreshed synchronously on the UI dispatcher, so the call returns only after the UI-side
        // update.
        patternElementTransformation.SuspendRowsDelete(designState);

        ApplicationSettings.UIDispatcher.Invoke(new Action(() => designState.UpdateTransactionClient()));
    }

    private void OnTestMethodPattern4CommandExecute()
    {
        IContainerDialog containerDialog = DependencyInjectionFactory.GetInstance<IContainerDialog>();

        var tabUserControl = new YarnCarriersConfigurationControl();
        // The temporary view model exists only for the modal dialog. It is cleaned up once the
        // dialog closes, so its data context is not used after that.
        var tempVm = new YarnCarrierControlViewModel(this.SelectedSinglePatternDataViewModel.OrderDataViewModel);
        tabUserControl.DataContext = tempVm.YarnCarriersDataViewModel;

        containerDialog.Init(tabUserControl);
        // The dialog is modal and owned by the main window. Cleanup runs only after it returns.
        containerDialog.DoModal(System.Windows.Application.Current.MainWindow, false);

        tempVm.Cleanup();
    }

    /// <summary>
    /// For this test method the current opened raster pattern has to be a Jagged Pattern.
    /// </summary>
    private void OnTestMethodPattern5CommandExecute()
    {
        IStateDataBase? state = (this.ParentViewModel.CurrentActiveDocumentWindow as IDocumentWindowDrawingViewViewModelBase)?.StateData;

        IImportSPF importSPF = DependencyInjectionFactory.GetInstance<IImportSPF>();

        if (state is not null && importSPF is not null)
        {
            // The call is made only when a drawing view state exists. Per the method summary, that
            // state should be a jagged pattern.
            importSPF.TestMethodCallFromUi(state);
        }
    }

    /// <summary>
    /// For Testing - not yet used
    /// </summary>
    private void OnTestMethodPattern6CommandExecute()
    {
    }

    /// <summary>
    /// Changes the first knittinglayer of the current KW
    /// </summary>
    private void OnTestMethodPattern7CommandExecute()
    {
        IModuleStateData? keStateData = (this.ParentViewModel.CurrentActiveDocumentWindow as IDocumentWindowDrawingViewViewModelBase)
            ?.StateData as IModuleStateData;
        // Only KW state data is changed. Any other document state leaves the method with no
        // effect.
        if (keStateData != null && keStateData.IsStateKw)
        {
            using var unit = new TransactionUnit(TransactionId.Undefined);
            KwLayer keLayerFirst = KwLayer.L0;
            for (int needle = 0; needle < keStateData.NrOfNeedles; needle++)
            {
                IColumnData columnData = keStateData.Columns[needle];
                if (columnData != null)
                {
                    IControlDataColumnKwLayerRw layer = columnData
                        .GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.KwLayer)
                        .GetWriteable();

                    if (layer != null)
                    {
                        layer.SetKnittingLayer(keLayerFirst);
                        // The writeable copy has to be set back on the column. Changing it alone
                        // does not change the stored layer.
                        columnData.Set(ControlDataKind.KwLayer, layer);
                    }

                    // The layer flips only for columns that exist, so a null column does not break
                    // the front/back alternation. Needles 0, 1, 2 with column 1 missing become
                    // Front, skip, Back.
                    keLayerFirst = keLayerFirst == KwLayer.L0 ? KwLayer.L1 : KwLayer.L0;
                }
            }
        }
    }

    /// <summary>
    /// Testmethode for InsertStart together with a form piece and its form border colors
    /// </summary>
    private void OnTestMethodPattern8CommandExecute()
    {
        IReplaceStart replaceStart = DependencyInjectionFactory.GetInstance<IReplaceStart>();
        ISinglePatternDataViewModel patternToReplace = this.SelectedSinglePatternDataViewModel;
        IModuleRegionHost patternToReplaceWith = this.SelectedSinglePatternDataViewModel
            .SinglePattern.PatternProject.ModuleCollection.ModuleRegionHosts
            .FirstOrDefault(moduleRegionHost => false /* other version: moduleRegionHost.Module.ModuleType == ModuleTypes.FaireCorner (no such module type here) */);
        if (patternToReplaceWith == null)
        {
            return;
        }

        IStartData startData = DependencyInjectionFactory.GetInstance<IStartData>();
        startData.StartElementKeyOrId = patternToReplaceWith.Module.Key;

        // A single transaction unit covers the start insertion, the table additions and the
        // per-row key writes until the method returns.
        using var unit = new TransactionUnit(TransactionId.Undefined);
        replaceStart.InsertStart(patternToReplace.DesignState, startData);

        ITableItemRefFormPiece tableItemRefFormPiece = patternToReplace.TableFormPieceViewModel.DataTable.CreateItem();
        // The form piece takes the largest 16-bit key instead of a free one. A second run
        // therefore adds another item with the same key to the form piece table.
        tableItemRefFormPiece.Key = (Key16)ushort.MaxValue;
        tableItemRefFormPiece.Name = "Anfänge";
        patternToReplace.TableFormPieceViewModel.DataTable.Add(tableItemRefFormPiece);

        ITableItemRefFormBorderColor borderColor1 = patternToReplace.TableFormBorderColorViewModel.DataTable.CreateItem();
        // Each border color asks for the next free key only after the previous one has been added.
        // The two calls therefore return different keys.
        borderColor1.Key = patternToReplace.TableFormBorderColorViewModel.DataTable.GetNextFreeKey();
        borderColor1.Direction = DirectionType.Left;
        borderColor1.FormPieceKey = tableItemRefFormPiece.Key;
        patternToReplace.TableFormBorderColorViewModel.DataTable.Add(borderColor1);

        ITableItemRefFormBorderColor borderColor2 = patternToReplace.TableFormBorderColorViewModel.DataTable.CreateItem();
        borderColor2.Key = patternToReplace.TableFormBorderColorViewModel.DataTable.GetNextFreeKey();
        borderColor2.Direction = DirectionType.Right;
        borderColor2.FormPieceKey = tableItemRefFormPiece.Key;
        patternToReplace.TableFormBorderColorViewModel.DataTable.Add(borderColor2);

        for (var i = 0; i < patternToReplace.DesignState.NrOfRows; i++)
        {
            IRowData row = patternToReplace.DesignState.GetRowByIndex(i);
            row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).TryGetInternalBuffer(
                out KeKey16[] immutableKeBuffer);
            INeedleDataFormBorderColorKeyRw setData = row.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey)
                .GetWriteable();

            var opened = false;
            var doIt = false;
            // Within a row, each contiguous run of start-element needles gets the left border
            // color on its first needle and the right border color on the needle just before the
            // run ends. For example, a buffer of A,S,S,A yields the left key at needle 1 and the
            // right key at needle 2.
            for (var n = 0; n < immutableKeBuffer.Length; n++)
            {
                // Only the unflagged key is compared, so start-element needles match whatever
                // flags they carry.
                if (immutableKeBuffer[n].UnFlaggedKey.Key == startData.StartElementKeyOrId.Key.Key)
                {
                    if (!opened)
                    {
                        setData[n] = borderColor1.Key;
                        opened = true;
                    }

                    doIt = true;
                }
                else
                {
                    if (opened)
                    {
                        // A run that reaches the last needle is never closed, because closing
                        // happens only when a later needle does not match. Such a row gets a left
                        // border key and no right one.
                        setData[n - 1] = borderColor2.Key;
                        opened = false;
                    }
                }
            }

            // Rows are scanned in index order, so every row before the first row that lacks the
            // start element has already been written back with its border keys, and every row
            // after it is left untouched.
            if (!doIt)
            {
                return;
            }

            row.Set(NeedleDataKind.FormBorderColorKey, setData);
        }
    }

    private void OnTestMethodPattern9CommandExecute()
    {
    }
}
