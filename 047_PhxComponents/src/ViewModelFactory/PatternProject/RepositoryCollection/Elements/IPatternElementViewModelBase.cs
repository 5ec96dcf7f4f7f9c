using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements
{
    /// <summary>
    /// Interface for wrapping a pattern element.
    /// </summary>
    public interface IPatternElementViewModelBase : IKnittingElementViewModelBase
    {
        /// <summary>
        /// Data object itself.
        /// </summary>
        IPatternElementData PatternElementData { get; }
    }
}
