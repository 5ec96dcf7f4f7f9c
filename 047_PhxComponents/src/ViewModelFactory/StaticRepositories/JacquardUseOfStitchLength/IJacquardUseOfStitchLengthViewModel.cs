using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using System;

namespace Phx.Components.ViewModelFactory.StaticRepositories.JacquardUseOfStitchLength;

/// <summary>
/// Fixed list of JacquardUseOfStitchLength entries.
/// </summary>
public interface IJacquardUseOfStitchLengthViewModel : IStaticRepository<IJacquardUseOfStitchLengthItemViewModel>
{
}
