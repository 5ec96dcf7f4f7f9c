using Phx.Components.Native.Drawing;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using System;

namespace Phx.Components.ViewModelFactory.StaticRepositories.GradientModeKind;

/// <summary>
/// Fixed list of GradientModeKind entries.
/// </summary>
public interface IGradientModeKindViewModel : IStaticRepository<IGradientModeKindItemViewModel>
{
}
