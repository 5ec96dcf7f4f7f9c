/*
 * Declares a machine properties dialog that also knows the pattern project, the names in use, a
 * unique name and a read-only switch.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Infrastructure;

namespace Phx.Components.UI.Dialogs.Pattern.MachineProperties
{
    [Guid("8C465758-55E8-4A36-B40D-7C1CB2B299F6")]
    public interface IMachinePropertiesDialog : IDialogBase, ICleanup, IHotKeyClient
    {
        /// <summary>
        /// showPropertiesReadonly is only supplied here, and the interface has no property to
        /// change it later.
        /// </summary>
        void Init(IMachineData machineData,
                  IPatternProjectDataViewModel patternProjectDataViewModel,
                  List<string> alreadyUsedNames,
                  string uniqueName,
                  bool showPropertiesReadonly);

        IMachineData MachineData { get; }
    }
}
