namespace Phx.Components.Business;

using Phx.Components.Data.PatternData.State;
using System.Runtime.InteropServices;

/// <summary>
/// Equipping the pattern to generate borders are required in the form of NE designs (border technique.)
/// </summary>
[Guid( "20234B7B-18E1-4E0D-9B8D-7076A16E635A" )]
public interface IJacquardBorderDesign
{
    /// <summary>
    /// Gets or sets a value indicating whether generate carriage direction for frontside and backside.
    /// </summary>
    /// <value><c>true</c> if [do set carriage direction]; otherwise, <c>false</c>.</value>
    bool DoSetCarriageDirection { get; set; }

    /// <summary>
    /// Gets or sets the start carriage direction.
    /// </summary>
    /// <value>The start carriage direction.</value>
    CarriageDirection StartCarriageDirection { get; set; }

    /// <summary>
    /// Gets or sets the state data to process.
    /// </summary>
    /// <value>The state data.</value>
    IDesignStateData StateData { get; set; }

    /// <summary>
    /// Gets or sets the step width (total repeats) left.
    /// </summary>
    /// <value>The step width left.</value>
    int StepWidthLeft { get; set; }

    /// <summary>
    /// Gets or sets the step width (total repeats) right.
    /// </summary>
    /// <value>The step width right.</value>
    int StepWidthRight { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether use selection.
    /// </summary>
    /// <value><c>true</c> if [use selection]; otherwise, <c>false</c>.</value>
    bool UseSelection { get; set; }

    /// <summary>
    /// Processes this instance.
    /// </summary>
    bool Process();
}
