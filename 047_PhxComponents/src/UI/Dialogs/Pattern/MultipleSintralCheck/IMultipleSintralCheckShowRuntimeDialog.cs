/*
 * Declares a dialog that shows run-time information for a list of single pattern view models.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.UI.Dialogs.Pattern.MultipleSintralCheck
{
    [Guid("869C684D-5A30-444B-82F4-B82CB9B3E3D4")]
    public interface IMultipleSintralCheckShowRuntimeDialog : IDialogBase, ICleanup, IHotKeyClient
    {
        /// <summary>
        /// An IList, so the view models keep their order and may be indexed.
        /// </summary>
        void Init(IList<ISinglePatternDataViewModel> singlePatternDataViewModels);
    }
}
