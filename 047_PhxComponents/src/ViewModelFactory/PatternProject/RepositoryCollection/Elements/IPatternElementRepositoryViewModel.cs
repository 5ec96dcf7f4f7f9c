using Phx.Components.Data;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements
{
    /// <summary>
    /// Interface for wrapping a repository entity PatternElement.
    /// </summary>
    public interface IPatternElementRepositoryViewModel : IPatternElementViewModelBase, IKnittingActionRepositoryViewModelBase, IKnittingActionPropertyId
    {
        /// <summary>
        /// Object containing the PatternElement itself, a list of knitting actions, a preview image BitmapSource and ThumbnilData.
        /// </summary>
        IRepositoryPatternElement RepositoryPatternElement { get; }

    }
}
