/*
 * Hosts the design-to-pattern dialog and hands the user's choices back through read-only
 * properties that forward to the view model. Init builds the view model from a pattern collection
 * and makes it the DataContext, so the forwarding properties depend on Init having run. The
 * window's position, size and state are restored from IInterProcessData when it is constructed and
 * written back to the same store when it closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Extensions;

namespace Phx.Components.UI.Dialogs.Pattern.DesignToPattern
{
    /// <summary>Interaction logic for DesignToPatternDialog.xaml</summary>
    public partial class DesignToPatternDialog : IDesignToPatternDialog
    {
        private DesignToPatternDialogViewModel viewModel;

        public DesignToPatternDialog()
        {
            InitializeComponent();
            // The order matters: the stored size and position are restored first, SizeToScreen
            // then fits them to the screen, and MoveIntoView keeps the window visible.
            LoadDialogSize();
            SizeToScreen();
            WindowPositionHelper.MoveIntoView(this);
        }

        /// <summary>
        /// Each property reads the view model through DataContext, so it only returns data once
        /// Init has assigned it.
        /// </summary>
        public ICombAndClampData CombAndClampData => ViewModel.CombAndClampData;
        public IMachineData MachineData => ViewModel.MachineDataToBind;
        public CombUsage CombUsage => ViewModel.CombUsage;
        public IEnumerable<ISinglePatternData> SinglePatterns => ViewModel.SelectedSinglePatterns;
        public IPatternCollectionDesign PatternCollection => ViewModel.PatternCollection;
        public string ProjectName => ViewModel.ProjectName;

        public DesignToPatternDialogViewModel ViewModel
        {
            // The 'as' cast yields null while DataContext is unset or holds another type.
            get => DataContext as DesignToPatternDialogViewModel;
        }

        public void Init(IPatternCollectionDesign patternCollection)
        {
            // The view model is kept in the field and also set as DataContext, so the bindings and
            // the forwarding properties see the same instance.
            viewModel = new DesignToPatternDialogViewModel(patternCollection);
            DataContext = viewModel;
            InitViewModel();
        }

        #region OnClosed

        protected override void OnClosed(EventArgs e)
        {
            // The geometry is saved before base.OnClosed runs, so the next construction of the
            // dialog restores it through LoadDialogSize.
            SaveDialogSize();
            base.OnClosed(e);
        }

        #endregion OnClosed

        #region Private methods

        private void LoadDialogSize()
        {
            IInterProcessData interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            this.SetPositionSizeAndWindowsState(interProcessData.GetDesignToPatternDialogPosition());
        }

        private void SaveDialogSize()
        {
            IInterProcessData interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            interProcessData.SetDesignToPatternDialogPosition(this.GetPositionSizeAndWindowsState());
        }

        #endregion Private methods
    }
}
