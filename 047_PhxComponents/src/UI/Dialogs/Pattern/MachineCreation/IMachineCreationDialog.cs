/*
 * Declares a machine-creation dialog, set up with machine data, names already in use and a
 * suggested unique name.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Infrastructure;

namespace Phx.Components.UI.Dialogs.Pattern.MachineCreation
{
    [Guid("0003A1D2-8514-407C-A5DE-D73122F8FD01")]
    public interface IMachineCreationDialog : IDialogBase, ICleanup, IHotKeyClient
    {
        /// <summary>
        /// isCalledFromConfiguration tells the dialog whether it was opened from the configuration.
        /// </summary>
        void Init(IMachineData machineData, List<string> alreadyUsedNames, string uniqueMachineName, bool isCalledFromConfiguration);

        IMachineData MachineData { get; }
    }
}
