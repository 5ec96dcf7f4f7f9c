#nullable enable
using System;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface that describes the node AuxiliaryTakedownController reference. 
/// </summary>
public partial interface ITableItemRefNodeTakeDownAuxiliary : ITableItemRefNodeBase
{
    /// <summary>
    /// Event appears, if the properties of the node changed.
    /// </summary>
    event EventHandler<EventArgs<TableItemRefNodeTakeDownAuxiliaryProperties>>? NodeChanged;

    /// <summary>
    /// Copies the instruction, rotation speed, pressure and system number with their Is...Empty
    /// flags. SystemNumber documents a range of 1 to 4. The description flag defaults to true.
    /// </summary>
    void CopyTo(ITableItemRefNodeTakeDownAuxiliary target, bool withEmptyDescription = true);

    /// <summary>
    /// Gets or sets the take down instruction (together with a comment).
    /// </summary>
    TakeDownAuxiliaryOpenInstruction? TakeDownAuxiliaryOpenInstruction { get; set; }

    /// <summary>
    /// Gets a value indicating whether TakeDownAuxiliaryOpenInstruction value is set.
    /// </summary>
    bool IsTakeDownAuxiliaryOpenInstructionEmpty { get; set; }

    /// <summary>
    /// Gets or sets the rotation speed (together with a comment).
    /// </summary>
    byte? RotationSpeed { get; set; }

    /// <summary>
    /// Gets a value indicating whether RotationSpeed value is set.
    /// </summary>
    bool IsRotationSpeedEmpty { get; set; }

    /// <summary>
    /// Gets or sets the pressure (together with a comment).
    /// </summary>
    byte? Pressure { get; set; }

    /// <summary>
    /// Gets a value indicating whether Pressure value is set.
    /// </summary>
    bool IsPressureEmpty { get; set; }

    /// <summary>
    /// Gets or sets the system number (together with a comment). Range 1-4
    /// </summary>
    byte? SystemNumber { get; set; }

    /// <summary>
    /// Gets a value indicating whether SystemNumber value is set.
    /// </summary>
    bool IsSystemNumberEmpty { get; set; }
}
