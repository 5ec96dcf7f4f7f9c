/*
 * Wraps a ColorSelectionViewModel as the color tab of the setup editor. The constructor picks its
 * display options by whether the editor runs inside the template editor, then hands it the project
 * data through Init, and exposes the project's color table as a fixed DataContract. Hotkeys and
 * Cleanup are passed on to the color selection, while preview key up and down events are ignored.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.UI.VmControls.Common.NewColorSelection;
using System.Windows.Input;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer
{
  public class ColorContainerViewModel : ContainerViewModelBase<SetupEditorTab>
  {
    public ColorContainerViewModel(SetupEditorViewModel setupEditorViewModel)
       : base(SetupEditorTab.Color)
    {
      SetupEditorViewModel = setupEditorViewModel;

      ColorSelectionViewModel = new ColorSelectionViewModel();
      // In the template editor all yarn carriers are shown, with no show-all checkbox, no palette
      // commands, no empty color, no tool window buttons and no global status sync.
      if (this.SetupEditorViewModel.IsUsedInTemplateEditor)
      {
        ColorSelectionViewModel.ShowYarnCarrierShowAllCheckBox = false;
        ColorSelectionViewModel.ShowAllYarnCarrier = true;
        ColorSelectionViewModel.ShowColorPaletteCommands = false;
        ColorSelectionViewModel.ShowEmptyColor = false;
        ColorSelectionViewModel.ShowEmptyColorAsText = false;
        ColorSelectionViewModel.ShowOpenMultiSystemColorToolWindow = false;
        ColorSelectionViewModel.ShowOpenPlatingColorToolWindow = false;
        ColorSelectionViewModel.IsWithGlobalStatusSynchronized = false;

        ColorSelectionViewModel.ShowYarnColor = true;
        ColorSelectionViewModel.ShowMagazineColor = true;
        ColorSelectionViewModel.ShowTechnicalColor = true;
        ColorSelectionViewModel.ShowYarnCarrierColor = true;
      }
      else
      {
        // Outside the template editor the view takes expanded infos from global settings, offers
        // empty color, the tool windows, palette commands and the show-all checkbox, and stays
        // synchronized with the global status.
        ColorSelectionViewModel.UseExpandedInfosFromGlobalSettings = true;
        ColorSelectionViewModel.ShowOpenMultiSystemColorToolWindow = true;
        ColorSelectionViewModel.ShowOpenPlatingColorToolWindow = true;
        ColorSelectionViewModel.IsWithGlobalStatusSynchronized = true;
        ColorSelectionViewModel.ShowEmptyColor = true;

        ColorSelectionViewModel.ShowYarnColor = true;
        ColorSelectionViewModel.ShowMagazineColor = true;
        ColorSelectionViewModel.ShowTechnicalColor = true;
        ColorSelectionViewModel.ShowYarnCarrierColor = true;
        ColorSelectionViewModel.ShowYarnCarrierShowAllCheckBox = true;
        ColorSelectionViewModel.ShowColorPaletteCommands = true;
      }

      // All display options above are set before Init receives the project data.
      ColorSelectionViewModel.Init(this.SetupEditorViewModel.PatternProjectDataViewModel);

      IconResource = "PatternColor16";
      // Set once here; the getter-only property keeps this color DataTable for the container's
      // lifetime.
      DataContract = this.SetupEditorViewModel.PatternProjectDataViewModel.TableColorViewModel.DataTable;
      ChangeLanguage();
    }

    public override int SortIndex => (int?)ContainerValue ?? 0;

    public ColorSelectionViewModel ColorSelectionViewModel { get; }

    public SetupEditorViewModel SetupEditorViewModel { get; }

    public override IDataContract DataContract { get; }

    public sealed override void ChangeLanguage()
    {
      Name = Translation["SetupData_ColorContainer"].ToString();
    }

    public override bool HandleHotKey(KeyEventArgs e)
    {
      return ColorSelectionViewModel.HandleHotKey(e);
    }

    /// <summary>
    /// Preview key events are not passed on; only hotkeys reach the color selection.
    /// </summary>
    public override void HandlePreviewKeyUp(KeyEventArgs e)
    {
    }

    public override void HandlePreviewKeyDown(KeyEventArgs e)
    {
    }

    public override void Cleanup()
    {
      ColorSelectionViewModel.Cleanup();
    }

    internal override void CommitTableEditBeforeClose()
    {
    }
  }
}
