using System;
using System.Windows;
using System.Windows.Controls;

using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Diamond;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;

namespace Phx.Components.UI.Dialogs.Pattern.Argyle
{
    public partial class ArgyleDialog : DialogBase, IArgyleDialog, IDocumentChangedInterest
    {
        public ArgyleDialog()
        {
            InitializeComponent();
            // Without a pattern element, the view model is created empty and gets its diamond data
            // later through Init.
            DataContext = new ArgyleDialogViewModel();
            LoadDialogSize();

            // now call this method, the dialog content are loaded first
            SizeToScreen();

            // Move the dialog into visible area
            WindowPositionHelper.MoveIntoView(this);
        }

        public ArgyleDialog(IPatternElementData patternElement)
        {
            InitializeComponent();
            // Here the view model is bound to the given pattern element.
            DataContext = new ArgyleDialogViewModel(patternElement);
            LoadDialogSize();

            // now call this method, the dialog content are loaded first
            SizeToScreen();

            // Move the dialog into visible area
            WindowPositionHelper.MoveIntoView(this);
        }

        public ArgyleDialogViewModel ViewModel
        {
            get { return DataContext as ArgyleDialogViewModel; }
        }

        /// <summary>
        /// The transaction choice is passed through unchanged to the view model.
        /// </summary>
        public void Init(IDiamondData diamondData, bool withTransaction)
        {
            ViewModel.InitDiamondData(diamondData, withTransaction);
        }

        /// <summary>
        /// Document switches leave this dialog unchanged.
        /// </summary>
        public void DocumentChanged(IDocumentWindowViewModelBase newDocumentWindowBaseViewModel) { }

        protected override void OnClosed(EventArgs e)
        {
            SaveDialogSize();
            base.OnClosed(e);
        }

        private void LoadDialogSize()
        {
            // Load position, size and windows state of last opend dialog or window (if exist).
            var interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            this.SetPositionSizeAndWindowsState(interProcessData.GetArgyleDialog());
        }

        private void SaveDialogSize()
        {
            // save position, size and windows state to InterProcessData to be able to set the window's position, size and windows state when opening the next time. 
            var interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            // Stored under the ArgyleDialog entry, separate from the configuration dialog's saved
            // size.
            interProcessData.SetArgyleDialog(this.GetPositionSizeAndWindowsState());
        }

        /// <summary>
        /// Every activation makes this dialog's diamond data the transaction manager's active data
        /// contract, replacing whatever another window set. DiamondPatternElementData must be
        /// available before the first activation.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            var transactionService = DependencyInjectionFactory.GetInstance<ITransactionManager>();
            transactionService.ActiveDataContract = ViewModel.DiamondPatternElementData.DiamondData;

            base.OnActivated(e);
        }
    }
}
