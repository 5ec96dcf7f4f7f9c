/*
 * Enumerates symbol view kinds. Any is the first member, so it is the default value zero.
 */
namespace Phx.Components.ViewModelFactory.Option;

public enum SymbolViewType
{
    Any,
    Design,
    Expand,
    Technic,
    KnittingElement,
    PatternElement,
    SearchAndReplace
}
