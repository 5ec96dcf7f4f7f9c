/*
 * Shows the Correction sub-tab of the take-down container, which edits configuration data directly
 * instead of through a table. Its data contract is the configuration data of the shared pattern
 * project. It exposes minimum and maximum values for WmKp and WmP taken from the infrastructure
 * value ranges. No table control is wrapped, so the key handlers do nothing, HandleHotKey always
 * returns false, and cleanup and commit have nothing to act on.
 */
using System.Windows.Input;
using Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.Data.PatternData;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.SubContainer;

public class TakeDownCorrectionSubContainerViewModel : ContainerViewModelBase<TakeDownSubTab>
{
    public TakeDownCorrectionSubContainerViewModel(TakeDownContainerViewModel takeDownContainerViewModel) : base(TakeDownSubTab.Correction)
    {
        TakeDownContainerViewModel = takeDownContainerViewModel;
        // PatternProjectDataViewModel is read through TakeDownContainerViewModel, so this line
        // only works because that property is assigned on the line before.
        DataContract = PatternProjectDataViewModel.PatternCollectionViewModel.ConfigurationDataViewModel.ConfigurationData;
    }

    public override int SortIndex => (int)ContainerValue;

    /// <summary>
    /// Computed on each access rather than stored, so it always follows the parent's current setup
    /// editor.
    /// </summary>
    public IPatternProjectDataViewModel PatternProjectDataViewModel => TakeDownContainerViewModel.SetupEditorViewModel.PatternProjectDataViewModel;

    public short MaximumWmKp => Infrastructure.ValueRanges.ConfigurationData_WmKP_MaxValue;

    public short MinimumWmKp => Infrastructure.ValueRanges.ConfigurationData_WmKP_MinValue;

    public short MinimumWmP => Infrastructure.ValueRanges.ConfigurationData_WmP_MinValue;

    public short MaximumWmP => Infrastructure.ValueRanges.ConfigurationData_WmP_MaxValue;

    public TakeDownContainerViewModel TakeDownContainerViewModel { get; }

    public override IDataContract DataContract { get; }

    public override void ChangeLanguage()
    {
        Name = Translation["SetupData_TakeDownContainer_Correction"].ToString();
    }

    public override bool HandleHotKey(KeyEventArgs e)
    {
        // This tab handles no keys, so every key is reported as unhandled.
        return false;
    }

    public override void HandlePreviewKeyUp(KeyEventArgs e)
    {

    }

    public override void HandlePreviewKeyDown(KeyEventArgs e)
    {

    }

    public override void Cleanup()
    {
        
    }

    internal override void CommitTableEditBeforeClose()
    {
        
    }
}
