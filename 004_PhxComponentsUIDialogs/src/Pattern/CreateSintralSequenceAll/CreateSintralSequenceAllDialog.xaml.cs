/*
 * Dialog window that restores its saved position, size and window state from shared inter-process
 * data when it is built, fits itself to the screen and moves into view, and writes its current
 * geometry back when it closes. Callers must call Init after construction: it wraps the given
 * pattern collection in a new view model, makes that the DataContext and closes the window when
 * the view model raises CloseRequest. Closing requests are passed to the view model, which can
 * cancel them through the event arguments.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Phx.Components.Data;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;

namespace Phx.Components.UI.Dialogs.Pattern.CreateSintralSequenceAll
{
    /// <summary>
    /// Code behind for the CreateSintralSequenceAll dialog.
    /// </summary>
    public partial class CreateSintralSequenceAllDialog : DialogBase, ICreateSintralSequenceAllDialog
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CreateSintralSequenceAllDialog"/> class.
        /// </summary>
        public CreateSintralSequenceAllDialog()
        {
            this.InitializeComponent();
            // The stored geometry is applied before the screen-fitting and move-into-view steps,
            // so those steps work on the restored values.
            this.LoadDialogSize();
            this.SizeToScreen();

            WindowPositionHelper.MoveIntoView(this);
        }

        public void Init(IPatternCollectionViewModel patternCollectionViewModel)
        {
            CreateSintralSequenceAllDialogViewModel newViewModel = new(patternCollectionViewModel);
            this.DataContext = newViewModel;
            // Closing from the view model still runs OnClosed, so the geometry is saved on this
            // path too.
            newViewModel.CloseRequest += (sender, args) => { this.Close(); };
        }

        protected override void OnClosed(EventArgs e)
        {
            // Saving happens before base.OnClosed, while the window still reports its final
            // position and size.
            this.SaveDialogSize();

            base.OnClosed(e);
        }

        private void LoadDialogSize()
        {
            var interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();

            this.SetPositionSizeAndWindowsState(interProcessData.GetCreateSintralSequenceAllDialogPosition());
        }

        /// <summary>
        /// The cast throws if the view model is of another type, so this depends on Init having set
        /// the dialog's own view model.
        /// </summary>
        private void OnClosing(object sender, CancelEventArgs e)
        {
            ((CreateSintralSequenceAllDialogViewModel)this.ViewModel).OnClosing(e);
        }

        private void SaveDialogSize()
        {
            var interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();

            interProcessData.SetCreateSintralSequenceAllDialogPosition(this.GetPositionSizeAndWindowsState());
        }
    }
}
