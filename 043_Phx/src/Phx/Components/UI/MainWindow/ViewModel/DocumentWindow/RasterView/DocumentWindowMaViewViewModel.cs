/*
 * Runs a document window that edits a module arrangement in a raster view, working on an edit-mode
 * copy of the arrangement. Construction gets the view options, builds the drawing view from the
 * edit-mode state, and restores the symbols-panel expanded flag from InterProcessData; window
 * closing writes the layout and that flag back. The first activation can center the view on an
 * offset taken from the open parameter. Closing the instance either applies the edit-mode changes
 * to the modules through IKeEditorCloseApply, with the transaction manager switched to the modules
 * data contract for the duration, or drops the edit-mode entry. The apply command does the same
 * apply while editing continues.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView.Interfaces;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.Technic;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Components.ViewModelFactory.PatternProject.KnittingArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

namespace Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView;

/// <summary>
///     ma編輯視圖
/// </summary>
public class DocumentWindowMaViewViewModel : DocumentWindowCaMaKeViewViewModelBase<IModuleArrangementLocalViewModel>,
                                             IDocumentWindowMaViewViewModel,
                                             IDocumentWindowGrouping
{
    /// <summary>
    ///     符號視圖折疊狀態
    /// </summary>
    private bool isMaViewSymbolsControlExpanded;


    /// <summary>
    ///     構造
    /// </summary>
    /// <param name="mainWindowViewModel">主畫面</param>
    /// <param name="openRasterViewMaParameter">開啟的參數</param>
    /// <param name="moduleArrangementLocalInEditModeViewModel"></param>
    public DocumentWindowMaViewViewModel(MainWindowViewModelBase                     mainWindowViewModel,
                                         OpenRasterViewMaParameter                   openRasterViewMaParameter,
                                         IModuleArrangementLocalTemporaryViewModel moduleArrangementLocalInEditModeViewModel)
        : base(mainWindowViewModel,
               DocumentWindowType.MaView,
               openRasterViewMaParameter.StateData,
               openRasterViewMaParameter.ModuleArrangementLocalViewModel)
    {
        #region 構造前處理

        Icon16 = "KaCdSubContextRowBar16";

        #endregion

        #region STN設置

        OpenViewParameter = openRasterViewMaParameter;

        var viewOption = MainWindowViewModel.FileOptionViewModel.GetRasterViewMaViewOptionsViewModel(openRasterViewMaParameter);
        // Stored in a get-only property so every later rebuild of the view uses this same options
        // instance.
        VmfRasterViewOptionsBaseViewModel = viewOption;

        ModuleArrangementLocalInEditModeViewModel = moduleArrangementLocalInEditModeViewModel;

        // Setting the property stores the view in the base drawing view and rebuilds the knitting
        // element symbols.
        MaViewViewModel = new MaViewViewModel(ModuleArrangementLocalInEditModeViewModel.StateViewModel, VmfRasterViewOptionsBaseViewModel);

        #endregion

        #region 構造後處理

        InitialFloatingSize = viewOption.InitialFloatingSize;
        // Cleanup removes this handler again, so the two must stay paired.
        OnWindowsClosing    += OnOnWindowsClosing;

        // Set through the property after construction, so PropertyChanged is raised only if the
        // stored flag is true, since the field starts as false.
        IsMaViewSymbolsControlExpanded = InterProcessData.GetMaViewSymbolsControlExpanded();

        #endregion
    }


    /// <summary>
    ///     可以顯示符合編輯模式的按鈕
    /// </summary>
    public bool CanShowApplyKeChangesCommand => StateData.ModuleArrangement.IsStandAlone == false;


    /// <summary>
    ///     符號視圖展開
    /// </summary>
    public bool IsMaViewSymbolsControlExpanded
    {
        get => isMaViewSymbolsControlExpanded;
        set
        {
            // Equal values return early, so bindings are notified only of real changes.
            if (value == isMaViewSymbolsControlExpanded)
                return;

            isMaViewSymbolsControlExpanded = value;
            OnPropertyChanged(nameof(IsMaViewSymbolsControlExpanded));
        }
    }


    /// <summary>
    ///     MA視圖
    /// </summary>    
    [CanBeNull]
    public MaViewViewModel? MaViewViewModel
    {
        // Null when the base drawing view is missing or is not a MaViewViewModel.
        get => DrawingViewViewModelBase as MaViewViewModel;
        set
        {
            DrawingViewViewModelBase = value;
            InitKnittingElementSymbolsViewModel();
        }
    }


    /// <summary>
    ///     需編輯的物件
    /// </summary>    
    private IModuleArrangementStateData ModuleArrangementStateData => StateData;

    /// <summary>
    ///     Module排序參考位置LocalViewModel
    /// </summary>
    public IModuleArrangementLocalViewModel ModuleArrangementLocalViewModel => KnittingActionViewModelBase;


    /// <summary>
    ///     選項
    /// </summary>
    public IVmfMaViewOptionsViewModel VmfRasterViewOptionsBaseViewModel { get; }


    /// <summary>
    ///     開啟視圖的參數
    /// </summary>
    public OpenRasterViewMaParameter OpenViewParameter { get; }

    /// <summary>
    ///     狀態數據
    /// </summary>
    public IModuleArrangementStateData StateData => base.StateData as IModuleArrangementStateData;

    /// <summary>
    ///     Module排序參考位置
    /// </summary>
    public IModuleArrangementLocalTemporaryViewModel ModuleArrangementLocalInEditModeViewModel { get; }

    /// <summary>
    ///     清理
    /// </summary>
    public override void Cleanup()
    {
        // Only the closing handler is detached here; the edit-mode copy is handled in
        // CanCloseInstance rather than in Cleanup.
        OnWindowsClosing -= OnOnWindowsClosing;

        base.Cleanup();
    }

    /// <summary>
    ///     視圖被激活
    /// </summary>
    public override void OnActivated()
    {
        // 這個必須第一行，不然PatternElement被OnClosed時，會被個做remove
        MainWindowViewModel.PatternProjectDataViewModel.StatusViewModel.SetKnittingArrangeElementActive(ModuleArrangementLocalInEditModeViewModel.ModuleArrangementData);

        // IsInitialActivation flips once, so centering happens on the first activation only, not
        // each time the window is activated again.
        if (IsInitialActivation == false)
        {
            IsInitialActivation = true;

            if (OpenViewParameter.Offset.HasValue)
            {
                // The int casts truncate toward zero, for example an offset of (12.7, -3.4)
                // becomes the position (12, -3).
                var position = new Position<int>((int)OpenViewParameter.Offset.Value.X, (int)OpenViewParameter.Offset.Value.Y);
                CenterView(position);
                // The reference mark is placed at the same position the view was centered on.
                ShowNeedlePositionReferenceMark(position);
            }
        }


        // Base activation runs after the arrangement is marked active and any first-time centering
        // is done.
        base.OnActivated();
    }


    /// <summary>
    ///     檢視關閉
    /// </summary>
    public override void OnClosed()
    {
        // The arrangement is marked inactive before the base closing logic runs.
        MainWindowViewModel.PatternProjectDataViewModel.StatusViewModel.SetKnittingArrangeElementInactive(ModuleArrangementLocalInEditModeViewModel.ModuleArrangementData);

        base.OnClosed();
    }


    /// <summary>
    ///     判斷編輯模式是否改變，改變時顯示詢問
    /// </summary>
    protected override bool CanCloseInstance()
    {    
        // Starts as true; only a failed apply sets it to false, which reports that the instance
        // cannot close.
        var result                     = true;
        var moduleArrangementDataSource = ModuleArrangementStateData.ModuleArrangement;

        if (true) // other version: MainWindowViewModel.MainWindowType != MainWindowType.CommandLineExecutor (no such window here)
        {
            var isMasToModulesApplied = false;
            // Compares the edit-mode copy stored under the arrangement's key; changed copies are
            // applied, and unchanged ones are removed from the edit-mode collection.
            if (moduleArrangementDataSource.PatternProject.ModuleArrangementCollectionInEditMode.CompareStateInEditMode(moduleArrangementDataSource.Key).IsChanged)
            {
                var transactionManager    = DependencyInjectionFactory.GetInstance<ITransactionManager>();
                // The current contract is saved so it can be put back after the apply.
                var modulesDataActiveData = transactionManager.ActiveDataContract;

                // The apply runs against the modules data contract, and the previous
                // contract is restored afterwards.
                transactionManager.ActiveDataContract = StateData.FindModulesDataPresenter();
                var keEditorCloseApply = DependencyInjectionFactory.GetInstance<IKeEditorCloseApply>();
                // CloseAndApply mode; a false return keeps isMasToModulesApplied false, so the
                // settings copy below still runs.
                if (keEditorCloseApply.Apply(moduleArrangementDataSource, false, ApplyMode.CloseAndApply) == false)
                {
                    result = false;
                }
                else
                {
                    isMasToModulesApplied = true;
                }
                // The saved contract is restored whether the apply succeeded or not.
                transactionManager.ActiveDataContract = modulesDataActiveData;

            }
            else
            {
                // Nothing changed, so the edit-mode entry is dropped with nothing to apply.
                moduleArrangementDataSource.PatternProject.ModuleArrangementCollectionInEditMode.RemoveModuleArrangement(moduleArrangementDataSource.Key);
            }


            // 如果沒有更新掉，則把 loaclData原始備份的 ColorsAndSettingsForRasterViews 復原
            if (isMasToModulesApplied == false)
            {
                // Reached when the copy was unchanged or the apply failed. The arrangement stored
                // under the same key in the main collection receives the colors and settings from
                // the arrangement being edited. This happens only if that stored arrangement and
                // its settings exist.
                var moduleArrangementDataForSettingUpdate = moduleArrangementDataSource.PatternProject.ModuleArrangementCollection.GetModuleArrangement(moduleArrangementDataSource.Key);
                if (moduleArrangementDataForSettingUpdate?.StateData.ColorsAndSettingsForRasterViews != null)
                {
                    moduleArrangementDataSource.StateData.ColorsAndSettingsForRasterViews?.CopyTo(moduleArrangementDataForSettingUpdate!.StateData.ColorsAndSettingsForRasterViews!);
                }
            }
        }

        return result;
    }


    /// <summary>
    ///     檢查元件
    /// </summary>
    protected override void CheckKnittingElement()
    {
        // Check the di (also done in the UI  ->  Display message box if test fails)
        var mACheckTypeInstance = DependencyInjectionFactory.GetInstance<IMACheck>();

        // The checker reads the arrangement from this property, so it must be set before Check is
        // called.
        mACheckTypeInstance.ModuleArrangement = ModuleArrangementStateData.ModuleArrangement;

        mACheckTypeInstance.Check(true);
    }


    /// <summary>
    ///     執行應用變更當前元件命令指令
    /// </summary>
    protected override void OnApplyKeChangesCommandExecute()
    {
        var transactionManager    = DependencyInjectionFactory.GetInstance<ITransactionManager>();
        var modulesDataActiveData = transactionManager.ActiveDataContract;

        // Same switch and restore of the active contract as in CanCloseInstance, but with
        // EditAndContinue, and the Apply result is not checked.
        transactionManager.ActiveDataContract = StateData.FindModulesDataPresenter();

        var keEditorCloseApply = DependencyInjectionFactory.GetInstance<IKeEditorCloseApply>();
        keEditorCloseApply.Apply(StateData.ModuleArrangement, false, ApplyMode.EditAndContinue);

        transactionManager.ActiveDataContract = modulesDataActiveData;

        //  在這需要再次設置，因為 KeEditorCloseApply.Apply 方法會改變
        DocumentIsModifedHandler.UpdateStartupWatermark(StateData.Watermark);
        // Recomputed after the apply, because the edit-mode comparison that enables the command
        // may now come out unchanged.
        UpdateCanExecuteApplyCommand(StateData);
    }


    /// <summary>
    ///     更新可以執行應用命令的布爾值
    /// </summary>
    /// <param name="stateDataBase">狀態數據的基本</param>
    protected override void UpdateCanExecuteApplyCommand(IStateDataBase stateDataBase)
    {
        // Stays false for other state types and for stand-alone arrangements, so the command is
        // disabled for them.
        var canExecuteApplyCommand = false;
        if (stateDataBase is IModuleArrangementStateData moduleArrangementStateData)
        {
            if (moduleArrangementStateData.ModuleArrangement.IsStandAlone == false)
            {
                // Enabled only while the edit-mode copy differs from the stored arrangement; the
                // ternary just maps IsChanged to the same bool.
                canExecuteApplyCommand = moduleArrangementStateData.PatternProject.ModuleArrangementCollectionInEditMode.CompareStateInEditMode(moduleArrangementStateData.ModuleArrangement.Key)
                                                                   .IsChanged
                                             ?
                                                 true
                                             :
                                                 false;
            }
        }

        CanExecuteApplyCommand = canExecuteApplyCommand;
    }


    /// <summary>
    ///     檢視被激活
    /// </summary>
    /// <returns></returns>
    internal override void SetActiveAndCreateContent()
    {
        if (IsViewInitialized == false)
        {
            if (StateData == null)
                return;

            // Rebuilt from the edit-mode state and the options instance kept since construction.
            MaViewViewModel = new MaViewViewModel(ModuleArrangementLocalInEditModeViewModel.StateViewModel, VmfRasterViewOptionsBaseViewModel);

            IsViewInitialized = true;
            CanClose          = true;
        }
    }


    /// <summary>
    ///     檢視失效
    /// </summary>
    internal override void SetInactiveAndCleanContent()
    {
        if (IsViewInitialized)
        {
            // Layout is saved while the view still exists, before it is cleaned.
            SaveLayout();

            IsViewInitialized = false;
            CanClose          = false;

            // The view is cleaned but the property keeps its reference until the next activation
            // replaces it.
            MaViewViewModel?.Cleanup();
        }
    }


    /// <summary>
    ///     當關閉時
    /// </summary>
    /// <param name="sender">           發生者</param>
    /// <param name="e">                事件參數</param>
    private void OnOnWindowsClosing(object? sender, EventArgs e)
    {
        // 儲存當前布局
        this.DocumentWindowViewModelBaseLayoutHelper.SetLastActiveLayout();
        // Active layout first, then container layout, as in the other raster document windows.
        this.DocumentWindowViewModelBaseLayoutHelper.SetLastContainerLayout();

        // 儲存符號視圖顯示狀態
        InterProcessData.SetMaViewSymbolsControlExpanded(IsMaViewSymbolsControlExpanded);
    }
}
