using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories;
using System;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine.Node
{
    /// <summary>
    /// View model of a <see cref="IFadeOutRef"/>
    /// </summary>
    public interface IFadeOutRefViewModel : IRepositoryBindingBase, IFillingKnittingElement
    {
        /// <summary>
        /// Gets the <see cref="IFadeOutRef"/>.
        /// </summary>
        IFadeOutRef FadeOutRef { get; }

        /// <summary>
        /// Offset is needed to have the correct last needles. Otherwise the element would
        /// contain some moves for not edited needles if the element was moved from one pattern element
        /// to another one. This offset signals the function whether it is necessary to move the last needles
        /// through the element to the left or right needles. Also useful if a fullknitting line is to be calculated
        /// </summary>
        short KnittingElementOffsetX { get; set; }

        /// <summary>
        /// Flag whether no fade out in JACQUARD should be made.
        /// This is useful, for example, for the left and right borders.
        /// </summary>
        bool IsNoFadeOutInJacquards { get; set; }

        /// <summary>
        /// Flag whether no overwriting of a color allocation will take place (new YARN INJECTION)
        /// Is needed for faster runtime when a faded knitting element is changed.
        /// </summary>
        bool IsNoOverwriteOfCaColor { get; set; }

        /// <summary>
        /// Gets the default width of the <see cref="IFadeOutRef"/>.
        /// </summary>
        ushort DefaultWidth { get; }

        /// <summary>
        /// Gets the width of the <see cref="IFadeOutRef"/>.
        /// </summary>
        ushort? Width { get; set; }

        /// <summary>
        /// Gets the default filling union key of jacquard element.
        /// </summary>
        UnionKeKeyOrId DefaultJacquardFillingUnionKeyOrId { get; }

        /// <summary>
        /// Gets the filling union key for jacqards element.
        /// </summary>
        /// <remarks>
        /// The filling union key can refer to a <see cref="IModuleRef"/> or <see cref="IModuleArrangementRef"/>.
        /// </remarks>
        UnionKeKeyOrId? JacquardFillingUnionKeyOrId { get; set; }

        /// <summary>
        /// Gets the <see cref="IKnittingActionViewModelBase"/> if the <see cref="JacquardFillingUnionKeyOrId"/>
        /// is valid. Otherwise <c>null</c> is returned.
        /// </summary>
        [CanBeNull]
        IKnittingActionViewModelBase JacquardFillingKnittingActionViewModel { get; }

        /// <summary>
        /// Gets the <see cref="IKnittingActionViewModelBase"/> if the <see cref="DefaultJacquardFillingUnionKeyOrId"/>
        /// is valid. Otherwise <c>null</c> is returned.
        /// </summary>
        IKnittingActionViewModelBase DefaultJacquardFillingKnittingActionViewModel { get; }

        /// <summary>
        /// Gets a <see cref="IKnittingActionIdentifierWithInheritanceAndPatternElementViewModel"/> if the <see cref="JacquardFillingUnionKeyOrId"/>
        /// is valid. Otherwise <c>null</c> is returned.
        /// </summary>
        /// <remarks>
        /// This property should only be used if the value of <see cref="JacquardFillingUnionKeyOrId"/> is not <c>null</c>.
        /// </remarks>
        IKnittingActionIdentifierWithInheritanceAndPatternElementViewModel JacquardFillingKnittingActionIdentifierWithInheritanceViewModel { get; }

        /// <summary>
        /// Gets the default width of the <see cref="IFadeOutRef"/>.
        /// </summary>
        ushort DefaultJacquardWidth { get; }

        /// <summary>
        /// Gets the width of the <see cref="IFadeOutRef"/>.
        /// </summary>
        ushort? JacquardWidth { get; set; }

        /// <summary>
        /// Gets the flag indicating, if it is allowed to change the <see cref="IFadeOutRef"/>
        /// or not.
        /// </summary>
        bool CanEdit { get; }

        /// <summary>
        /// Will be raised if something inside of the <see cref="IFadeOutRef"/> changed.
        /// </summary>
        event EventHandler<EventArgs<FadeOutRefProperties>> ItemChanged;
    }
}
