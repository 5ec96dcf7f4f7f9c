/*
 * Thin window over StitchDensityDialogViewModel. DensityHeight, DensityWidth and IsInch pass
 * straight through to the bound view model, so callers can set values before showing the dialog
 * and read them afterwards. The saved placement is applied in the constructor, corrected to fit
 * the screen, and written back to the shared store on close.
 */
using System;
using Phx.Components.Data;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;

namespace Phx.Components.UI.Dialogs.Shape.StitchDensity;

/// <summary>
/// Interaction logic for StitchDensityDialog.xaml
/// </summary>
public partial class StitchDensityDialog : DialogBase, IStitchDensityDialog
{
    public StitchDensityDialog()
    {
        InitializeComponent();
        LoadDialogSize();
        this.SizeToScreen();
        WindowPositionHelper.MoveIntoView(this);
    }

    public double DensityHeight
    {
        get { return this.ViewModel.Height; }
        set { this.ViewModel.Height = value; }
    }

    public double DensityWidth
    {
        get { return this.ViewModel.Width; }
        set { this.ViewModel.Width = value; }
    }

    public bool IsInch
    {
        get { return this.ViewModel.IsInch; }
        set { this.ViewModel.IsInch = value; }
    }

    /// <summary>
    /// Casts the base view model with as, so this yields null unless a StitchDensityDialogViewModel
    /// is bound, and the three pass-through properties rely on that binding.
    /// </summary>
    public new StitchDensityDialogViewModel ViewModel => base.ViewModel as StitchDensityDialogViewModel;

    protected override void OnClosed(EventArgs e)
    {
        this.SaveDialogSize();
        base.OnClosed(e);
    }
    
    private void LoadDialogSize()
    {
        var cache = DependencyInjectionFactory.GetInstance<IInterProcessData>();
        this.SetPositionSizeAndWindowsState(cache.GetStitchDensityDialogPosition());
    }
    
    private void SaveDialogSize()
    {
        var cache = DependencyInjectionFactory.GetInstance<IInterProcessData>();
        cache.SetStitchDensityDialogPosition(this.GetPositionSizeAndWindowsState());
    }
}
