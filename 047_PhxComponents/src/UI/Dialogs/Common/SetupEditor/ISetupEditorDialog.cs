/*
 * Declares a setup editor dialog contract whose Init takes the pattern project view model and two
 * int indexes for the active main tab and sub tab.
 */
using System.Runtime.InteropServices;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.Dialogs.Common.SetupEditor;

[Guid("2A258D21-308C-4116-836B-213FD795335A")]

public interface ISetupEditorDialog : IDialogBase, ICleanup, IHotKeyClient
{
    void Init(IPatternProjectDataViewModel patternProjectDataViewModel, int activeMainTab, int activeSubTab);
}
