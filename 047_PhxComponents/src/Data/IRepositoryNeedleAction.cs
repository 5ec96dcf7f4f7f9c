using System.Windows.Media;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data;

/// <summary>
///     Interface representing a needle action element determining the movement of the needles after each knitting
///     row
/// </summary>
public interface IRepositoryNeedleAction : IRepositoryItemBase
{
    /// <summary>
    ///     Sets the action needle action state for front
    /// </summary>
    RepositoryProviderResult SetFrontNeedleAction(NeedleActionId needleAction);

    /// <summary>
    ///     Gets the action needle state for front
    /// </summary>
    NeedleActionId FrontNeedleAction
    {
        // Front and rear actions are set independently, each through its own setter.
        // AddNeedleAction sets both at creation.
        get;
    }

    /// <summary>
    ///     Sets the action needle action state for rear
    /// </summary>
    RepositoryProviderResult SetRearNeedleAction(NeedleActionId needleAction);

    /// <summary>
    ///     Gets the action needle state for rear
    /// </summary>
    NeedleActionId RearNeedleAction
    {
        // Changed only through SetRearNeedleAction, which leaves the front action as it is.
        get;
    }

    /// <summary>
    ///     Gets or sets the thumbnail.
    /// </summary>
    /// <value> The thumbnail. </value>
    ImageSource Thumbnail
    {
        // Read-only here, despite the summary. No setter exists on this interface.
        get;
    }
}
