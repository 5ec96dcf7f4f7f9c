/*
 * Declares a machine-selection dialog that reports the chosen machine and two flags about the
 * outcome.
 */
using System.Runtime.InteropServices;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Infrastructure;

namespace Phx.Components.UI.Dialogs.Pattern.MachineSelection
{
    [Guid("1131E477-FA8E-47FE-9DFF-1E77AF1FA228")]
    public interface IMachineSelectionDialog : IDialogBase, ICleanup, IHotKeyClient
    {
        /// <summary>
        /// machineData may be null; useExistingMachineData defaults to false when a caller leaves
        /// it out.
        /// </summary>
        void Init(IPatternProjectDataViewModel patternProjectDataViewModel, IMachineData? machineData, bool useExistingMachineData = false);

        /// <summary>
        /// Nullable, so callers must be ready for no machine being chosen.
        /// </summary>
        IMachineData? MachineData { get; }

        bool IsReloadFloatAndLockConfigData { get; }

        bool MachineInIpcDataWasDeleted { get; }
    }
}
