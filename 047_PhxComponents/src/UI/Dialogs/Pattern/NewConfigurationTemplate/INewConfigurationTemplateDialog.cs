/*
 * Declares a dialog for naming a new configuration template, with header text and an associated
 * machine.
 */
using System.Runtime.InteropServices;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Infrastructure;

namespace Phx.Components.UI.Dialogs.Pattern.NewConfigurationTemplate
{
    [Guid("F019B820-6233-4204-A3DE-DA1C720B40BC")]
    public interface INewConfigurationTemplateDialog : IDialogBase, ICleanup, IHotKeyClient
    {
        /// <summary>
        /// The name and header are set by the caller, and the name is read back afterwards.
        /// </summary>
        string NameForCreation { get; set; }

        string DialogHeader { get; set; }

        /// <summary>
        /// Gets or sets the associated machine data.
        /// </summary>
        IMachineData MachineData { get; set; }
    }
}
