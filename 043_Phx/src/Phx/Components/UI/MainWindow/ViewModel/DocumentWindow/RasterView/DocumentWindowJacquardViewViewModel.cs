/*
 * Runs a document window that edits a jacquard pattern element in a raster view. The constructor
 * gets the view options from the file option view model and keeps them in a backup field. It
 * builds the drawing view from the element's state. The same backup is reused whenever
 * deactivation has torn the view down and activation builds it again. Activation and closing mark
 * the element active or inactive in the project status, and Cleanup releases the temporary element
 * through the pattern element collection. On window closing, the layout is saved and the file on
 * disk is imported again and compared with the current state, with a prompt to export when they
 * differ.
 */
using System;
using System.Windows;
using JetBrains.Annotations;
using Phx.Components.Business.Importers;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.KnittingElements.EditableCopy;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;

namespace Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView;

/// <summary>
///     mc圖案編輯畫面的視圖ViewModel方法
/// </summary>
public class DocumentWindowJacquardViewViewModel : DocumentWindowKnittingActionItemViewViewModelBase<IPatternElementMcJacquardLocalViewModel>,
                                                   IDocumentWindowJacquardViewViewModel
{
    /// <summary>
    ///     視圖選項(備份)
    /// </summary>
    private readonly IVmfJacquardViewOptionsViewModel viewOptionBackup;


    /// <summary>
    ///     構造
    /// </summary>
    /// <param name="mainWindowViewModel">主畫面</param>
    /// <param name="openRasterViewSinglePatternParameter">開啟的參數</param>
    /// <param name="patternElementMcJacquardUnmanagedViewModel">圖元</param>
    public DocumentWindowJacquardViewViewModel(MainWindowViewModelBase                     mainWindowViewModel,
                                               OpenRasterViewJacquardParameter            openRasterViewSinglePatternParameter,
                                               IPatternElementMcJacquardLocalTemporaryViewModel patternElementMcJacquardUnmanagedViewModel)
        : base(mainWindowViewModel, DocumentWindowType.JacquardView, openRasterViewSinglePatternParameter.StateData, patternElementMcJacquardUnmanagedViewModel)
    {
        #region 構造前處理

        Icon16 = "McJacquardPattern16";

        #endregion

        #region STN設置

        OpenViewParameter = openRasterViewSinglePatternParameter;

        // Options are resolved from the open parameter. They are kept in the readonly field so
        // that SetActiveAndCreateContent can rebuild the view with the same options after
        // SetInactiveAndCleanContent has cleaned the previous one.
        var viewOption = MainWindowViewModel.FileOptionViewModel.GetRasterViewJacquardOptionViewModel(openRasterViewSinglePatternParameter);
        viewOptionBackup     = viewOption;


        PatternElementMcJacquardUnmanagedViewModel = patternElementMcJacquardUnmanagedViewModel;
        // Assigning through the property stores the view in the base drawing view and then
        // rebuilds the knitting element symbols, so the symbols follow whichever view is current.
        JacquardViewViewModel                      = new JacquardViewViewModel(PatternElementMcJacquardUnmanagedViewModel.StateViewModel, viewOptionBackup);

        #endregion

        #region 構造後處理

        InitialFloatingSize = viewOption.InitialFloatingSize;
        // Cleanup removes this same handler, so the subscription and unsubscription must stay
        // paired.
        OnWindowsClosing    += OnOnWindowsClosing;

        #endregion
    }

    /// <summary>
    ///     梭織視圖
    /// </summary>    
    [CanBeNull]
    public JacquardViewViewModel? JacquardViewViewModel
    {
        // Yields null when the base holds no drawing view or a drawing view of another type.
        get => DrawingViewViewModelBase as JacquardViewViewModel;
        set
        {
            DrawingViewViewModelBase = value;
            // Symbols are rebuilt on every assignment, including the null-safe rebuilds done on
            // reactivation.
            InitKnittingElementSymbolsViewModel();
        }
    }

    /// <summary>
    ///     狀態數據
    /// </summary>
    public IPatternElementStateData StateData => (IPatternElementStateData)base.StateData;

    /// <summary>
    ///     選項
    /// </summary>
    public IVmfJacquardViewOptionsViewModel VmfRasterViewOptionsBaseViewModel => JacquardViewViewModel?.VmfRasterViewOptionsBaseViewModel;


    /// <summary>
    ///     開啟視圖的參數
    /// </summary>
    public OpenRasterViewJacquardParameter OpenViewParameter
    {
        // The cast succeeds only while the base holds an OpenRasterViewJacquardParameter, which is
        // the only type this class stores through the setter.
        get => (OpenRasterViewJacquardParameter)base.OpenViewParameter;
        protected set => base.OpenViewParameter = value;
    }


    /// <summary>
    ///     PatternElementViewModel
    /// </summary>
    public IPatternElementMcJacquardLocalTemporaryViewModel PatternElementMcJacquardUnmanagedViewModel { get; }


    /// <summary>
    ///     清理
    /// </summary>
    public override void Cleanup()
    {
        OnWindowsClosing -= OnOnWindowsClosing;

        // The temporary element is handed back to the collection before the base cleanup runs.
        MainWindowViewModel.PatternProjectDataViewModel.PatternElementCollectionViewModel.CleanupUnmanagedPatternElementViewModel(PatternElementMcJacquardUnmanagedViewModel);

        base.Cleanup();
    }


    /// <summary>
    ///     視圖被激活
    /// </summary>
    public override void OnActivated()
    {
        // 這個必須第一行，不然PatternElement被OnClosed時，會被個做remove

        if (StateData != null)
            MainWindowViewModel.PatternProjectDataViewModel.StatusViewModel.SetPatternElementActive(PatternElementMcJacquardUnmanagedViewModel.McJacquardPatternElementData);


        // Base activation runs only after the element has been marked active.
        base.OnActivated();
    }


    /// <summary>
    ///     檢視關閉
    /// </summary>
    public override void OnClosed()
    {
        // The element is marked inactive before the base closing logic runs.
        MainWindowViewModel.PatternProjectDataViewModel.StatusViewModel.SetPatternElementInactive(PatternElementMcJacquardUnmanagedViewModel.McJacquardPatternElementData);

        base.OnClosed();
    }


    /// <summary>
    ///     判斷是否需要詢問關閉
    /// </summary>
    /// <returns></returns>
    protected override bool CanCloseInstance()
    {
        // No confirmation is asked here; the unsaved-changes question is asked in the
        // window-closing handler instead.
        return true;
    }


    /// <summary>
    ///     檢視被激活
    /// </summary>
    /// <returns></returns>
    internal override void SetActiveAndCreateContent()
    {
        // Builds content only once per activation cycle; with null StateData nothing is built and
        // both flags stay false.
        if (IsViewInitialized == false)
        {
            if (StateData == null)
                return;


            // The rebuild takes its state from KnittingActionViewModelBase, and the
            // null-conditional passes null when that is unset, whereas the constructor used the
            // temporary element's state view model.
            JacquardViewViewModel = new JacquardViewViewModel(KnittingActionViewModelBase?.StateViewModel, viewOptionBackup);

            IsViewInitialized = true;
            // CanClose is true only while the content exists.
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
            // Layout is saved while the view still exists, before the flags are reset and the view
            // is cleaned.
            SaveLayout();

            IsViewInitialized = false;
            CanClose          = false;

            // The view is cleaned but the property keeps its reference until the next activation
            // replaces it.
            JacquardViewViewModel?.Cleanup();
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
        // Active layout is stored first, then the container layout.
        this.DocumentWindowViewModelBaseLayoutHelper.SetLastContainerLayout();

        // 判斷原檔內容是否相同    
        var mcJacImportExport = DependencyInjectionFactory.GetInstance<IMcJacImportExport>();
        // Re-reads the file at the element's metadata path and compares its state with the
        // in-memory state; the user is asked only when IsChanged is true.
        if (mcJacImportExport.ImportMcJacToPatternElement(StateData.PatternElement.MetaData.FilePath).StateData.CompareTo(StateData).IsChanged)
        {
            var message = Translation["MainWindow_PhxMessageBox_TextDoYouWantToSaveChanges"].ToString();
            var caption = Translation["MainWindow_PhxMessageBox_CaptionSaveChanges"].ToString();
            // Yes/No only, so the window closes whichever answer is given; No simply leaves the
            // file as it was.
            var result  = PhxMessageBox.Show(message, caption, MessageBoxButton.YesNo);

            if (result == MessageBoxResult.Yes)
            {
                // Writes the current state back to the same path it was compared against.
                mcJacImportExport.ExportMcJac(StateData, StateData.PatternElement.MetaData.FilePath, false);
                // Flags the knit program of the pattern that uses the file as modified so it is known
                // to need regeneration (a file opened on its own has no such pattern).
                OpenViewParameter.SourceSinglePatternData?.KnitProgram.IsKnitProgramModified = true;
            }
        }
    }
}
