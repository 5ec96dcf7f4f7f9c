using System.Collections.Generic;
using System.Linq;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.Dialogs.Common.UsedInformation.Helper;
using Phx.Components.ViewModelFactory.Base;
using Phx.Translation;

namespace Phx.Components.UI.Dialogs.Common.UsedInformation
{
    /// <summary>
    /// Shows where elements or table rows are used (declared nowhere; written from its callers,
    /// the tables' and element lists' "show usages" commands): one group per given entry, headed
    /// by its indicator colour and text, icon and description, listing the view models that use
    /// it by their icon and name. It only shows; OK closes it.
    /// </summary>
    public partial class UsedInformationDialog : DialogBase, IUsedInformationDialog
    {
        public UsedInformationDialog()
        {
            InitializeComponent();
        }

        public void Init(Dictionary<UsedInformationDialogHelper, IEnumerable<IRepositoryBindingBase>> usedViewModels)
        {
            DataContext = new UsedInformationDialogViewModel(usedViewModels);
            InitViewModel();
        }
    }

    public class UsedInformationDialogViewModel : DialogViewModelBase
    {
        public UsedInformationDialogViewModel(Dictionary<UsedInformationDialogHelper, IEnumerable<IRepositoryBindingBase>> usedViewModels)
        {
            // The label of the "show usages" commands that open the dialog.
            Title = TranslationManager.Translation["Open_ShowUsages_Dialog"].ToString();
            UsedInformation = usedViewModels.ToList();
        }

        /// <summary>
        /// The groups in the callers' order: the entry (Key) and the view models using it (Value).
        /// </summary>
        public IReadOnlyList<KeyValuePair<UsedInformationDialogHelper, IEnumerable<IRepositoryBindingBase>>> UsedInformation { get; }
    }
}
