using Phx.Components.Data.PatternData.PatternProject;

namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// MA is 0; the narrowing kinds follow in the order before, with and after the transfer.
/// </summary>
public enum ModuleArragementKind
{
    MA,
    NarrowBeforeTransfer,
    NarrowWithTransfer,
    NarrowAfterTransfer,
    /// <summary>A key-only module arrangement setting: it names no instruction.</summary>
    NoInfo
}
