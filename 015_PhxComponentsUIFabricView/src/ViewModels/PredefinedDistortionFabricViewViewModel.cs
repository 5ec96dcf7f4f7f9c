/*
 * Hosts the fabric view used to edit a predefined distortion of a single pattern. The constructor
 * takes the pattern and distortion data from the open parameter, obtains the native distortion
 * view from the dependency-injection factory, lets the option view model apply its options to a
 * display parameter set and then initialises the native view with the pattern state. The commands
 * forward to the native view to load, calculate or reset distortions. Saving writes the result
 * back into the distortion data, copies the pattern's needle actions into it and stores a PNG
 * thumbnail exported by the native view. Rendering goes through a WriteableBitmap wrapper, and the
 * mouse-over hooks do nothing.
 */
using System;
using Phx.Components.Data.PatternData.KnittingElements.PredefinedDistortion;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.Native.Types;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.FabricView.ViewModels.Modules;
using Phx.Components.UI.FabricView.ViewModels.Options;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.ViewModelFactory.Option.ViewOption.Fabric;

namespace Phx.Components.UI.FabricView.ViewModels
{
    public class PredefinedDistortionFabricViewViewModel : FabricViewViewModelBase
    {
        public PredefinedDistortionFabricViewViewModel(OpenFabricViewPredefinedDistortionModeParameter openFabricViewPredefinedDistortionModeParameter)
        {
            this.SinglePatternData = openFabricViewPredefinedDistortionModeParameter.StateData.SinglePattern;
            this.PredefinedDistortionData = openFabricViewPredefinedDistortionModeParameter.PredefinedDistortionData;


            this.FabricViewCpp = DependencyInjectionFactory.GetInstance<IPredefinedDistortionFabricViewCpp>();

            this.OptionViewModel = new PredefinedDistortionOptionViewModel(this);
            // Starting display settings show only stitches, multisampling, protection rows and
            // knit-in/knit-out. ApplyOptions receives this object before Init passes it to the
            // native view, so whatever ApplyOptions sets is what the view starts with.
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
                ShowForcesLoopLower = false,
                ShowForcesLoopUpper = false,
                ShowMultisampling = true,
                ShowStitchDistortion = false,
                ShowYarnTexture = false,
                PullDrawThread = false,
                ShowProtectionRows = true,
                ShowKnitIn = true,
                ShowKnitOut = true
            };

            this.OptionViewModel.ApplyOptions(displayParameterCpp);
            this.FabricViewCpp.Init(openFabricViewPredefinedDistortionModeParameter.StateData, displayParameterCpp);
            SaveDataCommand = new ActionCommand(this.OnSaveDataCommandExecute);
            CalculateAutoDistortionsCommand = new ActionCommand(this.OnCalculateAutoDistortionsCommandExecute);
            ResetDistortionsCommand = new ActionCommand(this.OnResetDistortionsCommandExecute);
            LoadDistortionCommand = new ActionCommand(this.OnLoadDistortionCommandExecute);
        }


        /// <summary>
        /// Hides the base property with the distortion interface; the getter casts, so the base
        /// must hold an IPredefinedDistortionFabricViewCpp, which the constructor assigns.
        /// </summary>
        public new IPredefinedDistortionFabricViewCpp FabricViewCpp
        {
            get => (IPredefinedDistortionFabricViewCpp)base.FabricViewCpp;
            set => base.FabricViewCpp = value;
        }

        public ActionCommand CalculateAutoDistortionsCommand { get; }

        public ActionCommand LoadDistortionCommand { get; }

        public ActionCommand ResetDistortionsCommand { get; }

        public ISinglePatternData SinglePatternData { get; }

        public IPredefinedDistortionData PredefinedDistortionData { get; }

        public ActionCommand SaveDataCommand { get; }

        public PredefinedDistortionOptionViewModel OptionViewModel { get; }

        /// <summary>
        /// The option view model is told that the view is ready before the base class handles the
        /// start.
        /// </summary>
        public override void DirectXIsStarted()
        {
            this.OptionViewModel.FabricViewIsReady();
            base.DirectXIsStarted();
        }


        /// <summary>
        /// No mouse-over position is tracked in this view, so the method always reports false with
        /// zero outputs.
        /// </summary>
        public override bool GetMouseOverStatePosition(out int columnIndex, out uint rowId)
        {
            rowId = 0U;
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

        /// <summary>
        /// This view renders into a WriteableBitmap through DirectXWrapperWriteableBitmap.
        /// </summary>
        protected override DirectXWrapperBase GetDirectXWrapper() =>
            new DirectXWrapperWriteableBitmap(this);


        private void OnLoadDistortionCommandExecute()
        {
            this.FabricViewCpp.LoadPredefinedDistortion();
            // (other version: StitchDisplayMode holds no Flat or Overview, whose switch forced a redraw)
            // this.OptionViewModel.DisplayMode = StitchDisplayMode.Flat;
            // this.OptionViewModel.DisplayMode = StitchDisplayMode.Overview;
        }


        private void OnCalculateAutoDistortionsCommandExecute()
        {
            this.FabricViewCpp.CalculateGlobalRelaxation();
            // this.OptionViewModel.DisplayMode = StitchDisplayMode.Flat; (other version)
            // this.OptionViewModel.DisplayMode = StitchDisplayMode.Overview; (other version)
        }

        private void OnResetDistortionsCommandExecute()
        {
            this.FabricViewCpp.ResetDistortionCalculation();
            // this.OptionViewModel.DisplayMode = StitchDisplayMode.Flat; (other version)
            // this.OptionViewModel.DisplayMode = StitchDisplayMode.Overview; (other version)
        }

        private void OnSaveDataCommandExecute()
        {
            // The native view writes its computed distortion into the data object before the
            // needle actions and the thumbnail are added.
            this.FabricViewCpp.WriteDistortionToData(this.PredefinedDistortionData);
            // Copies the front and rear needle-action ids of the design state into the distortion
            // data, for each of the matrix's Height rows and each of its Width columns. The loop
            // expects the design state to have at least Height rows, each with front and rear
            // needle-action entries covering Width needles.
            for (int s = 0; s < this.PredefinedDistortionData.MatrixSize.Height; s++)
            {
                IRowData rowData = this.SinglePatternData.DesignState.Rows[s];
                INeedleDataNeedleAction frontNeedleActions = rowData.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionFront);
                INeedleDataNeedleAction backNeedleActions = rowData.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionRear);
                for (int i = 0; i < this.PredefinedDistortionData.MatrixSize.Width; i++)
                {
                    this.PredefinedDistortionData.NeedleActions[s][i] = new NeedleActionIds(
                        frontNeedleActions[i],
                        backNeedleActions[i]
                    );
                }
            }


            // The thumbnail goes to the temp folder under the distortion's id; the extension is
            // the lower-cased format name, so the name ends in .png.
            string temp = System.IO.Path.GetTempPath();
            ExportSettings exportSettings = this.FabricViewCpp.GetExportSettings();
            exportSettings.FileFormat = ExportFileFormatCpp.Png;
            string extension = "." + exportSettings.FileFormat.ToString().ToLower();
            exportSettings.FrontsideImageFileName = temp + this.PredefinedDistortionData.Id + extension;
            // Requests a 512 by 512 pixel front base map only, as PNG without alpha, of the
            // complete pattern. The sizes are set before AdjustSizesAfterChange, so it starts from
            // 512 by 512.
            exportSettings.SizeOption = ExportSizeOptionCpp.Pixel;
            exportSettings.WidthInPixel = 512;
            exportSettings.HeightInPixel = 512;
            exportSettings.ExportFrontsideBaseMap = true;
            exportSettings.ExportFrontsideAlphaMap = false;
            exportSettings.ExportFrontsideDisplacementMap = false;
            exportSettings.ExportFrontsideNormalMap = false;
            exportSettings.ExportBacksideBaseMap = false;
            exportSettings.ExportBacksideAlphaMap = false;
            exportSettings.ExportBacksideDisplacementMap = false;
            exportSettings.ExportBacksideNormalMap = false;

            exportSettings.FileFormat = ExportFileFormatCpp.Png;
            exportSettings.PngOptionWithAlpha = false;
            exportSettings.JpegOptionQuality = 80;
            exportSettings.Source = ExportSourceCpp.CompletePattern;
            this.FabricViewCpp.AdjustSizesAfterChange(exportSettings, SizeAdjustmentCpp.ByBothSides);
            this.FabricViewCpp.ExportImage(exportSettings);
            // The file is compressed in place where possible and then read whole into the
            // thumbnail; the temporary file remains in the temp folder afterwards.
            this.CompressFile(exportSettings.FrontsideImageFileName);
            this.PredefinedDistortionData.Thumbnail = System.IO.File.ReadAllBytes(exportSettings.FrontsideImageFileName);
           
        }

        /// <summary>
        /// Shrinks a PNG with the pngquant tool, but only if the tool sits in the application
        /// directory and the image exists; otherwise the file is left unchanged.
        /// </summary>
        private void CompressFile(string imageFileName)
        {
            if (imageFileName != string.Empty && System.IO.File.Exists(imageFileName) &&
                System.IO.File.Exists(ApplicationSettings.Directories.ApplicationDirectory + "pngquant.exe"))
            {
                System.Diagnostics.ProcessStartInfo pInfo = new System.Diagnostics.ProcessStartInfo();
                pInfo.FileName = ApplicationSettings.Directories.ApplicationDirectory + "pngquant.exe";
                pInfo.ArgumentList.Add("-f");
                pInfo.ArgumentList.Add("256");
                pInfo.ArgumentList.Add(imageFileName);
                pInfo.CreateNoWindow = true;
                pInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;

                // Runs pngquant with a 256-colour limit and -f to overwrite existing output. The
                // call blocks until the tool exits; Start may return null, hence the
                // null-conditional.
                System.Diagnostics.Process.Start(pInfo)?.WaitForExit();

                var directoryName = System.IO.Path.GetDirectoryName(imageFileName) + "\\";
                var withoutExtension = System.IO.Path.GetFileNameWithoutExtension(imageFileName);
                var extension = System.IO.Path.GetExtension(imageFileName);
                // pngquant writes its result next to the input with an -fs8 suffix, so
                // C:\Temp\abc.png gives C:\Temp\abc-fs8.png, and that file replaces the original.
                // If no such file appears, the uncompressed original stays.
                if (System.IO.File.Exists(directoryName + withoutExtension + "-fs8" + extension))

                {
                    SafeIO.File.Delete(imageFileName);
                    SafeIO.File.Move(directoryName + withoutExtension + "-fs8" + extension, imageFileName);
                }
            }
        }
    }
}
