using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using System;

namespace Phx.Components.ViewModelFactory.StaticRepositories.BeltActionType;

/// <summary>
/// Fixed list of BeltActionType entries.
/// </summary>
public interface IBeltActionTypeViewModel : IStaticRepository<IBeltActionTypeItemViewModel>
{
}
