namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YciRef;

/// <summary>
/// Contract for the yci pattern step for yarn carrier value.
/// </summary>
public interface ITableItemSinglePatternValueYciYarnCarrierViewModel
{
    /// <summary>
    /// Gets the yarn carrier number.
    /// </summary>
    /// <value>The yarn carrier number.</value>
    byte YarnCarrierNumber { get; }

    /// <summary>
    /// Gets the correction value left.
    /// </summary>
    /// <value>The correction value left.</value>
    short? CorrectionValueLeft { get; }

    /// <summary>
    /// Gets the correction value right.
    /// </summary>
    /// <value>The correction value right.</value>
    short? CorrectionValueRight { get; }

    /// <summary>
    /// Gets the intarsia correction value left.
    /// </summary>
    /// <value>The intarsia correction value left.</value>
    short? IntarsiaCorrectionValueLeft { get; }

    /// <summary>
    /// Gets the intarsia correction value right.
    /// </summary>
    /// <value>The intarsia correction value right.</value>
    short? IntarsiaCorrectionValueRight { get; }

    /// <summary>
    /// Gets the carriage speed.
    /// </summary>
    /// <value>The carriage speed.</value>
    ushort? CarriageSpeed { get; }

    /// <summary>
    /// Gets the carriage speed autarkic.
    /// </summary>
    /// <value>The carriage speed autarkic.</value>
    ushort? CarriageSpeedAutarkic { get; }

    /// <summary>
    /// Gets the carrier speed reduction.
    /// </summary>
    /// <value>The carrier speed reduction.</value>
    byte? CarrierSpeedReduction { get; }

    /// <summary>
    /// Gets the engaging width.
    /// </summary>
    /// <value>The engaging width.</value>
    short? EngagingWidth { get; }

    /// <summary>
    /// Gets the height offset.
    /// </summary>
    /// <value>The height offset.</value>
    sbyte? HeightOffset { get; }

    /// <summary>
    /// Gets a value indicating whether this instance is automatic adjust.
    /// </summary>
    /// <value><c>true</c> if this instance is automatic adjust; otherwise, <c>false</c>.</value>
    bool? IsAutomaticAdjust { get; }

    /// <summary>
    /// Gets the correction value raised.
    /// </summary>
    /// <value>The correction value raised.</value>
    sbyte? CorrectionValueRaised { get; }

    /// <summary>
    /// Gets the correction value lowered.
    /// </summary>
    /// <value>The correction value lowered.</value>
    sbyte? CorrectionValueLowered { get; }
}
