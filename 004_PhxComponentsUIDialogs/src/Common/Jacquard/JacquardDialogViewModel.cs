using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.Dialogs.Common.Jacquard
{
    /// <summary>
    /// View model of the jacquard dialog (written here: no file declared it, and the dialog's page is
    /// the plainest). The dialog works on the state of the active document window and follows the
    /// active document; a caller may preload it with a jacquard item and the item properties it is
    /// opened for (the design view opens it so for a jacquard's knitting element).
    /// </summary>
    [HelpTopic(HelpTopicId.Dialog_JacquardDialog)]
    public class JacquardDialogViewModel : DialogViewModelBase
    {
        private IStateDataBase stateData;

        /// <summary>
        /// The state of the active document window, or null when that window shows no state.
        /// </summary>
        public IStateDataBase StateData
        {
            get => stateData;
            private set
            {
                if (stateData != value)
                {
                    stateData = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// The jacquard item the dialog was opened for, or null.
        /// </summary>
        public ITableItemRefJacquard InitItem { get; private set; }

        /// <summary>
        /// The properties of <see cref="InitItem"/> the dialog was opened for.
        /// </summary>
        public TableItemRefJacquardProperties[] InitFlags { get; private set; }

        public void Init(IDocumentWindowViewModelBase activeView)
        {
            StateData = (activeView as IDocumentWindowStateDataViewModelBase)?.StateData;
        }

        public void OnDocumentChanged(IDocumentWindowViewModelBase newDocumentWindowBaseViewModel)
        {
            Init(newDocumentWindowBaseViewModel);
        }

        public void InitParameter(ITableItemRefJacquard initItem, TableItemRefJacquardProperties[] initFlags)
        {
            InitItem = initItem;
            InitFlags = initFlags;
        }
    }
}
