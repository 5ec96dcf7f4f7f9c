/*
 * Declares a dialog contract whose only own member, Init, hands it the pattern project view model;
 * everything else comes from the dialog, cleanup and hot key contracts.
 */
using System.Runtime.InteropServices;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.Dialogs.Common.AssignColorArrangements;

[Guid("4E3E1AF9-0050-405B-930D-5B90152D253C")]
public interface IAssignColorArrangementsDialog : IDialogBase, ICleanup, IHotKeyClient
{
    void Init(IPatternProjectDataViewModel patternProjectDataViewModel);
}
