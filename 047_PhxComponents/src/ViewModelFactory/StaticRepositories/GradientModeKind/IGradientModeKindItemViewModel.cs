using Phx.Components.Native.Drawing;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using System;

namespace Phx.Components.ViewModelFactory.StaticRepositories.GradientModeKind;

/// <summary>
/// One entry of the fixed list that GradientModeKindViewModel holds.
/// </summary>
public interface IGradientModeKindItemViewModel : IStaticRepositoryItem<Native.Drawing.GradientModeKind>
{
}
