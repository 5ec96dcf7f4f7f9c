using System;
using System.ComponentModel;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YciRef;

/// <summary>
/// Contract for the value of the yarn carrier of an item of the table <see cref="ITableYciViewModel" />.
/// </summary>
public interface ITableItemNodeYciYarnCarrierValueViewModel : IRepositoryBindingBase, INotifyPropertyChanged
{
    /// <summary>
    /// Gets or sets the carriage speed.
    /// </summary>
    /// <value>The carriage speed.</value>
    double? CarriageSpeed { get; set; }

    /// <summary>
    /// Gets or sets the carriage speed autarkic.
    /// </summary>
    /// <value>The carriage speed autarkic.</value>
    double? CarriageSpeedAutarkic { get; set; }

    /// <summary>
    /// Gets or sets the carriage speed reduction.
    /// </summary>
    /// <value>The carriage speed reduction.</value>
    byte? CarriageSpeedReduction { get; set; }

    /// <summary>
    /// Gets or sets the correction value left.
    /// </summary>
    /// <value>The correction value left.</value>
    double? CorrectionValueLeft { get; set; }

    /// <summary>
    /// Gets or sets the correction value lowered.
    /// </summary>
    /// <value>The correction value lowered.</value>
    double? CorrectionValueLowered { get; set; }

    /// <summary>
    /// Gets or sets the correction value raised.
    /// </summary>
    /// <value>The correction value raised.</value>
    double? CorrectionValueRaised { get; set; }

    /// <summary>
    /// Gets or sets the correction value right.
    /// </summary>
    /// <value>The correction value right.</value>
    double? CorrectionValueRight { get; set; }

    /// <summary>
    /// Gets or sets the engaging width.
    /// </summary>
    /// <value>The engaging width.</value>
    double? EngagingWidth { get; set; }

    /// <summary>
    /// Gets or sets the height offset.
    /// </summary>
    /// <value>The height offset.</value>
    double? HeightOffset { get; set; }

    /// <summary>
    /// Gets or sets the intarsia correction value left.
    /// </summary>
    /// <value>The intarsia correction value left.</value>
    double? IntarsiaCorrectionValueLeft { get; set; }

    /// <summary>
    /// Gets or sets the intarsia correction value right.
    /// </summary>
    /// <value>The intarsia correction value right.</value>
    double? IntarsiaCorrectionValueRight { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is automatic adjust.
    /// </summary>
    /// <value><c>true</c> if this instance is automatic adjust; otherwise, <c>false</c>.</value>
    bool? IsAutomaticAdjust { get; set; }

    /// <summary>
    /// Gets the name.
    /// </summary>
    /// <value>The name.</value>
    string Name { get; }

    /// <summary>
    /// Gets the yarn carrier number.
    /// </summary>
    /// <value>The yarn carrier number.</value>
    byte YarnCarrierNumber { get; }

    /// <summary>
    /// Gets the yci yarn carrier value.
    /// </summary>
    /// <value>The yci yarn carrier value.</value>
    IYciYarnCarrierValue YciYarnCarrierValue { get; }

    /// <summary>
    /// Gets the autarc lowest position.
    /// </summary>
    /// <value>The autarc lowest position.</value>
    double AutarcLowestPosition { get; }

    /// <summary>
    /// Gets the autarc highest position.
    /// </summary>
    /// <value>The autarc highest position.</value>
    double AutarcHighestPosition { get; }

    /// <summary>
    /// Gets the correction value left validation.
    /// </summary>
    /// <value>The correction value left validation.</value>
    Validator CorrectionValueLeftValidation { get; }

    /// <summary>
    /// Gets the correction value right validation.
    /// </summary>
    /// <value>The correction value right validation.</value>
    Validator CorrectionValueRightValidation { get; }

    /// <summary>
    /// Gets the intarsia correction value left validation.
    /// </summary>
    /// <value>The intarsia correction value left validation.</value>
    Validator IntarsiaCorrectionValueLeftValidation { get; }

    /// <summary>
    /// Gets the intarsia correction value right validation.
    /// </summary>
    /// <value>The intarsia correction value right validation.</value>
    Validator IntarsiaCorrectionValueRightValidation { get; }

    /// <summary>
    /// Gets the engaging width validation.
    /// </summary>
    /// <value>The engaging width validation.</value>
    Validator EngagingWidthValidation { get; }

    /// <summary>
    /// Gets the height offset validation.
    /// </summary>
    /// <value>The height offset validation.</value>
    Validator HeightOffsetValidation { get; }

    /// <summary>
    /// Gets the carriage speed validation.
    /// </summary>
    /// <value>The carriage speed validation.</value>
    Validator CarriageSpeedValidation { get; }

    /// <summary>
    /// Gets the carriage speed reduction validation.
    /// </summary>
    /// <value>The carriage speed reduction validation.</value>
    Validator CarriageSpeedReductionValidation { get; }

    /// <summary>
    /// Gets the correction value raised validation.
    /// </summary>
    /// <value>The correction value raised validation.</value>
    Validator CorrectionValueRaisedValidation { get; }

    /// <summary>
    /// Gets the correction value lowered validation.
    /// </summary>
    /// <value>The correction value lowered validation.</value>
    Validator CorrectionValueLoweredValidation { get; }

    /// <summary>
    /// Gets the carriage speed autarkic validation.
    /// </summary>
    /// <value>The carriage speed autarkic validation.</value>
    Validator CarriageSpeedAutarkicValidation { get; }

    /// <summary>
    /// Gets the table item node yci view model.
    /// </summary>
    /// <value>The table item node yci view model.</value>
    ITableItemNodeYciViewModel TableItemNodeYciViewModel { get; }

    /// <summary>
    /// Occurs when [value changed].
    /// </summary>
    event EventHandler<EventArgs<YciYarnCarrierValueProperties>> ValueChanged;
}
