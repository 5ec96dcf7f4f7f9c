/*
 * Declares a dialog contract that adds just an Init taking the pattern project view model to the
 * shared dialog, cleanup and hot key contracts.
 */
using System.Runtime.InteropServices;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.Dialogs.Common.ChangeYarnCarrierColors;

[Guid("638EC00A-7B8A-4EF7-B299-41966C3FE68A")]
public interface IChangeYarnCarrierColorsDialog : IDialogBase, ICleanup, IHotKeyClient
{
    void Init(IPatternProjectDataViewModel patternProjectDataViewModel);
}
