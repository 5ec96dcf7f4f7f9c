/*
 * Holds the shared state and input handling of a fabric view: a DirectX wrapper supplied by the
 * subclass, transformation and mouse handlers that receive this view model, the native fabric
 * view, and warning flags that all write into one error message. Hotkeys are mapped to zoom,
 * rotation and scroll actions on the mouse and transformation handlers. Commands force a redraw,
 * reset the rotation, export an image through a dialog, or save the native pattern to a test file.
 * Subclasses provide the DirectX wrapper and the mouse-over, centering and option-saving logic.
 * Cleanup releases the wrapper and then the native view.
 */
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Microsoft.WindowsAPICodePack.Dialogs;
using Phx.Components.Data.PatternData.State;
using static Phx.Components.Infrastructure.ApplicationSettings;
using Phx.Components.Native;
using Phx.Components.Native.Types;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.Dialogs.Pattern.ExportSinglePatternImage;
using Phx.Components.UI.FabricView.Common.Enums;
using Phx.Components.UI.FabricView.ViewModels.Modules;
namespace Phx.Components.UI.FabricView.ViewModels;
public abstract class FabricViewViewModelBase : ViewModelBase, IHotkeyConfigurationFabricView, IHotKeyMouseOverClient
{
    /// <summary>
    /// Starts with KeIndex 0, so a first assignment whose KeIndex is also 0 is ignored by the
    /// setter below.
    /// </summary>
    private KnittingElementInformationCpp knittingElementInfo = new() { KeIndex = 0 };
    private bool isMouseOverViewArea;
    private DebugDataCpp debugData;
    private ConstantBufferCpp constantBuffer;
    private bool isPatternDropped;
    private string errorMessage;
    private bool hasPatternToManyNeedles;
    private bool hasMissingColorCombination;

    protected FabricViewViewModelBase()
    {
        // GetDirectXWrapper is called from the base constructor, before any subclass constructor
        // body runs, so an override cannot rely on fields the subclass sets in its own
        // constructor.
        DirectXWrapper = GetDirectXWrapper();
        // Both handlers are created after the wrapper is assigned and are given this view model.
        TransformationHandler = new TransformationHandler(this);
        MouseHandler = new MouseHandler(this);
        SaveToFileCommand = new ActionCommand(OnSaveToFileCommandExecute);
        ForceRenderCommand = new ActionCommand(OnForceRenderCommandExecute);
        SaveToImageCommand = new ActionCommand(OnSaveToImageCommandExecute);
        ResetRotationCommand = new ActionCommand(OnResetRotationCommandExecute);
    }

    public ActionCommand SaveToFileCommand { get; }
    public bool IsCpsDesignMode { get; set; }
    public ActionCommand ResetRotationCommand { get; }
    public ActionCommand ForceRenderCommand { get; }
    public ActionCommand SaveToImageCommand { get; }
    /// <summary>
    /// Set from outside after construction, so it may still be null; Cleanup disposes it only when
    /// it has been set.
    /// </summary>
    public IFabricViewCppBase FabricViewCpp { get; set; }
    public TransformationHandler TransformationHandler { get; }
    public DirectXWrapperBase DirectXWrapper { get; }
    /// <summary>
    /// Assigned in the constructor; the protected setter lets subclasses replace it.
    /// </summary>
    public MouseHandler MouseHandler { get; protected set; }

    public KnittingElementInformationCpp KnittingElementInfo
    {
        get { return knittingElementInfo; }
        set
        {
            // Only a change of KeIndex counts: a value with the same KeIndex but other fields
            // changed is dropped, and no notification is raised.
            if (knittingElementInfo.KeIndex != value.KeIndex)
            {
                knittingElementInfo = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public DebugDataCpp DebugData
    {
        get { return debugData; }
        set
        {
            // There is no equality check, so every assignment raises a change notification, even
            // when the same value is written again.
            debugData = value;
            OnAutoPropertyChanged();
        }
    }

    public ConstantBufferCpp ConstantBuffer
    {
        get { return constantBuffer; }
        set
        {
            // Like DebugData, this notifies on every assignment.
            constantBuffer = value;
            OnAutoPropertyChanged();
        }
    }

    public bool IsMouseOverViewArea
    {
        get { return isMouseOverViewArea; }
        set
        {
            if (IsMouseOverViewArea == value)
            {
                return;
            }

            isMouseOverViewArea = value;
            OnAutoPropertyChanged();
        }
    }

    public void ClearErrorMessage()
    {
        // Goes through the ErrorMessage setter, so bound views are notified unless the message is
        // already empty.
        ErrorMessage = string.Empty;
    }

    /// <summary>
    /// Shared by the three warning flags below; the last flag set to true wins, because each writes
    /// its own translated text over the previous one.
    /// </summary>
    public string ErrorMessage
    {
        get { return errorMessage; }
        set
        {
            if (ErrorMessage != value)
            {
                errorMessage = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsPatternDropped
    {
        get => isPatternDropped;
        set
        {
            // Unlike the other two flags, this one has no equality guard, and setting it to false
            // leaves the current error message in place.
            isPatternDropped = value;

            if (value)
            {
                ErrorMessage = Translation["FabricView_Warning_PatternDropped"].ToString();
            }

            OnAutoPropertyChanged();
        }
    }

    public bool HasPatternToManyNeedles
    {
        get => hasPatternToManyNeedles;
        set
        {
            if (value == hasPatternToManyNeedles)
            {
                return;
            }

            hasPatternToManyNeedles = value;
            // Setting it back to false keeps the warning text; only HasMissingColorCombination
            // clears the message when reset.
            if (value)
            {
                ErrorMessage = Translation["FabricView_Warning_PatternToManyNeedles"].ToString();
            }

            OnPropertyChanged(() => HasPatternToManyNeedles);
        }
    }

    public bool HasMissingColorCombination
    {
        get => hasMissingColorCombination;
        set
        {
            if (value == hasMissingColorCombination)
            {
                return;
            }

            hasMissingColorCombination = value;
            if (value)
            {
                ErrorMessage = Translation["FabricView_Warning_MissingColorCombination"].ToString();
            }
            else
            {
                // Clearing empties the shared message even when another flag wrote it, so an
                // active dropped-pattern or needle warning is erased as well.
                ClearErrorMessage();
            }

            OnPropertyChanged(() => HasMissingColorCombination);
        }
    }

    #region Abstract methods

    /// <summary>
    /// Called from the base constructor, before any subclass constructor body runs.
    /// </summary>
    protected abstract DirectXWrapperBase GetDirectXWrapper();

    public abstract bool GetMouseOverStatePosition(out int columnIndex, out uint rowId);

    public abstract void CenterView(uint rowId, int columnIndex);

    public abstract void SyncMousePosition(int columnIndex, uint rowId);

    public abstract void SaveOptions();

    internal abstract void UpdateMouseOverState();

    #endregion

    #region Overrides

    [SuppressMessage("VisionBase - Best Practice", "VisionBase0003:Use finalizerless IDisposable implementation (Both suppress statements have to be removed)", Justification = "<Pending>")]
    [SuppressMessage("VisionBase - Best Practice", "VisionBase0019:Type IDisposable has mismatched Dispose calls", Justification = "<Pending>")]
    public override void Cleanup()
    {
        // The DirectX wrapper is cleaned up before the native fabric view is disposed.
        // FabricViewCpp is not disposed when it was never resolved.
        DirectXWrapper.Cleanup();
        FabricViewCpp?.Dispose();
        base.Cleanup();
    }

    /// <summary>
    /// Empty hook for subclasses; this base does nothing when DirectX has started.
    /// </summary>
    public virtual void DirectXIsStarted()
    {
    }

    /// <summary>
    /// Asks the hotkey configuration which action the key maps to for this view. Cases that end in
    /// return true are handled here alone; cases that end in break run their action and then also
    /// return the base handler's result; keys with no matching case go to the base handler only.
    /// </summary>
    public override bool HandleHotKey(KeyEventArgs e)
    {
        switch (HotkeyConfiguration.GetHotKeyAction(this, e))
        {
            case HotkeyActions.ZoomInByWheel:
                // The sign of the step picks the direction: 1 zooms in, -1 zooms out.
                MouseHandler.ZoomByWheel(1);
                return true;

            case HotkeyActions.ZoomOutByWheel:
                MouseHandler.ZoomByWheel(-1);
                return true;

            case HotkeyActions.RotateFront:
                // The RotateFront action rotates to RotationState.Front, as the reset command below
                // does.
                TransformationHandler.RotateToRotationState(RotationState.Front);
                break;

            case HotkeyActions.ToggleZoom:
                TransformationHandler.ToggleZoom();
                return true;

            case HotkeyActions.JumpToEnd:
                // Jumps write the scroll range bounds directly: end and right take the maximum,
                // begin and left take the minimum.
                TransformationHandler.ScrollValueY = TransformationHandler.MaxScrollRangeY;
                break;

            case HotkeyActions.JumpToBegin:
                TransformationHandler.ScrollValueY = TransformationHandler.MinScrollRangeY;
                break;

            case HotkeyActions.JumpToLeft:
                TransformationHandler.ScrollValueX = TransformationHandler.MinScrollRangeX;
                break;

            case HotkeyActions.JumpToRight:
                TransformationHandler.ScrollValueX = TransformationHandler.MaxScrollRangeX;
                break;

            case HotkeyActions.SmallScrollLeft:
                TransformationHandler.SmallScrollToDirection(Direction.Left);
                return true;

            case HotkeyActions.SmallScrollDown:
                TransformationHandler.SmallScrollToDirection(Direction.Down);
                return true;

            case HotkeyActions.SmallScrollRight:
                TransformationHandler.SmallScrollToDirection(Direction.Right);
                return true;

            case HotkeyActions.SmallScrollUp:
                TransformationHandler.SmallScrollToDirection(Direction.Up);
                return true;

            case HotkeyActions.LargeScrollLeft:
                TransformationHandler.LargeScrollToDirection(Direction.Left);
                break;

            case HotkeyActions.LargeScrollUp:
                TransformationHandler.LargeScrollToDirection(Direction.Up);
                break;

            case HotkeyActions.LargeScrollDown:
                TransformationHandler.LargeScrollToDirection(Direction.Down);
                break;

            case HotkeyActions.LargeScrollRight:
                TransformationHandler.LargeScrollToDirection(Direction.Right);
                break;
        }

        return base.HandleHotKey(e);
    }

    #endregion

    #region Commands

    private void OnForceRenderCommandExecute()
    {
        // Invalidates everything the wrapper draws, not just a part of it.
        DirectXWrapper.InvalidateAll();
    }

    private void OnResetRotationCommandExecute()
    {
        TransformationHandler.RotateToRotationState(RotationState.Front);
    }

    private void OnSaveToImageCommandExecute()
    {
        // A dialog instance is requested from the dependency injection factory each time the
        // command runs.
        var dialog = DependencyInjectionFactory.GetInstance<IExportSinglePatternImageDialog>();

        // Only a single-pattern view model can pass its pattern data and state data; any other
        // subclass passes nulls, so the dialog receives just the native view.
        if (this is SinglePatternFabricViewViewModel singlePatternFabricViewViewModel)
        {
            dialog.Init(FabricViewCpp, singlePatternFabricViewViewModel.SinglePatternDataViewModel, singlePatternFabricViewViewModel.StateData);
        }
        else
        {
            dialog.Init(FabricViewCpp, null, null);
        }

        // Shown modally, with the application's main window as its owner.
        dialog.DoModal(Application.Current.MainWindow);
    }
     
    private void OnSaveToFileCommandExecute()
    {
        // Saves the native pattern in the ".ga_test" development format.
        var dialog = new CommonSaveFileDialog();
        var label = "FabricView Development Format";
        dialog.Filters.Add(new CommonFileDialogFilter(label, ".ga_test"));
        dialog.DefaultExtension = ".ga_test";
        // Every "Bin\" in the application directory is removed and the test pattern path appended;
        // for an application directory X\Bin\ this gives
        // X\UnitTest\TestFabricViewNative\TestPattern\.
        dialog.DefaultDirectory = $"{Directories.ApplicationDirectory.Replace("Bin\\", string.Empty)}UnitTest\\TestFabricViewNative\\TestPattern\\";
        dialog.InitialDirectory = dialog.DefaultDirectory;
     
        // Any result other than Cancel goes on to save.
        if (dialog.ShowDialog() != CommonFileDialogResult.Cancel)
        {
            var name = dialog.FileName;
            // Path.GetFileNameWithoutExtension drops both the directory and the extension, so the
            // name equals it only when it has neither; only in that case is ".ga_test" appended.
            if (name == Path.GetFileNameWithoutExtension(name))
            {
                name += ".ga_test";
            }
     
            FabricViewCpp.SavePatternToFile(name);
        }
    }

    #endregion
}
