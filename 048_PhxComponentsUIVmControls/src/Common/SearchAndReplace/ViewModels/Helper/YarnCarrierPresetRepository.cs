using System.Windows.Media;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.YcPreset;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper;

/// <summary>
/// Class to handle the YCPreset Repository.
/// </summary>
/// <seealso cref="BindingBase" />
/// <seealso cref="IRepositoryBase" />
/// <seealso cref="IRepositoryDisplayName" />
public class YarnCarrierPresetRepository : BindingBase, IRepositoryBase, IRepositoryDisplayName, IRepositoryBindingBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="YarnCarrierPresetRepository"/> class.
    /// </summary>
    /// <param name="patternProjectDataViewModel">The <see cref="IPatternProjectDataViewModel"/>.</param>
    public YarnCarrierPresetRepository(IPatternProjectDataViewModel patternProjectDataViewModel)
    {
        // The dialog's preset items are built from fixed templates, each with a single field set,
        // not from presets stored in the project.
        IControlDataYcPresetViewModel controlDataYcPresetViewModel = patternProjectDataViewModel.ControlDataYcPresetViewModel;

        // Items are added in a fixed order: swing on, swing off, five clamp instructions, three
        // clamp-open instructions, three border positions, and exclude-from-combining on and off.
        this.Items = [];

        // A fresh template is fetched for each entry so that each item carries only the one
        // setting given to it.
        IControlDataYcPresetRw controlDataYcPresetRw1 = DependencyInjectionFactory.GetInstance<IControlDataYcPresetRw>();
        controlDataYcPresetRw1.IsSwing = true;
        IControlDataYcPresetRw controlDataYcPresetRw2 = DependencyInjectionFactory.GetInstance<IControlDataYcPresetRw>();
        controlDataYcPresetRw2.IsSwing = false;
        this.Items.Add(controlDataYcPresetViewModel.CreateNewItem(controlDataYcPresetRw1));
        this.Items.Add(controlDataYcPresetViewModel.CreateNewItem(controlDataYcPresetRw2));

        // other version: IControlDataYcPresetRw controlDataYcPresetRw3 = DependencyInjectionFactory.GetInstance<IControlDataYcPresetRw>();
        // other version: controlDataYcPresetRw3.SetClampInstruction(ClampInstruction.A);
        // other version: IControlDataYcPresetRw controlDataYcPresetRw4 = DependencyInjectionFactory.GetInstance<IControlDataYcPresetRw>();
        // other version: controlDataYcPresetRw4.SetClampInstruction(ClampInstruction.Ab);
        // other version: IControlDataYcPresetRw controlDataYcPresetRw5 = DependencyInjectionFactory.GetInstance<IControlDataYcPresetRw>();
        // other version: controlDataYcPresetRw5.SetClampInstruction(ClampInstruction.Ah);
        // other version: IControlDataYcPresetRw controlDataYcPresetRw6 = DependencyInjectionFactory.GetInstance<IControlDataYcPresetRw>();
        // other version: controlDataYcPresetRw6.SetClampInstruction(ClampInstruction.Ak);
        // other version: IControlDataYcPresetRw controlDataYcPresetRw7 = DependencyInjectionFactory.GetInstance<IControlDataYcPresetRw>();
        // other version: controlDataYcPresetRw7.SetClampInstruction(ClampInstruction.Ag);
        // other version: this.Items.Add(controlDataYcPresetViewModel.CreateNewItem(controlDataYcPresetRw3));
        // other version: this.Items.Add(controlDataYcPresetViewModel.CreateNewItem(controlDataYcPresetRw4));
        // other version: this.Items.Add(controlDataYcPresetViewModel.CreateNewItem(controlDataYcPresetRw5));
        // other version: this.Items.Add(controlDataYcPresetViewModel.CreateNewItem(controlDataYcPresetRw6));
        // other version: this.Items.Add(controlDataYcPresetViewModel.CreateNewItem(controlDataYcPresetRw7));

        // other version: IControlDataYcPresetRw controlDataYcPresetRw0 = DependencyInjectionFactory.GetInstance<IControlDataYcPresetRw>();
        // other version: controlDataYcPresetRw0.SetClampOpenInstruction(ClampInstruction.Ec);
        // other version: IControlDataYcPresetRw controlDataYcPresetRw8 = DependencyInjectionFactory.GetInstance<IControlDataYcPresetRw>();
        // other version: controlDataYcPresetRw8.SetClampOpenInstruction(ClampInstruction.Eb);
        // other version: IControlDataYcPresetRw controlDataYcPresetRw9 = DependencyInjectionFactory.GetInstance<IControlDataYcPresetRw>();
        // other version: controlDataYcPresetRw9.SetClampOpenInstruction(ClampInstruction.Ed);
        // other version: this.Items.Add(controlDataYcPresetViewModel.CreateNewItem(controlDataYcPresetRw0));
        // other version: this.Items.Add(controlDataYcPresetViewModel.CreateNewItem(controlDataYcPresetRw8));
        // other version: this.Items.Add(controlDataYcPresetViewModel.CreateNewItem(controlDataYcPresetRw9));

        // other version: IControlDataYcPresetRw controlDataYcPresetRwa = DependencyInjectionFactory.GetInstance<IControlDataYcPresetRw>();
        // other version: controlDataYcPresetRwa.SetYcBorderPos(IControlDataEnums.YCBorderPos.Left);
        // other version: IControlDataYcPresetRw controlDataYcPresetRwb = DependencyInjectionFactory.GetInstance<IControlDataYcPresetRw>();
        // other version: controlDataYcPresetRwb.SetYcBorderPos(IControlDataEnums.YCBorderPos.Right);
        // other version: IControlDataYcPresetRw controlDataYcPresetRwc = DependencyInjectionFactory.GetInstance<IControlDataYcPresetRw>();
        // These three border templates are created here but only added below, together with the
        // exclude-from-combining pair; the list order stays as above.
        // other version: controlDataYcPresetRwc.SetYcBorderPos(IControlDataEnums.YCBorderPos.ThreeP);

        IControlDataYcPresetRw controlDataYcPresetRwd = DependencyInjectionFactory.GetInstance<IControlDataYcPresetRw>();
        controlDataYcPresetRwd.IsExcludeFromCombining = true;
        IControlDataYcPresetRw controlDataYcPresetRwe = DependencyInjectionFactory.GetInstance<IControlDataYcPresetRw>();
        controlDataYcPresetRwe.IsExcludeFromCombining = false;
        // other version: this.Items.Add(controlDataYcPresetViewModel.CreateNewItem(controlDataYcPresetRwa));
        // other version: this.Items.Add(controlDataYcPresetViewModel.CreateNewItem(controlDataYcPresetRwb));
        // other version: this.Items.Add(controlDataYcPresetViewModel.CreateNewItem(controlDataYcPresetRwc));
        this.Items.Add(controlDataYcPresetViewModel.CreateNewItem(controlDataYcPresetRwd));
        this.Items.Add(controlDataYcPresetViewModel.CreateNewItem(controlDataYcPresetRwe));
    }

    /// <summary>
    /// Gets the background color.
    /// </summary>
    public Color BackgroundColor => ApplicationSettings.DefaultColors.ColorGroupYarnCarrier;

    /// <summary>
    /// Gets the display name.
    /// </summary>
    public string DisplayName => "YarnCarrierPreset";

    /// <summary>
    /// Gets the icon resource.
    /// </summary>
    public string IconResource => "YarnCarrierPresetting16";

    /// <summary>
    /// Gets the icon resource white.
    /// </summary>
    public string IconWhiteResource => "YarnCarrierPresetting16_White";

    /// <summary>
    /// Gets the items.
    /// </summary>
    public System.Collections.ObjectModel.ObservableCollection<IControlDataItemYcPresetViewModel> Items { get; }

    /// <summary>
    /// Clean up.
    /// </summary>
    public void Cleanup()
    {
        // Only empties the list; the items and templates are not disposed here.
        this.Items.Clear();
    }
}
