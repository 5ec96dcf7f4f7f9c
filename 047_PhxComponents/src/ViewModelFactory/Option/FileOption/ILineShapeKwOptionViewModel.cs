using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.ViewModelFactory.Option.FileOption;

/// <summary>
/// The contract of LineShapeKwOptionViewModel, as its callers use it.
/// </summary>
public interface ILineShapeKwOptionViewModel : ILineShapeOptionBaseViewModel
{
}
