/*
 * Declares a folder in the knitting-action repository tree. Its elements and subfolders are
 * read-only observable collections, so consumers can watch changes but cannot add or remove
 * through them. It also carries sort settings, origin flags, name and paths, and declares a
 * FolderPropertiesChanged event.
 */
using Phx.Components.Data.Repository;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

using System;
using System.Collections.ObjectModel;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Folder;

public interface IKnittingActionFolderViewModel : IRepositoryItem
{
    ReadOnlyObservableCollection<IKnittingActionViewModelBase> Elements { get; }

    Guid Id { get; }

    event EventHandler FolderPropertiesChanged;

    SortPropertyType SortProperty { get; }

    SortDirectionType SortDirection { get; }

    bool IsFirmware { get; }

    string GuidPath { get; }

    bool IsLocalFolder { get; }

    bool IsTeamDepotFolder { get; }

    string Name { get; }

    ReadOnlyObservableCollection<IKnittingActionFolderViewModel> SubFolders { get; }

    string FullPath { get; }
}
