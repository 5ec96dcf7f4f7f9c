/*
 * Declares the direction type repository, adding an ICollectionView of its items without the
 * undefined entry.
 */
using System.ComponentModel;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.DirectionType;

public interface IDirectionTypeViewModel
    : IStaticRepository<IDirectionTypeItemViewModel>
{
    ICollectionView ItemsWithoutUndefined { get; }
}
