namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownAuxiliaryRef;


using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.StaticRepositories.TakeDownAuxiliaryOpenInstruction;


/// <summary>
/// The type interface for take down auxiliary options on a single pattern level.
/// </summary>
public interface ITableItemSinglePatternValueTakeDownAuxiliaryViewModel
    : ITableItemSinglePatternValuesViewModelBase
{
    #region properties

    /// <summary>
    /// The "AutoClosePress" open instruction of the auxiliary.
    /// </summary>
    TakeDownAuxiliaryOpenInstruction? TakeDownAuxiliaryOpenInstruction { get; }

    /// <summary>
    /// The item of the take down auxiliary open instruction.
    /// </summary>
    ITakeDownAuxiliaryOpenInstructionItemViewModel? TakeDownAuxiliaryOpenInstructionViewModel { get; }

    /// <summary>
    /// The device rotation speed.
    /// </summary>
    byte? RotationSpeed { get; }

    /// <summary>
    /// The processing pressure of the device.
    /// </summary>
    byte? Pressure { get; }

    /// <summary>
    /// The number of the processing system to be used.
    /// </summary>
    byte? SystemNumber { get; }

    #endregion properties
}
