using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine.Node
{
    /// <summary>
    /// Interface allows to access the current settings of a <c>FillingUnionKeyOrId</c> 
    /// </summary>
    public interface IFillingKnittingElement
    {
        /// <summary>
        /// Gets the default union key of <see cref="IFillingKnittingElement"/>.
        /// </summary>
        UnionKeKeyOrId DefaultFillingUnionKeyOrId { get; }

        /// <summary>
        /// Gets the union id of the <see cref="IFillingKnittingElement"/>.
        /// </summary>
        /// <remarks>
        /// The filling union key can refer to a <see cref="IModuleRef"/> or <see cref="IModuleArrangementRef"/>.
        /// </remarks>
        UnionKeKeyOrId? FillingUnionKeyOrId { get; set; }

        /// <summary>
        /// Gets the default noodle key or id of narrowing element.
        /// </summary>
        UnionKeyOrId DefaultPatternElementKeyOrId { get; }

        /// <summary>
        /// Gets the noodle id of narrowing element.
        /// </summary>
        UnionKeyOrId? FillingPatternElementKeyOrId { get; set; }

        /// <summary>
        /// Gets the <see cref="IKnittingActionViewModelBase"/> if the <see cref="FillingUnionKeyOrId"/> is valid.
        /// Otherwise <c>null</c> is returned.
        /// </summary>
        [CanBeNull]
        IKnittingActionViewModelBase FillingKnittingActionViewModel { get; }

        /// <summary>
        /// Gets the <see cref="IKnittingActionViewModelBase"/> if the <see cref="DefaultFillingUnionKeyOrId"/> is valid.
        /// Otherwise <c>null</c> is returned.
        /// </summary>
        IKnittingActionViewModelBase DefaultFillingKnittingActionViewModel { get; }

        /// <summary>
        /// Gets a <see cref="IKnittingActionIdentifierWithInheritanceAndPatternElementViewModel"/> if the <see cref="FillingUnionKeyOrId"/> is valid.
        /// Otherwise <c>null</c> is returned.
        /// </summary>
        /// <remarks>
        /// This property should only be used if the value of <see cref="FillingUnionKeyOrId"/> is not <c>null</c>.
        /// </remarks>
        IKnittingActionIdentifierWithInheritanceAndPatternElementViewModel FillingKnittingActionIdentifierWithInheritanceViewModel { get; }
    }
}
