namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownMainRef;

using System;

using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using Phx.Components.ViewModelFactory.StaticRepositories.BeltActionType;
using Phx.Components.ViewModelFactory.StaticRepositories.WMNType;


/// <summary>
/// The type interface for the take down main table item node.
/// </summary>
public interface ITableItemNodeTakeDownMainViewModel
    : ITableItemNodeBaseViewModel<ITableItemRefNodeTakeDownMain>
{
    #region properties

    /// <summary>
    /// Needles-per-inch control ratio auto/B.<para/>
    /// <see langword="Display Name: "/>Auto/Js<br/>
    /// Editable via <see cref="NodeChanged"/>.
    /// </summary>
    byte? BlockingControl { get; set; }

    /// <summary>
    /// Needles-per-inch control ratio auto/K.<para/>
    /// <see langword="Display Name: "/>Auto/Ks<br/>
    /// Editable via <see cref="NodeChanged"/>.
    /// </summary>
    byte? CombControl { get; set; }

    /// <summary>
    /// Impulse power for each yarn feeder.<para/>
    /// <see langword="Display Name: "/>Imp<br/>
    /// Editable via <see cref="NodeChanged"/>.
    /// </summary>
    byte? Impulse { get; set; }

    /// <summary>
    /// The maximum needle count before return, plain portion.<para/>
    /// <see langword="Display Name: "/>N Max. Pa<br/>
    /// Editable via <see cref="NodeChanged"/>.
    /// </summary>
    ushort? MaxNeedles { get; set; }

    /// <summary>
    /// The maximum needle count before return, ribber portion.<para/>
    /// <see langword="Display Name: "/>N Max. Pb<br/>
    /// Editable via <see cref="NodeChanged"/>.
    /// </summary>
    double? MaxValue { get; set; }

    /// <summary>
    /// The minimal needle count before return, plain portion.<para/>
    /// <see langword="Display Name: "/>N Min. Pa<br/>
    /// Editable via <see cref="NodeChanged"/>.
    /// </summary>
    ushort? MinNeedles { get; set; }

    /// <summary>
    /// The minimal needle count before return, ribber portion.<para/>
    /// <see langword="Display Name: "/>N Min. Pb<br/>
    /// Editable via <see cref="NodeChanged"/>.
    /// </summary>
    double? MinValue { get; set; }

    /// <summary>
    /// Stop-motion control of the needle selection.<para/>
    /// <see langword="Display Name: "/>Breaking<br/>
    /// Editable via <see cref="NodeChanged"/>.
    /// </summary>
    byte? StopMotionControl { get; set; }

    /// <summary>
    /// The turning needle count.<para/>
    /// <see langword="Display Name: "/>N Turnback<br/>
    /// Editable via <see cref="NodeChanged"/>.
    /// </summary>
    ushort? TurnBack { get; set; }

    /// <summary>
    /// The different type of take down WMN and WM possibilities of pattern-based take down.<para/>
    /// <see langword="Display Name: "/>WM/WMN Type<br/>
    /// Editable via <see cref="NodeChanged"/>.
    /// </summary>
    WMNType? Type { get; set; }

    /// <summary>
    /// The item of the take down WMN type.
    /// </summary>
    IWmnTypeItemViewModel? TypeViewModel { get; }

    /// <summary>
    /// The tension at cast-off and zero.<para/>
    /// <see langword="Display Name: "/>Value [g]<br/>
    /// Editable via <see cref="NodeChanged"/>.
    /// </summary>
    double? Value { get; set; }

    /// <summary>
    /// The type of belt action in the pattern.<para/>
    /// <see langword="Display Name: "/>BeltAction<br/>
    /// Editable via <see cref="NodeChanged"/>.
    /// </summary>
    BeltActionType? BeltAction { get; set; }

    /// <summary>
    /// The belt action item.
    /// </summary>
    IBeltActionTypeItemViewModel BeltActionTypeItemViewModel { get; }

    /// <summary>
    /// The Wb tension value.<para/>
    /// <see langword="Display Name: "/>WbValue<br/>
    /// Editable via <see cref="NodeChanged"/>.
    /// </summary>
    double? BeltWbValue { get; set; }

    /// <summary>
    /// The Wb-relief tension value.<para/>
    /// <see langword="Display Name: "/>WbRelieveValue<br/>
    /// Editable via <see cref="NodeChanged"/>.
    /// </summary>
    byte? BeltRelieveValue { get; set; }

    /// <summary>
    /// The tension setup value.<para/>
    /// <see langword="Display Name: "/>Value Wb<br/>
    /// Editable via <see cref="NodeChanged"/>.
    /// </summary>
    double? MaxValueForSetupEditor { get; set; }

    /// <summary>
    /// The maximum value of the custom data range for<br/>
    /// <see cref="Impulse"/>.
    /// </summary>
    ushort ValueRangeMaximumImpulse { get; }

    /// <summary>
    /// The minimum value of the custom data range for<br/>
    /// <see cref="Impulse"/>.
    /// </summary>
    ushort ValueRangeMinimumImpulse { get; }

    /// <summary>
    /// The maximum value of the custom data range for<br/>
    /// <see cref="StopMotionControl"/>.
    /// </summary>
    ushort ValueRangeMaximumStopMotionControl { get; }

    /// <summary>
    /// The minimum value of the custom data range for<br/>
    /// <see cref="StopMotionControl"/>.
    /// </summary>
    ushort ValueRangeMinimumStopMotionControl { get; }

    /// <summary>
    /// The maximum value of the custom data range for<br/>
    /// <see cref="BlockingControl"/>.
    /// </summary>
    ushort ValueRangeMaximumBlockingControl { get; }

    /// <summary>
    /// The minimum value of the custom data range for<br/>
    /// <see cref="BlockingControl"/>.
    /// </summary>
    ushort ValueRangeMinimumBlockingControl { get; }

    /// <summary>
    /// The maximum value of the custom data range for<br/>
    /// <see cref="CombControl"/>.
    /// </summary>
    ushort ValueRangeMaximumCombControl { get; }

    /// <summary>
    /// The minimum value of the custom data range for<br/>
    /// <see cref="CombControl"/>.
    /// </summary>
    ushort ValueRangeMinimumCombControl { get; }

    /// <summary>
    /// The maximum value of the custom data range for<br/>
    /// <see cref="BeltWbValue"/> (Wb).
    /// </summary>
    ushort ValueRangeMaximumBeltValue_Wb { get; }

    /// <summary>
    /// The minimum value of the custom data range for<br/>
    /// <see cref="BeltWbValue"/> (Wb).
    /// </summary>
    ushort ValueRangeMinimumBeltValue_Wb { get; }

    /// <summary>
    /// The maximum value of the custom data range for<br/>
    /// <see cref="BeltRelieveValue"/> (WbRelieve).
    /// </summary>
    ushort ValueRangeMaximumBeltValue_WbRelieve { get; }

    /// <summary>
    /// The minimum value of the custom data range for<br/>
    /// <see cref="BeltRelieveValue"/> (WbRelieve).
    /// </summary>
    ushort ValueRangeMinimumBeltValue_WbRelieve { get; }

    /// <summary>
    /// If "MinNeedles" has been modified by User.
    /// </summary>
    bool IsMinNeedlesModifiedByUser { get; set; }

    /// <summary>
    /// If "MaxNeedles" has been modified by User.
    /// </summary>
    bool IsMaxNeedlesModifiedByUser { get; set; }

    /// <summary>
    /// If the Value has been modified.
    /// </summary>
    bool IsMinValueModifiedByUser { get; set; }

    /// <summary>
    /// If the Value has been modified.
    /// </summary>
    bool IsMaxValueModifiedByUser { get; set; }
    #endregion properties


    #region events

    /// <summary>
    /// An event that happens if the underlying data have changed.
    /// </summary>
    event EventHandler<EventArgs<TableItemRefNodeTakeDownMainProperties>>? NodeChanged;

    #endregion events


    #region sorting

    /// <summary>
    /// The sortable index.
    /// </summary>
    uint? WMFIndexSortable { get; }

    #endregion sorting
}
