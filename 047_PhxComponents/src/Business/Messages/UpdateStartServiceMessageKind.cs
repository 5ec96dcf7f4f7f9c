namespace Phx.Components.Business.Messages;

/// <summary>
/// The value identifies this failure message kind, so it should stay fixed.
/// </summary>
public enum UpdateStartServiceMessageKind
{
    /// <summary>
    ///  The message indicates that replacing start element is failed.
    /// </summary>
    USS_UpdateDesignStateStartFail = 100,
}
