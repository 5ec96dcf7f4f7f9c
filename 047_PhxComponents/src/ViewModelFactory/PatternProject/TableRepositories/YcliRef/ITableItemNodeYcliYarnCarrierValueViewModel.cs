using System;
using System.ComponentModel;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YcliRef;

/// <summary>
/// Contract for the value of the yarn carrier of an item of the table <see cref="ITableYcliViewModel" />.
/// </summary>
public interface ITableItemNodeYcliYarnCarrierValueViewModel : IRepositoryBindingBase, INotifyPropertyChanged
{
    /// <summary>
    /// Gets the ycli yarn carrier value.
    /// </summary>
    /// <value>The ycli yarn carrier value.</value>
    IYcliYarnCarrierValue YcliYarnCarrierValue { get; }

    /// <summary>
    /// Gets the yarn carrier number.
    /// </summary>
    /// <value>The yarn carrier number.</value>
    byte YarnCarrierNumber { get; }

    /// <summary>
    /// Gets the name.
    /// </summary>
    /// <value>The name.</value>
    string Name { get; }

    /// <summary>
    /// Gets or sets the correction value horizontal left.
    /// </summary>
    /// <value>The correction value horizontal left.</value>
    double? CorrectionValueHorizontalLeft { get; set; }

    /// <summary>
    /// Gets or sets the correction value horizontal right.
    /// </summary>
    /// <value>The correction value horizontal right.</value>
    double? CorrectionValueHorizontalRight { get; set; }

    /// <summary>
    /// Gets or sets the correction value vertical.
    /// </summary>
    /// <value>The correction value vertical.</value>
    double? CorrectionValueVertical { get; set; }

    /// <summary>
    /// Gets or sets the correction value vertical laying start.
    /// </summary>
    /// <value>The correction value vertical laying start.</value>
    double? CorrectionValueVerticalLayingStart { get; set; }

    /// <summary>
    /// Gets or sets the correction value vertical laying end.
    /// </summary>
    /// <value>The correction value vertical laying end.</value>
    double? CorrectionValueVerticalLayingEnd { get; set; }

    /// <summary>
    /// Gets or sets the correction swing.
    /// </summary>
    /// <value>The correction swing.</value>
    double? CorrectionSwing { get; set; }

    /// <summary>
    /// Gets or sets the correction swing laying start.
    /// </summary>
    /// <value>The correction swing laying start.</value>
    double? CorrectionSwingLayingStart { get; set; }

    /// <summary>
    /// Gets or sets the correction swing laying end.
    /// </summary>
    /// <value>The correction swing laying end.</value>
    double? CorrectionSwingLayingEnd { get; set; }

    /// <summary>
    /// Gets or sets the autarcic speed.
    /// </summary>
    /// <value>The autarcic speed.</value>
    double? AutarcicSpeed { get; set; }

    /// <summary>
    /// Gets the table item node ycli view model.
    /// </summary>
    /// <value>The table item node ycli view model.</value>
    ITableItemNodeYcliViewModel TableItemNodeYcliViewModel { get; }

    /// <summary>
    /// Occurs when [value changed].
    /// </summary>
    event EventHandler<EventArgs<YcliYarnCarrierValueProperties>> ValueChanged;
}
