/*
 * Settings of the knitting element window under MainWindowType.KnittingElement. It adds the chosen
 * element type to what the base class holds.
 */
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.ViewModelFactory.Option.FileOption;

public class KnittingElementOptionViewModel : FileOptionBaseViewModel, IKnittingElementOptionViewModel
{
    public KnittingElementOptionViewModel(PatternProjectDataViewModel parentViewModel, OptionManagementViewModel optionManagementViewModel)
        : base(parentViewModel, optionManagementViewModel, MainWindowType.KnittingElement)
    {

    }

    public KnittingElementOptionViewModel() : base(MainWindowType.KnittingElement) { }

    /// <summary>
    /// Which kind of knitting element the window works with. It holds the enum's zero value until
    /// it is set.
    /// </summary>
    public KnittingElementTypes KnittingElementType { get; set; }
}
