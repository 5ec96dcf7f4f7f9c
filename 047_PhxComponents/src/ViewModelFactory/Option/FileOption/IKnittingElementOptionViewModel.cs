using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.ViewModelFactory.Option.FileOption;

/// <summary>
/// The contract of KnittingElementOptionViewModel, as its callers use it.
/// </summary>
public interface IKnittingElementOptionViewModel : IFileOptionBaseViewModel
{
    KnittingElementTypes KnittingElementType { get; set; }
}
