/*
 * The thirteen kinds of repository item; RootDirectory is zero, so it is the default for an unset
 * value.
 */
namespace Phx.Components.Data
{
    public enum RepositoryItemType
    {
        RootDirectory,
        Directory,
        Link,
        KnittingElement,
        ColorArrangement,
        ModuleArrangement,
        PatternElement,
        NeedleAction,
        YarnType,
        YarnTexture,
        Machine,
        LineShape,
        GradingShape
    }
}
