using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.Repository;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Translation;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Folder;

/// <summary>
/// The contract of KnittingActionLocalFolderViewModel, as its callers use it.
/// </summary>
public interface IKnittingActionLocalFolderViewModel : IKnittingActionFolderViewModel
{
}
