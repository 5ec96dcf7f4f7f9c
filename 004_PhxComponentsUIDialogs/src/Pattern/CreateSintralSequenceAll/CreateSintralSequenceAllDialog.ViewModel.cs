/*
 * View model for a dialog that runs Sintral sequence creation for a whole order and then lets the
 * user export the result to a folder. It wraps an inner CreateSintralSequenceAllViewModel, listens
 * to its RunStatusChanged event and keeps an isRunning flag. That flag drives the cancel/close
 * button text and the visibility of the completion area. While a run is in progress, cancelling or
 * closing asks the inner model to cancel instead of closing, and once it stops the same actions
 * close normally. Saving asks for a folder, remembers it, exports the order's sequence and opens
 * the resulting folder in Explorer.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

using GongSolutions.Wpf.DragDrop;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Components.Technic;
using Phx.Components.UI;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.Common.FolderBrowser;
using Phx.Components.UI.VmControls.Pattern.CreateSintralSequenceAll;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;

namespace Phx.Components.UI.Dialogs.Pattern.CreateSintralSequenceAll
{
    /// <summary>
    /// ViewModel for the dialog <see cref="CreateSintralSequenceAllDialog"/>
    /// Sintral sequence for a whole order will be produced.
    /// </summary>
    public class CreateSintralSequenceAllDialogViewModel : DialogViewModelBase, IDisposable
    {
        /// <summary>
        /// Captured once in the constructor; DialogTitle formats it into the translated title.
        /// </summary>
        private readonly string orderName;
        private string buttonCancelTitle;
        private bool disposed;
        private bool isRunning;
        private ActionCommand saveSequenceCommand;

        public CreateSintralSequenceAllDialogViewModel(IPatternCollectionViewModel patternCollectionViewModel)
        {
            // Starts in the running state before the inner model exists, so the button shows the
            // cancel title and the completion area is hidden from the first binding.
            UpdateStatus(true);
            CreateSintralSequenceAllViewModel = new CreateSintralSequenceAllViewModel(patternCollectionViewModel);

            // Each run status the inner model reports is passed to UpdateStatus, which keeps the
            // flag, the button title and the visibility in step.
            CreateSintralSequenceAllViewModel.RunStatusChanged += (sender, args) => { UpdateStatus(args.Argument); };

            orderName = CreateSintralSequenceAllViewModel.CurrentOrderDataViewModel.Name;
        }

        public CreateSintralSequenceAllViewModel CreateSintralSequenceAllViewModel { get; }

        public string ButtonCancelTitle
        {
            get { return buttonCancelTitle; }
            set
            {
                if (buttonCancelTitle != value)
                {
                    buttonCancelTitle = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public ImageSource DialogImage
        {
            get
            {
                // Builds a new 16 x 16 bitmap from the drawing brush on every read.
                return ImageLibrary.LoadDrawingBrush("Dummy16", false).CreateBitmap(16, 16, true);
            }
        }

        public string DialogTitle
        {
            get { return string.Format(Translation["DialogTitleSequenceByOrder"].ToString(), orderName); }
        }

        /// <summary>
        /// Hidden rather than Collapsed, so the area keeps its layout space while a run is active.
        /// </summary>
        public Visibility IsCompleteVisibility
        {
            get { return isRunning ? Visibility.Hidden : Visibility.Visible; }
        }

        public ActionCommand SaveSequenceCommand
        {
            // Created on first use and then reused. No can-execute delegate is given, so the
            // running check happens inside OnSaveSintralSequence.
            get { return saveSequenceCommand ?? (saveSequenceCommand = new ActionCommand(OnSaveSintralSequence, null, true)); }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Disposes the inner model and then calls its Cleanup before the base cleanup.
        /// </summary>
        public override void Cleanup()
        {
            CreateSintralSequenceAllViewModel.Dispose();
            CreateSintralSequenceAllViewModel.Cleanup();
            base.Cleanup();
        }

        /// <summary>
        /// Takes the window's closing arguments; while running it requests cancellation and vetoes
        /// the close, so the window must be closed again after the run stops.
        /// </summary>
        public void OnClosing(System.ComponentModel.CancelEventArgs cancelEventArgs)
        {
            if (isRunning)
            {
                CreateSintralSequenceAllViewModel.Cancel();
                cancelEventArgs.Cancel = true;
            }
        }

        /// <summary>
        /// This method is part of the <see cref="IDisposable" /> pattern.
        /// </summary>
        /// <param name="disposing"><c>true</c> if managed resources should be disposed; otherwise, <c>false</c>.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Makes repeated Dispose calls do nothing; the flag is only set on the disposing path.
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                CreateSintralSequenceAllViewModel.Dispose();

                // Indicate that the instance has been disposed.
                disposed = true;
            }
        }

        /// <summary>
        /// While running, cancel only requests cancellation of the inner run and keeps the dialog
        /// open; base.OnCancel is reached only when idle.
        /// </summary>
        protected override void OnCancel()
        {
            if (isRunning)
            {
                CreateSintralSequenceAllViewModel.Cancel();
                return;
            }

            base.OnCancel();
        }

        protected override bool OnOk()
        {
            return true;
        }

        private void OnSaveSintralSequence()
        {
            // Ignored during a run or when there is no pattern collection to export from.
            if (isRunning || CreateSintralSequenceAllViewModel.PatternCollectionViewModel == null)
            {
                return;
            }

            var folderBrowserDialog = DependencyInjectionFactory.GetInstance<IFolderBrowserDialog>();
            folderBrowserDialog.CanMultiSelect = false;
            folderBrowserDialog.RootFolder = InterProcessData.GetLastSequenceOutputFolder();
            folderBrowserDialog.Title = Translation["SaveSintralSequenceDescription"].ToString();

            // A zero handle is passed as owner when the application has no main window.
            var owner = IntPtr.Zero;
            var window = Application.Current.MainWindow;
            if (window != null)
            {
                owner = new WindowInteropHelper(window).Handle;
            }

            // Any exit state other than Cancel goes on to the export.
            if (folderBrowserDialog.ShowDialog(owner) == DialogExitState.Cancel)
            {
                return;
            }

            // The chosen folder is stored before exporting, so it is remembered even if the export
            // fails.
            InterProcessData.SetLastSequenceOutputFolder(folderBrowserDialog.SelectedFolder);

            var outputFolder = folderBrowserDialog.SelectedFolder;
            var sequenceManager = DependencyInjectionFactory.GetInstance<ISequenceManager>();

            // outputFolder is passed by ref, so ExportSequence can replace it, and Explorer opens
            // whichever folder it holds after the call.
            if (!sequenceManager.ExportSequence(this.CreateSintralSequenceAllViewModel.CurrentOrderDataViewModel.OrderData, ref outputFolder))
            {
                PhxMessageBox.Show(Translation["SaveSintralSequenceError"].ToString(), Translation["Error"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            ProcessStarter.StartWindowsExplorer(outputFolder);
        }

        /// <summary>
        /// Both outputs follow isNowRunning: true gives the cancel title and a hidden completion
        /// area, false gives the close title and a visible one.
        /// </summary>
        private void UpdateStatus(bool isNowRunning)
        {
            isRunning = isNowRunning;
            ButtonCancelTitle = Translation[isNowRunning ? "CreateSintralSequenceButtonCancel" : "CreateSintralSequenceButtonClose"].ToString();
            OnPropertyChanged(() => IsCompleteVisibility);
        }
    }
}
