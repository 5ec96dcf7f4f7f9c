/*
 * Declares a machine-creation dialog built from machine attributes.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Infrastructure;

namespace Phx.Components.UI.Dialogs.Pattern.MachineCreation
{
    [Guid("51FA518A-4E4A-469E-8989-2A80C4B3BF7C")]
    public interface IMachineCreationFromMachineAttributesDialog : IDialogBase, ICleanup, IHotKeyClient
    {
        /// <summary>
        /// Takes the same arguments as IMachineCreationDialog.Init, but without the configuration
        /// flag.
        /// </summary>
        void Init(IMachineData machineData, List<string> alreadyUsedNames, string uniqueMachineName);

        IMachineData MachineData { get; }
    }
}
