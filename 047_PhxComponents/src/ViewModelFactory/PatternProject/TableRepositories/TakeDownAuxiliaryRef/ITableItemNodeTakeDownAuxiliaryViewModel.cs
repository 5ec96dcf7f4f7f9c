namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownAuxiliaryRef;

using System;

using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using Phx.Components.ViewModelFactory.StaticRepositories.TakeDownAuxiliaryOpenInstruction;


/// <summary>
/// The type interface for the take down auxiliary table item node.
/// </summary>
public interface ITableItemNodeTakeDownAuxiliaryViewModel
    : ITableItemNodeBaseViewModel<ITableItemRefNodeTakeDownAuxiliary>
{
    /// <summary>
    /// An event that happens if the underlying data have changed.
    /// </summary>
    event EventHandler<EventArgs<TableItemRefNodeTakeDownAuxiliaryProperties>>? NodeChanged;

    #region properties

    /// <summary>
    /// The processing pressure of the device.<para/>
    /// <see langword="Display Name: "/>Pressure [%]<br/>
    /// Editable via <see cref="NodeChanged"/>.
    /// </summary>
    byte? Pressure { get; set; }

    /// <summary>
    /// The device rotation speed.<para/>
    /// <see langword="Display Name: "/>Rotation speed [rpm]<br/>
    /// Editable via <see cref="NodeChanged"/>.
    /// </summary>
    byte? RotationSpeed { get; set; }

    /// <summary>
    /// The number of the processing system to be used.<para/>
    /// <see langword="Display Name: "/>System No.<br/>
    /// Editable via <see cref="NodeChanged"/>.
    /// </summary>
    byte? SystemNumber { get; set; }

    /// <summary>
    /// The "AutoClosePress" open instruction of the auxiliary.<para/>
    /// <see langword="Display Name: "/>AutoClosePress<br/>
    /// Editable via <see cref="NodeChanged"/>.
    /// </summary>
    TakeDownAuxiliaryOpenInstruction? TakeDownAuxiliaryOpenInstruction { get; set; }

    /// <summary>
    /// The item of the take down auxiliary open instruction.
    /// </summary>
    ITakeDownAuxiliaryOpenInstructionItemViewModel? TakeDownAuxiliaryOpenInstructionViewModel { get; }

    /// <summary>
    /// The maximum value of the custom data range for<br/>
    /// <see cref="RotationSpeed"/>.
    /// </summary>
    ushort ValueRangeMaximumRotationSpeed { get; }

    /// <summary>
    /// The minimum value of the custom data range for<br/>
    /// <see cref="RotationSpeed"/>.
    /// </summary>
    ushort ValueRangeMinimumRotationSpeed { get; }

    /// <summary>
    /// The maximum value of the custom data range for<br/>
    /// <see cref="Pressure"/>.
    /// </summary>
    ushort ValueRangeMaximumPressure { get; }

    /// <summary>
    /// The minimum value of the custom data range for<br/>
    /// <see cref="Pressure"/>.
    /// </summary>
    ushort ValueRangeMinimumPressure { get; }

    /// <summary>
    /// The maximum value of the custom data range for<br/>
    /// <see cref="SystemNumber"/>.
    /// </summary>
    ushort ValueRangeMaximumSystemNumber { get; }

    /// <summary>
    /// The minimum value of the custom data range for<br/>
    /// <see cref="SystemNumber"/>.
    /// </summary>
    ushort ValueRangeMinimumSystemNumber { get; }

    #endregion properties


    #region sorting

    /// <summary>
    /// The sortable index.
    /// </summary>
    uint? WPFIndexSortable { get; }

    #endregion sorting
}
