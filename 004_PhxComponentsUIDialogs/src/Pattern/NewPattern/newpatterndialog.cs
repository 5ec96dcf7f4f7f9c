/*
 * Window for the new-pattern dialog: it creates NewPatternDialogViewModel as its DataContext and
 * forwards image-to-pattern calls to it. It restores its saved position, size and window state
 * from inter-process data on construction and saves them again when closed.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using System;
using System.Windows.Controls;

namespace Phx.Components.UI.Dialogs.Pattern.NewPattern;
/// <summary>
/// Interaction logic for NewPatternDialog.xaml
/// </summary>
public partial class NewPatternDialog : DialogBase, INewPatternDialog
{
    /// <summary>
    /// The theme and DataContext are set before InitializeComponent, so the markup is built with
    /// them in place; the saved placement is applied afterwards, then SizeToScreen and MoveIntoView
    /// run.
    /// </summary>
    public NewPatternDialog()
    {
        UI.Theme.GenericLoader.Load();

        DataContext = new NewPatternDialogViewModel();

        InitializeComponent();
        ShowInTaskbar = true;
        LoadDialogSize();
        SizeToScreen();
        WindowPositionHelper.MoveIntoView(this);
    }

    public IPatternProjectData PatternProjectData => ViewModel.TempPatternCollection.PatternProject;

    public void PrepareForImageToPattern(IPatternElementData patternElementData)
    {
        ViewModel.PrepareForImageToPattern(patternElementData);
    }

    public IPatternElementData GetPatternElementForImageToPattern()
    {
        return ViewModel.GetPatternElementForImageToPattern();
    }

    /// <summary>
    /// Returns null if DataContext is not a NewPatternDialogViewModel.
    /// </summary>
    public NewPatternDialogViewModel ViewModel => DataContext as NewPatternDialogViewModel;

    /// <summary>
    /// Saves the placement before the base close handling, pairing with LoadDialogSize in the
    /// constructor.
    /// </summary>
    protected override void OnClosed(EventArgs e)
    {
        SaveDialogSize();
        base.OnClosed(e);
    }

    private void LoadDialogSize()
    {
        var ipcData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
        var point = ipcData.GetNewPatternDialogPosition();
        this.SetPositionSizeAndWindowsState(point);
    }

    private void SaveDialogSize()
    {
        var ipcData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
        ipcData.SetNewPatternDialogPosition(this.GetPositionSizeAndWindowsState());
    }

}
