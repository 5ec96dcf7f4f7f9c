/*
 * Lists the kinds of knitting action, local ones first, then repository ones.
 */
namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

public enum KnittingActionKind
{
    /// <summary>
    /// Being first, this is the value 0, which an unset field of this type holds.
    /// </summary>
    LocalKnittingElement,
    LocalPatternElement,
    LocalColorArrangeElement,
    LocalKnittingArrangeElement,
    RepositoryNeedleAction,
    RepositoryLink,
    RepositoryKnittingElement,
    RepositoryPatternElement,
    RepositoryColorArrangement,
    RepositoryKnittingArrangeElement
}
