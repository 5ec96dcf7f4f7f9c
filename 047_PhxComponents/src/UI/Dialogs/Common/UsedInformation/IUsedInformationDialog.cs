/*
 * Declares a dialog that is initialised with repository-bound view models grouped under
 * UsedInformationDialogHelper keys.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.Dialogs.Common.UsedInformation.Helper;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Infrastructure;

namespace Phx.Components.UI.Dialogs.Common.UsedInformation
{
    [Guid("F7B0B76D-EB81-4D9A-B026-BF0E5E87CDE8")]
    public interface IUsedInformationDialog : IDialogBase, ICleanup, IHotKeyClient
    {
        /// <summary>
        /// Each helper key maps to a sequence of view models, so a key can carry any number of
        /// entries, including none.
        /// </summary>
        void Init(Dictionary<UsedInformationDialogHelper, IEnumerable<IRepositoryBindingBase>> usedViewModels);
    }
}
