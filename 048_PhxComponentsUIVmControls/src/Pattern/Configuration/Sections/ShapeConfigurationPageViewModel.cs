/*
 * Backs the shape section of the pattern configuration. The constructor builds one of two
 * shape-data view models over the project's shape collection, chosen by IsKw, and exposes it for
 * binding. The section always reports global configuration and has no work to do when its
 * configuration data changes.
 */
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.UI.VmControls.Pattern.Configuration.Helper;
using Phx.Components.UI.VmControls.Pattern.Configuration.RegionizedConfiguration;
using Phx.Components.UI.VmControls.Shape.ShapeDataConfiguration;

namespace Phx.Components.UI.VmControls.Pattern.Configuration.Sections;

[HelpTopic(HelpTopicId.ActivePattern_Measures_Shape)]
public class ShapeConfigurationPageViewModel : SectionViewModelBase
{
    public ShapeConfigurationPageViewModel(ConfigurationViewModel parentViewModel, IConfigurationData initialConfig)
        : base(parentViewModel, initialConfig)
    {
        // Uses the same translation key as TabName, so the section info and the tab show the same
        // label.
        this.ConfigurationSectionInfoViewModel = new ConfigurationSectionInfoViewModel(ConfigurationSection.Shape, null)
                                                      {TranslationKey = "PatternConfigurationToolWindow_Shape"};
        this.IsKw = false /* other version: PatternProject.ProjectKind == PatternProjectKind.ViKiss || PatternProject.ProjectKind == PatternProjectKind.Normally (no such project kinds here) */;
        // IsKw is false here, so this branch always runs and ShapeDataKwConfigurationViewModel
        // stays null.
        if (!this.IsKw)
        {
            this.ShapeDataConfigurationViewModel = new ShapeDataConfigurationViewModel(this.PatternCollectionViewModel.PatternProjectDataViewModel.ShapeCollectionViewModel);
            return;
        }

        this.ShapeDataKwConfigurationViewModel = new ShapeDataKwConfigurationViewModel(this.PatternCollectionViewModel.PatternProjectDataViewModel.ShapeCollectionViewModel);
    }

    /// <summary>
    /// Unlike the base, which reads IsProjectConfiguration, this section always counts as holding
    /// global data.
    /// </summary>
    public override bool IsGlobalConfigurationSet => true;
    /// <summary>
    /// Setting this after construction does not change which shape view model exists.
    /// </summary>
    public bool IsKw { get; set; }
    public ShapeDataConfigurationViewModel? ShapeDataConfigurationViewModel { get; }

    public ShapeDataKwConfigurationViewModel? ShapeDataKwConfigurationViewModel { get; }

    public override ResourceString TabName => Translation["PatternConfigurationToolWindow_Shape"];
    public override void Cleanup()
    {
        this.ShapeDataConfigurationViewModel?.Cleanup();
        base.Cleanup();
    }

    public override ConfigurationSectionInfoViewModel ConfigurationSectionInfoViewModel { get; }

    /// <summary>
    /// Both overrides are empty, so the base UpdateConfiguration(newConfig) only swaps
    /// ConfigurationData and raises change notifications.
    /// </summary>
    protected override void UpdateConfiguration()
    {
    }

    protected override void InitRegionizedConfigurationItems()
    {
    }
}
