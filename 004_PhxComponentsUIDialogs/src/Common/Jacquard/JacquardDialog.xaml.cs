using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.Dialogs.Common.JacquardConfig;

namespace Phx.Components.UI.Dialogs.Common.Jacquard
{
    /// <summary>
    /// Interaction logic for JacquardDialog.xaml
    /// </summary>
    public partial class JacquardDialog : DialogBase, IJacquardConfigDialog, IDocumentChangedInterest
    {
        private readonly JacquardDialogViewModel viewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="JacquardDialog"/> class.
        /// </summary>
        public JacquardDialog()
        {
            this.InitializeComponent();
            this.viewModel = new JacquardDialogViewModel();
            // ViewModel reads DataContext while the other members use the viewModel field. Both
            // refer to the same instance only while DataContext is left as set here.
            this.DataContext = viewModel;
            // The saved bounds are applied first, and SizeToScreen and MoveIntoView then run on
            // them. Reversing the order would let the restore overwrite their result.
            LoadDialogSize();

            SizeToScreen();
            WindowPositionHelper.MoveIntoView(this);
        }

        ///<inheritdoc/>
        public void DocumentChanged(IDocumentWindowViewModelBase newDocumentWindowBaseViewModel)
        {
            // Skipped when DataContext no longer holds a JacquardDialogViewModel.
            ViewModel?.OnDocumentChanged(newDocumentWindowBaseViewModel);
        }

        /// <summary>
        /// Gets the view model.
        /// </summary>
        public JacquardDialogViewModel ViewModel
        {
            get { return this.DataContext as JacquardDialogViewModel; }
        }

        /// <summary>
        /// Initializes this dialog with the active view.
        /// </summary>
        public void Init()
        {
            // Uses whichever view is active when Init is called. Later document switches arrive
            // through DocumentChanged.
            var activeView = DependencyInjectionFactory.GetInstance<IApplicationService>().ViewManagerService.GetActiveView();
            viewModel.Init(activeView);
            this.InitViewModel();
        }

        public IStateDataBase CurrentStateData
        {
            get
            {
                return viewModel?.StateData;
            }
        }

        #region IJacquardConfigDialog
        /// <summary>
        /// Initializes the parameter.
        /// </summary>
        /// <param name="initItem">The initial item.</param>
        /// <param name="initFlags">The initial flags.</param>
        public void InitParameter(ITableItemRefJacquard initItem, TableItemRefJacquardProperties[] initFlags)
        {
            this.viewModel?.InitParameter(initItem, initFlags);
        }
        #endregion

        protected override void OnClosed(EventArgs e)
        {
            // Window bounds are saved on every close, before the base handling runs.
            // this.viewModel.SaveSettings(); (declared nowhere; no code shows what it saves)
            SaveDialogSize();

            base.OnClosed(e);
        }

        #region LoadSaveDialogSize

        private void LoadDialogSize()
        {
            // Position, size and window state are kept through IInterProcessData.
            var interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            this.SetPositionSizeAndWindowsState(interProcessData.GetJacquardDialog());
        }

        private void SaveDialogSize()
        {
            var interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            interProcessData.SetJacquardDialog(this.GetPositionSizeAndWindowsState());
        }

        #endregion
    }
}
