/*
 * Tool-window content that hosts one ColorSelectionViewModel set up for pattern projects. It
 * forwards language changes, cleanup and hot keys to that child before doing its own base
 * handling. The constructor switches on the empty, yarn, magazine, technical and yarn carrier
 * color sections and the palette commands. It also switches on the multi-system and plating
 * tool-window shortcuts, expanded infos from global settings, and global status synchronization.
 */
using System.Windows.Input;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.NewColorSelection;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.VmControls.Common.ColorSelection.Pattern;

[HelpTopic(HelpTopicId.Pattern_ColorPaletteProvider)]
public class PatternColorControlViewModel : ToolWindowContentViewModelBase
{
    #region Constructors

    public PatternColorControlViewModel(IPatternProjectDataViewModel tablePresenterViewModel)
    {
        IsCpsDesignMode = false;

        ColorSelectionViewModel = new ColorSelectionViewModel
        {
            #region general properties

            UseExpandedInfosFromGlobalSettings = true,

            ShowOpenMultiSystemColorToolWindow = true,
            ShowOpenPlatingColorToolWindow = true,

            IsWithGlobalStatusSynchronized = true,
            
            ShowEmptyColor = true,
            ShowYarnColor = true,
            ShowMagazineColor = true,
            ShowTechnicalColor = true,
            ShowYarnCarrierColor = true,
            ShowYarnCarrierShowAllCheckBox = true,

            ShowColorPaletteCommands = true,
 
            #endregion
        };

        if (false) // other version: tablePresenterViewModel.ProjectKind is PatternProjectKind.ProCot (no such kind here)
        {
            IsCpsDesignMode = true;

            ColorSelectionViewModel.ShowOpenMultiSystemColorToolWindow = false;
            ColorSelectionViewModel.ShowTechnicalColor = false;
            ColorSelectionViewModel.ShowMagazineColor = false;
            ColorSelectionViewModel.ShowYarnCarrierColor = false;
            ColorSelectionViewModel.CanCreateSubColors = false;
            ColorSelectionViewModel.CanSelectSubColors = false;
            ColorSelectionViewModel.ShowOpenMultiSystemColorToolWindow = false;
            ColorSelectionViewModel.ShowOpenPlatingColorToolWindow = false;
        }

        // Init is called last, once every option flag has its final value, and receives the
        // project's data view model.
        ColorSelectionViewModel.Init(tablePresenterViewModel);
    }

    #endregion Constructors

    #region Properties

    public bool IsCpsDesignMode { get; }

    #endregion Properties

    #region Methods

    public override void OnLanguageChanged()
    {
        // The child updates its texts before the base class handles the language change.
        ColorSelectionViewModel.ChangeLanguage();

        base.OnLanguageChanged();
    }

    #region Properties

    public ColorSelectionViewModel ColorSelectionViewModel { get; }

    #endregion Properties

    public override void Cleanup()
    {
        // The child is released before the base cleanup runs.
        ColorSelectionViewModel.Cleanup();
        base.Cleanup();
    }

    public override bool HandleHotKey(KeyEventArgs e)
    {
        // The child gets the key first; the base handler runs only when the child returns false,
        // so a key is never handled by both.
        if (ColorSelectionViewModel.HandleHotKey(e))
            return true;

        return base.HandleHotKey(e);
    }

    #endregion Methods
}
