using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Option.ViewOption;
using Phx.Components.ViewModelFactory.PatternProject;
using System.Xml.Linq;

namespace Phx.Components.ViewModelFactory.Option.FileOption;

/// <summary>
/// The contract of KwPatternOptionViewModel, as its callers use it.
/// </summary>
public interface IKwPatternOptionViewModel : IFileOptionBaseViewModel
{
    IYarnCarrierDefinitionOption YarnCarrierDefinitionOption { get; }
    IList<SinglePatternOption> SinglePatternOptions { get; }
}
