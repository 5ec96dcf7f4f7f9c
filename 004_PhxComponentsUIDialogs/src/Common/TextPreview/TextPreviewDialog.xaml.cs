/*
 * Shows a grid preview of one pattern element's state data in a dialog whose position is
 * remembered between openings. The dialog creates its TextPreviewDialogViewModel on the first Init
 * and only updates it on later calls, so one open dialog can follow a changing element. The view
 * model wraps a PatternElementPreviewViewModel and keeps Width and Height in step with the
 * previewed element, raising change notifications only when they differ.
 */
using System;
using System.Windows.Controls;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Controls;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;

namespace Phx.Components.UI.Dialogs.Common.TextPreview
{
    public partial class TextPreviewDialog : Phx.Components.UI.BasicControls.BaseClasses.DialogBase, ITextPreviewDialog
    {
        /// <summary>
        /// Null until the first Init and again after Cleanup; Init uses that null to choose between
        /// creating and updating.
        /// </summary>
        private TextPreviewDialogViewModel textPreviewDialogViewModel;

        public TextPreviewDialog()
        {
            this.InitializeComponent();
        }

        public override void Cleanup()
        {
            this.textPreviewDialogViewModel?.Cleanup();
            this.textPreviewDialogViewModel = null;
            base.Cleanup();
        }

        /// <summary>
        /// The first call binds the view model, runs InitViewModel and restores the saved position.
        /// Later calls skip all three, so the window stays where the user moved it.
        /// </summary>
        public void Init(IPatternElementData patternElementData)
        {
            if (this.textPreviewDialogViewModel == null)
            {
                this.textPreviewDialogViewModel = new TextPreviewDialogViewModel(patternElementData);
                this.DataContext = this.textPreviewDialogViewModel;
                this.InitViewModel();
                this.LoadDialogSize();
            }
            else
            {
                this.textPreviewDialogViewModel.Update(patternElementData);
            }
        }

        /// <summary>
        /// Stores the last position, size and window state so that the next LoadDialogSize restores
        /// them.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            this.SaveDialogSize();
            base.OnClosed(e);
        }


        private void LoadDialogSize()
        {
            IInterProcessData interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            this.SetPositionSizeAndWindowsState(interProcessData.GetTextPreviewDialogPosition());
        }

        private void SaveDialogSize()
        {
            IInterProcessData interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            interProcessData.SetTextPreviewDialogPosition(this.GetPositionSizeAndWindowsState());
        }
    }

    public class TextPreviewDialogViewModel : Phx.Components.UI.BasicControls.BaseClasses.DialogViewModelBase
    {
        private int width;
        private int height;


        /// <summary>
        /// A null patternElementData is allowed: the preview then gets null state data, and Width
        /// and Height stay 0.
        /// </summary>
        public TextPreviewDialogViewModel(IPatternElementData patternElementData)
            : base()
        {
            this.PatternElementData = patternElementData;

            IColorsAndSettingsForRasterViewsData colorsAndSettingsForRasterViews =
                    DependencyInjectionFactory.GetInstance<IColorsAndSettingsForRasterViewsData>();

            this.VmfPatternElementOptionsViewModel = new VmfPatternElementOptionsViewModel();
            this.VmfPatternElementOptionsViewModel.InitStateColorsAndSettings(colorsAndSettingsForRasterViews);

            this.PatternElementPreviewViewModel = new PatternElementPreviewViewModel((IStateDataBase)this.PatternElementData?.StateData, 10);

            Native.IRasterImage rasterImage = this.PatternElementPreviewViewModel.RasterImage;
            if (rasterImage != null)
            {
                // The preview may have no raster image, so the grid flag is set only when one
                // exists.
                rasterImage.IsGridVisible = true;
            }

            if (patternElementData != null)
            {
                this.Width = this.PatternElementPreviewViewModel.NoOfColumns;
                this.Height = this.PatternElementPreviewViewModel.NoOfRows;
            }
            else
            {
                this.Width = 0;
                this.Height = 0;
            }

        }

        /// <summary>
        /// State data is handed to the preview before Height is read, so NoOfRows already reflects
        /// the new element; Width here comes from the state data's NrOfNeedles. Passing null clears
        /// the preview and sets both sizes to 0.
        /// </summary>
        public void Update(IPatternElementData patternElementData)
        {
            this.PatternElementData = patternElementData;

            if (patternElementData != null)
            {
                this.PatternElementPreviewViewModel.StateData = (IStateDataBase)patternElementData.StateData;
                this.Width = ((IStateDataBase)this.PatternElementData.StateData).NrOfNeedles;
                this.Height = this.PatternElementPreviewViewModel.NoOfRows;
            }
            else
            {
                this.PatternElementPreviewViewModel.StateData = null;
                this.Width = 0;
                this.Height = 0;
            }
        }

        public VmfPatternElementOptionsViewModel VmfPatternElementOptionsViewModel { get; set; }

        public PatternElementPreviewViewModel PatternElementPreviewViewModel { get; set; }

        public IPatternElementData PatternElementData { get; set; }

        /// <summary>
        /// Raises a change notification only when the value really changes; for example, setting
        /// 120 twice notifies once.
        /// </summary>
        public int Width
        {
            get => this.width;
            set
            {
                if (value != this.width)
                {
                    this.width = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        public int Height
        {
            get => this.height;
            set
            {
                if (value != this.height)
                {
                    this.height = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Returns true without any check.
        /// </summary>
        protected override bool OnOk()
        {
            return true;
        }
    }
}
