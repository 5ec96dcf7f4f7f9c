using System;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.Dialogs.Common.ColorSelection;

namespace Phx.Components.UI.Dialogs.YarnElement.YarnTypeProperties;

/// <summary>
/// Opens at most one colour editor (the colour selection dialog, modeless) for the yarn type
/// dialog's preview colour; OK there sets the colour. Raises Closed once the editor is gone.
/// </summary>
public class PreviewColorEditorController
{
    private IColorSelectionDialog dialog;
    private YarnTypePropertiesDialogViewModel owner;

    public event EventHandler Closed;

    public void Open(YarnTypePropertiesDialogViewModel viewModel)
    {
        if (dialog != null)
        {
            return;
        }

        owner = viewModel;
        dialog = DependencyInjectionFactory.GetInstance<IColorSelectionDialog>();
        dialog.SelectedColor = viewModel.PreviewColor;
        dialog.Closed += OnDialogClosed;
        dialog.DoNonModal(viewModel.Dialog);
    }

    public void Close()
    {
        if (dialog == null)
        {
            return;
        }

        dialog.Closed -= OnDialogClosed;
        dialog.Close();
        Finish();
    }

    private void OnDialogClosed(object sender, EventArgs e)
    {
        dialog.Closed -= OnDialogClosed;
        if (dialog.ExitState == DialogExitState.OK)
        {
            owner.PreviewColor = dialog.SelectedColor;
        }
        Finish();
    }

    private void Finish()
    {
        dialog.Cleanup();
        dialog = null;
        owner = null;
        Closed?.Invoke(this, EventArgs.Empty);
    }
}
