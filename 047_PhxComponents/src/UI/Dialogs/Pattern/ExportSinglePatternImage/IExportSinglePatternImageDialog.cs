/*
 * Declares a dialog that exports an image of one single pattern, using a native fabric view, the
 * pattern's view model and its state data.
 */
using System.Runtime.InteropServices;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.Native;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;

namespace Phx.Components.UI.Dialogs.Pattern.ExportSinglePatternImage
{
    [Guid("AB0A06B0-1F08-49B2-8B60-C88F7D5C1794")]
    public interface IExportSinglePatternImageDialog : IDialogBase, ICleanup, IHotKeyClient
    {
        /// <summary>
        /// All three arguments are non-nullable references, so callers pass an existing fabric
        /// view, view model and state.
        /// </summary>
        void Init(IFabricViewCppBase fabricViewCpp, ISinglePatternDataViewModel singlePatternDataViewModel, IStateDataBase stateData);
    }
}
