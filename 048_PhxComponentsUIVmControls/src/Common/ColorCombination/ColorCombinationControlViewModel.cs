/*
 * View model for a help-linked tool window that joins a pattern project's data to two child view
 * models, one for a yarn schema and one for color combination details. It exposes the project's
 * yarn collection directly and passes itself to both children. Shuffle-mode updates and language
 * changes are forwarded to the children.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.Basics;
using Phx.Components.UI.VmControls.Common.ColorCombination.Base;
using Phx.Components.UI.VmControls.Common.ColorCombination.Interfaces;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection;

namespace Phx.Components.UI.VmControls.Common.ColorCombination;

[HelpTopic(HelpTopicId.DownloadDesign_ColorCombination)]
public class ColorCombinationControlViewModel : ToolWindowContentViewModelBase
{

    #region PropertiesPublic

    public IYarnElementCollectionViewModel YarnCollectionViewModel { get; }
    
    public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }


    public YarnSchemaControlViewModel YarnSchemaControlViewModel { get; }

    public ColorCombinationDetailControlViewModel ColorCombinationDetailControlViewModel { get; }

    #endregion //PropertiesPublic

    #region CtorPublic
    public ColorCombinationControlViewModel(IPatternProjectDataViewModel patternProjectDataViewModel)
    {
        PatternProjectDataViewModel = patternProjectDataViewModel;
        YarnCollectionViewModel = PatternProjectDataViewModel.YarnElementCollectionViewModel;
       
        // Both data properties are assigned before the children are built, so anything the
        // children read from this instance while being constructed is already set.
        YarnSchemaControlViewModel = new(this);
        ColorCombinationDetailControlViewModel = new(this);
    }
    #endregion //CtorPublic

    #region MethodsPublic
    public void UpdateShuffleMode()
    {
        ColorCombinationDetailControlViewModel.UpdateShuffleModeResults();
    }
    #endregion //MethodsPublic

    #region MethodsOverride
    public override void OnLanguageChanged()
    {
        ColorCombinationDetailControlViewModel.ChangeLanguage();
        YarnSchemaControlViewModel.ChangeLanguage();
        // Children switch language first, then the base handler runs.
        base.OnLanguageChanged();
    }
    #endregion //MethodsOverride
}
