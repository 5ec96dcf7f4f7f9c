using System.Linq;
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Phx.Framework;
using Phx.Components.ViewModelFactory;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;

using Phx.Components.UI.VmControls.Common.KnittingActionSelector;
using Phx.Components.UI.VmControls.Pattern.Configuration.Helper;
using Phx.Components.UI.VmControls.Pattern.Configuration.Interfaces;
using Phx.Components.UI.VmControls.Pattern.Configuration.RegionizedConfiguration;
using P = Phx.Components;
namespace Phx.Components.UI.VmControls.Pattern.Configuration.Sections;

/// <summary>
/// FormPageViewModel
/// </summary>
[HelpTopic(HelpTopicId.ConfigurationFormPage)]
public class FormPageViewModel : SectionViewModelBase
{
    /// <summary>
    /// Starts expanded, so the cut module section is open unless saved settings say otherwise.
    /// </summary>
    private bool isCuttedModuleExpanded = true;

    /// <summary>
    /// Initializes a new instance of the <see cref="FormPageViewModel"/> class.
    /// </summary>
    /// <param name="parentViewModel">The parent view model.</param>
    /// <param name="initialConfig">The initial configuration.</param>
    public FormPageViewModel(ConfigurationViewModel parentViewModel, P.Data.PatternData.Config.IConfigurationData initialConfig)
        : base(parentViewModel, initialConfig)
    {
        // Created before the regionized items and selectors are initialized, because
        // UpdateOrInitializeKeSelectors configures this instance.
        this.FillingCuttedModuleFadeoutKnittingActionSelectorViewModel = new KnittingActionSelectorViewModel(this.PatternCollectionViewModel.PatternProjectDataViewModel);
        this.InitRegionizedConfigurationItems();
        this.UpdateOrInitializeKeSelectors();
    }

    #region Moved from ConfigurationPanel

    #region Properties

    /// <summary>
    /// Gets the tab name.
    /// </summary>
    public override ResourceString TabName { get { return this.Translation["FormDiaConfigTab"]; } }
    /// <summary>
    /// Gets the ConfigurationSectionInfoViewModel.
    /// </summary>
    public override ConfigurationSectionInfoViewModel ConfigurationSectionInfoViewModel { get { return this.RegionizedConfigurations.GetSectionViewModel(P.UI.VmControls.Pattern.Configuration.Helper.ConfigurationSection.Form, "FormDiaConfigTab");}}
    /// <summary>
    /// Gets or sets a value indicating whether this instance is cutted module expanded.
    /// </summary>
    public bool IsCuttedModuleExpanded
    {
        get { return this.isCuttedModuleExpanded; }
        set
        {
            // Raises a change notification only on a real change, so repeated sets with the same
            // value do not refresh the view.
            if (this.IsCuttedModuleExpanded != value)
            {
                this.isCuttedModuleExpanded = value;
                this.OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Gets the cutted module view model
    /// </summary>
    public RegionizedConfigurationItemViewModel<CuttedModuleFadeoutKind> CuttedModuleFadeoutKind => (RegionizedConfigurationItemViewModel<CuttedModuleFadeoutKind>)this.RegionizedConfigurations.CuttedModuleFadeoutKind;

    /// <summary>
    /// Gets the cutted module ke view model
    /// </summary>
    public IRegionizedConfigurationItemViewModel CuttedModuleKe => this.RegionizedConfigurations.FillingCuttedModuleFadeout;

    /// <summary>
    /// Gets the knitting action selector view model for the filling cutted module fade out.
    /// </summary>
    public KnittingActionSelectorViewModel FillingCuttedModuleFadeoutKnittingActionSelectorViewModel { get; }

    /// <summary>
    /// Gets the cutted module group
    /// </summary>
    public ConfigurationGroupInfoViewModel CuttedModuleGroupInfoViewModel => this.RegionizedConfigurations.GetGroupViewModel(P.UI.VmControls.Pattern.Configuration.Helper.ConfigurationGroup.CuttedModule, "CuttedModuleDiaConfigOptiExpander");

    #endregion

    #region Методы

    /// <summary>
    /// Загружаем выбранные параметры из XML-файла.
    /// </summary>
    /// <param name="xmlNode">Содержимое XML-файла с выбранными параметрами.</param>
    /// <returns>true - успешно</returns>
    internal bool LoadUiSettings(XElement xmlNode)
    {
        // Returns false for a missing element or one with another name, leaving the current state
        // untouched.
        if (xmlNode == null) return false;
        if (xmlNode.Name.LocalName != "ConfigurationFormPageSettings") return false;

        foreach (var attribute in xmlNode.Attributes())
        {
            // Writes the backing field directly, so no change notification is raised during
            // loading; an unparsable value leaves false, since TryParse sets its out argument on
            // failure.
            if (attribute.Name.LocalName == nameof(this.IsCuttedModuleExpanded))
                bool.TryParse(attribute.Value, out this.isCuttedModuleExpanded);
        }
        // Returns true even when the attribute is absent or unparsable.
        return true;
    }

    /// <summary>
    /// Сохраняем выбранные параметры в XML-файл.
    /// </summary>
    /// <returns>Содержимое XML-файла с выбранными параметрами.</returns>
    public XElement SaveUiSettings()
    {
        // The element and attribute names must match what LoadUiSettings checks, or the saved
        // state is ignored on the next load.
        return new XElement(
            "ConfigurationFormPageSettings",
            new XAttribute(nameof(this.IsCuttedModuleExpanded), this.IsCuttedModuleExpanded.ToString()));
    }

    /// <summary>
    /// Updates parameters depending on pattern project parameters.
    /// </summary>
    protected override void UpdateConfiguration()
    {
        this.UpdateOrInitializeKeSelectors();
    }

    /// <summary>
    /// Updates some view model values depending on the property value in the configuration
    /// </summary>
    /// <param name="eventArgs">The event arguments.</param>
    public override void UpdateAfterConfigurationChanged(
        EventArgs<P.ViewModelFactory.PatternProject.PatternCollection.Configuration.IConfigurationDataViewModel, P.Data.PatternData.Config.ConfigurationProperties> eventArgs)
    {
        switch (eventArgs.SecondArgument)
        {
            // Only a change of this property refreshes the filling selector; all other properties
            // are ignored here.
            case P.Data.PatternData.Config.ConfigurationProperties.FillingCuttedModuleFadeout:
                SetAndCheckKe(this.FillingCuttedModuleFadeoutKnittingActionSelectorViewModel, this.ConfigurationData.FillingCuttedModuleFadeout);
                break;
        }
    }
    /// <summary>
    /// Clean up
    /// </summary>
    public override void Cleanup()
    {
        // Unsubscribes before cleaning up the selector so the handler cannot fire on a page that
        // is being torn down.
        this.FillingCuttedModuleFadeoutKnittingActionSelectorViewModel.SelectionChanged -= this.FillingCuttedModuleFadeoutKeChanged;

        this.FillingCuttedModuleFadeoutKnittingActionSelectorViewModel.Cleanup();

        base.Cleanup();
    }

    /// <summary>
    /// Inits the regionized configuration items
    /// </summary>
    protected sealed override void InitRegionizedConfigurationItems()
    {
        this.RegionizedConfigurations.InitCuttedModuleFadeoutKindVm(this);
        this.RegionizedConfigurations.InitFillingCuttedModuleFadeoutVm(this);
    }

    /// <summary>
    /// Filling cutted module fade out ke changed
    /// </summary>
    /// <param name="sender">sender</param>
    /// <param name="eventArgs">The event arguments.</param>
    private void FillingCuttedModuleFadeoutKeChanged(object sender, UnionKeKeyOrId? eventArgs)
    {
        // Skips null selections and values equal to the current one, so the configuration is not
        // written again with what it already holds.
        if (this.ConfigurationData.FillingCuttedModuleFadeout != eventArgs && eventArgs != null)
            this.ConfigurationData.FillingCuttedModuleFadeout = eventArgs.Value;
    }


    /// <summary>
    /// Updates or initializes ke selectors.
    /// </summary>
    private void UpdateOrInitializeKeSelectors()
    {
        // Restricts the selector to knitting and transfer modules.
        this.FillingCuttedModuleFadeoutKnittingActionSelectorViewModel.AllowedKnittingElementTypes = new List<ModuleTypes> { /* other version: ModuleTypes.KnittingModule, ModuleTypes.TransferModule (no such module types here) */ };
        // Standard projects use the filling element folder; every other project kind uses the KW
        // folder. The same choice is repeated for the visible root below, and the two must stay
        // consistent.
        this.FillingCuttedModuleFadeoutKnittingActionSelectorViewModel.SetFolderId(false /* other version: this.PatternProject.ProjectKind == PatternProjectKind.Standard (no such project kind here) */ ? ConstantId.FillingElementFolderId : ConstantId.FillingElementKwFolderId, true, false);
        // No empty entry is offered, so the user cannot clear the filling element through this
        // selector.
        this.FillingCuttedModuleFadeoutKnittingActionSelectorViewModel.ShowEmptyEntry = false;
        this.FillingCuttedModuleFadeoutKnittingActionSelectorViewModel.ShowPatternElements = false;
        // Set before the handler is attached below, so this initial assignment is not written back
        // to the configuration.
        this.FillingCuttedModuleFadeoutKnittingActionSelectorViewModel.KeyOrId = this.ConfigurationData.FillingCuttedModuleFadeout;
        this.FillingCuttedModuleFadeoutKnittingActionSelectorViewModel.VisibleRootId = false /* other version: this.PatternProject.ProjectKind == PatternProjectKind.Standard (no such project kind here) */ ? ConstantId.FillingElementFolderId : ConstantId.FillingElementKwFolderId;
        // This method also runs from UpdateConfiguration, so each call adds the handler again;
        // Cleanup removes only one subscription.
        this.FillingCuttedModuleFadeoutKnittingActionSelectorViewModel.SelectionChanged += this.FillingCuttedModuleFadeoutKeChanged;

    }
    #endregion
    #endregion
}
