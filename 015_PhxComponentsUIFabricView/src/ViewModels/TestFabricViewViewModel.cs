/*
 * Development view model that loads a pattern file straight into a native fabric view to exercise
 * the distortion engine. The constructor picks the native implementation by file ending, builds
 * display parameters and wires the commands. Reset, shake and global relaxation each call the
 * native view and then invalidate the bitmap wrapper so the next frame redraws. Further commands
 * open a thumbnail test dialog and non-modal distortion history dialogs (CPU, GPU or Z), kept to
 * one per kind until closed. The mouse-over hooks and view syncing do nothing; hover information
 * comes from the DevelopmentMouseHandler set in the constructor.
 */
using System;
using System.Windows;
using Phx.Components.Manager;
using Phx.Components.Native;
using Phx.Components.Native.Types;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.FabricView.Common.Dialog;
using Phx.Components.UI.FabricView.ViewModels.Modules;
using Phx.Components.ViewModelFactory.Option.ViewOption.Fabric;

namespace Phx.Components.UI.FabricView.ViewModels
{
    public class TestFabricViewViewModel : FabricViewViewModelBase
    {
        /// <summary>
        /// Default strength passed to ShakeAllPositions.
        /// </summary>
        private float shakeIntensity = .25f;
        /// <summary>
        /// The open history dialog of each kind, or null; OnDialogClosed resets them.
        /// </summary>
        private DistortionHistoryDialog gpuHistoryDialog;
        private DistortionHistoryDialog cpuHistoryDialog;
        private DistortionHistoryDialog zHistoryDialog;

        public TestFabricViewViewModel(string file) : base()
        {
            // The development handler adds InvalidToolTip, which refreshes the hovered knitting
            // element for this view model.
            MouseHandler = new DevelopmentMouseHandler(this);
            DisplayParameterCpp displayParameterCpp = new DisplayParameterCpp
            {
                // DisplayMode = StitchDisplayMode.Flat, (other version: StitchDisplayMode holds no Flat)
                ShowLines = false,
                ShowCrosses = false, 
                ShowForces = false, 
                ShowNormals = false, 
                ShowForcesTorsion = false,  
                ShowStitches = true,  
                ShowDroppedStitches = false, 
                ShowForcesPoint = false,  
                ShowForcesFloatLeft = false, 
                ShowForcesFloatRight = false, 
                ShowForcesLoopLower = false , 
                ShowForcesLoopUpper = false,  
                ShowMultisampling = true,  
                ShowStitchDistortion = false, 
                ShowYarnTexture = false, 
                PullDrawThread =  false , 
                ShowProtectionRows = true, 
                ShowKnitIn = true, 
                ShowKnitOut = true
            };
            // Files ending in kmo go to the warp-knitting native view. EndsWith is case-sensitive
            // here, so a name ending in KMO takes the other branch.
            if (file.EndsWith("kmo"))
            {
                IDevelopmentWarpKnittingFabricViewCpp developmentWarpKnittingFabricViewCpp = DependencyInjectionFactory.GetInstance<IDevelopmentWarpKnittingFabricViewCpp>();
                developmentWarpKnittingFabricViewCpp.LoadFromKmoFile(file, displayParameterCpp);
                FabricViewCpp = developmentWarpKnittingFabricViewCpp;
            }
            else
            {

                IDevelopmentFabricViewCpp developmentFabricViewCpp = DependencyInjectionFactory.GetInstance<IDevelopmentFabricViewCpp>();

                developmentFabricViewCpp.InitByFile(file, displayParameterCpp);
                FabricViewCpp = developmentFabricViewCpp;
            }

            // The option view model is created only after FabricViewCpp is set, and it receives
            // the same display parameters after the native view has already loaded with them.
            OptionViewModel = new TestOptionViewModel(this);
            this.OptionViewModel.ApplyOptions(displayParameterCpp);
            this.FileName = file;
            OpenThumbnailTestDialogCommand = new ActionCommand(this.OnOpenThumbnailTestDialogCommandExecute);
            this.ResetDistortionCalculationCommand = new ActionCommand(this.OnResetDistortionCalculationCommandExecute);
            this.CalculateGlobalRelaxationCommand = new ActionCommand(this.OnCalculateGlobalRelaxationCommandExecute);
            this.ShakeAllPositionCommand = new ActionCommand(this.OnShakeAllPositionCommandExecute);
            this.ShowDistortionHistoryCommand = new ActionCommand(this.OnShowDistortionHistoryCommandExecute);
            this.ShowDistortionHistoryGpuCommand = new ActionCommand(this.OnShowDistortionHistoryGpuCommandExecute);
            this.ShowDistortionHistoryZCommand = new ActionCommand(this.OnShowDistortionHistoryZCommandExecute);
        }

        public new IDevelopmentFabricViewCppBase FabricViewCpp
        {
            // The getter casts the base property to the development interface.
            get => (IDevelopmentFabricViewCppBase)base.FabricViewCpp;
            set => base.FabricViewCpp = value;
        }
        public new DevelopmentMouseHandler MouseHandler
        {
            get => (DevelopmentMouseHandler)base.MouseHandler;
            set => base.MouseHandler = value;
        }
        public string FileName { get; }
        public TestOptionViewModel OptionViewModel { get; }

        /// <summary>
        /// The option view model is told that the view is ready before the base class handles the
        /// start.
        /// </summary>
        public override void DirectXIsStarted()
        {
            this.OptionViewModel.FabricViewIsReady();
            base.DirectXIsStarted();
        }

        public float ShakeIntensity
        {
            get => this.shakeIntensity;
            set
            {
                // Any difference larger than Single.Epsilon, the smallest positive float, counts,
                // so practically every different value is stored and raises a notification.
                if (Math.Abs(ShakeIntensity - value) > Single.Epsilon)
                {
                    this.shakeIntensity = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }


        public ActionCommand ShowDistortionHistoryCommand { get; }
        public ActionCommand ShowDistortionHistoryGpuCommand { get; set; }
        public ActionCommand ShowDistortionHistoryZCommand { get; }
        public ActionCommand ShakeAllPositionCommand { get; }
        public ActionCommand  ResetDistortionCalculationCommand { get; }

        public ActionCommand CalculateGlobalRelaxationCommand { get; }
        public  ActionCommand OpenThumbnailTestDialogCommand { get; set; }

        /// <summary>
        /// No mouse-over position is tracked here, so the method always reports false with zero
        /// outputs.
        /// </summary>
        public override bool GetMouseOverStatePosition(out int columnIndex, out uint rowId)
        {
            rowId = 0;
            columnIndex = 0;
            return false;
        }

        public override void CenterView(uint rowId, int columnIndex)
        {
            // nothing to do
        }

        public override void SaveOptions()
        {
            // nothing to do
        }

        public override void SyncMousePosition(int columnIndex, uint rowId)
        {
            // nothing to do
        }

        internal override void UpdateMouseOverState()
        {
            // nothing to do
        }

        protected override DirectXWrapperBase GetDirectXWrapper() =>
            new DirectXWrapperWriteableBitmap(this);


        private void OnOpenThumbnailTestDialogCommandExecute()
        {
            // Opens a non-modal thumbnail test dialog for the same file, owned by the main window;
            // each use of the command opens another one.
            ThumbnailTestDialog dialog = new ThumbnailTestDialog();
            ThumbnailTestDialogViewModel viewModel = new ThumbnailTestDialogViewModel(this.FileName);
            dialog.DataContext = viewModel;
            dialog.DoNonModal(Application.Current.MainWindow, false);
        }

        private void OnResetDistortionCalculationCommandExecute()
        {
            this.FabricViewCpp.ResetDistortionCalculation();
            // The invalidation makes the bitmap wrapper redraw on its next rendering frame; the
            // shake and relaxation commands below do the same.
            this.DirectXWrapper.InvalidateAll();
        }

        private void OnShakeAllPositionCommandExecute()
        {
            this.FabricViewCpp.ShakeAllPositions(this.ShakeIntensity);
            this.DirectXWrapper.InvalidateAll();
        }

        private void OnCalculateGlobalRelaxationCommandExecute()
        {
            this.FabricViewCpp.CalculateGlobalRelaxation();
            // The relaxation's timing text is copied to the wrapper so its bound property can
            // display it.
            this.DirectXWrapper.DistortionTimingInformation = this.FabricViewCpp.GetDistortionTimingInformation();
            this.DirectXWrapper.InvalidateAll();
        }

        private void OnShowDistortionHistoryGpuCommandExecute()
        {
            this.OpenDistortionHistoryDialog(true, false);
        }
        private void OnShowDistortionHistoryCommandExecute()
        {
            this.OpenDistortionHistoryDialog(false, false);
            
        }

        private void OnShowDistortionHistoryZCommandExecute()
        {
            this.OpenDistortionHistoryDialog(false, true);

        }

        /// <summary>
        /// Opens a history dialog of one kind: gpu selects the GPU history, zHistory the Z history,
        /// and both false the CPU history. The guards return without opening anything when the
        /// matching field already holds a dialog, so at most one dialog per kind exists.
        /// </summary>
        private void OpenDistortionHistoryDialog(bool gpu, bool zHistory)
        {

            if (this.cpuHistoryDialog != null && gpu == false)
            {
                return;
            }

            if (this.gpuHistoryDialog != null && gpu)
            {
                return;
            }

            if (this.zHistoryDialog != null && zHistory)
            {
                return;
            }

            DistortionHistoryDialog historyWindow = new DistortionHistoryDialog();
            DistortionHistoryDialogViewModel viewModel = new DistortionHistoryDialogViewModel(this, gpu, zHistory);
            historyWindow.DataContext = viewModel;
            historyWindow.Init();
            historyWindow.DoNonModal(Application.Current.MainWindow, false);
            // Closed is hooked so the field set below is cleared again when the user closes the
            // window.
            historyWindow.Closed += this.OnDialogClosed;
            // The Z flag wins over gpu when choosing the field, so (false, true) stores the dialog
            // in zHistoryDialog.
            if (zHistory)
            {
                this.zHistoryDialog = historyWindow;
            }
            else if (gpu)
            {
                this.gpuHistoryDialog = historyWindow;
            }
            else
            {
                this.cpuHistoryDialog = historyWindow;
            }
        }

        /// <summary>
        /// Runs when a history dialog closes. It clears the field holding that dialog so the same
        /// kind can be opened again, unhooks this handler and calls the dialog's Cleanup. Senders
        /// that are not IDialogBase are ignored.
        /// </summary>
        private void OnDialogClosed(object sender, EventArgs e)
        {
            if (sender is IDialogBase dialogBase)
            {
                if (this.gpuHistoryDialog == dialogBase)
                {
                    this.gpuHistoryDialog = null;
                }else if (this.cpuHistoryDialog == dialogBase)
                {
                    this.cpuHistoryDialog = null;
                }else if (this.zHistoryDialog == dialogBase)
                {
                    this.zHistoryDialog = null;
                }
                dialogBase.Closed -= this.OnDialogClosed;
                
                dialogBase.Cleanup();
            }

            
        }
    }
}
