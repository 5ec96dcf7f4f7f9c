/*
 * Describes a yarn composition properties dialog. It has the common dialog contracts plus an Init
 * call that takes the IYarnElementViewModel to show, and a settable IsReadOnly flag.
 */
using System.Runtime.InteropServices;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection;

namespace Phx.Components.UI.Dialogs.YarnElement.YarnElementProperties;

[Guid("230D2DCA-3F85-481B-B7E1-627793CE1CB3")]
public interface IYarnCompositionPropertiesDialog : IDialogBase, ICleanup, IHotKeyClient
{
    bool IsReadOnly { get; set; }

    void Init (IYarnElementViewModel yarnElementViewModel);
}
