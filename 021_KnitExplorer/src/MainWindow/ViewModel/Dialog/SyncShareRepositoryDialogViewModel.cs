/*
 * View model for a dialog that synchronizes the share repository on a BackgroundWorker and shows a
 * running text log of the sync. The constructor starts a sync at once if the share is online. The
 * OK action toggles between start and stop by comparing the button caption with the Sync label.
 * Provider messages and completion results are appended to SyncMessage. Each run subscribes to the
 * provider's message event and wires a fresh worker. RunWorkerCompleted resets the state, disposes
 * that worker and unsubscribes, so the next run starts clean.
 */
using System;
using System.ComponentModel;
using ActiproSoftware.Windows.Controls.Docking;
using JetBrains.Annotations;
using KnitExplorer.RepositoryProviderViewModels;
using Phx;
using Phx.Components.Data;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.Dialogs.Common;
using Phx.Translation;

namespace KnitExplorer.MainWindow.ViewModel.Dialog
{
    public class SyncShareRepositoryDialogViewModel : DialogViewModelBase
    {
        /// <summary>
        /// Backing store for the append-only sync log. Every += on SyncMessage passes through the
        /// setter and raises a change notification.
        /// </summary>
        private string syncMessage;
        /// <summary>
        /// The caption doubles as state. OnOk treats the Sync label as "idle" and any other caption
        /// as "running".
        /// </summary>
        private string buttonText;
        
        public SyncShareRepositoryDialogViewModel(RepositoryProviderViewModel providerViewModel)
        {
            this.ProviderViewModel = providerViewModel;

            // The can-execute delegate reads Provider.IsShareOffline. It is only evaluated at the
            // CanExecute call below, after Provider has been assigned.
            this.ExecuteSyncCommand = new ActionCommand(this.OnExecuteSyncCommandExecute, this.OnExecuteSyncCommandCanExecute);
            this.CloseCommand = new ActionCommand(this.OnCloseCommandExecute, this.OnCloseCommandCanExecute);

            // Must be set before any sync runs, because OnOk compares against exactly this
            // translated string.
            this.ButtonText = this.Translation["KnitExplorer_SyncShareDialog_Button_Sync"].ToString();

            this.Provider = DependencyInjectionFactory.GetInstance<IRepositoryProvider>();

            // Starts syncing as soon as the dialog is built, unless the share is offline.
            if (this.ExecuteSyncCommand.CanExecute())
            {
                this.ExecuteSyncCommand.Execute();
            }
        }

        public ActionCommand ExecuteSyncCommand { get; }
        public ActionCommand CloseCommand { get; }
        public RepositoryProviderViewModel ProviderViewModel { get; }

        public string? SyncMessage
        {
            get { return this.syncMessage; }
            set
            {
                if (this.SyncMessage != value)
                {
                    this.syncMessage = value!;
                    this.OnAutoPropertyChanged();
                }
            }
        }
        public string? ButtonText
        {
            get { return this.buttonText; }
            set
            {
                if (this.ButtonText != value)
                {
                    this.buttonText = value!;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        private bool isSyncing;
        /// <summary>
        /// Mirrored into ProviderViewModel.IsShareSyncing, so the provider view sees the same busy
        /// state. CloseCommand is disabled while this is true.
        /// </summary>
        public bool IsSyncing
        {
            get { return this.isSyncing; }
            set
            {
                if (this.IsSyncing != value)
                {
                    this.isSyncing = value;
                    this.ProviderViewModel.IsShareSyncing = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Replaced by a new instance on each sync run and disposed in RunWorkerCompleted.
        /// </summary>
        public BackgroundWorker? Worker { get; set; }
        /// <summary>
        /// Plain auto-property with no notification of its own. ProgressChanged raises the change
        /// event for it explicitly.
        /// </summary>
        public int ProcessPercentage { get; set; }
        public IRepositoryProvider Provider { get; set; }

        /// <summary>
        /// Starts a sync when the caption shows Sync and nothing is running. Otherwise it requests
        /// cancellation of the running worker. A worker exists in that branch, because only
        /// OnExecuteSyncCommandExecute sets IsSyncing or changes the caption away from Sync. The
        /// method returns false on every path.
        /// </summary>
        protected override bool OnOk()
        {
            if (this.ButtonText == this.Translation["KnitExplorer_SyncShareDialog_Button_Sync"].ToString() && !this.IsSyncing)
            {
                ExecuteSyncCommand.Execute();
            }
            else
            {
                this.Worker!.CancelAsync();
                this.ButtonText = this.Translation["KnitExplorer_SyncShareDialog_Button_Sync"].ToString();
            }

            return false;
        }

        private void OnExecuteSyncCommandExecute()
        {
            // Set first so that Close is disabled and the provider view is marked busy before the
            // worker starts.
            this.IsSyncing = true;
            this.Worker = new BackgroundWorker();
            this.Worker.DoWork += this.DoWork;
            this.Worker.ProgressChanged += ProgressChanged;
            this.Worker.RunWorkerCompleted += RunWorkerCompleted;
            // Both flags are needed: ProgressChanged only fires with reporting on, and CancelAsync
            // in OnOk requires cancellation support.
            this.Worker.WorkerReportsProgress = true;
            this.Worker.WorkerSupportsCancellation = true;

            // Clears the previous run's log before the start time and the selected path are
            // written.
            this.SyncMessage = string.Empty;

            // "T" is the long time pattern, formatted with the application's current culture.
            this.SyncMessage += string.Format(this.Translation["KnitExplorer_SyncShareDialog_Message_SyncStarted"].ToString(),
                DateTime.Now.ToString("T", TranslationManager.CurrentCulture)) + Environment.NewLine;

            this.SyncMessage += string.Format(this.Translation["KnitExplorer_SyncShareDialog_Message_SelectedPath"].ToString(),
                    this.InterProcessData.GetTeamDepotNetworkPath()) + Environment.NewLine;

            // Subscribed before RunWorkerAsync, so messages raised during the work are captured.
            // It is removed again in RunWorkerCompleted to avoid a duplicate handler on the next
            // run.
            this.Provider.SynchonizeShareMessage += ProviderOnSynchronizeShareMessage;
            // The provider is passed as the DoWork argument and read back from e.Argument there.
            this.Worker!.RunWorkerAsync(this.Provider);

            this.ButtonText = this.Translation["KnitExplorer_SyncShareDialog_Button_StopSync"].ToString();
        }

        private bool OnExecuteSyncCommandCanExecute(object obj)
        {
            return !this.Provider.IsShareOffline;
        }

        private void ProviderOnSynchronizeShareMessage(object? sender, EventArgs<string> e)
        {
            this.SyncMessage += e.Argument + Environment.NewLine;
        }

        /// <summary>
        /// Success means neither cancelled nor faulted. Either outcome resets progress and
        /// IsSyncing, which re-enables Close, and restores the Sync caption. A faulted run logs the
        /// exception message, followed by the canceled message.
        /// </summary>
        private void RunWorkerCompleted(object? sender, RunWorkerCompletedEventArgs e)
        {
            if (!e.Cancelled && e.Error == null)
            {
                this.ProcessPercentage = 0;
                this.IsSyncing = false;
                this.SyncMessage += string.Format(this.Translation["KnitExplorer_SyncShareDialog_Message_SyncCompletedSuccessfully"].ToString(),
                    DateTime.Now.ToString("T", TranslationManager.CurrentCulture));
                this.SyncMessage += Environment.NewLine;
                VisualHelperClass.MoveFocusToNextUiElement();
                this.ButtonText = this.Translation["KnitExplorer_SyncShareDialog_Button_Sync"].ToString();
            }
            else
            {
                this.ProcessPercentage = 0;
                this.IsSyncing = false;
                if (e.Error != null)
                {
                    this.SyncMessage += e.Error.Message + Environment.NewLine;
                }
                this.SyncMessage += string.Format(this.Translation["KnitExplorer_SyncShareDialog_Message_SyncCanceled"].ToString(),
                    DateTime.Now.ToString("T", TranslationManager.CurrentCulture));
                this.SyncMessage += Environment.NewLine;
                VisualHelperClass.MoveFocusToNextUiElement();
                this.ButtonText = this.Translation["KnitExplorer_SyncShareDialog_Button_Sync"].ToString();
            }

            // Clean up
            // ReSharper disable once DisposeOnUsingVariable
            this.Worker!.Dispose();

            // After either outcome, refreshes the share folder and overlay to reflect what the
            // sync changed.
            this.ProviderViewModel.ShareDirectory?.UpdateShareFolder();
            this.ProviderViewModel.UpdateOverlay();
            this.Provider.SynchonizeShareMessage -= ProviderOnSynchronizeShareMessage;
        }

        private void ProgressChanged(object? sender, ProgressChangedEventArgs e)
        {
            this.ProcessPercentage = e.ProgressPercentage;
            this.OnPropertyChanged(() => this.ProcessPercentage);
        }

        /// <summary>
        /// Runs on a worker thread. The provider receives the worker instance that has progress and
        /// cancellation enabled.
        /// </summary>
        private void DoWork(object? sender, DoWorkEventArgs e)
        {
            // Get the BackgroundWorker that raised this event.
            var worker = sender as BackgroundWorker;

            var provider = e.Argument as IRepositoryProvider;
            provider?.DoWorkSynchonizeShareRepository(worker!);

            // Set Cancel if requested
            if (this.Worker!.CancellationPending)
            {
                e.Cancel = true;
            }
        }

        private bool OnCloseCommandCanExecute(object obj) => !this.IsSyncing;
        private void OnCloseCommandExecute()
        {
            this.FireDialogClose(false);
        }
    }
}
