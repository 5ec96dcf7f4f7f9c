/*
 * Declares a dialog whose result is a new module's data. It has two setup methods: one without
 * arguments and one bound to a pattern project view model for local use.
 */
using System.Runtime.InteropServices;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Infrastructure;

namespace Phx.Components.UI.Dialogs.KnittingElement.NewJacquardModule
{
    [Guid("FE5FBA3D-79F7-4AA1-85CF-5C22C2EE54C2")]
    public interface INewJacquardModuleDialog : IDialogBase, ICleanup, IHotKeyClient
    {
        /// <summary>
        /// The created module is read back here after the dialog closes.
        /// </summary>
        IModuleData ModuleData { get; }
        void Init();
        void InitForLocalUsage(IPatternProjectDataViewModel patternProjectDataViewModel);
    }
}
