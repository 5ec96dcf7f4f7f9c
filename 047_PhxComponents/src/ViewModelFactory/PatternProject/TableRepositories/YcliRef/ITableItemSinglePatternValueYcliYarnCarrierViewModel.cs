namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YcliRef;

/// <summary>
/// Contract for the ycli pattern step for yarn carrier value.
/// </summary>
public interface ITableItemSinglePatternValueYcliYarnCarrierViewModel
{
    /// <summary>
    /// Gets the yarn carrier number.
    /// </summary>
    /// <value>The yarn carrier number.</value>
    byte YarnCarrierNumber { get; }

    /// <summary>
    /// Gets the correction value horizontal left.
    /// </summary>
    /// <value>The correction value horizontal left.</value>
    short? CorrectionValueHorizontalLeft { get; }

    /// <summary>
    /// Gets the correction value horizontal right.
    /// </summary>
    /// <value>The correction value horizontal right.</value>
    short? CorrectionValueHorizontalRight { get; }

    /// <summary>
    /// Gets the correction value vertical.
    /// </summary>
    /// <value>The correction value vertical.</value>
    short? CorrectionValueVertical { get; }

    /// <summary>
    /// Gets the correction value vertical laying start.
    /// </summary>
    /// <value>The correction value vertical laying start.</value>
    short? CorrectionValueVerticalLayingStart { get; }

    /// <summary>
    /// Gets the correction value vertical laying end.
    /// </summary>
    /// <value>The correction value vertical laying end.</value>
    short? CorrectionValueVerticalLayingEnd { get; }

    /// <summary>
    /// Gets the correction swing.
    /// </summary>
    /// <value>The correction swing.</value>
    short? CorrectionSwing { get; }

    /// <summary>
    /// Gets the correction swing laying start.
    /// </summary>
    /// <value>The correction swing laying start.</value>
    short? CorrectionSwingLayingStart { get; }

    /// <summary>
    /// Gets the correction swing laying end.
    /// </summary>
    /// <value>The correction swing laying end.</value>
    short? CorrectionSwingLayingEnd { get; }

    /// <summary>
    /// Gets the autarcic speed.
    /// </summary>
    /// <value>The autarcic speed.</value>
    ushort? AutarcicSpeed { get; }
}
