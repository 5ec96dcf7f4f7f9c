/*
 * Manages two stitch texture popups, a texture manager and a color parameter editor. Each has a
 * lazily created controller, a visibility flag bound to the view and a close command. Setting a
 * flag opens or closes its controller, and each controller's Closed event resets its flag, keeping
 * the two in step. The class also creates a texture management view model for this instance and
 * keeps the parent option view model. Cleanup closes and detaches only the controllers that were
 * created.
 */
using System;
using System.Linq.Expressions;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.FabricView.ViewModels.Options;
namespace Phx.Components.UI.FabricView.ViewModels;
public class StitchTextureOptionViewModel : BindingBase, ICleanup
{
    private ColorParameterEditorController colorParameterEditorController;
    private TextureManagerController textureManagerController;
    private bool isTextureManagerVisible;
    private bool isColorParameterEditorVisible;

    public StitchTextureOptionViewModel(OptionViewModel parentViewModel)
    {
        ParentViewModel = parentViewModel;
        TextureManagementViewModel = new TextureManagementViewModel(this);
        CloseTextureManagerPopupCommand = new ActionCommand(OnCloseTextureManagerPopupCommandExecute);
        CloseColorParameterPopupCommand = new ActionCommand(OnCloseColorParameterPopupCommandExecute);
    }

    #region Commands

    public ActionCommand CloseTextureManagerPopupCommand { get; }
    public ActionCommand CloseColorParameterPopupCommand { get; }

    #endregion

    #region BindableProperties

    /// <summary>
    /// Created on first read and subscribed to Closed once; the same controller is reused
    /// afterwards.
    /// </summary>
    public TextureManagerController TextureManagerController
    {
        get
        {
            if (textureManagerController != null)
            {
                return textureManagerController;
            }

            textureManagerController = new TextureManagerController();
            textureManagerController.Closed += TextureManagerControllerOnClosed;

            return textureManagerController;
        }
    }

    /// <summary>
    /// Uses the same lazy creation as the texture manager controller.
    /// </summary>
    public ColorParameterEditorController ColorParameterEditorController
    {
        get
        {
            if (colorParameterEditorController != null)
            {
                return colorParameterEditorController;
            }
            colorParameterEditorController = new ColorParameterEditorController();
            colorParameterEditorController.Closed += ColorParameterEditorControllerOnClosed;
            return colorParameterEditorController;
        }
    }

    public TextureManagementViewModel TextureManagementViewModel { get; }
    public OptionViewModel ParentViewModel { get; }

    /// <summary>
    /// Opening passes this view model to the controller; the early return keeps a repeated value
    /// from opening or closing it again.
    /// </summary>
    public bool IsColorParameterEditorVisible
    {
        get => isColorParameterEditorVisible;
        set
        {
            if (isColorParameterEditorVisible == value)
            {
                return;
            }

            isColorParameterEditorVisible = value;

            if (IsColorParameterEditorVisible)
            {
                ColorParameterEditorController.Open(this);
            }
            else
            {
                ColorParameterEditorController.Close();
            }

            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Follows the same open and close flow as the color parameter editor flag.
    /// </summary>
    public bool IsTextureManagerVisible
    {
        get => isTextureManagerVisible;
        set
        {
            if (IsTextureManagerVisible == value)
            {
                return;
            }

            isTextureManagerVisible = value;

            if (IsTextureManagerVisible)
            {
                TextureManagerController.Open(this);
            }
            else
            {
                TextureManagerController.Close();
            }

            OnAutoPropertyChanged();
        }
    }
    #endregion

    /// <summary>
    /// Checks the fields instead of the properties, so no controller is created during cleanup.
    /// Each controller is closed before its handler is removed, so a Closed event raised then still
    /// resets its flag.
    /// </summary>
    public void Cleanup()
    {
        if (colorParameterEditorController != null)
        {
            colorParameterEditorController.Close();
            colorParameterEditorController.Closed -= ColorParameterEditorControllerOnClosed;
        }

        if (textureManagerController != null)
        {
            textureManagerController.Close();
            textureManagerController.Closed -= TextureManagerControllerOnClosed;
        }
    }

    #region Event handler

    private void TextureManagerControllerOnClosed(object sender, EventArgs e)
    {
        // Resets the flag when the controller reports closing; the setter then calls Close on the
        // controller once more.
        IsTextureManagerVisible = false;
    }

    private void ColorParameterEditorControllerOnClosed(object sender, EventArgs eventArgs)
    {
        IsColorParameterEditorVisible = false;
    }

    #endregion


    #region Command Handler

    private void OnCloseTextureManagerPopupCommandExecute()
    {
        // The close commands only clear the flags; the setters do the actual closing.
        IsTextureManagerVisible = false;
    }

    private void OnCloseColorParameterPopupCommandExecute()
    {
        IsColorParameterEditorVisible = false;
    }
    #endregion
}
