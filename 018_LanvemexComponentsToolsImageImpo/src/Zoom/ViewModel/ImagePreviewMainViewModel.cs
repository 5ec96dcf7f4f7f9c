/*
 * Coordinates zoom and scroll for the two image previews. Zoom is an integer slider from -9 to 9.
 * Every change goes through SliderValue, whether it comes from the zoom buttons, the parent's zoom
 * events or a child's ZoomLevelChanged. SliderValue derives ZoomLevel, refreshes the button enable
 * flags and publishes a PaintMessage. Scroll offsets arrive as SetScrollMessage, are kept in
 * imagePoint and go out with every repaint. It also builds the open-with program list for bitmap
 * files.
 */
using Phx.Components.Infrastructure;
using Phx.Components.Tools.ImageImport.Common;
using Phx.Components.Tools.ImageImport.OpenWithList;
using Phx.Components.Tools.ImageImport.ViewModel;
using Phx.Components.UI.BasicControls;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Phx.Components.Tools.ImageImport.Zoom.ViewModel
{
    public class ImagePreviewMainViewModel : BindingBase, IEventAggregatorConsumer<SetScrollMessage>
    {
        #region Zoom Part

        public double ZoomLevel { get; private set; } = 1;

        public ImagePreviewMainViewModel(ImageImportViewModel parentViewModel)
        {
            ParentViewModel = parentViewModel;
            // OriginalPreviewViewModel subscribes to its static ScrollViewer while it is built, so
            // that viewer must already be captured.
            OriginalPreviewViewModel = new OriginalPreviewViewModel(this);
            ReducedPreviewViewModel = new ReducedPreviewViewModel(this);
            OriginalPreviewViewModel.ZoomLevelChanged += OnZoomLevelChanged;
            ReducedPreviewViewModel.ZoomLevelChanged += OnZoomLevelChanged;
            ParentViewModel.ImageSizeChanged += OnImageSizeChanged;
            ParentViewModel.ShowGridLinesChanged += OnShowGridLinesChanged;
            ParentViewModel.ZoomInEvent += OnZoomInEvent;
            ParentViewModel.ZoomOutEvent += OnZoomOutEvent;
            ParentViewModel.RepaintImage += OnRepaintImage;
            openWithList = new OpenWithListBuilder().GetOpenWithList("bmp").ToList();
            // Every entry receives both of the parent's open-with commands.
            openWithList.ForEach(itm => itm.OpenWithCommand = ParentViewModel.OpenWithCommand);
            openWithList.ForEach(itm => itm.OpenWithCommandReduced = ParentViewModel.OpenWithCommandReduced);
            ZoomOutCommand = new ActionCommand(OnZoomOutCommandExecute);
            ZoomInCommand = new ActionCommand(OnZoomInCommandExecute);
            EventAggregator.Subscribe(this);
        }

        private void OnZoomInCommandExecute()
        {
            // Steps by one and stops at the upper bound of 9.
            if(SliderValue < 9) {
                SliderValue += 1;
            }
        }

        public ActionCommand ZoomInCommand { get; }


        private void OnZoomOutCommandExecute() {
            if (SliderValue > -9) {
                SliderValue -= 1;
            }
        }

        public ActionCommand ZoomOutCommand { get; }
        
        #endregion

        #region OpenWithProgramms

        private readonly IList<AssosiatedPrograms> openWithList;

        public IList<AssosiatedPrograms> OpenWithList => openWithList;

        #endregion

        public ImageImportViewModel ParentViewModel { get; }

        /// <summary>
        /// Last scroll offset received, reused by every PaintMessage so zoom and grid changes
        /// republish the current position.
        /// </summary>
        private Point imagePoint = new Point(0, 0);

        public bool CanShowGridLines()
        {
            // Needs the grid setting and a factor above 2, which first holds at slider 2 (factor
            // 4); slider 1 gives exactly 2 and shows no grid.
            return ZoomFactor > 2 && showGridLines;
        }
        public OriginalPreviewViewModel OriginalPreviewViewModel { get; }
        public ReducedPreviewViewModel ReducedPreviewViewModel { get; }

        private int sliderValue;
        private bool showGridLines;

        public int SliderValue
        {
            get => sliderValue;
            set
            {
                if (value != sliderValue)
                {

                    // ZoomLevel must change before the notifications and the paint message below,
                    // which read it.
                    UpdateZoomFactor(value);
                    sliderValue = value;            
                    OnPropertyChanged(() => SliderValue);
                    OnPropertyChanged(() => ZoomLevel);
                    PublishPaintEvent();
                }
            }
        }

        private bool isEnableZoomOut = true;

        public bool IsEnableZoomOut
        {
            get => isEnableZoomOut;
            set {
                isEnableZoomOut = value;
                OnPropertyChanged(() => IsEnableZoomOut);
            }
        }

        private bool isEnableZoomIn = true;

        public bool IsEnableZoomIn {
            get => isEnableZoomIn;
            set {
                isEnableZoomIn = value;
                OnPropertyChanged(() => IsEnableZoomIn);
            }
        }

        /// <summary>
        /// Reduced maximum over original maximum, as doubles: with no original image the divisor is
        /// 0 and the result is infinity or NaN instead of an exception.
        /// </summary>
        public double HorizontalRatio => ReducedPreviewViewModel.GetHorizontalMaximum() / OriginalPreviewViewModel.GetHorizontalMaximum();
        public double VerticalRatio => ReducedPreviewViewModel.GetVerticalMaximum() / OriginalPreviewViewModel.GetVerticalMaximum();

        public double ZoomFactor => GetZoomFactor();
        
                
        public void Handle(SetScrollMessage message)
        {
            // NaN offsets become 0 so the next published position is a number.
            imagePoint.X = double.IsNaN(message.X) ? 0 : message.X;
            imagePoint.Y = double.IsNaN(message.Y) ? 0 : message.Y;
            PublishPaintEvent();
        }
     
        public void SetSelectedColor(object obj)
        {
            ParentViewModel.SetSelectedColor(obj);
        }
          
        private void OnShowGridLinesChanged(bool isShowGrid)
        {
            showGridLines = isShowGrid;
            PublishPaintEvent();
        }

        private void OnZoomLevelChanged(object sender, ZoomChangedEventArgs e)
        {
            SetZoomLevel(e.ZoomOffset);
        }

        private double GetZoomFactor()
        {
            // Below slider 1 the level is fractional: slider -5 gives ZoomLevel 0.5 and factor 1 /
            // 2^5 = 1/32, slider -9 gives 1/512, and slider 0 gives 1. From slider 1 up the factor
            // doubles per step, so slider 1 is 2 and slider 9 is 512.
            if (ZoomLevel - 1 < 1)
            {
                return 1 / Math.Pow(2, (1 - ZoomLevel) * 10);
            }

            return Math.Pow(2, ZoomLevel - 1);
        }


        private void UpdateZoomFactor(double slider)
        {
            // Zero and negative slider values map to tenths, e.g. -9 to 0.1; positive values map
            // to slider + 1.
            if (slider < 1)
            {
                ZoomLevel = slider / 10 + 1;
            }
            else
            {
                ZoomLevel = (int)slider + 1;
            }

            // Disables each button at its end of the -9 to 9 range.
            IsEnableZoomIn = slider < 9;
            IsEnableZoomOut = slider > -9;
        }

        private void SetZoomLevel(double zoomOffset)
        {
            
            // A move applies only while room remains in its direction, and the sum is clamped.
            // Slider 7 with offset 3 becomes 9, slider -7 with offset -4 becomes -9, and offset 0
            // changes nothing.
            if (zoomOffset > 0 && sliderValue < 9)
            {
                SliderValue = SliderValue + zoomOffset > 9 ? 9 : (int)(SliderValue + zoomOffset);
                return;
            }
            if (zoomOffset < 0 &&  sliderValue > -9) {
                SliderValue = SliderValue + zoomOffset < -9 ? -9 : (int)(SliderValue + zoomOffset)
                    ;
            }
        }

        private void OnImageSizeChanged(SizeSettingsViewModel settings)
        {
            ReducedPreviewViewModel.RatioX = settings.RatioX;
            ReducedPreviewViewModel.RatioY = settings.RatioY;
        }

        private void PublishPaintEvent()
        {
            // Ratios are recomputed for each message, so they follow the current zoom and
            // viewport.
            EventAggregator.Publish(new PaintMessage
            {
                X = double.IsNaN(imagePoint.X) ? 0 : imagePoint.X,
                Y = double.IsNaN(imagePoint.Y) ? 0 : imagePoint.Y,
                ZoomLevel = ZoomLevel,
                HorizontalRatioX = HorizontalRatio,
                VerticalRatioY = VerticalRatio
            });
        }

        private void OnRepaintImage()
        {
            PublishPaintEvent();
        }


        private void OnZoomOutEvent()
        {
            // Clamps at -9; the setter ignores the assignment when the value is already -9.
            SliderValue = SliderValue - 1 < -9 ? -9 : SliderValue - 1;
        }

        private void OnZoomInEvent()
        {
            SliderValue = SliderValue + 1 > 9 ? 9 : SliderValue + 1;
        }
    }
}
