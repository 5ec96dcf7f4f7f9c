using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using System;

namespace Phx.Components.ViewModelFactory.StaticRepositories.JacquardPictureSide;

/// <summary>
/// Fixed list of JacquardPictureSide entries.
/// </summary>
public interface IJacquardPictureSideViewModel : IStaticRepository<IJacquardPictureSideItemViewModel>
{
}
