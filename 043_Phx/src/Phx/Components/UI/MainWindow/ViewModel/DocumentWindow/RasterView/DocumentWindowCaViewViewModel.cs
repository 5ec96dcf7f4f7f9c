using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Technic;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.UserControls;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.MainWindow.Resources;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView.Interfaces;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.UI.RasterViews.ViewModels.DrawingViewModels.KnittingSymbol;
using Phx.Components.UI.VmControls.KnittingElement.McJacquardSymbolModules;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

namespace Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView;

/// <summary>
///  The basic view model holding the definable data for the ca grid.
/// </summary>
public class DocumentWindowCaViewViewModel
    : DocumentWindowCaMaKeViewViewModelBase<IColorArrangementLocalViewModel>, IDocumentWindowCaViewViewModel, IDocumentWindowGrouping
{
    /// <summary>
    /// Is the SymbolsControl expanded?
    /// </summary>
    private bool isCaViewSymbolsControlExpanded;

    /// <summary>
    /// Initializes a new instance of the <see cref="DocumentWindowCaViewViewModel"/> class.
    /// </summary>
    /// <param name="mainWindowViewModel">"Main Window View Model (Mode) of the document window."</param>
    /// <param name="openRasterViewCaParameter">"Could be null, to generate view without raster specific data."</param>
    /// <param name="colorArrangementLocalInEditModeViewModel">CA object</param>
    public DocumentWindowCaViewViewModel(
        MainWindow.MainWindowViewModelBase mainWindowViewModel,
        OpenRasterViewCaParameter openRasterViewCaParameter,
        IColorArrangementLocalTemporaryViewModel colorArrangementLocalInEditModeViewModel)
        : base(
            mainWindowViewModel,
            DocumentWindowType.CaView,
            openRasterViewCaParameter.StateData,
            openRasterViewCaParameter.ColorArrangementLocalViewModel)
    {
        this.Icon16 = "CaCdSubContextRowBar16";

        this.OpenViewParameter = openRasterViewCaParameter;
        // The options may be null. The floating size is taken only when they exist.
        this.VmfRasterViewOptionsBaseViewModel = this.MainWindowViewModel.FileOptionViewModel.GetRasterViewCaViewOptionsViewModel(openRasterViewCaParameter);
        this.ColorArrangementLocalInEditModeViewModel = colorArrangementLocalInEditModeViewModel;

        this.CaViewViewModel = new CaViewViewModel(this.ColorArrangementLocalInEditModeViewModel.StateViewModel, this.VmfRasterViewOptionsBaseViewModel);

        IPatternProjectDataViewModel patternProjectDataViewModel = this.MainWindowViewModel.PatternProjectDataViewModel;

        this.McJacquardSymbolModulesViewModel = new McJacquardSymbolModulesViewModel(patternProjectDataViewModel, this.StateData);

        if (this.VmfRasterViewOptionsBaseViewModel != null)
        {
            this.InitialFloatingSize = this.VmfRasterViewOptionsBaseViewModel.InitialFloatingSize;
        }

        // command for the jacquard window  FC-830
        var showTableJacquardCommand = new ActionRibbonCommand(this.OnOpenJacquardTableCommandExecute)
        {
            LabelTranslationKey = "ShowTableJacquardRibbonCommand",
            ScreenTipDescriptionTranslationKey = "ShowTableJacquardRibbonCommandTooltip",
            ImageSourceSmallKey = "Jacquard16",
            ImageSourceLargeKey = "Jacquard32"
        };
        this.OpenJacquardTableCommand = showTableJacquardCommand;

        // The closing handler stores the layout and the symbols panel state, which the next line
        // reads back when the window is next created.
        this.OnWindowsClosing += this.OnOnWindowsClosing;

        // read from the interprocess area, if the user have changed the last time
        this.IsCaViewSymbolsControlExpanded = this.InterProcessData.GetCaViewSymbolsControlExpanded();
    }

    /// <summary>
    /// Gets a value indicating whether the icon for applying the KE changes should be shown or not.
    /// </summary>
    public bool CanShowApplyKeChangesCommand => !this.StateData.ColorArrangement.IsStandAlone;

    /// <summary>
    /// Is the SymbolsControl expanded?
    /// </summary>
    public bool IsCaViewSymbolsControlExpanded
    {
        get => this.isCaViewSymbolsControlExpanded;

        set
        {
            // Skips unchanged values so no redundant change notification is raised.
            if (value == this.isCaViewSymbolsControlExpanded)
            {
                return;
            }

            this.isCaViewSymbolsControlExpanded = value;

            this.OnPropertyChanged(nameof(this.IsCaViewSymbolsControlExpanded));
        }
    }

    /// <summary>
    /// Gets the GUI acceptable View Model of KnittingElementStateViewModel
    /// </summary>
    public IColorArrangementLocalViewModel ColorArrangementLocalViewModel => this.KnittingActionViewModelBase;

    /// <summary>
    /// Gets or sets the grid view
    /// </summary>
    public CaViewViewModel CaViewViewModel
    {
        get => this.DrawingViewViewModelBase as CaViewViewModel;

        set
        {
            this.DrawingViewViewModelBase = value;
            // Setting the grid also rebuilds the symbols view model. Assign through this property,
            // not through DrawingViewViewModelBase directly.
            this.InitKnittingElementSymbolsViewModel();
        }
    }

    /// <summary>
    /// Gets the command for opening the jacquard immediately  FC-830
    /// </summary>
    public ActionRibbonCommand OpenJacquardTableCommand { get; }

    /// <summary>
    /// Gets the ColorArrangeElement of state-data.
    /// </summary>
    private IColorArrangementStateData ColorArrangementStateData => (IColorArrangementStateData)this.StateData;

    /// <summary>
    /// Gets the View Model of McJacquardSymbols
    /// </summary>
    public McJacquardSymbolModulesViewModel McJacquardSymbolModulesViewModel { get; private set; }

    /// <summary>
    /// Gets the View Model for raster view options
    /// </summary>
    public IVmfCaViewOptionsViewModel VmfRasterViewOptionsBaseViewModel { get; }

    /// <summary>
    /// Gets the parameter the view was opened with.
    /// </summary>
    public OpenRasterViewCaParameter OpenViewParameter { get; }

    /// <summary>
    /// Gets the state data of the color arrangement
    /// </summary>
    public IColorArrangementStateData StateData => base.StateData as IColorArrangementStateData;

    /// <summary>
    /// Gets the CA which is view process state and manipulated for version change.
    /// </summary>
    public IColorArrangementLocalTemporaryViewModel ColorArrangementLocalInEditModeViewModel { get; }

    /// <summary>
    /// Searches for a segment in a ca. 
    /// If found the segment get "in selection".
    /// If not found an error message will be shown.
    /// </summary>
    /// <param name="colorKey"> key of the color used in the segment.</param>
    /// <param name="insideShapeSpanIndex">count number for the segments of the color that belong to the examined shape.</param>
    public void SelectColorSegment(Key16 colorKey, int insideShapeSpanIndex)
    {
        Position<int> firstNeedlePosOfColorSegment = this.GetNeedlePosOfColorSegment(colorKey, insideShapeSpanIndex);
        // Empty means no shape or no matching colour was found. A message is shown instead of a
        // selection.
        if (firstNeedlePosOfColorSegment == Position<int>.Empty)
        {
            // Color segment was not found. Search for a jacquard symbol.
            if (ColorTableKeyExtension.GetTableColorType(colorKey) == TableColorTypes.JacquardColor)
            {
                // The jacquard message is used only when the key is a jacquard colour and still
                // has a table entry. Otherwise the plain colour message is shown.
                ITableItemRefJacquard tableItemRefJacquard = this.StateData.PatternProject.TableJacquard.FirstOrDefault(d => d.ColorTableColorKey.Key == colorKey.Key);
                // Color segment belong to a jacquard symbol and was not found.
                if (tableItemRefJacquard != null)
                {
                    // The shown segment number is one-based, so index 0 appears as "1.".
                    string translatedText = string.Format(this.Translation[nameof(Resources.Resource.MainWindow_OpenCa_NoMatchingColorSegmentForJacquard)].ToString(), tableItemRefJacquard.MainIndex, $"{insideShapeSpanIndex + 1}.");
                    this.SetErrorMessage(translatedText);
                    return;
                }
            }

            // No color segment found. Color Segment is not in the table. The color segment is deleted.
            string translatedTextColor = string.Format(this.Translation[nameof(Resources.Resource.MainWindow_OpenCa_NoMatchingColorSegmentForColor)].ToString(), colorKey.Key, $"{insideShapeSpanIndex + 1}.");
            this.SetErrorMessage(translatedTextColor);
        }
        else
        {
            // Position exists.
            if (firstNeedlePosOfColorSegment.X >= 0)
            {
                // Clears a message left from an earlier failed search before selecting.
                this.SetErrorMessage(string.Empty);

                // Color segment found. Select it.
                DependencyInjectionFactory.GetInstance<IStateSelection>().SelectSegmentOfPosition(this.NeedleExecutionAreaFilter, firstNeedlePosOfColorSegment, true, this.TransactionGroupId);
            }
        }
    }

    /// <summary>
    /// Cleanup CaRasterView
    /// </summary>
    public override void Cleanup()
    {
        // Unsubscribes before base cleanup so the closing handler cannot run on a cleaned-up
        // instance.
        this.OnWindowsClosing -= this.OnOnWindowsClosing;

        base.Cleanup();

        this.McJacquardSymbolModulesViewModel?.Cleanup();
        // Cleared so later cleanup calls skip it through the null check.
        this.McJacquardSymbolModulesViewModel = null;
    }

    /// <summary>
    /// Called on activation of document.
    /// </summary>
    public override void OnActivated()
    {
        IColorArrangementViewModelBase colorArrangementViewModelBase = this.ColorArrangementLocalInEditModeViewModel;

        // Marks this colour arrangement active in the status. OnClosed marks it inactive again.
        this.MainWindowViewModel.PatternProjectDataViewModel.StatusViewModel.SetColorArrangeElementActive(colorArrangementViewModelBase.ColorArrangementData);

        // Centering and segment selection run only on the first activation. Later activations only
        // update the active-state status.
        if (!this.IsInitialActivation)
        {
            this.IsInitialActivation = true;

            if (this.OpenViewParameter.Offset != null)
            {
                // The offset is truncated to whole needles and rows. For example, 12.7 becomes 12.
                Position<int> posOfCenterNeedle = new Position<int>((int)this.OpenViewParameter.Offset.Value.X, (int)this.OpenViewParameter.Offset.Value.Y);
                this.CenterView(posOfCenterNeedle);
                this.ShowNeedlePositionReferenceMark(posOfCenterNeedle);
            }

            // FC-3015
            if (this.OpenViewParameter.ColorKey != null)
            {
                Key16 colorKey = this.OpenViewParameter.ColorKey.Value;
                int insideShapeSpanIndex = this.OpenViewParameter.InsideShapeSpanIndex;

                this.SelectColorSegment(colorKey, insideShapeSpanIndex);
            }
        }

        base.OnActivated();
    }

    /// <summary>
    /// Called on closed
    /// </summary>
    public override void OnClosed()
    {
        IColorArrangementViewModelBase colorArrangementViewModelBase = this.ColorArrangementLocalInEditModeViewModel;

        this.MainWindowViewModel.PatternProjectDataViewModel.StatusViewModel.SetColorArrangeElementInactive(colorArrangementViewModelBase.ColorArrangementData);

        base.OnClosed();
    }

    /// <summary>
    /// Check if a close is allowed.
    /// </summary>
    /// <returns> true: Can close the document
    ///           false: Do not close the document </returns>
    protected override bool CanCloseInstance()
    {
        // Embroidery main windows close at once, without applying edits or copying raster
        // settings.
        if (false) // other version: this.MainWindowViewModel.MainWindowType == MainWindowType.EmbroideryData (no such window here)
        {
            return true;
        }

        bool answer = true;

        IColorArrangementData colorArrangementData = this.ColorArrangementStateData.ColorArrangement;

        bool isChangeAccepted = false;

        // Edits are applied only when the edit-mode state differs from the stored colour
        // arrangement.
        if (colorArrangementData.PatternProject.ColorArrangementCollectionInEditMode.CompareStateInEditMode(colorArrangementData.Key).IsChanged)
        {
            // Set the State Presenter of the Data Contract for Undo to ModuleRepository
            var transactionManager = DependencyInjectionFactory.GetInstance<ITransactionManager>();
            IDataContract before = transactionManager.ActiveDataContract;
            // The active data contract is switched so the apply is recorded for undo against the
            // modules presenter, as the apply button does. It is restored afterwards whatever the
            // apply result.
            transactionManager.ActiveDataContract = this.StateData.FindModulesDataPresenter();

            // Apply changes from state to ColorArrange
            if (!DependencyInjectionFactory.GetInstance<IKeEditorCloseApply>().Apply(colorArrangementData, false, ApplyMode.CloseAndApply))
            {
                // A failed apply keeps the document open.
                answer = false;
            }
            else
            {
                isChangeAccepted = true;
            }

            transactionManager.ActiveDataContract = before;
        }
        else
        {
            // remove ColorArrangeElement from EditMode
            colorArrangementData.PatternProject.ColorArrangementCollectionInEditMode.RemoveColorArrangement(colorArrangementData.Key);

            // FC-1755, FC-4007
            // If no changes where made after opening of the CA document,
            // the same settings in the original CA will be overwritten with the same values.
            // Only local settings have to be set - so UDMs will not be changed by that.
        }

        #region FC-1752

        // Runs when nothing was applied, either because there were no changes or because the apply
        // failed. The raster view colours and settings are still carried to the stored colour
        // arrangement, so view settings survive the close.
        if (!isChangeAccepted)
        {
            IColorArrangementData originalCaData = colorArrangementData.PatternProject.ColorArrangementCollection.GetColorArrangement(colorArrangementData.Key);

            // No copy happens if the stored colour arrangement or its settings object is missing.
            if (originalCaData?.StateData.ColorsAndSettingsForRasterViews != null)
            {
                colorArrangementData.StateData.ColorsAndSettingsForRasterViews?.CopyTo(originalCaData.StateData.ColorsAndSettingsForRasterViews);
            }
        }

        #endregion

        return answer;
    }

    /// <summary>
    /// Checks the color arrangement.
    /// </summary>
    protected override void CheckKnittingElement()
    {
        ICACheck aCheck = DependencyInjectionFactory.GetInstance<ICACheck>();
        aCheck.ColorArrangement = this.ColorArrangementStateData.ColorArrangement;

        aCheck.Check(true);
    }

    /// <summary>
    /// Executes the command to apply ColorArrangement KE changes from the state-data once
    /// </summary>
    protected override void OnApplyKeChangesCommandExecute()
    {
        var transactionManager = DependencyInjectionFactory.GetInstance<ITransactionManager>();
        IDataContract before = transactionManager.ActiveDataContract;
        // For the apply button the modules presenter is made active, as on close. The previous
        // contract is restored afterwards.
        transactionManager.ActiveDataContract = this.StateData.FindModulesDataPresenter();

        DependencyInjectionFactory.GetInstance<IKeEditorCloseApply>().Apply(this.StateData.ColorArrangement, false, ApplyMode.EditAndContinue);

        transactionManager.ActiveDataContract = before;
        // Resets the startup watermark so the applied state counts as unmodified from now on.
        this.DocumentIsModifedHandler.UpdateStartupWatermark(this.StateData.Watermark);

        // After a successful apply the states match again, so the apply command is normally
        // disabled here.
        this.UpdateCanExecuteApplyCommand(this.StateData);
    }

    /// <summary>
    /// Check the ApplyChanges Command can be executed.
    /// </summary>
    /// <param name="stateDataBase">The state data to determine, if the Style Apply Command can be executed.</param>
    protected override void UpdateCanExecuteApplyCommand(IStateDataBase stateDataBase)
    {
        bool canExecuteApplyCommand = false;
        if (stateDataBase is IColorArrangementStateData stateData)
        {
            // A stand-alone colour arrangement never enables the apply command. This matches
            // CanShowApplyKeChangesCommand.
            if (!stateData.ColorArrangement.IsStandAlone)
            {
                canExecuteApplyCommand = stateData.PatternProject.ColorArrangementCollectionInEditMode.CompareStateInEditMode(stateData.ColorArrangement.Key).IsChanged;
            }
        }

        this.CanExecuteApplyCommand = canExecuteApplyCommand;
    }

    /// <summary>
    /// Set the document window as active. Init the InitialDrawing and VMs created in Constructor
    /// </summary>
    internal override void SetActiveAndCreateContent()
    {
        if (!this.IsViewInitialized)
        {
            // The grid is rebuilt on every reactivation, because SetInactiveAndCleanContent cleans
            // up the previous one.
            this.CaViewViewModel = new CaViewViewModel(this.ColorArrangementLocalInEditModeViewModel.StateViewModel, this.VmfRasterViewOptionsBaseViewModel);

            this.IsViewInitialized = true;
            // A window only allows closing while its content exists.
            this.CanClose = true;
        }
    }

    /// <summary>
    /// Set the document window as inactive. Save the layout and clean up content and free memory
    /// </summary>
    internal override void SetInactiveAndCleanContent()
    {
        if (this.IsViewInitialized)
        {
            // The layout is saved before the content is cleaned up, while the view still holds it.
            this.SaveLayout();

            this.IsViewInitialized = false;
            this.CanClose = false;

            this.CaViewViewModel?.Cleanup();
        }
    }

    /// <summary>
    /// Get the position of the first needle of color segment in the selected shape.
    /// </summary>
    /// <param name="colorKey"> key of the color used in the segment.</param>
    /// <param name="insideShapeSpanIndex">count number of the segment of the color in the selected shape.</param>
    /// <returns>position of needle: x = column = needle; y = row.</returns>
    private Position<int> GetNeedlePosOfColorSegment(Key16 colorKey, int insideShapeSpanIndex)
    {
        IRowData searchRowData = this.StateData.Rows.FirstOrDefault(rowData => rowData.IsSearchRow());
        IRowData repeatRowData = this.StateData.Rows.FirstOrDefault(rowData => rowData.IsRepeatRow());

        // A missing search row, a missing repeat row or a negative index all mean "not found". The
        // caller then shows the missing-segment message.
        if ((searchRowData == null) || (repeatRowData == null) || (insideShapeSpanIndex < 0))
        {
            return Position<int>.Empty;
        }

        ICASegments segments = DependencyInjectionFactory.GetInstance<ICASegments>();
        segments.Init(this.StateData.ColorArrangement);
        segments.GetCompleteColorColumnInfos();
        bool[] referenceColumnInfos = segments.GetCompleteReferenceColumnInfos();
        int[] shapeColumnIndexes = segments.GetShapeColumnIndexes();
        // Shape column indexes come as start/end pairs. An odd count cannot be paired, so no
        // segment position is reported.
        if (shapeColumnIndexes.Length % 2 != 0)
        {
            return Position<int>.Empty;
        }

        var shapeSpans = new List<PhxSpan<int>>();
        // Control symbols are read from the repeat row and front colours from the search row. Both
        // rows must exist, which the check above guarantees.
        repeatRowData.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out var symbolIds);
        searchRowData.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out var colorFrontIndexes);

        for (int i = 0; i < shapeColumnIndexes.Length - 1; i += 2)
        {
            SymbolId startControlSymbol = symbolIds[shapeColumnIndexes[i]];
            SymbolId endControlSymbol = symbolIds[shapeColumnIndexes[i + 1]];
            // A start/end pair counts as a shape only for these control symbol combinations. Other
            // pairs are skipped, so insideShapeSpanIndex counts only the accepted shapes.
            if ((startControlSymbol == SymbolId.LeftOpen) || (startControlSymbol == SymbolId.LeftClosed && endControlSymbol == SymbolId.RightOpen) || (endControlSymbol == SymbolId.RightClosed))
            {
                int startIndex = shapeColumnIndexes[i];
                int endIndex = shapeColumnIndexes[i + 1];
                // Both ends are inclusive. For example, start 4 and end 9 give a span with Start 4
                // and Count 6.
                shapeSpans.Add(new PhxSpan<int>(startIndex, endIndex - startIndex + 1));
            }
        }

        // insideShapeSpanIndex is zero-based. With 3 accepted shapes, index 3 or higher yields
        // Empty.
        if (shapeSpans.Count <= insideShapeSpanIndex)
        {
            return Position<int>.Empty;
        }

        var shapeSpanIndex = shapeSpans[insideShapeSpanIndex].Start;
        // This is the inclusive last column of the shape. For Start 4 and Count 6 it is 9.
        var shapeSpanEndIndex = shapeSpans[insideShapeSpanIndex].Start + shapeSpans[insideShapeSpanIndex].Count - 1;

        Position<int> posOfNeedle = Position<int>.Empty;
        // -1 = color segment not found
        int posOfKeyColorSegment = -1;
        for (int needleIndexInShape = shapeSpanIndex; needleIndexInShape < shapeSpanEndIndex; needleIndexInShape++)
        {
            // A reference column marks where a colour segment begins. The latest one is remembered
            // so that a colour match reports the segment's reference column, not the matching
            // needle itself.
            if (referenceColumnInfos[needleIndexInShape])
            {
                posOfKeyColorSegment = needleIndexInShape;
                continue;
            }

            // Compare the color segments of the shape's search row and of the selected color segment.
            if (colorFrontIndexes[needleIndexInShape].Key == colorKey.Key)
            {
                // Color found in the search row of the shape.
                posOfNeedle.X = posOfKeyColorSegment;
                break;
            }
        }

        // return position value
        return posOfNeedle;
    }

    /// <summary>
    /// Method for the windows-closing event listener to save the current windows layout
    /// </summary>
    private void OnOnWindowsClosing(object sender, EventArgs e)
    {
        this.DocumentWindowViewModelBaseLayoutHelper.SetLastActiveLayout();
        this.DocumentWindowViewModelBaseLayoutHelper.SetLastContainerLayout();

        // Saved so the next CA window opens with the same expanded state.
        this.InterProcessData.SetCaViewSymbolsControlExpanded(this.IsCaViewSymbolsControlExpanded);
    }

    /// <summary>
    /// Opens the jacquard table tool window.
    /// </summary>
    private void OnOpenJacquardTableCommandExecute()
    {
        // FC-4790
        if (this.MainWindowViewModel.ToolWindowJacquardViewModel == null)
        {
            PhxMessageBox.Show("Siehe PHX-31279");
            return;
        }

        this.MainWindowViewModel.ToolWindowJacquardViewModel.Show();
    }
}
