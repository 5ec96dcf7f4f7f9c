namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine
{
    using System;

    using Data.PatternData.Machine;

    using Phx.Components.ViewModelFactory.Base;

    using Attribute;

    /// <summary>
    /// Provides access to machine data, including machine specifications, attributes, and configuration settings.
    /// </summary>
    public interface IMachineDataViewModel : IRepositoryBindingBase
    {
        /// <summary>
        /// Occurs when the machine data has been exchanged.
        /// </summary>
        event EventHandler MachineExchanged;

        /// <summary>
        /// Gets the base machine data containing machine specifications and attributes.
        /// </summary>
        IMachineData MachineData { get; }

        /// <summary>
        /// Gets the annotations and special instructions for the machine.
        /// </summary>
        string Annotations { get; }

        /// <summary>
        /// Gets the machine class identifier.
        /// </summary>
        int ClassId { get; }

        /// <summary>
        /// Gets the component type number.
        /// </summary>
        int ComponentType { get; }

        /// <summary>
        /// Gets the CPU type of the machine controller.
        /// </summary>
        string CPU { get; }

        /// <summary>
        /// Gets the DK number used for internal identification and hardware configuration.
        /// </summary>
        int DkNo { get; }

        /// <summary>
        /// Gets the full descriptive name of the machine including manufacturer details.
        /// </summary>
        string FullName { get; }

        /// <summary>
        /// Gets the generation identifier for hardware and software differentiation.
        /// </summary>
        int GenerationId { get; }

        /// <summary>
        /// Gets a value indicating whether the machine supports knit and wear functionality.
        /// </summary>
        bool IsKnitAndWear { get; }

        /// <summary>
        /// Gets a value indicating whether the machine is not supported.
        /// </summary>
        bool IsNotSupported { get; }

        /// <summary>
        /// Gets the machine memory upgrade attribute ViewModel (DRAM, FRAM, SLL).
        /// </summary>
        IMachineMemoryUpgradeViewModel MachineMemoryUpgradeViewModel { get; }

        /// <summary>
        /// Gets the machine gauge attribute ViewModel.
        /// </summary>
        IMachineGaugesViewModel MachineGaugesViewModel { get; }

        /// <summary>
        /// Gets the machine servo attribute ViewModel.
        /// </summary>
        IMachineServoViewModel MachineServoViewModel { get; }

        /// <summary>
        /// Gets the machine clamp attribute ViewModel.
        /// </summary>
        IMachineClampViewModel MachineClampViewModel { get; }

        /// <summary>
        /// Gets the machine cam function attribute ViewModel.
        /// </summary>
        IMachineCamFunctionViewModel MachineCamFunctionViewModel { get; }

        /// <summary>
        /// Gets the machine comb attribute ViewModel.
        /// </summary>
        IMachineCombViewModel MachineCombViewModel { get; }

        /// <summary>
        /// Gets the machine stitch length attribute ViewModel.
        /// </summary>
        IMachineStitchLengthViewModel MachineStitchLengthViewModel { get; }

        /// <summary>
        /// Gets the machine supported yarn carriers attribute ViewModel.
        /// </summary>
        IMachineSupportedYcViewModel MachineSupportedYcViewModel { get; }

        /// <summary>
        /// Gets the machine take down attribute ViewModel (the normal takedown).
        /// </summary>
        IMachineTakeDownViewModel MachineTakeDownViewModel { get; }

        /// <summary>
        /// Gets the machine auxiliary take down attribute ViewModel.
        /// </summary>
        IMachineAuxTakeDownViewModel MachineAuxTakeDownViewModel { get; }

        /// <summary>
        /// Gets the machine plush attribute ViewModel.
        /// </summary>
        IMachinePlushViewModel MachinePlushViewModel { get; }

        /// <summary>
        /// Gets the machine band takedown attribute ViewModel.
        /// </summary>
        IMachineBandTakeDownViewModel MachineBandTakeDownViewModel { get; }

        /// <summary>
        /// Gets the machine system attribute ViewModel.
        /// </summary>
        IMachineSystemViewModel MachineSystemViewModel { get; }

        /// <summary>
        /// Gets the machine tandem attribute ViewModel.
        /// </summary>
        IMachineTandemViewModel MachineTandemViewModel { get; }

        /// <summary>
        /// Gets the machine needle bed attribute ViewModel.
        /// </summary>
        IMachineNeedleBedViewModel MachineNeedleBedViewModel { get; }

        /// <summary>
        /// Gets the machine system function attribute ViewModel.
        /// </summary>
        IMachineSystemFunctionViewModel MachineSystemFunctionViewModel { get; }

        /// <summary>
        /// Gets the machine Sintral attribute ViewModel.
        /// </summary>
        IMachineSintralViewModel MachineSintralViewModel { get; }

        /// <summary>
        /// Gets the machine setup attribute ViewModel.
        /// </summary>
        IMachineSetupViewModel MachineSetupViewModel { get; }

        /// <summary>
        /// Gets the machine yarn carrier settings attribute ViewModel (number of yarn carriers).
        /// </summary>
        IMachineYcSettingsViewModel MachineYcSettingsViewModel { get; }

        /// <summary>
        /// Gets the machine yarn measuring attribute ViewModel.
        /// </summary>
        IMachineYarnMeasuringViewModel MachineYarnMeasuringViewModel { get; }

        /// <summary>
        /// Gets the machine track yarn carrier settings attribute ViewModel.
        /// </summary>
        IMachineTrackYcConfigViewModel MachineTrackYcConfigViewModel { get; }

        /// <summary>
        /// Gets the machine yarn carrier stagger attribute ViewModel.
        /// </summary>
        IMachineYcStaggerViewModel MachineYcStaggerViewModel { get; }

        /// <summary>
        /// Gets the machine yarn carrier compatible attribute ViewModel.
        /// </summary>
        IMachineYcCompatibleViewModel MachineYcCompatibleViewModel { get; }

        /// <summary>
        /// Gets or sets the operating system version string of the machine.
        /// </summary>
        string McOsVersion { get; set; }

        /// <summary>
        /// Gets the manufacturer's machine ID.
        /// </summary>
        int DalranixMcId { get; }

        /// <summary>
        /// Gets a value indicating whether the system side kind presser foot e is visible.
        /// </summary>
        bool IsSystemSideKindVisiblePresserFootE { get; }

        /// <summary>
        /// Gets a value indicating whether the system side kind presser foot w is visible.
        /// </summary>
        bool IsSystemSideKindVisiblePresserFootW { get; }

        /// <summary>
        /// Gets or sets the type name of the machine.
        /// </summary>
        string TypeName { get; set; }

        /// <summary>
        /// Gets the Pattern Collection ViewModel.
        /// </summary>
        IPatternCollectionViewModel PatternCollectionViewModel { get; }

        /// <summary>
        /// Determines whether [is machine S type].
        /// </summary>
        bool IsMachineSType();
    }
}
