namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnMeasureNpRef;

using System;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table.Node;


/// <summary>
/// The type interface of the table item node for the <see cref="TableRefYarnMeasureNp"/>.
/// </summary>
public interface ITableItemNodeYarnMeasureNpViewModel
    : ITableItemNodeBaseViewModel<ITableItemRefNodeYarnMeasureNp>
{
    /// <summary>
    /// An event that is done if the underlying data is changed.
    /// </summary>
    event EventHandler<EventArgs<TableItemRefNodeYarnMeasureNpProperties>>? NodeChanged;


    #region properties

    /// <summary>
    /// Key of the front stitch length entry this node refers to.
    /// </summary>
    Key16 StitchLengthKeyFront{ get; set; }

    string? StitchLengthFrontComment{ get; }

    /// <summary>
    /// Front stitch length text resolved from the key, read-only.
    /// </summary>
    string? StitchLengthFront{ get; }

    /// <summary>
    /// Key of the rear stitch length entry this node refers to.
    /// </summary>
    Key16 StitchLengthKeyRear{ get; set; }

    string? StitchLengthRearComment{ get; }

    string? StitchLengthRear{ get; }

    byte WheelNumber { get; set; }

    /// <summary>
    /// Measuring wheel number as display text, read-only beside the editable byte number.
    /// </summary>
    string? MeasureWheelNumber { get; }

    bool IsActive { get; set; }

#endregion properties
}
