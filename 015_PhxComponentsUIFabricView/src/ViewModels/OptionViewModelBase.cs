/*
 * Base for option view models that own a background editor popup and reach the application's
 * option management. The editor controller is created on first use, and its Closed event is wired
 * back so that however the popup closes, IsBackgroundEditorVisible is reset. Cleanup closes the
 * controller and detaches from it. The class also copies the selected tooltip configuration into a
 * needle data tooltip view model, and subclasses define where BackgroundColor is stored.
 */
using System;
using System.Windows.Media;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.FabricView.ViewModels.Options;
using Phx.Components.UI.RasterViews.ViewModels.ToolTips;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Components.ViewModelFactory.Option;
using Phx.Components.ViewModelFactory.Option.SymbolViewToolTip;
namespace Phx.Components.UI.FabricView.ViewModels;
public abstract class OptionViewModelBase : BindingBase, ICleanup
{
    private BackgroundEditorController backgroundEditorController;
    private bool isBackgroundEditorVisible;

    protected OptionViewModelBase()
    {
        CloseBackgroundPopupCommand = new ActionCommand(OnCloseBackgroundPopupCommandExecute);
        // Option management comes from the view model factory once per instance, and the general
        // options are taken from it and kept.
        OptionManagementViewModel = Factory.GetOptionManagementViewModel();
        GeneralOptionViewModel = OptionManagementViewModel.GeneralOptionViewModel;
    }

    public IGeneralOptionViewModel GeneralOptionViewModel { get; }
    public IOptionManagementViewModel OptionManagementViewModel { get; }

    /// <summary>
    /// Showing opens the editor for this view model and hiding closes it; the guard keeps a
    /// repeated value from opening or closing it again.
    /// </summary>
    public bool IsBackgroundEditorVisible
    {
        get => isBackgroundEditorVisible;
        set
        {
            if (IsBackgroundEditorVisible == value)
            {
                return;
            }

            isBackgroundEditorVisible = value;

            if (IsBackgroundEditorVisible)
            {
                BackgroundEditorController.Open(this);
            }
            else
            {
                BackgroundEditorController.Close();
            }

            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Created lazily on first read and subscribed to Closed once; later reads return the same
    /// instance.
    /// </summary>
    public BackgroundEditorController BackgroundEditorController
    {
        get
        {
            if (backgroundEditorController != null)
            {
                return backgroundEditorController;
            }

            backgroundEditorController = new BackgroundEditorController();
            backgroundEditorController.Closed += BackgroundEditorControllerOnClosed;

            return backgroundEditorController;
        }
    }

    public ActionCommand CloseBackgroundPopupCommand { get; }

    public abstract Color BackgroundColor { get; set; }

    #region Overrides

    public virtual void Cleanup()
    {
        // Uses the field rather than the property, so cleanup never creates a controller just to
        // close it. Close runs before the handler is removed, so a Closed event raised by it still
        // resets the visibility flag.
        if (backgroundEditorController != null)
        {
            backgroundEditorController.Close();
            backgroundEditorController.Closed -= BackgroundEditorControllerOnClosed;
        }
    }

    #endregion



    #region Common methods

    internal void SetToolTipConfiguration(NeedleDataToolTipViewModel needleDataToolTipViewModel)
    {
        // Types not listed leave the tooltip configuration unchanged.
        switch (GeneralOptionViewModel.SymbolViewToolTipOptionViewModel.CurrentConfigurationType)
        {
            case ToolTipConfigurationType.Comma:
                var toolTipConfigurationCommaViewModel = GeneralOptionViewModel.SymbolViewToolTipOptionViewModel.CommaConfigurationViewModel;
                needleDataToolTipViewModel.UpdateToolTipConfigurationViewModel(toolTipConfigurationCommaViewModel);
                break;
            case ToolTipConfigurationType.Dot:
                var toolTipConfigurationDotViewModel = GeneralOptionViewModel.SymbolViewToolTipOptionViewModel.DotConfigurationViewModel;
                needleDataToolTipViewModel.UpdateToolTipConfigurationViewModel(toolTipConfigurationDotViewModel);
                break;
            case ToolTipConfigurationType.Minus:
                var toolTipConfigurationMinusViewModel = GeneralOptionViewModel.SymbolViewToolTipOptionViewModel.MinusConfigurationViewModel;
                needleDataToolTipViewModel.UpdateToolTipConfigurationViewModel(toolTipConfigurationMinusViewModel);
                break;
        }
    }
    #endregion

    #region Commands

    private void OnCloseBackgroundPopupCommandExecute()
    {
        IsBackgroundEditorVisible = false;
    }

    #endregion

    #region EventHandlers

    private void BackgroundEditorControllerOnClosed(object sender, EventArgs e)
    {
        // Keeps the flag in step when the controller itself reports closing; the setter then calls
        // Close on it once more.
        IsBackgroundEditorVisible = false;
    }

    #endregion
}
